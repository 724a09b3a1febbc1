/*
 * Tracks the statuses on a character, at most one entry per StatusType, in a UniRx
 * ReactiveDictionary so listeners can watch additions and removals. Apply adds a status after
 * removing the ones it cancels, or replaces a few boostable ones, and ElapseTurn ages every entry
 * and drops expired ones. Removing Blindness reapplies Eyewash when the permanent Eyewash flag is
 * set. Restore and ToInterruptionData convert the whole state to and from a flat int array, and
 * helper types read Awakening's bonuses and map types to display terms.
 */
using UnityEngine;
using BrateVo.DotRike;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;

namespace InGame
{
    public struct AwakeningStatusBonus
    {
        public int Atk { get; private set; }
        public int Def { get; private set; }

        public AwakeningStatusBonus(int atk, int def)
        {
            // Assigning default first gives every field a value before the auto-property setters
            // run, as a struct constructor must.
            this = default(AwakeningStatusBonus);
            Atk = atk;
            Def = def;
        }
    }

	/// <summary>
	/// 状態異常リスト
	/// </summary>
	public class Status
	{
		public const int MaximumEffectiveTurns = 65535;

		/// <summary>
		/// Bit flags; only Eyewash is ever set, by OR-ing its enum value. RemoveAll leaves them, so
		/// only ClearPermanentFlags, Clear or Restore reset them.
		/// </summary>
		int _permanentFlags;

		/// <summary>
		/// 状態異常が付与されたイベントを取得する
		/// </summary>
		public IObservable<DictionaryAddEvent<StatusType, StatusOne>> ObserveAdd()
		{
			return _status.ObserveAdd();
		}

		/// <summary>
		/// 状態異常が外された時にイベントを取得する
		/// </summary>
		public IObservable<DictionaryRemoveEvent<StatusType, StatusOne>> ObserveRemove()
		{
			return _status.ObserveRemove();
		}

		/// <summary>
		/// Bonus values sit in parameter slot 1, after the turn count in slot 0; a missing status
		/// or slot gives 0.
		/// </summary>
		public int ItemDropProbabilityBonus
		{
			get
			{
				StatusOne status;
				if (_status.TryGetValue(StatusType.ItemDropProbabilityUp, out status))
				{
					return status.SafeGetValue(1, 0);
				}

				return 0;
			}
		}

		public int ExpBonus
		{
			get
			{
				StatusOne status;
				if (_status.TryGetValue(StatusType.ExpUp, out status))
				{
					return status.SafeGetValue(1, 0);
				}

				return 0;
			}
		}

		public AwakeningStatusBonus AwakeningStatusBonus
		{
			get
			{
				var atk = 0;
				var def = 0;
				StatusOne status;
				if (_status.TryGetValue(StatusType.Awakening, out status))
				{
					atk = status.SafeGetValue(1, 0);
					def = status.SafeGetValue(2, 0);
				}

				return new AwakeningStatusBonus(atk, def);
			}
		}

		/// <summary>
		/// Null, not 0, when the status is absent or its value is not positive.
		/// </summary>
		public int? DirectAttackReflectionValue
		{
			get
			{
				StatusOne status;
				if (_status.TryGetValue(StatusType.DirectAttackReflection, out status))
				{
					var value = status.SafeGetValue(1, 0);
					if (value > 0)
					{
						return value;
					}
				}
				return null;
			}
		}   

		/// <summary>
		/// Keyed through StatusTypeComparer, which hashes by the enum's integer value.
		/// </summary>
		ReactiveDictionary<StatusType, StatusOne> _status =
			new ReactiveDictionary<StatusType, StatusOne>(new StatusTypeComparer());

		public bool Contains(StatusType statusType)
		{
			return _status.ContainsKey(statusType);
		}

		/// <summary>
		/// Replacing through the indexer stores a new StatusOne, so elapsed turns restart at 0; the
		/// key must already exist.
		/// </summary>
		void OverwriteStatus(StatusType statusType, StatusParams statusParams)
		{
			Assert.IsTrue(Contains(statusType));
			_status[statusType] = new StatusOne(statusType, statusParams);
		}

		/// <summary>
		/// 指定した状態異常を付与できるかどうか
		/// </summary>
		/// <param name="statusType">状態異常タイプ</param>
		/// <param name="statusParams">状態異常パラメータ</param>
		public bool CanOverwrite(StatusType statusType, StatusParams statusParams)
		{
			// OffenseUp and DefenseUp must already be present or the indexer throws, and they pass
			// only with a longer turn count. Awakening always passes, and every other type never
			// does.
			switch (statusType)
			{
				case StatusType.OffenseUp:
				case StatusType.DefenseUp:
					if (_status[statusType].StatusParams.Turns < statusParams.Turns)
					{
						return true;
					}
					break;
				case StatusType.Awakening:
					return true;
			}

			return false;
		}

		public bool Apply(StatusType statusType, StatusParams statusParams)
		{
			// Zero or negative turns are rejected before anything changes.
			if (statusParams.Turns <= 0)
			{
				return false;
			}

			switch (statusType)
			{
				case StatusType.None:
					return false;

				default:
					if (Contains(statusType))
					{
						// A present Awakening, OffenseUp or DefenseUp is replaced with the new
						// params whatever their turns; any other present type is refused with
						// false.
						switch (statusType)
						{
							case StatusType.Awakening:
							case StatusType.OffenseUp:
							case StatusType.DefenseUp:
								OverwriteStatus(statusType, statusParams);
								return true;
							default:
								return false;
						}
					}

					// Applying one member of a group removes the others first: Sleep removes
					// Deepsleep and Stun.
					foreach (var status in GetCancellingStatusType(statusType))
					{
						Remove(status);
					}

					// A removal above can add this very status. Applying Eyewash over Blindness
					// with the Eyewash flag set removes Blindness, whose hook applies Eyewash, and
					// a second Add would throw.
					if (Contains(statusType))
					{
						return true;
					}

					if (statusType == StatusType.Eyewash)
					{
						_permanentFlags |= (int)statusType;
					}
					_status.Add(statusType, new StatusOne(statusType, statusParams));
					return true;
			}
		}

		/// <summary>
		/// Reads [flags, length, entry..., length, entry...], passing each entry to StatusOne.From:
		/// [f, 3, t, 2, 10] sets flags f and one status of type t with 2 of 10 turns elapsed.
		/// Existing entries are kept, and a type already present is skipped.
		/// </summary>
		public void Restore(int[] interruptionData)
		{
			_permanentFlags = interruptionData[0];

			int index = 1;
			while (index < interruptionData.Length)
			{
				int length = interruptionData[index];

				var data = new int[length];
				for (int i = 0; i < data.Length; i++)
				{
					data[i] = interruptionData[index + 1 + i];
				}

				var status = StatusOne.From(data);
				if (!Contains(status.StatusType))
				{
					_status.Add(status.StatusType, status);
				}

				index += 1 + length;
			}
		}

		public int[] ToInterruptionData()
		{
			var dataList = new List<int>();
			dataList.Add(_permanentFlags);

			foreach (var status in _status.Values)
			{
				var data = status.ToInterruptionData();
				dataList.Add(data.Length);
				dataList.AddRange(data);
			}

			return dataList.ToArray();
		}

		/// <summary>
		/// 指定した状態異常を削除
		/// </summary>
		/// <returns>true削除した場合</returns>
		public bool Remove(StatusType statusType)
		{
			var removed = _status.Remove(statusType);
			if (removed)
			{
				OnRemovedInternal(statusType);
			}

			return removed;
		}

		/// <summary>
		/// 全ての状態異常を削除
		/// </summary>
		public void RemoveAll()
		{
			RemoveAll(Stubs.Empty<StatusType>());
		}

		public void ClearPermanentFlags()
		{
			_permanentFlags = 0;
		}

		/// <summary>
		/// 除外する状態異常以外を削除
		/// </summary>
		/// <param name="exclusions">除外する状態異常</param>
		public void RemoveAll(StatusType[] exclusions)
		{
			// Keys are copied first because Remove changes the dictionary, and removing Blindness
			// can add Eyewash during the loop.
			foreach (var statusType in _status.Keys.ToArray())
			{
				if (Array.IndexOf(exclusions, statusType) == -1)
				{
					Remove(statusType);
				}
			}
		}

		public void Clear()
		{
			// Flags are cleared first so that removing Blindness does not bring Eyewash back.
			ClearPermanentFlags();
			RemoveAll();
		}

		public void ElapseTurn()
		{
			foreach (var kv in _status)
			{
				kv.Value.ElapseTurn();
			}

			// Each expired entry is removed in a fresh enumeration, since removing mid-loop would
			// break the enumerator. An Eyewash re-added here starts at 0 elapsed turns and is not
			// expired.
			bool triggered = true;
			while (triggered)
			{
				triggered = false;
				foreach (var kv in _status)
				{
					if (kv.Value.IsExpired)
					{
						Remove(kv.Key);
						triggered = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Members of one group exclude each other; a type in no group cancels nothing.
		/// </summary>
		StatusType[] GetCancellingStatusType(StatusType applyStatusType)
		{
			var all = new[]
			{
				new[]{ StatusType.Deepsleep, StatusType.Sleep, StatusType.Stun, },
				new[]{ StatusType.Accelerating, StatusType.Decelerating, },
				new[]{ StatusType.Blindness, StatusType.Eyewash, },
			};

			foreach (var statuses in all)
			{
				if (Array.IndexOf(statuses, applyStatusType) != -1)
				{
					return statuses.Where(s => s != applyStatusType).ToArray();
				}
			}

			return Stubs.Empty<StatusType>();
		}

		/// <summary>
		/// These lookups return null for an absent status instead of throwing.
		/// </summary>
		public StatusOne TryGetStatusOne(StatusType statusType)
		{
			StatusOne statusOne;
			if (_status.TryGetValue(statusType, out statusOne))
			{
				return statusOne;
			}

			return null;
		}

		public int? TryGetStatusElapsedTurns(StatusType statusType)
		{
			StatusOne statusOne;
			if (_status.TryGetValue(statusType, out statusOne))
			{
				return statusOne.ElapsedTurns;
			}

			return null;
		}

		public int? TryGetStatusRemainingTurns(StatusType statusType)
		{
			StatusOne statusOne;
			if (_status.TryGetValue(statusType, out statusOne))
			{
				return statusOne.RemainingTurns;
			}

			return null;
		}

		/// <summary>
		/// Slot 1 is the interval, slot 2 the percent of max HP and slot 3 the minimum damage
		/// (default 1). With interval 3, rate 5 and max HP 200 it fires at 2, 5 and 8 elapsed turns
		/// for max(10, 1) = 10, and the elapsed &gt; 0 test keeps interval 1 from firing on the
		/// first turn. A damage of 0 or less gives null.
		/// </summary>
		public int? CalcPoisonDamage(int maxHp)
		{
			StatusOne status;
			if (_status.TryGetValue(StatusType.Poison, out status))
			{
				var turns = status.SafeGetValue(1, 0);
				var rate = status.SafeGetValue(2, 0);
				var minimumPow = status.SafeGetValue(3, 1);
				if (status.ElapsedTurns > 0 && turns > 0 && (status.ElapsedTurns + 1) % turns == 0) 
				{
					var damage = Math.Max((int)(maxHp * rate / 100.0f), minimumPow);
					if (damage > 0)
					{
						return damage;
					}
				}
			}

			return null;
		}

		void OnRemovedInternal(StatusType removedStatus)
		{
			if (removedStatus == StatusType.Blindness && (_permanentFlags & (int)StatusType.Eyewash) != 0)
			{
				Apply(StatusType.Eyewash, new StatusParams(MaximumEffectiveTurns));
			}
		}

		public static StatusType[] GetNegativeStatusTypes()
		{
			return new[]
			{
				StatusType.Blindness,
				StatusType.Confusion,
				StatusType.Decelerating,
				StatusType.Seal,
				StatusType.Poison,
				StatusType.Deepsleep,
				StatusType.Stun,
				StatusType.Sleep,
				StatusType.TimeBomb,
				StatusType.Awakening,
				StatusType.Shadowbind,
			};
		}
	}

	public static class StatusExtensions
	{
		/// <summary>
		/// Types sharing a case share a term; types with no case give an empty string.
		/// </summary>
		public static string GetDisplayName(this StatusType statusType)
		{
			switch (statusType)
			{
				case StatusType.Deepsleep:
				case StatusType.Sleep:
				case StatusType.Stun:
					return TermDefinition.DungeonPage.StatusType_DeepSleep;
				case StatusType.Blindness:
					return TermDefinition.DungeonPage.StatusType_Blindness;
				case StatusType.Eyewash:
					return TermDefinition.DungeonPage.StatusType_Eyewash;
				case StatusType.Confusion:
					return TermDefinition.DungeonPage.StatusType_Confusion;
				case StatusType.Accelerating:
					return TermDefinition.DungeonPage.StatusType_DoubleSpeed;
				case StatusType.Decelerating:
					return TermDefinition.DungeonPage.StatusType_HalfSpeed;
				case StatusType.Seal:
					return TermDefinition.DungeonPage.StatusType_Seal;
				case StatusType.OffenseUp:
					return TermDefinition.DungeonPage.StatusType_OffenseUp;
				case StatusType.DefenseUp:
					return TermDefinition.DungeonPage.StatusType_DefenseUp;
				case StatusType.Invincible:
					return TermDefinition.DungeonPage.StatusType_Invincible;
				case StatusType.Poison:
					return TermDefinition.DungeonPage.StatusType_PersistentPoison;
				case StatusType.Stealth:
					return TermDefinition.DungeonPage.StatusType_Stealth;
				case StatusType.Shadowbind:
					return TermDefinition.DungeonPage.StatusType_Shadowbind;
				case StatusType.DirectAttackReflection:
					return TermDefinition.DungeonPage.StatusType_DirectAttackReflection;
				case StatusType.Awakening:
					return TermDefinition.DungeonPage.StatusType_Awakening;
				case StatusType.TimeBomb:
					return TermDefinition.DungeonPage.StatusType_TimeBomb;
				case StatusType.Adversity:
					return TermDefinition.DungeonPage.StatusType_Adversity;
				case StatusType.EnemyCaptureSuccessRateUp:
				case StatusType.EnemyCaptureSuccessRateDown:
					return TermDefinition.DungeonPage.StatusType_EnemyCaptureSuccessRateUp;
				default:
					return string.Empty;
			}
		}
	}
}
