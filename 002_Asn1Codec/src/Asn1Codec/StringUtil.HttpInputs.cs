using System;
using System.Text;
using System.Text.RegularExpressions;
using MelmeTro;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The integer value of an input (timeout, proxy and firewall ports); another value is an error of the component's code ("http:input").</summary>
        internal static int e(MIRORELContext context, string name, string component)
        {
            string value = context.GetInput(name);
            int number;
            if (!int.TryParse(value, out number))
            {
                throw new MIRORELException(component + ":input", "The input " + name + " must be a whole number: " + value + ".");
            }
            return number;
        }

        private static readonly string[] CertStoreTypes = { "USER", "MACHINE", "PFXFILE", "PFXBLOB", "JKSFILE", "JKSBLOB", "PEMKEY_FILE", "PEMKEY_BLOB", "PUBLIC_KEY_FILE", "PUBLIC_KEY_BLOB", "SSHPUBLIC_KEY_BLOB", "P7BFILE", "P7BBLOB", "SSHPUBLIC_KEY_FILE", "PPKFILE", "PPKBLOB", "XMLFILE", "XMLBLOB" };

        /// <summary>The certificate store type of a name (USER when none is given), -1 for an unknown one.</summary>
        internal static int Fe(string name) { return string.IsNullOrEmpty(name) ? 0 : Array.IndexOf(CertStoreTypes, name.Trim().ToUpperInvariant()); }

        /// <summary>The text with the values of the sensitive parameters (name=value, or a multipart field) masked.</summary>
        internal static string J(TypedList<string> names, string text, string contentType, bool multipart)
        {
            if (string.IsNullOrEmpty(text)) return text;
            foreach (string name in names)
            {
                string n = Regex.Escape(name);
                text = multipart ? Regex.Replace(text, "(name=\"" + n + "\"\r?\n(?:[^\r\n]+\r?\n)*\r?\n)[^\r\n]*", "$1********", RegexOptions.IgnoreCase)
                    : Regex.Replace(text, "((?:^|[?&\\s])" + n + "=)[^&\\s]*", "$1********", RegexOptions.IgnoreCase);
            }
            return text;
        }

        internal static string cS(byte[] data) { return Convert.ToBase64String(data ?? new byte[0]); }

        internal static string aZ(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? "")); }

        /// <summary>The bytes of a file the request names.</summary>
        internal static byte[] d(MIRORELContext context, string path) { return StringHelper.ReadInputBytes(context, path); }

        /// <summary>A fresh random nonce.</summary>
        internal static string w() { return Guid.NewGuid().ToString("N"); }

        /// <summary>The text percent-encoded (RFC 3986, upper-case hex digits).</summary>
        internal static string rO(string text, bool upper) { return Uri.EscapeDataString(text ?? ""); }

        /// <summary>Copies the attributes of one item to another; an attribute the target has is kept unless overwrite is set.</summary>
        internal static void Wd(MelmeTro.MIRORELItem source, MelmeTro.MIRORELItem target, bool overwrite)
        {
            foreach (string name in source.ListAttrs())
            {
                if (target.GetAttrCount(name) > 0) { if (overwrite) target.SetAttr(name, source.GetAttr(name)); continue; }
                for (int i = 0; i < source.GetAttrCount(name); i++) target.AppendAttr(name, source.GetAttr(name, i));
            }
        }

        internal static string ac(string text) { return System.Web.HttpUtility.UrlDecode(text ?? ""); }

        internal static void l(string text, string path) { System.IO.File.WriteAllText(path, text); }

        internal static TypedStack<string> ce(string[] items)
        {
            TypedStack<string> list = new TypedStack<string>();
            foreach (string item in items) list.Add(item);
            return list;
        }

        internal static string CertToString(byte[] cert) { return cert == null ? "" : Convert.ToBase64String(cert); }

        internal static string FormatBool(bool value) { return value ? "true" : "false"; }

        /// <summary>A DER certificate as PEM text.</summary>
        internal static string ToPem(byte[] cert) { return Encoding.ASCII.GetString(BufferHelper.ToPem(cert, "CERTIFICATE")); }

        /// <summary>Whether an error event leaves the response status as it is: no setting asks that here.</summary>
        internal static bool S() { return false; }
    }
}
