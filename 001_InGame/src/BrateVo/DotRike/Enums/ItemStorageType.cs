namespace BrateVo.DotRike
{
    public enum ItemStorageType
    {
        Baggage = 0,
        MyBag = 1,
        Normal = 2,
        Storehouse = 3,
    }
}
