/*
 * Adapts IEventListener3 callbacks to overridable methods. Each interface member is implemented
 * explicitly and passes its arguments, unchanged and in the same order, to a public virtual method
 * whose default body does nothing. A subclass overrides only the events it needs, and every other
 * event is silently ignored. The class holds no state, so it places no demands on the order in
 * which events arrive.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;

namespace Asn1Codec
{
    /// <summary>
    /// Being abstract, it is used only through a subclass instance, which is handed to whatever
    /// expects an IEventListener3.
    /// </summary>
    public abstract class RemoteCallHandler : IEventListener3
    {
        /// <summary>
        /// Explicit implementation keeps the interface members out of the class's public surface.
        /// Code holding the interface reaches these forwarders, while code holding the class type
        /// sees only the virtual methods.
        /// </summary>
        void IEventListener3.OnConnected(int code, string message) { this.OnCodeMessage(code, message); }
        void IEventListener3.OnConnectionStatus(string name, int code, string value) { this.OnNameCodeValue(name, code, value); }
        void IEventListener3.OnDisconnected(int slot, string label) { this.OnSlotLabel(slot, label); }
        void IEventListener3.OnEndTransfer(int count) { this.OnCount(count); }
        void IEventListener3.OnError(int record, string text) { this.OnRecordText(record, text); }
        void IEventListener3.OnHeader(string key, string text) { this.OnPairText(key, text); }
        void IEventListener3.OnHeaders(string[] names, string[] values) { this.OnTextListPair(names, values); }
        void IEventListener3.OnLog(int code, string text, string detail) { this.OnCodeTextPair(code, text, detail); }
        void IEventListener3.OnRedirect(string name, bool[] flags) { this.OnNameFlags(name, flags); }
        void IEventListener3.OnMessage(string name, string type, string[] names, string[] values) { this.OnNameTypeLists(name, type, names, values); }
        /// <summary>
        /// All five strings and the flag are forwarded in order to OnFourTextsFlag.
        /// </summary>
        void IEventListener3.OnSetCookie(string text1, string text2, string text3, string text4, string text5, bool flag) { this.OnFourTextsFlag(text1, text2, text3, text4, text5, flag); }
        /// <summary>
        /// The byte array and flag array arrive as the same objects, not copies, so an override
        /// that keeps them shares them with the caller.
        /// </summary>
        void IEventListener3.OnSSLServerAuthentication(byte[] data, string text1, string text2, string text3, bool[] flags) { this.OnBlobTextsFlags(data, text1, text2, text3, flags); }
        void IEventListener3.OnSSLStatus(string text) { this.OnText(text); }
        void IEventListener3.OnStartTransfer(int index) { this.OnIndex(index); }
        void IEventListener3.OnStatus(string label, int number, string text) { this.OnLabelNumberText(label, number, text); }
        void IEventListener3.OnTransfer(int number, long value, int length, byte[] data) { this.OnNumbersBlob(number, value, length, data); }
        #region Server Method Stubs
        /// <summary>
        /// The empty defaults make an unhandled event a no-op, so overrides need not call the base
        /// method.
        /// </summary>
        public virtual void OnCodeMessage(int code, string message) {}

        public virtual void OnNameCodeValue(string name, int code, string value) {}

        public virtual void OnSlotLabel(int slot, string label) {}

        public virtual void OnCount(int count) {}

        public virtual void OnRecordText(int record, string text) {}

        public virtual void OnPairText(string key, string text) {}

        public virtual void OnTextListPair(string[] names, string[] values) {}

        public virtual void OnCodeTextPair(int code, string text, string detail) {}

        public virtual void OnNameFlags(string name, bool[] flags) {}

        public virtual void OnNameTypeLists(string name, string type, string[] names, string[] values) {}

        public virtual void OnFourTextsFlag(string text1, string text2, string text3, string text4, string text5, bool flag) {}

        public virtual void OnBlobTextsFlags(byte[] data, string text1, string text2, string text3, bool[] flags) {}

        public virtual void OnText(string text) {}

        public virtual void OnIndex(int index) {}

        public virtual void OnLabelNumberText(string label, int number, string text) {}

        /// <summary>
        /// Receives OnTransfer's arguments unchanged, and nothing here checks them, so a null or
        /// empty data array arrives as given.
        /// </summary>
        public virtual void OnNumbersBlob(int number, long value, int length, byte[] data) {}
        #endregion
    }
}
