/*
 * Status skill that applies Shadowbind through SkillStatusBase.Run, to the user on use and to the
 * struck character on hit or enemy apply. While applying it plays the lowering effect with its
 * sound, and a second badness sound once the status takes.
 */
using System.Collections;

using WelneLio.Audio;
using BrateVo.DotRike;
using ResourceModel = BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public class SkillShadowbind : SkillStatusBase
	{
		protected override StatusType StatusType       => StatusType.Shadowbind;
		protected override IPlayList AppliedSe         => ResourceModel.SoundEffects.EffectBadness2;
		protected override IPlayList ApplyingEffectSe  => ResourceModel.SoundEffects.EffectStatusLower;

		public SkillShadowbind( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		/// <summary>
		/// The same lowering visual used for stat-lowering statuses is reused here.
		/// </summary>
		protected override IEnumerator ApplyingEffect( CharacterBase target ) => SSEffect.Lower( target );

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
			return Run( target, sys );
		}
	}
}
