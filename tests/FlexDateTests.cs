using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// Asn1Codec.FlexDate as the SQL DATEPART/DATEADD functions and the datepart/dateadd formatters
  /// read and move it (none of those callers is in the build yet).
  /// </summary>
  public class FlexDateTests
  {
    [Fact]
    public void GettersGiveThePartsDatepartReadsFromThem()
    {
      var d = Asn1Codec.FlexDate.TryParse("2024-03-15 13:45:30.250");
      Assert.Equal(2024, d.GetDayOfYearValue());  // year
      Assert.Equal(3, d.GetHourValue());          // month
      Assert.Equal(75, d.GetYearValue());         // day of year
      Assert.Equal(15, d.GetMinuteValue());       // day
      Assert.Equal(5, d.GetSecondValue());        // weekday, Sunday = 0
      Assert.Equal(13, d.GetDayOfMonth());        // hour
      Assert.Equal(45, d.GetMonthValue());        // minute
      Assert.Equal(30, d.GetMinuteOfHour());      // second
      Assert.Equal(250, d.GetDayOfWeek());        // millisecond
      Assert.Equal(31, d.GetDaysInMonth());
    }

    [Fact]
    public void AddersMoveThePartDateaddNamesInPlace()
    {
      var d = new Asn1Codec.FlexDate(2024, 1, 31, 23, 59, 59, 999);
      d.AddTicks(1);                               // millisecond
      Assert.Equal("2024-02-01 00:00:00.000", d.FormatWith("yyyy-MM-dd HH:mm:ss.fff"));
      d.AddMicroseconds(1).AddMinutes(1).AddYears(2).AddMonths(3).AddHours(4).AddMilliseconds(5L);
      Assert.Equal("2025-03-03 03:04:05.000", d.FormatWith("yyyy-MM-dd HH:mm:ss.fff"));
      var start = new Asn1Codec.FlexDate(2025, 3, 1, 0, 0, 0);
      Assert.Equal(2, d.DiffInterval(start, 0));
      Assert.Equal(51, d.DiffInterval(start, 1));
    }

    [Fact]
    public void TicksAreEpochMillisecondsBothWays()
    {
      var d = new Asn1Codec.FlexDate(86400000L);
      Assert.Equal(86400000L, d.GetTicks());
      Assert.Equal(86400000L, new Asn1Codec.FlexDate(d.ToDateTime()).GetTicks());
    }
  }
}
