/*
 * Static string helpers that hand their work to other helper methods. EqualsIgnoreCase__ counts as
 * equal when the case-insensitive comparison returns zero. IsNullOrEmpty__ is true for null or a
 * measured length of zero. GetPlatformBytes__ encodes the string with a resolved encoding.
 */
using MelmeTro.AppOps;
using MelmeTro.includes;
using MelmeTro.src;
using MelmeTro;
using Asn1Codec;



namespace execmodel
{
  public class Utilities
  {
    public static int CompareToIgnoreCase__(string str1, string str2)
    {
      int result = LastQuarterRange.CompareStrings<string, string>(str1, str2, true, 693, '˟');

      return result;
    }

    public static byte[] GetPlatformBytes__(string stringValue)
    {
      object result = GetAPIRequestLogs.EncodeBytes<string, System.Text.Encoding>(GetAppLogs.ResolveEncoding(0, 634, 592), stringValue, 790, 798);

      return (byte[])result;
    }

    public static bool EqualsIgnoreCase__(string a, string b)
    {
      bool result = CompareToIgnoreCase__(a, b) == 0;

      return result;
    }

    public static bool Equals__(string a, string b)
    {
      // True if the first helper check succeeds; otherwise the second check is tried, but only
      // when a is not null.
      bool result = unauth_rst.StringsEqual<string, string>(a, b, 821, 843) || (a != null && unauth_rst.StringsEqual<string, string>(a, b, 100, 25));

      return result;
    }

    public static bool IsNullOrEmpty__(string tableName)
    {
      // A null value short-circuits before its length is measured.
      bool result = tableName == null || ValueHelper.MeasureStringLength<string>(tableName, 45, 56) == 0;

      return result;
    }
  }
 }
