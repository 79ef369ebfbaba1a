/*
 * Wraps one SecHandle and releases it at most once, either through Dispose or from the finalizer,
 * by passing it to XCD.m. Two instances are equal when both handles are non-null and their dwLower
 * and dwUpper values match, and GetHashCode uses the same two values. Configure stores a set of
 * context settings, and MatchesConfig reports whether a given set equals the stored one field by
 * field.
 */
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec {
    internal sealed class SecurityContextHandle : System.IDisposable {
        private SecHandle handle = null;
        private int contextFlags;
        private bool isServer;
        private bool allowDelegation;
        private string targetName;
        private string packageName;
        private nint credentialHandle;
        private DigestInfoSequence.FlagState state;
        public SecurityContextHandle(SecHandle value) {
            handle = value;
            // IsPresent false means the handle has not been released yet; Release sets it to true,
            // so any later Release call, including the finalizer's, does nothing.
            state.IsPresent = false;
        }
        ~SecurityContextHandle() {
            Release(false);
        }
        public SecHandle GetHandle() {
            return handle;
        }
        public void Dispose() {
            Release(true);
            MelmeTro.help.odata.CalviLia_p_Logfile_rst.SuppressFinalization<object>(this, 1003, 928);
        }
        private void Release(bool disposing) {
            if (!state.IsPresent && (handle != null)) {
                try {
                    // Any exception from the release call is swallowed, and the finally still
                    // clears the handle, so the object ends up released even when the call fails.
                    XCD.m<SecHandle>(handle, 133, 158);
                } catch {
                } finally {
                    handle = null;
                }
            }
            state.IsPresent = true;
        }
        public override bool Equals(object other)
        {
            // An instance whose handle is null compares unequal to everything, itself included.
            if ((other != null) && (other is SecurityContextHandle)) {
                var context = other as SecurityContextHandle;
                if ((handle != null) && (context.GetHandle() != null))
                    return handle.dwLower == context.GetHandle().dwLower && handle.dwUpper == context.GetHandle().dwUpper;
            }

            return false;
        }
        public override int GetHashCode()
        {
          return handle == null ? 0 : (handle.dwLower.GetHashCode() ^ handle.dwUpper.GetHashCode());
        }
        public void Configure(int flags, bool server, bool delegation, bool valid, int length, string target, string package, nint credentials) {
            contextFlags = flags;
            isServer = server;
            allowDelegation = delegation;
            state.IsValid = valid;
            state.Length = length;
            targetName = target;
            packageName = package;
            credentialHandle = credentials;
        }
        public bool MatchesConfig(int flags, bool server, bool delegation, bool valid, int length, string target, string package, nint credentials) {
            // A stored null string matches only a null argument, and a non-null one matches only
            // an equal string; the credential handle is compared by value.
            return contextFlags == flags && isServer == server && allowDelegation == delegation && state.IsValid == valid && state.Length == length && ((targetName == null && target == null) || (targetName != null && targetName == target)) && ((packageName == null && package == null) || (packageName != null && packageName == package)) && ( credentialHandle == credentials );
        }
    }
}
