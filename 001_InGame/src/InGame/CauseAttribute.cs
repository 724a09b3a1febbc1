using System;

namespace InGame
{
    /// <summary>
    /// Side conditions of a damage cause.
    /// </summary>
    [Flags]
    public enum CauseAttribute
    {
        None = 0,
        IsDirectAttackDoubleEffect = 1 << 0,
        DisallowEnemyBlast = 1 << 1,
        DisallowEnemyDivision = 1 << 2,
    }
}
