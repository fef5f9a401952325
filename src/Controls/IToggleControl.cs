namespace ZalteTec.Controls
{
    /// <summary>
    /// A control that shows its buttons for one item of a group at a time; ToggleControlManager
    /// collapses the others of the same group.
    /// </summary>
    public interface IToggleControl
    {
        string GetGroupName();
        void Collapse();
    }
}
