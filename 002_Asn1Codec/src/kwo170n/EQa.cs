/*
 * Implements the HTTP transfer event callbacks with handlers that ignore each notification, except
 * the one taking a byte array, which answers through its result array; a generic helper also
 * assigns attributes to a file system entry.
 */
using System.Data.Common;
using System.Web;
using System.Web.Security;
using System.Security.Cryptography;
using System.IO;
using System.Web.Configuration;
using System.Data.SqlTypes;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace kwo170n
{
    sealed internal class EQa : EYO, IHttpTransferEvents
    {
        public void Rc(int code, string text)
        {
        }

        public void eU(string name, int code, string text)
        {
        }

        public void RI(int code, string text)
        {
        }

        public void oc(int code)
        {
        }

        public void RR(int code, string text)
        {
        }

        public void RY(string name, string text)
        {
        }

        public void eW(int code, string name, string text)
        {
        }

        public void Rk(string name, bool[] flags)
        {
        }

        public void I(string first, string second, string third, string fourth, string fifth, bool flag)
        {
        }

        /// <summary>
        /// The answer goes into result[0], so the caller sees it through the array it passed; a
        /// null or empty array makes this throw instead.
        /// </summary>
        public void F(byte[] data, string first, string second, string third, bool[] result)
        {
            result[0] = true;
        }

        public void oI(string text)
        {
        }

        public void oR(int code)
        {
        }

        public void ep(string name, int code, string text)
        {
        }

        public void le(int code, long position, int count, byte[] data)
        {
        }

        /// <summary>
        /// Works for any FileSystemInfo subtype, such as FileInfo or DirectoryInfo, and assigning
        /// Attributes applies the new flags to that entry on disk.
        /// </summary>
        internal static void x<T0>(T0 fileInfo, System.IO.FileAttributes attributes, char first, int second) where T0 : System.IO.FileSystemInfo
        {
            fileInfo.Attributes = attributes;
        }
    }
}
