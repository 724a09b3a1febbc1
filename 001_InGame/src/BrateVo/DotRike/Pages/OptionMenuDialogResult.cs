namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// What the option menu asks the home page to do after it closes.
    /// </summary>
    public enum OptionMenuDialogResult
    {
        BackStartup,
        Opening,
    }
}
