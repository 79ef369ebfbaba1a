/*
 * Wraps a SecHandle so that it is released once, either by Dispose or by the finalizer, and
 * compares wrappers by the handle's dwLower and dwUpper words. A set of options is split between
 * the nested JoinState and the option and mode fields. SetOptions stores them and OptionsEqual
 * checks them value by value. Two static helpers return a culture's date format and a
 * certificate's private key.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;
namespace Ciphers {

		internal sealed class SecureHandle:IDisposable {
			private SecHandle secHandle;
			private bool disposed;
			private bool option;
			private int mode;
			/// <summary>
			/// Created in the constructor, so SetOptions and OptionsEqual never see it null.
			/// </summary>
			private JoinState state;
			public SecureHandle(SecHandle handle) {
				this.state = new JoinState();
				secHandle=null;
				disposed=false;
				secHandle=handle;
			}
			/// <summary>
			/// Runs only when Dispose was not called, because Dispose suppresses finalization.
			/// </summary>
			~SecureHandle () {	  	 
				ReleaseHandle(false); 
			} 
			public SecHandle GetHandle() 
			{
				object handle = secHandle;
				return (SecHandle) handle;
			}
			public void Dispose() {
				ReleaseHandle(true);
				GC.SuppressFinalize(this);
			} 
			private void ReleaseHandle(bool disposing)
			{
				// A disposed or already-null handle is not released again, so a second Dispose or
				// a later finalizer run only sets disposed.
				bool released = (disposed || (object) secHandle == null);
				if (!released)
				{
					try
					{
						// Any exception from this release call is swallowed, and the finally block
						// still clears the handle so it cannot be released twice.
						OutputBuffer.k(secHandle, 'χ', 989);
					}
					catch
					{
					}
					finally
					{
						secHandle = null;
					}
				}
				disposed = true;
			}
			public override bool Equals(object obj)
			{
				bool result;
				bool mismatch = (obj == null || !(obj is SecureHandle));
				if (mismatch)
				{
					result = false;
				}
				else
				{
					SecureHandle other = obj as SecureHandle;
					// A wrapper whose handle has been released is unequal to everything, even
					// itself.
					mismatch = ((secHandle == null || (object) other.GetHandle() == null));
					if (mismatch)
					{
						result = false;
					}
					else
					{
						result = (secHandle.dwLower == other.GetHandle().dwLower && secHandle.dwUpper == other.GetHandle().dwUpper);
					}
				}
				return result;
			}
			public override int GetHashCode()
			{
				// Based on the handle words, so equal handles hash the same.
				int hash = secHandle == null ? 0 : (secHandle.dwLower.GetHashCode() ^ secHandle.dwUpper.GetHashCode());
				return hash;
			}
			public void SetOptions(int attempts, bool isActive, bool flag, bool isCompleted, int level, string label, string target, IntPtr handle)
			{
				// Each call overwrites all earlier values. Here option and mode live on this
				// class, while the rest go into state.
				this.state.attempts = attempts;
				this.state.isActive = isActive;
				option = flag;
				this.state.isCompleted = isCompleted;
				mode = level;
				this.state.label = label;
				this.state.target = target;
				this.state.handle = handle;
			}
			public bool OptionsEqual(int attempts, bool isActive, bool flag, bool isCompleted, int level, string label, string target, IntPtr handle)
			{
				// Strings match when both are null, or when the stored one is non-null and
				// AreStringsEqual agrees. A null stored string against a non-null argument never
				// matches.
				bool equal = ((this.state.attempts == attempts && this.state.isActive == isActive && option == flag && this.state.isCompleted == isCompleted && mode == level && ((this.state.label == null && label == null) || (this.state.label != null && ObjectStack.AreStringsEqual(this.state.label, label, 811, 853))) && ((this.state.target == null && target == null) || (this.state.target != null && ObjectStack.AreStringsEqual(this.state.target, target, 476, 418))) && SecureRandom.PointersEqual(this.state.handle, handle, 506, 'ƶ')));
				return equal;
			}
			internal static System.Globalization.DateTimeFormatInfo GetDateTimeFormat<T0>(T0 culture, int key, short check) where T0 : System.Globalization.CultureInfo { 
						return culture.DateTimeFormat;
					}
			internal static AsymmetricAlgorithm GetPrivateKey<T0>(T0 certificate, short key, char check) where T0 : X509Certificate2 {
						return certificate.PrivateKey;
					}

			/// <summary>The options SetOptions keeps and Equals compares (with option and mode).</summary>
			private sealed class JoinState
			{
				internal int attempts;
				internal bool isActive;
				internal bool isCompleted;
				internal string label;
				internal string target;
				internal IntPtr handle;
			}
		}
}
