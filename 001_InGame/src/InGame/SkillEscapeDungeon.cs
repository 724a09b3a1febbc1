/*
 * Makes the player leave by skill and records which kind of escape was chosen, exposed through
 * IsEscape and EscapeType after Use has run.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public class SkillEscapeDungeon : SkillBase
	{
		/// <summary>
		/// Both fields keep their defaults until Use sets them.
		/// </summary>
		private bool _isEscape;
		private SkillEscapeDungeonType _escapeType;

		public override bool IsEscape => _isEscape;
		public override SkillEscapeDungeonType EscapeType => _escapeType;

		public SkillEscapeDungeon(Skill skill,SkillOwner skillOwner)
			: base(skill, skillOwner)
		{
		}

		public override IEnumerator Use(CharacterBase sender, MainSystem sys)
		{
			Assert.IsTrue(sender is Player);

			_isEscape = true;

			// Value1 values 0, 1 and 2 map to ReturnDungeon, ReturnFloor and Exit; any other value
			// leaves the escape type at its default while IsEscape is still true.
			switch(Value1)
			{
			case 0: _escapeType = SkillEscapeDungeonType.ReturnDungeon; break;
			case 1: _escapeType = SkillEscapeDungeonType.ReturnFloor; break;
			case 2: _escapeType = SkillEscapeDungeonType.Exit; break;
			}

			sys.Play(SoundEffects.PlayerDungeonExit);

			yield return sender.EffectExit(sys);
		}
	}
}
