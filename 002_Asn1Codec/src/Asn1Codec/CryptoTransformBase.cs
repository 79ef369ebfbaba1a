/*
 * Forwards host callbacks to overridable hooks that do nothing by default, and offers two helpers
 * that act only when two key arguments XOR to a set constant.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    public abstract class CryptoTransformBase : CryptoHostBase
    {
        void CryptoHostBase.OnError(int c, string d) { this.OnStatus(c, d); }
        void CryptoHostBase.OnHeader(string c, string d, string e) { this.OnFailure(c, d, e); }
        void CryptoHostBase.OnParameter(string c, string d) { this.OnNotice(c, d); }
        public virtual void OnStatus(int c, string d) { }
        public virtual void OnFailure(string c, string d, string e) { }
        public virtual void OnNotice(string c, string d) { }

        protected CryptoTransformBase()
        {
        }

        internal static ICryptoTransform CreateCipherTransform<T>(T c, char d, char e) where T : SymmetricAlgorithm
        {
            // For example, 'A' (65) and 'd' (100) give 65 ^ 100 = 37, so an encryptor is returned.
            // Any other pair returns null, which callers must handle.
            if ((d ^ e) - 37 == 0)
            {
                return c.CreateEncryptor();
            }
            return null;
        }

        internal static void AssignEntryPointer<T>(T c, IntPtr d, short e, short f) where T : nsoftware.Sys.Internal.Public.RASENTRYNAME
        {
            // When the check fails, the pointer is left unchanged and no error is raised.
            if ((f ^ e) - 52 == 0)
            {
                ((nsoftware.Sys.Internal.Public.RASENTRYNAME)c).ptr = d;
            }
        }
    }
}
