/*
 * Maps fully qualified, upper-case formatter names to the Type that implements each one. The table
 * is a static field built on the first call to GetFormatterType and reused afterwards, and each
 * entry pairs a key string with a typeof expression. A lookup that finds the key returns the
 * stored Type directly, and any other name is handed to
 * SqlFunctions.FormatterRegistry2.GetFormatterType. This table therefore takes precedence over
 * that registry for the names it holds. Only types are returned; no formatter instance is created
 * here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

using MelmeTro;
using MelmeTro.Formatters;

namespace Asn1Codec
{
/// <summary>
/// Holds no instance state; GetFormatterType is its only public member and reads the static table
/// n.
/// </summary>
public class FormatterRegistry
{
    /// <summary>
    /// The lookup is case-sensitive, so callers must pass the key in the same upper-case form used
    /// below. Names not in the table go to the general formatter registry (FormatterRegistry2).
    /// </summary>
    public static Type GetFormatterType(string s)
    {
        // The table is filled once, on the first call that finds n null. Later calls go straight
        // to the lookup, so a new entry takes effect only if it is put inside this block.
        if (n == null)
        {
            // Every key shares the MELMETRO.FORMATTERS. prefix, so a caller passing a bare name
            // such as ABS2 finds no entry here and is sent on to FormatterRegistry2.
            n = new TypedHashtable<string, Type>();
            n.Put("MELMETRO.FORMATTERS.ABS2", typeof(abs2));
            n.Put("MELMETRO.FORMATTERS.ACOS", typeof(acos));
            n.Put("MELMETRO.FORMATTERS.ASCII", typeof(ascii));
            n.Put("MELMETRO.FORMATTERS.ASIN", typeof(asin));
            n.Put("MELMETRO.FORMATTERS.ATAN", typeof(atan));
            n.Put("MELMETRO.FORMATTERS.ATN2", typeof(atn2));
            n.Put("MELMETRO.FORMATTERS.CEILING2", typeof(ceiling2));
            n.Put("MELMETRO.FORMATTERS.CHAR2", typeof(char2));
            n.Put("MELMETRO.FORMATTERS.CHARINDEX", typeof(charindex));
            n.Put("MELMETRO.FORMATTERS.CONCAT", typeof(concat));
            n.Put("MELMETRO.FORMATTERS.CONTAINS2", typeof(contains2));
            // Key and type name differ here: COS maps to CosFormatter.
            n.Put("MELMETRO.FORMATTERS.COS", typeof(CosFormatter));
            n.Put("MELMETRO.FORMATTERS.COT", typeof(cot));
            n.Put("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(current_date));
            n.Put("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(current_timestamp));
            n.Put("MELMETRO.FORMATTERS.DATEADD2", typeof(dateadd2));
            n.Put("MELMETRO.FORMATTERS.DATEDIFF2", typeof(datediff2));
            n.Put("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(datefromparts));
            n.Put("MELMETRO.FORMATTERS.DATENAME", typeof(datename));
            n.Put("MELMETRO.FORMATTERS.DATEPART", typeof(datepart));
            n.Put("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(datetime2fromparts));
            n.Put("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(datetimefromparts));
            n.Put("MELMETRO.FORMATTERS.DAY2", typeof(day2));
            n.Put("MELMETRO.FORMATTERS.DEGREES", typeof(degrees));
            n.Put("MELMETRO.FORMATTERS.EOMONTH", typeof(eomonth));
            n.Put("MELMETRO.FORMATTERS.ENDSWITH2", typeof(endswith2));
            n.Put("MELMETRO.FORMATTERS.EXP", typeof(exp));
            n.Put("MELMETRO.FORMATTERS.EXPR2", typeof(expr2));
            n.Put("MELMETRO.FORMATTERS.FLOOR2", typeof(floor2));
            n.Put("MELMETRO.FORMATTERS.FORMAT", typeof(format));
            n.Put("MELMETRO.FORMATTERS.GETDATE", typeof(getdate));
            n.Put("MELMETRO.FORMATTERS.GETUTCDATE", typeof(getutcdate));
            n.Put("MELMETRO.FORMATTERS.INDEXOF", typeof(indexof));
            n.Put("MELMETRO.FORMATTERS.ISDATE", typeof(isdate));
            n.Put("MELMETRO.FORMATTERS.ISNULL", typeof(isnull));
            n.Put("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(json_extract));
            n.Put("MELMETRO.FORMATTERS.LEFT", typeof(left));
            n.Put("MELMETRO.FORMATTERS.LEN", typeof(len));
            n.Put("MELMETRO.FORMATTERS.LOG", typeof(log));
            n.Put("MELMETRO.FORMATTERS.LOG10", typeof(log10));
            n.Put("MELMETRO.FORMATTERS.LOWER", typeof(lower));
            n.Put("MELMETRO.FORMATTERS.LTRIM", typeof(ltrim));
            n.Put("MELMETRO.FORMATTERS.MONTH2", typeof(month2));
            n.Put("MELMETRO.FORMATTERS.NCHAR", typeof(nchar));
            n.Put("MELMETRO.FORMATTERS.PATINDEX", typeof(patindex));
            n.Put("MELMETRO.FORMATTERS.PI", typeof(pi));
            n.Put("MELMETRO.FORMATTERS.POWER", typeof(power));
            n.Put("MELMETRO.FORMATTERS.QUOTENAME", typeof(quotename));
            n.Put("MELMETRO.FORMATTERS.RADIANS", typeof(radians));
            n.Put("MELMETRO.FORMATTERS.RAND2", typeof(rand2));
            n.Put("MELMETRO.FORMATTERS.REPLACE2", typeof(replace2));
            n.Put("MELMETRO.FORMATTERS.REPLICATE", typeof(replicate));
            n.Put("MELMETRO.FORMATTERS.REVERSE", typeof(reverse));
            n.Put("MELMETRO.FORMATTERS.RIGHT", typeof(right));
            n.Put("MELMETRO.FORMATTERS.ROUND2", typeof(round2));
            n.Put("MELMETRO.FORMATTERS.RTRIM", typeof(rtrim));
            n.Put("MELMETRO.FORMATTERS.SIGN", typeof(sign));
            n.Put("MELMETRO.FORMATTERS.SIN", typeof(sin));
            n.Put("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(smalldatetimefromparts));
            n.Put("MELMETRO.FORMATTERS.SOUNDEX", typeof(soundex));
            n.Put("MELMETRO.FORMATTERS.SPACE", typeof(space));
            // The key carries a 2 suffix that the type name does not.
            // GetFormatterType("MELMETRO.FORMATTERS.SQRT2") returns typeof(SqrtFormatter), while
            // "MELMETRO.FORMATTERS.SQRT" is not a key and goes to FormatterRegistry2.
            n.Put("MELMETRO.FORMATTERS.SQRT2", typeof(SqrtFormatter));
            n.Put("MELMETRO.FORMATTERS.SQUARE", typeof(square));
            n.Put("MELMETRO.FORMATTERS.STARTSWITH2", typeof(startswith2));
            n.Put("MELMETRO.FORMATTERS.STR", typeof(str));
            n.Put("MELMETRO.FORMATTERS.STUFF", typeof(stuff));
            n.Put("MELMETRO.FORMATTERS.SUBSTRING2", typeof(substring2));
            n.Put("MELMETRO.FORMATTERS.SYSDATETIME", typeof(sysdatetime));
            n.Put("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(sysutcdatetime));
            // From here through YEAR2, the mapped types come from EvdeFen.Functions rather than
            // from the MelmeTro.Formatters namespace imported above.
            n.Put("MELMETRO.FORMATTERS.TAN", typeof(EvdeFen.Functions.TAN));
            n.Put("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(EvdeFen.Functions.TIMEFROMPARTS));
            // TRIM2 resolves to EvdeFen.Functions.TRIM, so the key's suffix is not part of the
            // type name.
            n.Put("MELMETRO.FORMATTERS.TRIM2", typeof(EvdeFen.Functions.TRIM));
            n.Put("MELMETRO.FORMATTERS.TOSTRING", typeof(EvdeFen.Functions.TOSTRING));
            n.Put("MELMETRO.FORMATTERS.UNICODE", typeof(EvdeFen.Functions.UNICODE));
            n.Put("MELMETRO.FORMATTERS.UPPER", typeof(EvdeFen.Functions.UPPER));
            n.Put("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(EvdeFen.Functions.XML_EXTRACT));
            // Likewise, YEAR2 maps to EvdeFen.Functions.YEAR.
            n.Put("MELMETRO.FORMATTERS.YEAR2", typeof(EvdeFen.Functions.YEAR));
        }

        // ContainsKey is checked before Get2, so a known name never falls through to FormatterRegistry2.
        return (n.ContainsKey(s) ? n.Get2(s) : SqlFunctions.FormatterRegistry2.GetFormatterType(s));
    }
    
    /// <summary>
    /// Starts null and is set once by GetFormatterType. Because it is static, the one table is
    /// shared by every caller for the lifetime of the type.
    /// </summary>
    private static TypedHashtable<string, Type> n = null;
}
}
