/*
 * Implements IKeyStoreListener explicitly and forwards each of its five callbacks, with the same
 * arguments in the same order, to a public virtual method that does nothing by default, e.g.
 * OnError goes to OnRecordCount and OnLog goes to OnRecordName. Subclasses override only the
 * handlers they want, and the interface members stay hidden from callers of the class type.
 */
using System;
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec {
	public abstract class RecordSinkBase : IKeyStoreListener {
		void IKeyStoreListener.OnCertificate(byte[] data, string name, string type, string value, int code, int index) { this.OnRecordData(data, name, type, value, code, index); }
		void IKeyStoreListener.OnCertificateEntry(byte[] data, string name, string type, string value, bool flag) { this.OnRecordDataFlagged(data, name, type, value, flag); }
		void IKeyStoreListener.OnError(int code, string message) { this.OnRecordCount(code, message); }
		void IKeyStoreListener.OnKeyStatus(string name, int code, string text, int index) { this.OnRecordText(name, code, text, index); }
		void IKeyStoreListener.OnLog(string name) { this.OnRecordName(name); }


        public virtual void OnRecordData(byte[] data, string name, string type, string value, int code, int index) {}


        public virtual void OnRecordDataFlagged(byte[] data, string name, string type, string value, bool flag) {}


        public virtual void OnRecordCount(int code, string message) {}


        public virtual void OnRecordText(string name, int code, string text, int index) {}


        public virtual void OnRecordName(string name) {}


        /// <summary>
        /// Returns null unless the XOR of the two characters equals 106; otherwise returns the
        /// combination of the two delegates from Delegate.Combine.
        /// </summary>
        internal static Delegate CombineDelegates<T0, T1>(T0 first, T1 second, char key1, char key2) where T0 : Delegate where T1 : Delegate {
            if ((key1 ^ key2) != 106) return null;
            return Delegate.Combine(first, second);
        }
    }
}
