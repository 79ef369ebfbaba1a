/*
 * Wraps one ElGamalCryptoTransform behind a flat get/set API and a few operations. Almost every
 * setter and operation forwards one call to that transform and rethrows its OpmlException as a
 * CryptoWrapperException, while the getters forward with no exception handling. Outbound members
 * act on the object returned by GetInputStream, Inbound members on the object returned by
 * GetRecipientKey. The Connect methods hand key material to SetKeyMaterial, and the Shutdown
 * methods hand it to SetRecipientKey. Errors that arrive through IErrorSink.OnError go to
 * NotifyListener and from there to the registered SessionListener, if one is set.
 */
using System;
using System.Security.Permissions;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Text;

namespace Asn1Codec {
	public partial class SecureClient : IErrorSink, IDisposable {
		/// <summary>
		/// Errors reported to this instance as an IErrorSink are not handled here; they are routed
		/// to NotifyListener.
		/// </summary>
		void IErrorSink.OnError(int et, string x) { this.NotifyListener(et, x); }
		/// <summary>
		/// The single transform that every member delegates to; the constructor creates it and
		/// Dispose clears it.
		/// </summary>
		private ElGamalCryptoTransform parentControl = null;
		
		/// <summary>
		/// Creates a client with no listener; one can be attached later with SetListener.
		/// </summary>
		public SecureClient() : this(null) {}
		
		public SecureClient(SessionListener pk){
			this.eventTarget = pk;
			// An OpmlException raised during these initial steps is swallowed, so construction
			// does not fail for that reason; if the transform's own constructor throws it,
			// parentControl stays null.
			try {
				this.parentControl = new ElGamalCryptoTransform(this, this);
				// Starts from empty output text, empty key bytes and empty input text, with both
				// flags false (IsConnected and IsSecure read them back).
				this.parentControl.SetOutputText("");
				this.parentControl.SetKeyBytes(new byte[]{});
				this.parentControl.SetInputText("");
				this.parentControl.SetOverwrite(false);
				this.parentControl.SetCloseInput(false);
			} catch (OpmlException) {
			}
		}
		
		/// <summary>
		/// Disposes the transform once; clearing the field makes a second Dispose call do nothing.
		/// </summary>
		public void Dispose() {
			if (this.parentControl != null) {
				this.parentControl.Dispose();
				this.parentControl = null;
			}
		}
		
		/// <summary>
		/// Target of NotifyListener; while it is null, events go nowhere.
		/// </summary>
		private SessionListener eventTarget = null;
		public void SetListener(SessionListener newvalue) {
			this.eventTarget = newvalue;
		}

		/// <summary>
		/// Returns the value from IsWindowsPlatform cast to string, so a non-null value of another
		/// type throws InvalidCastException; like the other getters, any exception from the
		/// transform propagates unchanged.
		/// </summary>
		public string GetText() {
			IEnumerable piValue = this.parentControl.IsWindowsPlatform();
			return (string)(piValue);
		}

		/// <summary>
		/// Stores the output text; an OpmlException is rethrown wrapped in CryptoWrapperException,
		/// the pattern each setter below repeats.
		/// </summary>
		public void SetText(string piValue) {
			try {
				this.parentControl.SetOutputText(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// Returns the key bytes exactly as the transform hands them back; no copy is made in this
		/// method.
		/// </summary>
		public byte[] GetBytes() {
			return this.parentControl.GetKeyBytes();
		}

		public void SetBytes(byte[] piValue) {
			try {
				this.parentControl.SetKeyBytes(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// The key bytes come from BufferHelper.Slice over value, start and len rather than from
		/// the whole array; every Segment setter below uses the same call.
		/// </summary>
		public void SetBytesSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.SetKeyBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>
		/// Encodes with the charset the transform reports through GetCharset, so the bytes follow
		/// its current charset; the result replaces the key bytes just as SetBytes would.
		/// </summary>
		public void SetEncodedText(String value) {
			try {
				this.parentControl.SetKeyBytes(TextBytes.GetBytes(value, this.parentControl.GetCharset()));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// Passes null key material, while ConnectDefault passes a default-constructed
		/// ElGamalKeyMaterial; SetKeyMaterial receives these as two distinct inputs.
		/// </summary>
		public void Connect() {
			try {
				this.parentControl.SetKeyMaterial(null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		public void ConnectDefault() {
			try {
				this.parentControl.SetKeyMaterial(new ElGamalKeyMaterial());
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		/// <summary>
		/// Each non-null array goes through EncryptingStream.CloneValue and is cast back to byte[];
		/// a null argument is passed to ElGamalKeyMaterial as null.
		/// </summary>
		public void ConnectWithKeys(byte[] piValue, byte[] piValue1, byte[] piValue2) {
			try {
				this.parentControl.SetKeyMaterial(new ElGamalKeyMaterial(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 1011, 948) : null, piValue1 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue1, 921, 990) : null, piValue2 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue2, 78, 9) : null));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v as OpmlException);
			}
		}

		/// <summary>
		/// Same handling as ConnectWithKeys, but builds the key material with the four-argument
		/// ElGamalKeyMaterial constructor.
		/// </summary>
		public void ConnectWithCredentials(byte[] piValue, byte[] piValue1, byte[] piValue2, byte[] piValue3) {
			try {
				this.parentControl.SetKeyMaterial(new ElGamalKeyMaterial(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 326, 257) : null, piValue1 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue1, 825, 894) : null, piValue2 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue2, 793, 862) : null, piValue3 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue3, 510, 441) : null));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v as OpmlException);
			}
		}
		
		/// <summary>
		/// Reads the W bytes of the outbound object; the cast to byte[] throws InvalidCastException
		/// if the value is another array type.
		/// </summary>
		public byte[] GetOutboundBuffer() {
			Array piValue = (Array)this.parentControl.GetInputStream().ExportWBytes();
			return (byte[])(piValue);
		}
		
		/// <summary>
		/// Null goes through as null, and any other array passes through CloneValue first, as in
		/// each whole-array Outbound and Inbound setter.
		/// </summary>
		public void SetOutboundBuffer(byte[] piValue) {
			try {
				this.parentControl.GetInputStream().SetWBytes(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 634, 573) : null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public void SetOutboundSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.GetInputStream().SetWBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>
		/// Converts with BufferHelper.ToBytes, and no charset is taken from the transform here,
		/// unlike in SetEncodedText.
		/// </summary>
		public void SetOutboundText(String value) {
			try {
				this.parentControl.GetInputStream().SetWBytes(BufferHelper.ToBytes(value));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public byte[] GetOutboundCopy() {
			Array piValue = (Array)this.parentControl.GetInputStream().ExportQBytes();
			return (byte[])(piValue);
		}
		
		/// <summary>
		/// Writes the Q bytes through SetQBytes, the same field GetOutboundCopy reads back through
		/// ExportQBytes.
		/// </summary>
		public void AppendOutboundBuffer(byte[] piValue) {
			try {
				this.parentControl.GetInputStream().SetQBytes(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 505, 446) : null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v as OpmlException);
			}
		}
		
		public void AppendOutboundSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.GetInputStream().SetQBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}

		public void AppendOutboundText(String value) {
			try {
				this.parentControl.GetInputStream().SetQBytes(BufferHelper.ToBytes(value));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		/// <summary>
		/// Goes through ExportPublicPem; SetOutboundLabel is its counterpart through
		/// ImportPublicPem.
		/// </summary>
		public string GetOutboundLabel() {
			return this.parentControl.GetInputStream().ExportPublicPem();
		}
		
		public void SetOutboundLabel(string piValue) {
			try {
				this.parentControl.GetInputStream().ImportPublicPem(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		/// <summary>
		/// The getter reads GetPassword, while the setter below calls ImportPrivatePem, so the two
		/// go through different members of the key object.
		/// </summary>
		public string GetOutboundName() {
			IEnumerable piValue = this.parentControl.GetInputStream().GetPassword();
			return (string)(piValue);
		}
		
		public void SetOutboundName(string piValue) {
			try {
				this.parentControl.GetInputStream().ImportPrivatePem(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		/// <summary>
		/// Uses as byte[] instead of a cast, so a value of another type comes back as null rather
		/// than throwing.
		/// </summary>
		public byte[] GetOutboundSnapshot() {
			object piValue = this.parentControl.GetInputStream().ExportYBytes();
			return piValue as byte[];
		}
		
		public void ReplaceOutboundBuffer(byte[] piValue) {
			try {
				this.parentControl.GetInputStream().SetYBytes(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 104, 47) : null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public void ReplaceOutboundSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.GetInputStream().SetYBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		
		public void ReplaceOutboundText(String piValue) {
			try {
				this.parentControl.GetInputStream().SetYBytes(BufferHelper.ToBytes(piValue));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		/// <summary>
		/// T bytes of the outbound object; SetOutboundDigest and its Segment and Text forms write
		/// the same field.
		/// </summary>
		public byte[] GetOutboundDigest() {
			Array piValue = (Array)this.parentControl.GetInputStream().ExportTBytes();
			return (byte[])(piValue);
		}
		
		public void SetOutboundDigest(byte[] piValue) {
			try {
				this.parentControl.GetInputStream().SetTBytes(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 643, 708) : null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public void SetOutboundDigestSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.GetInputStream().SetTBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		
		public void SetOutboundDigestText(String piValue) {
			try {
				this.parentControl.GetInputStream().SetTBytes(BufferHelper.ToBytes(piValue));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// Reads GetTimeout2 and casts it to string; a non-null value of another type throws
		/// InvalidCastException.
		/// </summary>
		public string GetLastError() {
			object piValue = this.parentControl.GetTimeout2();
			return (string)(piValue);
		}
		
		/// <summary>
		/// The passphrase is stored as the transform's input text, the field the constructor sets
		/// to an empty string.
		/// </summary>
		public void SetPassphrase(string piValue) {
			try {
				this.parentControl.SetInputText(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v as OpmlException);
			}
		}

		/// <summary>
		/// Returns the transform's IV bytes, cast to byte[].
		/// </summary>
		public byte[] GetSessionKey() {
			Array piValue = (Array)this.parentControl.GetIvBytes();
			return (byte[])(piValue);
		}

		/// <summary>
		/// Reads the Overwrite flag, which SetCompression writes, so both names refer to one flag;
		/// it is false after construction.
		/// </summary>
		public bool IsConnected() {
			bool piValue = this.parentControl.GetOverwrite();
			return piValue;
		}
		
		public void SetCompression(bool piValue) {
			try {
				this.parentControl.SetOverwrite(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// Mirrors Connect for the recipient key: null here, a default-constructed
		/// ElGamalKeyMaterial in ShutdownDefault, and CloneValue-processed arrays in
		/// ShutdownWithKeys and ShutdownWithCredentials.
		/// </summary>
		public void Shutdown() {
			try {
				this.parentControl.SetRecipientKey(null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		public void ShutdownDefault() {
			try {
				this.parentControl.SetRecipientKey(new ElGamalKeyMaterial());
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public void ShutdownWithKeys(byte[] piValue, byte[] piValue1, byte[] piValue2) {
			try {
				this.parentControl.SetRecipientKey(new ElGamalKeyMaterial(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 260, 323) : null, piValue1 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue1, 243, 180) : null, piValue2 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue2, 274, 341) : null));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v as OpmlException);
			}
		}
		
		public void ShutdownWithCredentials(byte[] piValue, byte[] piValue1, byte[] piValue2, byte[] piValue3) {
			try {
				this.parentControl.SetRecipientKey(new ElGamalKeyMaterial(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 503, 432) : null, piValue1 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue1, 532, 595) : null, piValue2 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue2, 1013, 946) : null, piValue3 != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue3, 21, 82) : null));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		/// <summary>
		/// The Inbound members repeat the Outbound ones field for field (W, Q, Y and T bytes plus
		/// the PEM and password accessors) but act on the object from GetRecipientKey.
		/// </summary>
		public byte[] GetInboundBuffer() {
			object piValue = (byte[])this.parentControl.GetRecipientKey().ExportWBytes();
			return (byte[])(piValue);
		}
		
		public void SetInboundBuffer(byte[] piValue) {
			try {
				this.parentControl.GetRecipientKey().SetWBytes(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 788, 851) : null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public void SetInboundSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.GetRecipientKey().SetWBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetInboundText(String piValue) {
			try {
				this.parentControl.GetRecipientKey().SetWBytes(BufferHelper.ToBytes(piValue));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public byte[] GetInboundCopy() {
			return this.parentControl.GetRecipientKey().ExportQBytes();
		}
		
		public void AppendInboundBuffer(byte[] piValue) {
			try {
				this.parentControl.GetRecipientKey().SetQBytes(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 297, 366) : null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public void AppendInboundSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.GetRecipientKey().SetQBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		
		public void AppendInboundText(String piValue) {
			try {
				this.parentControl.GetRecipientKey().SetQBytes(BufferHelper.ToBytes(piValue));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public string GetInboundLabel() {
			return this.parentControl.GetRecipientKey().ExportPublicPem();
		}
		
		public void SetInboundLabel(string piValue) {
			try {
				this.parentControl.GetRecipientKey().ImportPublicPem(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		public string GetInboundName() {
			return this.parentControl.GetRecipientKey().GetPassword();
		}
		
		public void SetInboundName(string piValue) {
			try {
				this.parentControl.GetRecipientKey().ImportPrivatePem(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// As in GetOutboundSnapshot, as byte[] turns a value of another type into null.
		/// </summary>
		public byte[] GetInboundSnapshot() {
			Array piValue = (Array)this.parentControl.GetRecipientKey().ExportYBytes();
			return piValue as byte[];
		}
		
		public void ReplaceInboundBuffer(byte[] piValue) {
			try {
				this.parentControl.GetRecipientKey().SetYBytes(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 659, 724) : null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public void ReplaceInboundSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.GetRecipientKey().SetYBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		
		public void ReplaceInboundText(String piValue) {
			try {
				this.parentControl.GetRecipientKey().SetYBytes(BufferHelper.ToBytes(piValue));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public byte[] GetInboundDigest() {
			return this.parentControl.GetRecipientKey().ExportTBytes();
		}
		
		public void SetInboundDigest(byte[] piValue) {
			try {
				this.parentControl.GetRecipientKey().SetTBytes(piValue != null ? (byte[])EncryptingStream.CloneValue<Array>(piValue, 1016, 959) : null);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		public void SetInboundDigestSegment(byte[] value, int start, int len) {
			try {
				this.parentControl.GetRecipientKey().SetTBytes(BufferHelper.Slice(value, start, len));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		
		public void SetInboundDigestText(String piValue) {
			try {
				this.parentControl.GetRecipientKey().SetTBytes(BufferHelper.ToBytes(piValue));
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}
		
		/// <summary>
		/// Reads the CloseInput flag, which SetSecure writes and the constructor sets to false.
		/// </summary>
		public bool IsSecure() {
			bool piValue = this.parentControl.GetCloseInput();
			return piValue;
		}
		
		public void SetSecure(bool piValue) {
			try {
				this.parentControl.SetCloseInput(piValue);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// Passes value to QueryProperty and returns the result only if it is a string; any other
		/// result type gives null.
		/// </summary>
		public string ProcessText(string value) {
			object piValue = null;
			try {
				piValue = this.parentControl.QueryProperty(value);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v as OpmlException);
			}
			return piValue as string;
		}

		/// <summary>
		/// Forwards to GenerateKey and returns nothing.
		/// </summary>
		public void Renegotiate() {
			try {
				this.parentControl.GenerateKey();
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		public void Reset() {
			try {
				// Reset decrypts the message with the key pair (its engine call is named EncryptMessage),
				// and Flush below encrypts it to the recipient key.
				this.parentControl.EncryptMessage();
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// Forwards to DecryptMessage, with the usual exception translation.
		/// </summary>
		public void Flush() {
			try {
				this.parentControl.DecryptMessage();
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// Calls the transform's own Reset, which is separate from this class's Reset (that one
		/// calls EncryptMessage).
		/// </summary>
		public void Release() {
			try {
				this.parentControl.Reset();
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v);
			}
		}

		/// <summary>
		/// Casts the Stream to StreamAdapter, so any other Stream type raises InvalidCastException,
		/// which is not translated because only OpmlException is caught; a null Stream passes the
		/// cast as null.
		/// </summary>
		public void SetTransport(Stream value) {
			try {
				this.parentControl.SetInputStream((StreamAdapter)value);
			} catch (OpmlException v) {
				throw new CryptoWrapperException(v as OpmlException);
			}
		}
		/// <summary>
		/// Virtual so a subclass can intercept events; the base version passes the event code and
		/// text to the listener.
		/// </summary>
		public virtual void NotifyListener(int et, String x) {
			
			if (this.eventTarget != null) {
				this.eventTarget.OnNotify(et, x);
			}
		} 
	}
}
