/*
 * Reads a price from JSON by mapping its discriminator to a concrete class, Gold to PriceGold and
 * Medal to PriceMedal, both of which add nothing to the shared Value.
 */
using System;

namespace BrateVo.DotRike
{
    /// <summary>
    /// What a product costs in game currency.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(Price.JsonConverter))]
    public abstract class Price
    {
        public PriceType Discriminator { get; private set; }

        /// <summary>
        /// The amount, counted in the currency that the concrete subclass stands for.
        /// </summary>
        public int Value { get; private set; }

        internal class JsonConverter : DiscriminatedJsonConverter<Price, PriceType>
        {
            protected override Type GetConcreteType(PriceType discriminator)
            {
                switch (discriminator)
                {
                    case PriceType.Gold: return typeof(PriceGold);
                    case PriceType.Medal: return typeof(PriceMedal);
                }
                // Gold and Medal are the only discriminators given a concrete type here.
                return null;
            }
        }
    }

    public class PriceGold : Price
    {
    }

    public class PriceMedal : Price
    {
    }
}
