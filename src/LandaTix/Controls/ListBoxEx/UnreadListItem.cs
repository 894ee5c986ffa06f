namespace LandaTix.Controls.ListBoxEx
{
    /// <summary>
    /// An entry of the unread list, handed to UnreadSelectedEventHandler when it is selected.
    /// </summary>
    public class UnreadListItem
    {
    }
}
