/*
 * Runs RSA encryption, decryption, hash signing and signature verification. Input comes from a
 * byte array, a file or a caller stream, and output goes to a file, a caller stream or an
 * in-memory buffer. CmsProcessor holds settings in its own fields and in the shared `state`
 * object. Before each operation it loads a key, taken from a key container or else a certificate,
 * into the RsaWrapper in `state.SelectContext`, then opens streams and closes them in a `finally`
 * block. SignHash and VerifyHash first run PrepareHash, which digests the stream input into
 * `inputData` or uses `inputData` as an already computed hash. RsaWrapper sends each call either
 * to RSACryptoServiceProvider helpers or to CustomRsa.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

using MelmeTro.Formatters;
using MelmeTro.help.odata;

namespace Asn1Codec
{
	internal sealed class CmsProcessor : SessionBase
	{
		protected internal ByteBuffer4 HashBuffer;
		/// <summary>
		/// Signature bytes written by CreateSignature or supplied by the caller for
		/// VerifySignature; when `encodeData` is set they pass through the SignatureCryptoHelper
		/// encoding calls.
		/// </summary>
		private ByteBuffer3 signature;
		/// <summary>
		/// Hash value used by signing and verification: either set directly through SetInput or
		/// filled by ComputeInputHash from the stream input.
		/// </summary>
		private ByteBuffer3 inputData;
		private CertificateHolder signingCertificate;
		private CertificateHolder recipientCertificate;
		protected internal StreamAdapter InputStream;
		private StreamAdapter outputStream;
		/// <summary>
		/// In-memory input that OpenStreams wraps in a ByteStream2 when there is neither a caller
		/// stream nor an input file name.
		/// </summary>
		private ByteBuffer4 content;
		/// <summary>
		/// Length reported by the input stream, or -1 when it could not be read; UpdateProgress
		/// only computes a percentage when this is positive.
		/// </summary>
		private long totalBytes;
		private long processedBytes;
		/// <summary>
		/// When true, Encrypt, Decrypt, CreateSignature, VerifySignature and PrepareHash pass data
		/// through SignatureCryptoHelper.AppendEncodedString or AppendBase64; IsDetached and
		/// SetDetached expose it.
		/// </summary>
		private bool encodeData;
		/// <summary>
		/// Starts at -1 and is passed unchanged to SignHash and VerifyHash together with the PSS
		/// flag.
		/// </summary>
		private int saltLength;
		/// <summary>
		/// Set by OpenStreams and read by CloseStreams to decide whether the input stream is
		/// closed; internally opened streams always get true.
		/// </summary>
		private bool closeInput;
		private bool closeInputAfterProcessing;
		private bool closeOutputAfterProcessing;
		/// <summary>
		/// Shared state whose members hold this processor's settings: LeftOperand is the key,
		/// RightOperand the recipient key, ValueOperand the signer key, Source the signer
		/// certificate, JoinSpec the listener, Condition the input file name, Limit the output file
		/// name, OrderKey the captured output, Filter the OAEP params, Result the hash algorithm
		/// name, Position the encoding selector, Flags the key size, IsGrouped OAEP, HasAlias PSS,
		/// IsDistinct Overwrite, IsNegated CheckDigestInfo, IsOuter whether output is closed.
		/// </summary>
		private EvdeFen.Functions.ASCII.QueryState state;
		/// <summary>
		/// The listener receives error and progress callbacks only if it is a CryptoBase; any other
		/// object is ignored.
		/// </summary>
		public CmsProcessor(object listener, object owner) : base(owner)
		{
			this.state = new EvdeFen.Functions.ASCII.QueryState();

			state.LeftOperand = new RsaKeyContainer();
			state.RightOperand = new RsaKeyContainer();
			state.ValueOperand = new RsaKeyContainer();

			this.HashBuffer = new ByteBuffer4();
			this.signature = new ByteBuffer3();
			this.inputData = new ByteBuffer3();
			this.signingCertificate = null;
			this.state.Source = null;
			this.recipientCertificate = null;
			this.state.JoinSpec = null;
			this.InputStream = null;
			this.outputStream = null;
			this.state.Condition = new ByteBuffer3();
			this.state.Limit = new ByteBuffer3();
			this.content = new ByteBuffer4();
			this.state.OrderKey = new ByteBuffer3();
			this.state.IsGrouped = false;
			this.state.Filter = new ByteBuffer3();
			this.state.Result = new ByteBuffer3();
			this.closeInput = false;
			this.state.IsOuter = false;
			this.closeInputAfterProcessing = true;
			this.closeOutputAfterProcessing = true;

			if (listener is CryptoBase)
			{
				this.state.JoinSpec = (CryptoBase)listener;
			}
			// Starting key size; it is handed to the RsaWrapper and used when ResetKey recreates a
			// provider.
			this.state.Flags = 1024;

			// The wrapper must exist before ResetState runs below, because ResetState calls
			// ResetKey on it.
			this.state.SelectContext = new RsaWrapper(SignatureCryptoHelper.LoadKeyFromPem("rsa"), this.state.Flags);

			this.saltLength = -1;
			this.state.HasAlias = false;
			this.state.IsNegated = true;
			// ResetState overwrites several values set above, such as Position, which becomes 2,
			// and IsGrouped; the hash algorithm is set afterwards so that it is not lost.
			this.ResetState();
			this.state.Result.x("SHA256");
		}
		public byte[] GetInput()
		{
			return this.inputData.r();
		}
		public void SetInput(byte[] value)
		{
			// Clearing the stream, content and input file name makes PrepareHash treat these bytes
			// as a finished hash instead of digesting a source.
			InputStream = null;
			this.content.e();
			state.Condition.l();
			this.inputData.F(value);
		}
		public byte[] GetSignature()
		{
			return this.signature.r();
		}
		public void SetSignature(byte[] value)
		{
			this.signature.F(value);
		}
		/// <summary>
		/// Returns the selector stored by SetEncoding, which is passed to
		/// SignatureCryptoHelper.GetHashAlgorithmName by every operation.
		/// </summary>
		public int IsWindowsPlatform()
		{
			return this.state.Position;
		}
		public void SetEncoding(int value)
		{
			state.Position = value;
		}
		public bool GetUseOaep()
		{
			return this.state.IsGrouped;
		}
		public void SetUseOaep(bool value)
		{
			state.IsGrouped = value;
		}
		/// <summary>
		/// Returns the PSS flag that SetUsePss sets.
		/// </summary>
		public bool IsRunningOnMono()
		{
			return this.state.HasAlias;
		}
		public void SetUsePss(bool value)
		{
			state.HasAlias = value;
		}
		public byte[] GetContent()
		{
			return this.content.i();
		}
		/// <summary>
		/// Clearing `inputData` makes these bytes the input source, so PrepareHash will digest
		/// them.
		/// </summary>
		public void SetContent(byte[] value)
		{
			this.inputData.l();
			this.content.d(value);
		}
		/// <summary>
		/// Returns the bytes captured from the in-memory output buffer when CloseStreams last
		/// closed it.
		/// </summary>
		public byte[] GetError()
		{
			return this.state.OrderKey.r();
		}
		public string GetTimeout2()
		{
			return state.Condition.o();
		}
		/// <summary>
		/// Clearing `inputData` makes the named file the input source for the next operation.
		/// </summary>
		public void SetInputFileName(string value)
		{
			this.inputData.l();
			this.state.Condition.x(value);
		}
		public string GetOutputFileName()
		{
			return state.Limit.o();
		}
		public void SetOutputFileName(string value)
		{
			this.state.Limit.x(value);
		}
		public bool GetOverwrite()
		{
			return this.state.IsDistinct;
		}
		public void SetOverwrite(bool value)
		{
			state.IsDistinct = value;
		}
		public bool IsDetached()
		{
			return this.encodeData;
		}
		public void SetDetached(bool value)
		{
			this.encodeData = value;
		}
		public string GetHashAlgorithm()
		{
			return state.Result.o();
		}
		public void SetHashAlgorithm(string value)
		{
			this.state.Result.x(value);
		}
		public string GetOaepParams()
		{
			return this.state.Filter.o();
		}
		public void SetOaepParams(string value)
		{
			this.state.Filter.x(value);
		}
		/// <summary>
		/// Used by LoadKey only when the Key container is empty.
		/// </summary>
		public void SetSigningCertificate(CertificateHolder value)
		{
			signingCertificate = value;
		}
		public CertificateHolder GetSigningCertificate()
		{
			return signingCertificate;
		}
		/// <summary>
		/// Used by VerifySignature through LoadPeerKey(false) only when the SignerKey container is
		/// empty.
		/// </summary>
		public void SetSignerCertificate(CertificateHolder value)
		{
			state.Source = value;
		}
		public CertificateHolder GetSignerCertificate()
		{
			return state.Source;
		}
		/// <summary>
		/// Used by Decrypt through LoadPeerKey(true) only when the RecipientKey container is empty.
		/// </summary>
		public void SetRecipientCertificate(CertificateHolder value)
		{
			recipientCertificate = value;
		}
		public CertificateHolder GetRecipientCertificate()
		{
			return recipientCertificate;
		}
		public RsaKeyContainer GetKey()
		{
			return state.LeftOperand;
		}
		public void SetKey(RsaKeyContainer value)
		{
			state.LeftOperand = value;
		}
		public RsaKeyContainer GetSignerKey()
		{
			return state.ValueOperand;
		}
		public void SetSignerKey(RsaKeyContainer value)
		{
			state.ValueOperand = value;
		}
		public RsaKeyContainer GetRecipientKey()
		{
			return state.RightOperand;
		}
		public void SetRecipientKey(RsaKeyContainer value)
		{
			state.RightOperand = value;
		}
		/// <summary>
		/// Reads or writes a named setting. When `property.i()` is true, the current value is
		/// returned as text; otherwise the value is taken from the property (`a()` for booleans,
		/// `c()` for integers, `K()` for strings) and "" is returned. Names not matched here go to
		/// the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader property)
		{
			if (property.r("UseOAEP"))
			{
				if (property.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", state.IsGrouped, 458, 390) as string;
				}
				this.state.IsGrouped = property.a();
			}
			else if (property.r("UsePSS"))
			{
				if (property.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", state.HasAlias, 955, 1015);
				}
				this.state.HasAlias = property.a();
			}
			else if (property.r("SaltLength"))
			{
				if (property.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", saltLength, 790, 858);
				}
				saltLength = property.c();
			}
			else if (property.r("KeySize"))
			{
				if (property.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", state.Flags, 909, 961);
				}
				this.state.Flags = property.c();
			}
			else
			{
				// ExchangeAlgorithm and SignatureAlgorithm can only be read; an attempt to write
				// them matches none of the later names and goes to the base class.
				if (property.r("ExchangeAlgorithm") && property.i())
				{
					return "RSA-PKCS1-KeyEx";
				}
				if (property.r("SignatureAlgorithm") && property.i())
				{
					return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
				}
				if (property.r("CloseInputStreamAfterProcessing"))
				{
					if (property.i())
					{
						return ColumnVisitor.ConcatToString<object, object>("", closeInputAfterProcessing, 853, 793);
					}
					closeInputAfterProcessing = property.a();
				}
				else if (property.r("CloseOutputStreamAfterProcessing"))
				{
					if (property.i())
					{
						return ColumnVisitor.ConcatToString<object, object>("", closeOutputAfterProcessing, 363, 295);
					}
					closeOutputAfterProcessing = property.a();
				}
				else if (property.r("KeyFormat"))
				{
					if (property.i())
					{
						return ColumnVisitor.ConcatToString<object, object>("", state.LeftOperand.KeySize(), 303, 355);
					}
					// One integer is applied to all three key containers, so Key, SignerKey and
					// RecipientKey always share this setting after a write.
					state.LeftOperand.SetKeySize(property.c());
					state.ValueOperand.SetKeySize(property.c());
					state.RightOperand.SetKeySize(property.c());
				}
				else if (property.r("UseFIPSCompliantAPI"))
				{
					if (property.i())
					{
						return base.ApplyConfigProperty(property);
					}
					// The wrapper is rebuilt only when the value actually changes; it takes the
					// current key size, and any key it held is dropped, which is harmless because
					// LoadKey and LoadPeerKey import one before each operation.
					if (SessionBase.FipsCompliant != property.a())
					{
						base.ApplyConfigProperty(property);
						this.state.SelectContext = new RsaWrapper(SignatureCryptoHelper.LoadKeyFromPem("rsa"), this.state.Flags);
					}
				}
				else if (property.r("MGF1HashAlgorithm"))
				{
					if (property.i())
					{
						// MGF1HashAlgorithm reads and writes the same value as HashAlgorithm.
						return smalldatetimefromparts.ConcatPair<string, string>("", GetHashAlgorithm(), 949, 'Ό');
					}
					this.SetHashAlgorithm(property.K());
				}
				else if (property.r("OAEPparams"))
				{
					if (property.i())
					{
						return smalldatetimefromparts.ConcatPair<string, string>("", GetOaepParams(), 456, 'Ǳ');
					}
					this.SetOaepParams(property.K());
				}
				else if (property.r("CheckDigestInfo"))
				{
					if (property.i())
					{
						// String concatenation turns the boolean into "True" or "False".
						return "" + this.state.IsNegated;
					}
					state.IsNegated = property.a();
				}
				else
				{
					return base.ApplyConfigProperty(property);
				}
			}
			return "";
		}
		/// <summary>
		/// SetKeySize stores the size, ResetKey then builds a new key of that size, and the private
		/// parameters are copied into the Key container. For example, with the default Flags of
		/// 1024 a provider path gets a new RSACryptoServiceProvider(1024).
		/// </summary>
		public void GenerateKeyPair()
		{
			try
			{
				this.ApplyKeySize(state.Flags);
				state.SelectContext.ResetKey();
				RSAParameters rsaParameters = state.SelectContext.ExportParameters(true, false);
				state.LeftOperand.ImportParameters(rsaParameters);
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
		}
		public void Reset()
		{
			this.ResetState();
		}
		/// <summary>
		/// Uses the Key or signing certificate via LoadKey, reads the whole input into memory, and
		/// writes the wrapper's output to the output stream; streams are always closed, which also
		/// captures in-memory output for GetError.
		/// </summary>
		public void Encrypt()
		{
			ByteBuffer3 data = new ByteBuffer3();
			ByteBuffer3 result = new ByteBuffer3();

			IComparable hashName = SignatureCryptoHelper.GetHashAlgorithmName(state.Position);

			ByteBuffer3 oaepParams = new ByteBuffer3();
			// OAEP parameters are built only when OAEP is on and a parameter string was set;
			// otherwise an empty buffer is passed.
			if (state.IsGrouped && state.Filter.Q() > 0)
			{
				SignatureCryptoHelper.AppendEncodedString(state.Filter.o(), oaepParams);
			}

			this.LoadKey();
			this.OpenStreams();

			try
			{
				this.ReadInput(data);
				if (this.encodeData)
				{
					SignatureCryptoHelper.AppendEncodedString(data.o(), result);

					data.B(result.r(), result.Q());

					// `result` is emptied so that the output appended below does not follow the
					// transformed input.
					result.l();
				}
				result.h(state.SelectContext.Encrypt(data.r(), state.IsGrouped, oaepParams.r(), (string)hashName, state.Result.o()));
				this.outputStream.WriteBytes(result.r());
			}
			catch (IOException iOException)
			{
				throw new OpmlException(104, smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(iOException), 5, '<'));
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
			finally
			{
				this.CloseStreams();
			}
		}
		/// <summary>
		/// Uses the RecipientKey or recipient certificate; with `encodeData` the output is passed
		/// through AppendBase64 before writing.
		/// </summary>
		public void Decrypt()
		{
			ByteBuffer3 data = new ByteBuffer3();
			ByteBuffer3 result = new ByteBuffer3();

			IEnumerable hashName = SignatureCryptoHelper.GetHashAlgorithmName(state.Position);

			ByteBuffer3 oaepParams = new ByteBuffer3();
			if (state.IsGrouped && state.Filter.Q() > 0)
			{
				SignatureCryptoHelper.AppendEncodedString(state.Filter.o(), oaepParams);
			}
			this.LoadPeerKey(true);
			this.OpenStreams();
			try
			{
				this.ReadInput(data);
				result.h(state.SelectContext.Decrypt(data.r(), state.IsGrouped, oaepParams.r(), (string)hashName, state.Result.o()));
				if (this.encodeData)
				{
					data.B(result.r(), result.Q());
					result.l();
					SignatureCryptoHelper.AppendBase64(data.r(), data.Q(), result);
				}
				this.outputStream.WriteBytes(result.r());
			}
			catch (IOException iOException)
			{
				throw new OpmlException(104, smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(iOException), 0, '9'));
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
			finally
			{
				this.CloseStreams();
			}
		}
		/// <summary>
		/// PrepareHash must run first so that `inputData` holds the digest that CreateSignature
		/// signs.
		/// </summary>
		public void SignHash()
		{
			this.PrepareHash();
			this.CreateSignature();
		}
		public bool VerifyHash()
		{
			this.PrepareHash();
			return this.VerifySignature();
		}
		/// <summary>
		/// Clearing `inputData` makes the stream the input source; whether it is closed afterwards
		/// depends on CloseInputStreamAfterProcessing.
		/// </summary>
		public void SetInputStream(StreamAdapter value)
		{
			this.inputData.l();
			InputStream = value;
		}
		public void SetOutputStream(StreamAdapter value)
		{
			outputStream = value;
		}
		/// <summary>
		/// Clears keys, buffers, file names and captured output, closes streams, and restores
		/// defaults. The hash algorithm, OAEP params, PSS flag, salt length, key size,
		/// CheckDigestInfo and the close-after-processing flags are kept.
		/// </summary>
		protected internal void ResetState()
		{
			state.SelectContext.ResetKey();
			this.HashBuffer.e();
			state.LeftOperand.ClearAll();
			state.RightOperand.ClearAll();
			state.ValueOperand.ClearAll();
			this.inputData.l();
			this.signature.l();
			this.content.e();
			state.OrderKey.l();
			state.Condition.l();
			state.Limit.l();
			this.CloseStreams();
			state.Position = 2;
			state.IsGrouped = false;
			state.IsDistinct = false;
			this.encodeData = false;
			this.totalBytes = 0L;
			this.processedBytes = 0L;
		}
		/// <summary>
		/// An explicit Key takes precedence; the signing certificate is used only when the Key
		/// container is empty, and its parameters are requested with `publicKey` false.
		/// </summary>
		private void LoadKey()
		{
			bool flag = this.signingCertificate != null;
			RSAParameters p;
			if (state.LeftOperand.IsEmpty() && !flag)
			{
				throw new OpmlException(102, "No Key specified.");
			}
			p = default(RSAParameters);
			if (flag && state.LeftOperand.IsEmpty())
			{
				p = GetCertificateParameters(signingCertificate, false);
			}
			else
			{
				state.LeftOperand.ExportParameters(ref p);
			}

			try
			{
				state.SelectContext.ImportKey(p);
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
			// Flags is updated to the size of the key actually loaded, so KeySize reports it after
			// any operation.
			this.state.Flags = state.SelectContext.GetKeySize();
		}
		/// <summary>
		/// `forRecipient` selects RecipientKey or the recipient certificate, used by Decrypt;
		/// otherwise SignerKey or the signer certificate, used by VerifySignature. Certificates are
		/// read with `publicKey` true, and a filled container always wins over a certificate.
		/// </summary>
		private void LoadPeerKey(bool forRecipient)
		{
			bool flag = state.Source != null;
			bool flag2 = this.recipientCertificate != null;
			RSAParameters p;
			if (forRecipient && state.RightOperand.IsEmpty() && !flag2)
			{
				throw new OpmlException(102, "No RecipientKey specified.");
			}
			if (!forRecipient && state.ValueOperand.IsEmpty() && !flag)
			{
				throw new OpmlException(102, "No SignerKey specified.");
			}
			p = default(RSAParameters);
			if (forRecipient)
			{
				if (flag2 && state.RightOperand.IsEmpty())
				{
					p = GetCertificateParameters(recipientCertificate, true);
				}
				else
				{
					state.RightOperand.ExportParameters(ref p);
				}
			}
			else
			{
				if (flag && state.ValueOperand.IsEmpty())
				{
					p = GetCertificateParameters(state.Source, true);
				}
				else
				{
					state.ValueOperand.ExportParameters(ref p);
				}
			}
			try
			{
				state.SelectContext.ImportKey(p);
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
			this.state.Flags = state.SelectContext.GetKeySize();
		}
		/// <summary>
		/// Any of an input file name, content bytes or a stream causes the input to be digested
		/// into `inputData`; with none of them, `inputData` must already hold the hash. The
		/// encoding step applies only to a hash computed here, not to one supplied by the caller.
		/// </summary>
		private void PrepareHash()
		{
			bool flag = false;
			if (state.Condition.Q() > 0 || content.F() > 0 || InputStream != null)
			{
				flag = true;
				ComputeInputHash(inputData);
			}
			else
			{
				if (this.inputData.Q() <= 0)
				{
					throw new OpmlException(113, "Input data or HashValue must be specified.");
				}
			}

			if (this.encodeData)
			{
				if (flag)
				{
					ByteBuffer3 encoded = new ByteBuffer3();
					SignatureCryptoHelper.AppendBase64(this.inputData.r(), this.inputData.Q(), encoded);
					this.inputData.B(encoded.r(), encoded.Q());
				}
			}
		}
		/// <summary>
		/// Any failure while extracting or adjusting the parameters is reported as error 121, and
		/// the original exception is dropped.
		/// </summary>
		private RSAParameters GetCertificateParameters(CertificateHolder certificate, bool publicKey)
		{
			try
			{
				RSAParameters rSAParameters = (RSAParameters)CertificateKeyExtractor.e(certificate, publicKey);
				CertificateKeyExtractor.g(ref rSAParameters);
				return rSAParameters;
			}
			catch (Exception)
			{
				throw new OpmlException(121, "The specified certificate is not suitable for this operation.");
			}
		}
		/// <summary>
		/// Resets the progress counters, then picks the input from the caller stream, the input
		/// file or the content bytes, in that order. It picks the output from the caller stream,
		/// the output file or a new in-memory StreamBuffer, also in that order. It sets
		/// `closeInput` and `state.IsOuter` for CloseStreams.
		/// </summary>
		private void OpenStreams()
		{
			this.processedBytes = (this.totalBytes = 0L);
			// The check is made only when output would go to a named file and Overwrite is false;
			// SignatureCryptoHelper.IsWellFormed decides on the name.
			if (this.outputStream == null && state.Limit.Q() > 0 && !state.IsDistinct && SignatureCryptoHelper.IsWellFormed(this.state.Limit.o()))
			{
				throw new OpmlException(111, "OutputFile already exists and Overwrite is False.");
			}
			this.state.IsOuter = false;
			this.closeInput = false;
			if (this.InputStream == null)
			{
				this.closeInput = true;
				if (state.Condition.Q() > 0)
				{
					try
					{
						this.InputStream = new FileStreamReader(state.Condition.o());
					}
					catch (FileNotFoundException ex)
					{
						throw new OpmlException(305, smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 46, '\u0017'));
					}
				}
				else
				{
					this.InputStream = new ByteStream2(this.content.i());
				}
			}
			else
			{
				// Caller streams are closed only when CloseInputStreamAfterProcessing is true;
				// internally opened ones are always closed.
				this.closeInput = this.closeInputAfterProcessing;
			}
			try
			{
				this.totalBytes = this.InputStream.ReadLength();
			}
			catch (IOException)
			{
				// An unreadable length leaves progress reporting with bytes only and a percentage
				// of -1.
				this.totalBytes = -1L;
			}
			if (this.outputStream == null)
			{
				this.state.IsOuter = true;
				if (state.Limit.Q() > 0)
				{
					try
					{
						this.outputStream = new FileOutputStream(state.Limit.o());
					}
					catch (FileNotFoundException ex)
					{
						// The input stream opened above is closed before the error is raised, so a
						// failed output open leaves no input open.
						this.CloseStreams();
						throw new OpmlException(306, smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 43, '\u0012'));
					}
					catch (Exception)
					{
						this.CloseStreams();
						throw;
					}
				}
				else
				{
					this.outputStream = new StreamBuffer();
				}
			}
			else
			{
				this.state.IsOuter = this.closeOutputAfterProcessing;
			}
		}
		/// <summary>
		/// In-memory output is copied into OrderKey before the buffer is closed. Closed streams are
		/// set to null, so a caller stream that was closed must be set again before the next
		/// operation, while one left open is reused.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (this.closeInput && this.InputStream != null)
				{
					this.InputStream.Close();
					this.InputStream = null;
				}
				if (this.state.IsOuter && this.outputStream != null)
				{
					if (this.outputStream is StreamBuffer)
					{
						state.OrderKey.F(((StreamBuffer)this.outputStream).ToBytes());
					}
					this.outputStream.Close();
					this.outputStream = null;
				}
			}
			catch (IOException)
			{
				throw new OpmlException(RecordWriteErrorCode, "Error writing data.");
			}
		}
		/// <summary>
		/// Reads the input in 262144-byte chunks, feeding each one to the digest with final set to
		/// false. A read of zero ends the loop, and a last call with empty bytes and final set to
		/// true completes the digest into `hash`.
		/// </summary>
		private void ComputeInputHash(ByteBuffer3 hash)
		{
			IEnumerable tmp = SignatureCryptoHelper.GetHashAlgorithmName(state.Position);

			byte[] buffer = new byte[262144];
			int i = 0;
			this.OpenStreams();
			try
			{
				HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm((string)tmp);

				do
				{
					i = this.InputStream.Read(buffer);
					if (i > 0)
					{
						SignatureCryptoHelper.AppendHashDigest(hashAlgorithm, buffer, i, false, hash);
					}
					// A zero count is ignored by UpdateProgress, so the final empty read reports
					// nothing.
					this.UpdateProgress((long)i);
				}
				while (i > 0);
				SignatureCryptoHelper.AppendHashDigest(hashAlgorithm, SessionBase.EmptyBytes, 0, true, hash);
			}
			catch (IOException iOException)
			{
				throw new OpmlException(104, smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(iOException), 867, '͚'));
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(106, OpmlException.GetErrorText(cryptographicException));
			}
			finally
			{
				this.CloseStreams();
			}
		}
		/// <summary>
		/// Signs `inputData` with the Key or signing certificate. The signature is cleared before
		/// signing, so a failure leaves it empty.
		/// </summary>
		private void CreateSignature()
		{
			IEnumerable<char> tmp = SignatureCryptoHelper.GetHashAlgorithmName(state.Position);

			this.LoadKey();
			this.signature.l();
			try
			{
				if (this.encodeData)
				{
					ByteBuffer3 result = new ByteBuffer3();
					ByteBuffer3 hash = new ByteBuffer3();
					SignatureCryptoHelper.AppendEncodedString(this.inputData.o(), hash);
					result.F(state.SelectContext.SignHash(hash.r(), (string)tmp, state.HasAlias, saltLength));
					SignatureCryptoHelper.AppendBase64(result.r(), result.Q(), this.signature);
				}
				else
				{
					this.signature.F(state.SelectContext.SignHash(this.inputData.r(), (string)tmp, state.HasAlias, saltLength));
				}
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
		}
		/// <summary>
		/// Needs a SignerKey or signer certificate and a non-empty signature. CheckDigestInfo
		/// (`state.IsNegated`) is passed on, but only the CustomRsa path uses it.
		/// </summary>
		private bool VerifySignature()
		{
			IEnumerable<char> tmp = SignatureCryptoHelper.GetHashAlgorithmName(state.Position);

			ByteBuffer3 hash = new ByteBuffer3();
			ByteBuffer3 signatureValue = new ByteBuffer3();
			this.LoadPeerKey(false);
			if (this.signature.Q() <= 0)
			{
				throw new OpmlException(124, "HashSignature must be specified.");
			}
			if (this.encodeData)
			{
				SignatureCryptoHelper.AppendEncodedString(this.signature.o(), signatureValue);
				SignatureCryptoHelper.AppendEncodedString(this.inputData.o(), hash);
			}
			else
			{
				hash.B(this.inputData.r(), this.inputData.Q());
				signatureValue.B(this.signature.r(), this.signature.Q());
			}
			try
			{
				return state.SelectContext.VerifyHash(hash.r(), (string)tmp, signatureValue.r(), state.HasAlias, this.saltLength, state.IsNegated);
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
		}
		/// <summary>
		/// Appends every read chunk to `target` until a read returns zero; unlike ComputeInputHash
		/// it reports no progress.
		/// </summary>
		private void ReadInput(ByteBuffer3 target)
		{
			byte[] buffer = new byte[262144];
			int num;
			do
			{
				num = this.InputStream.Read(buffer);
				if (num > 0)
				{
					target.S(buffer, num);
				}
			}
			while (num > 0);
		}
		private void ApplyKeySize(int size)
		{
			state.SelectContext.SetKeySize(size);
		}
		/// <summary>
		/// The percentage comes from processed bytes over the reported length. For example, 250
		/// processed of 1000 gives 250*100/1000 = 25. It is clamped to 100 if the stream yields
		/// more than it reported, and stays -1 when the length is unknown or zero.
		/// </summary>
		public void UpdateProgress(long count)
		{
			if (count <= 0L)
			{
				return;
			}
			this.processedBytes += count;
			int num = -1;
			if (this.totalBytes > 0L)
			{
				num = (int)(this.processedBytes * 100L / this.totalBytes);
				if (num > 100)
				{
					num = 100;
				}
			}
			this.ReportProgress(this.processedBytes, num);
		}
		/// <summary>
		/// Errors are forwarded only when the constructor received a CryptoBase listener.
		/// </summary>
		public override void OnErrorReported(int code, string message)
		{
			bool flag = this.state.JoinSpec != null;
			if (flag)
			{
				this.state.JoinSpec.OnError(code, message);
			}
		}
		public void ReportProgress(long bytesProcessed, int percent)
		{
			bool flag = this.state.JoinSpec != null;
			if (flag)
			{
				this.state.JoinSpec.OnProgress(bytesProcessed, percent);
			}
		}
	}

	/// <summary>
	/// Wraps either an RSACryptoServiceProvider or a CustomRsa and sends each operation to
	/// the matching calls.
	/// </summary>
	internal sealed partial class RsaWrapper
	{
		/// <summary>
		/// ResetKey replaces this instance when it is an RSACryptoServiceProvider.
		/// </summary>
		private AsymmetricAlgorithm algorithm = null;
		/// <summary>
		/// Size used when ResetKey creates a new provider; SetKeySize updates it only after the
		/// helper succeeds.
		/// </summary>
		private ProviderLimits.ValueHolder keySize = new ProviderLimits.ValueHolder();
		internal RsaWrapper(AsymmetricAlgorithm algorithm)
		{
			this.algorithm = algorithm;
		}
		internal RsaWrapper(AsymmetricAlgorithm algorithm, int size)
		{
			this.algorithm = algorithm;
			this.keySize.Value = size;
		}
		/// <summary>
		/// Reads the size from the algorithm instance, not from the stored `keySize`.
		/// </summary>
		public int GetKeySize()
		{
			try
			{
				return CryptoHelper.GetAsymmetricKeySize(this.algorithm);
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
		}
		public void SetKeySize(int size)
		{
			try
			{
				CryptoHelper.SetAsymmetricKeySize(this.algorithm, size);
				this.keySize.Value = size;
			}
			catch (CryptographicException cryptographicException)
			{
				throw new OpmlException(cryptographicException);
			}
		}
		/// <summary>
		/// A provider is replaced by a new one of the stored size, which gives it a new key;
		/// anything else is cast to CustomRsa, so any other algorithm type throws
		/// InvalidCastException.
		/// </summary>
		public void ResetKey()
		{
			if (this.algorithm is RSACryptoServiceProvider)
			{
				this.algorithm = new RSACryptoServiceProvider(keySize.Value);
				return;
			}
			((CustomRsa)this.algorithm).ClearKeyMaterial();
		}
		public void ImportKey(RSAParameters parameters)
		{
			if (this.algorithm is RSACryptoServiceProvider)
			{
				CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>((RSACryptoServiceProvider)this.algorithm, parameters, 829, 789);
				return;
			}
			((CustomRsa)this.algorithm).ImportParameters(parameters);
		}
		public RSAParameters ExportPublicKey(bool includePrivate)
		{
			return this.ExportParameters(includePrivate, true);
		}
		/// <summary>
		/// `full` is used only on the CustomRsa path; the provider path ignores it.
		/// </summary>
		public RSAParameters ExportParameters(bool includePrivate, bool full)
		{
			RSAParameters temp;
			if (this.algorithm is RSACryptoServiceProvider)
			{
				temp = StreamSink.ExportRsaParameters<RSA>((RSACryptoServiceProvider)this.algorithm, includePrivate, '̪', '̚');
			}
			else
			{
				temp = ((CustomRsa)this.algorithm).ExportKeyMaterial(includePrivate, full);
			}
			return temp;
		}
		/// <summary>
		/// On the provider path only `data` and `useOaep` are passed; `oaepParams`, `hashName` and
		/// `mgfHashName` are used only by CustomRsa.
		/// </summary>
		public byte[] Decrypt(byte[] data, bool useOaep, byte[] oaepParams, object hashName, string mgfHashName)
		{
			Array temp;
			if (this.algorithm is RSACryptoServiceProvider)
			{
				temp = RsaEncryptor.R<RSACryptoServiceProvider>((RSACryptoServiceProvider)this.algorithm, data, useOaep, ',', 17);
			}
			else
			{
				temp = ((CustomRsa)this.algorithm).EncryptSelected(data, useOaep, oaepParams, hashName, mgfHashName);
			}
			return temp as byte[];
		}
		/// <summary>
		/// As in Decrypt, the OAEP parameters and hash names reach only the CustomRsa path.
		/// </summary>
		public byte[] Encrypt(byte[] data, bool useOaep, byte[] oaepParams, object hashName, string mgfHashName)
		{
			Array temp;
			if (this.algorithm is RSACryptoServiceProvider)
			{
				temp = MariaDbDialect.v<RSACryptoServiceProvider>((RSACryptoServiceProvider)this.algorithm, data, useOaep, 'Ă', 294);
			}
			else
			{
				temp = ((CustomRsa)this.algorithm).DecryptSelected(data, useOaep, oaepParams, hashName, mgfHashName);
			}
			return temp as byte[];
		}
		/// <summary>
		/// PSS is rejected with error 101 on the provider path. On the CustomRsa path
		/// `hashAlgorithm` is passed in two argument positions together with the salt length.
		/// </summary>
		public byte[] SignHash(byte[] hash, string hashAlgorithm, bool usePss, int saltLength)
		{
			Array temp;
			if (this.algorithm is RSACryptoServiceProvider)
			{
				if (usePss)
				{
					throw new OpmlException(101, "Not supported.");
				}
				temp = CipherDefault.h<RSACryptoServiceProvider, string>((RSACryptoServiceProvider)this.algorithm, hash, hashAlgorithm, '́', 825);
			}
			else
			{
				temp = (Array)((CustomRsa)this.algorithm).SignHashWithOptions(hash, hashAlgorithm, usePss, hashAlgorithm, saltLength);
			}
			return (byte[])temp;
		}
		/// <summary>
		/// PSS is rejected with error 101 on the provider path, which also ignores `saltLength` and
		/// `checkDigestInfo`.
		/// </summary>
		public bool VerifyHash(byte[] hash, string hashAlgorithm, byte[] signature, bool usePss, int saltLength, bool checkDigestInfo)
		{
			bool temp;
			if (this.algorithm is RSACryptoServiceProvider)
			{
				if (usePss)
				{
					throw new OpmlException(101, "Not supported.");
				}
				temp = VarPAggregate.O<RSACryptoServiceProvider, string>((RSACryptoServiceProvider)this.algorithm, hash, hashAlgorithm, signature, 'ϙ', 'υ');
			}
			else
			{
				temp = ((CustomRsa)this.algorithm).VerifyDataCore(hash, hashAlgorithm, signature, usePss, hashAlgorithm, saltLength, checkDigestInfo);
			}
			return temp;
		}
	}
}
