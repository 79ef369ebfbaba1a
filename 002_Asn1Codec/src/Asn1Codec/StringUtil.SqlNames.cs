using System;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The line end written between lines and messages.</summary>
        internal static readonly string ebs = Environment.NewLine;

        /// <summary>The bytes a base64 text stands for.</summary>
        internal static byte[] cB(string text) { return Convert.FromBase64String(text); }

        /// <summary>An unquoted SQL name as the database folds it: in upper case.</summary>
        internal static string NormalizeIdentifier(string name) { return name == null ? null : name.ToUpperInvariant(); }

        /// <summary>A function name as names are compared: in upper case.</summary>
        internal static string NormalizeFunctionName(string name) { return RJ(name); }

        /// <summary>The parts of a text between a separator, as written.</summary>
        internal static string[] SplitOnChar(string text, char separator) { return text.Split(separator); }
    }
}
