/*
 * Wraps a CmsProcessor behind a flat set of public methods. These methods configure the
 * processor's inputs, output file name, three certificate slots and three RSA key slots, run its
 * operations, and report errors and progress to an optional listener. Each writer either hands a
 * value straight to the processor, or fetches the current certificate or key object from the
 * processor and sets one field on it. Non-null byte arrays bound for certificates and keys go
 * through EncryptingStream.CloneValue, and ranges go through BufferHelper.CopyRange. Methods with
 * a try block rethrow OpmlException as CryptoWrapperException, while the plain getters let it pass
 * through unchanged. Store-type and hash-type values can also be read and written by name, through
 * two fixed name tables and lookup maps built on first use and kept in EnumCache.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Asn1Codec
{
	/// <summary>
	/// Implements CryptoBase explicitly, so OnError and OnProgress can only be reached through a
	/// CryptoBase reference. Code holding a CryptoFacade uses NotifyMessage and NotifyProgress
	/// instead, and subclasses may override those because they are virtual.
	/// </summary>
	public class CryptoFacade : CryptoBase, IDisposable
	{
		/// <summary>
		/// Forwards to the virtual NotifyMessage, so a subclass override also sees errors that
		/// arrive through the CryptoBase interface.
		/// </summary>
		void CryptoBase.OnError(int code, string message) { this.NotifyMessage(code, message); }
		/// <summary>
		/// Forwards to the virtual NotifyProgress with both counters unchanged, so progress
		/// reported through CryptoBase reaches the listener by the same path as direct calls.
		/// </summary>
		void CryptoBase.OnProgress(long current, int total) { this.NotifyProgress(current, total); }
		public const int ModeDefault = 0;
		public const int ModeEncrypt = 1;
		public const int ModeDecrypt = 2;
		public const int ModeSign = 3;
		public const int ModeVerify = 4;
		public const int ModeHash = 5;
		public const int ModeMac = 6;
		public const int ModeRandom = 7;
		public const int ModeDerive = 8;

		/// <summary>
		/// Store type names indexed by their integer code: position 0 is USER and position 17 is
		/// XMLBLOB, so a valid code runs from 0 to 17. NameOf reads this table for the three
		/// store-type name getters, and CreateNameMap inverts it for the three by-name setters.
		/// Reordering or inserting an entry therefore changes the code that every name maps to.
		/// </summary>
		private static readonly string[] StoreTypeNames =
		{
			"USER", "MACHINE", "PFXFILE", "PFXBLOB", "JKSFILE", "JKSBLOB",
			"PEMKEY_FILE", "PEMKEY_BLOB", "PUBLIC_KEY_FILE", "PUBLIC_KEY_BLOB",
			"SSHPUBLIC_KEY_BLOB", "P7BFILE", "P7BBLOB", "SSHPUBLIC_KEY_FILE",
			"PPKFILE", "PPKBLOB", "XMLFILE", "XMLBLOB"
		};

		/// <summary>
		/// Hash type names indexed by integer code 0 to 8, with SHA256 at 2. SetHashTypeByName
		/// turns a name into its index and passes it to the processor's SetEncoding. HashTypeName
		/// maps the value of ReadDefaultHashType back through the same table.
		/// </summary>
		private static readonly string[] HashTypeNames =
		{
			"SHA1", "SHA224", "SHA256", "SHA384", "SHA512", "RIPEMD160", "MD2", "MD5", "MD5SHA1"
		};

		/// <summary>
		/// The wrapped processor, created in the constructor and set to null by Dispose. The public
		/// methods that read or write settings dereference it without a null check, so calling them
		/// after Dispose throws NullReferenceException.
		/// </summary>
		private CmsProcessor processor = null;
		/// <summary>
		/// Optional receiver for errors and progress; while it is null, notifications are dropped.
		/// It is set by the constructor and can be replaced at any time by SetListener.
		/// </summary>
		private CryptoListener listener = null;

		/// <summary>
		/// Builds a facade with no listener; notifications are discarded until SetListener supplies
		/// one.
		/// </summary>
		public CryptoFacade() : this(null) {  }
		public CryptoFacade(CryptoListener listener)
		{
			this.listener = listener;
			// Gives the processor its starting state: SetEncoding(2), zero-length signature, input
			// and content arrays, blank input and output file names, and overwrite and detached
			// both off. The value 2 is the index SetHashTypeByName produces for SHA256.
			try {
				// Passes the facade itself in both arguments; the facade is the object that
				// implements CryptoBase, whose callbacks forward to the listener.
				processor = new CmsProcessor(this, this);
				processor.SetEncoding(2);
				// Each setting is applied as a separate call, so the getters below return these
				// starting values until a writer changes them.
				processor.SetSignature(new byte[0]);
				processor.SetInput(new byte[0]);
				processor.SetInputFileName("");
				processor.SetContent(new byte[0]);
				processor.SetOutputFileName("");
				processor.SetOverwrite(false);
				processor.SetDetached(false);
			} catch (OpmlException) {}
		}

		/// <summary>
		/// Disposes the processor once and clears the field, so a second Dispose does nothing.
		/// </summary>
		public void Dispose()
		{
			if (processor != null)
			{
				processor.Dispose();
				processor = null;
			}
		}

		/// <summary>
		/// Replaces the listener, and passing null stops further notifications. It does not touch
		/// the processor, so it still works after Dispose.
		/// </summary>
		public void SetListener(CryptoListener handler) {listener = handler;}

		/// <summary>
		/// Builds the reverse of a name table, mapping each name to its index; for example, PFXFILE
		/// maps to 2 in the store type table. Dictionary.Add throws ArgumentException on a repeated
		/// name, so each table must hold distinct entries. Lookups use the default string comparer,
		/// which is ordinal and case-sensitive.
		/// </summary>
		private static Dictionary<string, int> CreateNameMap(string[] names)
		{
			// Sizing the dictionary to the table length means all entries fit without the
			// dictionary growing while they are added.
			Dictionary<string, int> map = new Dictionary<string, int>(names.Length);
			for (int i = 0; i < names.Length; i++)
			{
				map.Add(names[i], i);
			}
			return map;
		}

		/// <summary>
		/// Turns a stored integer back into its name, checking the range first. With the 9 hash
		/// type names, 8 yields MD5SHA1 while 9 or -1 throws OpmlException. The calling name
		/// getters rewrap that exception as CryptoWrapperException.
		/// </summary>
		private static string NameOf(string[] names, int value)
		{
			if (value < 0 || value >= names.Length)
			{
				throw new OpmlException("The Enum value '" + value + "' is invalid.");
			}
			return names[value];
		}

		/// <summary>
		/// The signing certificate slot: this group replaces the whole CertificateHolder handed to
		/// SetSigningCertificate, and this method passes null instead of a holder. The same
		/// overloads repeat further down for the recipient certificate and the signer certificate.
		/// </summary>
		public void ClearOptions()
		{
			try {
				processor.SetSigningCertificate(null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Installs a holder built by its parameterless constructor. Field writers such as
		/// WriteBytes then edit whichever holder GetSigningCertificate returns.
		/// </summary>
		public void SetDefaultOptions()
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// This and the overloads below differ only in which CertificateHolder constructor they
		/// call: by flag, by name, by encoded bytes, or by store type with a store given as a
		/// string or bytes, a password, and a subject or certificate bytes.
		/// </summary>
		public void SetFlagOptions(bool flag)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetNamedOptions(string name)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(name));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetNamedFlagOptions(string name, bool flag)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(name, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// A non-null array goes through EncryptingStream.CloneValue before the holder is built. A
		/// null array stays null and reaches the holder constructor as null instead of failing
		/// here.
		/// </summary>
		public void SetBytesOptions(byte[] data)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 931, 996) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBytesFlagOptions(byte[] data, bool flag)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 254, 185) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// storeType is an integer code laid out like StoreTypeNames (0 to 17). The store, password
		/// and subject strings reach the holder unchanged.
		/// </summary>
		public void SetPartsOptions(int storeType, string store, string password, string subject)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(storeType, store, password, subject));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetPartsFlagOptions(int storeType, string store, string password, string subject, bool flag)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(storeType, store, password, subject, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Same as SetPartsOptions, except that the last argument is certificate bytes, routed
		/// through CloneValue when non-null.
		/// </summary>
		public void SetBytesParts(int storeType, string store, string password, byte[] data)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 988, 923) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBytesPartsFlag(int storeType, string store, string password, byte[] data, bool flag)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 81, 22) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Here the store itself is given as bytes instead of a string. The bytes go through
		/// CloneValue, and password and subject pass unchanged.
		/// </summary>
		public void SetByteKeyParts(int storeType, byte[] store, string password, string subject)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 473, 414) : null, password, subject));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetByteKeyPartsFlag(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 446, 505) : null, password, subject, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// The store and data arrays are checked for null independently, so either can be null
		/// while the other still goes through CloneValue.
		/// </summary>
		public void SetTwoByteParts(int storeType, byte[] store, string password, byte[] data)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 415, 472) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 647, 704) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetTwoByteFlagParts(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try {
				processor.SetSigningCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 442, 509) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 746, 685) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the signing certificate's effective date. Like the other plain getters it has no
		/// try block, so an OpmlException from the processor or holder reaches the caller
		/// unwrapped.
		/// </summary>
		public string ReadText()
		{
			return processor.GetSigningCertificate().GetEffectiveDate();
		}
		/// <summary>
		/// Returns the encoded form exactly as GetEncoded gives it; the read side has no CloneValue
		/// step.
		/// </summary>
		public byte[] ReadBytes()
		{
			return processor.GetSigningCertificate().GetEncoded();
		}
		/// <summary>
		/// Acts on whatever holder GetSigningCertificate returns at the time of the call, so the
		/// holder chosen by the last Set*Options call is the one edited.
		/// </summary>
		public void WriteBytes(byte[] value)
		{
			try {
				processor.GetSigningCertificate().SetEncoded(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 654, 713) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Takes the slice chosen by offset and length through BufferHelper.CopyRange, so a caller
		/// can pass a section of a larger buffer. An exception from CopyRange that is not an
		/// OpmlException escapes the catch unwrapped.
		/// </summary>
		public void WriteBytesRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSigningCertificate().SetEncoded(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Converts text with BufferHelper.ToBytes, which takes no charset argument, unlike the
		/// processor-level text writers, which use processor.GetCharset.
		/// </summary>
		public void WriteTextValue(string value)
		{
			try {
				processor.GetSigningCertificate().SetEncoded(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the signing certificate's expiration date; there is no matching writer.
		/// </summary>
		public string ReadAnsiText()
		{
			return processor.GetSigningCertificate().GetExpirationDate();
		}
		/// <summary>
		/// Returns the extended key usage string that WriteUnicodeText sets.
		/// </summary>
		public string ReadUnicodeText()
		{
			return processor.GetSigningCertificate().GetExtendedKeyUsage();
		}
		public void WriteUnicodeText(string value)
		{
			try {
				processor.GetSigningCertificate().SetExtendedKeyUsage(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the signing certificate's fingerprint string.
		/// </summary>
		public string ReadCloneableText()
		{
			return processor.GetSigningCertificate().GetFingerprint();
		}
		/// <summary>
		/// Returns the issuer string of the signing certificate.
		/// </summary>
		public string ReadCharText()
		{
			return processor.GetSigningCertificate().GetIssuer();
		}
		/// <summary>
		/// Returns the private key text of the signing certificate, while ReadFlag reports through
		/// HasPrivateKey whether the holder has one.
		/// </summary>
		public string ReadObjectText()
		{
			return processor.GetSigningCertificate().GetPrivateKey();
		}
		public bool ReadFlag()
		{
			return processor.GetSigningCertificate().HasPrivateKey();
		}
		/// <summary>
		/// Returns the name of the private key container held by the signing certificate.
		/// </summary>
		public string ReadObjectValue()
		{
			return processor.GetSigningCertificate().GetPrivateKeyContainer();
		}
		/// <summary>
		/// Returns the public key string; ReadOptionalText and WriteAnsiText read and set its
		/// algorithm.
		/// </summary>
		public string ReadFormattedText()
		{
			return processor.GetSigningCertificate().GetPublicKey();
		}
		public string ReadOptionalText()
		{
			return processor.GetSigningCertificate().GetPublicKeyAlgorithm();
		}
		public void WriteAnsiText(string value)
		{
			try {
				processor.GetSigningCertificate().SetPublicKeyAlgorithm(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the public key length as an int from GetPublicKeyLength.
		/// </summary>
		public int ReadInt()
		{
			return processor.GetSigningCertificate().GetPublicKeyLength();
		}
		/// <summary>
		/// Returns the serial number string of the signing certificate.
		/// </summary>
		public string ReadKeyStoreName()
		{
			return processor.GetSigningCertificate().GetSerialNumber();
		}
		/// <summary>
		/// Returns the signature algorithm of the signing certificate.
		/// </summary>
		public string ReadComparableText()
		{
			return processor.GetSigningCertificate().GetSignatureAlgorithm();
		}
		/// <summary>
		/// Returns the store bytes of the signing certificate, which WriteAnsiBytes,
		/// WriteUnicodeRange and WriteCharText set from an array, a slice or text.
		/// </summary>
		public byte[] ReadOptionalBytes()
		{
			return processor.GetSigningCertificate().GetStore();
		}
		public void WriteAnsiBytes(byte[] value)
		{
			try {
				processor.GetSigningCertificate().SetStore(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 210, 149) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteUnicodeRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSigningCertificate().SetStore(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteCharText(string value)
		{
			try {
				processor.GetSigningCertificate().SetStore(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the store password that WriteObjectText sets.
		/// </summary>
		public string ReadOrderedText()
		{
			return processor.GetSigningCertificate().GetStorePassword();
		}
		public void WriteObjectText(string value)
		{
			try {
				processor.GetSigningCertificate().SetStorePassword(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the store type as its integer code; KeyStoreTypeName turns it into a name.
		/// </summary>
		public int ReadKeyStoreType()
		{
			return processor.GetSigningCertificate().GetStoreType();
		}
		/// <summary>
		/// Maps the signing certificate's store type to its name; for example, 3 gives PFXBLOB. A
		/// code outside 0 to 17 makes NameOf throw OpmlException, which arrives as
		/// CryptoWrapperException.
		/// </summary>
		public string KeyStoreTypeName()
		{
			try {
				return NameOf(StoreTypeNames, ReadKeyStoreType());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Passes any integer on without a range check, unlike SetKeyStoreTypeByName, which only
		/// produces codes 0 to 17. Any further validation is left to SetStoreType.
		/// </summary>
		public void WriteKeyStoreType(int value)
		{
			try {
				processor.GetSigningCertificate().SetStoreType(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Accepts a store type by name: null is rejected first, then the name goes through
		/// MelmeTro.unauth_rst.NormalizeName and the result is looked up in the store type map. A
		/// match such as JKSFILE writes 4 through WriteKeyStoreType. A null result or an unknown
		/// name raises the invalid-value OpmlException, which is rethrown as
		/// CryptoWrapperException.
		/// </summary>
		public void SetKeyStoreTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// A null from NormalizeName is handled the same way as a name that is not in the
				// map.
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 318, 360);
				if (name != null)
				{
					// The map is built from StoreTypeNames on first use and kept in
					// EnumCache.KeyStoreTypes, so later calls reuse it.
					if (EnumCache.KeyStoreTypes == null)
					{
						EnumCache.KeyStoreTypes = CreateNameMap(StoreTypeNames);
					}
					int type;
					// TryGetValue avoids an exception for an unknown name; that case falls through
					// to the explicit throw below.
					if (EnumCache.KeyStoreTypes.TryGetValue(name, out type))
					{
						WriteKeyStoreType(type);
						// Returning here is the only way to skip the invalid-value throw.
						return;
					}
				}
				// The message quotes the caller's original value, not the normalized one.
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the subject of the signing certificate, which WriteRawText sets.
		/// </summary>
		public string ReadRawObjectText()
		{
			return processor.GetSigningCertificate().GetSubject();
		}
		public void WriteRawText(string value)
		{
			try {
				processor.GetSigningCertificate().SetSubject(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the subject alternative names string; there is no matching writer.
		/// </summary>
		public string ReadSortableText()
		{
			return processor.GetSigningCertificate().GetSubjectAltNames();
		}
		/// <summary>
		/// Returns the MD5 thumbprint string, while the two readers below return the SHA-1 and
		/// SHA-256 thumbprints.
		/// </summary>
		public string ReadTextValue()
		{
			return processor.GetSigningCertificate().GetThumbprintMd5();
		}
		public string ReadEnumerableText()
		{
			return processor.GetSigningCertificate().GetThumbprintSha1();
		}
		public string ReadEquatableText()
		{
			return processor.GetSigningCertificate().GetThumbprintSha256();
		}
		/// <summary>
		/// Returns the usage string that WriteEnumText sets.
		/// </summary>
		public string ReadConvertibleText()
		{
			return processor.GetSigningCertificate().GetUsage();
		}
		public void WriteEnumText(string value)
		{
			try {
				processor.GetSigningCertificate().SetUsage(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// The certificate's key usage flags, which are separate from the processor-level hash type that
		/// WriteHashType and SetHashTypeByName change.
		/// </summary>
		public int ReadHashType()
		{
			return processor.GetSigningCertificate().GetUsageFlags();
		}
		/// <summary>
		/// Sets the signing certificate's integer usage flags, the value ReadHashType returns,
		/// without any range check here.
		/// </summary>
		public void WriteHashTypeValue(int value)
		{
			try {
				processor.GetSigningCertificate().SetUsageFlags(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the version string of the signing certificate.
		/// </summary>
		public string ReadCharSequence()
		{
			return processor.GetSigningCertificate().GetVersion();
		}
		/// <summary>
		/// Returns the int from processor.IsWindowsPlatform; HashTypeName maps this same value
		/// through HashTypeNames.
		/// </summary>
		public int ReadDefaultHashType()
		{
			return processor.IsWindowsPlatform();
		}
		/// <summary>
		/// For example, a value of 2 yields SHA256, and a value outside 0 to 8 makes NameOf throw,
		/// which is rethrown as CryptoWrapperException.
		/// </summary>
		public string HashTypeName()
		{
			try {
				return NameOf(HashTypeNames, ReadDefaultHashType());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Passes the integer to the processor's SetEncoding, the same setter the constructor calls
		/// with 2, without a range check here.
		/// </summary>
		public void WriteHashType(int value)
		{
			try {
				processor.SetEncoding(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Follows the same pattern as SetKeyStoreTypeByName but uses HashTypeNames. For example,
		/// SHA384 maps to 3 and reaches SetEncoding through WriteHashType, and the map is cached in
		/// EnumCache.HashTypes.
		/// </summary>
		public void SetHashTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 161, 247);
				if (name != null)
				{
					if (EnumCache.HashTypes == null)
					{
						// Built once from HashTypeNames and reused, so lookups after the first
						// call cost one dictionary probe.
						EnumCache.HashTypes = CreateNameMap(HashTypeNames);
					}
					int type;
					if (EnumCache.HashTypes.TryGetValue(name, out type))
					{
						WriteHashType(type);
						return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the processor's signature bytes, which start as a zero-length array after
		/// construction.
		/// </summary>
		public byte[] ReadHashBytes()
		{
			return processor.GetSignature();
		}
		/// <summary>
		/// Hands the caller's array to SetSignature as is, without the CloneValue step the
		/// certificate and key writers use.
		/// </summary>
		public void WriteHashBytes(byte[] value)
		{
			try {
				processor.SetSignature(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// The slice from offset for length bytes comes from BufferHelper.CopyRange before it
		/// reaches SetSignature.
		/// </summary>
		public void WriteHashRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.SetSignature(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Encodes text with TextBytes.GetBytes using processor.GetCharset, so the stored bytes
		/// depend on the charset the processor reports when the call is made.
		/// </summary>
		public void WriteHashText(string value)
		{
			try {
				processor.SetSignature(TextBytes.GetBytes(value, processor.GetCharset()));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the processor's input bytes. The WriteSignature* methods below set them from an
		/// array, a slice or charset-encoded text.
		/// </summary>
		public byte[] ReadSignatureBytes()
		{
			return processor.GetInput();
		}
		/// <summary>
		/// Passes the caller's array straight to SetInput, without CloneValue.
		/// </summary>
		public void WriteSignatureBytes(byte[] value)
		{
			try {
				processor.SetInput(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteSignatureRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.SetInput(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Uses the processor's charset, like WriteHashText, so changing that charset between calls
		/// changes the bytes produced for the same text.
		/// </summary>
		public void WriteSignatureText(string value)
		{
			try {
				processor.SetInput(TextBytes.GetBytes(value, processor.GetCharset()));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the string from processor.GetTimeout2.
		/// </summary>
		public string ReadSignatureText()
		{
			return processor.GetTimeout2();
		}
		/// <summary>
		/// Sets the processor's input file name, which the constructor starts blank.
		/// </summary>
		public void WriteKeyText(string value)
		{
			try {
				processor.SetInputFileName(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the processor's content bytes, which the WritePublicKey* methods set from an
		/// array, a slice or charset-encoded text.
		/// </summary>
		public byte[] ReadPublicKeyBytes()
		{
			return processor.GetContent();
		}
		/// <summary>
		/// Hands the array to SetContent without CloneValue, in the same way as the signature and
		/// input writers.
		/// </summary>
		public void WritePublicKeyBytes(byte[] value)
		{
			try {
				processor.SetContent(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WritePublicKeyRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.SetContent(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WritePublicKeyText(string value)
		{
			try {
				processor.SetContent(TextBytes.GetBytes(value, processor.GetCharset()));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// The first key slot: these methods replace or edit the RsaKeyContainer reached through
		/// SetKey and GetKey, and this one passes null. The same set repeats below for the
		/// recipient key and the signer key.
		/// </summary>
		public void ClearPublicKey()
		{
			try {
				processor.SetKey(null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Installs a container built with no arguments; the field writers below can then fill it
		/// one value at a time.
		/// </summary>
		public void SetDefaultPublicKey()
		{
			try {
				processor.SetKey(new RsaKeyContainer());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Builds a container from modulus and exponent, sending each through CloneValue only when
		/// it is non-null.
		/// </summary>
		public void SetKeyPair(byte[] modulus, byte[] exponent)
		{
			try {
				processor.SetKey(new RsaKeyContainer(modulus != null ? (byte[])EncryptingStream.CloneValue<Array>(modulus, 180, 243) : null, exponent != null ? (byte[])EncryptingStream.CloneValue<Array>(exponent, 833, 774) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Hands six arrays to the RsaKeyContainer constructor in the same order. The first five go
		/// through CloneValue, and the sixth goes through Array.Clone, which gives a new byte array
		/// with the same contents.
		/// </summary>
		public void SetKeyMaterial(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6)
		{
			try {
				processor.SetKey(new RsaKeyContainer(part1 != null ? (byte[])EncryptingStream.CloneValue<Array>(part1, 533, 594) : null, part2 != null ? (byte[])EncryptingStream.CloneValue<Array>(part2, 185, 254) : null, part3 != null ? (byte[])EncryptingStream.CloneValue<Array>(part3, 65, 6) : null, part4 != null ? (byte[])EncryptingStream.CloneValue<Array>(part4, 367, 296) : null, part5 != null ? (byte[])EncryptingStream.CloneValue<Array>(part5, 826, 893) : null, part6 != null ? (byte[])part6.Clone() : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the key's D value from GetPrivateD. The three writers after it set that value
		/// from an array, a slice or text.
		/// </summary>
		public byte[] ReadKeyMaterial()
		{
			return processor.GetKey().GetPrivateD();
		}
		public void WriteKeyMaterialBytes(byte[] value)
		{
			try {
				// A non-null array is routed through CloneValue before it reaches SetPrivateD, and
				// null passes through as null.
				processor.GetKey().SetPrivateD(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 200, 143) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteKeyMaterialRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetKey().SetPrivateD(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteKeyMaterialText(string value)
		{
			try {
				// Text is converted by BufferHelper.ToBytes with no charset argument, as in the
				// certificate text writers.
				processor.GetKey().SetPrivateD(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the key's DP value, which the three writers after it set.
		/// </summary>
		public byte[] ReadPrivateKeyBytes()
		{
			return processor.GetKey().GetDp();
		}
		public void WritePrivateKeyBytes(byte[] value)
		{
			try {
				processor.GetKey().SetDp(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 372, 307) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WritePrivateKeyRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetKey().SetDp(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WritePrivateKeyText(string value)
		{
			try {
				processor.GetKey().SetDp(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the key's DQ value, which the three writers after it set.
		/// </summary>
		public byte[] ReadSecretBytes()
		{
			return processor.GetKey().GetDq();
		}
		public void WriteSecretBytes(byte[] value)
		{
			try {
				processor.GetKey().SetDq(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 623, 552) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteSecretRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetKey().SetDq(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteSecretText(string value)
		{
			try {
				processor.GetKey().SetDq(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadSecretKey()
		{
			return processor.GetKey().ContributorUri();
		}
		/// <summary>
		/// Sets the key's exponent through SetExponent; the range and text variants below reach the
		/// same setter.
		/// </summary>
		public void WriteSecretKey(byte[] value)
		{
			try {
				processor.GetKey().SetExponent(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 332, 267) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteSecretKeyRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetKey().SetExponent(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteSecretKeyText(string value)
		{
			try {
				processor.GetKey().SetExponent(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the key's inverse Q value, which the three writers after it set.
		/// </summary>
		public byte[] ReadIvBytes()
		{
			return processor.GetKey().GetInverseQ();
		}
		public void WriteIvBytes(byte[] value)
		{
			try {
				processor.GetKey().SetInverseQ(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 366, 297) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteIvRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetKey().SetInverseQ(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteIvText(string value)
		{
			try {
				processor.GetKey().SetInverseQ(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the key's modulus, which the three writers after it set.
		/// </summary>
		public byte[] ReadNonceBytes()
		{
			return processor.GetKey().GetModulus();
		}
		public void WriteNonceBytes(byte[] value)
		{
			try {
				processor.GetKey().SetModulus(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 726, 657) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteNonceRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetKey().SetModulus(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteNonceText(string value)
		{
			try {
				processor.GetKey().SetModulus(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the key's prime P value, which the three writers after it set.
		/// </summary>
		public byte[] ReadSaltBytes()
		{
			return processor.GetKey().GetPrimeP();
		}
		public void WriteSaltBytes(byte[] value)
		{
			try {
				processor.GetKey().SetPrimeP(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 855, 784) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteSaltRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetKey().SetPrimeP(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteSaltText(string value)
		{
			try {
				processor.GetKey().SetPrimeP(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Exports the key's public part as XML text; WriteSaltLabel imports such text back through
		/// ImportPublicXml.
		/// </summary>
		public string ReadSaltText()
		{
			return processor.GetKey().ExportPublicXml();
		}
		public void WriteSaltLabel(string value)
		{
			try {
				processor.GetKey().ImportPublicXml(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Exports the private part as XML text; WriteTagText imports such text back through
		/// ImportPrivateXml.
		/// </summary>
		public string ReadLabelText()
		{
			return processor.GetKey().ExportPrivateXml();
		}
		public void WriteTagText(string value)
		{
			try {
				processor.GetKey().ImportPrivateXml(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the key's prime Q value, which the three writers after it set.
		/// </summary>
		public byte[] ReadTagBytes()
		{
			return processor.GetKey().GetPrimeQ();
		}
		public void WriteTagBytes(byte[] value)
		{
			try {
				processor.GetKey().SetPrimeQ(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 534, 593) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteTagRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetKey().SetPrimeQ(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteTagValueText(string value)
		{
			try {
				processor.GetKey().SetPrimeQ(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the processor's output file name, which WriteCipherName sets and the constructor
		/// starts blank.
		/// </summary>
		public string ReadTagValue()
		{
			return processor.GetOutputFileName();
		}
		public void WriteCipherName(string value)
		{
			try {
				processor.SetOutputFileName(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the bytes that processor.GetError gives.
		/// </summary>
		public byte[] ReadCipherBytes()
		{
			return processor.GetError();
		}
		/// <summary>
		/// Reports the processor's overwrite setting, which is false after construction.
		/// </summary>
		public bool ReadCipherFlag()
		{
			return processor.GetOverwrite();
		}
		public void WriteCipherFlag(bool value)
		{
			try {
				processor.SetOverwrite(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// The recipient certificate slot: the same holder overloads as for the signing
		/// certificate, but passed to SetRecipientCertificate.
		/// </summary>
		public void ClearCipherOptions()
		{
			try {
				processor.SetRecipientCertificate(null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetDefaultCipherOptions()
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherFlag(bool flag)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherText(string name)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(name));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherNamedFlag(string name, bool flag)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(name, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// A non-null array goes through CloneValue before the holder is built, as in
		/// SetBytesOptions.
		/// </summary>
		public void SetCipherBytes(byte[] data)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 306, 373) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherBytesFlag(byte[] data, bool flag)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 712, 655) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherParts(int storeType, string store, string password, string subject)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(storeType, store, password, subject));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherPartsFlag(int storeType, string store, string password, string subject, bool flag)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(storeType, store, password, subject, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherBytesParts(int storeType, string store, string password, byte[] data)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 637, 570) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherBytesPartsFlag(int storeType, string store, string password, byte[] data, bool flag)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 659, 724) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherKeyParts(int storeType, byte[] store, string password, string subject)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 693, 754) : null, password, subject));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherKeyPartsFlag(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 807, 864) : null, password, subject, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Both arrays are null-checked and routed through CloneValue independently.
		/// </summary>
		public void SetCipherTwoByteParts(int storeType, byte[] store, string password, byte[] data)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 871, 800) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 990, 921) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetCipherTwoByteFlagParts(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try {
				processor.SetRecipientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 181, 242) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 558, 617) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// From here to ReadBlockText, the readers and writers mirror the signing-certificate ones
		/// field for field, but act on GetRecipientCertificate.
		/// </summary>
		public string ReadCipherSignatureText()
		{
			return processor.GetRecipientCertificate().GetEffectiveDate();
		}
		public byte[] ReadCipherPayload()
		{
			return processor.GetRecipientCertificate().GetEncoded();
		}
		/// <summary>
		/// Acts on the holder GetRecipientCertificate returns at call time, so the holder installed
		/// by the last SetCipher* call is the one edited.
		/// </summary>
		public void WriteCipherPayload(byte[] value)
		{
			try {
				processor.GetRecipientCertificate().SetEncoded(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 573, 634) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteCipherPayloadRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientCertificate().SetEncoded(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Text goes through BufferHelper.ToBytes, with no charset argument.
		/// </summary>
		public void WriteCipherPayloadText(string value)
		{
			try {
				processor.GetRecipientCertificate().SetEncoded(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadCipherLabel()
		{
			return processor.GetRecipientCertificate().GetExpirationDate();
		}
		public string ReadCipherValue()
		{
			return processor.GetRecipientCertificate().GetExtendedKeyUsage();
		}
		public void WriteCipherValueText(string value)
		{
			try {
				processor.GetRecipientCertificate().SetExtendedKeyUsage(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadCipherSortKey()
		{
			return processor.GetRecipientCertificate().GetFingerprint();
		}
		public string ReadCipherConvertible()
		{
			return processor.GetRecipientCertificate().GetIssuer();
		}
		public string ReadCipherEquatable()
		{
			return processor.GetRecipientCertificate().GetPrivateKey();
		}
		/// <summary>
		/// Reports through HasPrivateKey whether the recipient certificate holds a private key.
		/// </summary>
		public bool ReadCipherActive()
		{
			return processor.GetRecipientCertificate().HasPrivateKey();
		}
		public string ReadCipherEnumerable()
		{
			return processor.GetRecipientCertificate().GetPrivateKeyContainer();
		}
		public string ReadCipherFormat()
		{
			return processor.GetRecipientCertificate().GetPublicKey();
		}
		public string ReadCipherComparable()
		{
			return processor.GetRecipientCertificate().GetPublicKeyAlgorithm();
		}
		public void WriteCipherNameText(string value)
		{
			try {
				processor.GetRecipientCertificate().SetPublicKeyAlgorithm(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the recipient certificate's public key length.
		/// </summary>
		public int ReadCipherMode()
		{
			return processor.GetRecipientCertificate().GetPublicKeyLength();
		}
		public string ReadCipherModeText()
		{
			return processor.GetRecipientCertificate().GetSerialNumber();
		}
		public string ReadCipherModeEquatable()
		{
			return processor.GetRecipientCertificate().GetSignatureAlgorithm();
		}
		/// <summary>
		/// Returns the recipient certificate's store bytes, which the three writers after it set.
		/// </summary>
		public byte[] ReadCipherIv()
		{
			return processor.GetRecipientCertificate().GetStore();
		}
		public void WriteCipherIv(byte[] value)
		{
			try {
				processor.GetRecipientCertificate().SetStore(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 947, 1012) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteCipherIvRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientCertificate().SetStore(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteCipherIvText(string value)
		{
			try {
				processor.GetRecipientCertificate().SetStore(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the recipient certificate's store password, which WriteCipherPadding sets.
		/// </summary>
		public string ReadCipherPadding()
		{
			return processor.GetRecipientCertificate().GetStorePassword();
		}
		public void WriteCipherPadding(string value)
		{
			try {
				processor.GetRecipientCertificate().SetStorePassword(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the recipient certificate's store type code, laid out like StoreTypeNames.
		/// </summary>
		public int ReadPaddingMode()
		{
			return processor.GetRecipientCertificate().GetStoreType();
		}
		/// <summary>
		/// Maps the code through StoreTypeNames; for example, 0 gives USER and 18 throws.
		/// </summary>
		public string PaddingModeName()
		{
			try {
				return NameOf(StoreTypeNames, ReadPaddingMode());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WritePaddingMode(int value)
		{
			try {
				processor.GetRecipientCertificate().SetStoreType(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Parses a store type name for the recipient certificate. It uses the same table as
		/// SetKeyStoreTypeByName but its own cache, EnumCache.PaddingModes; for example, XMLFILE
		/// writes 16.
		/// </summary>
		public void SetPaddingModeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 600, 526);
				if (name != null)
				{
					if (EnumCache.PaddingModes == null)
					{
						// This cache is separate from EnumCache.KeyStoreTypes but is built from
						// the same StoreTypeNames, so both resolve a name to the same code.
						EnumCache.PaddingModes = CreateNameMap(StoreTypeNames);
					}
					int type;
					if (EnumCache.PaddingModes.TryGetValue(name, out type))
					{
						WritePaddingMode(type);
						return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the recipient certificate's subject, which WritePaddingText sets.
		/// </summary>
		public string ReadPaddingText()
		{
			return processor.GetRecipientCertificate().GetSubject();
		}
		public void WritePaddingText(string value)
		{
			try {
				processor.GetRecipientCertificate().SetSubject(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadPaddingCollection()
		{
			return processor.GetRecipientCertificate().GetSubjectAltNames();
		}
		/// <summary>
		/// Returns the recipient certificate's MD5 thumbprint, while the next two readers return
		/// the SHA-1 and SHA-256 thumbprints.
		/// </summary>
		public string ReadPaddingEquatable()
		{
			return processor.GetRecipientCertificate().GetThumbprintMd5();
		}
		public string ReadPaddingComparable()
		{
			return processor.GetRecipientCertificate().GetThumbprintSha1();
		}
		public string ReadPaddingOrdered()
		{
			return processor.GetRecipientCertificate().GetThumbprintSha256();
		}
		public string ReadPaddingEnumerable()
		{
			return processor.GetRecipientCertificate().GetUsage();
		}
		public void WritePaddingOrdered(string value)
		{
			try {
				processor.GetRecipientCertificate().SetUsage(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the recipient certificate's integer usage flags, which WriteBlockSize sets.
		/// </summary>
		public int ReadBlockSize()
		{
			return processor.GetRecipientCertificate().GetUsageFlags();
		}
		public void WriteBlockSize(int value)
		{
			try {
				processor.GetRecipientCertificate().SetUsageFlags(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the recipient certificate's version string.
		/// </summary>
		public string ReadBlockText()
		{
			return processor.GetRecipientCertificate().GetVersion();
		}
		/// <summary>
		/// The recipient key slot: this passes null to SetRecipientKey instead of a container.
		/// </summary>
		public void ClearBlockOptions()
		{
			try {
				processor.SetRecipientKey(null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetDefaultBlockOptions()
		{
			try {
				processor.SetRecipientKey(new RsaKeyContainer());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Modulus and exponent each go through CloneValue when non-null before the recipient key
		/// container is built.
		/// </summary>
		public void SetBlockPair(byte[] modulus, byte[] exponent)
		{
			try {
				processor.SetRecipientKey(new RsaKeyContainer(modulus != null ? (byte[])EncryptingStream.CloneValue<Array>(modulus, 818, 885) : null, exponent != null ? (byte[])EncryptingStream.CloneValue<Array>(exponent, 543, 600) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// The six arrays are handled as in SetKeyMaterial: CloneValue for the first five, and
		/// Array.Clone for the sixth.
		/// </summary>
		public void SetBlockMaterial(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6)
		{
			try {
				processor.SetRecipientKey(new RsaKeyContainer(part1 != null ? (byte[])EncryptingStream.CloneValue<Array>(part1, 292, 355) : null, part2 != null ? (byte[])EncryptingStream.CloneValue<Array>(part2, 155, 220) : null, part3 != null ? (byte[])EncryptingStream.CloneValue<Array>(part3, 692, 755) : null, part4 != null ? (byte[])EncryptingStream.CloneValue<Array>(part4, 854, 785) : null, part5 != null ? (byte[])EncryptingStream.CloneValue<Array>(part5, 407, 464) : null, part6 != null ? (byte[])part6.Clone() : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// The recipient key's writers follow the same order as those for GetKey: D, DP, DQ,
		/// exponent, inverse Q, modulus, prime P, the XML import and export, then prime Q.
		/// </summary>
		public byte[] ReadBlockBytes()
		{
			return processor.GetRecipientKey().GetPrivateD();
		}
		public void WriteBlockBytes(byte[] value)
		{
			try {
				processor.GetRecipientKey().SetPrivateD(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 745, 686) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientKey().SetPrivateD(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockText(string value)
		{
			try {
				processor.GetRecipientKey().SetPrivateD(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockKey()
		{
			return processor.GetRecipientKey().GetDp();
		}
		public void WriteBlockKey(byte[] value)
		{
			try {
				processor.GetRecipientKey().SetDp(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 188, 251) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockKeyRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientKey().SetDp(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockKeyText(string value)
		{
			try {
				processor.GetRecipientKey().SetDp(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockIv()
		{
			return processor.GetRecipientKey().GetDq();
		}
		public void WriteBlockIv(byte[] value)
		{
			try {
				processor.GetRecipientKey().SetDq(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 620, 555) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockIvRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientKey().SetDq(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockIvText(string value)
		{
			try {
				processor.GetRecipientKey().SetDq(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockNonce()
		{
			return processor.GetRecipientKey().ContributorUri();
		}
		public void WriteBlockNonce(byte[] value)
		{
			try {
				processor.GetRecipientKey().SetExponent(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 279, 336) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockNonceRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientKey().SetExponent(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockNonceText(string value)
		{
			try {
				processor.GetRecipientKey().SetExponent(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockSalt()
		{
			return processor.GetRecipientKey().GetInverseQ();
		}
		public void WriteBlockSalt(byte[] value)
		{
			try {
				processor.GetRecipientKey().SetInverseQ(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 272, 343) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockSaltRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientKey().SetInverseQ(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockSaltText(string value)
		{
			try {
				processor.GetRecipientKey().SetInverseQ(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockTag()
		{
			return processor.GetRecipientKey().GetModulus();
		}
		public void WriteBlockTag(byte[] value)
		{
			try {
				processor.GetRecipientKey().SetModulus(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 74, 13) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockTagRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientKey().SetModulus(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockTagText(string value)
		{
			try {
				processor.GetRecipientKey().SetModulus(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockLabel()
		{
			return processor.GetRecipientKey().GetPrimeP();
		}
		public void WriteBlockLabel(byte[] value)
		{
			try {
				processor.GetRecipientKey().SetPrimeP(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 815, 872) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockLabelRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientKey().SetPrimeP(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockLabelText(string value)
		{
			try {
				processor.GetRecipientKey().SetPrimeP(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Exports the recipient key's public part as XML; WriteBlockValueText imports it.
		/// </summary>
		public string ReadBlockValueText()
		{
			return processor.GetRecipientKey().ExportPublicXml();
		}
		public void WriteBlockValueText(string value)
		{
			try {
				processor.GetRecipientKey().ImportPublicXml(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Exports the recipient key's private part as XML; WriteBlockEnumerable imports it.
		/// </summary>
		public string ReadBlockEnumerable()
		{
			return processor.GetRecipientKey().ExportPrivateXml();
		}
		public void WriteBlockEnumerable(string value)
		{
			try {
				processor.GetRecipientKey().ImportPrivateXml(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockPayload()
		{
			return processor.GetRecipientKey().GetPrimeQ();
		}
		public void WriteBlockPayload(byte[] value)
		{
			try {
				processor.GetRecipientKey().SetPrimeQ(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 315, 380) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockPayloadRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetRecipientKey().SetPrimeQ(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockPayloadText(string value)
		{
			try {
				processor.GetRecipientKey().SetPrimeQ(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// The signer certificate slot: the third copy of the holder overloads, passed to
		/// SetSignerCertificate.
		/// </summary>
		public void ClearBlockPayloadOptions()
		{
			try {
				processor.SetSignerCertificate(null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetDefaultBlockPayloadOptions()
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockFlag(bool flag)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockText(string name)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(name));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockNamedFlag(string name, bool flag)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(name, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// A non-null array goes through CloneValue before it reaches the holder constructor.
		/// </summary>
		public void SetBlockBytes(byte[] data)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 75, 12) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockBytesFlag(byte[] data, bool flag)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 20, 83) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockParts(int storeType, string store, string password, string subject)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(storeType, store, password, subject));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockPartsFlag(int storeType, string store, string password, string subject, bool flag)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(storeType, store, password, subject, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockBytesParts(int storeType, string store, string password, byte[] data)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 822, 881) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockBytesPartsFlag(int storeType, string store, string password, byte[] data, bool flag)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 700, 763) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockKeyParts(int storeType, byte[] store, string password, string subject)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 14, 73) : null, password, subject));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockKeyPartsFlag(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 629, 562) : null, password, subject, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockTwoByteParts(int storeType, byte[] store, string password, byte[] data)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 238, 169) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 174, 233) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetBlockTwoByteFlagParts(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try {
				processor.SetSignerCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<Array>(store, 492, 427) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<Array>(data, 364, 299) : null, flag));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Reads the signer certificate's effective date; this and the readers and writers after it
		/// act on GetSignerCertificate.
		/// </summary>
		public string ReadBlockCodeText()
		{
			return processor.GetSignerCertificate().GetEffectiveDate();
		}
		public byte[] ReadBlockCodeBytes()
		{
			return processor.GetSignerCertificate().GetEncoded();
		}
		/// <summary>
		/// Edits the holder currently returned by GetSignerCertificate.
		/// </summary>
		public void WriteBlockCodeBytes(byte[] value)
		{
			try {
				processor.GetSignerCertificate().SetEncoded(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 333, 266) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerCertificate().SetEncoded(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeText(string value)
		{
			try {
				processor.GetSignerCertificate().SetEncoded(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadBlockCodeConvertible()
		{
			return processor.GetSignerCertificate().GetExpirationDate();
		}
		public string ReadBlockCodeObject()
		{
			return processor.GetSignerCertificate().GetExtendedKeyUsage();
		}
		public void WriteBlockCodeObjectText(string value)
		{
			try {
				processor.GetSignerCertificate().SetExtendedKeyUsage(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadBlockCodeComparable()
		{
			return processor.GetSignerCertificate().GetFingerprint();
		}
		public string ReadBlockCodeConvertibleText()
		{
			return processor.GetSignerCertificate().GetIssuer();
		}
		public string ReadBlockCodeCollection()
		{
			return processor.GetSignerCertificate().GetPrivateKey();
		}
		/// <summary>
		/// Reports through HasPrivateKey whether the signer certificate holds a private key.
		/// </summary>
		public bool ReadBlockCodeFlag()
		{
			return processor.GetSignerCertificate().HasPrivateKey();
		}
		public string ReadBlockCodeEnumerable()
		{
			return processor.GetSignerCertificate().GetPrivateKeyContainer();
		}
		public string ReadBlockCodeFormat()
		{
			return processor.GetSignerCertificate().GetPublicKey();
		}
		public string ReadBlockCodeCloneable()
		{
			return processor.GetSignerCertificate().GetPublicKeyAlgorithm();
		}
		public void WriteBlockCodeName(string value)
		{
			try {
				processor.GetSignerCertificate().SetPublicKeyAlgorithm(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public int ReadBlockCodeValue()
		{
			return processor.GetSignerCertificate().GetPublicKeyLength();
		}
		public string ReadBlockCodeSortable()
		{
			return processor.GetSignerCertificate().GetSerialNumber();
		}
		public string ReadBlockCodeCharSequence()
		{
			return processor.GetSignerCertificate().GetSignatureAlgorithm();
		}
		/// <summary>
		/// Returns the signer certificate's store bytes, which the three writers after it set.
		/// </summary>
		public byte[] ReadBlockCodeOptionalBytes()
		{
			return processor.GetSignerCertificate().GetStore();
		}
		public void WriteBlockCodeData(byte[] value)
		{
			try {
				processor.GetSignerCertificate().SetStore(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 866, 805) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeDataRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerCertificate().SetStore(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeDataText(string value)
		{
			try {
				processor.GetSignerCertificate().SetStore(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadBlockCodeNames()
		{
			return processor.GetSignerCertificate().GetStorePassword();
		}
		public void WriteBlockCodeNames(string value)
		{
			try {
				processor.GetSignerCertificate().SetStorePassword(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the signer certificate's store type code.
		/// </summary>
		public int ReadBlockCodeType()
		{
			return processor.GetSignerCertificate().GetStoreType();
		}
		/// <summary>
		/// Maps the code through StoreTypeNames; for example, 13 gives SSHPUBLIC_KEY_FILE.
		/// </summary>
		public string BlockCodeTypeName()
		{
			try {
				return NameOf(StoreTypeNames, ReadBlockCodeType());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeType(int value)
		{
			try {
				processor.GetSignerCertificate().SetStoreType(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Resolves a store type name for the signer certificate, cached in
		/// EnumCache.BlockCodeTypes; for example, PPKBLOB maps to 15 and is written through
		/// WriteBlockCodeType.
		/// </summary>
		public void SetBlockCodeTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 650, 732);
				if (name != null)
				{
					if (EnumCache.BlockCodeTypes == null)
					{
						// Built from StoreTypeNames on first use, like the other two store type
						// caches.
						EnumCache.BlockCodeTypes = CreateNameMap(StoreTypeNames);
					}
					int type;
					if (EnumCache.BlockCodeTypes.TryGetValue(name, out type))
					{
						WriteBlockCodeType(type);
						return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadBlockCodeTypeText()
		{
			return processor.GetSignerCertificate().GetSubject();
		}
		public void WriteBlockCodeTypeText(string value)
		{
			try {
				processor.GetSignerCertificate().SetSubject(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadBlockCodeTypeEquatable()
		{
			return processor.GetSignerCertificate().GetSubjectAltNames();
		}
		public string ReadBlockCodeTypeValue()
		{
			return processor.GetSignerCertificate().GetThumbprintMd5();
		}
		public string ReadBlockCodeTypeConvertible()
		{
			return processor.GetSignerCertificate().GetThumbprintSha1();
		}
		public string ReadBlockCodeTypeComparable()
		{
			return processor.GetSignerCertificate().GetThumbprintSha256();
		}
		public string ReadBlockCodeTypeFormat()
		{
			return processor.GetSignerCertificate().GetUsage();
		}
		public void WriteBlockCodeTypeAlt(string value)
		{
			try {
				processor.GetSignerCertificate().SetUsage(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the signer certificate's integer usage flags, which WriteBlockCodeTypeMode sets.
		/// </summary>
		public int ReadBlockCodeTypeMode()
		{
			return processor.GetSignerCertificate().GetUsageFlags();
		}
		public void WriteBlockCodeTypeMode(int value)
		{
			try {
				processor.GetSignerCertificate().SetUsageFlags(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public string ReadBlockCodeTypeEnumerable()
		{
			return processor.GetSignerCertificate().GetVersion();
		}
		/// <summary>
		/// The signer key slot: this passes null to SetSignerKey instead of a container.
		/// </summary>
		public void ClearBlockCodeOptions()
		{
			try {
				processor.SetSignerKey(null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void SetDefaultBlockCodeOptions()
		{
			try {
				processor.SetSignerKey(new RsaKeyContainer());
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Modulus and exponent each go through CloneValue when non-null.
		/// </summary>
		public void SetBlockCodePair(byte[] modulus, byte[] exponent)
		{
			try {
				processor.SetSignerKey(new RsaKeyContainer(modulus != null ? (byte[])EncryptingStream.CloneValue<Array>(modulus, 444, 507) : null, exponent != null ? (byte[])EncryptingStream.CloneValue<Array>(exponent, 440, 511) : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Same six-array layout as SetKeyMaterial, with Array.Clone for the sixth array.
		/// </summary>
		public void SetBlockCodeMaterial(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6)
		{
			try {
				processor.SetSignerKey(new RsaKeyContainer(part1 != null ? (byte[])EncryptingStream.CloneValue<Array>(part1, 623, 552) : null, part2 != null ? (byte[])EncryptingStream.CloneValue<Array>(part2, 834, 773) : null, part3 != null ? (byte[])EncryptingStream.CloneValue<Array>(part3, 829, 890) : null, part4 != null ? (byte[])EncryptingStream.CloneValue<Array>(part4, 813, 874) : null, part5 != null ? (byte[])EncryptingStream.CloneValue<Array>(part5, 73, 14) : null, part6 != null ? (byte[])part6.Clone() : null));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the signer key's D value; the writers after it cover D, DP, DQ, exponent,
		/// inverse Q, modulus, prime P, the XML forms and prime Q in that order.
		/// </summary>
		public byte[] ReadBlockCodeKey()
		{
			return processor.GetSignerKey().GetPrivateD();
		}
		public void WriteBlockCodeKey(byte[] value)
		{
			try {
				processor.GetSignerKey().SetPrivateD(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 570, 637) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeKeyRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerKey().SetPrivateD(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeKeyText(string value)
		{
			try {
				processor.GetSignerKey().SetPrivateD(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockCodeIv()
		{
			return processor.GetSignerKey().GetDp();
		}
		public void WriteBlockCodeIv(byte[] value)
		{
			try {
				processor.GetSignerKey().SetDp(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 162, 229) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeIvRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerKey().SetDp(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeIvText(string value)
		{
			try {
				processor.GetSignerKey().SetDp(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockCodeNonce()
		{
			return processor.GetSignerKey().GetDq();
		}
		public void WriteBlockCodeNonce(byte[] value)
		{
			try {
				processor.GetSignerKey().SetDq(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 703, 760) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeNonceRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerKey().SetDq(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeNonceText(string value)
		{
			try {
				processor.GetSignerKey().SetDq(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockCodeSalt()
		{
			return processor.GetSignerKey().ContributorUri();
		}
		public void WriteBlockCodeSalt(byte[] value)
		{
			try {
				processor.GetSignerKey().SetExponent(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 923, 988) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeSaltRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerKey().SetExponent(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeSaltText(string value)
		{
			try {
				processor.GetSignerKey().SetExponent(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockCodeTag()
		{
			return processor.GetSignerKey().GetInverseQ();
		}
		public void WriteBlockCodeTag(byte[] value)
		{
			try {
				processor.GetSignerKey().SetInverseQ(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 990, 921) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeTagRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerKey().SetInverseQ(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeTagText(string value)
		{
			try {
				processor.GetSignerKey().SetInverseQ(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockCodeLabel()
		{
			return processor.GetSignerKey().GetModulus();
		}
		public void WriteBlockCodeLabel(byte[] value)
		{
			try {
				processor.GetSignerKey().SetModulus(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 448, 391) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeLabelRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerKey().SetModulus(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeLabelText(string value)
		{
			try {
				processor.GetSignerKey().SetModulus(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockCodeValueBytes()
		{
			return processor.GetSignerKey().GetPrimeP();
		}
		public void WriteBlockCodeValueBytes(byte[] value)
		{
			try {
				processor.GetSignerKey().SetPrimeP(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 39, 96) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeValueRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerKey().SetPrimeP(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodeValueText(string value)
		{
			try {
				processor.GetSignerKey().SetPrimeP(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Exports the signer key's public part as XML; WriteBlockCodeValueAlt imports it.
		/// </summary>
		public string ReadBlockCodeValueText()
		{
			return processor.GetSignerKey().ExportPublicXml();
		}
		public void WriteBlockCodeValueAlt(string value)
		{
			try {
				processor.GetSignerKey().ImportPublicXml(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Exports the signer key's private part as XML; WriteBlockCodeEnumerableText imports it.
		/// </summary>
		public string ReadBlockCodeEnumerableText()
		{
			return processor.GetSignerKey().ExportPrivateXml();
		}
		public void WriteBlockCodeEnumerableText(string value)
		{
			try {
				processor.GetSignerKey().ImportPrivateXml(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public byte[] ReadBlockCodePayloadBytes()
		{
			return processor.GetSignerKey().GetPrimeQ();
		}
		public void WriteBlockCodePayloadBytes(byte[] value)
		{
			try {
				processor.GetSignerKey().SetPrimeQ(value != null ? (byte[])EncryptingStream.CloneValue<Array>(value, 413, 474) : null);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodePayloadRange(byte[] buffer, int offset, int length)
		{
			try {
				processor.GetSignerKey().SetPrimeQ(BufferHelper.CopyRange(buffer, offset, length));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		public void WriteBlockCodePayloadText(string value)
		{
			try {
				processor.GetSignerKey().SetPrimeQ(BufferHelper.ToBytes(value));
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Reports the processor's detached setting, which is false after construction and which
		/// WriteCompletionFlag changes.
		/// </summary>
		public bool ReadCompletionFlag()
		{
			return processor.IsDetached();
		}
		public void WriteCompletionFlag(bool value)
		{
			try {
				processor.SetDetached(value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Asks the processor for a value by name through QueryProperty; an OpmlException arrives
		/// as CryptoWrapperException.
		/// </summary>
		public string ReadNamedValue(string name)
		{
			try {
				return processor.QueryProperty(name);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Runs processor.GenerateKeyPair and wraps an OpmlException from it.
		/// </summary>
		public void ResetSession()
		{
			try {
				processor.GenerateKeyPair();
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Runs processor.Encrypt, with the processor in whatever state the writers above have left
		/// it.
		/// </summary>
		public void ResetMac()
		{
			try {
				processor.Encrypt();
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Runs processor.Decrypt, which likewise depends on the settings made before the call.
		/// </summary>
		public void ResetKeyPair()
		{
			try {
				processor.Decrypt();
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Runs processor.Reset.
		/// </summary>
		public void ResetHash()
		{
			try {
				processor.Reset();
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Casts the Stream to StreamAdapter before setting it as the processor's input stream. A
		/// Stream of any other type throws InvalidCastException, which falls outside the catch and
		/// is not wrapped. A null passes the cast and reaches SetInputStream as null.
		/// </summary>
		public void WriteStreamEncrypted(Stream value)
		{
			try {
				processor.SetInputStream((StreamAdapter)value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Uses the same cast rule as WriteStreamEncrypted, but sets the processor's output stream.
		/// </summary>
		public void ReadStreamDecrypted(Stream value)
		{
			try {
				processor.SetOutputStream((StreamAdapter)value);
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Runs processor.SignHash.
		/// </summary>
		public void ResetCipher()
		{
			try {
				processor.SignHash();
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Returns the result of processor.VerifyHash. An OpmlException from that call surfaces as
		/// CryptoWrapperException, separate from a false result.
		/// </summary>
		public bool ReadVerified()
		{
			try {
				return processor.VerifyHash();
			} catch (OpmlException e) { throw new CryptoWrapperException(e); }
		}
		/// <summary>
		/// Reached through CryptoBase.OnError, and does nothing when no listener is set. An
		/// override replaces this forwarding, so it must call the base method if the listener
		/// should still be told.
		/// </summary>
		public virtual void NotifyMessage(int code, string message) {if (listener != null) listener.OnError(code, message);}
		/// <summary>
		/// Reached through CryptoBase.OnProgress, and passes current and total on unchanged when a
		/// listener is set.
		/// </summary>
		public virtual void NotifyProgress(long current, int total) {if (listener != null) listener.OnProgress(current, total);}
	}
}
