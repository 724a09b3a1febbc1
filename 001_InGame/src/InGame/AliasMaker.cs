/*
 * Gives each wand, potion, accessory and magic item master a shuffled alias taken from the alias
 * master, and formats it for display. The constructor builds the whole id-to-alias map from the
 * given random source. GetAlias reads that map and returns the item's own name for other
 * categories or unknown ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneLio.Randoms;
using BrateVo.DotRike;

namespace InGame
{
	public class AliasMaker
	{
		#region

		bool IsAliasItemType(ItemCategoryType itemCategoryType)
		{
			switch (itemCategoryType)
			{
				// 杖(Wand)
				case ItemCategoryType.Wand:
				// 薬(Potion)
				case ItemCategoryType.Potion:
				// 腕輪(Accessories)
				case ItemCategoryType.Accessories:
				// 魔石(Magic)
				case ItemCategoryType.Magic:
					return true;
			}

			return false;
		}

		#endregion
	
		Dictionary<int, string> _aliasMap = new Dictionary<int, string>();

		public AliasMaker(IEnumerable<ItemMaster> itemMasters, AliasMaster aliasMaster, RandomBase random)
		{
			Setup(itemMasters, aliasMaster, random);
		}

		void Setup(IEnumerable<ItemMaster> itemMasters, AliasMaster aliasMaster, RandomBase random)
		{
			var masters = itemMasters.Where(e => IsAliasItemType(e.Type)).ToArray();
			var aliases = CreateAliases(masters.Length, aliasMaster, random);
			
			Assert.IsTrue(masters.Length == aliases.Length);
			for (var i = 0; i < masters.Length; i++)
			{
				// Dictionary.Add throws if two matching masters share an Id.
				_aliasMap.Add(masters[i].Id, aliases[i]);
			}
		}

		string[] CreateAliases(int length, AliasMaster aliasMaster, RandomBase random)
		{
			var template = aliasMaster.Aliases.Copy();
			template.Shuffle(random);
			var result = template;

			// When there are fewer aliases than items, the shuffled list is repeated with a
			// numeric suffix: with aliases A, B, C and 7 items the result is A, B, C, A1, B1, C1,
			// A2.
			var n = 1;
			while (result.Length < length)
			{
				result = result.Concat(template.Select(e => string.Format("{0}{1}", e, n))).ToArray();
				++n;
			}

			return result.Take(length).ToArray();
		}

		public string GetAlias(ItemMaster itemMaster)
		{
			string alias;
			if (_aliasMap.TryGetValue(itemMaster.Id, out alias))
			{
				switch (itemMaster.Type)
				{
					case ItemCategoryType.Wand:
						return string.Format(TermDefinition.DungeonPage.AliasOfWandFormat, alias);
					case ItemCategoryType.Potion:
						return string.Format(TermDefinition.DungeonPage.AliasOfPotionFormat, alias);
					case ItemCategoryType.Accessories:
						return string.Format(TermDefinition.DungeonPage.AliasOfAccessoryFormat, alias);
					case ItemCategoryType.Magic:
						return string.Format(TermDefinition.DungeonPage.AliasOfMagicFormat, alias);
				}
			}

			return itemMaster.Name;
		}
	}
}
