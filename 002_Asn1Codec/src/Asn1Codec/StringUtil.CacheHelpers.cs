using System;

namespace Asn1Codec
{
    /// <summary>
    /// The StringUtil helpers the statement/cache layer calls (ApiServerConnectionBase, the cache
    /// access and manager, the scripted data access and query commands). Most are 006
    /// Utilities' helpers under the names the 002 callers use, as the 006 twins of the same
    /// callers show.
    /// </summary>
    internal static partial class StringUtil
    {
        internal static string[] r(string text, bool trim, char separator, bool skipEmpty, bool unquote) { return SqlFunctions.Utilities.SplitChar(text, trim, separator, skipEmpty, unquote); }
        internal static string cG(string connectionString) { return SqlFunctions.Utilities.RebuildConnectionString(connectionString); }
        internal static string er(string connectionString, bool keepSecrets) { return SqlFunctions.Utilities.RebuildConnectionString(connectionString, keepSecrets); }
        internal static string WK(string key, string value, string[] secretNames) { return SqlFunctions.Utilities.MaskSecret(key, value, secretNames); }
        internal static string XmlEncode(string text) { return SqlFunctions.Utilities.EscapeXml(text); }
        internal static long e(string size) { return SqlFunctions.Utilities.ParseByteSize(size); }
        internal static void w(string path) { SqlFunctions.Utilities.BackupFile(path); }
        internal static bool Rt(string path) { return SqlFunctions.Utilities.IsRootedPath(path); }
        internal static string ErrorText(Exception error) { return SqlFunctions.Utilities.GetMessage(error); }
        internal static string DefaultIfNull(string value, string defaultValue) { return SqlFunctions.Utilities.ValueOrDefault(value, defaultValue); }
        internal static string FromInt(int value) { return SqlFunctions.Utilities.IntToString(value); }
        internal static string LikeToPattern(string like) { return SqlFunctions.Utilities.ConvertLikePattern(like); }
        internal static string RQ(object value) { return SqlFunctions.Utilities.ToInvariantString(value); }
        internal static string Unquote(string name, bool strict) { return SqlFunctions.Utilities.ToSnakeCase(name, strict); }
        internal static string ToKey(string key) { return SqlFunctions.Utilities.ToLowerInvariant(key); }
        internal static string RV(bool value) { return SqlFunctions.Utilities.ToTrueFalseString(value); }
        internal static string TrimText(string text) { return SqlFunctions.Utilities.TrimOrEmpty(text); }
        internal static string aw(string text) { return SqlFunctions.Utilities.UnescapeXml(text); }

        /// <summary>
        /// The script file name of an object name, through the context's file service; a name the
        /// service refuses is cut after its last path separator.
        /// </summary>
        internal static string F(MelmeTro.MIRORELContext context, string name)
        {
            try
            {
                return ((MelmeTro.MIRORELFileService)context.GetService("file.service")).GetFileName(name);
            }
            catch (Exception)
            {
                int cut = name.LastIndexOfAny(new char[] { '\\', '/', ':' });
                return cut < 0 ? name : name.Substring(cut + 1);
            }
        }

        internal static string rF(MelmeTro.MIRORELContext context, string name) { return System.IO.Path.GetFileNameWithoutExtension(name); }

        /// <summary>
        /// Strips one pair of enclosing quotes (single or double) from a trimmed value.
        /// </summary>
        internal static string RemoveQuotes(string text)
        {
            if (text != null && text.Length >= 2 && (text[0] == '"' || text[0] == '\'') && text[text.Length - 1] == text[0])
            {
                return text.Substring(1, text.Length - 2);
            }
            return text;
        }

        /// <summary>
        /// Copies every attribute of source, with all its values, onto target; unless append is
        /// set a copied attribute replaces the target's values of that name.
        /// </summary>
        internal static void CopyAttributes(MelmeTro.MIRORELItem source, MelmeTro.MIRORELItem target, bool append)
        {
            foreach (string name in source.ListAttrs())
            {
                int count = source.GetAttrCount(name);
                for (int i = 0; i < count; i++)
                {
                    if (i == 0 && !append)
                    {
                        target.SetAttr(name, source.GetAttr(name, 0));
                    }
                    else
                    {
                        target.AppendAttr(name, source.GetAttr(name, i));
                    }
                }
            }
        }
    }
}
