namespace TaskNavigation.Navigation
{
    /// <summary>
    /// Marks a page that is made anew on every visit; other pages are kept hidden between visits
    /// and shown again.
    /// </summary>
    public interface INonrecyclablePage
    {
    }
}
