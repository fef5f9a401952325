namespace ZalteTec.Common.DragDrop
{
    /// <summary>
    /// Called on a drop target with the target element and the dragged data.
    /// </summary>
    public delegate void DropEventHandler(object sender, object data);

    /// <summary>
    /// Names of what is dragged; a target only takes a drag of its name.
    /// </summary>
    public static class DragKeys
    {
        public const string DragSong = "DragSong";
    }
}
