/*
 * Wraps a SecHandle in a disposable object that keeps it in a SecureHandleState, together with a
 * code, two flags, an initialized flag, a length, two names and a pointer set by SetState. Dispose
 * and the finalizer share one release path that passes the handle to an external call once and
 * then clears it. Equals and GetHashCode go by the handle's dwLower and dwUpper pair, and Matches
 * checks all stored state against a full argument set.
 */
using System;
using nsoftware.Sys.Internal.Public;
using MelmeTro;

namespace Asn1Codec {
	internal sealed class SecurityContextHandle2: IDisposable {
		// Attributes.
		private bool disposed;
		private int stateCode;
		private bool firstOption;
		private bool secondOption;
		private string secondaryName;
		private WideBlockCipher.SecureHandleState state;

		// Functions.
		public SecurityContextHandle2(SecHandle handle) {
			// The state object must exist before its Handle is assigned; a null argument leaves
			// Handle null, which Dispose and Equals treat as holding no handle.
			state = new WideBlockCipher.SecureHandleState();
			object empty = null;
			state.Handle = (SecHandle)empty;
			disposed = false;
			object value = handle;
			state.Handle = value as SecHandle;
		}

		~SecurityContextHandle2() {
			Dispose(false);
		}

		public SecHandle GetHandle() {
			return state.Handle;
		}

		public void Dispose() {
			Dispose(true);
			MelmeTro.help.odata.CalviLia_p_Logfile_rst.SuppressFinalization<object>(this, 73, 2);
		}

		private void Dispose(bool disposing) {
			// Skips the release when already disposed or when no handle is held, so a second
			// Dispose, or the finalizer after Dispose, does nothing.
			bool skip = disposed || state.Handle == null;
			if (!skip) {
				try {
					try {
						// Any exception from this call is swallowed, so disposal never throws,
						// even from the finalizer.
						XCD.m<SecHandle>(state.Handle, 874, 881);
					} catch {
					}
				} finally {
					// Clearing in finally runs even if the call fails, so GetHandle returns null
					// afterward.
					SecurityContextHandle2 self = this;
					object empty = null;
					self.state.Handle = empty as SecHandle;
				}
			}
			disposed = true;
		}

		public override bool Equals(object obj) {
			object other;
			bool result;
			bool valid = obj != null && obj is SecurityContextHandle2;
			if (!valid) {
				result = false;
			} else {
				other = obj as SecurityContextHandle2;
				// A wrapper without a handle is unequal to everything, itself included.
				valid = state.Handle != null && (other as SecurityContextHandle2).GetHandle() != null;
				if (!valid) {
					result = false;
				} else {
					// Both halves must match; handles (1,2) and (1,3) differ.
					result = state.Handle.dwLower == ((SecurityContextHandle2)other).GetHandle().dwLower && state.Handle.dwUpper == ((SecurityContextHandle2)other).GetHandle().dwUpper;
				}
			}
			return result;
		}

		public override int GetHashCode() {
			// Based on the handle values, so two wrappers that are equal hash the same.
			int hash = state.Handle == null ? 0 : (state.Handle.dwLower.GetHashCode() ^ state.Handle.dwUpper.GetHashCode());
			return hash;
		}

		/// <summary>
		/// Overwrites all eight values that Matches compares.
		/// </summary>
		public void SetState(int code, bool firstFlag, bool secondFlag, bool isInitialized, int length, string name, string otherName, IntPtr pointer) {
			stateCode = code;
			firstOption = firstFlag;
			secondOption = secondFlag;
			SecurityContextHandle2 initTarget = this;
			bool initialized = isInitialized;
			initTarget.state.IsInitialized = initialized;
			SecurityContextHandle2 lengthTarget = this;
			int size = length;
			lengthTarget.state.Length = size;
			SecurityContextHandle2 nameTarget = this;
			System.IComparable nameValue = name;
			nameTarget.state.Name = nameValue as string;
			secondaryName = otherName;
			SecurityContextHandle2 pointerTarget = this;
			IntPtr pointerValue = pointer;
			pointerTarget.state.Pointer = pointerValue;
		}

		public bool Matches(int code, bool firstFlag, bool secondFlag, bool isInitialized, int length, string name, string otherName, IntPtr pointer) {
			// A name matches when both sides are null, or when the stored name is non-null and the
			// helper agrees; a null stored name against a non-null argument fails without calling
			// it.
			bool matches = stateCode == code && firstOption == firstFlag && secondOption == secondFlag && state.IsInitialized == isInitialized && state.Length == length && (state.Name == null && name == null || state.Name != null && MelmeTro.unauth_rst.StringsEqual<string, string>(state.Name, name, 244, 137)) && (secondaryName == null && otherName == null || secondaryName != null && MelmeTro.unauth_rst.StringsEqual<string, string>(secondaryName, otherName, 621, 528)) && MelmeTro.BeldeVio.ReadItem.T(state.Pointer, pointer, '\u039C', '\u03E5');
			return matches;
		}
	}
}
