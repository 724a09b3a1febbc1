namespace InGame
{
    /// <summary>
    /// What to put back on the player's sprite after a motion that hid the weapon.
    /// </summary>
    public enum SSPlayerEquipmentWeaponRestoreState
    {
        None,
        Visible,
        VisibleAndImage,
    }
}
