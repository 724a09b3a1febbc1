namespace InGame
{
    /// <summary>
    /// What one update of the acts reports to the main system.
    /// </summary>
    public enum ActUpdateResultType
    {
        /// <summary>Acts are still running.</summary>
        Running,
        /// <summary>Every act of the turn is done and nothing new was queued.</summary>
        Finished,
        /// <summary>One act has just finished; the others continue on later updates.</summary>
        JustFinishedAct,
        PlayerDied,
        MoveNextFloorRequested,
        JustFinishedPlayerMoveActAndPlayDramaRequested,
        ExpeditionItemGot,
        OpeningFinished,
        EscapeDungeonWithAllItemsRequested,
        EscapeDungeonWithOnlyEquipmentsRequested,
        EscapeDungeonWithOnlyWeaponAndShieldRequested,
    }
}
