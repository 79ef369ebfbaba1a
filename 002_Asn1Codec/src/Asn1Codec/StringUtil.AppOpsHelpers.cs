using System;
using System.Globalization;
using System.IO;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>"true" or "false", as the settings store and the outputs write a flag.</summary>
        internal static string BoolToString(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>The form a setting's name is looked up by: lower case.</summary>
        internal static string ToKeyName(string name)
        {
            return name == null ? null : name.ToLowerInvariant();
        }

        internal static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>Removes the file if it is there.</summary>
        internal static void RY(string path)
        {
            File.Delete(path);
        }

        /// <summary>Moves the file; whether it is at the destination afterwards.</summary>
        internal static bool z(string source, string destination)
        {
            File.Move(source, destination);
            return File.Exists(destination);
        }

        /// <summary>The file opened for writing through the context's file service.</summary>
        internal static OutputStream K(MelmeTro.MIRORELContext context, string path, bool truncate)
        {
            return new OutputStream(((MelmeTro.MIRORELFileService)context.GetService("file.service")).OpenWrite(path, "", truncate));
        }

        /// <summary>The file opened for reading through the context's file service.</summary>
        internal static OutputStream h(MelmeTro.MIRORELContext context, string path)
        {
            return new OutputStream(((MelmeTro.MIRORELFileService)context.GetService("file.service")).Open(path, "", false));
        }

        /// <summary>The number in hexadecimal, at least the given number of digits.</summary>
        internal static string gJ(int value, int digits, bool upperCase)
        {
            return value.ToString((upperCase ? "X" : "x") + digits, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The parts of a list split at any of the separators, trimmed and without empty ones where
        /// asked; the callers pass true for the last flag, which changes nothing here.
        /// </summary>
        internal static string[] SplitTokens(string text, bool trim, char[] separators, bool dropEmpty, bool flag)
        {
            string[] parts = text.Split(separators, dropEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
            for (int i = 0; trim && i < parts.Length; i++)
            {
                parts[i] = parts[i].Trim();
            }
            return parts;
        }

        /// <summary>Whether the name is one of the list's, case aside.</summary>
        internal static bool IsMember(string name, string[] list)
        {
            foreach (string item in list)
            {
                if (string.Equals(name, item, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        internal static string NormalizeFileSeparator(string path)
        {
            return path.Replace('\\', '/');
        }

        /// <summary>The bytes read as an unsigned big-endian number.</summary>
        internal static long FromBytes(byte[] bytes, int offset, int length)
        {
            long value = 0;
            for (int i = offset; i < offset + length; i++)
            {
                value = (value << 8) | bytes[i];
            }
            return value;
        }

        internal static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>The value as text; "" for null.</summary>
        internal static string GetNonNullString(object value)
        {
            return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        internal static string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        internal static string[] GetFiles(string directory, string pattern)
        {
            return Directory.GetFiles(directory, pattern);
        }

        /// <summary>The web request the context runs in (its "http.service").</summary>
        internal static MelmeTro.MIRORELHttpService GetWebHost(MelmeTro.MIRORELContext context)
        {
            return (MelmeTro.MIRORELHttpService)context.GetService("http.service");
        }

        internal static bool IsInteger(string text)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        internal static string GetStackTrace(Exception e)
        {
            return e.StackTrace;
        }

        /// <summary>The date the text gives in the format, or the fallback where it gives none.</summary>
        internal static DateTime gA(string text, DateTime fallback, string format)
        {
            DateTime value;
            return DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : fallback;
        }
    }
}
