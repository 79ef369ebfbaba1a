/*
 * Wraps a CipherBlock128 held in cipher and exposes its mode, key, IV, input, text, padding and
 * flag settings as getters and setters that each forward to one cipher member. It also offers
 * calls that run the cipher on byte arrays or streams. Mode and padding are stored as int codes,
 * and the name methods translate them to and from upper-case names, using a table built once in
 * EnumCache for modes and a chain of comparisons for padding. Setters and operations rethrow
 * OpmlException as CryptoWrapperException; getters pass through. NotifyStatus and NotifyProgress
 * forward to the listener's ReportStatus and ReportTotal only when a listener is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;

using MelmeTro;
namespace Asn1Codec {
  internal class SymmetricCipher4 : CipherBase2, IBlockCipher2, IDisposable {
    /// <summary>
    /// The mode codes skip 6: CipherModeCfb8 is 7, so the positions in the name table do not match
    /// the constants one to one.
    /// </summary>
    public const int CipherModeCbc = 0;
    public const int CipherModeEcb = 1;
    public const int CipherModeOfb = 2;
    public const int CipherModeCfb = 3;
    public const int CipherModeCts = 4;
    public const int CipherModeOfb8 = 5;
    public const int CipherModeCfb8 = 7;
    /// <summary>
    /// The padding codes 0–4 are independent of the mode codes.
    /// </summary>
    public const int PaddingPkcs7 = 0;
    public const int PaddingZeros = 1;
    public const int PaddingNone = 2;
    public const int PaddingAnsiX923 = 3;
    public const int PaddingIso10126 = 4;

		private CipherBlock128 cipher;
		private CipherProgressListener listener;

		public SymmetricCipher4() : this(null) {
		}
		public SymmetricCipher4(CipherProgressListener listener) {
			this.cipher = null;
			this.listener = listener;
			try {
				// Defaults are applied in order. A failure in any step is rethrown as
				// CryptoWrapperException, so no half-configured object is returned.
				cipher = new CipherBlock128(this, this);
				// The defaults are mode code 0 (CBC) and padding code 0 (PKCS7), empty key, IV and
				// input arrays, empty strings for the key, data and output text, and false for
				// both SetOverwrite and buffered mode.
				cipher.SetCipherMode(0);
				cipher.ParseInteger("");
				cipher.SetKeyMaterial(new byte[0]);
				cipher.SetResult(new byte[0]);
				cipher.SetKey(new byte[0]);
				cipher.SetSalt("");
				cipher.QueryProperty("");
				cipher.SetOverwrite(false);
				cipher.SetPaddingIndex(0);
				cipher.SetBufferedMode(false);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void Dispose() {
			if (cipher != null) {
				cipher.Dispose();
				cipher = null;
			}
		}
		public void SetListener(CipherProgressListener val) {
			listener = val;
		}
		public int GetModeIndex() {
			// This reads the current mode code without exception wrapping, unlike the setters.
			return cipher.ThrowPendingErrors();
		}
		public String GetModeName() {
			try {
				int val = GetModeIndex();
				switch(val) {
					case CipherModeCbc:
						return "CBC";
					case CipherModeEcb:
						return "ECB";
					case CipherModeOfb:
						return "OFB";
					case CipherModeCfb:
						return "CFB";
					case CipherModeCts:
						return "CTS";
					case CipherModeOfb8:
						return "8OFB";
					case CipherModeCfb8:
						return "8CFB";
					default:
						// Any code without a case lands here, and the catch below rethrows it as
						// CryptoWrapperException.
						throw new OpmlException("The Enum value '" + val + "' is invalid.");
				}
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetModeIndex(int val) {
			try {
				cipher.SetCipherMode(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetModeName(String val) {
			try {
				if (val == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// A null normalised name skips the lookup and ends at the invalid-value exception.
				string o = unauth_rst.NormalizeName(val, 115, 37);
				if (o != null) {
					// The table is built on first use and reused by later calls. Keys must match
					// the normalised text exactly under the default ordinal comparison.
					if (EnumCache.CipherModeNames == null) {
						Dictionary<String, int> dict = new Dictionary<String, int>(7);
						dict.Add("CBC", 0);
						dict.Add("ECB", 1);
						dict.Add("OFB", 2);
						dict.Add("CFB", 3);
						dict.Add("CTS", 4);
						dict.Add("8OFB", 5);
						dict.Add("8CFB", 6);
						EnumCache.CipherModeNames = dict;
					}

					int tmp;
					if (EnumCache.CipherModeNames.TryGetValue(o, out tmp)) {
						// The switch turns table positions into mode constants. For example,
						// "8CFB" gives position 6 and sets CipherModeCfb8 (7), while "CBC" gives 0
						// and sets 0.
						switch (tmp) {
							case 0:
								SetModeIndex(CipherModeCbc);
								return;
							case 1:
								SetModeIndex(CipherModeEcb);
								return;
							case 2:
								SetModeIndex(CipherModeOfb);
								return;
							case 3:
								SetModeIndex(CipherModeCfb);
								return;
							case 4:
								SetModeIndex(CipherModeCts);
								return;
							case 5:
								SetModeIndex(CipherModeOfb8);
								return;
							case 6:
								SetModeIndex(CipherModeCfb8);
								return;
						}
					}
				}
				throw new OpmlException("The Enum string value '" + val + "' is invalid.");
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public String GetKeyText() {
			return cipher.GetTimeout2();
		}
		public void SetKeyText(String val) {
			try {
				// The key text is stored with cipher.ParseInteger, the call the constructor makes
				// with an empty string.
				cipher.ParseInteger(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] GetKey() {
			return cipher.GetKeyMaterial();
		}
		public void SetKey(byte[] val) {
			try {
				cipher.SetKeyMaterial(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetKeySegment(byte[] val, int offset, int count) {
			try {
				cipher.SetKeyMaterial(BufferHelper.SubArray(val, offset, count));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetKeyFromText(String val) {
			try {
				cipher.SetKeyMaterial(TextBytes.GetBytes(val, cipher.GetCharset()));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] GetIv() {
			return cipher.GetResult();
		}
		public void SetIv(byte[] val) {
			try {
				// The IV is stored with cipher.SetResult, and GetIv reads cipher.GetResult.
				cipher.SetResult(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetIvSegment(byte[] val, int offset, int count) {
			try {
				cipher.SetResult(BufferHelper.SubArray(val, offset, count));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetIvFromText(string val) {
			try {
				cipher.SetResult(TextBytes.GetBytes(val, cipher.GetCharset()));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] GetInput() {
			return cipher.GetKey();
		}
		public void SetInput(byte[] val) {
			try {
				// Input bytes are stored with cipher.SetKey, while this class's own SetKey uses
				// cipher.SetKeyMaterial.
				cipher.SetKey(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetInputSegment(byte[] val, int offset, int count) {
			try {
				cipher.SetKey(BufferHelper.SubArray(val, offset, count));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetInputFromText(String val) {
			try {
				cipher.SetKey(TextBytes.GetBytes(val, cipher.GetCharset()));
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public String GetDataText() {
			return cipher.GetSalt();
		}
		public void SetDataText(String val) {
			try {
				cipher.SetSalt(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public String GetOutputText() {
			return cipher.GetOutputFileName();
		}
		public void SetOutputText(String val) {
			try {
				// The output text is stored with cipher.QueryProperty, while GetOutputText reads
				// cipher.GetOutputFileName.
				cipher.QueryProperty(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] GetOutput() {
			return cipher.GetIvBytes();
		}
		public bool IsReady() {
			return cipher.GetOverwrite();
		}
		public void SetEncrypt(bool val) {
			try {
				// The flag is stored through cipher.SetOverwrite, the same value IsReady returns.
				cipher.SetOverwrite(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public int GetPaddingIndex() {
			return cipher.GetPaddingIndex();
		}
		public String GetPaddingName() {
			int val;
			try {
				val = GetPaddingIndex();
				switch(val) {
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
					default:
						throw new OpmlException("The Enum value '" + val + "' is invalid.");
				}
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetPaddingIndex(int val) {
			try {
				cipher.SetPaddingIndex(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetPaddingName(String val) {
			try {
				if (val == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// The names are compared in order after normalisation. A null normalised name, or
				// one that matches none of the five, throws the invalid-value exception.
				string o4 = unauth_rst.NormalizeName(val, 135, 209);
				if (o4 != null && unauth_rst.StringsEqual(o4, "PKCS7", 78, 48)) {
					SetPaddingIndex(PaddingPkcs7);
				}
				else if (o4 != null && unauth_rst.StringsEqual(o4, "ZEROS", 853, 811)) {
					SetPaddingIndex(PaddingZeros);
				}
				else if (o4 != null && unauth_rst.StringsEqual(o4, "NONE", 560, 590)) {
					SetPaddingIndex(PaddingNone);
				}
				else if (o4 != null && unauth_rst.StringsEqual(o4, "ANSIX923", 691, 717)) {
					SetPaddingIndex(PaddingAnsiX923);
				}
				else if (o4 != null && unauth_rst.StringsEqual(o4, "ISO10126", 485, 411)) {
					SetPaddingIndex(PaddingIso10126);
				}
				else {
					throw new OpmlException("The Enum string value '" + val + "' is invalid.");
				}
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public bool GetUseFlag() {
			return cipher.GetBufferedMode();
		}
		public void SetUseFlag(bool val) {
			try {
				cipher.SetBufferedMode(val);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public String TransformText(string str) {
			Object v;
			try {
				// The cast to SessionBase selects that type's QueryProperty. The as cast returns
				// null for a non-string result instead of throwing.
				v = ((SessionBase) cipher).QueryProperty(str);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
			return v as String;
		}
		public void Reset() {
			try {
				cipher.DecryptStream();
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] Encrypt(byte[] bs, bool fromBase64String) {
			object ret;
			try {
				ret = cipher.DecryptBytes(bs, fromBase64String);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
			// The as cast returns null when the result is not a byte array, so callers must handle
			// null.
			return ret as byte[];
		}
		public void Complete() {
			try {
				cipher.EncryptStream();
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] Decrypt(byte[] bs, bool fromBase64String) {
			object v;
			try {
				v = cipher.EncryptBytes(bs, fromBase64String);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
			// As in Encrypt, a result that is not a byte array comes back as null.
			return v as byte[];
		}
		public void Flush() {
			try {
				cipher.ResetSession();
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void ReadFromStream(Stream s) {
			try {
				// The explicit cast throws InvalidCastException for any stream that is not a
				// StreamAdapter, and null passes through. WriteToStream follows the same rule.
				cipher.SetInputStream((StreamAdapter) s);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		public void WriteToStream(Stream s) {
			try {
				cipher.SetOutputStreamTarget((StreamAdapter) s);
			} catch (OpmlException ex) {
				throw new CryptoWrapperException(ex);
			}
		}
		/// <summary>
		/// Both notifiers drop the event when no listener is set. Because they are virtual, a
		/// subclass can handle events itself.
		/// </summary>
		public virtual void NotifyStatus(int p0, String p1) {
			if (listener != null) {listener.ReportStatus(p0, p1);}
		}
		public virtual void NotifyProgress(long p0, int p1) {
			if (listener != null) {listener.ReportTotal(p0, p1);}
		}
  }
}
