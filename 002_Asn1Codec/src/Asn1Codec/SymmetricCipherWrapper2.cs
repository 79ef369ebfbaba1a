using System;
using System.Collections.Generic;
using System.IO;
namespace Asn1Codec
{
	/// <summary>Provides symmetric encryption and decryption.</summary>
	public partial class SymmetricCipherWrapper2 : CipherBase3, IBlockCipher2, IDisposable
	{
		/// <summary>Use Cipher Block Chaining (CBC).</summary>
		public const int ModeCbc = 0;
		/// <summary>Use Electronic Codebook (ECB).</summary>
		public const int ModeEcb = 1;
		/// <summary>Use Output Feedback (OFB).</summary>
		public const int ModeOfb = 2;
		/// <summary>Use Cipher Feedback (CFB).</summary>
		public const int ModeCfb = 3;
		/// <summary>Use Cipher Text Stealing (CTS).</summary>
		public const int ModeCts = 4;
		/// <summary>Use Byte Output Feedback (8OFB).</summary>
		public const int Mode8Ofb = 5;
		/// <summary>Use Byte Cipher Feedback (8CFB).</summary>
		public const int Mode8Cfb = 7;
		/// <summary>Use PKCS7 padding.</summary>
		public const int PaddingPkcs7 = 0;
		/// <summary>Use ZEROS, pad with zeros.</summary>
		public const int PaddingZeros = 1;
		/// <summary>Do not use padding.</summary>
		public const int PaddingNone = 2;
		/// <summary>Use ANSIX923 padding.</summary>
		public const int PaddingAnsiX923 = 3;
		/// <summary>Use ISO10126 padding.</summary>
		public const int PaddingIso10126 = 4;
		/// <summary>
		/// This field may stay null; NotifyStatus and NotifyProgress check it before each call.
		/// </summary>
		private CryptoEventSink listener;
		/// <summary>
		/// Every member except Dispose and SetListener dereferences this field. They need a
		/// successful constructor and must not be called after Dispose.
		/// </summary>
		private ProtocolSettings settings;

		public SymmetricCipherWrapper2() : this((CryptoEventSink)null)
		{
		}

		/// <summary>Initializes a new instance of the SymmetricCipherWrapper2 class using the specified listener.</summary>
		/// <param name="listener">The listener that receives events.</param>
		public SymmetricCipherWrapper2(CryptoEventSink listener)
		{
			// The field is cleared before creating the settings, so that a failure below leaves it
			// null and not half set.
			settings = null;
			this.listener = null;
			this.listener = listener;
			try
			{
				// The wrapper is passed twice, so the settings report events back through
				// NotifyStatus and NotifyProgress.
				settings = new ProtocolSettings(this, this);
				// 0 is ModeCbc, matching the documented default.
				settings.SetCipherMode(0);
				settings.ParseInteger("");
				// Empty arrays and strings are set so that the getters return empty values, not
				// nothing, before the caller sets them.
				settings.SetKeyMaterial(new byte[0]);
				settings.SetResult(new byte[0]);
				settings.SetKey(new byte[0]);
				settings.SetSalt("");
				settings.QueryProperty("");
				settings.SetOverwrite(false);
				// 0 is PaddingPkcs7, matching the documented default.
				settings.SetPaddingIndex(0);
				// An OpmlException from any step is swallowed, so the steps after the failing one
				// keep whatever the settings object started with.
				settings.SetBufferedMode(false);
			}
			catch (OpmlException)
			{
				// Ignore error
			}
		}

		/// <summary>Dispose of API component resources.</summary>
		public void Dispose()
		{
			// The null check makes a repeated Dispose call do nothing.
			if (settings != null)
			{
				settings.Dispose();
				settings = null;
			}
		}

		/// <summary>Registers a listener for events and messages.</summary>
		/// <param name="listener">The listener that receives events.</param>
		public void SetListener(CryptoEventSink listener)
		{
			this.listener = listener;
		}

		/// <summary>Gets the value of the mode property.</summary>
		/// <returns>One of the following Int32 values: 
		/// CBC    = 0      Cipher Block Chaining
		/// ECB    = 1      Electronic Codebook
		/// OFB    = 2      Output Feedback
		/// CFB    = 3      Cipher Feedback
		/// CTS    = 4      Cipher Text Stealing
		/// 8OFB   = 5      8-bit Output Feedback
		/// 8CFB   = 7      8-bit Cipher Feedback
		/// </returns>
		public int GetMode()
		{
			// The value comes back unchecked; GetModeName rejects unknown values.
			int mode = settings.ThrowPendingErrors();
			return mode;
		}

		/// <summary>Gets the name of the mode property.</summary>
		/// <returns>
		/// One of the following string values: 
		/// CBC    Cipher Block Chaining
		/// ECB    Electronic Codebook
		/// OFB    Output Feedback
		/// CFB    Cipher Feedback
		/// CTS    Cipher Text Stealing
		/// 8OFB   8-bit Output Feedback
		/// 8CFB   8-bit Cipher Feedback
		/// </returns>
		public string GetModeName()
		{
			try
			{
				int mode = this.GetMode();
				// There is no case 6, so a stored 6 is reported as invalid. Mode8Cfb is 7.
				switch (mode)
				{
				case ModeCbc:
					return "CBC";
				case ModeEcb:
					return "ECB";
				case ModeOfb:
					return "OFB";
				case ModeCfb:
					return "CFB";
				case ModeCts:
					return "CTS";
				case Mode8Ofb:
					return "8OFB";
				case Mode8Cfb:
					return "8CFB";
				}
				// This is thrown inside the try so that callers see it as CryptoWrapperException.
				throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", mode, "' is invalid.", 'ī', 'Ģ'));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the value of the mode property.</summary>
		/// <param name="mode"><para>
		/// One of the following Int32 values:
		/// 0 = CBC    Cipher Block Chaining
		/// 1 = ECB    Electronic Codebook
		/// 2 = OFB    Output Feedback
		/// 3 = CFB    Cipher Feedback
		/// 4 = CTS    Cipher Text Stealing
		/// 5 = 8OFB   8-bit Output Feedback
		/// 7 = 8CFB   8-bit Cipher Feedback
		/// Default is CBC.
		/// </para></param>
		public void SetMode(int mode)
		{
			try
			{
				settings.SetCipherMode(mode);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the value of the mode property by its name.</summary>
		/// <param name="name"><para>
		/// One of the following string values: 
		/// CBC    Cipher Block Chaining
		/// ECB    Electronic Codebook
		/// OFB    Output Feedback
		/// CFB    Cipher Feedback
		/// CTS    Cipher Text Stealing
		/// 8OFB   8-bit Output Feedback
		/// 8CFB   8-bit Cipher Feedback
		/// </para></param>
		public void SetModeName(string name)
		{
			try
			{
				if (name == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Lookup uses the normalized name. A non-string result is reported as invalid.
				object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 449, 407);
				if (normalized is string)
				{
					// The mode table is built once on first use and shared by all instances
					// through the static cache.
					if (EnumCache.TP == null)
					{
						Dictionary<string, int> values = new Dictionary<string, int>(7);
						values.Add("CBC", 0);
						values.Add("ECB", 1);
						values.Add("OFB", 2);
						values.Add("CFB", 3);
						values.Add("CTS", 4);
						values.Add("8OFB", 5);
						// In this table 8CFB is held as index 6, not as the constant 7; the call
						// below maps it.
						values.Add("8CFB", 6);
						EnumCache.TP = values;
					}
					int index;
					if (EnumCache.TP.TryGetValue((string)normalized, out index))
					{
						// Index 6 becomes Mode8Cfb (7); every other index is already the public
						// constant. For example, "CFB" gives 3 and "8CFB" gives 7.
						SetMode(index == 6 ? Mode8Cfb : index);
						return;
					}
				}
				// The error message quotes the caller's original text.
				throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", name, "' is invalid.", 'Ĉ', 292));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public string GetDescription()
		{
			return settings.GetTimeout2();
		}

		public void SetDescription(string description)
		{
			try
			{
				settings.ParseInteger(description);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Gets the value of the key property.</summary>
		/// <returns>The key.</returns>
		public byte[] GetKey()
		{
			return settings.GetKeyMaterial();
		}

		/// <summary>Sets the value of the key property.</summary>
		/// <param name="key">The key bytes.</param>
		public void SetKey(byte[] key)
		{
			try
			{
				// A null key is passed through unchanged.
				settings.SetKeyMaterial(key);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the value of the key property from a part of an array.</summary>
		/// <param name="buffer">The array that holds the key.</param>
		/// <param name="offset">The zero-based position in the array at which the key begins.</param>
		/// <param name="count">The number of bytes to take from the array.</param>
		public void SetKeySegment(byte[] buffer, int offset, int count)
		{
			try
			{
				// BufferHelper.F copies count bytes from offset, for example offset 0 and count 32
				// takes buffer[0..31].
				settings.SetKeyMaterial(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the value of the key property from a string.</summary>
		/// <param name="text">The key text.</param>
		public void SetKeyText(string text)
		{
			try
			{
				// The key bytes depend on the settings' current charset at the time of the call.
				settings.SetKeyMaterial(TextBytes.F(text, settings.GetCharset()));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Gets the value of the iv property.</summary>
		/// <returns>The iv.</returns>
		public byte[] GetIv()
		{
			return settings.GetResult();
		}

		/// <summary>Sets the value of the iv property.</summary>
		/// <param name="iv">The iv bytes.</param>
		public void SetIv(byte[] iv)
		{
			try
			{
				settings.SetResult(iv);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the value of the iv property from a part of an array.</summary>
		/// <param name="buffer">The array that holds the iv.</param>
		/// <param name="offset">The zero-based position in the array at which the iv begins.</param>
		/// <param name="count">The number of bytes to take from the array.</param>
		public void SetIvSegment(byte[] buffer, int offset, int count)
		{
			try
			{
				settings.SetResult(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the value of the iv property from a string.</summary>
		/// <param name="text">The iv text.</param>
		public void SetIvText(string text)
		{
			try
			{
				// The IV text is encoded with the same charset as SetKeyText.
				settings.SetResult(TextBytes.F(text, settings.GetCharset()));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public byte[] GetBuffer()
		{
			return settings.GetKey();
		}

		public void SetBuffer(byte[] buffer)
		{
			try
			{
				settings.SetKey(buffer);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <param name="buffer">The array that holds the value.</param>
		/// <param name="offset">The zero-based position in the array at which the value begins.</param>
		/// <param name="count">The number of bytes to take from the array.</param>
		public void SetBufferSegment(byte[] buffer, int offset, int count)
		{
			try
			{
				settings.SetKey(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetBufferText(string text)
		{
			try
			{
				settings.SetKey(TextBytes.F(text, settings.GetCharset()));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public string GetLabel()
		{
			return settings.GetSalt();
		}

		public void SetLabel(string label)
		{
			try
			{
				settings.SetSalt(label);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public string GetNonce()
		{
			return settings.GetOutputFileName();
		}

		public void SetNonce(string nonce)
		{
			try
			{
				settings.QueryProperty(nonce);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public byte[] GetMac()
		{
			return settings.GetIvBytes();
		}

		public bool IsComplete()
		{
			return settings.GetOverwrite();
		}

		public void SetAutoFlush(bool autoFlush)
		{
			try
			{
				settings.SetOverwrite(autoFlush);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Gets the value of the padding property.</summary>
		/// <returns>One of the following Int32 values: 
		/// PKCS7                 = 0 Use PKCS7
		/// ZEROS                 = 1 Use ZEROS
		/// NONE                  = 2 Do not use padding
		/// ANSIX923              = 3 Use ANSIX923
		/// ISO10126              = 4 Use ISO10126
		/// </returns>
		public int GetPaddingMode()
		{
			return settings.GetPaddingIndex();
		}

		/// <summary>Gets the name of the padding property.</summary>
		/// <returns>One of the following string values: 
		/// PKCS7                 = Use PKCS7
		/// ZEROS                 = Use ZEROS
		/// NONE                  = Do not use padding
		/// ANSIX923              = Use ANSIX923
		/// ISO10126              = Use ISO10126
		/// </returns>
		public string GetPaddingName()
		{
			try
			{
				int padding = this.GetPaddingMode();
				switch (padding)
				{
				case PaddingPkcs7:
					return "PKCS7";
				case PaddingZeros:
					return "ZEROS";
				case PaddingNone:
					return "NONE";
				case PaddingAnsiX923:
					return "ANSIX923";
				case PaddingIso10126:
					return "ISO10126";
				}
				throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", padding, "' is invalid.", 'ǒ', 'Ǜ'));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the value of the padding property.</summary>
		/// <param name="padding"><para>
		/// One of the following Int32 values: 
		/// PKCS7  = 0 Use PKCS7
		/// ZEROS  = 1 Use ZEROS
		/// NONE   = 2 Do not use padding
		/// ANSIX923 = 3 Use ANSIX923
		/// ISO10126 = 4 Use ISO10126
		/// Default is PKCS7.
		/// </para></param>
		public void SetPaddingMode(int padding)
		{
			try
			{
				settings.SetPaddingIndex(padding);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the value of the padding property by its name.</summary>
		/// <param name="name"><para>
		/// One of the following string values: 
		/// PKCS7  = Use PKCS7
		/// ZEROS  = Use ZEROS
		/// NONE   = Do not use padding
		/// ANSIX923 = Use ANSIX923
		/// ISO10126 = Use ISO10126
		/// </para></param>
		public void SetPaddingName(string name)
		{
			try
			{
				if (name == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// The name is normalized before the comparisons below, and they are tried in
				// order; the first match wins.
				object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 316, 362);
				if (normalized is string)
				{
					// Each match sets the numeric padding constant directly, so the same checks
					// run as for SetPaddingMode.
					if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "PKCS7", 562, 588))
					{
						SetPaddingMode(0);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "ZEROS", 97, 31))
					{
						SetPaddingMode(1);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "NONE", 716, 690))
					{
						SetPaddingMode(2);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "ANSIX923", 571, 581))
					{
						SetPaddingMode(3);
						return;
					}
					if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)normalized, "ISO10126", 271, 369))
					{
						SetPaddingMode(4);
						return;
					}
				}
				// Unlike the other name setters, this builds its message by plain concatenation.
				throw new OpmlException("The Enum string value '" + name + "' is invalid.");
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public bool IsReady()
		{
			return settings.GetBufferedMode();
		}

		public void SetReady(bool ready)
		{
			try
			{
				settings.SetBufferedMode(ready);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Returns the output as a string in the specified encoding.</summary>
		/// <param name="encoding">The encoding of the returned string.</param>
		/// <returns>The output in the specified encoding.</returns>
		public string ConvertText(string encoding)
		{
			try
			{
				// The cast to SessionBase selects that type's QueryProperty; the plain call would
				// reach SetNonce's setter of the same name. A non-string result comes back as
				// null.
				object result = ((SessionBase)settings).QueryProperty(encoding);
				return result as string;
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public void Flush()
		{
			try
			{
				settings.DecryptStream();
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <param name="input">The input bytes.</param>
		/// <param name="decrypt">Whether to decrypt.</param>
		public byte[] TransformBlock(byte[] input, bool decrypt)
		{
			try
			{
				// decrypt picks the direction for this block.
				object result = settings.DecryptBytes(input, decrypt);
				return result as byte[];
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public void Close()
		{
			try
			{
				settings.EncryptStream();
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <param name="input">The input bytes.</param>
		/// <param name="decrypt">Whether to decrypt.</param>
		public byte[] TransformFinalBlock(byte[] input, bool decrypt)
		{
			try
			{
				// The direction is chosen the same way as in TransformBlock.
				object result = settings.EncryptBytes(input, decrypt);
				return result as byte[];
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public void Begin()
		{
			try
			{
				settings.ResetSession();
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the input stream.</summary>
		/// <param name="input">The input stream.</param>
		public void EncryptStream(Stream input)
		{
			try
			{
				// The input must be a StreamAdapter. Any other Stream throws InvalidCastException,
				// which escapes without being wrapped.
				settings.SetInputStream((StreamAdapter)input);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the output stream.</summary>
		/// <param name="output">The output stream.</param>
		public void DecryptStream(Stream output)
		{
			try
			{
				// The output stream has the same StreamAdapter requirement as the input stream.
				settings.SetOutputStreamTarget((StreamAdapter)output);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Passes a status event to the listener.</summary>
		/// <param name="code">The event code.</param>
		/// <param name="message">The event message.</param>
		public virtual void NotifyStatus(int code, string message)
		{
			// With no listener, status events are dropped.
			if (this.listener != null)
			{
				this.listener.OnStatus(code, message);
			}
		}

		/// <summary>Passes a progress event to the listener.</summary>
		/// <param name="elapsed">The elapsed amount.</param>
		/// <param name="percentDone">Percent completed.</param>
		public virtual void NotifyProgress(long elapsed, int percentDone)
		{
			// With no listener, progress events are dropped.
			if (this.listener != null)
			{
				this.listener.OnProgress(elapsed, percentDone);
			}
		}
	}
	/// <summary>Base class for crypto event listeners.</summary>
	public abstract class CryptoEventListenerBase : CryptoEventListener
	{
		protected CryptoEventListenerBase()
		{
		}

		/// <summary>Handles informational events.</summary>
		/// <param name="code">The event code.</param>
		/// <param name="message">The event message.</param>
		public virtual void OnInfo(int code, string message)
		{
		}

		/// <summary>Handles a completed item.</summary>
		public virtual void OnItemCompleted(string source, string message, int value)
		{
		}

		/// <summary>Handles a warning.</summary>
		/// <param name="source">The source of the event.</param>
		/// <param name="message">The event message.</param>
		public virtual void OnWarning(string source, string message)
		{
		}
	}
}
