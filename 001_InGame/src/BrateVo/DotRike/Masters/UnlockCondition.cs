using System;

namespace BrateVo.DotRike
{
    /// <summary>
    /// What opens a character or an expedition.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(UnlockCondition.JsonConverter))]
    public abstract class UnlockCondition
    {
        public UnlockConditionType Discriminator { get; private set; }

        internal class JsonConverter : DiscriminatedJsonConverter<UnlockCondition, UnlockConditionType>
        {
            protected override Type GetConcreteType(UnlockConditionType discriminator)
            {
                switch (discriminator)
                {
                    case UnlockConditionType.Paid: return typeof(UnlockConditionPaid);
                    case UnlockConditionType.Dungeon: return typeof(UnlockConditionDungeon);
                    case UnlockConditionType.Expedition: return typeof(UnlockConditionExpedition);
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Opened only by buying the product.
    /// </summary>
    public class UnlockConditionPaid : UnlockCondition
    {
        public int ProductMasterId { get; private set; }

        public ProductMaster ProductMaster { get; internal set; }
    }

    /// <summary>
    /// Opened by clearing a dungeon Count times.
    /// </summary>
    public class UnlockConditionDungeon : UnlockCondition
    {
        public int DungeonMasterId { get; private set; }

        public DungeonMaster DungeonMaster { get; internal set; }

        public int Count { get; private set; }
    }

    /// <summary>
    /// Opened by finishing another expedition Count times.
    /// </summary>
    public class UnlockConditionExpedition : UnlockCondition
    {
        public int ExpeditionMasterId { get; private set; }

        public ExpeditionMaster ExpeditionMaster { get; internal set; }

        public int Count { get; private set; }
    }
}
