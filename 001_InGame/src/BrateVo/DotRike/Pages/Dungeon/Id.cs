namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// Property names of the view models as constants a switch can test: Id&lt;Model&gt;._.Name is
    /// "Name". The type argument says whose property the name is.
    /// </summary>
    public static class Id<T>
    {
        public static class _
        {
            public const string Item = nameof(Item);
            public const string IsEquipped = nameof(IsEquipped);
            public const string ItemName = nameof(ItemName);
            public const string ProductMaster = nameof(ProductMaster);
        }
    }
}
