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
    /// Every callback is an empty virtual method, so a subclass overrides only the events it
    /// handles, and any event it does not override is silently dropped.
    /// </summary>
    public abstract class RemoteCallHandler : IEventListener3
    {
        #region Server Method Stubs
        /// <summary>
        /// The base bodies do nothing, so an override does not need to call base, and calling it
        /// has no effect.
        /// </summary>
        public virtual void OnCodeMessage(int code, string message) {}

        public virtual void OnNameCodeValue(string name, int code, string value) {}

        public virtual void OnSlotLabel(int slot, string label) {}

        public virtual void OnCount(int count) {}

        public virtual void OnRecordText(int record, string text) {}

        public virtual void OnPairText(string key, string text) {}

        /// <summary>
        /// The base never checks that these arrays are non-null or of equal length, so an override
        /// that pairs them must check.
        /// </summary>
        public virtual void OnTextListPair(string[] names, string[] values) {}

        public virtual void OnCodeTextPair(int code, string text, string detail) {}

        public virtual void OnNameFlags(string name, bool[] flags) {}

        public virtual void OnNameTypeLists(string name, string type, string[] names, string[] values) {}

        public virtual void OnFourTextsFlag(string text1, string text2, string text3, string text4, string text5, bool flag) {}

        public virtual void OnBlobTextsFlags(byte[] data, string text1, string text2, string text3, bool[] flags) {}

        public virtual void OnText(string text) {}

        public virtual void OnIndex(int index) {}

        public virtual void OnLabelNumberText(string label, int number, string text) {}

        public virtual void OnNumbersBlob(int number, long value, int length, byte[] data) {}
        #endregion
    }
}
