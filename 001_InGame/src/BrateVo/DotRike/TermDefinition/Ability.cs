/*
 * Gives the display text for each ability. Every property passes a fixed key, made of the class
 * name, a dot and the property name, to Terms.Get on each read. Nothing is stored in this class.
 */
namespace BrateVo.DotRike.TermDefinition
{
    /// <summary>
    /// Its 55 properties run in the ordinal order of their keys, so uppercase sorts before
    /// lowercase, and new entries fit into that order.
    /// </summary>
    public static class Ability
    {
        /// <summary>
        /// The key literal decides the lookup, not the property name. Renaming the property leaves
        /// the key unchanged. Editing the literal needs a matching term entry, or callers get
        /// whatever Terms.Get returns for that key.
        /// </summary>
        public static string AccuracyUp => Terms.Get("Ability.AccuracyUp");
        /// <summary>
        /// Killer and Protector keys come in pairs for seven groups: Beast, DemiHuman, Devil,
        /// Dragon, Inorganic, Plant and Slime. Each half is looked up on its own.
        /// </summary>
        public static string BeastKiller => Terms.Get("Ability.BeastKiller");
        public static string BeastProtector => Terms.Get("Ability.BeastProtector");
        public static string BlastReduction => Terms.Get("Ability.BlastReduction");
        /// <summary>
        /// Invalidity and Resistance keys come in pairs for twelve effects, and the key order keeps
        /// each pair side by side. A new effect added as a pair keeps both halves adjacent.
        /// </summary>
        public static string BlindnessInvalidity => Terms.Get("Ability.BlindnessInvalidity");
        public static string BlindnessResistance => Terms.Get("Ability.BlindnessResistance");
        public static string ConfusionInvalidity => Terms.Get("Ability.ConfusionInvalidity");
        public static string ConfusionResistance => Terms.Get("Ability.ConfusionResistance");
        public static string CriticalHitUp => Terms.Get("Ability.CriticalHitUp");
        public static string CurseInvalidity => Terms.Get("Ability.CurseInvalidity");
        public static string CurseResistance => Terms.Get("Ability.CurseResistance");
        public static string DeepSleepInvalidity => Terms.Get("Ability.DeepSleepInvalidity");
        public static string DeepSleepResistance => Terms.Get("Ability.DeepSleepResistance");
        public static string DefenseUp => Terms.Get("Ability.DefenseUp");
        public static string DemiHumanKiller => Terms.Get("Ability.DemiHumanKiller");
        public static string DemiHumanProtector => Terms.Get("Ability.DemiHumanProtector");
        public static string DevilKiller => Terms.Get("Ability.DevilKiller");
        public static string DevilProtector => Terms.Get("Ability.DevilProtector");
        public static string DisallowEnemyDivision => Terms.Get("Ability.DisallowEnemyDivision");
        public static string DoubleSpeedInvalidity => Terms.Get("Ability.DoubleSpeedInvalidity");
        public static string DoubleSpeedResistance => Terms.Get("Ability.DoubleSpeedResistance");
        public static string DowngradeInvalidity => Terms.Get("Ability.DowngradeInvalidity");
        public static string DowngradeResistance => Terms.Get("Ability.DowngradeResistance");
        public static string DragonKiller => Terms.Get("Ability.DragonKiller");
        public static string DragonProtector => Terms.Get("Ability.DragonProtector");
        public static string EvasionUp => Terms.Get("Ability.EvasionUp");
        public static string ExpUp => Terms.Get("Ability.ExpUp");
        public static string FireReduction => Terms.Get("Ability.FireReduction");
        public static string HalfSpeedInvalidity => Terms.Get("Ability.HalfSpeedInvalidity");
        public static string HalfSpeedResistance => Terms.Get("Ability.HalfSpeedResistance");
        public static string InorganicKiller => Terms.Get("Ability.InorganicKiller");
        public static string InorganicProtector => Terms.Get("Ability.InorganicProtector");
        /// <summary>
        /// MaintainSatiety, MaxHpUp and the other single entries have no paired key, and each is
        /// read alone.
        /// </summary>
        public static string MaintainSatiety => Terms.Get("Ability.MaintainSatiety");
        public static string MaxHpUp => Terms.Get("Ability.MaxHpUp");
        public static string NoEffectTrap => Terms.Get("Ability.NoEffectTrap");
        public static string OffenseUp => Terms.Get("Ability.OffenseUp");
        public static string PlantKiller => Terms.Get("Ability.PlantKiller");
        public static string PlantProtector => Terms.Get("Ability.PlantProtector");
        public static string PoisonInvalidity => Terms.Get("Ability.PoisonInvalidity");
        public static string PoisonResistance => Terms.Get("Ability.PoisonResistance");
        public static string RandomEffect => Terms.Get("Ability.RandomEffect");
        /// <summary>
        /// SatietySpeedDown and SatietySpeedUp are two separate keys, so each direction has its own
        /// text.
        /// </summary>
        public static string SatietySpeedDown => Terms.Get("Ability.SatietySpeedDown");
        public static string SatietySpeedUp => Terms.Get("Ability.SatietySpeedUp");
        public static string SealInvalidity => Terms.Get("Ability.SealInvalidity");
        public static string SealResistance => Terms.Get("Ability.SealResistance");
        public static string SlimeKiller => Terms.Get("Ability.SlimeKiller");
        public static string SlimeProtector => Terms.Get("Ability.SlimeProtector");
        public static string SureHitArrow => Terms.Get("Ability.SureHitArrow");
        public static string SwapLocInvalidity => Terms.Get("Ability.SwapLocInvalidity");
        public static string SwapLocResistance => Terms.Get("Ability.SwapLocResistance");
        public static string ThroughArrow => Terms.Get("Ability.ThroughArrow");
        public static string TripInvalidity => Terms.Get("Ability.TripInvalidity");
        public static string TripResistance => Terms.Get("Ability.TripResistance");
        public static string WarpInvalidity => Terms.Get("Ability.WarpInvalidity");
        public static string WarpResistance => Terms.Get("Ability.WarpResistance");
    }
}
