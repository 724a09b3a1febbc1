using System;

namespace InGame
{
    /// <summary>
    /// The elements of a skill's damage; resistances and weaknesses are looked up by them.
    /// </summary>
    [Flags]
    public enum SkillDamageAttribute
    {
        None = 0,
        Fire = 1 << 0,
        Ice = 1 << 1,
        Thunder = 1 << 2,
        /// <summary>Goes through the defence of metal-bodied enemies.</summary>
        MetalBodyDefenseBreak = 1 << 3,
    }
}
