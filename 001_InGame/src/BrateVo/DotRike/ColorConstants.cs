/*
 * Holds the game's text colours as "#RRGGBB" strings for rich-text tags, plus one Color for the
 * weapon or shield in use. The extension methods convert between Color and hex strings and wrap
 * text in <color> tags. BonusAbilityColor reuses PositiveColor, which static initialization in
 * declaration order has already set.
 */
using UnityEngine;

namespace BrateVo.DotRike
{
    /// <summary>
    /// 色
    /// </summary>
    public class ColorConstants
    {
        /// <summary>
        /// デフォルトカラー
        /// </summary>
        public static readonly string DefaultColor = "#FFFFFF";

        /// <summary>
        /// プラスカラー
        /// </summary>
        public static readonly string PositiveColor = "#00E6FF";

        /// <summary>
        /// マイナスカラー
        /// </summary>
        public static readonly string NegativeColor = "#FF0040";

        /// <summary>
        /// ダメージ
        /// </summary>
        public static readonly string DamageColor = "#FF4040";

        /// <summary>
        /// 攻撃力
        /// </summary>
        public static readonly string AttackColor = "#FF4040";

        /// <summary>
        /// 回復
        /// </summary>
        public static readonly string HealColor = "#80FF00";

        /// <summary>
        /// 上昇（経験値等）
        /// </summary>
        public static readonly string ExpColor = "#60CCFF";

        /// <summary>
        /// 罠
        /// </summary>
        public static readonly string TrapColor = "#FF9900";

        /// <summary>
        /// 状態
        /// </summary>
        public static readonly string StatusColor = "#CC60FF";

        /// <summary>
        /// 未識別
        /// </summary>
        public static readonly string UnidentifiedColor = "#66FF66";

        /// <summary>
        /// 呪い
        /// </summary>
        public static readonly string CursedColor = "#BB55FF";

        /// <summary>
        /// ボーナス特性
        /// </summary>
        public static readonly string BonusAbilityColor = PositiveColor;
        
        /// <summary>
        /// システムメッセージ
        /// </summary>
        public static readonly string SystemMessageColor = "#E0DD30";

        /// <summary>
        /// 使用中の武器やシールド
        /// </summary>
        public static readonly Color SelectedColor = new Color32(82, 158, 226, 102);
    }
    
    /// <summary>
    /// Color拡張メソッド
    /// </summary>
    public static class ColorExtensions
    {
        public static string ToHex(this Color color)
        {
            // Converting to Color32 turns each 0–1 channel into a byte, so Color.red becomes
            // "#FF0000"; alpha is left out of the result.
            Color32 color32 = color;
            return "#" + color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
        }
        
        public static string ToRichText(this string text, Color color)
        {
            return $"<color={ToHex(color)}>{text}</color>";
        }
        
        /// <summary>
        /// Passes hexColor through unchecked, so the ColorConstants strings fit directly:
        /// "Hit".ToRichText(ColorConstants.DamageColor) gives
        /// "&lt;color=#FF4040&gt;Hit&lt;/color&gt;".
        /// </summary>
        public static string ToRichText(this string text, string hexColor)
        {
            return $"<color={hexColor}>{text}</color>";
        }

        /// <summary>
        /// Expects "#RRGGBB": characters 1–6 are read as three hex pairs and anything after them is
        /// ignored, so "#00E6FF" gives r 0, g 230, b 255. A shorter string makes Substring throw,
        /// and non-hex digits make Convert throw.
        /// </summary>
        public static Color ToColor(this string colorConstant)
        {
            var rr = System.Convert.ToInt32(colorConstant.Substring(1, 2), 16);
            var gg = System.Convert.ToInt32(colorConstant.Substring(3, 2), 16);
            var bb = System.Convert.ToInt32(colorConstant.Substring(5, 2), 16);
            
            // Alpha is always 255, since the string format has no alpha pair.
            return new Color32
            {
                r = (byte)rr,
                g = (byte)gg,
                b = (byte)bb,
                a = 255
            };
        }
    }
}
