/*
 * Wraps a credential handle so that it is freed at most once, either through Dispose or through
 * the finalizer. Two wrappers compare equal by the handle's two parts. SetState records the
 * settings the credential was obtained with, and MatchesState later checks a request's settings
 * against that record.
 */
using System;

namespace SqlFunctions
{
    internal sealed class CredentialHandle : IDisposable
    {
        public CredentialHandle(nsoftware.Sys.Internal.Public.SecHandle handle)
        {
            this.handle = handle;
        }

        ~CredentialHandle()
        {
            this.Dispose(false);
        }

        public nsoftware.Sys.Internal.Public.SecHandle GetHandle()
        {
            return this.handle;
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Dispose has already freed the handle, so the finalizer is suppressed and does not
            // run again.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The release is skipped when the wrapper is already disposed or was given no handle.
            // Disposed is set in every case, so later calls do nothing.
            if (!(this.disposed || this.handle == null))
            {
                try
                {
                    // Any exception from the release is swallowed. The finally block clears the
                    // handle even then, so a failed release is never retried.
                    nsoftware.Sys.Internal.Public.SecurityBase.FreeCredentialsHandle(this.handle);
                }
                catch
                {
                }
                finally
                {
                    this.handle = null;
                }
            }
            this.disposed = true;
        }

        public override bool Equals(object obj)
        {
            bool flag;
            // A wrapper with a null handle equals nothing, not even itself. Otherwise two wrappers
            // are equal when both dwLower and dwUpper match: (5, 9) equals (5, 9) but not (5, 8).
            if (!(obj != null && obj is CredentialHandle))
            {
                flag = false;
            }
            else
            {
                CredentialHandle other = obj as CredentialHandle;
                if (!(this.handle != null && other.GetHandle() != null))
                {
                    flag = false;
                }
                else
                {
                    flag = this.handle.dwLower == other.GetHandle().dwLower && this.handle.dwUpper == other.GetHandle().dwUpper;
                }
            }
            return flag;
        }

        /// <summary>
        /// Uses dwLower and dwUpper, so two equal handles hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            return this.handle == null ? 0 : (this.handle.dwLower.GetHashCode() ^ this.handle.dwUpper.GetHashCode());
        }

        public void SetState(int mode, bool firstFlag, bool secondFlag, bool thirdFlag, int level, string firstName, string secondName, IntPtr context)
        {
            this.mode = mode;
            this.firstFlag = firstFlag;
            this.secondFlag = secondFlag;
            this.thirdFlag = thirdFlag;
            this.level = level;
            this.firstName = firstName;
            this.secondName = secondName;
            this.context = context;
        }

        public bool MatchesState(int mode, bool firstFlag, bool secondFlag, bool thirdFlag, int level, string firstName, string secondName, IntPtr context)
        {
            // Strings match when both are null or equal by value, and the context pointer is
            // compared by its value. All eight settings must agree.
            return this.mode == mode && this.firstFlag == firstFlag && this.secondFlag == secondFlag && this.thirdFlag == thirdFlag && this.level == level && (this.firstName == null && firstName == null || (this.firstName != null && this.firstName.Equals(firstName))) && (this.secondName == null && secondName == null || (this.secondName != null && this.secondName.Equals(secondName))) && this.context == context;
        }

        private int mode;

        private bool firstFlag;

        private bool secondFlag;

        private bool thirdFlag;

        private int level;

        private string firstName;

        private string secondName;

        /// <summary>
        /// These fields are set only by SetState. Until then each holds its default: 0, false, null
        /// or IntPtr.Zero.
        /// </summary>
        private IntPtr context;

        private nsoftware.Sys.Internal.Public.SecHandle handle = null;

        private bool disposed = false;
    }
}
