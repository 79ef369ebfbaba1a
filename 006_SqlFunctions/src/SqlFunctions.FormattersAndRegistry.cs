/*
 * Holds a set of attribute formatters: string tests, escaping, justification, token and regex
 * extraction, arithmetic, hashing, month extraction and inequality. It also holds a registry that
 * maps qualified upper-case names to formatter types. Each concrete formatter has Info(), which
 * returns a fixed XML descriptor of its call syntax, and Format(value, parameters), which turns
 * one attribute value into an output string. Optional parameters fall back to defaults. Numbers
 * are read through Utilities.ParseDouble or ParseInt with a default and written back through
 * Utilities.DoubleToString. Several classes declare no members and only extend another formatter,
 * which gives the registry a second name for the same behaviour. FormatterRegistry2 keeps its
 * table in one static field that it fills on the first lookup.
 */
using System;
using System.Data;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace SqlFunctions
{
    /// <summary>
    /// Returns the first parameter (default "true") when the value is non-empty and made only of
    /// white-space characters, and the second parameter (default "false") otherwise.
    /// </summary>
    internal class IsSpaceFormatter : FormatterBase, RssFormatterBase
    {
        /// <summary>
        /// Builds a constant descriptor whose title shows the call syntax and whose input elements
        /// document the same "true"/"false" defaults that Format applies.
        /// </summary>
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            // Either parameter slot may be missing, and a null array is accepted. With parameters
            // {"yes"}, ifTrue is "yes" and ifFalse stays "false". With no parameters the literal
            // strings "true" and "false" are returned.
            var ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            var ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            if (Utilities.IsNullOrEmpty(value))
            {
                //Empty string is not a space.
                return ifFalse;
            }
            else
            {
                // Stops at the first character that char.IsWhiteSpace rejects. For " \t" the loop
                // finishes and ifTrue is returned. For " a" it returns ifFalse at index 1.
                for (int index = 0; index < value.Length; index++)
                {
                    char character = value[index];
                    //If this one character is not a space then the string is not a space.
                    if (!char.IsWhiteSpace(character))
                    {
                        return ifFalse;
                    }
                }
            }

            // Reached only when the value was non-empty and every character was white space.
            return ifTrue;
        }
    }

    /// <summary>
    /// Returns the first parameter (default "true") when no letter in the value is anything but
    /// uppercase and at least one letter exists. Otherwise it returns the second parameter (default
    /// "false").
    /// </summary>
    internal class IsUpperFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' /><input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' /><output desc='The string true/false or ifupper/ifnotupper as described.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            var ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            var ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            if (Utilities.IsNullOrEmpty(value))
            {
                //Empty string is not uppercase.
                return ifFalse;
            }
            else
            {
                // Characters that are not letters, such as digits, spaces and punctuation, are
                // skipped. Any letter that char.IsUpper does not report as uppercase ends the scan
                // with ifFalse. For example, "ABc" fails at index 2.
                for (int index = 0; index < value.Length; index++)
                {
                    char character = value[index];
                    //If this one letter is not uppercase then the string is not uppercase.
                    if (char.IsLetter(character) && !char.IsUpper(character))
                    {
                        return ifFalse;
                    }
                }
            }

            // Passing the loop is not enough, because a value with no letters also passes it.
            // "123!" has no letter and yields ifFalse, while "AB-12" has letters that are all
            // uppercase and yields ifTrue.
            return value.Any(char.IsLetter) ? ifTrue : ifFalse;
        }
    }

    /// <summary>
    /// Declares no members, so it formats exactly as ImplodeFormatter. The registry maps the key
    /// JOIN to it next to IMPLODE.
    /// </summary>
    internal class JoinFormatter : ImplodeFormatter
    {
    }

    /// <summary>
    /// Escapes the attribute value for use inside JavaScript source and can optionally wrap it in
    /// quotes.
    /// </summary>
    internal class JsEscapeFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | jsescape([padwithquotes])]' desc='Converts the value to a JavaScript-escaped, single-line string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' /><output desc='A JavaScript-escaped value.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            var padWithQuotes = false;

            // Quoting is on only when the first parameter, lower-cased, is exactly "true". "True"
            // and "TRUE" enable it, while "yes", "1" or no parameter leave it off.
            if (parameters != null && parameters.Length > 0 && "true".Equals(parameters[0].ToLower()))
            {
                padWithQuotes = true;
            }

            // All character escaping and any added quotes come from Utilities.EscapeJavaScript.
            // This method only decides the flag.
            var result = Utilities.EscapeJavaScript(value, padWithQuotes);
            return result;
        }
    }

    /// <summary>
    /// Escapes the attribute value for use inside JSON text.
    /// </summary>
    internal class JsonEscapeFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            // The parameters array is never read, so any parameters given are ignored.
            return Utilities.EscapeJson(value);
        }
    }

    /// <summary>
    /// Pads the value with a fill character up to a requested width. A positive width pads on the
    /// right and a negative width pads on the left.
    /// </summary>
    internal class LeftJustifyFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            // The title is built from Utilities.GetTypeName(this) instead of a literal, so
            // subclasses such as JustFormatter pass themselves in when describing their syntax.
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. The default is a space.' default=' ' /><output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            // The width is required; calling with an empty parameter array raises a NamedException
            // tagged with the formatter's type name.
            if (parameters.Length < 1)
            {
                throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
            }

            var fillChar = ' ';
            if (parameters.Length > 1)
            {
                // Only the first character of the second parameter is used, so "ab" pads with 'a'.
                // Without a second parameter the fill is a space.
                fillChar = parameters[1][0];
            }

            // A width that does not parse becomes 0. Since no value is shorter than 0 characters,
            // the value is then returned unpadded.
            var width = Utilities.ParseInt(parameters[0], 0);
            // The magnitude of width is the target length and its sign picks the side. Example:
            // value "ab" with fill '*': width 5 gives "ab***", width -5 gives "***ab", and width 2
            // or -1 returns "ab" unchanged.
            int totalWidth;
            //if we are not putting the fill on the left then it is on the right
            if (value.Length < (totalWidth = Math.Abs(width)))
            {
                string padding = "";
                // The number of fill characters needed to reach the target. For "ab" and width 5
                // this is 3.
                var padCount = totalWidth - value.Length;
                // The padding string is built up by repeated concatenation, one fill character per
                // pass.
                for (int index = 0; index < padCount; index++)
                {
                    padding += fillChar;
                }

                // The sign test uses the original width: zero or positive keeps the value first,
                // negative puts the padding first.
                return (width >= 0) ? value + padding : padding + value;
            }

            // A value already at least as long as the absolute width is returned as is; it is
            // never truncated.
            return value;
        }
    }

    /// <summary>
    /// Declares no members, so it behaves as LeftJustifyFormatter. The registry maps JUST to it
    /// next to LJUST.
    /// </summary>
    internal class JustFormatter : LeftJustifyFormatter
    {
    }

    /// <summary>
    /// Looks up formatter types by name. The name-to-type table is built once and kept in a static
    /// field.
    /// </summary>
    internal class FormatterRegistry2
    {
        /// <summary>
        /// The first call fills the table; every later call reuses it. All keys are stored in the
        /// upper-case form "MELMETRO.FORMATTERS.&lt;NAME&gt;", and this method passes name to the
        /// table without changing its case. An unknown name yields null.
        /// </summary>
        public static Type GetFormatterType(string name)
        {
            // A null field means no lookup has run yet. This check is the only thing that triggers
            // filling the table.
            if (FormatterRegistry2.formatterTypes == null)
            {
                // Each line pairs one key with one type. Some keys map to alias classes whose
                // behaviour matches another entry, for example DIV and DIVIDE, or FILENAME and
                // GETFILENAME.
                FormatterRegistry2.formatterTypes = new TypedHashtable<string, Type>();
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ABS", typeof (AbsFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ADD", typeof (AddFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ADDSTYLE", typeof (StyleFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ALLOWNULL", typeof (AllowNullFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.AND", typeof (AndFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ARRAYAVERAGE", typeof (ArrayAverageFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ARRAYFIND", typeof (ArrayFindFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ARRAYMEDIAN", typeof (ArrayMedianFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ARRAYMODE", typeof (ArrayModeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ARRAYSUM", typeof (ArraySumFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.AZURELINK", typeof (AzureLinkFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.BASE64DECODE", typeof (Base64DecodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.BASE64ENCODE", typeof (Base64EncodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CAPITALIZE", typeof (CapitalizeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof (CapitalizeAllFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CAPTCHA", typeof (CaptchaFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CEILING", typeof (CeilingFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CENTER", typeof (CenterFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CHECKSUM", typeof (ChecksumFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.COMPARE", typeof (DateCompareFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CONTAINS", typeof (MelmeTro.Formatters.contains));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.COUNT", typeof (CountFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CSVESCAPE", typeof (CsvEscapeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.CURRENCY", typeof (CurrencyFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DATE", typeof (CurrentDateFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DATEADD", typeof (DateAddFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DATEDIFF", typeof (DateDiffFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DAY", typeof (MelmeTro.Formatters.day));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DAYOFWEEK", typeof (DayOfWeekFormatter2));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DAYOFYEAR", typeof (DayOfYearFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DECIMAL", typeof (DecimalFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DEF", typeof (DefaultValueFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DIRECTORY", typeof (DirectoryNameFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DIREXISTS", typeof (DirectoryExistsFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DIV", typeof (DivideFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.DIVIDE", typeof (DivideFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.EMPTY", typeof (EmptyFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ENDSWITH", typeof (MelmeTro.Formatters.endswith));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.EQUALS", typeof (EqualsFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof (EscapeCharacterFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.EXPANDTABS", typeof (ExtendTabsFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.EXPR", typeof (ExpressionFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FILECTIME", typeof (FileCreationTimeFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FILEEXISTS", typeof (FileExistsFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FILEEXT", typeof (FileExtensionFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FILEMTIME", typeof (FileModifiedTimeFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FILENAME", typeof (FileNameFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FILESIZE", typeof (FileSizeFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FILETIMENOW", typeof (FileTimeFormatter2));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FIND", typeof (IndexOfFormatterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FLATTENXML", typeof (MelmeTro.Formatters.flattenxml));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FLOOR", typeof (FloorFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FROMFILETIME", typeof (FileTimeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.FULLPATH", typeof (AbsolutePathAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETCWD", typeof (CurrentDirectoryFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETDIRNAME", typeof (DirectoryNameFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETFILECTIME", typeof (FileCreationTimeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETFILEEXT", typeof (FileExtensionFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETFILEMTIME", typeof (FileModifiedTimeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETFILENAME", typeof (FileNameFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETFILESIZE", typeof (FileSizeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETFULLPATH", typeof (AbsolutePathFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETLENGTH", typeof (MelmeTro.Formatters.getlength));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GETROOTPATH", typeof (RootDirectoryFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GOOGLEMETER", typeof (GoogleMeterFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof (QrCodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GREATERTHAN", typeof (IsGreaterAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.GUID", typeof (GuidFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.HIGHLIGHT", typeof (SyntaxHighlighter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof (KeywordHighlighter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.HTMLDECODE", typeof (HtmlDecodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.HTMLENCODE", typeof (HtmlEncodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.IFEQUAL", typeof (DefaultFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.IFMATCHES", typeof (IfMatchesFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.IFTRUE", typeof (BooleanFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.IMPLODE", typeof (ImplodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.INSERT", typeof (InsertFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISALPHA", typeof (IsAlphaFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISALPHABETIC", typeof (IsAlphaAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISALPHANUM", typeof (IsAlphaNumFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof (IsAlphaNumAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISBETWEEN", typeof (IsBetweenFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISCHILD", typeof (IsChildPathFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISDIGIT", typeof (IsDigitAlias));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISEQUAL", typeof (IsEqualFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISGREATER", typeof (IsGreaterFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISLEAP", typeof (IsLeapYearFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISLESS", typeof (IsLessFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISLOWER", typeof (IsLowerFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISNUMERIC", typeof (IsDigitFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISSPACE", typeof (IsSpaceFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ISUPPER", typeof (IsUpperFormatter));
                // JoinFormatter and JustFormatter add nothing to the classes they extend, so JOIN
                // behaves as IMPLODE and JUST behaves as LJUST.
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.JOIN", typeof (JoinFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.JSESCAPE", typeof (JsEscapeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.JSONESCAPE", typeof (JsonEscapeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.JUST", typeof (JustFormatter));
                // IsLessThanFormatter adds nothing to IsLessFormatter, so LESSTHAN behaves as
                // ISLESS.
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.LESSTHAN", typeof (IsLessThanFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.LFIND", typeof (MelmeTro.Formatters.lfind));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.LJUST", typeof (LeftJustifyFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.LSPLIT", typeof (SplitTokenFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MATCH", typeof (RegexMatchFormatter));
                // MATHADD, MATHMOD, MATHPOW, MATHROUND and MATHSUB map to member-less subclasses
                // of AddFormatter, ModulusFormatter, PowFormatter, RoundFormatter and
                // SubtractFormatter. Each therefore matches ADD, MODULUS, POW, ROUND or SUBTRACT.
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MATHADD", typeof (MathAddFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MATHMOD", typeof (MathModFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MATHPOW", typeof (MathPowFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MATHROUND", typeof (MathRoundFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MATHSUB", typeof (MathSubFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MD5HASH", typeof (Md5HashFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MODULUS", typeof (ModulusFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MONTH", typeof (MelmeTro.Formatters.month));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.MULTIPLY", typeof (MultiplyFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.NOTEQUALS", typeof (NotEqualsFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.NOW", typeof (MelmeTro.Formatters.now));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.NOWHITESPACE", typeof (NoWhitespaceFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.OR", typeof (OrFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.PATHCOMBINE", typeof (PathCombineFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.PERCENTAGE", typeof (PercentageFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.PLATFORM", typeof (PlatformFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.POW", typeof (PowFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.PRINT", typeof (PrintFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.RAND", typeof (RandomIntegerCache));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.RANDOM", typeof (RandomIntegerFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.RANDOMTEXT", typeof (MelmeTro.Formatters.randomtext));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.READABLESIZE", typeof (FileSizeFormatter2));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.REGEX", typeof (EmptyFormatterA));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.REGEXMATCH", typeof (EmptyFormatterB));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.REGEXREPLACE", typeof (RegexReplaceFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.REMOVE", typeof (RemoveFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.REPLACE", typeof (MelmeTro.Formatters.replace));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.RFIND", typeof (ReverseFindFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.RJUST", typeof (RightJustifyFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ROOTPATH", typeof (EmptyFormatterC));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.ROUND", typeof (RoundFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.RSPLIT", typeof (RightSplitFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.RSUBSTRING", typeof (RightSubstringFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.S3LINK", typeof (S3LinkFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.SHA1HASH", typeof (Sha1HashFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.SPLIT", typeof (EmptyFormatterD));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.SQLESCAPE", typeof (SqlEscapeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.SQRT", typeof (SquareRootFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.STARTSWITH", typeof (MelmeTro.Formatters.startswith));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.STRIPHTML", typeof (StripHtmlFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.SUBSTRING", typeof (SubstringFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.SUBTRACT", typeof (SubtractFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOALPHA", typeof (LettersOnlyFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOALPHANUM", typeof (AlphanumericFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOANCHOR", typeof (AnchorFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOBOLD", typeof (BoldFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TODATE", typeof (ToDateFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOFILENAME", typeof (ToFileNameFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOFILETIME", typeof (ToFileTimeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOITALIC", typeof (ItalicFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOLINK", typeof (LinkFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOLOWER", typeof (ToLowerFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOMAILTO", typeof (MailToFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOMONTH", typeof (MonthNameFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOUPPER", typeof (MelmeTro.Formatters.toupper));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TOUTC", typeof (ToUtcFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TRIM", typeof (MelmeTro.Formatters.trim));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TRIMEND", typeof (MelmeTro.Formatters.trimend));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TRIMSTART", typeof (MelmeTro.Formatters.trimstart));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.TRUNCATE", typeof (TruncateFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.URLDECODE", typeof (UrlDecodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.URLENCODE", typeof (UrlEncodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.UTCNOW", typeof (UtcNowFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.WEEKDAY", typeof (DayOfWeekFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.WORDWRAP", typeof (WordWrapFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.XMLDECODE", typeof (XmlDecodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.XMLENCODE", typeof (XmlEncodeFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.YEAR", typeof (MelmeTro.Formatters.YearFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.YUIBUTTON", typeof (YuiButtonFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.YUIDATEPICKER", typeof (YuiDatePickerFormatter));
                FormatterRegistry2.formatterTypes.Replace("MELMETRO.FORMATTERS.YUIRTE", typeof (RteFormatter));
            }

            // The key is checked before Get is called, so a name that is not in the table reaches
            // the null return and does not call Get. Callers have to handle null.
            if (FormatterRegistry2.formatterTypes.ContainsKey(name))
            {
                return FormatterRegistry2.formatterTypes.Get(name);
            }

            return null;
        }

        /// <summary>
        /// Null until the first GetFormatterType call, then holds the whole table. Nothing in this
        /// class clears or replaces it afterwards.
        /// </summary>
        private static TypedHashtable<string, Type> formatterTypes;
    }

    /// <summary>
    /// Declares no members, so it behaves as IsLessFormatter under the LESSTHAN key.
    /// </summary>
    internal class IsLessThanFormatter : IsLessFormatter
    {
    }

    /// <summary>
    /// Splits the value on a delimiter and returns one token chosen by a 1-based index. A negative
    /// index counts back from the last token.
    /// </summary>
    internal class SplitTokenFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            // Both the delimiter and the index are required, so fewer than two parameters raise a
            // NamedException.
            if (parameters.Length < 2)
            {
                throw new NamedException(Utilities.GetTypeName(this), "You must set two parameters.");
            }

            // An index that does not parse becomes 1, which selects the first token.
            var tokenIndex = Utilities.ParseInt(parameters[1], 1);
            // Index 0 and an empty value both give an empty string before any splitting happens.
            if (tokenIndex == 0 || Utilities.IsNullOrEmpty(value))
            {
                return "";
            }

            // An empty delimiter parameter falls back to a single space.
            var delimiter = Utilities.IsNullOrEmpty(parameters[0]) ? " " : parameters[0];
            var tokens = Utilities.SplitString(value, false, delimiter);
            var tokenCount = tokens.Length;
            // Converts the 1-based or negative index to an array position. With tokenCount 3:
            // index 2 gives position 1, index -1 gives position 2 (the last token), and index -3
            // gives position 0. Index 4 or -4 falls outside the range and returns an empty string.
            if (tokenIndex >= 1 && tokenIndex <= tokenCount)
            {
                tokenIndex--;
            }
            else if (tokenIndex < 0 && tokenCount + tokenIndex >= 0)
            {
                tokenIndex = tokenCount + tokenIndex;
            }
            else
            {
                return "";
            }

            // tokenIndex is now a valid zero-based position in tokens.
            return tokens[tokenIndex];
        }
    }

    /// <summary>
    /// Applies a regular expression to the value. It returns either the first match or the match at
    /// a given zero-based index.
    /// </summary>
    internal class RegexMatchFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='pattern' desc='The regular expression pattern to match.' required='true' /><input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/><input name='option'   desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' /><output                     desc='The result of the regular expression match.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            // The pattern is required; an empty parameter array raises a NamedException.
            if (parameters.Length < 1)
            {
                throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
            }

            // A null or empty value is returned as it came in, before the pattern is examined.
            if (Utilities.IsNullOrEmpty(value))
            {
                return value;
            }

            // An empty pattern gives an empty string and no regex is built.
            if (Utilities.IsNullOrEmpty(parameters[0]))
            {
                return "";
            }

            // -1 marks "no index parameter" and selects the single Regex.Match path. With an index
            // parameter, text that does not parse becomes 0 and goes through the Matches path. An
            // explicit negative index also falls back to the single-match path.
            int matchIndex = -1;
            if (parameters.Length > 1)
            {
                matchIndex = Utilities.ParseInt(parameters[1], 0);
            }

            var options = RegexOptions.None;
            if (parameters.Length > 2)
            {
                // Options are found by case-insensitive substring search in the whole third
                // parameter, so separators and order do not matter. Unknown names are ignored.
                // Example: "IgnoreCase, Multiline" sets IgnoreCase | Multiline.
                var optionText = parameters[2].ToLower();
                if (optionText.IndexOf("singleline") >= 0)
                {
                    options |= RegexOptions.Singleline;
                }

                if (optionText.IndexOf("multiline") >= 0)
                {
                    options |= RegexOptions.Multiline;
                }

                if (optionText.IndexOf("ignorecase") >= 0)
                {
                    options |= RegexOptions.IgnoreCase;
                }

                if (optionText.IndexOf("ignorepatternwhitespace") >= 0)
                {
                    options |= RegexOptions.IgnorePatternWhitespace;
                }
            }

            // Regex.Match returns a failed match whose Value is an empty string when nothing
            // matches, so no match gives "".
            if (matchIndex < 0)
            {
                return Regex.Match(value, parameters[0], options).Value;
            }

            // Matches collects every non-overlapping match. For pattern "\d+" on "a1b22c333",
            // index 1 returns "22" and index 3 returns an empty string.
            var regex = new Regex(parameters[0], options);
            var matches = regex.Matches(value);
            if (matchIndex >= matches.Count)
            {
                return "";
            }

            return matches[matchIndex].Value;
        }
    }

    /// <summary>
    /// Declares no members, so it behaves as AddFormatter under the MATHADD key.
    /// </summary>
    internal class MathAddFormatter : AddFormatter
    {
    }

    /// <summary>
    /// Returns the floating-point remainder of the value divided by the parameter.
    /// </summary>
    internal class ModulusFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The number to divide the attribute value by.' required='true' /><output desc='The modulus of the attribute value divided by the specified parameter.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            // The divisor is required; an empty parameter array raises a NamedException.
            if (parameters.Length < 1)
            {
                throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
            }

            // A value that does not parse becomes 0 and a divisor that does not parse becomes 1.
            // C# % on doubles keeps the sign of the dividend: 7 % 3 = 1, -7 % 3 = -1, 7.5 % 2 =
            // 1.5. A divisor of 0 gives NaN, which is then passed to DoubleToString.
            var result = Utilities.DoubleToString(Utilities.ParseDouble(value, 0.0)%Utilities.ParseDouble(parameters[0], 1.0));
            return result;
        }
    }

    /// <summary>
    /// Declares no members, so it behaves as ModulusFormatter under the MATHMOD key.
    /// </summary>
    internal class MathModFormatter : ModulusFormatter
    {
    }

    /// <summary>
    /// Raises the numeric value to a power given by the parameter, default 2.
    /// </summary>
    internal class PowFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            double exponent = 2;
            if (parameters != null && parameters.Length > 0)
            {
                // An exponent that does not parse also becomes 2. Example: value "3" gives 9, "9"
                // with exponent "0.5" gives 3, and a value that does not parse becomes 0 and gives
                // 0 for any positive exponent.
                exponent = Utilities.ParseDouble(parameters[0], 2.0);
            }

            var result = Utilities.DoubleToString(Math.Pow(Utilities.ParseDouble(value, 0.0), exponent));
            return result;
        }
    }

    internal class MathPowFormatter : PowFormatter
    {
    }

    /// <summary>
    /// Rounds the numeric value to a number of decimal places, default 2.
    /// </summary>
    internal class RoundFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            var decimals = 2;
            if (parameters != null && parameters.Length > 0)
            {
                decimals = Utilities.ParseInt(parameters[0], 2);
            }

            // Rounds by scaling: multiply by 10^decimals, round to a whole number, then divide
            // back. Example: 3.14159 with 2 decimals goes 314.159, 314, 3.14. A negative count
            // rounds to tens: 1234 with -1 goes 123.4, 123, 1230.
            var number = Utilities.ParseDouble(value, 0.0);
            number *= Math.Pow(10, decimals);
            // Math.Round without a MidpointRounding argument rounds halves to the nearest even
            // number. So 0.125 with 2 decimals scales to 12.5, rounds to 12 and gives 0.12, not
            // 0.13.
            number = Math.Round(number);
            number /= Math.Pow(10, decimals);

            var result = Utilities.DoubleToString(number);
            return result;
        }
    }

    /// <summary>
    /// Declares no members, so it behaves as RoundFormatter under the MATHROUND key.
    /// </summary>
    internal class MathRoundFormatter : RoundFormatter
    {
    }

    /// <summary>
    /// Subtracts the parameter (default 1) from the numeric value.
    /// </summary>
    internal class SubtractFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            double subtrahend = 1;
            if (parameters != null && parameters.Length > 0)
            {
                // A subtrahend that does not parse becomes 1 and a value that does not parse
                // becomes 0. Example: "10" with "3" gives 7, and "10" with no parameter gives 9.
                subtrahend = Utilities.ParseDouble(parameters[0], 1.0);
            }

            var result = Utilities.DoubleToString(Utilities.ParseDouble(value, 0.0) - subtrahend);
            return result;
        }
    }

    /// <summary>
    /// Declares no members, so it behaves as SubtractFormatter under the MATHSUB key.
    /// </summary>
    internal class MathSubFormatter : SubtractFormatter
    {
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the value with MD5. The result is returned as Base64 by default,
    /// or through the hex helpers when asked.
    /// </summary>
    internal class Md5HashFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | md5hash([converttobase64])]' desc='Computes the MD5 hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc /><output desc='The base 64 encoded MD5 hash.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            var input = value;
#pragma warning disable 618
            // Warning 618 is the obsolete-member warning; it is switched off only around this
            // constructor and restored right after.
            HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider();
#pragma warning restore 618
            // The value is encoded as UTF-8 before hashing, so the same text always gives the same
            // digest whatever the platform code page.
            byte[] hash = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Only a first parameter that ParseBool reads as false switches to the hex path. Text
            // that does not parse falls back to true and stays on Base64.
            if (parameters.Length > 0 && !Utilities.ParseBool(parameters[0], true))
            {
                return (Utilities.BytesToString(Utilities.BytesToHex(hash, true)));
            }

            // An MD5 digest is 16 bytes, so the Base64 form is always 24 characters including
            // padding.
            return Convert.ToBase64String(hash);
        }
    }

    /// <summary>
    /// Returns the month number of a date parsed from the value, with an optional input format.
    /// </summary>
    internal class MonthFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the month of the year.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            try
            {
                // Stays null when no format parameter is given, and that null is passed on to the
                // parser unchanged.
                string inputFormat = null;
                if (parameters != null && parameters.Length > 0)
                {
                    inputFormat = parameters[0];
                }

                // Passes the value, DateValue.CreateNow() and the optional format to
                // Utilities.ParseConfigValue. The resulting date's Month() is what gets returned.
                var date = Utilities.ParseConfigValue(value, DateValue.CreateNow(), inputFormat);

                var result = Utilities.IntToString(date.Month());
                return result;
            }
            catch (Exception exception)
            {
                // Any exception from parsing or formatting is re-thrown as a NamedException
                // carrying this formatter's type name and the original message.
                throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(exception));
            }
        }
    }

    /// <summary>
    /// Multiplies the numeric value by the parameter, default 2.
    /// </summary>
    internal class MultiplyFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            // A value that does not parse becomes 0, so the product is then 0 whatever the factor.
            var number = Utilities.ParseDouble(value, 0.0);
            double factor = 2;
            if (parameters != null && parameters.Length > 0)
            {
                // A factor that does not parse also becomes 2. Example: "4" gives 8 with no
                // parameter and 10 with "2.5".
                factor = Utilities.ParseDouble(parameters[0], 2.0);
            }

            var result = Utilities.DoubleToString(number*factor);
            return result;
        }
    }

    /// <summary>
    /// Returns the second parameter (default "true") when the value differs from the first
    /// parameter, and the third (default "false") when they are equal.
    /// </summary>
    internal class NotEqualsFormatter : FormatterBase, RssFormatterBase
    {
        public string Info()
        {
            string info =
                "<mirorel:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' /><input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></mirorel:info>";
            return info;
        }

        public override string Format(string value, string[] parameters)
        {
            // The comparison string is required; an empty parameter array raises a NamedException.
            if (parameters.Length < 1)
            {
                throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
            }

            var ifNotEqual = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
            var ifEqual = parameters != null && parameters.Length > 2 ? parameters[2] : "false";

            // string.Equals(string) compares ordinally and case-sensitively. "abc" against "ABC"
            // counts as not equal and returns ifNotEqual, and a trailing space also makes them
            // differ.
            return value.Equals(parameters[0]) ? ifEqual : ifNotEqual;
        }
    }
}
