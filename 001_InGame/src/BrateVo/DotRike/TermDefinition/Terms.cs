namespace BrateVo.DotRike.TermDefinition
{
    /// <summary>
    /// Looks the keys up in the term table of the masters loaded last, as
    /// LocalizationManager.GetTerm does; a key the data lacks gives "".
    /// </summary>
    internal static class Terms
    {
        internal static MasterRepository Masters { get; set; }

        internal static string Get(string key)
        {
            var term = Masters == null ? null : Masters.GetTermDefinition(new Identity(key));
            return term == null ? "" : term.DisplayTerm;
        }
    }
}
