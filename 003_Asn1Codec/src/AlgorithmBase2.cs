/*
 * Builds a JOSE-style header as a JSON object from per-field buffers, derives keys from passwords
 * with PBKDF1 or PBKDF2, and computes Poly1305 tags over streamed input, with helpers that split
 * dotted text, drain a stream into a buffer and turn a certificate into EC key material.
 * AlgorithmBase2 collects header values through setters, and ToString gathers subclass fields,
 * fixed header names, the encoded iv and tag, and custom parameters into one list before writing
 * it out, unless a stored payload takes precedence. PasswordKeyDeriver must be configured before
 * DeriveKey, which validates every setting first. Poly1305Processor moves from initial to updating
 * to finished, loading its 32-byte key on the first block and producing the tag on the final one.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal abstract partial class AlgorithmBase2 : ConnectionBase
	{
		private ByteBuffer2 critical;
		private ByteBuffer2 webKey;
		private ByteBuffer2 keyId;
		private ByteBuffer2 thumbprintSha256;
		private ByteBuffer2 payload;
		/// <summary>
		/// Holds most of the header value buffers, the custom parameter list and the two string
		/// lists compared by ValidateWebKeys; ClearFields resets all of them together.
		/// </summary>
		private ZipOutputStream.Buffers buffers;
		internal int bufferOffset;
		internal ByteBuffer2 encodedHeader;
		internal ByteBuffer2 outputBuffer;
		internal ExtensionChecks rawStream;
		internal int flags;
		/// <summary>
		/// Subclasses add their own fields here, and ToString calls it first, so those fields come
		/// before every fixed header in the JSON output.
		/// </summary>
		protected internal abstract void WriteFields(EntryList fields);
		/// <summary>
		/// Every buffer and list is created before ClearFields runs, because ClearFields calls a
		/// reset on each of them.
		/// </summary>
		public AlgorithmBase2()
		{
			buffers = new ZipOutputStream.Buffers();
			buffers.PrimaryBuffer = new ByteBuffer2();
			critical = new ByteBuffer2();
			webKey = new ByteBuffer2();
			jwkSetUrl = new ByteBuffer2();
			keyId = new ByteBuffer2();
			buffers.SecondaryBuffer = new ByteBuffer2();
			buffers.LocalBuffer = new ByteBuffer2();
			buffers.CentralBuffer = new ByteBuffer2();
			thumbprintSha256 = new ByteBuffer2();
			buffers.ExtraBuffer = new ByteBuffer2();
			buffers.TempBuffer = new ByteBuffer2();
			buffers.ScratchBuffer = new ByteBuffer2();
			payload = new ByteBuffer2();
			buffers.EntryList = new EntryList();
			buffers.SourceStream = new StringList();
			buffers.TargetStream = new StringList();
			ClearFields();
		}
		/// <summary>
		/// Stored in PrimaryBuffer and written under "cty" only when that buffer is non-empty.
		/// </summary>
		public void SetContentType(string value)
		{
			buffers.PrimaryBuffer.i(value);
		}
		public string GetContentType()
		{
			object value = buffers.PrimaryBuffer.Q();
			return value as string;
		}
		public void SetCritical(string value)
		{
			critical.i(value);
		}
		/// <summary>
		/// Returns the value stored by SetCritical, which ToString emits under "crit".
		/// </summary>
		public string GetDnTag()
		{
			object value = critical.Q();
			return (string)value;
		}
		public void SetWebKey(string value)
		{
			webKey.i(value);
		}
		public string GetWebKey()
		{
			object value = webKey.Q();
			return value as string;
		}
		public void SetJwkSetUrl(string value)
		{
			jwkSetUrl.i(value);
		}
		public string GetJwkSetUrl()
		{
			object value = jwkSetUrl.Q();
			return (string)value;
		}
		public void SetKeyId(string value)
		{
			keyId.i(value);
		}
		public string GetKeyId()
		{
			object value = keyId.Q();
			return value as string;
		}
		/// <summary>
		/// Stored in SecondaryBuffer and emitted as "typ"; GetTag reads the same buffer back.
		/// </summary>
		public void SetType(string value)
		{
			buffers.SecondaryBuffer.i(value);
		}
		public string GetTag()
		{
			object value = buffers.SecondaryBuffer.Q();
			return value as string;
		}
		public void SetCertificateChain(string value)
		{
			buffers.LocalBuffer.i(value);
		}
		public string GetCertificateChain()
		{
			object value = buffers.LocalBuffer.Q();
			return (string)value;
		}
		public void SetThumbprint(string value)
		{
			buffers.CentralBuffer.i(value);
		}
		public string GetThumbprint()
		{
			object value = buffers.CentralBuffer.Q();
			return (string)value;
		}
		public void SetThumbprintSha256(string value)
		{
			thumbprintSha256.i(value);
		}
		public string GetThumbprintSha256()
		{
			object value = thumbprintSha256.Q();
			return value as string;
		}
		public void SetX5u(string value)
		{
			buffers.ExtraBuffer.i(value);
		}
		public string GetX5u()
		{
			object value = buffers.ExtraBuffer.Q();
			return value as string;
		}
		/// <summary>
		/// Kept as raw bytes; ToString encodes them through SignatureCryptoHelper.W only when it
		/// builds the "iv" field.
		/// </summary>
		public void SetIv(byte[] value)
		{
			buffers.TempBuffer.u(value);
		}
		public byte[] GetIv()
		{
			object value = buffers.TempBuffer.j();
			return value as byte[];
		}
		/// <summary>
		/// Raw bytes for the "tag" header, read back by GetTag3 and encoded the same way as the iv.
		/// </summary>
		public void SetTag(byte[] value)
		{
			buffers.ScratchBuffer.u(value);
		}
		public byte[] GetTag3()
		{
			object value = buffers.ScratchBuffer.j();
			return value as byte[];
		}
		/// <summary>
		/// A non-empty payload makes ToString and WritePayloadTo skip header assembly entirely and
		/// work from this text instead.
		/// </summary>
		public void SetPayload(string value)
		{
			payload.i(value);
		}
		public string GetPayload()
		{
			object value = payload.Q();
			return (string)value;
		}
		public void Reset()
		{
			ClearFields();
		}
		/// <summary>
		/// Custom parameters are added after all fixed headers in ToString, and their names are not
		/// checked against the fixed header names here.
		/// </summary>
		public void AddParameter(string name, string value, int valueType)
		{
			AddHeaderField(buffers.EntryList, name, value, valueType);
		}
		public EntryList GetParameters()
		{
			object parameters = buffers.EntryList;
			return (EntryList)parameters;
		}
		/// <summary>
		/// The list is cleared before copying, so this replaces the stored parameters rather than
		/// adding to them.
		/// </summary>
		public void AppendParameters(EntryList parameters)
		{
			TableInfoCollection.ClearArrayList<ArrayList>(buffers.EntryList, 420, 455);
			for (int index = 0; index < parameters.ItemCount(); index++)
			{
				DavLockEntry.AddAndGetIndex<ArrayList, object>(buffers.EntryList, parameters.GetItemAt(index), 'ē', 259);
			}
		}
		/// <summary>
		/// Returns true when SourceStream is empty; otherwise it returns false at the first
		/// SourceStream entry for which TargetStream.V gives a negative result.
		/// </summary>
		public bool ValidateWebKeys()
		{
			if (buffers.SourceStream.r() > 0)
			{
				for (int index = 0; index < buffers.SourceStream.r(); index++)
				{
					if (buffers.TargetStream.V(buffers.SourceStream.a(index)) < 0)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Two paths: a stored payload is passed through SignatureCryptoHelper.Y and returned, or
		/// the header fields are gathered into a list and written as one JSON object.
		/// </summary>
		public override string ToString()
		{
			ByteBuffer2 output = new ByteBuffer2();
			string result;
			if (payload.S() > 0)
			{
				SignatureCryptoHelper.Y(payload.Q(), output);
				result = output.Q();
			}
			else
			{
				// Order in this list is the output order: subclass fields, then typ, cty, crit,
				// kid, jku, jwk, x5u, x5t, x5t#S256, x5c, iv, tag, then custom parameters.
				EntryList fields = new EntryList();
				WriteFields(fields);
				if (buffers.SecondaryBuffer.S() > 0)
				{
					// Each header is added only when its buffer holds data, so unset headers are
					// left out of the object rather than written empty.
					AddHeaderField(fields, "typ", buffers.SecondaryBuffer.Q(), 2);
				}
				if (buffers.PrimaryBuffer.S() > 0)
				{
					AddHeaderField(fields, "cty", buffers.PrimaryBuffer.Q(), 2);
				}
				if (critical.S() > 0)
				{
					// "crit" is the one fixed header added with value type 1; every other fixed
					// header uses type 2, and the writer receives that type for each field.
					AddHeaderField(fields, "crit", critical.Q(), 1);
				}
				if (keyId.S() > 0)
				{
					AddHeaderField(fields, "kid", keyId.Q(), 2);
				}
				if (jwkSetUrl.S() > 0)
				{
					AddHeaderField(fields, "jku", jwkSetUrl.Q(), 2);
				}
				if (webKey.S() > 0)
				{
					AddHeaderField(fields, "jwk", webKey.Q(), 2);
				}
				if (buffers.ExtraBuffer.S() > 0)
				{
					AddHeaderField(fields, "x5u", buffers.ExtraBuffer.Q(), 2);
				}
				if (buffers.CentralBuffer.S() > 0)
				{
					AddHeaderField(fields, "x5t", buffers.CentralBuffer.Q(), 2);
				}
				if (thumbprintSha256.S() > 0)
				{
					AddHeaderField(fields, "x5t#S256", thumbprintSha256.Q(), 2);
				}
				if (buffers.LocalBuffer.S() > 0)
				{
					AddHeaderField(fields, "x5c", buffers.LocalBuffer.Q(), 2);
				}
				ByteBuffer2 encoded;
				// The iv is encoded over its full length, from offset 0 to S(), into a fresh
				// buffer, and only the encoded text enters the header.
				if (buffers.TempBuffer.S() > 0)
				{
					encoded = new ByteBuffer2();
					SignatureCryptoHelper.W(buffers.TempBuffer.j(), 0, buffers.TempBuffer.S(), encoded);
					AddHeaderField(fields, "iv", encoded.Q(), 2);
				}
				if (buffers.ScratchBuffer.S() > 0)
				{
					encoded = new ByteBuffer2();
					SignatureCryptoHelper.W(buffers.ScratchBuffer.j(), 0, buffers.ScratchBuffer.S(), encoded);
					AddHeaderField(fields, "tag", encoded.Q(), 2);
				}
				// Custom parameters reuse StringPair: the password slot holds the name, the salt
				// slot the value and the iteration count the value type.
				for (int index = 0; index < buffers.EntryList.ItemCount(); index++)
				{
					StringPair parameter = (StringPair)buffers.EntryList.GetItemAt(index);
					AddHeaderField(fields, parameter.GetPassword(), parameter.GetSalt(), parameter.GetIterationCount());
				}
				// The writer is built here and writes the fields in list order between the begin
				// and end object calls; its GetLevel result becomes the returned text.
				JsonStreamWriter writer = new JsonStreamWriter(this, this);
				writer.WriteBeginObject();
				for (int index = 0; index < fields.ItemCount(); index++)
				{
					StringPair field = (StringPair)fields.GetItemAt(index);
					writer.WritePropertyWithValue(field.GetPassword(), field.GetSalt(), field.GetIterationCount());
				}
				writer.WriteEndObject();
				output.i(writer.GetLevel());
				result = output.Q();
			}
			return result;
		}
		/// <summary>
		/// Appends the payload text with its length when present; otherwise the header text from
		/// ConvertToString is passed to SignatureCryptoHelper.f along with the target.
		/// </summary>
		public void WritePayloadTo(ByteBuffer2 target)
		{
			if (payload.S() > 0)
			{
				target.V(payload.Q(), payload.S());
			}
			else
			{
				object text = PrimaryChannel.ConvertToString<object>(this, 953, 'ϲ');
				SignatureCryptoHelper.f((string)text, target);
			}
		}
		/// <summary>
		/// Packs one header entry into a StringPair using the same slot layout that ToString reads
		/// back.
		/// </summary>
		public static void AddHeaderField(EntryList fields, string name, string value, int valueType)
		{
			StringPair field = new StringPair();
			field.SetPassword(name);
			field.SetSalt(value);
			field.SetIterationCount(valueType);
			DavLockEntry.AddAndGetIndex<ArrayList, object>(fields, field, 'ͺ', 874);
		}
		/// <summary>
		/// Empties every value buffer, the parameter list and both string lists, so Reset returns
		/// the object to its just-built state.
		/// </summary>
		private void ClearFields()
		{
			buffers.PrimaryBuffer.K();
			critical.K();
			webKey.K();
			jwkSetUrl.K();
			keyId.K();
			buffers.SecondaryBuffer.K();
			buffers.LocalBuffer.K();
			buffers.CentralBuffer.K();
			thumbprintSha256.K();
			buffers.ExtraBuffer.K();
			buffers.TempBuffer.K();
			buffers.ScratchBuffer.K();
			payload.K();
			TableInfoCollection.ClearArrayList<ArrayList>(buffers.EntryList, 308, 343);
			buffers.SourceStream.K();
			buffers.TargetStream.K();
		}
	}
}

namespace Asn1Codec
{
	internal sealed class JwtConstants
	{
		/// <summary>
		/// Numeric parse states grouped by hundreds, followed by flag and mode values; none of them
		/// are used in this document.
		/// </summary>
		public const int ParseState101 = 101;
		public const int ParseState102 = 102;
		public const int ParseState103 = 103;
		public const int ParseState104 = 104;
		public const int ParseState105 = 105;
		public const int ParseState106 = 106;
		public const int ParseState107 = 107;
		public const int ParseState108 = 108;
		public const int ParseState109 = 109;
		public const int ParseState110 = 110;
		public const int ParseState111 = 111;
		public const int ParseState112 = 112;
		public const int ParseState113 = 113;
		public const int ParseState114 = 114;
		public const int ParseState115 = 115;
		public const int ParseState116 = 116;
		public const int ParseState201 = 201;
		public const int ParseState202 = 202;
		public const int ParseState203 = 203;
		public const int ParseState204 = 204;
		public const int ParseState205 = 205;
		public const int ParseState206 = 206;
		public const int ParseState207 = 207;
		public const int ParseState208 = 208;
		public const int ParseState301 = 301;
		public const int ParseState302 = 302;
		public const int ParseState303 = 303;
		public const int ParseFlagZero = 0;
		public const int ParseFlagOne = 1;
		public const int ParseModeZero = 0;
		public const int ParseModeOne = 1;
		public const string DefaultMarker = "DEF";
		/// <summary>
		/// Registered JWT claim names.
		/// </summary>
		public const string IssuerClaim = "iss";
		public const string SubjectClaim = "sub";
		public const string AudienceClaim = "aud";
		public const string ExpiryClaim = "exp";
		public const string NotBeforeClaim = "nbf";
		public const string IssuedAtClaim = "iat";
		public const string JwtIdClaim = "jti";
		public JwtConstants()
		{
		}
	}
}

namespace Asn1Codec
{
	internal sealed class JwsUtility
	{
		/// <summary>
		/// Chunk size for ReadStreamInto, 131072 bytes (128 KiB).
		/// </summary>
		public const int BufferSize = 131072;
		/// <summary>
		/// Each piece the reader yields after splitting on "." is appended to parts in order, so
		/// "a.b.c" adds three entries.
		/// </summary>
		public static void SplitOnDot(string text, StringList parts)
		{
			QueryStringReader reader = new QueryStringReader();
			reader.f(text, ".");
			reader.j(false);
			while (reader.Q())
			{
				parts.j(reader.b());
			}
		}
		/// <summary>
		/// Reads until Read returns zero or less and appends exactly count bytes of each chunk; an
		/// IOException is rethrown as OpmlException 113 carrying the original error text.
		/// </summary>
		public static void ReadStreamInto(StreamAdapter source, ByteBuffer2 target)
		{
			int count = 0;
			byte[] chunk = new byte[BufferSize];
			try
			{
				while ((count = source.Read(chunk)) > 0)
				{
					target.f(chunk, count);
				}
			}
			catch (IOException ex)
			{
				throw new OpmlException(113, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 202, 243));
			}
		}
		/// <summary>
		/// Despite its name, this converts a certificate into EC parameters and wraps them in a new
		/// EcKeyMaterial.
		/// </summary>
		public static EcKeyMaterial ParseCompact(ByteSource certificate)
		{
			EcKeyMaterial key = new EcKeyMaterial();
			object parameters = SecureMessageProcessor.ConvertCertificateToKey(certificate);
			key.SetParameters((EccParameters)parameters);
			return key;
		}
	}
}

namespace Asn1Codec
{
	internal sealed partial class PasswordKeyDeriver : SessionBase
	{
		/// <summary>
		/// Derivation modes; any value other than 1 takes the PBKDF1 branch in DeriveKey.
		/// </summary>
		public const int Pbkdf1Mode = 0;
		public const int Pbkdf2Mode = 1;
		/// <summary>
		/// IDs 0 to 6 name HMAC algorithms usable with PBKDF2, and 7 to 9 name plain hashes usable
		/// only with PBKDF1; GetHashAlgorithmName maps each ID to its name.
		/// </summary>
		public const int HmacSha1Id = 0;
		public const int HmacSha224Id = 1;
		public const int HmacSha256Id = 2;
		public const int HmacSha384Id = 3;
		public const int HmacSha512Id = 4;
		public const int HmacMd5Id = 5;
		public const int HmacRipeMd160Id = 6;
		public const int Sha1Id = 7;
		public const int Md5Id = 8;
		public const int Md2Id = 9;
		private ByteBuffer2 password;
		private int hashAlgorithm;
		private int derivationMode;
		protected internal IKeyWriter keySourceRef;
		/// <summary>
		/// state.Index holds the iteration count, state.Count the key size in bits, state.Name the
		/// salt, state.Value the derived key, state.IsSet the EncodeKey flag and state.IsValid the
		/// allow-empty-password flag.
		/// </summary>
		private RdnSequenceCodec.RdnEntryState state;
		/// <summary>
		/// Defaults are HMACSHA1, PBKDF2, 10000 iterations and a 1024-bit key; keySourceRef is set
		/// only when source implements IKeyWriter.
		/// </summary>
		public PasswordKeyDeriver(object source, object owner) : base(owner)
		{
			state = new RdnSequenceCodec.RdnEntryState();
			password = new ByteBuffer2();
			state.Name = new ByteBuffer2();
			state.Value = new ByteBuffer2();
			keySourceRef = null;
			if (source is IKeyWriter)
			{
				keySourceRef = (IKeyWriter)source;
			}
			hashAlgorithm = 0;
			state.Index = 10000;
			state.Count = 1024;
			derivationMode = 1;
			state.IsSet = false;
			state.IsValid = false;
			ResetBuffers();
		}
		public void SetHashAlgorithm(int value)
		{
			hashAlgorithm = value;
		}
		public int GetHashAlgorithm()
		{
			return hashAlgorithm;
		}
		public void SetDerivationMode(int value)
		{
			derivationMode = value;
		}
		/// <summary>
		/// Returns the derivation mode, 0 for PBKDF1 or 1 for PBKDF2.
		/// </summary>
		public int GetAlgorithm()
		{
			return derivationMode;
		}
		public void SetIterationCount(int value)
		{
			state.Index = value;
		}
		public int GetIterationCount()
		{
			return state.Index;
		}
		public void SetKeySize(int value)
		{
			state.Count = value;
		}
		public int GetKeySize()
		{
			return state.Count;
		}
		public byte[] GetPassword()
		{
			object value = password.j();
			return value as byte[];
		}
		public void SetPassword(byte[] value)
		{
			password.u(value);
		}
		public void SetSalt(byte[] value)
		{
			state.Name.u(value);
		}
		/// <summary>
		/// Returns the salt set by SetSalt.
		/// </summary>
		public byte[] GetCompressionId()
		{
			object value = state.Name.j();
			return value as byte[];
		}
		/// <summary>
		/// When EncodeKey is on, the stored key bytes are copied, the buffer is cleared and
		/// refilled with the output of SignatureCryptoHelper.e, and that refilled content is
		/// returned.
		/// </summary>
		public byte[] GetDerivedKey()
		{
			if (state.IsSet)
			{
				ByteBuffer2 copy = new ByteBuffer2();
				copy.f(state.Value.j(), state.Value.S());
				state.Value.K();
				SignatureCryptoHelper.e(copy.j(), copy.S(), state.Value);
			}
			object value = state.Value.j();
			return (byte[])value;
		}
		public bool GetSignerCertificate()
		{
			return state.IsSet;
		}
		public void SetIncludeSalt(bool value)
		{
			state.IsSet = value;
		}
		public bool IsFlagSet()
		{
			return state.IsValid;
		}
		public void SetAllowEmptyPassword(bool value)
		{
			state.IsValid = value;
		}
		public void Reinitialize()
		{
			ResetBuffers();
		}
		/// <summary>
		/// Settings are validated before anything is derived, so a bad combination fails with its
		/// own OpmlException code rather than inside the KDF.
		/// </summary>
		public void DeriveKey()
		{
			ValidateSettings();
			try
			{
				if (derivationMode == 1)
				{
					Pbkdf2KeyDerivation derivation = new Pbkdf2KeyDerivation();
					// PBKDF2 gets a keyed hash built from the algorithm name, the password bytes,
					// the salt, the iteration count and state.Count unchanged.
					state.Value.u(derivation.Pbkdf2(CryptoHelper.CreateKeyedHashAlgorithm(GetHashAlgorithmName(hashAlgorithm)), password.j(), state.Name.j(), state.Index, state.Count));
				}
				else
				{
					// The PBKDF1 path takes the password as text and a byte length of state.Count
					// / 8, so a 256-bit key size asks for 32 bytes.
					state.Value.u(Pbkdf2Deriver.DeriveKeyBytesCore(state.Index, GetHashAlgorithmName(hashAlgorithm), password.Q(), state.Name.j(), state.Count / 8, false));
				}
			}
			catch (CryptographicException ex)
			{
				// CryptographicException from either path becomes OpmlException 117 carrying the
				// extracted message.
				throw new OpmlException(117, AttributeCodec.ExtractErrorMessage<Exception>(ex, 531, 577));
			}
		}
		/// <summary>
		/// For EncodeKey and AllowEmptyPassword, the current flag is returned as text when
		/// setting.t() is true; otherwise the flag is set from setting.u() and "" is returned.
		/// Other names go to the base class.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader setting)
		{
			object result;
			if (setting.X("EncodeKey"))
			{
				if (setting.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)GetSignerCertificate(), 734, 667);
					return result as string;
				}
				SetIncludeSalt(setting.u());
			}
			else if (setting.X("AllowEmptyPassword"))
			{
				if (setting.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)IsFlagSet(), 675, 742);
					return result as string;
				}
				SetAllowEmptyPassword(setting.u());
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return "";
		}
		protected internal void ResetBuffers()
		{
			password.K();
			state.Name.K();
			state.Value.K();
		}
		/// <summary>
		/// A password is required unless AllowEmptyPassword is on, and the key size must be
		/// positive and divisible by 8, so 1024 passes while 0 or 100 fail.
		/// </summary>
		private void ValidateSettings()
		{
			if (!(state.IsValid || password.S() > 0))
			{
				throw new OpmlException(116, "No password specified.");
			}
			if (!(state.Count % 8 == 0 && state.Count >= 1))
			{
				throw new OpmlException(108, "Invalid key length, the value must be divisible by 8.");
			}
			// PBKDF1 accepts only SHA1, MD5 or MD2 and limits the key size to that hash's output:
			// 128 bits for MD5 and MD2, 160 for SHA1, so 192 with SHA1 is rejected.
			if (derivationMode == 0)
			{
				if (!(hashAlgorithm == 7 || hashAlgorithm == 8 || hashAlgorithm == 9))
				{
					throw new OpmlException(118, "Invalid hash algorithm for PBKDF1.");
				}
				if ((hashAlgorithm == 8 || hashAlgorithm == 9) && state.Count > 128)
				{
					throw new OpmlException(108, "Invalid key length, the maximum value is 128.");
				}
				if (hashAlgorithm == 7 && state.Count > 160)
				{
					throw new OpmlException(108, "Invalid key length, the maximum value is 160.");
				}
			}
			else if (derivationMode == 1)
			{
				if (hashAlgorithm == 7 || hashAlgorithm == 8 || hashAlgorithm == 9)
				{
					throw new OpmlException(118, "Invalid hash algorithm for PBKDF2.");
				}
			}
		}
		private string GetHashAlgorithmName(int algorithm)
		{
			string name;
			switch (algorithm)
			{
				case 0:
				{
					name = "HMACSHA1";
					break;
				}
				case 1:
				{
					name = "HMACSHA224";
					break;
				}
				case 2:
				{
					name = "HMACSHA256";
					break;
				}
				case 3:
				{
					name = "HMACSHA384";
					break;
				}
				case 4:
				{
					name = "HMACSHA512";
					break;
				}
				case 5:
				{
					name = "HMACMD5";
					break;
				}
				case 6:
				{
					name = "HMACRIPEMD160";
					break;
				}
				case 7:
				{
					name = "SHA1";
					break;
				}
				case 8:
				{
					name = "MD5";
					break;
				}
				case 9:
				{
					name = "MD2";
					break;
				}
				default:
				{
					name = "";
					break;
				}
			}
			return name;
		}
	}
}

namespace Asn1Codec
{
	internal sealed class Poly1305Processor : SessionBase
	{
		/// <summary>
		/// The tag length in bits; FinalizeTag compares against it in bytes, 128 / 8 = 16.
		/// </summary>
		private const int TagSizeBits = 128;
		/// <summary>
		/// Values of state: initial until the key is loaded, updating while data is absorbed,
		/// finished once the tag is computed.
		/// </summary>
		private const int StateInitial = 0;
		private const int StateUpdating = 1;
		private const int StateFinished = 2;
		protected internal IPairReader progressListener;
		protected internal StreamAdapter inputStream;
		protected internal ByteBuffer2 inputBuffer;
		protected internal ExtensionChecks outputStream;
		private int state;
		private long totalLength;
		private bool verifying;
		private bool closeInput;
		/// <summary>
		/// In this class M.x holds the tag, M.y the key, M.M the MAC, M.U the close-input setting
		/// and M.L the bytes processed so far; M.U starts as true.
		/// </summary>
		public Poly1305Processor(object listener, object owner) : base(owner)
		{
			M = new ScheduleTransform.EmptyMarker();
			M.M = new Poly1305Mac();
			progressListener = null;
			inputStream = null;
			inputBuffer = new ByteBuffer2();
			outputStream = new ExtensionChecks();
			M.x = new ByteBuffer2();
			M.y = new ExtensionChecks();
			closeInput = false;
			M.U = true;
			if (listener is IPairReader)
			{
				progressListener = (IPairReader)listener;
			}
			Initialize();
		}
		public byte[] GetOutputBytes()
		{
			object value = outputStream.t();
			return value as byte[];
		}
		public void SetOutputBytes(byte[] value)
		{
			outputStream.C(value);
		}
		public string IsFlagSet()
		{
			object value = inputBuffer.Q();
			return value as string;
		}
		public void SetInputPath(string value)
		{
			inputBuffer.i(value);
		}
		/// <summary>
		/// A 16-byte tag in verifying mode is re-encoded through SignatureCryptoHelper.e; a tag of
		/// any other size with verifying off is rebuilt from its text by SignatureCryptoHelper.S;
		/// the other two cases return the bytes unchanged.
		/// </summary>
		public byte[] FinalizeTag()
		{
			bool sizeDiffers = M.x.S() != GetTagSize() / 8;
			if (verifying || sizeDiffers)
			{
				ByteBuffer2 copy = new ByteBuffer2();
				copy.m(M.x.Q(), M.x.S());
				if (verifying && !sizeDiffers)
				{
					M.x.K();
					SignatureCryptoHelper.e(copy.j(), copy.S(), M.x);
				}
				else if (!verifying && sizeDiffers)
				{
					M.x.K();
					SignatureCryptoHelper.S(copy.Q(), M.x);
				}
			}
			object value = M.x.j();
			return value as byte[];
		}
		public void SetKey(byte[] value)
		{
			M.y.C(value);
		}
		public byte[] GetKey()
		{
			object value = M.y.t();
			return value as byte[];
		}
		public void SetVerifying(bool value)
		{
			verifying = value;
		}
		public bool IsVerifying()
		{
			return verifying;
		}
		public int GetTagSize()
		{
			return TagSizeBits;
		}
		/// <summary>
		/// Reads in 256 KiB chunks, passing a copy of exactly count bytes to ProcessBlock, then
		/// finishes with a final call using SessionBase.v; the input is closed in finally, even
		/// after an error.
		/// </summary>
		public void ProcessStream()
		{
			byte[] chunk = new byte[262144];
			int count = 0;
			M.x.K();
			OpenInput();
			try
			{
				try
				{
					do
					{
						count = inputStream.Read(chunk);
						if (count > 0)
						{
							ProcessBlock(PemEncodingHelper.CopySegment(chunk, 0, count), false);
						}
						AdvanceProgress((long)count);
					} while (count > 0);
					ProcessBlock(SessionBase.v, true);
				}
				catch (IOException ex)
				{
					throw new OpmlException(104, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 816, 777));
				}
			}
			finally
			{
				CloseInput();
			}
		}
		/// <summary>
		/// M.x is cleared on every call, so only the final call returns the tag bytes.
		/// </summary>
		public byte[] ProcessBlock(byte[] data, bool final)
		{
			int length = data.Length;
			M.x.K();
			// A finished MAC is reset to the initial state, so one instance can process several
			// messages in turn.
			if (state == 2)
			{
				M.M.ResetState();
				state = 0;
			}
			// The key is checked and loaded only on the first block; a key whose M.y.P() is not 32
			// fails with code 108 before any data is absorbed.
			if (state == 0)
			{
				if (M.y.P() != 32)
				{
					throw new OpmlException(108, "Poly1305 requires a 32 byte key.");
				}
				M.M.Finish(M.y.t());
				state = 1;
			}
			if (final)
			{
				try
				{
					if (state == 1)
					{
						// On the final call the last data is absorbed before ComputeTag, and the
						// 128-bit tag is copied into M.x.
						M.M.Update(data, length);
						M.M.ComputeTag();
						M.x.X(M.M.GetTag(), TagSizeBits);
						state = 2;
					}
				}
				catch (Exception ex)
				{
					// Any failure inside the MAC is rewrapped as OpmlException 0 carrying the
					// original error text.
					throw new OpmlException(0, OpmlException.GetErrorText(ex));
				}
			}
			else
			{
				try
				{
					if (state == 1)
					{
						M.M.Update(data, length);
					}
				}
				catch (Exception ex)
				{
					throw new OpmlException(0, OpmlException.GetErrorText(ex));
				}
			}
			object value = M.x.j();
			return value as byte[];
		}
		public void GetCompressionId()
		{
			Initialize();
		}
		public void SetInputStream(StreamAdapter stream)
		{
			inputStream = stream;
		}
		/// <summary>
		/// MacSize with setting.t() true returns the tag size as text;
		/// CloseInputStreamAfterProcessing reads or sets M.U the same way; other names go to the
		/// base class.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader setting)
		{
			object result;
			if (setting.X("MacSize") && setting.t())
			{
				result = NumberBlock.JoinPair<object, object>("", (object)GetTagSize(), 862, 795);
			}
			else
			{
				if (setting.X("CloseInputStreamAfterProcessing"))
				{
					if (setting.t())
					{
						result = NumberBlock.JoinPair<object, object>("", (object)M.U, 123, 62);
						return (string)result;
					}
					M.U = setting.u();
				}
				else
				{
					return base.ApplySetting(setting);
				}
				result = "";
			}
			return (string)result;
		}
		/// <summary>
		/// Clears key, data, tag and path, closes any input this object opened, and sets verifying
		/// back to true.
		/// </summary>
		protected internal void Initialize()
		{
			M.y.b();
			outputStream.b();
			inputBuffer.K();
			M.x.K();
			CloseInput();
			totalLength = 0L;
			M.L = 0L;
			state = 0;
			verifying = true;
			M.M.Reset();
		}
		/// <summary>
		/// A caller-supplied stream is closed afterwards only when M.U is set; otherwise a file is
		/// opened from the stored path, or the bytes from SetOutputBytes are read, and such
		/// self-made streams are always closed.
		/// </summary>
		private void OpenInput()
		{
			M.L = 0L;
			totalLength = 0L;
			closeInput = false;
			bool fromFile = false;
			if (inputStream == null)
			{
				closeInput = true;
				if (inputBuffer.S() > 0)
				{
					fromFile = true;
					try
					{
						inputStream = new FileStreamReader(inputBuffer.Q());
					}
					catch (FileNotFoundException ex)
					{
						throw new OpmlException(305, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 786, 811));
					}
				}
				else
				{
					inputStream = new ByteStream2(outputStream.t());
				}
			}
			else
			{
				closeInput = M.U;
			}
			try
			{
				if (fromFile)
				{
					// The total length feeds progress percentages; an IOException sets it to -1,
					// which turns percentages off.
					totalLength = SignatureCryptoHelper.X(inputBuffer.Q());
				}
				else
				{
					totalLength = inputStream.GetLength();
				}
			}
			catch (IOException)
			{
				totalLength = -1L;
			}
		}
		/// <summary>
		/// inputStream is set to null after closing, so the next ProcessStream opens a fresh input.
		/// </summary>
		private void CloseInput()
		{
			try
			{
				if (closeInput && inputStream != null)
				{
					inputStream.Close();
					inputStream = null;
				}
			}
			catch (IOException)
			{
				throw new OpmlException(304, "Error writing data.");
			}
		}
		/// <summary>
		/// Percent is processed * 100 / total, capped at 100, so 50 of 200 bytes gives 25; with no
		/// known total it stays -1, and a zero count sends no notification.
		/// </summary>
		public void AdvanceProgress(long count)
		{
			if (count > 0L)
			{
				M.L = M.L + count;
				int percent = -1;
				if (totalLength > 0L)
				{
					percent = (int)(M.L * 100L / totalLength);
					if (percent > 100)
					{
						percent = 100;
					}
				}
				NotifyProgress(M.L, percent);
			}
		}
		public override void ReportMessage(int code, string message)
		{
			if (progressListener != null)
			{
				progressListener.X(code, message);
			}
		}
		public void NotifyProgress(long processed, int percent)
		{
			if (progressListener != null)
			{
				progressListener.F(processed, percent);
			}
		}
	}
}

namespace Asn1Codec
{
	internal sealed class CharFinder : CipherEngine
	{
		/// <summary>
		/// Passes 5 to the CipherEngine constructor and then sets a 128-bit key size.
		/// </summary>
		public CharFinder(object listener, object owner) : base(listener, owner, 5)
		{
			SetKeySize(128);
		}
	}
}
