namespace BrateVo.DotRike
{
    public enum DeathCauseType
    {
        Battle = 0,
        Button = 1,
        DestructionInvolved = 2,
        Enemy = 3,
        ItemDirectAtTarget = 4,
        OwnerDied = 5,
        // A blow of the player is a death in battle (it counts as a kill in the gallery).
        Player = Battle,
        Poison = 7,
        PseudoBoss = 8,
        SelfDestruction = 9,
        SubPlayer = 10,
        System = 11,
    }
}
