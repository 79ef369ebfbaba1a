/*
 * Turns IEventListener2 callbacks into overridable hooks: each interface member implemented here
 * is explicit and passes its arguments unchanged to a public virtual method that does nothing by
 * default. A subclass overrides only the hooks it needs; calls made through the interface then
 * reach those overrides, and other events are ignored. No state is kept, so calls may come in any
 * order.
 */
using System.Security.Cryptography;

using Microsoft.Win32;

using MelmeTro;

namespace Asn1Codec {
	/// <summary>
	/// Because the interface is implemented explicitly, code holding this class type sees only the
	/// hook methods, not the interface member names.
	/// </summary>
	public abstract class MessageHandlerBase2 : IEventListener2 {
		void IEventListener2.OnConnected(int id, string text) { this.OnIdentifiedText(id, text); }
		void IEventListener2.OnConnectionStatus(string name, int value, string text) { this.OnNamedValue(name, value, text); }
		void IEventListener2.OnData(int id, byte[] data, bool flag) { this.OnBinaryFlagged(id, data, flag); }
		void IEventListener2.OnDisconnected(int label, string text) { this.OnLabelledText(label, text); }
		void IEventListener2.OnError(int code, string text) { this.OnCodedText(code, text); }
		void IEventListener2.OnHeader(string first, string second) { this.OnPairedText(first, second); }
		/// <summary>
		/// The hook names differ from the event names (OnReadyToSend goes to OnReset), so a
		/// subclass must override the method named on the right.
		/// </summary>
		void IEventListener2.OnReadyToSend() { this.OnReset(); }
		void IEventListener2.OnRedirect(string name, bool[] flags) { this.OnFlagList(name, flags); }
		void IEventListener2.OnSetCookie(string field1, string field2, string field3, string field4, string field5, bool flag) { this.OnRecordFields(field1, field2, field3, field4, field5, flag); }
		void IEventListener2.OnSSLServerAuthentication(byte[] data, string field1, string field2, string field3, bool[] flags) { this.OnBinaryRecord(data, field1, field2, field3, flags); }
		void IEventListener2.OnSSLStatus(string text) { this.OnSingleText(text); }
		/// <summary>
		/// Each default hook has an empty body, so an event whose hook is not overridden is dropped
		/// without error.
		/// </summary>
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
		/// The protected constructor lets only subclasses create instances.
		/// </summary>
		protected MessageHandlerBase2() { }
	}
}
