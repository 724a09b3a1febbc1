/*
 * Tints the player red with a fade, then runs the shared self-destruct blast.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalDestruct : SkillCrystalDestructBase
    {
        public SkillCrystalDestruct(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var player = (Player) sender;
            yield return player.Fade(1.3f, Color.red, 0.4f, 0.6f);
            // The colour overwrite is released 0.2 seconds into the blast, in parallel with it,
            // rather than after the blast ends.
            yield return sys.Parallel(DestructInternal(sender, sys),
                CoroutineWrapper.DoCallWaitForSeconds(0.2f, () => { player.ReleaseColorBlendOverwrite(); }));
        }
    }
}
