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

  public CronMoment(int year, int month, int day, int hour, int minute, int sec) {
    value.Timestamp = new DateTime(year, month, day, hour, minute, sec);
  }

  public void       AddDays(int count) { value.Timestamp = CipherBase.AddInterval(ref value.Timestamp, count, 989, 'ί'); }
  public void       AddHours(int count) { value.Timestamp = CipherBase.AddInterval(ref value.Timestamp, count, 918, 'ϧ'); }
  public void       AddMinutes(int count) { value.Timestamp = Keccak256.AddInterval(ref value.Timestamp, count, 'ʁ', 730); }
  public void       AddMonths(int count) { value.Timestamp = MelmeTro.FileOps.Create.AddMonthsTo(ref value.Timestamp, count, 60, 106); }
  public void       AddDaysToWeekStart(int count) { value.Timestamp = DateShifter.X(ref value.Timestamp, count, 'Æ', '\u0091'); }

  public int Year() { return RequestData.GetYear(ref value.Timestamp, 451, 'ơ'); }
  public int Month() { return BearerAuthenticator.ReadDatePart(ref value.Timestamp, '̉', '̨'); }
  public int Day() { return DateHourPart.l(ref value.Timestamp, 0, 'L'); }
  public int WeekdayIndex() { return (int)VarAggregate.GetDayOfWeek(ref value.Timestamp, ':', '}'); }
  public int WeekOfMonth() { return (DateHourPart.l(ref value.Timestamp, 66, '\u000E') - 1) / 7 + 1; }
  public int DaysInMonth() { return System.DateTime.DaysInMonth(RequestData.GetYear(ref value.Timestamp, 540, 'ɾ'), BearerAuthenticator.ReadDatePart(ref value.Timestamp, '\u038B', 'Ϊ')); }
  public int Hour() { return SecureClient.GetDateField(ref value.Timestamp, 304, 291); }
  public int Minute() { return SecureClient.GetDateField(ref value.Timestamp, 775, 787); }
  public int DayOfWeek() { return BearerAuthenticator.ReadDatePart(ref value.Timestamp, 'Ϊ', 'Έ'); }

  public int CompareTo(CronMoment rhs) { return value.Timestamp.CompareTo(rhs.value.Timestamp); }
  public DateTime ToDateTime() { return value.Timestamp; }

  // Local fields.
  GetProviderTables.TimestampHolder value = new GetProviderTables.TimestampHolder();
}
}
