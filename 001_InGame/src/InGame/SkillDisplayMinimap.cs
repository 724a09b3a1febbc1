/*
 * Reveals the minimap when used. It plays a sound, uncovers the map and posts a message, then
 * waits half a second before the coroutine ends.
 */
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
	public class SkillDisplayMinimap : SkillBase
	{
		public SkillDisplayMinimap(Skill skill, SkillOwner skillOwner)
			: base(skill, skillOwner)
		{
		}

		public override IEnumerator Use(CharacterBase sender, MainSystem sys)
		{
			sys.Play(SoundEffects.EffectGoodness);

			sys.RevealMinimap();
			sys.Message(TermDefinition.DungeonPage.SkillDisplayMinimap);

			yield return new WaitForSeconds(0.5f);
		}
	}
}
