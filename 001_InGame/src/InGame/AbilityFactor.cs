using BrateVo.DotRike;

namespace InGame
{
	public static class AbilityFactor
	{
		static int CalcProductValue(
			CharacterBase target, AbilityType abilityType, int value
		)
		{
			// Ability values are percentages, so 150 scales damage by 1.5.
			var prodVal = target.GetAbilityProductValue(
				abilityType, v1 => v1 / 100.0f);

			return prodVal != null
				? (int)(value * prodVal.Value)
				: value;
		}

		public static int EnemyKiller(
			CharacterBase attacker, int damage, EnemyType enemyType)
		{

			var prodType = Ability.GetEnemyKillerAbilityType(enemyType);

			return prodType != null
				? CalcProductValue(attacker, prodType.Value, damage)
				: damage;
		}

		public static int EnemyProtector(
			CharacterBase target, int damage, EnemyType enemyType)
		{
			var abType = Ability.GetEnemyProtectorAbilityType(enemyType);

			if (abType != null)
			{
				var prodVal = target.GetAbilityProductValue(abType.Value, v1 => v1 / 100.0f);

				if (prodVal != null)
				{
					// A protector value of 80 gives damage - damage × 0.2, so the result is smaller
					// than the input unless the value is 100 or more.
					return (int)(damage - damage * (1 - prodVal));
				}
			}

			return damage;
		}
	}
}
