/*
 * An Enemy subclass used as an NPC. It has a name given at construction, gives no experience, is
 * never quad, acts once each turn and reports every ability as held.
 */
using BrateVo.DotRike;

namespace InGame
{
	public class Npc : Enemy
	{
	    private string _name;

	    public override string Name => _name;

	    public override int Exp
	    {
	        get { return 0; }
	        // Any attempt to assign experience fails an assertion, and the getter always returns
	        // 0.
	        protected set { Assert.Fail("NPC の経験値は上書きできません"); }
	    }

	    public override bool IsQuad => false;

	    /// <summary>
	    /// Starts at full HP taken from the enemy master and faces Dir.None.
	    /// </summary>
	    public Npc(string name, Loc loc, SSCharacter ssCharacter, EnemyMaster enemyMaster, EnemyAnimationParams animParams, GameSettingMasterDungeon settingMaster)
	        : base(new HpData(enemyMaster.Hp, enemyMaster.Hp), StrategyType.SameDirNoStaring, loc, Dir.None,
	            null, false, 0, 0, null, ssCharacter, animParams, enemyMaster, settingMaster)
	    {
	        _name = name;
	    }

	    public override void OnTurnStart()
	    {
	        ActCount = 1;
	    }

	    public override bool HasAbility(AbilityType abilityType)
	    {
	        // Returns true for any ability type, so every HasAbility check on an NPC passes.
	        return true;
	    }
	}
}
