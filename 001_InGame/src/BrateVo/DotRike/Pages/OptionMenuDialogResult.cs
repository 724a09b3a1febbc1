namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// What the option menu asks the home page to do after it closes. A plain close gives the
    /// default, 0, which asks for nothing.
    /// </summary>
    public enum OptionMenuDialogResult
    {
        BackStartup = 1,
        Opening = 2,
    }
}
