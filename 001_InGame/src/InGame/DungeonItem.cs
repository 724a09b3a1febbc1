/*
 * Models one item instance in a dungeon run on top of an ItemMaster record. The master supplies
 * category, name, description and base abilities. The instance keeps its own Value, bonus and
 * temporary ability, curse, mimic and identification state, and identification plus Alias decide
 * what players see. Actions go to a skill built from the master in the constructor, Value changes
 * are pushed to ValueChanged, and ToItem and ToInterruptionData produce the records
 * DungeonItemFactory reads back.
 */
using WelneLio.Randoms;
using BrateVo.DotRike;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace InGame
{
	public class DungeonItem
	{
		/// <summary>
		/// Pushes each new Value; nothing can subscribe before the constructor ends, so observers
		/// only see later changes.
		/// </summary>
		readonly Subject<int> _valueChanged = new Subject<int>();

		int _value;
		ItemMaster _master;
		SkillBase _skill;
		int? _mimicEnemyId;

		public ItemCategoryType Type => _master.Type;

		public bool IsWeapon { get { return Type == ItemCategoryType.Weapon; } }
		public bool IsShield { get { return Type == ItemCategoryType.Shield; } }
		public bool IsArrow { get { return Type == ItemCategoryType.Arrow; } }
		public bool IsFood { get { return Type == ItemCategoryType.Food; } }
		public bool IsPotion { get { return Type == ItemCategoryType.Potion; } }
		public bool IsMagic { get { return Type == ItemCategoryType.Magic; } }
		public bool IsWand { get { return Type == ItemCategoryType.Wand; } }
		public bool IsGold { get { return Type == ItemCategoryType.Gold; } }
		public bool IsAccessory { get { return Type == ItemCategoryType.Accessory; } }
		public bool IsCrystal { get { return Type == ItemCategoryType.Crystal; } }
		public bool IsFeed { get { return Type == ItemCategoryType.Feed; } }
		public string Desc
		{
			get
			{
				var identifiedDesc = false;
				// Plain categories always show their description, while potion, magic, wand and
				// accessory show it once the state is anything but Unidentified, so an indirectly
				// identified wand already shows its text.
				switch (Type)
				{
					case ItemCategoryType.Weapon:
					case ItemCategoryType.Shield:
					case ItemCategoryType.Arrow:
					case ItemCategoryType.Food:
					case ItemCategoryType.Gold:
					case ItemCategoryType.Crystal:
					case ItemCategoryType.Feed:
						identifiedDesc = true;
						break;
					case ItemCategoryType.Potion:
					case ItemCategoryType.Magic:
					case ItemCategoryType.Wand:
					case ItemCategoryType.Accessory:
						if (this.IdentificationState != ItemIdentificationState.Unidentified)
						{
							identifiedDesc = true;
						}
						break;
					default:
						Assert.Fail();
						break;
				}

				if (!identifiedDesc)
				{
					return TermDefinition.Common.Unidentified;
				}
				return _master.Description;
			}
		}
		public int ImageId => _master.ImageId;
		public int Order => _master.Order;
		public BonusAbility BonusAbility { get; private set; }
		public Ability TemporaryAbility { get; private set; }

		public bool HasAbility(AbilityType type)
		{
			// A match in the master's abilities, the bonus ability or the temporary ability
			// counts.
			foreach (var a in _master.Abilities.EmptyIfNull())
			{
				if (a.Id == type)
				{
					return true;
				}
			}
			if (BonusAbility != null)
			{
				if (BonusAbility.Ability.Id == type)
				{
					return true;
				}
			}
			if (TemporaryAbility != null)
			{
				if (TemporaryAbility.Id == type)
				{
					return true;
				}
			}
			return false;
		}

		public int MasterId => _master.Id;
		public ItemMaster Master { get { return _master; } }
		public int Id { get; private set; }
		public int Strength { get { return _master.Strength; } }

		public IObservable<int> ValueChanged => _valueChanged;
		/// <summary>
		/// For arrows and wands this is a quantity changed by IncreaseValue and DecreaseValue; for
		/// weapons and shields it is a strength correction that can be negative.
		/// </summary>
		public int Value
		{
			get
			{
				return _value;
			}

			private set
			{
				_value = value;
				_valueChanged.OnNext(value);
			}
		}

		public bool IsMimic { get { return _mimicEnemyId.HasValue; } }
		public ItemIdentificationState IdentificationState { get; private set; }

		/// <summary>
		/// Indirect identification is enough for potions and magic, but wands and accessories still
		/// count as unidentified and keep the unidentified color.
		/// </summary>
		public bool IsUnidentified
		{
			get
			{
				if (IdentificationState == ItemIdentificationState.Unidentified)
				{
					return true;
				}

				if (IdentificationState == ItemIdentificationState.IndirectlyIdentified)
				{
					switch (Type)
					{
						case ItemCategoryType.Wand:
						case ItemCategoryType.Accessory:
							return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Set only by SetUnidentified; items created identified have none, and
		/// DisplayNameWithColor reads it only in the Unidentified state.
		/// </summary>
		string Alias { get; set; }

		public bool IsCursed { get; private set; }

		public bool HasAnySkill => !(_skill is SkillNone);
		public bool CanEquip => Type == ItemCategoryType.Weapon || Type == ItemCategoryType.Shield || Type == ItemCategoryType.Arrow || Type == ItemCategoryType.Accessory;
		public bool ShouldDisplayWandHitEffect => _skill.ShouldDisplayWandHitEffect;

		string NameColor
		{
			get
			{
				if (IsUnidentified)
				{
					return ColorConstants.UnidentifiedColor;
				}
				return TrueNameColor;
			}
		}

		string TrueNameColor => ItemExtensions.GetFontColor(ToItem());
		public string TrueName => _master.GetDisplayName(Value);
		public string TrueNameWithColor => _master.GetDisplayNameWithColor(Value, TrueNameColor);
		/// <summary>
		/// Unidentified shows the alias; an indirectly identified wand shows the master name
		/// without its Value, in the unidentified color; every other case shows the full name built
		/// from Value.
		/// </summary>
		public string DisplayNameWithColor
		{
			get
			{
				if (IdentificationState == ItemIdentificationState.Unidentified)
				{
					return Alias.ToRichText(NameColor);
				}

				if (IsWand)
				{
					if (this.IdentificationState == ItemIdentificationState.IndirectlyIdentified)
					{
						return _master.Name.ToRichText(NameColor);
					}
				}

				return TrueNameWithColor;
			}
		}
		public SkillExecuteType SkillExecuteType => _skill.SkillExecuteType;
		public SkillType SkillId => _skill.SkillId;

		public bool IsEscape => _skill.IsEscape;
		public SkillEscapeDungeonType EscapeType => _skill.EscapeType;

		/// <summary>
		/// Every item starts Identified and the factory hides it afterwards. Weapons and shields
		/// are clamped to StrengthUpgradeUpperLimit, e.g. value 5 with limit 3 becomes 3.
		/// </summary>
		public DungeonItem(int id, ItemMaster master, BonusAbility bonusAbility, int value = 1)
		{
			Id = id;
			_master = master;
			Value = value;
			BonusAbility = bonusAbility;
			_skill = SkillFactory.Create(_master.Skill, new SkillOwner(SkillOwnerType.Item, master.SkillId, null, master, null));
			IdentificationState = ItemIdentificationState.Identified;

			if (master.Type == ItemCategoryType.Weapon || master.Type == ItemCategoryType.Shield)
			{
				Value = Math.Min(master.StrengthUpgradeUpperLimit, Value);
			}
		}

		#region デバッグ用メソッド
		public void Debug_AddBonusAbility(Ability ability)
		{
			BonusAbility = ability == null ? null : new BonusAbility(1, ability);
		}
		#endregion // デバッグ用メソッド

		/// <summary>
		/// Requires the item not be Unidentified already and accepts only the two hidden states;
		/// the alias comes from the AliasMaker for this master.
		/// </summary>
		public void SetUnidentified(ItemIdentificationState identificationState, AliasMaker aliasMaker)
		{
			Assert.IsFalse(this.IdentificationState == ItemIdentificationState.Unidentified);
			Assert.IsTrue(identificationState == ItemIdentificationState.IndirectlyIdentified || identificationState == ItemIdentificationState.Unidentified);
			IdentificationState = identificationState;
			Alias = aliasMaker.GetAlias(_master);
		}

		public void SetMimic(int mimicEnemyId)
		{
			Assert.IsFalse(IsMimic);

			_mimicEnemyId = mimicEnemyId;
		}

		public void SetCurse()
		{
			Assert.IsFalse(IsCursed);
			Assert.IsTrue(IsWeapon || IsShield || IsAccessory);
			IsCursed = true;
		}

		internal void SetTemporaryAbility(Ability temporaryAbility)
		{
			TemporaryAbility = temporaryAbility;
		}

		public int GetMimicEnemyId()
		{
			Assert.IsTrue(_mimicEnemyId.HasValue);
			return _mimicEnemyId.Value;
		}

		public bool HasSkill(SkillType skillType)
		{
			return _skill.SkillId == skillType;
		}

		/// <summary>
		/// Lazily yields matches from master, bonus and temporary abilities in that order, so one
		/// type can yield several values.
		/// </summary>
		public IEnumerable<int> GetAbilityValues(AbilityType abilityType)
		{
			// ダンジョン固有スキル
			foreach (var a in _master.Abilities.EmptyIfNull())
			{
				if (a.Id == abilityType)
				{
					yield return a.Value;
				}
			}

			// ボーナス固有スキル
			if (BonusAbility != null)
			{
				if (BonusAbility.Ability.Id == abilityType)
				{
					yield return BonusAbility.Ability.Value;
				}
			}

			// 一時固有スキル
			if (TemporaryAbility != null)
			{
				if (TemporaryAbility.Id == abilityType)
				{
					yield return TemporaryAbility.Value;
				}
			}
		}

		/// <summary>
		/// スキルが持っている指定した固有能力の合計を取得する
		/// </summary>
		/// <param name="abilityType">固有能力タイプ</param>
		/// <returns>スキルが持っている指定した固有能力の合計</returns>
		public int? GetAbilitySumValue(AbilityType abilityType)
		{
			// Returns null rather than 0 when nothing matches, so callers can tell an absent
			// ability from a zero sum.
			var values = GetAbilityValues(abilityType);
			if (values.Any())
			{
				return values.Sum();
			}

			return null;
		}

		public void IdentifyDirectly()
		{
			IdentificationState = ItemIdentificationState.Identified;
		}

		public void IdentifyIndirectly()
		{
			if (IdentificationState == ItemIdentificationState.Identified)
			{
				return;
			}
			IdentificationState = ItemIdentificationState.IndirectlyIdentified;
		}

		/// <summary>
		/// Each Use and Hit overload returns the skill's enumerator unrun; the caller must step it
		/// for the effect to happen.
		/// </summary>
		public System.Collections.IEnumerator Use(CharacterBase sender, MainSystem sys)
		{
			return _skill.Use(sender, sys);
		}

		public System.Collections.IEnumerator Use(CharacterBase sender, DungeonItem targetItem, MainSystem sys)
		{
			return _skill.Use(sender, targetItem, sys);
		}

		public System.Collections.IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
		{
			return _skill.Hit(sender, target, sys);
		}

		public System.Collections.IEnumerator Hit(CharacterBase sender, Loc target, MainSystem sys)
		{
			return _skill.Hit(sender, target, sys);
		}

		public void IncreaseValue(int n)
		{
			Assert.IsTrue(IsArrow || IsWand);
			Value += n;
		}

		/// <summary>
		/// Checked after subtracting: arrows must stay above zero, wands may reach exactly zero.
		/// </summary>
		public void DecreaseValue(int n)
		{
			Assert.IsTrue(IsArrow || IsWand);
			Value -= n;
			if (IsArrow)
			{
				Assert.IsTrue(Value > 0);
			}
			if (IsWand)
			{
				Assert.IsTrue(Value >= 0);
			}
		}

		public void Repair()
		{
			Assert.IsTrue(IsWeapon || IsShield);
			if (Value < 0)
			{
				Value = 0;
			}
		}

		/// <summary>
		/// The cap is the upgrade limit but never below 0; limit 3 and Value 3 give next min(3, 4)
		/// = 3, so false, while Value -2 gives next -1 and true.
		/// </summary>
		public bool CanUpgradeStrength()
		{
			Assert.IsTrue(this.IsWeapon || this.IsShield);
			var current = Value;
			var next = Math.Min(Math.Max(0, _master.StrengthUpgradeUpperLimit), Value + 1);
			return current < next;
		}

		/// <summary>
		/// Same cap as CanUpgradeStrength; limit 4, Value 2 and delta 5 give min(4, 7) = 4 and
		/// true. True only when Value actually rose.
		/// </summary>
		public bool UpgradeStrength(int delta)
		{
			Assert.IsTrue(IsWeapon || IsShield);
			var beforeValue = Value;
			Value = Math.Min(Math.Max(0, _master.StrengthUpgradeUpperLimit), Value + delta);
			var isUpgraded = beforeValue < Value;
			return isUpgraded;
		}

		/// <summary>
		/// Value 1, delta 3 and lower limit -2 give max(-2, -2) = -2 and true; a Value already at
		/// the limit stays and returns false.
		/// </summary>
		public bool DowngradeStrength(int delta, int equipmentCorrectionValueLowerLimit)
		{
			Assert.IsTrue(IsWeapon || IsShield);
			Assert.IsTrue(delta > 0);
			var beforeValue = Value;
			Value = Math.Max(equipmentCorrectionValueLowerLimit, Value - delta);
			var isDowngraded = beforeValue > Value;
			return isDowngraded;
		}

		public void RemoveCurse()
		{
			IsCursed = false;
		}

		/// <summary>
		/// Needs at least two arrows so the stack keeps one; the split-off arrow gets a new id from
		/// the factory counter and the same master and bonus ability.
		/// </summary>
		public DungeonItem RemoveOne()
		{
			Assert.IsTrue(IsArrow);
			Assert.IsTrue(Value > 1);

			DecreaseValue(1);
			return DungeonItemFactory.CreateWithValue(this, 1);
		}

		/// <summary>
		/// Requires a bonus ability. With rankUpProbability 30, a draw of 12 redraws at
		/// CorrectedRank + 1; the result replaces the Ability inside the existing BonusAbility
		/// object, and the return value reports only the rank-up.
		/// </summary>
		public bool RedrawBonusAbility(MasterRepository masters, int rankUpProbability, RandomBase random)
		{
			var upSuccess = false;
			var currentRank = BonusAbility.CorrectedRank;
			if (random.Next(100) < rankUpProbability)
			{
				upSuccess = true;
				++currentRank;
			}
			var redrawn = masters.RedrawAbility(currentRank, BonusAbility.Ability, Master, random);
			BonusAbility.Ability = redrawn.Ability;
			return upSuccess;
		}

		/// <summary>
		/// Adds position, discovery, mimic, identification and temporary ability to the ToItem
		/// snapshot; row and column default to 0.
		/// </summary>
		public ItemInterruptionData ToInterruptionData(int row = 0, int col = 0, bool isDiscovered = false)
		{
			var loc = new Loc(row, col);
			return new ItemInterruptionData(ToItem(), loc.ToInterruptionData(), isDiscovered, _mimicEnemyId, IdentificationState, TemporaryAbility);
		}

		/// <summary>
		/// Carries only id, master id, Value, bonus ability and curse.
		/// </summary>
		public Item ToItem()
		{
			return new Item(Id, MasterId, Value, BonusAbility, IsCursed);
		}
	}
}
