/*
 * Wraps a SecHandle and releases it at most once, either through Dispose or through the finalizer.
 * It also keeps the settings passed to Configure so that MatchesState can tell whether another
 * request uses the same ones. Equality and hashing both use the handle's dwLower and dwUpper
 * values. FindOidString forwards to WinSSL.CryptFindOIDInfoReturnString.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Windows.Forms;

using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Resources;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using nsoftware.Sys.Internal;

namespace Asn1Codec
{
    sealed class SecureHandle :
        IDisposable
    {
        bool isClient;
        String principalName;
        IntPtr authData;

        /// <summary>
        /// Holds the wrapped handle in Context and the disposed flag in IsComplete, along with the
        /// flags, credential, final, length and target settings.
        /// </summary>
        TwoIntegerSequence.HandshakeState state = new TwoIntegerSequence.HandshakeState();

        // This destructor will run only if the Dispose method
        // does not get called.
        ~SecureHandle()
        {
            Dispose(false);
        }

        public SecureHandle(SecHandle handle)
        {
            this.state.Context = (nsoftware.Sys.Internal.Public.SecHandle)null;
            this.state.IsComplete = false;
            
            this.state.Context = handle as nsoftware.Sys.Internal.Public.SecHandle;
        }

        public SecHandle GetHandle() {
            return (this.state.Context as nsoftware.Sys.Internal.Public.SecHandle);
        }

        public void Dispose()
        {
                       
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Errors from the release call are swallowed, and Context is cleared in the finally block,
        /// so later calls release nothing. IsComplete is set even when there was no handle.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if( !(this.state.IsComplete) )
            {
                if (this.state.Context != null)
                {
                    try
                    {
                        // Release any unmanaged resources.
                        QgP.F<nsoftware.Sys.Internal.Public.SecHandle>(this.state.Context, 482, 505);
                    }
                    catch (Exception)
                    {
                        
                    }
                    finally 
                    {
                        state.Context = null;
                    }                    
                }                
            }
            this.state.IsComplete = true;
        }
        public override Boolean Equals(object obj)
        {
            if (obj == null || !(obj is SecureHandle))
                return false;

            SecureHandle other = (SecureHandle)obj;

            // A wrapper whose handle is null equals nothing, not even itself.
            if ((this.state.Context == null || other.GetHandle() == null))
                return false;
            return ((this.state.Context.dwLower == other.GetHandle().dwLower) && (this.state.Context.dwUpper == other.GetHandle().dwUpper));
        }

        /// <summary>
        /// A null handle hashes to zero.
        /// </summary>
        public override int GetHashCode()
        {
            // Based on dwLower and dwUpper, so two objects that are Equals hash the same.
            int Id = (this.state.Context == null) ? 0 : (this.state.Context.dwLower.GetHashCode() ^ this.state.Context.dwUpper.GetHashCode());

            return Id;
        }

        public void Configure(int flags, bool isClient, bool hasCredentials, bool isFinal, int length, string principalName, string target, IntPtr authData)
        {
            this.state.Flags = flags;
            this.isClient = isClient;
            this.state.HasCredentials = hasCredentials;
            this.state.IsFinal = isFinal;
            this.state.Length = length;
            this.principalName = principalName;
            this.state.Target = target;
            this.authData = authData;
        }

        /// <summary>
        /// Both strings null counts as a match; otherwise the stored string must be non-null and
        /// XmlName.AreEqual decides. The authData pointers are compared through
        /// XPathEntry.IsSameHandle.
        /// </summary>
        public bool MatchesState(int flags, bool isClient, bool hasCredentials, bool isFinal, int length, String principalName, String target, IntPtr authData)
        {
            return ((this.state.Flags == flags
                && this.isClient == isClient
                && this.state.HasCredentials == hasCredentials
                && this.state.IsFinal == isFinal
                && this.state.Length == length
                && (this.principalName == null && principalName == null || this.principalName != null && XmlName.AreEqual<string, string>(this.principalName, principalName, 815, 856))
                && (this.state.Target == null && target == null || this.state.Target != null && XmlName.AreEqual<string, string>(this.state.Target, target, 369, 262))
                && XPathEntry.IsSameHandle(this.authData, authData, 'ŗ', 329))
                );
        }

        internal static String FindOidString(uint dwCertEncodingType, byte[] pbEncoded, int cbEncoded, int reserved, char marker)
        {
            // The result is cast to string, so a null result is returned as null.
            object result = nsoftware.Sys.Internal.Public.WinSSL.CryptFindOIDInfoReturnString(dwCertEncodingType, pbEncoded, cbEncoded);

            return (string)result;
        }
        
   }

}
