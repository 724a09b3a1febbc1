/*
 * Builds an Npc from an image id and an enemy master, with an NPC-type sprite character and
 * all-zero animation parameters.
 */
using BrateVo.DotRike;

namespace InGame
{
	public static class NpcFactory
	{
	    public static Npc Create(int imageId, string name, Loc loc, EnemyMaster enemyMaster, GameSettingMasterDungeon settingMaster)
	    {
	        var ssCharacter = SSCharacter.Create(CharacterType.Npc, imageId, null);
	        var animParams = new EnemyAnimationParams(0, 0, 0);

	        return new Npc(name, loc, ssCharacter, enemyMaster, animParams, settingMaster);
	    }
	}
}
