namespace WelneLio.UI.Controls
{
    /// <summary>
    /// An item view with an on/off state; a list over a selectable collection turns on the views
    /// of the selected items.
    /// </summary>
    public interface IToggleContent
    {
        bool IsOn { get; set; }
    }
}
