/*
 * Status skill that puts Seal on a character through SkillStatusBase.Run, targeting the user on
 * use and the struck character on hit or enemy apply. Run plays the seal effect and its sound
 * before applying (not for trap-owned skills), and plays the badness sound once the status
 * actually takes.
 */
using System.Collections;

using WelneLio.Audio;
using BrateVo.DotRike;
using ResourceModel = BrateVo.DotRike.ResourceModel;


namespace InGame
{
	public class SkillSeal : SkillStatusBase
	{
		protected override StatusType StatusType => StatusType.Seal;

		protected override IPlayList AppliedSe => ResourceModel.SoundEffects.EffectBadness;

		protected override IEnumerator ApplyingEffect( CharacterBase target ) => SSEffect.Seal( target );
		protected override IPlayList   ApplyingEffectSe                      => ResourceModel.SoundEffects.EffectStatusSeal;

		public SkillSeal( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		protected override IEnumerator Status_Use( CharacterBase sender, MainSystem sys )
		{
			return Run( sender, sys );
		}

		protected override IEnumerator Status_Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
		{
			return Run( target, sys );
		}

		protected override IEnumerator Status_Apply( CharacterBase sender, CharacterBase target, MainSystem sys )
		{
			yield return Run( target, sys );
		}
	}
}
