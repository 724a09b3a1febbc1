/*
 * Status skill that gives the user Stealth through SkillStatusBase.Run on use and plays the
 * goodness sound once it takes; Hit and Apply keep the base hooks, which only log.
 */
using System.Collections;

using WelneLio.Audio;
using BrateVo.DotRike;
using ResourceModel = BrateVo.DotRike.ResourceModel;


namespace InGame
{
	public class SkillStealth : SkillStatusBase
	{
		protected override StatusType StatusType { get; } = StatusType.Stealth;
		protected override IPlayList AppliedSe => ResourceModel.SoundEffects.EffectGoodness2;


		public SkillStealth( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		protected override IEnumerator Status_Use( CharacterBase sender, MainSystem sys )
		{
			return Run( sender, sys );
		}
	}
}
