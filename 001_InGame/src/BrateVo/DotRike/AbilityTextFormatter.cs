/*
 * Turns item abilities into display text and builds an item's name, colour, effect and comparison
 * strings. Format switches on the ability's Id and passes its Value to one of five helpers. Each
 * helper fixes a scale (hundredths multiplier, whole percent, hundredths of a percent or signed
 * integer) and shows the number only when isDetail is true; some abilities return a bare term
 * instead. ItemExtensions builds on this: GetAbilityText forwards to Format, and GetEffectiveText
 * puts brief base-ability lines before detailed, coloured bonus and temporary lines.
 * GetComparisonText adds an attack or defence line measured against the weapon or shield equipped
 * in the ItemModel.
 */
using System;
using System.Text;
using BrateVo.DotRike.Game;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A stateless class: every helper works only from the Ability passed in, the term names and
    /// isDetail, so the same input always gives the same text.
    /// </summary>
    public static class AbilityTextFormatter
    {
        /// <summary>
        /// Used for killers, protectors and experience rate. Brief mode drops the number so lists
        /// show just the term; in detail 133 becomes 1.33 and prints as "x1.3".
        /// </summary>
        private static string FormatFactor(Ability ability, string termName, bool isDetail)
        {
            if (!isDetail)
                return termName;
            // Value is in hundredths: 150 shows as "x1.5".
            return $"{termName}x{ability.Value / 100.0f:F1}";
        }
        
        /// <summary>
        /// The check for 100 comes before isDetail, so full immunity never shows a number, even in
        /// detail mode. In detail, 60 gives the resistance term followed by "(60%)"; other values,
        /// including ones above 100, get the same resistance form with the raw number.
        /// </summary>
        private static string FormatPercent(Ability ability, string termNameInvalidity, string termNameResistance, bool isDetail)
        {
            // A value of exactly 100 means full immunity and uses the invalidity term; anything
            // else uses the resistance term.
            if (ability.Value == 100)
                return $"{termNameInvalidity}";

            if (!isDetail)
                return $"{termNameResistance}";
                
            return $"{termNameResistance}({ability.Value}%)";
        }
        
        /// <summary>
        /// Unlike FormatPercent there is no immunity case, and unlike FormatPercentF the value is
        /// not scaled: 30 prints as "(30%)" and 100 as "(100%)".
        /// </summary>
        private static string FormatRawPercent(Ability ability, string termName, bool isDetail)
        {
            if (!isDetail)
                return termName;
            
            return $"{termName}({ability.Value}%)";
        }

        /// <summary>
        /// Unlike FormatRawPercent, this divides by 100 and keeps one decimal, so values finer than
        /// a whole percent can be shown.
        /// </summary>
        private static string FormatPercentF(Ability ability, string termName, bool isDetail)
        {
            if (!isDetail) 
                return termName;
            
            // Value is in hundredths of a percent: 250 shows as "(2.5%)".
            return $"{termName}({ability.Value / 100.0f:F1}%)"; 
        }

        /// <summary>
        /// For flat amounts such as maximum HP; the value is printed as a whole number with no
        /// scaling.
        /// </summary>
        private static string FormatValue(Ability ability, string termName, bool isDetail)
        {
            if (!isDetail)
                return termName;
            // The format adds an explicit sign and prints nothing for zero: 5 gives "(+5)", -3
            // gives "(-3)", 0 gives "()".
            return $"{termName}({ability.Value:+#;-#;})";
        }

        /// <summary>
        /// A null ability gives an empty string; otherwise the text depends only on the ability's
        /// Id, its Value and isDetail.
        /// </summary>
        public static string Format(Ability ability, bool isDetail)
        {
            if (ability == null)
                return String.Empty;
            
            // Each case pairs a term from TermDefinition.Ability with the helper whose scale fits
            // that ability's Value, so an AbilityType needs a case here to show any text at all.
            switch(ability.Id)
            {
                // 種族殺し
                case AbilityType.BeastKiller:      // 獣キラー
                    // Killers and protectors all use the hundredths multiplier: a DragonKiller of
                    // 200 shown in detail gives the DragonKiller term followed by "x2.0".
                    return FormatFactor(ability, TermDefinition.Ability.BeastKiller, isDetail);
                case AbilityType.InorganicKiller:      // 無機物の敵キラー
                    return FormatFactor(ability, TermDefinition.Ability.InorganicKiller, isDetail);
                case AbilityType.DemiHumanKiller:      // 亜人キラー
                    return FormatFactor(ability, TermDefinition.Ability.DemiHumanKiller, isDetail);
                case AbilityType.DragonKiller:      // 龍キラー
                    return FormatFactor(ability, TermDefinition.Ability.DragonKiller, isDetail);
                case AbilityType.SlimeKiller:      // 軟体キラー
                    return FormatFactor(ability, TermDefinition.Ability.SlimeKiller, isDetail);
                case AbilityType.PlantKiller:      // 植物キラー
                    return FormatFactor(ability, TermDefinition.Ability.PlantKiller, isDetail);
                case AbilityType.DevilKiller:     // 悪魔キラー
                    return FormatFactor(ability, TermDefinition.Ability.DevilKiller, isDetail);
                    
                // 種族保護
                case AbilityType.BeastProtector:    // 獣プロテクター
                    return FormatFactor(ability, TermDefinition.Ability.BeastProtector, isDetail);
                case AbilityType.InorganicProtector:    // 無機物の敵プロテクター
                    return FormatFactor(ability, TermDefinition.Ability.InorganicProtector, isDetail);
                case AbilityType.DemiHumanProtector:    // 亜人プロテクター
                    return FormatFactor(ability, TermDefinition.Ability.DemiHumanProtector, isDetail);
                case AbilityType.DragonProtector:    // 龍プロテクター
                    return FormatFactor(ability, TermDefinition.Ability.DragonProtector, isDetail);
                case AbilityType.SlimeProtector:    // 軟体プロテクター
                    return FormatFactor(ability, TermDefinition.Ability.SlimeProtector, isDetail);
                case AbilityType.PlantProtector:    // 植物プロテクター
                    return FormatFactor(ability, TermDefinition.Ability.PlantProtector, isDetail);
                case AbilityType.DevilProtector:    // 悪魔プロテクター
                    return FormatFactor(ability, TermDefinition.Ability.DevilProtector, isDetail);
                    
                // 防御系特性
                case AbilityType.FireReduction:    // 火軽減
                    // These abilities show only their term name, whatever their Value or isDetail.
                    return TermDefinition.Ability.FireReduction;
                case AbilityType.DefenseUp:    // 防御上昇
                    return TermDefinition.Ability.DefenseUp;
                case AbilityType.BlastReduction:    // 衝撃軽減
                    // This is the only reduction ability that shows its Value, and it is printed
                    // unscaled with no immunity case, so 100 gives the term followed by "(100%)".
                    return FormatRawPercent(ability, TermDefinition.Ability.BlastReduction, isDetail);
                    
                // 攻撃系特性
                case AbilityType.OffenseUp:    // 攻撃上昇
                    return TermDefinition.Ability.OffenseUp;
                    
                // 状態異常の有効率
                case AbilityType.BlindnessInvalidity:    // 暗闇有効率
                    // Each status ailment passes its own pair of terms: a Value of 100 gives the
                    // Invalidity term, and 50 in detail gives the Resistance term followed by
                    // "(50%)".
                    return FormatPercent(ability, TermDefinition.Ability.BlindnessInvalidity, TermDefinition.Ability.BlindnessResistance, isDetail);
                case AbilityType.DeepSleepInvalidity:    // 深い眠り有効率
                    return FormatPercent(ability, TermDefinition.Ability.DeepSleepInvalidity, TermDefinition.Ability.DeepSleepResistance, isDetail);
                case AbilityType.ConfusionInvalidity:    // 混乱有効率
                    return FormatPercent(ability, TermDefinition.Ability.ConfusionInvalidity, TermDefinition.Ability.ConfusionResistance, isDetail);
                case AbilityType.DoubleSpeedInvalidity:    // 加速有効率
                    return FormatPercent(ability, TermDefinition.Ability.DoubleSpeedInvalidity, TermDefinition.Ability.DoubleSpeedResistance, isDetail);
                case AbilityType.HalfSpeedInvalidity:    // 鈍足有効率
                    return FormatPercent(ability, TermDefinition.Ability.HalfSpeedInvalidity, TermDefinition.Ability.HalfSpeedResistance, isDetail);
                case AbilityType.PoisonInvalidity:    // 毒有効率
                    return FormatPercent(ability, TermDefinition.Ability.PoisonInvalidity, TermDefinition.Ability.PoisonResistance, isDetail);
                
                // ステータス異常の有効率
                case AbilityType.DowngradeInvalidity1:    // 弱体化有効率
                // All three downgrade variants share the same text.
                case AbilityType.DowngradeInvalidity2:    // 弱体化有効率
                case AbilityType.DowngradeInvalidity3:    // 弱体化有効率
                    return FormatPercent(ability, TermDefinition.Ability.DowngradeInvalidity, TermDefinition.Ability.DowngradeResistance, isDetail);
                case AbilityType.SwapLocInvalidity:    // 場所替えわな有効率
                    return FormatPercent(ability, TermDefinition.Ability.SwapLocInvalidity, TermDefinition.Ability.SwapLocResistance, isDetail);
                case AbilityType.WarpInvalidity:    // ワープの罠の有効率
                    return FormatPercent(ability, TermDefinition.Ability.WarpInvalidity, TermDefinition.Ability.WarpResistance, isDetail);
                case AbilityType.SealInvalidity:    // 大部屋化の罠の有効率
                    return FormatPercent(ability, TermDefinition.Ability.SealInvalidity, TermDefinition.Ability.SealResistance, isDetail);
                    
                // 満腹度強化系
                case AbilityType.SatietyRatePolicy:    // 満腹度をキープする
                    return TermDefinition.Ability.MaintainSatiety;
                case AbilityType.DisableTrap:    // 罠無効化
                    // Builds the same text FormatRawPercent would: brief mode gives just the term,
                    // and detail adds the unscaled integer percent.
                    if (!isDetail)
                        return TermDefinition.Ability.NoEffectTrap;
                    return $"{TermDefinition.Ability.NoEffectTrap}({ability.Value}%)";
                // isDetail plays no part here, and only Value decides which term is used: 100
                // shows SatietySpeedDown while 101 shows SatietySpeedUp.
                case AbilityType.SatietyConsumeRateVariable:      // 満腹度減少変化
                    // 100 or below reads as slower consumption; above 100 reads as faster.
                    return ability.Value <= 100 ? TermDefinition.Ability.SatietySpeedDown : TermDefinition.Ability.SatietySpeedUp;
                    
                // 経験値系
                case AbilityType.ExpRate:    // 経験獲得率
                    // Experience rate uses the hundredths multiplier, so 120 shown in detail gives
                    // the ExpUp term followed by "x1.2".
                    return FormatFactor(ability,  TermDefinition.Ability.ExpUp, isDetail);
                case AbilityType.AttackUpper05:    // 命中率UP[小]
                    // Shares the FormatPercentF hundredths scale: 500 shows as 5.0%.
                    return FormatPercentF(ability,  TermDefinition.Ability.AccuracyUp, isDetail);
                case AbilityType.AttackUpper10:    // 命中率UP[大]
                    return FormatPercentF(ability,  TermDefinition.Ability.CriticalHitUp, isDetail);
                case AbilityType.NeverMiss:    // 必中武器
                    return TermDefinition.Ability.SureHitArrow;
                case AbilityType.BronzeArmor:    // 青銅の鎧
                    // Evasion is in hundredths of a percent as well, so 1000 shown in detail gives
                    // "(10.0%)".
                    return FormatPercentF(ability,  TermDefinition.Ability.EvasionUp, isDetail);
                case AbilityType.PreventDivision:    // 分裂防止
                    return TermDefinition.Ability.DisallowEnemyDivision;
                case AbilityType.ThroughArrow:    // 貫通の矢
                    return TermDefinition.Ability.ThroughArrow;
                case AbilityType.FixedHp:    // 永久状態変化[最大HP]
                    // A FixedHp of 10 shown in detail gives the MaxHpUp term followed by "(+10)".
                    // A negative value keeps the same term but shows a minus sign.
                    return FormatValue(ability, TermDefinition.Ability.MaxHpUp, isDetail);
                    
                // 罠・呪いの有効率
                case AbilityType.TripInvalidity:    // ころびわな有効率
                    // Trap and curse resistance follow the same rule as the status ailments: 100
                    // gives the Invalidity term, and any other value gives the Resistance term.
                    return FormatPercent(ability, TermDefinition.Ability.TripInvalidity, TermDefinition.Ability.TripResistance, isDetail);
                case AbilityType.CurseInvalidity:    // 呪いの効果
                    return FormatPercent(ability, TermDefinition.Ability.CurseInvalidity, TermDefinition.Ability.CurseResistance, isDetail);
                
                // その他
                case AbilityType.PerfectRandom:    // 完全ランダム
                    return TermDefinition.Ability.RandomEffect;
                
                // Unlisted ability types give an empty string, and callers skip empty text.
                default: 
                    return string.Empty;
            }
        }
    }
}
    
namespace BrateVo.DotRike
{
    /// <summary>
    /// Extension helpers that turn items, reward items, item masters and abilities into display
    /// strings; none of them keeps any state.
    /// </summary>
    public static class ItemExtensions
    {
        /// <summary>
        /// 色付きのアイテム名を取得
        /// </summary>
        public static string GetDisplayNameWithColor(this Item item)
        {
            // Colour priority follows GetFontColor: cursed first, then bonus ability, then
            // default.
            return item.ItemMaster.GetDisplayNameWithColor(item.Value, item.GetFontColor());
        }

        /// <summary>
        /// 色付きのアイテム名を取得
        /// </summary>
        public static string GetDisplayNameWithColor(this RewardItem item)
        {
            // A reward item always uses the default colour, because no curse or bonus check is
            // made for it here.
            return item.ItemMaster.GetDisplayNameWithColor(item.Value, ColorConstants.DefaultColor);
        }

        /// <summary>
        /// アイテム名を取得
        /// </summary>
        public static string GetDisplayName(this Item item)
        {
            return item.ItemMaster.GetDisplayName(item.Value);
        }

        /// <summary>
        /// アイテム名を取得
        /// </summary>
        public static string GetDisplayName(this RewardItem item)
        {
            return item.ItemMaster.GetDisplayName(item.Value);
        }

        /// <summary>
        /// アイテム名の表示色を取得
        /// </summary>
        public static string GetFontColor(this Item item)
        {
            // Curse outranks a bonus ability, so a cursed item with a bonus still shows the curse
            // colour.
            if (item.IsCursed)
                return ColorConstants.CursedColor;

            if (item.BonusAbility != null)
                return ColorConstants.BonusAbilityColor;

            return ColorConstants.DefaultColor;
        }
        
        /// <summary>
        /// Gives one line per ability whose text is not empty, each ending in a newline, or an
        /// empty string when nothing shows. Passing includeAdditionalAbility as false limits the
        /// result to the master's own abilities. For example, a master with two abilities whose
        /// second formats to empty, on an item with a bonus, gives two lines: the first ability's
        /// term, then the bonus text wrapped in the bonus colour.
        /// </summary>
        public static string GetEffectiveText(this ItemMaster itemMaster, Item item = null, Ability temporaryAbility = null, bool includeAdditionalAbility = true)
        {
            var stringBuilder = new System.Text.StringBuilder();

            // Base abilities are always brief. Only the bonus and temporary abilities below use
            // detail text.
            foreach (var ability in itemMaster.Abilities.EmptyIfNull())
            {
                // Brief text means killers show no multiplier and resistances show no percent;
                // only the term is listed.
                var abilityText = ability.GetAbilityText(false);
                if (!string.IsNullOrEmpty(abilityText))
                    stringBuilder.AppendLine(abilityText);
            }

            // The temporary ability is only shown when an item is given, even if one is passed in.
            if (item != null)
            {
                if (item.BonusAbility != null && includeAdditionalAbility)
                {
                    // The bonus and temporary abilities are both wrapped in BonusAbilityColor, so
                    // they cannot be told apart by colour in the result.
                    var ba = item.BonusAbility.Ability.GetAbilityText(true);
                    if (!string.IsNullOrEmpty(ba))
                        stringBuilder.AppendLine(ba.ToRichText(ColorConstants.BonusAbilityColor));
                }

                if (temporaryAbility != null && includeAdditionalAbility)
                {
                    var ta = temporaryAbility.GetAbilityText(true);
                    if (!string.IsNullOrEmpty(ta))
                        stringBuilder.AppendLine(ta.ToRichText(ColorConstants.BonusAbilityColor));
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        ///     アイテムの効果について返却します。
        ///     装備している武器・盾と比較して、アイテムが武器・盾ならば、比較も返却します。
        /// </summary>
        public static string GetComparisonText(this BrateVo.DotRike.Item item, Game.Children.ItemModel model)
        {
            // 武器・盾の場合は比較対象に装備していたものを追加する
            return GetComparisonText(item.Offense, item.Defense, item.ItemMaster, item, model);
        }

        /// <summary>
        /// Offense and defense are nullable; when both are null the result is just the trimmed
        /// effect text. A weapon with offense 8, compared with an equipped weapon of offense 5,
        /// calls FormatComparisonText with 5 as the old value and 8 as the new.
        /// </summary>
        private static string GetComparisonText(int? offense, int? defense, ItemMaster master, Item item, Game.Children.ItemModel model)
        {
            var stringBuilder = new System.Text.StringBuilder();

            // Trailing newlines are trimmed so an item with no abilities does not leave a blank
            // first line.
            var effectiveText = master.GetEffectiveText(item).Trim('\r', '\n');
            // AppendLine runs even when the effect text is empty, which leaves a leading newline;
            // the final Trim removes it.
            stringBuilder.AppendLine(effectiveText);

            // Offense takes priority, so an item with both values is compared only as a weapon.
            if (offense != null)
            {
                // With nothing equipped the comparison baseline is 0.
                var equippedWeaponOffense = model.EquippedWeapon != null ? model.EquippedWeapon.Offense : 0;
                stringBuilder.AppendLine(TermExtensions.FormatComparisonText(TermDefinition.Common.Attack, equippedWeaponOffense, offense.Value, false));
            }
            else if (defense != null)
            {
                var equippedShieldDefense = model.EquippedShield != null ? model.EquippedShield.Defense : 0;
                stringBuilder.AppendLine(TermExtensions.FormatComparisonText(TermDefinition.Common.Defence, equippedShieldDefense, defense.Value, false));
            }

            // Trimming both ends removes the empty first line left when there is no effect text,
            // and the newline after the last line.
            return stringBuilder.ToString().Trim('\r', '\n');
        }
        
        /// <summary>
        /// Behaves like GetAbilityText except for null and None. A None ability sent through
        /// GetAbilityText has no case in Format, so it falls to the default and gives an empty
        /// string.
        /// </summary>
        public static string Debug_GetAbilityText(this Ability ability, bool isDetail)
        {
            if (ability == null)
                return string.Empty;

            // The None ability shows a literal Japanese placeholder ("なし") here and not an empty
            // string.
            if (ability.Id == AbilityType.None)
                return "なし";

            return GetAbilityText(ability, isDetail);
        }
        
        /// <summary>
        /// アイテム特性を文字列へ変換
        /// </summary>
        /// <param name="isDetail">詳細表示するか</param>
        public static string GetAbilityText(this Ability ability, bool isDetail)
        {
            // A null ability gives an empty string here too, because Format checks for null first.
            return AbilityTextFormatter.Format(ability, isDetail);
        }
    }
}
