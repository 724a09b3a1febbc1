namespace InGame {
	/// <summary>
	/// キャラクターのアニメーションパラメータ
	/// すべてキャラクター共通でアニメーションが用意されている
	/// モンスターによっては存在しないアニメーションがある
	/// </summary>
	public class SSCharacterParam {
		/// <summary>
		/// 歩行アニメーション
		/// </summary>
		public int Walk { get; private set; }

		/// <summary>
		/// 攻撃アニメーション
		/// </summary>
		public int Attack { get; private set; }

		/// <summary>
		/// 被ダメージアニメーション
		/// </summary>
		public int Damage { get; private set; }

		/// <summary>
		/// 睡眠アニメーション
		/// </summary>
		public int Sleep { get; private set; }

		/// <summary>
		/// 食事アニメーション
		/// </summary>
		public int Eat { get; private set; }

		/// <summary>
		/// 射撃アニメーション
		/// </summary>
		public int Shoot { get; private set; }

		/// <summary>
		/// 魔法アニメーション
		/// </summary>
		public int Skill { get; private set; }

		/// <summary>
		/// 飲用アニメーション
		/// </summary>
		public int Drink { get; private set; }

		/// <summary>
		/// 鑑定アニメーション
		/// </summary>
		public int Read { get; private set; }

		/// <summary>
		/// 死亡アニメーション1
		/// </summary>
		public int Die0 { get; private set; }

		/// <summary>
		/// 死亡アニメーション2
		/// </summary>
		public int Die1 { get; private set; }

		/// <summary>
		/// 喜びアニメーション1
		/// </summary>
		public int Joy0 { get; private set; }

		/// <summary>
		/// 喜びアニメーション2
		/// </summary>
		public int Joy1 { get; private set; }

		/// <summary>
		/// 構えアニメーション
		/// </summary>
		public int Kamae { get; private set; }

		/// <summary>
		/// 退出アニメーション
		/// </summary>
		public int Exit { get; private set; }

		/// <summary>
		/// 転倒アニメーション
		/// </summary>
		public int Trip { get; private set; }

		/// <summary>
		/// 降臨アニメーション1
		/// </summary>
		public int Summon0 { get; private set; }

		/// <summary>
		/// 降臨アニメーション2
		/// </summary>
		public int Summon1 { get; private set; }

		/// <summary>
		/// 斬撃アニメーション
		/// </summary>
		public int SlashAttack { get; private set; }

		/// <summary>
		/// 引出アニメーション
		/// </summary>
		public int Scratch { get; private set; }

		/// <summary>
		/// 大あくびアニメーション
		/// </summary>
		public int Yawn { get; private set; }

		/// <summary>
		/// 魔法アニメーションのindexを取得する
		/// すべてのアニメーション名が統一されていないので、それに対応するためのメソッド
		/// </summary>
		/// <param name="root"></param>
		/// <returns></returns>
		private int GetSkillAnimationIndex(Script_SpriteStudio_Root root) {
			// アニメーション名が skill_0 になっているものもある
			int idx = root.IndexGetAnimation("skil_0");
			// The first lookup uses the spelling "skil_0"; only when it is absent (-1) is
			// "skill_0" tried, so either name in the data resolves to the same Skill index.
			if (idx == -1) {
				idx = root.IndexGetAnimation("skill_0");
			}
			// Still -1 when neither spelling exists, so callers must treat -1 as "this character
			// has no skill animation".
			return idx;
		}

		public SSCharacterParam(Script_SpriteStudio_Root root) {
			// Every index is -1 when the animation is missing from this character's data; some
			// monsters lack several, so check for -1 before playing.
			Walk = root.IndexGetAnimation("walk_0");
			Attack = root.IndexGetAnimation("attack_0");
			Damage = root.IndexGetAnimation("damage_0");
			Sleep = root.IndexGetAnimation("sleep_0");
			Eat = root.IndexGetAnimation("eat_0");
			Shoot = root.IndexGetAnimation("shoot_0");
			Skill = GetSkillAnimationIndex(root);
			Drink = root.IndexGetAnimation("drink_0");
			Read = root.IndexGetAnimation("read_0");
			Die0 = root.IndexGetAnimation("die_0");
			Die1 = root.IndexGetAnimation("die_1");
			Joy0 = root.IndexGetAnimation("joy_0");
			Joy1 = root.IndexGetAnimation("joy_1");
			Kamae = root.IndexGetAnimation("kamae_0");
			Exit = root.IndexGetAnimation("exit_0");
			// The property is named Trip but the animation in the data is "falldown_0"; keep the
			// two names paired when renaming either.
			Trip = root.IndexGetAnimation("falldown_0");
			Summon0 = root.IndexGetAnimation("summon_0");
			Summon1 = root.IndexGetAnimation("summon_1");
			SlashAttack = root.IndexGetAnimation("slash_0");
			Scratch = root.IndexGetAnimation("scratch_0");
			Yawn = root.IndexGetAnimation("yawn_0");
		}
	}
}
