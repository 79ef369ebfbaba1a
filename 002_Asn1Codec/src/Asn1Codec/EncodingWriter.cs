/*
 * Wraps a TextCodec2 kept in holder.node and forwards each getter, setter and operation to one
 * codec method, turning an OpmlException from setters and operations into AgentWrapperException.
 * The constructor builds the codec with this object as both callback arguments, then seeds empty
 * input, output and file name, encoding 0, an HMAC algorithm string, overwrite off and line length
 * 1. Callers load input as bytes, text or a stream, pick an encoding by number or name, run Flush
 * (Encode) or Reset (Decode), then read the output. Codec callbacks arrive through WriteMark and
 * hb.M and reach the optional listener. Dispose releases the codec and must be the last call.
 */
using System;
using System.IO;
using System.Data;
using MelmeTro;
namespace Asn1Codec
{
/// <summary>
/// Thin wrapper over a TextCodec2 held in holder.node. Most setters rethrow OpmlException as
/// AgentWrapperException, while the getters let whatever the codec throws pass through unwrapped.
/// </summary>
public class EncodingWriter : IMarkSink, hb, IDisposable
{
#region DataMembers
/// <summary>
/// The sixteen values 0 to 15 are the numbers that GetEncodingName and SetEncodingByName map to
/// names, and that SetEncoding stores in the codec's progress state.
/// </summary>
public const Int32 Uuencode = 0;
public const Int32 Base64 = 1;
public const Int32 QuotedPrintable = 2;
public const Int32 Url = 3;
public const Int32 Jis = 4;
public const Int32 YEncode = 5;
public const Int32 Md5Hash = 6;
public const Int32 Sha1Hash = 7;
public const Int32 Hex = 8;
public const Int32 Html = 9;
public const Int32 Hmac = 10;
public const Int32 Utf8 = 11;
public const Int32 Utf7 = 12;
public const Int32 Base32 = 13;
public const Int32 Base64Url = 14;
public const Int32 Sha256Hash = 15;
/// <summary>
/// May be null, in which case WriteMark and WriteMarkCount drop their events.
/// </summary>
IListener listener;
/// <summary>
/// holder.node is null until TextCodec2 is built and again after Dispose.
/// </summary>
StringStack.NodeHolder holder = new StringStack.NodeHolder();
#endregion //DataMembers

#region Constructors
/// <summary>
/// The cast picks the IListener overload, so this constructor runs the full setup with no listener.
/// </summary>
public EncodingWriter() : this(null as IListener)
{
	
}

public EncodingWriter(IListener listener)
{
	holder.node = null;
	this.listener = null;
	this.listener = listener;
	
	// An OpmlException from any step is swallowed, so construction still succeeds, keeping the
	// settings made before the failing call, or a null node if TextCodec2 itself threw.
	try
	{
		
		holder.node = new TextCodec2(this, this);
		holder.node.SetInputText("");
		holder.node.SetOutputText("");
		holder.node.SetOutputFileName("");
		holder.node.SetProgressState(0);
		holder.node.SetHmacAlgorithm("0755");
		holder.node.SetOverwriteFiles(false);
		holder.node.SetLineLength(1);
	}
	catch(OpmlException){}
}
#endregion //Constructors

#region Methods
public void Dispose()
{
	// A second Dispose does nothing because node is nulled after the first.
	bool isDisposed = (holder.node == null);
	if (!isDisposed)
	{
		holder.node.Dispose();
		holder.node = null;
	}
}

public void SetListener(IListener value)
{
	this.listener = value;
}

public byte[] GetBytes()
{
	return holder.node.GetInputBytes();
}

public void WriteBytes(byte[] value)
{
	try
	{
		holder.node.SetInputBytes(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void WriteBytesRange(byte[] value, Int32 offset, Int32 count)
{
	try
	{
		holder.node.SetInputBytes(BufferHelper.CopyRange(value, offset, count));
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void WriteEncodedString(string value)
{
	try
	{
		// The string becomes bytes in the codec's charset as read at call time, so a later charset
		// change does not re-encode input already set.
		holder.node.SetInputBytes(TextBytes.GetBytes(value,holder.node.GetCharset()));
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public string ReadText()
{
	return holder.node.GetInputText();
}

public void WriteString(string value)
{
	try
	{
		holder.node.SetInputText(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public byte[] ReadBytes()
{
	object output = holder.node.GetOutputBytes();
	// The as cast gives null instead of throwing when the codec's output is not a byte array.
	byte[] b_ret = output as byte[];
	return b_ret;
}

public void WriteBuffer(byte[] value)
{
	try
	{
		holder.node.SetOutputBytes(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void WriteBufferRange(byte[] value, Int32 offset, Int32 count)
{
	try
	{
		holder.node.SetOutputBytes(BufferHelper.CopyRange(value,offset,count));
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void WriteEncodedBuffer(string value)
{
	try
	{
		// Same charset rule as WriteEncodedString, applied to the output side.
		holder.node.SetOutputBytes(TextBytes.GetBytes(value,holder.node.GetCharset()));
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public string ReadName()
{
	return holder.node.GetOutputText();
}

public void SetFolder(string value)
{
	try
	{
		holder.node.SetOutputText(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public Int32 GetStatus()
{
	return holder.node.GetFileFormat();
}

public string GetPath()
{
	string s_ret = holder.node.GetOutputFileName();
	return s_ret;
}

public void SetPath(string value)
{
	try
	{
		holder.node.SetOutputFileName(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public Int32 GetEncodingType()
{
	// The codec's progress state holds the encoding number, the same value SetEncoding writes.
	return holder.node.GetProgressState();
}

public string GetEncodingName()
{
	string s_ret;
	Int32 encodingType;
	
	try
	{
		encodingType = GetEncodingType();
		// For example, state 13 yields "BASE_32"; any value outside 0 to 15 raises OpmlException,
		// which the catch below rethrows wrapped.
		switch(encodingType)
		{
			case 0:s_ret = "UUENCODE";break;
			case 1:s_ret = "BASE_64";break;
			case 2:s_ret = "QP";break;
			case 3:s_ret = "URL";break;
			case 4:s_ret = "JIS";break;
			case 5:s_ret = "YENCODE";break;
			case 6:s_ret = "MD5HASH";break;
			case 7:s_ret = "SHA1HASH";break;
			case 8:s_ret = "HEX";break;
			case 9:s_ret = "HTML";break;
			case 10:s_ret = "HMAC";break;
			case 11:s_ret = "UTF8";break;
			case 12:s_ret = "UTF7";break;
			case 13:s_ret = "BASE_32";break;
			case 14:s_ret = "BASE_64URL";break;
			case 15:s_ret = "SHA256HASH";break;
			default:throw new OpmlException("The Enum value '"+encodingType+"' is invalid.");
		}
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
	return s_ret;
}

public void SetEncoding(Int32 value)
{
	try
	{
		holder.node.SetProgressState(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void SetEncodingByName(string enumString)
{
	try
	{
		// Without this check a null would reach the default case; here it gets its own message.
		if (enumString == null) throw new OpmlException("The Enum string value can't be null.");
		// Matching is exact and case-sensitive, so "base_64" is rejected; the names mirror
		// GetEncodingName, so a name read back can be set again.
		switch (enumString)
		{
			case "UUENCODE": this.SetEncoding(0); break;
			case "BASE_64": this.SetEncoding(1); break;
			case "QP": this.SetEncoding(2); break;
			case "URL": this.SetEncoding(3); break;
			case "JIS": this.SetEncoding(4); break;
			case "YENCODE": this.SetEncoding(5); break;
			case "MD5HASH": this.SetEncoding(6); break;
			case "SHA1HASH": this.SetEncoding(7); break;
			case "HEX": this.SetEncoding(8); break;
			case "HTML": this.SetEncoding(9); break;
			case "HMAC": this.SetEncoding(10); break;
			case "UTF8": this.SetEncoding(11); break;
			case "UTF7": this.SetEncoding(12); break;
			case "BASE_32": this.SetEncoding(13); break;
			case "BASE_64URL": this.SetEncoding(14); break;
			case "SHA256HASH": this.SetEncoding(15); break;
			default:
				throw new OpmlException("The Enum string value '"+enumString+"' is invalid.");
		}
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public string GetOwner()
{
	return holder.node.GetHmacAlgorithm();
}

public void SetPermissions(string value)
{
	try
	{
		holder.node.SetHmacAlgorithm(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public Boolean IsFlagged()
{
	return holder.node.GetOverwriteFiles();
}

public void SetFlag(Boolean value)
{
	try
	{
		holder.node.SetOverwriteFiles(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public Int32 GetTimeout()
{
	return holder.node.GetLineLength();
}

public void SetTimeout(Int32 value)
{
	try
	{
		holder.node.SetLineLength(value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public string Transform(string headerFieldName)
{
	string s_ret;
	
	try
	{
		s_ret = holder.node.ReadProperty(headerFieldName);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
	return s_ret;
}

public void Flush()
{
	try
	{
		// Flush runs the codec's Encode step over whatever input and encoding are set.
		holder.node.Encode();
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void Reset()
{
	try
	{
		// Reset runs the codec's Decode step.
		holder.node.Decode();
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void Commit()
{
	try
	{
		// Commit calls ResetAll on the codec.
		holder.node.ResetAll();
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void Close()
{
	try
	{
		// Close calls Interrupt on the codec.
		holder.node.Interrupt();
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void ReadFrom(System.IO.Stream value)
{
	try
	{
		// A Stream that is not a StreamAdapter throws InvalidCastException, which the
		// OpmlException handler does not catch, so it escapes unwrapped.
		holder.node.SetInputStream((StreamAdapter)value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public void WriteTo(System.IO.Stream value)
{
	try
	{
		holder.node.SetOutputStream((StreamAdapter)value);
	}
	catch(OpmlException ex)
	{
		throw new AgentWrapperException(ex);
	}
}

public virtual void WriteMark(int TimeoutDuration, string message)
{
	bool noListener = (listener == null);
	if(!noListener)
	{
		// Both values reach the listener unchanged through OnError.
		listener.OnError(TimeoutDuration, message);
	}
}

public virtual void WriteMarkCount(Int32 count)
{
	bool noListener = (listener == null);
	if(!noListener)
	{
		// The count, a progress percent when it comes through hb.M, reaches the listener through
		// OnComplete.
		listener.OnComplete(count);
	}
}

// The codec reports progress through hb.
void hb.M(int percent)
{
	WriteMarkCount(percent);
}
#endregion //Methods

}
}
