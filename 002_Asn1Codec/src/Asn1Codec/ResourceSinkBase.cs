/*
 * Implements all eight ResourceBase2 callbacks explicitly, and each one forwards its arguments
 * unchanged and in order to a public virtual method with an empty body, e.g. OnTransfer goes to
 * OnIndexedNumberRecord and OnSSLStatus goes to OnTextMessage. A subclass overrides only the
 * handlers it needs, and any callback left alone is ignored.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec {
	public abstract class ResourceSinkBase : ResourceBase2 {
		void ResourceBase2.OnConnectionStatus(string name, int code, string text) { this.OnTextRecord(name, code, text); }
		void ResourceBase2.OnEndTransfer(int index) { this.OnIndexRecord(index); }
		void ResourceBase2.OnError(int index, string text) { this.OnIndexedTextRecord(index, text); }
		void ResourceBase2.OnPITrail(int index, string text) { this.OnIndexedRecordText(index, text); }
		/// <summary>
		/// The flags array is passed by reference, so an override sees, and can change, the
		/// caller's array.
		/// </summary>
		void ResourceBase2.OnSSLServerAuthentication(byte[] data, string name, string type, string value, bool[] flags) { this.OnBytesFlags(data, name, type, value, flags); }
		void ResourceBase2.OnSSLStatus(string message) { this.OnTextMessage(message); }
		void ResourceBase2.OnStartTransfer(int index) { this.OnIndexMessage(index); }
		void ResourceBase2.OnTransfer(int index, long value, int code) { this.OnIndexedNumberRecord(index, value, code); }


        public virtual void OnTextRecord(string name, int code, string text) {}


        public virtual void OnIndexRecord(int index) {}


        public virtual void OnIndexedTextRecord(int index, string text) {}


        public virtual void OnIndexedRecordText(int index, string text) {}


        public virtual void OnBytesFlags(byte[] data, string name, string type, string value, bool[] flags) {}


        public virtual void OnTextMessage(string message) {}


        public virtual void OnIndexMessage(int index) {}


        public virtual void OnIndexedNumberRecord(int index, long value, int code) {}
    }
}
