using System.Data.Common;
using MelmeTro;

namespace Asn1Codec {
	/// <summary>
	/// Resource callbacks default to no-ops, so subclasses override only the notifications they
	/// use.
	/// </summary>
	public abstract class ResourceSinkBase : ResourceBase2 {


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
