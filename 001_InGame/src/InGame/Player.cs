/*
 * The player character keeps its stats, bag, crystal slots, equipment slots and ability totals,
 * and reports changes through reactive streams. It is built from saved values, and
 * ToInterruptionData writes the same fields back, with InitItems refilling both collections
 * afterwards. Equipment changes go through EquipInternal, which updates the slot properties, the
 * sealing flags, the view and the equipment stream. Those slot properties, the talent array, the
 * boost ability and the headgear feed FilterAbilityValues, which Offense, Defense, turn upkeep and
 * the downgrade checks read. Removing a bag item always unequips it first, so a slot never points
 * at an item that is no longer held.
 */
using WelneLio.Randoms;
using BrateVo.DotRike;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UniRx;
using UnityEngine;

namespace InGame
{
	public class Player : CharacterBase
	{
		/// <summary>
		/// Frame numbers of the player's motions at which the next beat of an action starts.
		/// </summary>
		public enum Ani
		{
			Throw = 6,
			ShotNormal = 12,
			ThrowLast = 14,
		}

		/// <summary>
		/// Fraction of progress toward the next level, as returned by the exp table; it is only
		/// set, never computed here.
		/// </summary>
		ReactiveProperty<float> _expGauge = new ReactiveProperty<float>(0f);
		ReactiveCollection<DungeonItem> _items = new ReactiveCollection<DungeonItem>();
		ReactiveCollection<DungeonItem> _crystals = new ReactiveCollection<DungeonItem>();
		Subject<int> _arrowCountChanged = new Subject<int>();
		Subject<ItemMaster> _equipmentChanged = new Subject<ItemMaster>();
		Subject<Unit> _itemSorted = new Subject<Unit>();
		Action<StatusType> _onStatusAdded;
		Action<StatusType> _onStatusRemoved;
		/// <summary>
		/// Holds the subscription to the equipped arrow stack's count; assigning a new Disposable
		/// disposes the previous one, so only the current stack feeds the arrow-count stream.
		/// </summary>
		SerialDisposable _equippedDisposable = new SerialDisposable();
		/// <summary>
		/// Flag set that starts with every bit on; ClearSealing turns bits off, which happens on
		/// equip (by category) and on continue.
		/// </summary>
		SealType _sealing = SealType.All;
		DungeonItem _equippedArrow;

		public IEnumerable<DungeonItem> Items => _items;
		public IEnumerable<DungeonItem> Crystals => _crystals;
		public override string Name => _master.Name;
		public IObservable<float> ObserveExpGaugeChanged => _expGauge.AsObservable();
		public IObservable<int> ObserveItemCountChanged => _items.ObserveCountChanged(true);
		public IObservable<CollectionAddEvent<DungeonItem>> ObserveItemAdd => _items.ObserveAdd();
		public IObservable<int> ObserveCrystalsCountChanged => _crystals.ObserveCountChanged(true);
		public IObservable<CollectionAddEvent<DungeonItem>> ObserveCrystalsAdd => _crystals.ObserveAdd();
		public IObservable<int> ObserveArrowCountChanged => _arrowCountChanged;
		public IObservable<ItemMaster> ObserveEquipmentChanged => _equipmentChanged;
		public IObservable<Unit> ObserveItemSorted => _itemSorted;

		public DungeonItem EquippedWeapon { get; private set; }
		public DungeonItem EquippedShield { get; private set; }
		public DungeonItem EquippedAccessory { get; private set; }

		public DungeonItem EquippedArrow
		{
			get
			{
				return _equippedArrow;
			}
			private set
			{
				_equippedArrow = value;
				// Listeners get the current count at once, then every later change of that stack;
				// unequipping sends 0 and drops the subscription.
				if (value != null)
				{
					_arrowCountChanged.OnNext(value.Value);
					_equippedDisposable.Disposable = value.ValueChanged.Subscribe(count => _arrowCountChanged.OnNext(count));
				}
				else
				{
					_arrowCountChanged.OnNext(0);
					_equippedDisposable.Disposable = null;
				}
			}
		}

		public ItemMaster Headgear { get; private set; }
		public CharacterSkillEntry[] SkillEntries => _master.SkillEntries.EmptyIfNull().ToArray();
		public DamageCause DeathReason { get; private set; }
		public override int Exp
		{
			get { return _exp; }
			protected set { _exp = value; }
		}
		public override int Offense
		{
			get
			{
				// Each part is floored at 0 before adding: a weapon with Strength 5 and Value -8
				// adds 0, and an ability total of 3 then gives Offense 3; with no weapon and no
				// ability source the result is 0.
				var equipmentAttack = EquippedWeapon == null ? 0 : Math.Max(0, EquippedWeapon.Strength + EquippedWeapon.Value);
				var abilityAttack = Math.Max(0, GetAbilitySumValue(AbilityType.AttackIncreaseByAbility) ?? 0);
				return equipmentAttack + abilityAttack;
			}
		}
		public override int Defense
		{
			get
			{
				var equipmentDefence = EquippedShield == null ? 0 : Math.Max(0, EquippedShield.Strength + EquippedShield.Value);
				var abilityDefence = Math.Max(0, GetAbilitySumValue(AbilityType.DefenceIncreaseByAbility) ?? 0);
				return equipmentDefence + abilityDefence;
			}
		}
		public ItemIdentificationManager ItemIdentificationManager { get; private set; }
		public int ItemMaxCount => _master.ItemMaxCount;
		public int CrystalMaxCount => _master.CrystalMaxCount;
		/// <summary>
		/// Counts only the bag, not crystals, which have their own cap.
		/// </summary>
		public bool BaggageIsFull => Items.Count() >= ItemMaxCount;
		public Ability BoostAbility { get; private set; }
		public override int MaxHpUpperLimit => _maxHpUpperLimit;
		public int AttackBaseValue { get; private set; }
		public int? DoubleSpeedStep { get; set; }
		/// <summary>
		/// Threshold comparison against the current and maximum value; the threshold comes from the
		/// settings master in the constructor.
		/// </summary>
		public bool IsAlertHp => _isAlertHp.EqualOrLessThan(Hp, MaxHp);
		public bool IsAlertSatiety => _isAlertSatiety.EqualOrLessThan(Satiety, MaxSatiety);
		public bool IsSkinDiving { get; private set; }
		public bool IsBoosting => BoostAbility != null;
		public bool IsVisibleGhost => IsStatus(StatusType.VisibilityGhost);

		public SealType Sealing => _sealing;

		/// <summary>
		/// AND with the complement clears only the given bits and leaves the rest as they were.
		/// </summary>
		public void ClearSealing(SealType type) => _sealing &= ~type;

		/// <summary>
		/// ゲームオーバー後コンティニューされるたびに増える
		/// </summary>
		public int ContinueCount { get; private set; }

		/// <summary>
		/// Each continue also lifts the game-over curse seal before the counter rises.
		/// </summary>
		public void IncreaseContinueCount()
		{
			ClearSealing(SealType.ItemCursedByGameOver);
			ContinueCount += 1;
		}

		Loc _loc;
		CharacterMaster _master;
		int _exp;
		HpNaturalHealingUpdater _hpNaturalHealingUpdater;
		Ability[] _talentAbilities;
		ThresholdChecker _isAlertHp;
		ThresholdChecker _isAlertSatiety;
		SatietyUpdater _satietyUpdater;
		DirectionGuideView _directionGuideView;
		int _maxHpUpperLimit;
		int _maxPowerUpperLimit;

		/// <summary>
		/// Upper limits take the larger of the saved value and the setting, so a saved MaxHp of 120
		/// under a setting of 100 keeps 120 as the limit instead of being cut down. Items are not
		/// passed here; InitItems must be called once afterwards.
		/// </summary>
		public Player(CharacterMaster master, HpData hp, SatietyData satiety, SatietyUpdater satietyUpdater, int power, int maxPower, int exp, int gold, Loc loc, Dir dir, bool isSkinDiving, IEnumerable<int> identifiedItemMasterIds, int initialHpNaturalHealingFraction, SSCharacter ssCharacter, GameSettingMasterDungeon settingMaster, PlayerExpTable expTable, Ability boostAbility, SealType sealing, int continueCount, int deathReason) : base(loc, dir, ssCharacter)
		{
			_master = master;
			HpData.Value = hp;
			SatietyData.Value = satiety;
			_satietyUpdater = satietyUpdater;
			Power = power;
			MaxPower = maxPower;
			_talentAbilities = master.Abilities.EmptyIfNull().ToArray();
			BoostAbility = boostAbility;
			Exp = exp;
			Gold.Value = gold;
			IsSkinDiving = isSkinDiving;
			_maxHpUpperLimit = Math.Max(hp.MaxHp, settingMaster.PlayerMaxHp);
			_maxPowerUpperLimit = Math.Max(maxPower, settingMaster.PlayerMaxPower);
			_sealing = sealing;
			ContinueCount = continueCount;

			// Unpacks the saved death reason: the cause type is in the bits above 16 and the
			// source master id is in the low 16 bits, for example 196728 gives type 3 and id 120.
			// This matches the packing in ToInterruptionData, so ids must lie in 0..65535 to
			// round-trip.
			var deathCauseType = (CauseType)(deathReason >> 16);
			var deathCauseSourceMasterId = deathReason & 0b1111_1111_1111_1111;
			DeathReason = new DamageCause(deathCauseType, deathCauseSourceMasterId);

			_hpNaturalHealingUpdater = new HpNaturalHealingUpdater(hp.MaxHp, settingMaster.PlayerHpNaturalHealing, initialHpNaturalHealingFraction);
			ItemIdentificationManager = new ItemIdentificationManager(identifiedItemMasterIds);
			_directionGuideView = new DirectionGuideView();

			// With no exp the level is left at its existing value and only the level-1 attack base
			// is set; otherwise level, gauge and attack base all come from the tuple CalcExpInfo
			// returns.
			if (Exp == 0)
			{
				AttackBaseValue = expTable.GetAttackBaseValue(1);
			}
			else
			{
				var expInfo = expTable.CalcExpInfo(Exp);
				Level.Value = expInfo.Item1;
				_expGauge.Value = expInfo.Item2;
				AttackBaseValue = expInfo.Item3;
			}
			_isAlertHp = new ThresholdChecker(settingMaster.PlayerHpAlertThreshold);
			_isAlertSatiety = new ThresholdChecker(settingMaster.PlayerSatietyAlertThreshold);
			// Ties the arrow subscription holder to the character's disposal.
			AddDisposable(_equippedDisposable);
			PlayWalk(Dir, false);
		}

		/// <summary>
		/// Snapshot used to resume play; bag items and crystals go into one Items array, and
		/// InitItems splits them again by category on load.
		/// </summary>
		public PlayerInterruptionData ToInterruptionData(ReplayManager replayManager) => new PlayerInterruptionData()
		{
			Loc = Loc.ToInterruptionData(),
			Dir = Dir,
			Hp = Hp,
			MaxHp = MaxHp,
			StatusData = ToStatusInterruptionData(),
			Satiety = Satiety,
			MaxSatiety = MaxSatiety,
			SatietyInternal = _satietyUpdater.ToInterruptionData(),
			Power = Power,
			MaxPower = MaxPower,
			Exp = Exp,
			Gold = Gold.Value,
			Items = GetAllItemInterruptionData().ToArray(),
			IsSkinDiving = IsSkinDiving,
			EquipmentItemIds = GetEquipmentItemIds(),
			IdentifiedItemMasterIds = ItemIdentificationManager.GetIdentifiedMasterIds(),
			HpNaturalHealingFraction = _hpNaturalHealingUpdater.HpFraction,
			DoubleSpeedStep = DoubleSpeedStep,
			ItemSortedOnTurn = replayManager.ItemSorted,
			IsBoosting = IsBoosting,
			EquippedHeadgearMasterId = Headgear?.Id,
			Sealing = Sealing,
			ContinueCount = ContinueCount,
			DeathReason = ((int)DeathReason.Type << 16) | DeathReason.SourceMasterId,
		};

		/// <summary>
		/// The assertion allows this only on an empty bag. Items with the Crystal category go to
		/// the crystal list, and everything else goes to the bag, in the given order.
		/// </summary>
		public void InitItems(DungeonItem[] dungeonItems)
		{
			Assert.IsTrue(_items.Count == 0);
			var partition = dungeonItems.Partition(e => e.Type == ItemCategoryType.Crystal);
			_crystals.AddRange(partition.Item1);
			_items.AddRange(partition.Item2);
		}

		/// <summary>
		/// Sums every MaxHpIncrease source currently active (equipment, talents, boost, headgear);
		/// IncreaseMaxHp still caps the result at the upper limit.
		/// </summary>
		public void SetupReinforcementByAbility()
		{
			// HP増加
			var hpIncreaseValue = FilterAbilityValues(AbilityType.MaxHpIncrease).Sum();
			if (hpIncreaseValue > 0)
			{
				IncreaseMaxHp(hpIncreaseValue);
			}
		}

		public override void RestoreStatus(int[] interruptionData, int? doubleSpeedStep)
		{
			// The base restore gets null for the double-speed step; the player keeps its own copy
			// in DoubleSpeedStep instead.
			base.RestoreStatus(interruptionData, null);
			DoubleSpeedStep = doubleSpeedStep;
		}

		/// <summary>
		/// Lazy sequence: all bag items first, then crystals.
		/// </summary>
		IEnumerable<ItemInterruptionData> GetAllItemInterruptionData()
		{
			foreach (var item in _items)
			{
				yield return item.ToInterruptionData();
			}
			
			foreach (var item in _crystals)
			{
				yield return item.ToInterruptionData();
			}
		}

		public override void IncreaseMaxHp(int value)
		{
			// Clamps the gain to the room left under the limit and never below 0: MaxHp 95, limit
			// 100 and value 10 give 5, and both Hp and MaxHp rise by 5.
			var adjustedValue = Math.Max(0, Math.Min(value, (MaxHpUpperLimit - MaxHp)));

			if (adjustedValue > 0)
			{
				HpData.Value = new HpData(HpData.Value.Hp + adjustedValue, HpData.Value.MaxHp + adjustedValue);
				_hpNaturalHealingUpdater.UpdateMaxHp(MaxHp);
			}
		}

		/// <summary>
		/// MaxHp never falls below 1 and Hp is cut to fit: MaxHp 4, Hp 3 and value 7 give MaxHp 1
		/// and Hp 1. The healing updater is told the new maximum.
		/// </summary>
		public void DecreaseMaxHp(int value)
		{
			// HPが1以下になるとゲームオーバーの為、残りMAX HPは最低1に設定する
			var remainMaxHp = Math.Max(1, (MaxHp - value));
			HpData.Value = new HpData(Math.Min(Hp, remainMaxHp), remainMaxHp);
			_hpNaturalHealingUpdater.UpdateMaxHp(remainMaxHp);
		}

		/// <summary>
		/// Negative deltas count as 0, so MaxPower never drops here and never exceeds the upper
		/// limit fixed in the constructor.
		/// </summary>
		public override void IncreaseMaxPower(int delta)
		{
			var adjustedDelta = Math.Max(0, delta);
			MaxPower = Math.Min(MaxPower + adjustedDelta, _maxPowerUpperLimit);
		}

		int[] GetEquipmentItemIds() => EquippedItems().Select(e => e.Id).ToArray();

		/// <summary>
		/// Clears every slot and the headgear without any curse check, and updates the view for
		/// each.
		/// </summary>
		public void ResetEquipment()
		{
			RemoveEquipWeapon();
			RemoveEquipShield();
			RemoveEquipAccessory();
			RemoveEquipArrow();
			Headgear = null;
			View.RemoveHeadgear();
		}

		public void Debug_Init()
		{
			HpData.Value = new HpData(500, 500);
			Power = MaxPower = 10;
			_hpNaturalHealingUpdater = new HpNaturalHealingUpdater(MaxHp, 150, 0);
		}

		/// <summary>
		/// Refills HP, satiety and power to their current maxima without changing the maxima.
		/// </summary>
		public void Revive()
		{
			HpData.Value = new HpData(MaxHp, MaxHp);
			SatietyData.Value = new SatietyData(MaxSatiety, MaxSatiety);
			Power = MaxPower;
		}

		/// <summary>
		/// Removes the permission status only when the enemy house was visited; otherwise an empty
		/// list is passed.
		/// </summary>
		public void InitializationAtRevive(bool isEnemyHouseVisited)
		{
			ClearPermanentStatusFlags();

			// 敵が家に侵入できなくなる
			var removeStatusList = isEnemyHouseVisited ? new[] { StatusType.GhostHousePermission } : Enumerable.Empty<StatusType>().ToArray();

			RemoveStatusAll(removeStatusList);
		}

		/// <summary>
		/// Returns the character to a new-game state: level 1, no exp or gold, fresh HP and power
		/// from the master, no equipment and empty bag and crystals. MaxSatiety itself is kept.
		/// </summary>
		public void Reset(CharacterMaster characterMaster, MasterGetter masterGetter)
		{
			var dungeonSettingMaster = masterGetter.DungeonSettingMaster;
			var playerExpTable = masterGetter.PlayerExpTable;
			var hp = characterMaster.InitialHp;
			HpData.Value = new HpData(hp, hp);
			SatietyData.Value = new SatietyData(MaxSatiety, MaxSatiety);
			Power = MaxPower = characterMaster.Power;
			_hpNaturalHealingUpdater = new HpNaturalHealingUpdater(hp, dungeonSettingMaster.PlayerHpNaturalHealing, 0);
			Level.Value = 1;
			Exp = 0;
			_expGauge.Value = 0;
			Gold.Value = 0;
			AttackBaseValue = playerExpTable.GetAttackBaseValue(Level.Value);

			ResetEquipment();

			_items.Clear();
			_crystals.Clear();
		}

		/// <summary>
		/// Reference comparison across bag and crystals; an equal but separate instance does not
		/// count.
		/// </summary>
		public bool IsOwnItem(DungeonItem item)
		{
			for (var i = 0; i < _items.Count; i++)
			{
				if (item == _items[i])
				{
					return true;
				}
			}

			for (var i = 0; i < _crystals.Count; i++)
			{
				if (item == _crystals[i])
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Stored callbacks run after the base handling in OnStatusAdded and OnStatusRemoved; a
		/// later call replaces both.
		/// </summary>
		public void SetCallback(Action<StatusType> onStatusAdded, Action<StatusType> onStatusRemoved)
		{
			_onStatusAdded = onStatusAdded;
			_onStatusRemoved = onStatusRemoved;
		}

		/// <summary>
		/// The result is clamped to 1..MaxHp, so a swap can never kill the player.
		/// </summary>
		public override void SwapHp(int toHp)
		{
			var adjustedHp = Math.Max(1, Math.Min(toHp, MaxHp));
			HpData.Value = new HpData(adjustedHp, MaxHp);
		}

		public override void DamageHp(int damage, DamageCause cause, RandomBase random)
		{
			// Damage-cut status zeroes all damage except hunger, so starvation still hurts while
			// it is active.
			if (IsStatus(StatusType.HpDamageCut) && cause.Type != CauseType.Hunger)
			{
				damage = 0;
			}
			base.DamageHp(damage, cause, random);
			// The death cause is recorded only when this hit leaves HP at 0 or below; the value is
			// then packed into the save data.
			if (Hp <= 0)
			{
				DeathReason = cause;
			}
		}

		public override void UpdateLoc(Loc loc)
		{
			base.UpdateLoc(loc);
			SyncCameraPosition();
		}

		/// <summary>
		/// Centers the main camera on the character plus a vertical offset and sets z to 0.
		/// </summary>
		public void SyncCameraPosition()
		{
			var x = Position.x;
			var y = Position.y;
			var offsetY = Utils.GetCameraOffsetY();
			Camera.main.transform.position = new Vector3(x, y + offsetY, 0f);
		}

		public void HideDirection()
		{
			_directionGuideView.Hide();
		}

		public void ShowDirection(Dir dir, Floor floor)
		{
			_directionGuideView.Show(View.Position, dir, Loc, floor);
		}

		/// <summary>
		/// Clamps to 0..MaxHp, so healing past the maximum is dropped.
		/// </summary>
		public void UpdateHp(int hp)
		{
			HpData.Value = new HpData(Utils.Clamp(hp, 0, MaxHp), MaxHp);
		}

		public override string ToString()
		{
			return $"P: Loc:{Loc}";
		}

		/// <summary>
		/// Fixed slot order: weapon, shield, arrow, accessory; empty slots are skipped.
		/// </summary>
		public IEnumerable<DungeonItem> EquippedItems()
		{
			if (EquippedWeapon != null) { yield return EquippedWeapon; }
			if (EquippedShield != null) { yield return EquippedShield; }
			if (EquippedArrow != null) { yield return EquippedArrow; }
			if (EquippedAccessory != null) { yield return EquippedAccessory; }
		}

		/// <summary>
		/// Lazy and rebuilt on each enumeration, so it always reflects the current equipment,
		/// talents, boost ability and headgear.
		/// </summary>
		IEnumerable<int> FilterAbilityValues(AbilityType abilityType)
		{
			foreach (var item in EquippedItems())
			{
				foreach (var abilityValue in item.GetAbilityValues(abilityType))
				{
					yield return abilityValue;
				}
			}
			foreach (var ability in _talentAbilities)
			{
				if (ability.Id == abilityType) { yield return ability.Value; }
			}
			if (BoostAbility != null && BoostAbility.Id == abilityType) { yield return BoostAbility.Value; }
			if (Headgear != null)
			{
				foreach (var ability in Headgear.Abilities.EmptyIfNull())
				{
					if (ability.Id != abilityType) { continue; }
					yield return ability.Value;
				}
			}
		}

		/// <summary>
		/// Null means no source has this ability at all, which callers can tell apart from a total
		/// of 0; Offense and Defense read null as 0.
		/// </summary>
		public override int? GetAbilitySumValue(AbilityType abilityType)
		{
			var values = FilterAbilityValues(abilityType);
			return values.Any() ? values.Sum() : (int?)null;
		}

		/// <summary>
		/// Multiplies the mapped values and returns null when none exist. With the percent selector
		/// in OnTurnEnd, values 50 and 200 give 0.5 × 2.0 = 1.0.
		/// </summary>
		public override float? GetAbilityProductValue(AbilityType abilityType, Func<int, float> selector)
		{
			var any = false;
			var product = 1f;
			foreach (var item in FilterAbilityValues(abilityType))
			{
				product *= selector(item);
				any = true;
			}
			return any ? product : (float?)null;
		}

		public override int[] GetAbilityValues(AbilityType abilityType) => FilterAbilityValues(abilityType).ToArray();

		/// <summary>
		/// Concatenates the values of every given type, so a sum counts each source once per
		/// matching type.
		/// </summary>
		public int[] GetAbilityValues(params AbilityType[] abilityTypes) =>
			abilityTypes.SelectMany(e => FilterAbilityValues(e)).ToArray();

		public override bool HasAbility(AbilityType abilityType)
		{
			var any = FilterAbilityValues(abilityType).Any();
			return any;
		}

		public override bool HasItem(SkillType skillType, bool onlyIdentified)
		{
			DungeonItem _;
			return HasItem(skillType, onlyIdentified, out _);
		}

		/// <summary>
		/// Searches only the bag, not crystals, and returns the first match in bag order; with
		/// onlyIdentified, unidentified matches are skipped.
		/// </summary>
		public override bool HasItem(SkillType skillType, bool onlyIdentified, out DungeonItem dungeonItem)
		{
			dungeonItem = null;
			for (var i = 0; i < _items.Count; i++)
			{
				if (_items[i].SkillId != skillType) { continue; }
				if (onlyIdentified && _items[i].IsUnidentified) { continue; }
				dungeonItem = _items[i];
				return true;
			}
			return false;
		}

		public bool HasItem(ItemCategoryType categoryType)
		{
			for (var i = 0; i < _items.Count; i++)
			{
				if (_items[i].Type != categoryType) { continue; }
				return true;
			}
			return false;
		}

		public DungeonItem FindItem(SkillType skillType)
		{
			return HasItem(skillType, false, out DungeonItem item) ? item : null;
		}

		/// <summary>
		/// Counts bag entries, not stack sizes.
		/// </summary>
		public int CountItem(SkillType skillType) => _items.Count(e => e.SkillId == skillType);

		public bool IsReachAttack(Dir dir, Floor floor)
		{
			return floor.CanAdvance(Loc, dir, true);
		}

		/// <summary>
		/// Only unequipped bag items whose master does not forbid loss; crystals are never
		/// included.
		/// </summary>
		public IEnumerable<DungeonItem> CollectLosableItems()
		{
			return _items.Where(e => !IsEquipItem(e) && (e.Master.CannotLose == false));
		}

		public override bool ExistsLosableItem() => CollectLosableItems().Any();

		/// <summary>
		/// The candidates are sorted by id before choosing, so the pick depends only on the item
		/// ids and the random state, not on where items sit in the bag.
		/// </summary>
		public override DungeonItem TakeAwayRandomStealableItem(RandomBase random)
		{
			Assert.IsTrue(ExistsLosableItem());
			var candidates = CollectLosableItems().ToArray();
			Array.Sort(candidates, (a, b) => a.Id.CompareTo(b.Id));
			var target = candidates.Choose(random);
			return RemoveItem(target);
		}

		/// <returns>実際に奪ったアイテム</returns>
		public override DungeonItem[] Trip(int n, RandomBase random)
		{
			// Same id ordering as theft; if n exceeds the number of candidates, all of them are
			// removed and the returned array is shorter than n.
			var candidates = CollectLosableItems().ToArray();
			Array.Sort(candidates, (a, b) => a.Id.CompareTo(b.Id));
			var items = candidates.InplaceShuffle(random).Take(n).ToArray();
			for (var i = 0; i < items.Length; i++)
			{
				RemoveItem(items[i]);
			}
			return items;
		}

		/// <summary>
		/// Returns None with no weapon, Guarded when the summed fire protection triggers, and
		/// otherwise Downgraded or LowerLimit as reported by the item itself.
		/// </summary>
		public DowngradingEquipmentResultType DowngradeEquippedWeapon(int delta, int equipmentCorrectionValueLowerLimit, RandomBase random)
		{
			if (EquippedWeapon == null)
			{
				return DowngradingEquipmentResultType.None;
			}
			// 火の能力で確率でかばう
			var isFireProtection = GetAbilityValues(AbilityType.FireProtection, AbilityType.FireProtectionForE).Sum();
			// A total of 0 skips the random roll, so no random value is used when there is no
			// protection.
			if (isFireProtection > 0 && Utils.IsFire(isFireProtection, random))
			{
				return DowngradingEquipmentResultType.Guarded;
			}
			return EquippedWeapon.DowngradeStrength(delta, equipmentCorrectionValueLowerLimit) ? DowngradingEquipmentResultType.Downgraded : DowngradingEquipmentResultType.LowerLimit;
		}
		/// <summary>
		/// Same flow as the weapon version, using the shield's protection type together with the
		/// shared one.
		/// </summary>
		public DowngradingEquipmentResultType DowngradeEquippedShield(int delta, int equipmentCorrectionValueLowerLimit, RandomBase random)
		{
			if (EquippedShield == null)
			{
				return DowngradingEquipmentResultType.None;
			}
			// 火の能力で確率でかばう
			var isFireProtection = GetAbilityValues(AbilityType.FireProtectionByShield, AbilityType.FireProtectionForE).Sum();
			if (isFireProtection > 0 && Utils.IsFire(isFireProtection, random))
			{
				return DowngradingEquipmentResultType.Guarded;
			}
			return EquippedShield.DowngradeStrength(delta, equipmentCorrectionValueLowerLimit) ? DowngradingEquipmentResultType.Downgraded : DowngradingEquipmentResultType.LowerLimit;
		}

		/// <summary>
		/// Speed gives two actions and takes precedence over Stop. Under Stop, an even elapsed-turn
		/// count gives 0 actions and an odd one keeps 1, so turns 2 and 3 give 0 then 1. A null
		/// elapsed count fails the pattern and leaves 1.
		/// </summary>
		public override void OnTurnStart()
		{
			ActCount = 1;
			if (IsStatus(StatusType.Speed))
			{
				ActCount = 2;
			}
			else if (TryGetStatusElapsedTurns(StatusType.Stop) is int turnCount && turnCount % 2 == 0)
			{
				ActCount = 0;
			}
		}

		/// <summary>
		/// The base turn-end runs first. Healing and hunger are applied only on turns that actually
		/// elapse.
		/// </summary>
		public override void OnTurnEnd(int turnCount, bool isElapseTurn, RandomBase random)
		{
			base.OnTurnEnd(turnCount, isElapseTurn, random);

			if (isElapseTurn)
			{
				// Satiety is captured before the decrease. Natural healing needs satiety above 0
				// and HP above 0, and hunger damage needs satiety to have been 0 both before and
				// after this turn's decrease.
				var prevSatiety = Satiety;

				// HPの自然回復
				if (prevSatiety >0 && Hp > 0)
				{
					var healHp = _hpNaturalHealingUpdater.NextTurn();
					if (healHp > 0)
					{
						UpdateHp(Hp + healHp);
					}
				}

				// 空腹度を減らす
				if (HasAbility(AbilityType.HungerSturdy) == false)
				{
					// Ability values are percentages multiplied together; with none, the factor is
					// 1.
					var satietyAbilityProduct = GetAbilityProductValue(AbilityType.SatietyIncreaseByAbility, v => v / 100.0f);
					var decreaseValue = _satietyUpdater.Update(satietyAbilityProduct ?? 1f);
					DecreaseSatiety(decreaseValue);

					// 満腹度が0になると、HPが1ずつ減っていく。
					if (prevSatiety == 0 && Satiety == 0)
					{
						// Dropping from 1 to 0 deals no damage that turn; the next turn starts at
						// 0 and deals 1, and the hunger cause gets past damage cut.
						DamageHp(1, new DamageCause(CauseType.Hunger, 0), random);
					}
				}
			}
		}

		/// <summary>フロア移動時の初期化処理</summary>
		public void OnFloorMoving()
		{
			ClearStatus();
			Visible = true;
		}

		/// <summary>
		/// Merges the whole stack into the first bag entry that accepts it, and leaves the bag
		/// count unchanged when it does.
		/// </summary>
		bool AddArrow(DungeonItem arrowItem)
		{
			Assert.IsTrue(arrowItem.IsArrow);
			for (var i = 0; i < _items.Count; i++)
			{
				if (_items[i].CanAddArrow(arrowItem))
				{
					_items[i].IncreaseValue(arrowItem.Value);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Mirrors the branches of AddItem, so a true result here means AddItem will succeed for
		/// the same item and state.
		/// </summary>
		public bool CanAddItem(DungeonItem item)
		{
			if (item.IsGold)
			{
				return true;
			}
			if (item.IsCrystal)
			{
				return _crystals.Count < CrystalMaxCount;
			}
			if (_items.Count < ItemMaxCount)
			{
				return true;
			}
			// Even with a full bag, an arrow stack can still be taken if an existing stack accepts
			// it.
			if (item.IsArrow)
			{
				// 矢束は99までアイテムスペースが減らなくても拾える
				for (var i = 0; i < _items.Count; i++)
				{
					if (_items[i].CanAddArrow(item))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// アイテムを追加します
		/// </summary>
		public bool AddItem(DungeonItem item)
		{
			// Gold is added to the counter and not stored as an item. Crystals use their own cap.
			// Arrows try to merge before taking a new slot, and false means nothing changed.
			var succeeded = false;
			if (item.IsGold)
			{
				Gold.Value += item.Value;
				succeeded = true;
			}
			else if (item.IsCrystal)
			{
				if (_crystals.Count < CrystalMaxCount)
				{
					_crystals.Add(item);
					succeeded = true;
				}
			}
			else
			{
				if (item.IsArrow)
				{
					succeeded = AddArrow(item);
				}
				if (succeeded == false && _items.Count < ItemMaxCount)
				{
					_items.Add(item);
					succeeded = true;
				}
			}
			return succeeded;
		}

		/// <summary>
		/// Looks in the bag first, then in crystals; an id found in neither fails the assertion and
		/// returns null.
		/// </summary>
		public DungeonItem GetItem(int itemId)
		{
			int _;
			if (TryGetItemIndex(itemId, out _))
			{
				return _items[_];
			}
			if (TryGetCrystalIndex(itemId, out _))
			{
				return _crystals[_];
			}
			Assert.Fail("itemId が見つかりません: itemId: {0}", itemId);
			return null;
		}

		bool TryGetItemIndex(int itemId, out int index)
		{
			index = 0;
			for (var i = 0; i < _items.Count; i++)
			{
				if (_items[i].Id == itemId)
				{
					index = i;
					return true;
				}
			}
			return false;
		}
		bool TryGetCrystalIndex(int itemId, out int index)
		{
			index = 0;
			for (var i = 0; i < _crystals.Count; i++)
			{
				if (_crystals[i].Id == itemId)
				{
					index = i;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Already identified items are left alone. Weapons and shields are identified only as this
		/// single item, while every other category also marks its master id as known for all items
		/// of that master.
		/// </summary>
		public void IdentifyItemDirectly(DungeonItem item)
		{
			if (item.IsUnidentified == false) { return; }
			item.IdentifyDirectly();
			if (item.IsWeapon || item.IsShield)
			{
				return;
			}
			ItemIdentificationManager.Identify(item.MasterId);
		}

		public void IdentifyItemIndirectly(DungeonItem item) => item.IdentifyIndirectly();

		/// <summary>
		/// Marks every bag entry of the master, but not crystals.
		/// </summary>
		public void IdentifyItemIndirectlyByMasterId(int itemMasterId)
		{
			for (var i = 0; i < _items.Count; i++)
			{
				if (_items[i].MasterId != itemMasterId) { continue; }
				IdentifyItemIndirectly(_items[i]);
			}
		}

		/// <summary>
		/// アイテムの削除
		/// </summary>
		/// <returns>存在した場合:削除したアイテム、しなければnull</returns>
		public DungeonItem RemoveItem(DungeonItem item)
		{
			for (var i = 0; i < _items.Count; i++)
			{
				if (_items[i] != item) { continue; }
				// Unequips before removal so no slot keeps a reference to an item outside the bag;
				// crystals are never equipped.
				RemoveEquipmentIf(item);
				_items.RemoveAt(i);
				return item;
			}

			for (var i = 0; i < _crystals.Count; i++)
			{
				if (_crystals[i] != item) { continue; }
				_crystals.RemoveAt(i);
				return item;
			}
			Assert.Fail("プレイヤーが所持しているアイテムではありません: item:{0}", item.DisplayNameWithColor);
			return null;
		}

		/// <summary>
		/// Weighted choice over six weights, shifted by 2; used by both level-up and level-down, so
		/// the sizes of a gain and a loss follow the same weights.
		/// </summary>
		int RandomChooseMaxHpIncreaseValueOnLevelChanged(RandomBase random)
		{
			return GameUtils.ChooseWithProbability(new[] { 10, 22, 35, 22, 10, 1 }, random) + 2;
		}

		/// <summary>
		/// 宿屋利用時
		/// </summary>
		public void ForceLevelUp(PlayerExpTable expTable, RandomBase random)
		{
			// Gives exactly the exp missing to reach the next level and always advances one level,
			// with the gauge reset to 0.
			var expDiff = expTable.GetExpRequipedToLevel(LevelValue + 1) - Exp; // 次のレベルになるための必要経験値
			var attackBaseValue = expTable.GetAttackBaseValue(LevelValue + 1);
			ObtainExp(expDiff, 1, 0, attackBaseValue, random);
		}

		/// <summary>
		/// ゴーレムのレベルダウン攻撃時
		/// </summary>
		public int ForceLevelDown(PlayerExpTable expTable, RandomBase random)
		{
			// Lv1なら何もしない
			if (LevelValue == 1)
			{
				return 0;
			}
			// Returns the exp taken away. Exp is set to one below the current level's threshold,
			// for example threshold 1000 and exp 1200 give 999 and a return of 201.
			var oldExp = Exp;

			// 現在のレベルになるために必要だった経験値
			var necessaryExpForCurrentLevel = expTable.GetExpRequipedToLevel(LevelValue);
			Exp = necessaryExpForCurrentLevel - 1;
			var justDecreaseExp = oldExp - Exp;

			var expInfo = expTable.CalcExpInfo(Exp);

			// Lowers MaxHp by a newly rolled amount, not by the one gained at level-up, and never
			// below 1.
			DecreaseMaxHp(RandomChooseMaxHpIncreaseValueOnLevelChanged(random));

			// UI反映
			_expGauge.Value = expInfo.Item2;
			AttackBaseValue = expInfo.Item3;
			Level.Value--;

			return justDecreaseExp;
		}

		/// <summary>
		/// Each level adds a newly rolled MaxHp gain, capped by IncreaseMaxHp.
		/// </summary>
		void LevelUp(RandomBase random)
		{
			// UI反映
			Level.Value++;

			var delta = RandomChooseMaxHpIncreaseValueOnLevelChanged(random);
			IncreaseMaxHp(delta);
		}

		/// <summary>経験値を得てレベル調整</summary>
		public override void ObtainExp(int exp, int incLevel, float expGauge, int attackBaseValue, RandomBase random)
		{
			// The level count, gauge and attack base come from the caller; this method does not
			// derive them from exp. The attack base changes only when at least one level is
			// gained.
			Exp += exp;
			for (var i = 0; i < incLevel; i++)
			{
				LevelUp(random);
			}

			// UI反映
			_expGauge.Value = expGauge;

			if (incLevel > 0)
			{
				AttackBaseValue = attackBaseValue;
			}
		}

		public override void OnStatusAdded(StatusType statusType)
		{
			base.OnStatusAdded(statusType);
			_onStatusAdded?.Invoke(statusType);
		}

		public override void OnStatusRemoved(StatusType statusType)
		{
			base.OnStatusRemoved(statusType);
			_onStatusRemoved?.Invoke(statusType);
		}

		void OnEquipmentAdded(ItemMaster itemMaster)
		{
			_equipmentChanged.OnNext(itemMaster);
		}

		void OnEquipmentRemoved(ItemMaster itemMaster)
		{
			// 現時点で使用箇所が無い
		}

		/// <summary>
		/// Arrows are never cursed here, and items already cursed are excluded.
		/// </summary>
		IEnumerable<DungeonItem> CurseEquipmentCandidates => new[] { EquippedWeapon, EquippedShield, EquippedAccessory }.Where(e => e != null && e.IsCursed == false);

		/// <summary>装備品に呪いをかけられるかどうか</summary>
		public bool CanCurseEquipment() => CurseEquipmentCandidates.Any();

		/// <summary>呪いをかける装備品を選択する</summary>
		public DungeonItem ChooseCurseTargetEquipmentOrNull(RandomBase random)
		{
			var candidates = CurseEquipmentCandidates.ToArray();
			if (candidates.Length == 0)
			{ return null; }
			return candidates.Choose(random);
		}

		public bool IsEquipItem(DungeonItem item) => (EquippedWeapon == item || EquippedShield == item || EquippedArrow == item || EquippedAccessory == item);

		public bool IsEquipArrow() => EquippedArrow != null;

		/// <summary>
		/// The caller must pass an equipped item. A cursed item stays equipped, and the view and
		/// slot are left unchanged.
		/// </summary>
		EquipResult TryRemoveEquipInternal(DungeonItem equipmentItem)
		{
			Assert.IsTrue(IsEquipItem(equipmentItem));

			// 装備品が呪われている時は装備解除が出来ない（変更時にエラーが出る様に）
			if (equipmentItem.IsCursed)
			{
				return EquipResult.CannotRemoveForCursed;
			}
			switch (equipmentItem.Type)
			{
				// 装備品解除
				case ItemCategoryType.Weapon: RemoveEquipWeapon(); break;
				case ItemCategoryType.Shield: RemoveEquipShield(); break;
				case ItemCategoryType.Accessory: RemoveEquipAccessory(); break;
				case ItemCategoryType.Arrow: RemoveEquipArrow(); break;
			}
			OnEquipmentRemoved(equipmentItem.Master);
			return EquipResult.Removed;
		}

		DungeonItem GetEquipment(ItemCategoryType category)
		{
			switch (category)
			{
				case ItemCategoryType.Weapon: return EquippedWeapon;
				case ItemCategoryType.Shield: return EquippedShield;
				case ItemCategoryType.Accessory: return EquippedAccessory;
				case ItemCategoryType.Arrow: return EquippedArrow;
			}
			return null;
		}

		/// <summary>
		/// Equipping an equipped item takes it off again. Otherwise the item in the same slot is
		/// removed first; if that one is cursed, its result is returned and nothing changes. On
		/// success the slot is set, that category's sealing bit is cleared, the view is updated and
		/// the equipment stream fires.
		/// </summary>
		EquipResult EquipInternal(DungeonItem targetItem)
		{
			// 装備していたら解除する
			if (IsEquipItem(targetItem))
			{
				return TryRemoveEquipInternal(targetItem);
			}

			// 装備しているものがあれば解除する
			var removeCandidateItem = GetEquipment(targetItem.Type);
			// Only a successful removal lets the new item take the slot.
			if (removeCandidateItem != null)
			{
				var result = TryRemoveEquipInternal(removeCandidateItem);
				if (result != EquipResult.Removed)
				{
					return result;
				}
			}

			// 装備
			switch (targetItem.Type)
			{
				case ItemCategoryType.Weapon: EquippedWeapon = targetItem; break;
				case ItemCategoryType.Shield: EquippedShield = targetItem; break;
				case ItemCategoryType.Accessory: EquippedAccessory = targetItem; break;
				case ItemCategoryType.Arrow: EquippedArrow = targetItem; break;
			}
			// 装備種別のシーリングをオフ
			this.ClearSealing(targetItem.Type.ToSealType());
			View.Equip(targetItem.Master);
			OnEquipmentAdded(targetItem.Master);
			// Equipping a cursed item still succeeds; the distinct result lets the caller report
			// it.
			return targetItem.IsCursed ? EquipResult.EquippedCursed : EquipResult.Equipped;
		}

		public EquipResult EquipWeapon(DungeonItem targetItem)
		{
			Assert.IsTrue(targetItem.IsWeapon);
			Assert.IsTrue(IsOwnItem(targetItem));
			return EquipInternal(targetItem);
		}

		public EquipResult EquipShield(DungeonItem targetItem)
		{
			Assert.IsTrue(targetItem.IsShield);
			Assert.IsTrue(IsOwnItem(targetItem));
			return EquipInternal(targetItem);
		}

		public EquipResult EquipAccessory(DungeonItem targetItem)
		{
			Assert.IsTrue(targetItem.IsAccessory);
			Assert.IsTrue(IsOwnItem(targetItem));
			return EquipInternal(targetItem);
		}

		public EquipResult EquipArrow(DungeonItem targetItem)
		{
			Assert.IsTrue(targetItem.IsArrow);
			Assert.IsTrue(IsOwnItem(targetItem));
			return EquipInternal(targetItem);
		}

		/// <summary>
		/// Headgear is a master, not a bag item, so it is neither owned nor subject to curse
		/// checks, and it replaces any previous headgear.
		/// </summary>
		public void EquipHeadgear(ItemMaster targetItem)
		{
			Assert.IsTrue(targetItem.Type == ItemCategoryType.Headgear);
			Headgear = targetItem;
			View.EquipHeadgear(targetItem.ImageId);
			OnEquipmentAdded(targetItem);
		}

		/// <summary>
		/// The view is told to clear the slot even when it was already empty.
		/// </summary>
		void RemoveEquipWeapon()
		{
			if (EquippedWeapon != null)
			{
				EquippedWeapon = null;
			}
			View.RemoveWeapon();
		}

		void RemoveEquipShield()
		{
			if (EquippedShield != null)
			{
				EquippedShield = null;
			}
			View.RemoveShield();
		}

		/// <summary>
		/// The accessory and arrow removals touch only state, not the view.
		/// </summary>
		void RemoveEquipAccessory()
		{
			if (EquippedAccessory != null)
			{
				EquippedAccessory = null;
			}
		}

		void RemoveEquipArrow()
		{
			if (EquippedArrow != null)
			{
				EquippedArrow = null;
			}
		}

		/// <summary>
		/// 引数により、装備を外すアイテムが変わる
		/// </summary>
		public void RemoveEquipmentIf(DungeonItem item)
		{
			// Checks every slot on its own; a null argument clears every slot that is empty
			// already, which changes nothing.
			if (EquippedWeapon == item) { RemoveEquipWeapon(); }
			if (EquippedShield == item) { RemoveEquipShield(); }
			if (EquippedAccessory == item) { RemoveEquipAccessory(); }
			if (EquippedArrow == item) { RemoveEquipArrow(); }
		}

		/// <summary>強制的に装備を外す</summary>
		public bool RemoveEquipmentForce()
		{
			// Reports whether anything was equipped before clearing all four slots, cursed ones
			// included.
			var hasEquipment = EquippedWeapon != null || EquippedShield != null || EquippedAccessory != null || EquippedArrow != null;
			RemoveEquipWeapon();
			RemoveEquipShield();
			RemoveEquipArrow();
			RemoveEquipAccessory();
			return hasEquipment;
		}

		public int GetEquipArrowItemId()
		{
			Assert.IsTrue(IsEquipArrow());
			return EquippedArrow.Id;
		}

		/// <summary>装備矢を1減らす</summary>
		public DungeonItem TakeEquipArrowOne()
		{
			Assert.IsTrue(IsEquipArrow());
			Assert.IsTrue(EquippedArrow.Value > 0);
			// The last arrow removes the whole stack, which also unequips it and sends a count of
			// 0 through the arrow setter; otherwise the stack gives up one arrow.
			return EquippedArrow.Value == 1 ? RemoveItem(EquippedArrow) : EquippedArrow.RemoveOne();
		}

		// マスターIDが同じ矢をひとまとめにする
		void CompactArrows()
		{
			// Each arrow master id is processed once, even when it appears in several stacks.
			var arrowIds = _items.Where(e => e.IsArrow).Select(e => e.MasterId).Distinct().ToArray();
			for (var i = 0; i < arrowIds.Length; i++)
			{
				var arrowId = arrowIds[i];

				// 装備中を優先的に使いたいので装備品を先頭に並び替える
				var arrows = _items.Where(e => e.MasterId == arrowId).OrderBy(e => IsEquipItem(e) ? 0 : 1).ToArray();
				// A single stack has nothing to merge.
				if (arrows.Length <= 1) { continue; }

				var sum = arrows.Sum(e => e.Value);
				// Ceiling division by the stack cap of 99. For stacks of 60, 70 and 50 the sum is
				// 180 and need is 2: the first becomes 99, the second 81, and the third is
				// removed. The equipped stack is ordered first, so it survives while any arrows
				// remain.
				var need = (sum / 99) + ((sum % 99) > 0 ? 1 : 0);
				for (var j = 0; j < need; j++)
				{
					var v = Math.Min(99, sum);
					var diff = v - arrows[j].Value;
					if (diff != 0)
					{
						if (diff > 0)
						{
							arrows[j].IncreaseValue(diff);
						}
						else
						{
							arrows[j].DecreaseValue(Math.Abs(diff));
						}
					}
					sum -= v;
				}
				// Surplus stacks are removed through RemoveItem, which also clears the arrow slot
				// if one of them was equipped.
				for (var j = need; j < arrows.Length; j++)
				{
					RemoveItem(arrows[j]);
				}
			}
		}

		/// <summary>
		/// Arrows are compacted before sorting so the sort sees the final stacks.
		/// </summary>
		public void SortItems()
		{
			// 矢をまとめる
			CompactArrows();

			// Equipped ids are captured once here, so the comparer reflects the equipment present
			// at sort time.
			var sorted = _items.OrderBy(e => e, new DungeonItemComparer(GetEquipmentItemIds())).ToArray();
			for (var i = 0; i < sorted.Length; i++)
			{
				// Writes the sorted order back slot by slot into the same collection, then fires
				// the sorted stream once.
				_items[i] = sorted[i];
			}
			_itemSorted.OnNext(Unit.Default);
		}


		/// <summary>
		/// 持っているパンを腐ったパンへ変える(バッファが無いためソートは行わない)
		/// </summary>
		public bool DecayBread(ItemMaster rottenFoodItemMaster, ItemIdentificationType dungeonItemIdentificationFlags)
		{
			// Every food item not already of the rotten master is a target; false means none
			// existed and nothing changed.
			var breads = _items.Where(x => x.IsFood && x.MasterId != rottenFoodItemMaster.Id).ToArray(); // 腐ったパンへの変換対象

			if (breads.Any() == false) { return false; }

			// 変化分を変更したものに入れ替える
			foreach (var item in breads)
			{
				// DungeonItemを一度Itemに戻してから、腐ったパンのマスターに差し替えて、 改めてDungeonItemに変換して、
				// そっくりそのまま持ち物のインデックスに同じ新しいダンジョンアイテムを入れる
				var dItem = DungeonItemFactory.CreateFromItem(item.ToItem(), rottenFoodItemMaster, dungeonItemIdentificationFlags);

				// The replacement keeps the index, so the bag order and count stay the same.
				var index = _items.IndexOf(item);

				_items[index] = dItem;
			}

			return true;
		}

		public IEnumerator EnemyCrystal(int enemyImageId, Dir playerDir, Vector3 enemyCrystalPosition, bool isHideWeaponTrail)
		{
			return View.EnemyCrystal(enemyImageId, playerDir, enemyCrystalPosition, isHideWeaponTrail);
		}

		/// <summary>
		/// Orders items by category group, with equipped items using the equipment group; then
		/// identified items before unidentified ones; then, among identified items, by Order and,
		/// for arrows, by descending count; and last by display name.
		/// </summary>
		class DungeonItemComparer : ItemComparerBase, IComparer<DungeonItem>
		{
			int[] _equippedItemIds;
			public DungeonItemComparer(int[] equippedItemIds)
			{
				_equippedItemIds = equippedItemIds;
			}

			int GetIdentificationPriority(DungeonItem item)
			{
				// 鑑定済みは先、未鑑定は後
				return item.IsUnidentified ? 1 : 0;
			}

			ItemSortingOrder GetSortingOrder(DungeonItem dungeonItem)
			{
				// A null id array is treated as empty, so every item falls back to its plain
				// category order.
				if (_equippedItemIds.EmptyIfNull().Contains(dungeonItem.Id))
				{
					return ConvertEquipmentSortingOrder(dungeonItem.Master.Type);
				}
				return ConvertItemCategorySortingOrder(dungeonItem.Master.Type);
			}

			public int Compare(DungeonItem a, DungeonItem b)
			{
				var aOrder = GetSortingOrder(a);
				var bOrder = GetSortingOrder(b);
				if (aOrder != bOrder)
				{
					return aOrder.CompareTo(bOrder);
				}
				var aIdentificationPriority = GetIdentificationPriority(a);
				var bIdentificationPriority = GetIdentificationPriority(b);
				if (aIdentificationPriority != bIdentificationPriority)
				{
					return aIdentificationPriority.CompareTo(bIdentificationPriority);
				}

				// 未鑑定は基本的にmasterIdが同じなので比較がしにくく、逆に鑑定済み同士のmasterIdが違うものを比較しても同様。
				// 逆に鑑定済みで同じmasterIdであると言うことは、店売りのみで入手可能となる。
				if (aIdentificationPriority == 0)
				{
					// パン類
					if (a.Order != b.Order)
					{
						return a.Order.CompareTo(b.Order);
					}
					// 矢
					if (a.IsArrow)
					{
						// Negating the comparison sorts larger stacks first: 99 against 40
						// compares as 1, which becomes -1.
						return -a.Value.CompareTo(b.Value);
					}
				}

				return a.DisplayNameWithColor.CompareTo(b.DisplayNameWithColor);
			}
		}
	}
}
