namespace ZalteTec.Models.Enum
{
    /// <summary>
    /// Where a song comes from, which names the list that next and previous step through.
    /// PickFile is a file opened through the picker or "Open with".
    /// </summary>
    public enum SongType
    {
        Online,
        Local,
        Search,
        Favorite,
        PlayList,
        PickFile,
    }
}
