/*
 * Extends ConnectionBase with a per-instance index, entry list and byte buffer, all set at
 * construction.
 */
namespace Asn1Codec {
	using System;
	using System.Windows.Forms;
	using System.Web;
	using MelmeTro;

	internal sealed class SessionState : ConnectionBase {
		public int Index;
		public EntryList Storage = new EntryList();
		public ByteBuffer2 Options2 = new ByteBuffer2();
		public SessionState() {
			// Index starts at zero for every new session.
			this.Index = 0;
		}
	}
}
