using System;
using System.Windows.Forms;
using System.Web;
using System.Data.Common;
using System.IO;

namespace Asn1Codec {
	using System.Security.Cryptography;
	using MelmeTro;


	/// Implements the <see cref="CipherEventsBase"/>.
	public abstract class CipherEventsBase : ICipherListener {
		void ICipherListener.OnError(int code, string message) { this.OnStatus(code, message); }
		/// Called when a status notification is raised. The default behavior does nothing.
		/// <param name="code" />
		/// <param name="message" />
		public virtual void OnStatus(int code, string message)  {

		} // void

		/// Called when a progress notification is raised. The default behavior does nothing.
		/// <param name="count" />
		/// <param name="percent" />
		public virtual void OnProgress(long count, int percent)  {

		} // void
	} // CipherEventsBase

	/// <summary>
	/// TEA symmetric cryptographic algorithm.
	/// </summary>
	public partial class BlockCipher3 : CipherBase5,  IBlockCipher2, IDisposable {
		/// Constant <code>XXTEA(0)</code> representing the TEA symmetric cryptographic algorithm.
		public const int Xxtea = 0;
		/// Constant <code>XTEA(1)</code> representing the TEA symmetric cryptographic algorithm.
		public const int Xtea = 1;
		/// Constant <code>TEA(2)</code> representing the TEA symmetric cryptographic algorithm.
		public const int Tea = 2;
		/// Constant <code>CBC(0)</code> representing the TEA cipher mode to operate in.
		public const int CbcMode = 0;
		/// Constant <code>ECB(1)</code> representing the TEA cipher mode to operate in.
		public const int EcbMode = 1;
		/// Constant <code>OFB(2)</code> representing the TEA cipher mode to operate in.
		public const int OfbMode = 2;
		/// Constant <code>CFB(3)</code> representing the TEA cipher mode to operate in.
		public const int CfbMode = 3;
		/// Constant <code>CTS(4)</code> representing the TEA cipher mode to operate in.
		public const int CtsMode = 4;
		/// Constant <code>8OFB(5)</code> representing the TEA cipher mode to operate in.
		public const int Ofb8Mode = 5;
		/// Constant <code>8CFB(7)</code> representing the TEA cipher mode to operate in.
		public const int Cfb8Mode = 7;
		/// Constant <code>PKCS7(0)</code> representing the TEA padding scheme to apply.
		public const int Pkcs7Padding = 0;
		/// Constant <code>ZEROS(1)</code> representing the TEA padding scheme to apply.
		public const int ZerosPadding = 1;
		/// Constant <code>NONE(2)</code> representing the TEA padding scheme to apply.
		public const int NoPadding = 2;
		/// Constant <code>ANSIX923(3)</code> representing the TEA padding scheme to apply.
		public const int Ansix923Padding = 3;
		/// Constant <code>ISO10126(4)</code> representing the TEA padding scheme to apply.
		public const int Iso10126Padding = 4;
		/// Private variable for the internal cipher processor instance.
		private IntValue processor = null;
		/// Private variable for the custom user callback instance.
		private ICipherListener listener = null;

		/// Default constructor.
		public BlockCipher3() :this(null) {}

		/// Constructor with arguments.
		/// <param name="e">The<code>TEA</code>instance's user callback. If <code>null</code>, the instance will not be able to pass the current progress back to the caller.</param>
		public BlockCipher3(ICipherListener e) : base() {
			// The callback is stored before the processor is built, because the processor receives
			// this instance as its owner and notifications routed back through NotifyStatus or
			// NotifyProgress read this field.
			this.listener = e;
			// Every setting is put to a neutral start: zero for the numeric ids, empty arrays for
			// key, initialization vector and data, empty strings for the text values, and false
			// for both flags. Any OpmlException is swallowed so the constructor never fails from
			// these calls. If one call throws, the calls after it are skipped and those settings
			// keep whatever the processor holds.
			try {
				// This instance is passed twice to the processor's constructor. Any later calls on
				// the processor rely on this object staying alive.
				this.processor = new IntValue(this, this);
				this.processor.SetValue(0);
				this.processor.SetCipherMode(0);
				this.processor.ParseInteger("");
				this.processor.SetKeyMaterial(new byte[0]);
				this.processor.SetResult(new byte[0]);
				this.processor.SetKey(new byte[0]);
				this.processor.SetSalt("");
				this.processor.QueryProperty("");
				this.processor.SetOverwrite(false);
				this.processor.SetPaddingIndex(0);
				this.processor.SetBufferedMode(false);
			} catch (OpmlException) {}
		}

		/// Releases the internal cipher processor.
		/// <returns>void</returns>
		public void Dispose() {
			// Dispose can be called more than once: after the first call the field is null and
			// later calls do nothing. Any other member used after Dispose dereferences the null
			// field and throws NullReferenceException, which the OpmlException handlers do not
			// catch.
			if (this.processor != null) {
				this.processor.Dispose();
				this.processor = null;
			}
		} // void


		/// Sets the <code>TEA</code> instance's user callback. If <code>null</code>, the instance will not be able to pass the current progress back to the caller.
		/// <returns>void</returns>
		/// <param name="e">The new event callback for the <code>TEA</code> instance, or <code>null</code>.</param>
		public void SetListener(ICipherListener e) {
			// The callback can be replaced or cleared at any time. Passing null stops all
			// notifications, because NotifyStatus and NotifyProgress check for null first.
			this.listener = e;
		} // void


    	/// Gets the algorithm.
    	/// <returns>Returns the algorithm.</returns>
    	public int GetAlgorithmId() {
			return this.processor.GetKeyMaterial();
			
    	}

		/// Gets the algorithm.
		/// <returns>Returns the algorithm.</returns>
		public string GetAlgorithmName() {
			// Ids outside 0 to 2 throw inside the try and come out wrapped as
			// CryptoWrapperException, so callers only ever see the wrapper type.
			try {
				int e = this.GetAlgorithmId();
				switch (e) {
					case 0 : return "XXTEA";
					case 1 : return "XTEA";
					case 2 : return "TEA";
					default: throw new OpmlException("The Enum value '" + e + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new CryptoWrapperException(e);
			}
		} // string


        /// Sets the algorithm.
        /// <returns>void.</returns>
        /// <param name="e">XXTEA(0).</param>
        public void SetAlgorithm(int e) {
			try {
				this.processor.SetValue(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void


    	/// Sets the algorithm.
    	/// <returns>void.</returns>
    	/// <param name="e">XXTEA.</param>
    	public void SetAlgorithmName(string e) {
			// A null name is rejected with an explicit OpmlException rather than letting ToUpper
			// throw NullReferenceException, so callers always get a CryptoWrapperException.
			try {
				if (e == null) throw new OpmlException("The Enum string value can't be null.");
				// ToUpper uses the current culture, so matching is case-insensitive. For example,
				// "xtea" and "Xtea" both select Xtea (1).
				var temp = e.ToUpper();
				if (temp != null) {
					if (temp == "XXTEA".ToUpper()) {
						this.SetAlgorithm(BlockCipher3.Xxtea);
					} else if (temp == "XTEA".ToUpper()) {
						this.SetAlgorithm(BlockCipher3.Xtea);
					} else if (temp == "TEA".ToUpper()) {
						this.SetAlgorithm(BlockCipher3.Tea);
					} else {
						throw new OpmlException("The Enum string value '" + e + "' is invalid.");
					}
				} else {
					throw new OpmlException("The Enum string value '" + e + "' is invalid.");
				}
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void


    	/// Gets the cipher mode.
    	/// <returns>Returns the cipher mode (<code>CBC</code>,<code>OFB</code>,<code>CFB</code>,<code>CTS</code>,<code>8OFB</code>,<code>8CFB</code>,<code>ECB</code>).</returns>
    	public int GetModeId() {
			return this.processor.ThrowPendingErrors();
			
    	}

    	/// Gets the cipher mode.
    	/// <returns>Returns the cipher mode (<code>CBC</code>,<code>OFB</code>,<code>CFB</code>,<code>CTS</code>,<code>8OFB</code>,<code>8CFB</code>,<code>ECB</code>).</returns>
    	public string GetModeName() {
			// Value 6 has no name, so a stored mode of 6, or of anything above 7, falls to the
			// default and throws. The ids are not contiguous: 8CFB is 7, not 6.
			try {
				int e = this.GetModeId();
				switch (e) {
					case 0 : return "CBC";
					case 1 : return "ECB";
					case 2 : return "OFB";
					case 3 : return "CFB";
					case 4 : return "CTS";
					case 5 : return "8OFB";
					case 7 : return "8CFB";
					default: throw new OpmlException("The Enum value '" + e + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new CryptoWrapperException(e);
			}
		} // string


        /// Sets the cipher mode.
        /// <returns>void.</returns>
        /// <param name="e">CBC(0).</param>
        public void SetMode(int e) {
			try {
				this.processor.SetCipherMode(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void


    	/// Sets the cipher mode.
    	/// <returns>void.</returns>
    	/// <param name="e">CBC.</param>
    	public void SetModeName(string e) {
			try {
				if (e == null) throw new OpmlException("The Enum string value can't be null.");
				// ToUpper uses the current culture, but none of the mode names contain a letter
				// whose upper case differs by culture. For example, "8cfb" maps to Cfb8Mode (7).
				var temp = e.ToUpper();
				switch (temp) {
					case "CBC": this.SetMode(BlockCipher3.CbcMode); break;
					case "ECB": this.SetMode(BlockCipher3.EcbMode); break;
					case "OFB": this.SetMode(BlockCipher3.OfbMode); break;
					case "CFB": this.SetMode(BlockCipher3.CfbMode); break;
					case "CTS": this.SetMode(BlockCipher3.CtsMode); break;
					case "8OFB": this.SetMode(BlockCipher3.Ofb8Mode); break;
					case "8CFB": this.SetMode(BlockCipher3.Cfb8Mode); break;
					default: throw new OpmlException("The Enum string value '" + e + "' is invalid.");
				}
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void


		/// Gets the encryption key.
		/// <returns>Returns the encryption key.</returns>
		public string GetKeyText() {
			// The "as" cast yields null instead of throwing when the stored value is not a string.
			string e = this.processor.GetTimeout2() as string;
			return e;
		} // string

		    /// Sets the encryption key.
		    /// <returns>void.</returns>
		    /// <param name="e">System.String e</param>
		    public void SetKeyText(string e) {
			try {
				this.processor.ParseInteger(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Gets the encryption key.
		/// <returns>Returns the encryption key.</returns>
		public byte[] GetKeyBytes() {
			// This explicit cast throws InvalidCastException if the processor is not a
			// CryptoStreamProcessor. That exception is not an OpmlException, so it is not wrapped
			// here.
			byte[] e = ((CryptoStreamProcessor)this.processor).GetKeyMaterial() as byte[];
			return e;
		} // byte[]


		/// Sets the encryption key.
		/// <returns>void.</returns>
		/// <param name="e">The encryption key as a <code>byte[]</code>.</param>
		public void SetKeyBytes(byte[] e) {
			try {
				this.processor.SetKeyMaterial(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Sets the encryption key.
		/// <returns>void.</returns>
		/// <param name="e">The encryption key as a <code>byte[]</code>.</param>
		/// <param name="k">Start index in the <code>byte[]</code>.</param>
		/// <param name="s">Length of the <code>byte[]</code> to use as the encryption key.</param>
		public void SetKeySegment(byte[] e, int k, int s) {
			try {
				// The slice starts at index k and runs for s bytes. For example, k = 2 and s = 16
				// on a 20-byte array takes bytes 2 through 17 as the key.
				this.processor.SetKeyMaterial(BufferHelper.F(e, k, s));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		    /// Sets the encryption key.
		    /// <returns>void.</returns>
		    /// <param name="e">System.String e</param>
		    public void SetKeyFromText(string e) {
			try {
				// The text is turned into bytes with the charset that is current at the moment of
				// the call. If the charset is changed afterwards, this key is not converted again,
				// so set the charset first.
				this.processor.SetKeyMaterial(TextBytes.F(e, this.processor.GetCharset()));
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Gets the initialization vector.
		/// <returns>Returns the initialization vector.</returns>
		public byte[] GetInitVector() {
			// The "as" cast returns null rather than throwing if the stored value is not a byte
			// array.
			byte[] e = this.processor.GetResult() as byte[];
			return e;
		} // byte[]


		/// Sets the initialization vector.
		/// <returns>void.</returns>
		/// <param name="e">The initialization vector as a <code>byte[]</code>.</param>
		public void SetInitVector(byte[] e) {
			try {
				this.processor.SetResult(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Sets the initialization vector.
		/// <returns>void.</returns>
		/// <param name="e">The initialization vector as a <code>byte[]</code>.</param>
		/// <param name="k">Start index in the <code>byte[]</code>.</param>
		/// <param name="s">Length of the <code>byte[]</code> to use as the initialization vector.</param>
		public void SetInitVectorSegment(byte[] e, int k, int s) {
			try {
				// Same slicing rule as the key: start index k, length s.
				this.processor.SetResult(BufferHelper.F(e, k, s));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		    /// Sets the initialization vector.
		    /// <returns>void.</returns>
		    /// <param name="e">System.String e</param>
		    public void SetInitVectorFromText(string e) {
			try {
				// The bytes depend on the charset current at call time, as with SetKeyFromText.
				this.processor.SetResult(TextBytes.F(e, this.processor.GetCharset()));
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Gets the input data.
		/// <returns>Returns the input data.</returns>
		public byte[] GetDataBytes() {
			return this.processor.GetKey() as byte[];
		} // byte[]


		/// Sets the input data.
		/// <returns>void.</returns>
		/// <param name="e">The input data as a <code>byte[]</code>.</param>
		public void SetDataBytes(byte[] e) {
			try {
				this.processor.SetKey(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Sets the input data.
		/// <returns>void.</returns>
		/// <param name="e">The input data as a <code>byte[]</code>.</param>
		/// <param name="k">Start index in the <code>byte[]</code>.</param>
		/// <param name="s">Length of the <code>byte[]</code> to use as the input data.</param>
		public void SetDataSegment(byte[] e, int k, int s) {
			try {
				this.processor.SetKey(BufferHelper.F(e, k, s));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		    /// Sets the input data.
		    /// <returns>void.</returns>
		    /// <param name="e">System.String e</param>
		    public void SetDataFromText(string e) {
			try {
				// The bytes depend on the charset current at call time, as with SetKeyFromText.
				this.processor.SetKey(TextBytes.F(e, this.processor.GetCharset()));
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Gets the data as text.
		/// <returns>Returns the data as text.</returns>
		public string GetDataText() {
			return this.processor.GetSalt() as string;
		} // string

		    /// Sets the header text.
		    /// <returns>void.</returns>
		    /// <param name="e">System.String e</param>
		    public void SetHeaderText(string e) {
			try {
				this.processor.SetSalt(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

    	/// Gets the header text.
    	/// <returns>Returns a <code>System.String</code> value containing the header text.</returns>
    	public string GetHeaderText() {
			return this.processor.GetOutputFileName() as string;
    	}

		    /// Sets the footer text.
		    /// <returns>void.</returns>
		    /// <param name="e">A <code>System.String</code> value containing the footer text.</param>
		    public void SetFooterText(string e) {
			try {
				this.processor.QueryProperty(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Gets the result.
		/// <returns>Returns the result.</returns>
		public byte[] GetResultBytes() {
			return this.processor.GetIvBytes() as byte[];
		} // byte[]


    	/// Gets whether the output is Base64 encoded.
    	/// <returns>Returns whether the output is Base64 encoded.</returns>
    	public bool IsBase64Output() {
			// The value starts as false from the constructor unless changed.
			bool e = this.processor.GetOverwrite();
			return e;
			
    	}

    	/// Sets whether the output is Base64 encoded.
    	/// <returns>void.</returns>
    	/// <param name="e">TRUE, FALSE.</param>
    	public void SetBase64Output(bool e) {
			try {
				this.processor.SetOverwrite(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void


    	/// Gets the padding scheme.
    	/// <returns>Returns the padding scheme (<code>PKCS7</code>,<code>ZEROS</code>,<code>NONE</code>,<code>ANSIX923</code>,<code>ISO10126</code>).</returns>
    	public int GetPaddingId() {
			return this.processor.GetPaddingIndex();
			
    	}

    	/// Gets the padding scheme.
    	/// <returns>Returns the padding scheme (<code>PKCS7</code>,<code>ZEROS</code>,<code>NONE</code>,<code>ANSIX923</code>,<code>ISO10126</code>).</returns>
    	public string GetPaddingName() {
			try {
				// Ids 0 to 4 are the only named padding values. Anything else throws and is
				// wrapped as CryptoWrapperException.
				int e = this.GetPaddingId();
				switch (e) {
					case 0 : return "PKCS7";
					case 1 : return "ZEROS";
					case 2 : return "NONE";
					case 3 : return "ANSIX923";
					case 4 : return "ISO10126";
					default: throw new OpmlException("The Enum value '" + e + "' is invalid.");
				}
			} catch (OpmlException e) {
				throw new CryptoWrapperException(e);
			}
		} // string


    	/// Sets the padding scheme.
    	/// <returns>void.</returns>
    	/// <param name="e">PKCS7(0).</param>
    	public void SetPadding(int e) {
			try {
				this.processor.SetPaddingIndex(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Sets the padding scheme.
		/// <returns>void.</returns>
		/// <param name="e">PKCS7.</param>
		public void SetPaddingName(string e) {
			try {
				if (e == null) throw new OpmlException("The Enum string value can't be null.");
				// ToUpper uses the current culture, and several padding names contain the letter
				// I. Under a culture whose upper-case form of "i" differs from "I", a lower-case
				// name such as "iso10126" will not match and is rejected.
				var temp = e.ToUpper();
				if (temp != null) {
					if (temp == "PKCS7".ToUpper()) {
						this.SetPadding(BlockCipher3.Pkcs7Padding);
					} else if (temp == "ZEROS".ToUpper()) {
						this.SetPadding(BlockCipher3.ZerosPadding);
					} else if (temp == "NONE".ToUpper()) {
						this.SetPadding(BlockCipher3.NoPadding);
					} else if (temp == "ANSIX923".ToUpper()) {
						this.SetPadding(BlockCipher3.Ansix923Padding);
					} else if (temp == "ISO10126".ToUpper()) {
						this.SetPadding(BlockCipher3.Iso10126Padding);
					} else {
						throw new OpmlException("The Enum string value '" + e + "' is invalid.");
					}
				} else {
					throw new OpmlException("The Enum string value '" + e + "' is invalid.");
				}
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

    	/// Gets whether stream mode is enabled.
    	/// <returns>Returns whether stream mode is enabled.</returns>
    	public bool IsStreamMode() {
			return this.processor.GetBufferedMode();
			
    	}

    	/// Sets whether stream mode is enabled.
    	/// <returns>void.</returns>
    	/// <param name="e">TRUE, FALSE.</param>
    	public void SetStreamMode(bool e) {
			try {
				this.processor.SetBufferedMode(e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void


		/// Transforms the input and returns the output.
		/// <returns>A <code>String</code> value containing the output.</returns>
		/// <param name="e">A <code>String</code> value containing the input.</param>
		public string ProcessText(string e) {
			try {
				// The explicit cast to SessionBase throws InvalidCastException if the processor is
				// not of that type. That exception escapes unwrapped.
				string k = ((SessionBase)this.processor).QueryProperty(e) as string;
				return k;
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // string

		/// Clears the current crypto operation.
		/// <returns>void</returns>
		public void ResetState() {
			try {
				this.processor.DecryptStream();
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Performs the encryption of the given data and updates the internal outgoing buffer - this method may be called multiple times until all data is consumed.
		/// <returns>An optionally-encrypted byte array representing the output off the cipher transform.</returns>
		/// <param name="e">An array value containing the input.</param>
		/// <param name="k">TRUE, FALSE</param>
		public byte[] EncryptBytes(byte[] e, bool k) {
			try {
				// The second argument is passed through unchanged. The "as" cast returns null if
				// the result is not a byte array.
				byte[] s = this.processor.DecryptBytes(e, k) as byte[];
				return s;
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // byte[]

		/// Performs the finish encryption of the temporary cipher input buffer - this method will clear the buffer, therefore, no more data may be consumed.
		/// <returns>void</returns>
		public void Finish() {
			try {
				this.processor.EncryptStream();
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Performs the decryption of the given data and updates the internal incoming buffer - this method may be called multiple times until all data is consumed.
		/// <returns>An optionally-decrypted byte array representing the output off the cipher transform.</returns>
		/// <param name="e">An array value containing the input.</param>
		/// <param name="k">TRUE, FALSE</param>
		public byte[] DecryptBytes(byte[] e, bool k) {
			try {
				// The second argument is passed through unchanged. The "as" cast returns null if
				// the result is not a byte array.
				byte[] s = this.processor.EncryptBytes(e, k) as byte[];
				return s;
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // byte[]

		/// Performs the finish decryption of the temporary cipher input buffer - this method will clear the buffer, therefore, no more data may be consumed.
		/// <returns>void</returns>
		public void Clear() {
			try {
				this.processor.ResetSession();
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void


		/// Perform the encryption of a given stream.
		/// <returns>void</returns>
		public void EncryptStream(Stream e) {
			try {
				// The explicit cast requires the passed Stream to be a StreamAdapter. Any other
				// Stream raises InvalidCastException, which is not wrapped as
				// CryptoWrapperException.
				this.processor.SetInputStream((StreamAdapter)e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Perform the decryption of a given stream.
		/// <returns>void</returns>
		public void DecryptStream(Stream e) {
			try {
				// The same cast rule applies: only a StreamAdapter is accepted, and other streams
				// fail with InvalidCastException.
				this.processor.SetOutputStreamTarget((StreamAdapter)e);
			} catch (OpmlException k) {
				throw new CryptoWrapperException(k);
			}
		} // void

		/// Passes a status notification to the user callback, if any.
		/// <param name="code" />
		/// <param name="message" />
		public virtual void NotifyStatus(int code, string message)  {
			// Without a listener, status notifications are dropped silently. Subclasses may
			// override this to intercept them.
			if (this.listener != null) this.listener.OnError(code, message);
		} // void

		/// Passes a progress notification to the user callback, if any.
		/// <param name="count" />
		/// <param name="percent" />
		public virtual void NotifyProgress(long count, int percent)  {
			// Without a listener, progress notifications are dropped silently. Subclasses may
			// override this to intercept them.
			if (this.listener != null) this.listener.OnProgress(count, percent);
		} // void
	} // class BlockCipher3

} // namespace Asn1Codec

namespace Asn1Codec {
	using System.Security.Cryptography;
	using MelmeTro;


	/// Implements the <see cref="CipherProgressBase"/>.
	public abstract class CipherProgressBase : ICipherSink {
		void ICipherSink.OnError(int code, string message) { this.OnStatusChanged(code, message); }
		void ICipherSink.OnProgress(long count, int percent) { this.OnProgressChanged(count, percent); }
		/// Called when a status notification is raised. The default behavior does nothing.
		/// <param name="code" />
		/// <param name="message" />
		public virtual void OnStatusChanged(int code, string message)  {

		} // void

		/// Called when a progress notification is raised. The default behavior does nothing.
		/// <param name="count" />
		/// <param name="percent" />
		public virtual void OnProgressChanged(long count, int percent)  {

		} // void
	} // CipherProgressBase

	/// <summary>
	/// Symmetric block cipher adapter.
	/// </summary>
	public class BlockCipherAdapter : CipherAdapterBase,  IBlockCipher2, IDisposable {
		/// Constant <code>CBC(0)</code> representing the cipher mode to operate in.
		public const int CbcMode = 0;
		/// Constant <code>ECB(1)</code> representing the cipher mode to operate in.
		public const int EcbMode = 1;
		/// Constant <code>OFB(2)</code> representing the cipher mode to operate in.
		public const int OfbMode = 2;
		/// Constant <code>CFB(3)</code> representing the cipher mode to operate in.
		public const int CfbMode = 3;
		/// Constant <code>CTS(4)</code> representing the cipher mode to operate in.
		public const int CtsMode = 4;
		/// Constant <code>8OFB(5)</code> representing the cipher mode to operate in.
		public const int Ofb8Mode = 5;
		/// Constant <code>8CFB(7)</code> representing the cipher mode to operate in.
		public const int Cfb8Mode = 7;
		/// Constant <code>PKCS7(0)</code> representing the padding scheme to use.
		public const int Pkcs7Padding = 0;
		/// Constant <code>ZEROS(1)</code> representing the padding scheme to use.
		public const int ZerosPadding = 1;
		/// Constant <code>NONE(2)</code> representing the padding scheme to use.
		public const int NoPadding = 2;
		/// Constant <code>ANSIX923(3)</code> representing the padding scheme to use.
		public const int Ansix923Padding = 3;
		/// Constant <code>ISO10126(4)</code> representing the padding scheme to use.
		public const int Iso10126Padding = 4;

		/// Private internal state holding the cipher session.
		private MelmeTro.OdataOps.WebEnd.WebEndState state;

		/// Private variable for the custom user callback instance.
		private ICipherSink listener = null;

		/// Default constructor.
		public BlockCipherAdapter() : this(null) {}

		/// Constructor with arguments.
		/// <param name="j">The instance's user callback. If <code>null</code>, the instance will not be able to pass the current progress back to the caller.</param>
		public BlockCipherAdapter(ICipherSink j) : base() {
			// The state object is created before the try block, so it is never null afterwards and
			// Dispose can read its Session without a null check on the state itself.
			this.state = new MelmeTro.OdataOps.WebEnd.WebEndState();
			// Session is set to null explicitly. If the ByteValue constructor throws, Session
			// stays null and Dispose skips it.
			this.state.Session = null;
			this.listener = j;
			// As in BlockCipher3, each setting is put to a neutral start and OpmlException is
			// swallowed. There is no algorithm id here, so the sequence starts at the cipher mode.
			// If one call throws, the settings after it are left unset.
			try {
				this.state.Session = new ByteValue(this, this);
				this.state.Session.SetCipherMode(0);
				this.state.Session.ParseInteger("");
				this.state.Session.SetKeyMaterial(new byte[0]);
				this.state.Session.SetResult(new byte[0]);
				this.state.Session.SetKey(new byte[0]);
				this.state.Session.SetSalt("");
				this.state.Session.QueryProperty("");
				this.state.Session.SetOverwrite(false);
				this.state.Session.SetPaddingIndex(0);
				this.state.Session.SetBufferedMode(false);
			} catch (OpmlException) {}
		}

		/// Releases the internal cipher session.
		/// <returns>void</returns>
		public void Dispose() {
			// Dispose can be called repeatedly. After it runs, the other members dereference the
			// null Session and throw NullReferenceException, which is not wrapped.
			if (this.state.Session != null) {
				this.state.Session.Dispose();
				this.state.Session = null;
			}
		} // void


		/// Sets the instance's user callback. If <code>null</code>, the instance will not be able to pass the current progress back to the caller.
		/// <returns>void</returns>
		/// <param name="j">The new event callback for the instance, or <code>null</code>.</param>
		public void SetListener(ICipherSink j) {
			// The callback can be swapped or cleared at any time. Null disables notifications.
			this.listener = j;
		} // void


		/// Gets the cipher mode.
		/// <returns>Returns the cipher mode (<code>CBC</code>,<code>OFB</code>,<code>CFB</code>,<code>CTS</code>,<code>8OFB</code>,<code>8CFB</code>,<code>ECB</code>).</returns>
		public int GetModeId() {
			return this.state.Session.ThrowPendingErrors();
		} // int


		/// Gets the cipher mode.
		/// <returns>Returns the cipher mode (<code>CBC</code>,<code>OFB</code>,<code>CFB</code>,<code>CTS</code>,<code>8OFB</code>,<code>8CFB</code>,<code>ECB</code>).</returns>
		public string GetModeName() {
			try {
				int j = this.GetModeId();
				// Mode ids skip 6. Values 6 and above 7 throw and are wrapped as
				// CryptoWrapperException.
				switch (j) {
					case 0 : return "CBC";
					case 1 : return "ECB";
					case 2 : return "OFB";
					case 3 : return "CFB";
					case 4 : return "CTS";
					case 5 : return "8OFB";
					case 7 : return "8CFB";
					default: throw new OpmlException("The Enum value '" + j + "' is invalid.");
				}
			} catch (OpmlException j) {
				throw new CryptoWrapperException(j);
			}
		} // string


		/// Sets the cipher mode.
		/// <returns>void</returns>
		/// <param name="j">CBC</param>
		public void SetMode(int j) {
			try {
				this.state.Session.SetCipherMode(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Sets the cipher mode.
		/// <returns>void</returns>
		/// <param name="j">CBC</param>
		public void SetModeName(string j) {
			try {
				if (j == null) throw new OpmlException("The Enum string value can't be null.");
				// Matching is case-insensitive under the current culture. No mode name contains a
				// culture-sensitive letter.
				var temp = j.ToUpper();
				switch (temp) {
					case "CBC": this.SetMode(BlockCipherAdapter.CbcMode); break;
					case "ECB": this.SetMode(BlockCipherAdapter.EcbMode); break;
					case "OFB": this.SetMode(BlockCipherAdapter.OfbMode); break;
					case "CFB": this.SetMode(BlockCipherAdapter.CfbMode); break;
					case "CTS": this.SetMode(BlockCipherAdapter.CtsMode); break;
					case "8OFB": this.SetMode(BlockCipherAdapter.Ofb8Mode); break;
					case "8CFB": this.SetMode(BlockCipherAdapter.Cfb8Mode); break;
					default: throw new OpmlException("The Enum string value '" + j + "' is invalid.");
				}
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets the encryption key.
		/// <returns>Returns the encryption key.</returns>
		public string GetKeyText() {
			// The "as" cast yields null instead of throwing when the stored value is not a string.
			string j = this.state.Session.GetTimeout2() as string;
			return j;
		} // string


		/// Sets the encryption key.
		/// <returns>void.</returns>
		/// <param name="j">System.String j</param>
		public void SetKeyText(string j) {
			try {
				this.state.Session.ParseInteger(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets the key.
		/// <returns>Returns the key as a <code>byte[]</code> value.</returns>
		public byte[] GetKeyBytes() {
			return this.state.Session.GetKeyMaterial() as byte[];
		} // byte[]


		/// Sets the key.
		/// <returns>void</returns>
		/// <param name="j">The key as a<code>byte[]</code>.</param>
		public void SetKeyBytes(byte[] j) {
			try {
				this.state.Session.SetKeyMaterial(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Sets the key.
		/// <returns>void</returns>
		/// <param name="j">The key as a<code>byte[]</code>.</param>
		/// <param name="n">The starting index to parse the key from.</param>
		/// <param name="o">The length in the byte array to parse the key from.</param>
		public void SetKeySegment(byte[] j, int n, int o) {
			try {
				// The slice starts at index n and runs for o bytes. For example, n = 0 and o = 8
				// takes the first 8 bytes.
				this.state.Session.SetKeyMaterial(BufferHelper.F(j, n, o));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Sets the key.
		/// <returns>void.</returns>
		/// <param name="j">System.String j</param>
		public void SetKeyFromText(string j) {
			try {
				// The charset is read at call time. Set it before supplying key text.
				this.state.Session.SetKeyMaterial(TextBytes.F(j, this.state.Session.GetCharset()));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets the initialization vector.
		/// <returns>Returns the initialization vector.</returns>
		public byte[] GetInitVector() {
			return this.state.Session.GetResult() as byte[];
		} // byte[]


		/// Sets the initialization vector.
		/// <returns>void</returns>
		/// <param name="j">The initialization vector as a <code>byte[]</code>.</param>
		public void SetInitVector(byte[] j) {
			try {
				this.state.Session.SetResult(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Sets the initialization vector.
		/// <returns>void</returns>
		/// <param name="j">The initialization vector as a <code>byte[]</code>.</param>
		/// <param name="n">The starting index to parse the initialization vector from.</param>
		/// <param name="o">The length in the byte array to parse the initialization vector from.</param>
		public void SetInitVectorSegment(byte[] j, int n, int o) {
			try {
				// Same slicing rule as SetKeySegment.
				this.state.Session.SetResult(BufferHelper.F(j, n, o));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Sets the initialization vector.
		/// <returns>void.</returns>
		/// <param name="j">System.String j</param>
		public void SetInitVectorFromText(string j) {
			try {
				// The charset is read at call time, so the resulting bytes depend on the order of
				// calls.
				this.state.Session.SetResult(TextBytes.F(j, this.state.Session.GetCharset()));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets the input data.
		/// <returns>Returns the input data.</returns>
		public byte[] GetDataBytes() {
			return this.state.Session.GetKey() as byte[];
		} // byte[]


		/// Sets the input data.
		/// <returns>void</returns>
		/// <param name="j">The input data as a <code>byte[]</code>.</param>
		public void SetDataBytes(byte[] j) {
			try {
				this.state.Session.SetKey(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Sets the input data.
		/// <returns>void</returns>
		/// <param name="j">The input data as a <code>byte[]</code>.</param>
		/// <param name="n">The starting index to parse the input data from.</param>
		/// <param name="o">The length in the byte array to parse the input data from.</param>
		public void SetDataSegment(byte[] j, int n, int o) {
			try {
				this.state.Session.SetKey(BufferHelper.F(j, n, o));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Sets the input data.
		/// <returns>void.</returns>
		/// <param name="j">System.String j</param>
		public void SetDataFromText(string j) {
			try {
				// The charset is read at call time, so the resulting bytes depend on the order of
				// calls.
				this.state.Session.SetKey(TextBytes.F(j, this.state.Session.GetCharset()));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets the data as text.
		/// <returns>Returns the data as text.</returns>
		public string GetDataText() {
			return this.state.Session.GetSalt() as string;
		} // string


		/// Sets the header text.
		/// <returns>void.</returns>
		/// <param name="j">System.String j</param>
		public void SetHeaderText(string j) {
			try {
				this.state.Session.SetSalt(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets the header text.
		/// <returns>Returns the header text.</returns>
		public string GetHeaderText() {
			return this.state.Session.GetOutputFileName();
		} // string


		/// Sets the footer text.
		/// <returns>void.</returns>
		/// <param name="j">System.String j</param>
		public void SetFooterText(string j) {
			try {
				this.state.Session.QueryProperty(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets the result.
		/// <returns>Returns the result.</returns>
		public byte[] GetResultBytes() {
			return this.state.Session.GetIvBytes() as byte[];
		} // byte[]


		/// Gets whether the output is Base64 encoded.
		/// <returns>Returns whether the output is Base64 encoded.</returns>
		public bool IsBase64Output() {
			return this.state.Session.GetOverwrite();
		} // bool


		/// Sets whether the output is Base64 encoded.
		/// <returns>void</returns>
		/// <param name="j">TRUE, FALSE</param>
		public void SetBase64Output(bool j) {
			try {
				this.state.Session.SetOverwrite(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets the padding type.
		/// <returns>Returns the padding scheme (<code>PKCS7</code>,<code>ZEROS</code>,<code>NONE</code>,<code>ANSIX923</code>,<code>ISO10126</code>).</returns>
		public int GetPaddingId() {
			return this.state.Session.GetPaddingIndex();
		} // int


		/// Gets the padding type.
		/// <returns>Returns the padding scheme (<code>PKCS7</code>,<code>ZEROS</code>,<code>NONE</code>,<code>ANSIX923</code>,<code>ISO10126</code>).</returns>
		public string GetPaddingName() {
			try {
				int j = this.GetPaddingId();
				// Only ids 0 to 4 have names. Others throw and are wrapped.
				switch (j) {
					case 0 : return "PKCS7";
					case 1 : return "ZEROS";
					case 2 : return "NONE";
					case 3 : return "ANSIX923";
					case 4 : return "ISO10126";
					default: throw new OpmlException("The Enum value '" + j + "' is invalid.");
				}
			} catch (OpmlException j) {
				throw new CryptoWrapperException(j);
			}
		} // string


		/// Sets the padding scheme.
		/// <returns>void.</returns>
		/// <param name="j">PKCS7(0).</param>
		public void SetPadding(int j) {
			try {
				this.state.Session.SetPaddingIndex(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Sets the padding scheme.
		/// <returns>void.</returns>
		/// <param name="j">System.String j</param>
		public void SetPaddingName(string j) {
			try {
				if (j == null) throw new OpmlException("The Enum string value can't be null.");
				// Culture-sensitive upper-casing means a lower-case name containing "i", such as
				// "ansix923", may fail to match under some cultures.
				var temp = j.ToUpper();
				if (temp != null) {
					if (temp == "PKCS7".ToUpper()) {
						this.SetPadding(BlockCipherAdapter.Pkcs7Padding);
					} else if (temp == "ZEROS".ToUpper()) {
						this.SetPadding(BlockCipherAdapter.ZerosPadding);
					} else if (temp == "NONE".ToUpper()) {
						this.SetPadding(BlockCipherAdapter.NoPadding);
					} else if (temp == "ANSIX923".ToUpper()) {
						this.SetPadding(BlockCipherAdapter.Ansix923Padding);
					} else if (temp == "ISO10126".ToUpper()) {
						this.SetPadding(BlockCipherAdapter.Iso10126Padding);
					} else {
						throw new OpmlException("The Enum string value '" + j + "' is invalid.");
					}
				} else {
					throw new OpmlException("The Enum string value '" + j + "' is invalid.");
				}
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Gets whether stream mode is enabled.
		/// <returns>Returns whether stream mode is enabled.</returns>
		public bool IsStreamMode() {
			return this.state.Session.GetBufferedMode();
		} // bool


		/// Sets whether stream mode is enabled.
		/// <returns>void.</returns>
		/// <param name="j">TRUE, FALSE</param>
		public void SetStreamMode(bool j) {
			try {
				this.state.Session.SetBufferedMode(j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Transforms the input and returns the output.
		/// <returns>A <code>String</code> value containing the output.</returns>
		/// <param name="j">A <code>String</code> value containing the input.</param>
		public string ProcessText(string j) {
			try {
				// The cast to SessionBase throws InvalidCastException, unwrapped, if the session
				// is not of that type.
				string n = ((SessionBase)this.state.Session).QueryProperty(j) as string;
				return n;
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // string


		/// Clears the current crypto operation.
		/// <returns>void</returns>
		public void ResetState() {
			try {
				this.state.Session.DecryptStream();
			} catch (OpmlException j) {
				throw new CryptoWrapperException(j);
			}
		} // void


		/// Encrypts the input and updates the rolling internal buffer - this method may be called multiple times until all the data to consume is done so.
		/// <returns>An optionally-encrypted byte array representing the output off the cipher transform.</returns>
		/// <param name="j">An array value containing the input.</param>
		/// <param name="n">TRUE, FALSE</param>
		public byte[] EncryptBytes(byte[] j, bool n) {
			try {
				// The flag is forwarded as given. A non-array result comes back as null.
				byte[] o = this.state.Session.DecryptBytes(j, n) as byte[];
				return o;
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // byte[]


		/// Performs the finish encryption of the temporary cipher input buffer - this method will clear the buffer, therefore, no more data may be consumed.
		/// <returns>void</returns>
		public void Finish() {
			try {
				this.state.Session.EncryptStream();
			} catch (OpmlException j) {
				throw new CryptoWrapperException(j);
			}
		} // void


		/// Performs the decryption of the given data and updates the internal incoming buffer - this method may be called multiple times until all data is consumed.
		/// <returns>An optionally-decrypted byte array representing the output off the cipher transform.</returns>
		/// <param name="j">An array value containing the input.</param>
		/// <param name="n">TRUE, FALSE</param>
		public byte[] DecryptBytes(byte[] j, bool n) {
			try {
				// The flag is forwarded as given. A non-array result comes back as null.
				byte[] o = this.state.Session.EncryptBytes(j, n) as byte[];
				return o;
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // byte[]


		/// Performs the finish decryption of the temporary cipher input buffer - this method will clear the buffer, therefore, no more data may be consumed.
		/// <returns>void</returns>
		public void Clear() {
			try {
				this.state.Session.ResetSession();
			} catch (OpmlException j) {
				throw new CryptoWrapperException(j);
			}
		} // void


		/// Perform the encryption of a given stream.
		/// <returns>void</returns>
		public void EncryptStream(Stream j) {
			try {
				// Only a StreamAdapter is accepted. Other Stream types fail with
				// InvalidCastException before any OpmlException handling applies.
				this.state.Session.SetInputStream((StreamAdapter)j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Perform the decryption of a given stream.
		/// <returns>void</returns>
		public void DecryptStream(Stream j) {
			try {
				// Only a StreamAdapter is accepted. Other Stream types fail with
				// InvalidCastException.
				this.state.Session.SetOutputStreamTarget((StreamAdapter)j);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		} // void


		/// Passes a status notification to the user callback, if any.
		/// <param name="code" />
		/// <param name="message" />
		public virtual void NotifyStatus(int code, string message)  {
			// Status notifications are dropped when no sink is set. Overrides can intercept them.
			if (this.listener != null) this.listener.OnError(code, message);
		} // void


		/// Passes a progress notification to the user callback, if any.
		/// <param name="count" />
		/// <param name="percent" />
		public virtual void NotifyProgress(long count, int percent)  {
			// Progress notifications are dropped when no sink is set. Overrides can intercept
			// them.
			if (this.listener != null) this.listener.OnProgress(count, percent);
		} // void

		/// <summary>
		/// Nested holder whose only member is a string-keyed table of IDataAccess entries. Nothing
		/// in BlockCipherAdapter creates or reads it.
		/// </summary>
		internal sealed class ProviderCache {
			internal TypedHashtable<string, EvdeFen.Sql.IDataAccess> Providers;
		} // ProviderCache
	} // BlockCipherAdapter


	/// <summary>
	/// Base class with empty virtual handlers, so a subclass overrides only the notifications it
	/// needs.
	/// </summary>
	public abstract class CipherStatusBase : CipherNotifierBase {
		void CipherNotifierBase.OnError(int code, string message) { this.OnStatusUpdate(code, message); }
		void CipherNotifierBase.OnProgress(long count, int percent) { this.OnProgressUpdate(count, percent); }
		/// Called when a status notification is raised. The default behavior does nothing.
		/// <returns>void</returns>
		/// <param name="code">The status code.</param>
		/// <param name="message">The status message.</param>
		public virtual void OnStatusUpdate(int code, string message)  {

		} // void

		/// Called when a progress notification is raised. The default behavior does nothing.
		/// <returns>void</returns>
		/// <param name="count">The processed count.</param>
		/// <param name="percent">The progress percentage.</param>
		public virtual void OnProgressUpdate(long count, int percent)  {

		} // void
	} // CipherStatusBase
} // namespace Asn1Codec
