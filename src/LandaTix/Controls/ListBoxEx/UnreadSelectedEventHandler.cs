/*
 * Signature for handlers that receive the selected UnreadListItem.
 */
namespace LandaTix.Controls.ListBoxEx
{
    public delegate void UnreadSelectedEventHandler(UnreadListItem item);
}
