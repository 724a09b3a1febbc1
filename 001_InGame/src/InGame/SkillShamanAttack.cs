/*
 * Enemy-only thunder attack: a swing animation and sound, a wait, then a lightning strike on the
 * target while the attacker returns to walking, and finally fixed damage rolled between Value1 and
 * Value2.
 */
using System.Collections;

using WelneLio.Audio;
using BrateVo.DotRike;
using UnityEngine;
using ResourceModel = BrateVo.DotRike.ResourceModel;


namespace InGame
{
	/// <summary>
	/// シャーマン専用スキルです
	/// </summary>
	public class SkillShamanAttack : SkillBase
	{
		protected override SkillDamageAttribute DamageAttributes => SkillDamageAttribute.Thunder;

		public SkillShamanAttack( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		public override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
		{
			sys.Play( ResourceModel.SoundEffects.EnemyAttackSwing );
			sender.PlayAttack();

			// The lightning starts only after this wait on the attack animation with a count of 5.
			yield return sender.WaitAnimation( 5 );

			sys.Play( ResourceModel.SoundEffects.EffectLightning );
			yield return sys.Parallel(
				SSEffect.Lightning( target.ActualPosition ),
				RestoreWalk( sender )
				);

			// Damage comes from the base RandomRangeDamage over Value1 and Value2 and is dealt as
			// fixed damage with the shaman as its source.
			var damage = RandomRangeDamage( Value1, Value2, sys.Random );
			yield return DamageFixed( target, damage, sender, sys );

			// Walk is set again after the damage, whether or not RestoreWalk has already done so.
			sender.PlayWalk();
		}

		private IEnumerator RestoreWalk( CharacterBase target )
		{
			yield return target.WaitAnimation( -1 );
			target.PlayWalk();
		}
	}
}
