using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Something that can be bought. Price is the game-currency price (null: not sold for gold or
    /// medals); ProductIds are the store ids (null: not sold for money; Id.ToString() is the id
    /// the store knows it by). Items are what the purchase gives.
    /// </summary>
    public class ProductMaster
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public Price Price { get; private set; }

        public PlatformId[] ProductIds { get; private set; }

        public ProductType ProductType { get; private set; }

        public IEnumerable<RewardItem> Items { get; private set; }
    }
}
