/*
 * Player-used blast centred on the sender's location. It passes no sender and an empty sender
 * damage, so the Player's damage comes from converting Value1 and enemies caught in it die.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame {
  public class SkillBlast : SkillBlastBase {
    BlastDamage PlayerInvolvedBlastDamage {
      get { return new BlastDamage(Utils.ConvertBlastDamageType(Value1)); }
    }

    BlastDamage EnemyInvolvedBlastDamage {
      get { return new BlastDamage(BlastDamageType.Death); }
    }

    public SkillBlast(Skill skill, SkillOwner skillOwner)
      : base(skill, skillOwner) {
    }

    public override IEnumerator Use(CharacterBase sender, MainSystem sys) {
      Assert.IsTrue(sender is Player);
      // Asserts that the user is a Player, yet passes a null sender and only the location onward.
      return BlastInternal(null, sender.Loc, new BlastDamage(), PlayerInvolvedBlastDamage, EnemyInvolvedBlastDamage, sys);
    }
  }
}
