namespace BrateVo.DotRike
{
    public enum ItemStorageType
    {
        Baggage = 0,
        Storehouse = 1,
        // The bag of the chosen character and the plain home list open the bag and storehouse
        // tabs, and act on those lists.
        MyBag = Baggage,
        Normal = Storehouse,
    }
}
