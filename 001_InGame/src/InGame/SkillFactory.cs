/*
 * Maps a skill record's SkillType Id to the SkillBase subclass that implements it, and builds a
 * new instance that receives the same skill record and owner. Create is the only entry point and
 * keeps no state, so each call returns a separate object that callers may keep or discard. A null
 * record and any Id without a case both come back as a SkillNone, so Create never returns null.
 * Skills also call back into it at run time, as SkillFireOrDoubleSpeed does to run the skill of a
 * randomly chosen item.
 */
namespace InGame
{
    public static class SkillFactory
    {
        /// <summary>
        /// skillOwner goes unchanged into every constructor. Callers that build a skill from inside
        /// another skill, such as SkillFireOrDoubleSpeed, pass their own Owner, so the inner skill
        /// runs under the same owner.
        /// </summary>
        public static SkillBase Create(BrateVo.DotRike.Skill skill, SkillOwner skillOwner)
        {
            // This check must come before the switch because reading skill.Id on a null record
            // would throw. The SkillNone built here receives the null record itself, not a
            // substitute. An item master whose Skill is null, for example, becomes a SkillNone
            // instead of a crash.
            if (skill == null) return new SkillNone(skill, skillOwner);
            // Case order has no effect because each label is a distinct enum constant, and a
            // duplicate label will not compile. A SkillType member without a case here falls
            // through to default and silently becomes a SkillNone, so every new type needs its own
            // line.
            switch (skill.Id)
            {
                // An explicit None keeps the caller's record and its values, whereas default
                // discards the incoming record and builds an empty None record.
                case BrateVo.DotRike.SkillType.None: return new SkillNone(skill, skillOwner);
                // SkillHealEnemy builds a SkillCure directly rather than through this factory,
                // handing it a one-element value array that holds the rolled heal amount.
                case BrateVo.DotRike.SkillType.Cure: return new SkillCure(skill, skillOwner);
                // SkillBread's static RecoverySatiety is also called by
                // SkillForgetMinimapAndIncreaseSatiety, so a change to it affects both skills.
                case BrateVo.DotRike.SkillType.Bread: return new SkillBread(skill, skillOwner);
                case BrateVo.DotRike.SkillType.MoldyBread: return new SkillMoldyBread(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RecoverPower: return new SkillRecoverPower(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RecoverPersistentPoison: return new SkillRecoverPersistentPoison(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Elixir: return new SkillElixir(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CureHpAndHunger: return new SkillCureHpAndHunger(skill, skillOwner);
                case BrateVo.DotRike.SkillType.SimpleCureHp: return new SkillSimpleCureHp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.SimpleDamage: return new SkillSimpleDamage(skill, skillOwner);
                // SkillFrontLineDamage casts its sender to Player in both Use and Hit, so building
                // it for a non-Player owner only fails once it runs.
                case BrateVo.DotRike.SkillType.FrontLineDamage: return new SkillFrontLineDamage(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Thrust: return new SkillThrust(skill, skillOwner);
                // SkillIceRod overrides Hit only and asserts that the sender is a Player before
                // casting.
                case BrateVo.DotRike.SkillType.IceRod: return new SkillIceRod(skill, skillOwner);
                // SkillHealEnemy overrides only Apply, which takes an Enemy sender, and heals the
                // given target through a SkillCure.
                case BrateVo.DotRike.SkillType.HealEnemy: return new SkillHealEnemy(skill, skillOwner);
                // SkillFireBreath overrides only Apply and ignores the passed target. It finds its
                // own victim in front of the enemy at unlimited range.
                case BrateVo.DotRike.SkillType.FireBreath: return new SkillFireBreath(skill, skillOwner);
                case BrateVo.DotRike.SkillType.BossSkillAttack: return new SkillBossSkillAttack(skill, skillOwner);
                case BrateVo.DotRike.SkillType.BossDragonBeam: return new SkillBossDragonBeam(skill, skillOwner);
                case BrateVo.DotRike.SkillType.BabyDragonFireBreath: return new SkillBabyDragonFireBreath(skill, skillOwner);
                case BrateVo.DotRike.SkillType.BlockerAttack: return new SkillBlockerAttack(skill, skillOwner);
                case BrateVo.DotRike.SkillType.ShamanAttack: return new SkillShamanAttack(skill, skillOwner);
                case BrateVo.DotRike.SkillType.SideEffectCurseEquipment: return new SkillSideEffectCurseEquipment(skill, skillOwner);
                case BrateVo.DotRike.SkillType.ReflectorIceAttack: return new SkillReflectorIceAttack(skill, skillOwner);
                case BrateVo.DotRike.SkillType.BreadPursuerLongDistanceAttack: return new SkillBreadPursuerLongDistanceAttack(skill, skillOwner);
                case BrateVo.DotRike.SkillType.SideEffectPoison: return new SkillSideEffectPoison(skill, skillOwner);
                case BrateVo.DotRike.SkillType.KingSlimeSkill: return new SkillKingSlimeSkill(skill, skillOwner);
                case BrateVo.DotRike.SkillType.MotherSlimeSkill: return new SkillMotherSlimeSkill(skill, skillOwner);
                case BrateVo.DotRike.SkillType.PinkQueenSlime: return new SkillPinkQueenSlime(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DeepSleep: return new SkillDeepSleep(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Eyewash: return new SkillEyewash(skill, skillOwner);
                case BrateVo.DotRike.SkillType.OffenseUp: return new SkillOffenseUp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DefenseUp: return new SkillDefenseUp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Confusion: return new SkillConfusion(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DoubleSpeed: return new SkillDoubleSpeed(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Blindness: return new SkillBlindness(skill, skillOwner);
                // SkillHalfSpeed and SkillInvincible derive from SkillStatusBase and supply only
                // the status type, sounds, effect and which character Run is aimed at.
                case BrateVo.DotRike.SkillType.HalfSpeed: return new SkillHalfSpeed(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Invincible: return new SkillInvincible(skill, skillOwner);
                case BrateVo.DotRike.SkillType.PersistentPoison: return new SkillPersistentPoison(skill, skillOwner);
                case BrateVo.DotRike.SkillType.PromiseCrystalDrop: return new SkillPromiseCrystalDrop(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Shadowbind: return new SkillShadowbind(skill, skillOwner);
                case BrateVo.DotRike.SkillType.TimeBomb: return new SkillTimeBomb(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Adversity: return new SkillAdversity(skill, skillOwner);
                case BrateVo.DotRike.SkillType.EnemyCaptureSuccessRate: return new SkillEnemyCaptureSuccessRate(skill, skillOwner);
                case BrateVo.DotRike.SkillType.EnemyCaptureSuccessPromise: return new SkillEnemyCaptureSuccessPromise(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Warp: return new SkillWarp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.SwapLoc: return new SkillSwapLoc(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DowngradeEquippedWeapon: return new SkillDowngradeEquippedWeapon(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DowngradeEquippedShield: return new SkillDowngradeEquippedShield(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DowngradeEquippedWeaponOrShield: return new SkillDowngradeEquippedWeaponOrShield(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Seal: return new SkillSeal(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DecreaseSatiety: return new SkillDecreaseSatiety(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Trip: return new SkillTrip(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RemoveEquipment: return new SkillRemoveEquipment(skill, skillOwner);
                case BrateVo.DotRike.SkillType.TrapCurse: return new SkillTrapCurse(skill, skillOwner);
                case BrateVo.DotRike.SkillType.EnemyTransformation: return new SkillEnemyTransformation(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DisplayMinimap: return new SkillDisplayMinimap(skill, skillOwner);
                case BrateVo.DotRike.SkillType.UpgradeEquippedWeapon: return new SkillUpgradeEquippedWeapon(skill, skillOwner);
                case BrateVo.DotRike.SkillType.UpgradeEquippedShield: return new SkillUpgradeEquippedShield(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RevealFloorItemAll: return new SkillRevealFloorItemAll(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RevealFloorEnemyAll: return new SkillRevealFloorEnemyAll(skill, skillOwner);
                case BrateVo.DotRike.SkillType.EnemyDivision: return new SkillEnemyDivision(skill, skillOwner);
                case BrateVo.DotRike.SkillType.MaxHpUp: return new SkillMaxHpUp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.MaxPowerUp: return new SkillMaxPowerUp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.MaxSatietyUp: return new SkillMaxSatietyUp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DamageInRoom: return new SkillDamageInRoom(skill, skillOwner);
                // SkillIdentifyItem overrides nothing but its execute type, which it reports as
                // TargetSelection.
                case BrateVo.DotRike.SkillType.IdentifyItem: return new SkillIdentifyItem(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Blast: return new SkillBlast(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Alert: return new SkillAlert(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DecayBread: return new SkillDecayBread(skill, skillOwner);
                case BrateVo.DotRike.SkillType.TrapArrow: return new SkillTrapArrow(skill, skillOwner);
                case BrateVo.DotRike.SkillType.MoveNextFloor: return new SkillMoveNextFloor(skill, skillOwner);
                case BrateVo.DotRike.SkillType.SummonEnemyAround: return new SkillSummonEnemyAround(skill, skillOwner);
                case BrateVo.DotRike.SkillType.StealGold: return new SkillStealGold(skill, skillOwner);
                case BrateVo.DotRike.SkillType.StealItem: return new SkillStealItem(skill, skillOwner);
                case BrateVo.DotRike.SkillType.SwordSlimeFusion: return new SkillSwordSlimeFusion(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DowngradeShieldAttack: return new SkillDowngradeShieldAttack(skill, skillOwner);
                case BrateVo.DotRike.SkillType.AdditionalDowngradeShieldAttack: return new SkillAdditionalDowngradeShieldAttack(skill, skillOwner);
                case BrateVo.DotRike.SkillType.AdditionalPersistentPoison: return new SkillAdditionalPersistentPoison(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RaccoonTransformation: return new SkillRaccoonTransformation(skill, skillOwner);
                case BrateVo.DotRike.SkillType.LevelDown: return new SkillLevelDown(skill, skillOwner);
                case BrateVo.DotRike.SkillType.AdditionalCurseEquipment: return new SkillAdditionalCurseEquipment(skill, skillOwner);
                case BrateVo.DotRike.SkillType.AdditionalDowngradeEquippedWeaponOrShield: return new SkillAdditionalDowngradeEquippedWeaponOrShield(skill, skillOwner);
                case BrateVo.DotRike.SkillType.LevelUp: return new SkillLevelUp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.EscapeDungeon: return new SkillEscapeDungeon(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RemoveCurse: return new SkillRemoveCurse(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Revive: return new SkillRevive(skill, skillOwner);
                case BrateVo.DotRike.SkillType.SwapHp: return new SkillSwapHp(skill, skillOwner);
                // SkillHalveHp lets the target's BlockHpHalve ability cancel the halving before
                // any effect plays.
                case BrateVo.DotRike.SkillType.HalveHp: return new SkillHalveHp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.DeepSleepInRoom: return new SkillDeepSleepInRoom(skill, skillOwner);
                // SkillForgetMinimapAndIncreaseSatiety reads only Value1, which is used as the
                // satiety amount.
                case BrateVo.DotRike.SkillType.ForgetMinimapAndIncreaseSatiety: return new SkillForgetMinimapAndIncreaseSatiety(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RouletteEnemyTransformation: return new SkillRouletteEnemyTransformation(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RepairEquipment: return new SkillRepairEquipment(skill, skillOwner);
                case BrateVo.DotRike.SkillType.BlindnessInRoom: return new SkillBlindnessInRoom(skill, skillOwner);
                // SkillFireOrDoubleSpeed calls Create again with the chosen item's skill. An item
                // whose skill is itself FireOrDoubleSpeed therefore leads to another random pick
                // and another nested call.
                case BrateVo.DotRike.SkillType.FireOrDoubleSpeed: return new SkillFireOrDoubleSpeed(skill, skillOwner);
                case BrateVo.DotRike.SkillType.RandomPotion: return new SkillRandomPotion(skill, skillOwner);
                case BrateVo.DotRike.SkillType.Mimic: return new SkillMimic(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalHeal: return new SkillCrystalHeal(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalHealAndCurePoison: return new SkillCrystalHealAndCurePoison(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalSatisfiedAndElixir: return new SkillCrystalSatisfiedAndElixir(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalHealHpAndSatiety: return new SkillCrystalHealHpAndSatiety(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalHealAndWarp: return new SkillCrystalHealAndWarp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalHealHpAndElixir: return new SkillCrystalHealHpAndElixir(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAttackFront1: return new SkillCrystalAttackFront1(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAttackFront3: return new SkillCrystalAttackFront3(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalSuccessiveAttack: return new SkillCrystalSuccessiveAttack(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAttackAndWarp: return new SkillCrystalAttackAndWarp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalDestruct: return new SkillCrystalDestruct(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalDestructAndHalfSpeed: return new SkillCrystalDestructAndHalfSpeed(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalShoot3: return new SkillCrystalShoot3(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalThroughShoot3: return new SkillCrystalThroughShoot3(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAttackFront: return new SkillCrystalAttackFront(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAttackFrontForCriticalHit: return new SkillCrystalAttackFrontForCriticalHit(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalFireballThrough: return new SkillCrystalFireballThrough(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalFireballFront3: return new SkillCrystalFireballFront3(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalThrust: return new SkillCrystalThrust(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalIceFront: return new SkillCrystalIceFront(skill, skillOwner);
                case BrateVo.DotRike.SkillType.PercentageDamageInFloor: return new SkillPercentageDamageInFloor(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAttackFront3AndItemDropProbabilityBonus: return new SkillCrystalAttackFront3AndItemDropProbabilityBonus(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAttackAndHalfSpeed: return new SkillCrystalAttackAndHalfSpeed(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAroundDamage: return new SkillCrystalAroundDamage(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalConfusionInRoom: return new SkillCrystalConfusionInRoom(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalHalfSpeedInRoom: return new SkillCrystalHalfSpeedInRoom(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalPersistentPoisonInRoom: return new SkillCrystalPersistentPoisonInRoom(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalDeepSleepInRoom: return new SkillCrystalDeepSleepInRoom(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalShadowbindInRoom: return new SkillCrystalShadowbindInRoom(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalDirectAttackReflection: return new SkillCrystalDirectAttackReflection(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalStealItemAndWarp: return new SkillCrystalStealItemAndWarp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalWarpStairsRoom: return new SkillCrystalWarpStairsRoom(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalEnemyTransformationInRoom: return new SkillCrystalEnemyTransformationInRoom(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalEnemyTransformationToTargetInRoom: return new SkillCrystalEnemyTransformationToTargetInRoom(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalRedrawBonusAbility: return new SkillCrystalRedrawBonusAbility(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalNoEffectDowngradeEquippedShield: return new SkillCrystalNoEffectDowngradeEquippedShield(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalAttackAndStealItemAndWarp: return new SkillCrystalAttackAndStealItemAndWarp(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalIncreaseUsageCountForWand: return new SkillCrystalIncreaseUsageCountForWand(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalStealth: return new SkillCrystalStealth(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalSpark: return new SkillCrystalSpark(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalBreakTrap: return new SkillCrystalBreakTrap(skill, skillOwner);
                case BrateVo.DotRike.SkillType.CrystalExpBonus: return new SkillCrystalExpBonus(skill, skillOwner);
                /* これ以下はスキルが必要なく、使用は常に失敗する */
                default:
                    // Here the incoming record is replaced by a new None record with null values,
                    // so nothing from an unmatched skill reaches the SkillNone.
                    return new SkillNone(new BrateVo.DotRike.Skill(BrateVo.DotRike.SkillType.None, null), skillOwner);
            };
        }
    }
}
