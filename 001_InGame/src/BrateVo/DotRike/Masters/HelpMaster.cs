namespace BrateVo.DotRike
{
    /// <summary>
    /// A help shown at a moment of the game: a drama, a tip, or both. A repeating help shows each
    /// time, the others once.
    /// </summary>
    public class HelpMaster
    {
        public int Id { get; private set; }

        public bool IsRepeat { get; private set; }

        public int? DramaMasterId { get; private set; }

        public int? TipsMasterId { get; private set; }

        public TipsMaster TipsMaster { get; internal set; }
    }
}
