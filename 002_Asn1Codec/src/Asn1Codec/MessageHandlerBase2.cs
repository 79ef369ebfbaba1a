using System.Security.Cryptography;

using Microsoft.Win32;

using MelmeTro;

namespace Asn1Codec {
	/// <summary>
	/// Every IEventListener2 callback is an empty virtual, so a subclass overrides only the events
	/// it handles and all others are silently dropped.
	/// </summary>
	public abstract class MessageHandlerBase2 : IEventListener2 {
		public virtual void OnIdentifiedText(int id, string text) { }
		public virtual void OnNamedValue(string name, int value, string text) { }
		public virtual void OnBinaryFlagged(int id, byte[] data, bool flag) { }
		public virtual void OnLabelledText(int label, string text) { }
		public virtual void OnCodedText(int code, string text) { }
		public virtual void OnPairedText(string first, string second) { }
		public virtual void OnReset() { }
		public virtual void OnFlagList(string name, bool[] flags) { }
		public virtual void OnRecordFields(string field1, string field2, string field3, string field4, string field5, bool flag) { }
		public virtual void OnBinaryRecord(byte[] data, string field1, string field2, string field3, bool[] flags) { }
		public virtual void OnSingleText(string text) { }

		/// <summary>
		/// Protected, because the class is abstract and is only built through a derived listener.
		/// </summary>
		protected MessageHandlerBase2() { }
	}
}
