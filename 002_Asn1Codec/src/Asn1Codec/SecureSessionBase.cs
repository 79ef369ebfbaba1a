/*
 * Base classes give empty default callbacks, so subclasses override only the events they handle;
 * ProtocolSessionBase routes ICipherListener errors to OnStatus.
 */
using System;
using System.Net.Sockets;

using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;

namespace Asn1Codec {
	public abstract partial class SecureSessionBase : SessionListener {
		public virtual void OnNotify(int et, String x) {}

		protected SecureSessionBase() {}
	} 

	public abstract class ProtocolSessionBase : ICipherListener {
		void ICipherListener.OnError(int et, string x) { this.OnStatus(et, x); }
		public virtual void OnStatus(int et, String x) {}

		public virtual void OnProgress(long position, int percent) {}

		protected ProtocolSessionBase() {}

		[StructLayout(LayoutKind.Auto)]
		internal struct SessionState2 {
			internal ConnectionHandle Value;
		}
	}
}
