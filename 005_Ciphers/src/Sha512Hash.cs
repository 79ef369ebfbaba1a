/*
 * Binds the keyed hash base to "SHA512", with an optional key. It adds pass-through helpers that
 * parse a long with the given number styles, read a certificate context property through WinSSL,
 * and return a DbDataReader's schema table.
 */
using System;

#pragma warning disable 659

namespace Ciphers
{
    internal sealed partial class Sha512Hash : KeyedHashBase
    {
        public Sha512Hash() : this(null) { }

        public Sha512Hash(byte[] b) : base("SHA512", b) { }

        /// <summary>
        /// The text is cast to string, so any class type other than string throws
        /// InvalidCastException.
        /// </summary>
        internal static long ParseLong<TText>(TText text, System.Globalization.NumberStyles styles, short key1, int key2) where TText : class
        {
            return long.Parse((string)(object)text, styles);
        }

        /// <summary>
        /// dataLength is passed by reference, so the callee can report the size of the property
        /// back through it.
        /// </summary>
        internal static bool HasCertProperty(IntPtr certificate, int propertyId, IntPtr data, ref int dataLength, int key1, char key2)
        {
            return nsoftware.Sys.Internal.Public.WinSSL.CertGetCertificateContextProperty(certificate, propertyId, data, ref dataLength);
        }

        internal static System.Data.DataTable ReadSchemaTable<TReader>(TReader reader, int key1, char key2) where TReader : System.Data.Common.DbDataReader
        {
            return reader.GetSchemaTable();
        }
    }
}
