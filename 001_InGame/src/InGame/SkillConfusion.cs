/*
 * The confusion status skill. Its overrides give SkillStatusBase the status type, the on-target
 * effect and the sounds. Each entry point runs Run, on the sender when the skill is used and on
 * the target when it hits or is applied.
 */
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public class SkillConfusion : SkillStatusBase
	{
		protected override StatusType StatusType => StatusType.Confusion;
		protected override IPlayList AppliedSe => SoundEffects.EffectBadness;
		protected override IEnumerator ApplyingEffect(CharacterBase target) => SSEffect.Confusion(target);
		protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusConfusion;

		public SkillConfusion(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

		protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys) => Run(sender, sys);

		protected override IEnumerator Status_Hit(CharacterBase sender, CharacterBase target, MainSystem sys) => Run(target, sys);

		/// <summary>
		/// This iterator defers the call to Run until the coroutine is first stepped. The
		/// expression-bodied overrides above call Run as soon as they are invoked.
		/// </summary>
		protected override IEnumerator Status_Apply(CharacterBase sender, CharacterBase target, MainSystem sys)
		{
			yield return Run(target, sys);
		}
	}
}
