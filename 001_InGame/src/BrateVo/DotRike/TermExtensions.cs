/*
 * Extension methods that turn dates, time spans, fractions and game enums into display text. The
 * date and time offset overloads convert to local time and share one pattern each, while the span
 * formatters pick the largest unit that applies. Most labels come from TermDefinition strings, and
 * the switch-based formatters return an empty string for any value they do not list.
 */
using System;
using System.Text;
using WelneLio;
using UnityEngine;

namespace BrateVo.DotRike
{
  public static class TermExtensions
  {
    public static string Format(this DateTime dt)
    {
      return dt.ToString("yyyy/M/d HH:mm");
    }

    public static string Format(this DateTimeOffset dt)
    {
      // Converts to local time first, so the same instant shows differently under each device time
      // zone.
      return dt.LocalDateTime.Format();
    }

    public static string FormatShortened(this DateTime dt)
    {
      return dt.ToString("M/d HH:mm");
    }

    public static string FormatShortened(this DateTimeOffset dt)
    {
      return dt.LocalDateTime.FormatShortened();
    }

    public static string FormatPast(this TimeSpan ts)
    {
      // Uses the magnitude so past and future spans read alike; only the largest whole unit is
      // shown, e.g. 1 day 5 hours gives the days text with 1, and 90 minutes gives the hours text
      // with 1.
      var past = new TimeSpan(Math.Abs(ts.Ticks));

      var builder = new StringBuilder();
      if (past.TotalDays >= 1.0)
      {
        builder.AppendFormat(TermDefinition.Common.Past_DaysFormat, past.Days);
      }
      else if (past.TotalHours >= 1.0)
      {
        builder.AppendFormat(TermDefinition.Common.Past_HoursFormat, past.Hours);
      }
      else if (past.TotalMinutes >= 1.0)
      {
        builder.AppendFormat(TermDefinition.Common.Past_MinutesFormat, past.Minutes);
      }
      else
      {
        builder.AppendFormat(TermDefinition.Common.Past_SecondsFormat, past.Seconds);
      }

      return builder.ToString();
    }

    public static string FormatDigital(this TimeSpan ts)
    {
      // Uses the truncated total, so 26 hours 5 minutes shows 26 hours rather than wrapping into
      // days.
      if ((int)ts.TotalHours > 0)
      {
        return string.Format(TermDefinition.Common.HoursTimeSpanFormat,
          (int)ts.TotalHours, ts.Minutes, ts.Seconds);
      }
      else
      {
        return string.Format(TermDefinition.Common.MinutesTimeSpanFormat, ts.Minutes, ts.Seconds);
      }
    }

    public static string Format(this TimeSpan ts)
    {
      if (ts.TotalDays >= 1)
      {
        // Days is the whole day count, so 36 hours gives 1 day and 12 hours.
        return string.Format(TermDefinition.Common.DaysTimeSpanFormat,
          ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
      }

      // Here the span is under a day, so Hours alone covers it; 2 hours 3 minutes gives hours 2,
      // minutes 3.
      if (ts.TotalHours >= 1)
      {
        return string.Format(TermDefinition.Common.HoursTimeSpanFormat,
            ts.Hours, ts.Minutes, ts.Seconds);
      }

      // Under an hour it shows Minutes and Seconds; a negative span also lands here, since its
      // totals are below 1.
      return string.Format(TermDefinition.Common.MinutesTimeSpanFormat,
          ts.Minutes, ts.Seconds);
    }

    private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long ToUnixTime(this DateTimeOffset dt)
    {
      // The cast drops the fractional second, truncating toward zero.
      return (long) (dt.UtcDateTime - UNIX_EPOCH).TotalSeconds;
    }

    public static string Format(this WelneLio.Common.Fraction<int> fraction)
    {
      return FormatFraction(fraction.Top, fraction.Bottom);
    }

    private static string FormatFraction(long top, long bottom)
    {
      // Each side goes through ToSeparateString before being joined with a slash.
      return string.Format("{0}/{1}", top.ToSeparateString(), bottom.ToSeparateString());
    }

    public static string Format(this UnlockCondition unlockCondition)
    {
      // The discriminator decides the cast, so a condition must be the subclass its discriminator
      // names.
      switch (unlockCondition.Discriminator)
      {
        case UnlockConditionType.Dungeon:
          var dungeonCond = (UnlockConditionDungeon) unlockCondition;
          return string.Format(
            TermDefinition.Common.UnlockConditionDungeonFormat,
            dungeonCond.DungeonMaster.DungeonName,
            dungeonCond.Count);
        case UnlockConditionType.Expedition:
          var expedCond = (UnlockConditionExpedition) unlockCondition;
          return string.Format(
            TermDefinition.Common.UnlockConditionExpeditionFormat,
            expedCond.ExpeditionMaster.Name,
            expedCond.Count);
        case UnlockConditionType.Paid:
          var paidCond = (UnlockConditionPaid) unlockCondition;
          // A product with no price gives the in-app purchase text; any price gives the gold text.
          if (paidCond.ProductMaster.Price == null)
          {
            return TermDefinition.Common.UnlockConditionBuyInApplicationPurchase;
          }
          else
          {
            return TermDefinition.Common.UnlockConditionBuyGold;
          }
        default:
          return string.Empty;
      }
    }


    /// <summary>
    /// A + β → C を整形する
    /// </summary>
    public static string FormatComparisonText(string name, int? val1, int val2, bool isUnidentified)
    {
      // A missing current value counts as 0; val1 5 and val2 8 give "name  5  →  8" in the
      // positive color, with "±?" after 8 when unidentified.
      var num1 = val1 ?? 0;
      var color = string.Empty;
      if (val2 > num1)
      {
        color = ColorConstants.PositiveColor;
      }
      else if (num1 > val2)
      {
        color = ColorConstants.NegativeColor;
      }
      else
      {
        color = "white";
      }

      var colotedBonusText = (val2 + (isUnidentified ? "±?" : string.Empty)).ToRichText(color);
      return string.Format("{0}  {1}  →  {2}", name, num1, colotedBonusText);
    }

    public static string FormatItemCountFormat(this ItemStorageType type)
    {
      switch (type)
      {
        case ItemStorageType.Baggage:
          // Returns the term text unfilled; nothing is formatted here.
          return TermDefinition.HomeItemSelectionDialog.StorageCountOfBaggage;
        case ItemStorageType.Storehouse:
          return TermDefinition.HomeItemSelectionDialog.StorageCountOfStorehouse;
        default:
          return string.Empty;
      }
    }

    public static string Format(this EnemyType type)
    {
      switch (type)
      {
        case EnemyType.Beast:
          return TermDefinition.EnemyType.Beast;
        case EnemyType.Inorganic:
          return TermDefinition.EnemyType.Inorganic;
        case EnemyType.DemiHuman:
          return TermDefinition.EnemyType.DemiHuman;
        case EnemyType.Dragon:
          return TermDefinition.EnemyType.Dragon;
        case EnemyType.Slime:
          return TermDefinition.EnemyType.Slime;
        case EnemyType.Plant:
          return TermDefinition.EnemyType.Plant;
        case EnemyType.Devil:
          return TermDefinition.EnemyType.Devil;
      }

      return string.Empty;
    }

    /// <summary>
    /// オン/オフを付ける
    /// </summary>
    /// <param name="value"></param>
    /// <param name="format">オン/オフを入れるフォーマットを {0} で指定</param>
    /// <returns></returns>
    public static string Format(this bool value, string format)
    {
      return string.Format(format, value ? TermDefinition.Common.On : TermDefinition.Common.Off);
    }

    public static string Format(this DungeonAchievementType type)
    {
      switch (type)
      {
        case DungeonAchievementType.Clear:
          return TermDefinition.DungeonAchievementType.Clear;
        case DungeonAchievementType.SpecialClear:
          // Unlike Clear, these cases take their text from the dungeon detail dialog terms.
          return TermDefinition.DungeonDetailDialog.SpecialClearCountLabel;
        case DungeonAchievementType.SpecialClearFromCheckpoint:
          return TermDefinition.DungeonDetailDialog.SpecialClearFromCheckpointCountLabel;
        case DungeonAchievementType.TargetTimeClear:
          return TermDefinition.DungeonDetailDialog.TargetTimeClearedCountLabel;
      }

      return string.Empty;
    }
  }
}
