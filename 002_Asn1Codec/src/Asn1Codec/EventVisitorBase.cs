/*
 * Gives IRecordCodec a do-nothing implementation. Each encoding callback, plus Flush and Reset, is
 * a virtual method with an empty body, so a subclass overrides only the events it handles and any
 * other call is silently ignored. No state is kept, so these methods may be called in any order
 * and any number of times.
 */
using System.Data.Common;

namespace Asn1Codec {
	#pragma warning disable 467


	public abstract partial class EventVisitorBase : IRecordCodec {
	

		public virtual void EncodeCount(int count)
		{
		}
	
		public virtual void EncodeTag(
			int index, string tag)
		{
		}
	
		public virtual void EncodeNamedValue(
			string name, int index, string value)
		{
		}
	
		public virtual void EncodeKey(
			int index, string key)
		{
		}
	
		public virtual void EncodeFlaggedRecord(
			int index, string name, string value, bool flag)
		{
		}
	
		public virtual void EncodeValue(
			int index, string value)
		{
		}
	
		public virtual void EncodeFlags(
			string name, string value, string type, string source, 
				bool[] flags)
		{
		}
	
		public virtual void EncodeFullRecord(
			string name, string value, string type, string source, 
				int index, string label, string key, string tag, 
				string format, string text)
		{
		}
	
		public virtual void EncodeLabel(
			int index, string label)
		{
		}
	
		public virtual void EncodeSourceRecord(
			string name, string value, string type, int index, 
				string source)
		{
		}
	
		/// <summary>
		/// Flush and Reset also do nothing here, so an override that buffers output has to supply
		/// its own flushing and clearing.
		/// </summary>
		public virtual void Flush()
		{
		}
	
		public virtual void EncodeBinaryRecord(
			byte[] data, string name, string value, string type, 
				bool[] flags)
		{
		}
	
		public virtual void EncodeText(string text)
		{
		}
	
		public virtual void EncodeLongRecord(
			int index, string name, string value, string type, 
				string source, string[] items, string label, long size, 
				bool[] flags)
		{
		}
	
		public virtual void EncodeOptions(
			string name, string value, bool[] flags)
		{
		}
	
		public virtual void Reset()
		{
		}
	
		public virtual void EncodeBlockRecord(
			int index, string name, string value, long size, 
				int length, byte[] data, bool[] flags)
		{
		}
	/// <summary>
	/// The constructor is protected, so only derived classes can create instances of this abstract
	/// base.
	/// </summary>
	protected EventVisitorBase()
		{
		}
	}
}
