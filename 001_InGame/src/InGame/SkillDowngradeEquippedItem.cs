/*
 * Lowers the correction value of the player's equipped weapon, shield, or a randomly picked one of
 * the two, and logs the outcome. The abstract base finds the item, reads the lower limit from the
 * dungeon settings, and passes Value1, that limit and the random source to a Player downgrade
 * method, which returns the result type. Each concrete skill's Run ignores non-player targets,
 * downgrades, then yields the result's LogResult coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
	/// <summary>
	/// Pairs the outcome type with the item's display name, so LogResult can build its message
	/// without touching the item again.
	/// </summary>
	public struct DowngradingEquipmentResult
	{
		public DowngradingEquipmentResultType Type { get; private set; }

		private string _equipmentNamePre;

		public DowngradingEquipmentResult(DowngradingEquipmentResultType type, string equipmentNamePre) : this()
		{
			Type = type;

			_equipmentNamePre = equipmentNamePre;
		}

		public IEnumerator LogResult(MainSystem sys)
		{
			// None matches no case, so no message is posted, but the 0.4-second wait still runs.
			switch(Type)
			{
			case DowngradingEquipmentResultType.LowerLimit: sys.Message(string.Format(TermDefinition.DungeonPage.SkillDowngradingEquipment_LowerLimitFormat, _equipmentNamePre)); break;
			case DowngradingEquipmentResultType.Guarded: sys.Message(string.Format(TermDefinition.DungeonPage.SkillDowngradingEquipment_GuardedFormat, _equipmentNamePre)); break;
			case DowngradingEquipmentResultType.Downgraded: sys.Message(string.Format(TermDefinition.DungeonPage.SkillDowngradingEquipment_DowngradedFormat, _equipmentNamePre)); break;
			}

			yield return new WaitForSeconds(0.4f);
		}
	}

	public abstract class SkillDowngradeEquippedItemBase : SkillBase
	{
		protected SkillDowngradeEquippedItemBase(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
		{
		}

		private DowngradingEquipmentResult CreateNoneResult()
		{
			return new DowngradingEquipmentResult(DowngradingEquipmentResultType.None, null);
		}

		/// <summary>
		/// Shared path for both slots; a null item, meaning nothing is equipped, gives a None
		/// result without using the random source.
		/// </summary>
		private DowngradingEquipmentResult DowngradeInternal(DungeonItem targetItem, Func<int, int, WelneLio.Randoms.RandomBase, DowngradingEquipmentResultType> downgradeTargetItem, MainSystem sys)
		{
			if(targetItem == null)
			{
				return CreateNoneResult();
			}

			Assert.IsTrue(targetItem.IsWeapon || targetItem.IsShield);

			// The name is read before the downgrade delegate runs below, so it reflects the item
			// as it was.
			var equipmentNamePre = MessageManager.MessageItemName(targetItem);
			var lowerLimit = sys.DungeonSettingMaster.EquipmentCorrectionValueLowerLimit;

			// The Player method receives Value1, the lower limit and sys.Random, and decides the
			// result type itself.
			return new DowngradingEquipmentResult(downgradeTargetItem(Value1, lowerLimit, sys.Random), equipmentNamePre);
		}

		protected DowngradingEquipmentResult DowngradeEquippedWeapon(Player player, MainSystem sys)
		{
			if(player == null)
			{
				return CreateNoneResult();
			}

			return DowngradeInternal(player.EquippedWeapon, player.DowngradeEquippedWeapon, sys);
		}

		protected DowngradingEquipmentResult DowngradeEquippedShield(Player player, MainSystem sys)
		{
			if(player == null)
			{
				return CreateNoneResult();
			}

			return DowngradeInternal(player.EquippedShield, player.DowngradeEquippedShield, sys);
		}

		protected DowngradingEquipmentResult DowngradeEquippedWeaponOrShield(Player player, MainSystem sys)
		{
			if(player == null)
			{
				return CreateNoneResult();
			}

			// Only occupied slots become candidates, so the random pick never lands on an empty
			// slot.
			var list = new List<Func<Player, MainSystem, DowngradingEquipmentResult>>();

			if(player.EquippedWeapon != null)
			{
				list.Add(DowngradeEquippedWeapon);
			}
			if(player.EquippedShield != null)
			{
				list.Add(DowngradeEquippedShield);
			}

			if(list.Count == 0)
			{
				return CreateNoneResult();
			}

			// Example: with only a shield equipped the list has one entry, so Choose always
			// returns the shield downgrade.
			return list.Choose(sys.Random)(player, sys);
		}
	}

	public class SkillDowngradeEquippedShield : SkillDowngradeEquippedItemBase
	{
		public SkillDowngradeEquippedShield(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
		{
		}

		private IEnumerator Run(CharacterBase target, MainSystem sys)
		{
			// A non-player target ends the coroutine at once, with no message.
			if(!(target is Player player))
			{
				yield break;
			}

			var result = DowngradeEquippedShield(player, sys);

			yield return result.LogResult(sys);
		}

		public override IEnumerator Use(CharacterBase sender, MainSystem sys)
		{
			return Run(sender, sys);
		}

		public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
		{
			return Run(target, sys);
		}
	}

	public class SkillDowngradeEquippedWeapon : SkillDowngradeEquippedItemBase
	{
		public SkillDowngradeEquippedWeapon(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
		{
		}

		private IEnumerator Run(CharacterBase target, MainSystem sys)
		{
			if(!(target is Player player))
			{
				yield break;
			}

			var result = DowngradeEquippedWeapon(player, sys);

			yield return result.LogResult(sys);
		}

		public override IEnumerator Use(CharacterBase sender, MainSystem sys)
		{
			return Run(sender, sys);
		}

		public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
		{
			return Run(target, sys);
		}
	}

	public class SkillDowngradeEquippedWeaponOrShield : SkillDowngradeEquippedItemBase
	{
		public SkillDowngradeEquippedWeaponOrShield(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
		{
		}

		private IEnumerator Run(CharacterBase target, MainSystem sys)
		{
			if(!(target is Player player))
			{
				yield break;
			}

			var result = DowngradeEquippedWeaponOrShield(player, sys);

			yield return result.LogResult(sys);
		}

		public override IEnumerator Use(CharacterBase sender, MainSystem sys)
		{
			return Run(sender, sys);
		}

		/// <summary>
		/// Order: rust sound, then the sender's skill animation and a wait on it. Next comes the
		/// smoke effect in parallel with returning the sender to walking, and only then the
		/// downgrade and its message.
		/// </summary>
		public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
		{
			sys.Play(SoundEffects.EnemyRustSkill);

			sender.PlaySkill(sender.Dir);
			yield return sender.WaitAnimation(16);

			yield return sys.Parallel(
				SSEffect.SmokeRust(sender.ActualPosition + new Vector3(0f, Utils.Dot2Size(13))),
				RestoreWalk(sender));

			yield return Run(target, sys);
		}

		/// <summary>
		/// Waits for the current animation to finish before switching back to the walk animation.
		/// </summary>
		private IEnumerator RestoreWalk(CharacterBase target)
		{
			yield return target.WaitAnimation();

			target.PlayWalk();
		}
	}
}
