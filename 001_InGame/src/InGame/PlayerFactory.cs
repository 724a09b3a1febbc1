/*
 * Builds a Player either fresh or from saved interruption data. The first Create starts at full
 * initial HP and satiety 100 of 100, facing south with no exp, no gold and nothing identified,
 * then levels up step by step. The second Create copies every saved field back, using defaults for
 * fields the data may leave null.
 */
using BrateVo.DotRike;
using System;
using System.Linq;
using WelneLio.Randoms;

namespace InGame
{
    public static class PlayerFactory
    {
        public static Player Create(
            CharacterMaster characterMaster,
            Loc loc,
            MasterGetter masterGetter,
            int level   = 1,
            bool isSkinDiving = false,
            Ability boostAbility = null)
        {
            var maxHp = characterMaster.InitialHp;
            var table = masterGetter.PlayerExpTable;

            // Power and max power are raised to at least 1, so a master power of 0 or less gives
            // 1.
            var player = new Player(
                characterMaster,
                hp: new HpData(maxHp, maxHp),
                satiety: new SatietyData(100, 100),
                satietyUpdater: new SatietyUpdater(masterGetter.DungeonSettingMaster.PlayerSatietyDecTurns),
                power: Math.Max(1, characterMaster.Power), maxPower: Math.Max(1, characterMaster.Power),
                exp: 0, gold: 0,
                loc: loc,
                dir: Dir.South,
                isSkinDiving: isSkinDiving,
                identifiedItemMasterIds: Array.Empty<int>(),
                initialHpNaturalHealingFraction: 0,
				ssCharacter: SSCharacter.Create(CharacterType.Player, characterMaster.ImageId),
				settingMaster: masterGetter.DungeonSettingMaster,
                expTable: table,
                boostAbility: boostAbility,
                sealing: SealType.None, continueCount: 0, deathReason: 0);

            // Each ForceLevelUp adds one level from 1, capped at the table's maximum: level 5
            // calls it four times (i = 2..5), and level 1 or below skips it.
            if (level > 1)
            {
                var r = new XorshiftRandom();
                for (var i = 2; i <= Math.Min(level, table.PlayerMaxLevel); i++)
                {
                    player.ForceLevelUp(table, r);
                }
            }

            return player;
        }

        /// <summary>
        /// Restores HP, satiety, the satiety accumulator, position and identified items exactly as
        /// saved, rather than recomputing them from the master.
        /// </summary>
        public static Player Create(
            PlayerInterruptionData data,
            CharacterMaster characterMaster,
            MasterGetter masterGetter,
            Ability boostAbility = null)
        {
            // Sealing, continue count and death reason fall back to None, 0 and 0 when absent.
            return new Player(
                characterMaster,
                hp: new HpData(data.Hp, data.MaxHp),
                satiety: new SatietyData(data.Satiety, data.MaxSatiety),
                satietyUpdater: SatietyUpdater.From(data.SatietyInternal, masterGetter.DungeonSettingMaster.PlayerSatietyDecTurns),
                power: data.Power, maxPower: data.MaxPower,
                exp: data.Exp,
                gold: data.Gold,
                loc: Loc.From(data.Loc),
                dir: data.Dir,
                isSkinDiving: data.IsSkinDiving,
                identifiedItemMasterIds: data.IdentifiedItemMasterIds,
                initialHpNaturalHealingFraction: data.HpNaturalHealingFraction,
				ssCharacter: SSCharacter.Create(CharacterType.Player, characterMaster.ImageId),
				settingMaster: masterGetter.DungeonSettingMaster,
                expTable: masterGetter.PlayerExpTable,
                boostAbility: boostAbility,
                sealing: data.Sealing ?? SealType.None,
                continueCount: data.ContinueCount ?? 0,
                deathReason: data.DeathReason ?? 0);
        }
    }
}
