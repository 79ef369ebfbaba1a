/*
 * Mutable wrapper around one DateTime held in a TimestampHolder. Every Add method replaces the
 * stored value in place, so a CronMoment shared by two callers moves for both, which is why the
 * scheduler copies a moment before stepping it. The getters expose the calendar fields that the
 * cron search tests.
 */
namespace Asn1Codec {
using System;
using MelmeTro.ApiOps;

/// <summary>
/// Holds the date-time value used while evaluating cron expressions.
/// </summary>
internal sealed partial class CronMoment {
  public CronMoment() {
    value.Timestamp = DistinguishedNameWrapper.GetCurrentTime(360, 'Ġ');
  }

  public CronMoment(DateTime dt) {
    value.Timestamp = dt;
  }

  /// <summary>
  /// An invalid field combination makes the DateTime constructor throw.
  /// </summary>
  public CronMoment(int year, int month, int day, int hour, int minute, int sec) {
    value.Timestamp = new DateTime(year, month, day, hour, minute, sec);
  }

  public void       AddDays(int count) { value.Timestamp = value.Timestamp.AddDays(count); }
  public void       AddHours(int count) { value.Timestamp = value.Timestamp.AddHours(count); }
  public void       AddMinutes(int count) { value.Timestamp = value.Timestamp.AddMinutes(count); }
  /// <summary>
  /// DateTime.AddMonths keeps the day unless the target month is shorter, in which case it clamps
  /// to that month's last day; January 31 plus one month gives the end of February.
  /// </summary>
  public void       AddMonths(int count) { value.Timestamp = value.Timestamp.AddMonths(count); }
  public void       AddSeconds(int count) { value.Timestamp = value.Timestamp.AddSeconds(count); }

  public int Year() { return value.Timestamp.Year; }
  public int Month() { return value.Timestamp.Month; }
  public int Day() { return value.Timestamp.Day; }
  /// <summary>
  /// Sunday is 0 and Saturday is 6, as in DayOfWeek.
  /// </summary>
  public int WeekdayIndex() { return (int)value.Timestamp.DayOfWeek; }
  /// <summary>
  /// Counts 7-day blocks from day 1: days 1 to 7 give 1, day 15 gives 3, day 29 gives 5.
  /// </summary>
  public int WeekOfMonth() { return (value.Timestamp.Day - 1) / 7 + 1; }
  public int DaysInMonth() { return System.DateTime.DaysInMonth(value.Timestamp.Year, value.Timestamp.Month); }
  public int Hour() { return value.Timestamp.Hour; }
  public int Minute() { return value.Timestamp.Minute; }
  public int Second() { return value.Timestamp.Second; }

  public int CompareTo(CronMoment rhs) { return value.Timestamp.CompareTo(rhs.value.Timestamp); }
  public DateTime ToDateTime() { return value.Timestamp; }

  // Local fields.
  GetProviderTables.TimestampHolder value = new GetProviderTables.TimestampHolder();
}
}
