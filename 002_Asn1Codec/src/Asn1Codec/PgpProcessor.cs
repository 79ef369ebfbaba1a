/*
 * Runs OpenPGP encoding and decoding for one caller. Setters fill ByteBuffer3 and EntryList state,
 * and each public operation method hands an action code to RunOperation, which opens the input and
 * output, sends control to an in-memory or streamed encoder or decoder, and closes the streams
 * afterwards. Encoding stacks literal data, signatures, compression and encryption, or produces
 * clear-signed or detached output, with ASCII armor as an option. Decoding sorts packets by tag in
 * a small state machine, and decrypts, decompresses and hashes literal data on the way so that
 * signatures can be checked against the key lists. Logging, progress and key, recipient and
 * signature notices all go out through the optional event sink taken from the owner.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class PgpProcessor : KeyOptions, IPgpEvents, IPgpSettings
	{
		/// <summary>
		/// Action codes that the public operation methods pass to RunOperation. Codes 2 to 4
		/// encode, 5 to 8 decode, and 0 or 1 only run ResetState without opening any stream.
		/// </summary>
		private const int ActionNone = 0;
		private const int ActionReset = 1;
		private const int ActionEncrypt = 2;
		private const int ActionSign = 3;
		private const int ActionSignAndEncrypt = 4;
		private const int ActionDecrypt = 5;
		private const int ActionVerify = 6;
		private const int ActionDecryptAndVerify = 7;
		private const int ActionListRecipients = 8;
		/// <summary>
		/// These stage values match the literal numbers that ReadPackets and ProcessPackets switch
		/// on: 1 encrypted, 2 signed, 3 compressed, 4 literal, 5 one-pass.
		/// </summary>
		private const int StageNone = 0;
		private const int StageEncrypted = 1;
		private const int StageSigned = 2;
		private const int StageCompressed = 3;
		private const int StageLiteral = 4;
		private const int StageOnePass = 5;
		/// <summary>
		/// Values that RecursiveDecryptMode may store in recursiveMode. RunOperation forces
		/// recursive decoding on for 1 and off for 2, and only 0 lets the decoders decide from the
		/// armor's version header.
		/// </summary>
		private const int RecursiveAuto = 0;
		private const int RecursiveOn = 1;
		private const int RecursiveOff = 2;
		/// <summary>
		/// Outcome codes that VerifySignature passes to OnVerificationResult, in this order.
		/// </summary>
		private const int VerifySucceeded = 0;
		private const int VerifyFailed = 1;
		private const int VerifyKeyNotFound = 2;
		/// <summary>
		/// Bits of the processing flag word that ApplyProcessingFlags splits into g, R and E.
		/// SelectAlgorithms then uses them to pick compression, symmetric algorithm and signature
		/// hash from the keys.
		/// </summary>
		private const int FlagAutoCompression = 1;
		private const int FlagAutoEncryption = 2;
		private const int FlagAutoSignatureHash = 4;
		/// <summary>
		/// When false, OpenStreams refuses to write over an existing output or PGPZip temp file.
		/// OpenStreams and CloseStreams also pass it to jha.SetVerbose.
		/// </summary>
		private bool overwrite;
		/// <summary>
		/// Signature for the verify actions 6 and 7. Both decode paths call l() on it once they
		/// have used it.
		/// </summary>
		private ByteBuffer3 detachedSignature;
		/// <summary>
		/// Action of the call now running. It stays nonzero until RunOperation's finally block,
		/// which is what makes a nested call throw 129.
		/// </summary>
		private int operation;
		/// <summary>
		/// Set to 4 by ResetState and by the CompressionLevel setting. Both encoders pass it to
		/// CompressedDataPacket.SetLevel.
		/// </summary>
		private int compressionLevel;
		/// <summary>
		/// Filled by SelectAlgorithms when compression is chosen from keys. While its Q() is
		/// positive, IsSecurityBypassed returns it instead of the configured name.
		/// </summary>
		private ByteBuffer3 selectedCompression;
		/// <summary>
		/// When false, every encoder and decoder throws 141 on input that produced no data. When
		/// true, empty input is accepted, and DecodeInMemory then returns without writing anything.
		/// </summary>
		private bool allowEmptyInput;
		/// <summary>
		/// Stored as given by RecursiveDecryptMode, with no range check; ResetState keeps it.
		/// </summary>
		private int recursiveMode;
		/// <summary>
		/// Null unless the owner given to the constructor implements IPgpEventSink. Every Notify
		/// method, EmitLog and RaiseProgress does nothing while it is null.
		/// </summary>
		private IPgpEventSink eventSink;
		/// <summary>
		/// Working state shared by all operations: the current input and output streams, progress
		/// counters, log level, and several setting buffers reached through the getters.
		/// </summary>
		private SelectElement2.ChunkState state;

		#region Constructors

		/// <summary>
		/// Allocates every buffer and list before calling ResetState, because ResetState calls
		/// methods on them. jgx and q start true here and ResetState never touches them, so streams
		/// the caller supplies are closed after each operation unless configured otherwise.
		/// </summary>
		public PgpProcessor(object owner, object settings) : base(settings)
		{
			this.state = new SelectElement2.ChunkState();
			this.userIds = new EntryList();
			base.subkeys = new EntryList();
			this.state.reader = new EntryList();
			this.signatures = new EntryList();
			base.F = new ByteBuffer3();
			this.state.cursor = new ByteBuffer3();
			base.s = new ByteBuffer3();
			this.state.buffer = new ByteBuffer3();
			this.state.pending = new ByteBuffer3();
			base.J = new ByteBuffer3();
			this.state.current = new ByteBuffer3();
			base.r = new ByteBuffer3();
			this.I = false;
			base.U = false;
			base.cipherChoice = null;
			this.state.parser = null;
			this.jgx = true;
			this.q = true;
			this.detachedSignature = new ByteBuffer3();
			base.h = new ByteBuffer3();
			this.jgy = new ByteBuffer3();
			base.i = new ByteBuffer3();
			this.jgz = new ByteBuffer3();
			this.selectedCompression = new ByteBuffer3();
			base.Y = new ByteBuffer3();
			this.L = new ByteBuffer3();
			this.eventSink = null;
			// Any other owner type leaves eventSink null, so no events or log lines are raised at
			// all.
			if (owner is IPgpEventSink)
			{
				this.eventSink = (IPgpEventSink)owner;
			}
			// jha builds PGPZip archives in OpenStreams and extracts them in CloseStreams. It
			// receives the same owner and settings as this processor.
			this.jha = new ResultSink(owner, settings);
			base.w = false;
			this.jhb = false;
			this.state.isFirst = false;
			this.recursiveMode = 0;
			base.hh = 0;
			this.state.limit = 0L;
			this.ResetState();
		}

		#endregion

		#region Methods/Functions

		// Attributes
		public bool IsRunningOnMono()
		{
			// Returns O. Both encoders use it to decide whether the output is wrapped in ASCII
			// armor.
			return base.O;
		}
		public void SetBinaryOutput(bool value)
		{
			base.O = value;
		}
		/// <summary>
		/// Returns y. For the signing actions 3 and 4, a set y makes both encoders produce a
		/// clear-signed message and skip encryption and compression.
		/// </summary>
		public bool IsWindowsPlatform()
		{
			return base.y;
		}
		public void SetClearSigned(bool value)
		{
			base.y = value;
		}
		/// <summary>
		/// Gives the compression name in effect: the one SelectAlgorithms picked while it has
		/// content, otherwise the configured one. Both encoders convert it with CryptoHelper4.UF,
		/// and a result of 0 means no compression layer.
		/// </summary>
		public string IsSecurityBypassed()
		{
			if (this.selectedCompression.Q() > 0)
			{
				return this.selectedCompression.o();
			}
			return this.GetSyncRoot();
		}
		/// <summary>
		/// Configured compression name, kept in state.buffer. ParseNumber writes it and ResetState
		/// loads zip.
		/// </summary>
		public string GetSyncRoot()
		{
			return this.state.buffer.o();
		}
		public void ParseNumber(string value)
		{
			this.state.buffer.x(value);
		}
		/// <summary>
		/// a selects detached signing. EncodeInMemory then builds only signature packets, and
		/// EncodeStreamed hands signing actions over to EncodeInMemory.
		/// </summary>
		public bool GetTimeout2()
		{
			return this.a;
		}
		public void BooleanToDigit(bool value)
		{
			this.a = value;
		}
		public string GetError()
		{
			// Reads state.cursor. The decrypt paths and CreateSessionKeyPackets pass this value to
			// DecryptSessionKey as a passphrase whenever CryptoHelper4.Uc is false for it.
			return this.state.cursor.o();
		}
		public void SetDefaultKeyId(string value)
		{
			this.state.cursor.x(value);
		}
		public string ThrowPendingErrors()
		{
			// Gives the symmetric algorithm in effect: jgz when SelectAlgorithms filled it, else
			// the configured value. WriteSessionKeys, EncryptPackets and CreateSessionKeyPackets
			// all read it.
			if (this.jgz.Q() > 0)
			{
				return this.jgz.o();
			}
			return this.GetSymmetricAlgorithm();
		}
		public string GetSymmetricAlgorithm()
		{
			return base.s.o();
		}
		public void SetSymmetricAlgorithm(string value)
		{
			base.s.x(value);
		}
		public bool GetOverwrite()
		{
			return this.overwrite;
		}
		public void SetOverwrite(bool value)
		{
			this.overwrite = value;
		}
		public void SetProcessingFlags(int value)
		{
			// Stores the flag word and splits it at once, so mode and g, R and E stay consistent.
			// For example, 5 sets g and E and clears R.
			this.state.mode = value;
			this.ApplyProcessingFlags(this.state.mode);
		}
		public int GetProcessingFlags()
		{
			return this.state.mode;
		}
		public bool GetAllowWeakKeys()
		{
			return this.jhb;
		}
		public void SetAllowWeakKeys(bool value)
		{
			this.jhb = value;
		}
		public EntryList GetSigningKeys()
		{
			// userIds holds the signing keys. It is also the list that FindDecryptionKey searches
			// for secret keys when decrypting.
			return this.userIds;
		}
		public EntryList GetPacketList()
		{
			// Returns signatures, which holds the armor header name/value pairs gathered while
			// decoding. CopyHeaders writes them into the armor when encoding.
			return this.signatures;
		}
		public EntryList GetEncryptionKeys()
		{
			// Recipients for encryption. SelectAlgorithms and CreateSessionKeyPackets take each
			// entry that has a public or secret key.
			return base.subkeys;
		}
		public EntryList GetKeyStore()
		{
			// Key list that FindVerificationKey searches for the signer of each checked signature.
			return this.state.reader;
		}
		public byte[] GetInputMessage()
		{
			// state.pending backs the input message. OpenStreams reads from it when no progress
			// reader, stream or input file applies, and ReadProgressChunk moves its content to the
			// progress-driven reader.
			return this.state.pending.r();
		}
		public void SetInputMessage(byte[] value)
		{
			this.state.pending.F(value);
		}
		public byte[] GetOutputMessage()
		{
			// J backs the output message. CloseStreams copies the in-memory StreamBuffer into it,
			// and WriteProgressChunk collects written data there between progress events.
			return base.J.r();
		}
		public void SetOutputMessage(byte[] value)
		{
			base.J.F(value);
		}
		public string GetTempFile()
		{
			// state.current is the input file path. OpenStreams opens it for reading, and a PGPZip
			// archive built for encoding is written to it first.
			return this.state.current.o();
		}
		public void SetTempFile(string value)
		{
			this.state.current.x(value);
		}
		public string GetOutputFile()
		{
			return base.r.o();
		}
		public void SetOutputFile(string value)
		{
			base.r.x(value);
		}
		public string GetHashAlgorithm()
		{
			return base.F.o();
		}
		public void SetHashAlgorithm(string value)
		{
			base.F.x(value);
		}
		public string GetSignatureHashAlgorithm()
		{
			// Gives the signature hash in effect: i when SelectAlgorithms filled it, else the
			// configured hash from F.
			if (base.i.Q() > 0)
			{
				return base.i.o();
			}
			return this.GetHashAlgorithm();
		}
		public void SetDetachedSignatureData(string value)
		{
			this.detachedSignature.x(value);
			// When the stored value has a Q() of at least 2, Up holds for its first two units and
			// Ue is false, l() and then UU(value, detachedSignature) run on it. Otherwise the
			// value stays as x stored it.
			if (this.detachedSignature.Q() >= 2 && CryptoHelper4.Up(this.detachedSignature.hx(0)) && CryptoHelper4.Up(this.detachedSignature.hx(1)) && !CryptoHelper4.Ue(this.detachedSignature.o()))
			{
				this.detachedSignature.l();
				CryptoHelper4.UU(value, this.detachedSignature);
			}
		}
		public int GetLogLevel()
		{
			// state.position is the log threshold. LogInfo needs 1, LogVerbose 2 and LogDebug 3,
			// and ResetState sets it to 1.
			return this.state.position;
		}
		public void SetLogLevel(int value)
		{
			this.state.position = value;
		}
		// Operations
		public void DecodeMessage()
		{
			// Each operation method only picks an action code for RunOperation: 5 here, 7 decrypt
			// and verify, 2 encrypt, 8 list recipients, 1 reset, 3 sign, 4 sign and encrypt, 6
			// verify.
			this.RunOperation(5);
		}
		public void DecodeVerify()
		{
			this.RunOperation(7);
		}
		public void Encode()
		{
			this.RunOperation(2);
		}
		public void DecodeStrict()
		{
			this.RunOperation(8);
		}
		public void Reset()
		{
			this.RunOperation(1);
		}
		public void SetInputStream(StreamAdapter stream)
		{
			// OpenStreams uses a stream set here as it is, ahead of the input file and input
			// message. CloseStreams closes it only when jgx (CloseInputStreamAfterProcess) is
			// true.
			base.cipherChoice = stream;
		}
		public void SetOutputStream(StreamAdapter stream)
		{
			// A stream set here takes the place of the output file and the in-memory buffer.
			// CloseStreams closes it only when q (CloseOutputStreamAfterProcess) is true.
			this.state.parser = stream;
		}
		public void EncodeSigned()
		{
			this.RunOperation(3);
		}
		public void EncodeCompressed()
		{
			this.RunOperation(4);
		}
		public void VerifyDetached()
		{
			this.RunOperation(6);
		}
		public string ReadSetting(IConfigReader config)
		{
			return ApplyConfigProperty(config);
		}
		/// <summary>
		/// Handles one configuration property. r picks the name; when i() is true the branch
		/// returns the current value as text, otherwise it stores K(), a() or c() and the method
		/// returns an empty string. Names not listed go on to the base implementation.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader config)
		{
			// DetachedSignatureData can only be written here. A read fails this test and continues
			// down the chain of names.
			if (config.r("DetachedSignatureData") && !config.i())
			{
				this.SetDetachedSignatureData(config.K());
			}
			else if (config.r("VersionHeader"))
			{
				if (config.i())
				{
					return CryptoHelper4.Y();
				}
				CryptoHelper4.M(config.K());
			}
			else if (config.r("KeyIdLength"))
			{
				if (config.i())
				{
					return ("" + CryptoHelper4.jmx);
				}
				// Any value other than 8 becomes 4, so 16 stores 4. jmx is a static member of
				// CryptoHelper4, so this setting is shared by every processor.
				CryptoHelper4.jmx = ((config.c() == 8) ? 8 : 4);
			}
			else if (config.r("CloseInputStreamAfterProcess"))
			{
				if (config.i())
				{
					return ("" + this.jgx);
				}
				// Applies only to a stream the caller supplies. Streams the processor opens itself
				// are marked for closing by OpenStreams in every case.
				this.jgx = config.a();
			}
			else if (config.r("CloseOutputStreamAfterProcess"))
			{
				if (config.i())
				{
					return ("" + this.q);
				}
				this.q = config.a();
			}
			else if (config.r("RequireValidSignature"))
			{
				if (config.i())
				{
					return ("" + this.b);
				}
				// While b is true, VerifySignature throws on a missing signer key or a failed
				// check instead of only reporting the result.
				this.b = config.a();
			}
			else if (config.r(""))
			{
				if (config.i())
				{
					return this.GetError();
				}
				this.SetDefaultKeyId(config.K());
			}
			else if (config.r("LogLevel"))
			{
				if (config.i())
				{
					return ("" + this.state.position);
				}
				this.state.position = config.c();
			}
			else if (config.r("CompressionLevel"))
			{
				if (config.i())
				{
					return ("" + this.compressionLevel);
				}
				this.compressionLevel = config.c();
			}
			else if (config.r("UseMemoryMode"))
			{
				if (config.i())
				{
					return ("" + base.w);
				}
				// w sends RunOperation to EncodeInMemory and DecodeInMemory instead of the
				// streamed versions. ResetState leaves it unchanged.
				base.w = config.a();
			}
			else if (config.r("PublicKeyringFile"))
			{
				if (config.i())
				{
					return base.h.o();
				}
				base.h.x(config.K());
			}
			else if (config.r("SecretKeyringFile"))
			{
				if (config.i())
				{
					return this.jgy.o();
				}
				this.jgy.x(config.K());
			}
			else if (config.r("AutoSelectDSASignatureHashAlgorithm") || config.r("EnsureValidDSASignatureHashAlgorithm"))
			{
				if (config.i())
				{
					return ("" + this.H);
				}
				// Both property names share H, which turns on the per-key hash adjustment in
				// SelectAlgorithms.
				this.H = config.a();
			}
			else if (config.r("PGPZipDir"))
			{
				if (config.i())
				{
					return base.Y.o();
				}
				// When Y has content, OpenStreams archives that directory before encoding and
				// CloseStreams extracts into it after decoding.
				base.Y.x(config.K());
			}
			else if (config.r("ReadFromProgressEvent"))
			{
				if (config.i())
				{
					return ("" + this.state.isOpen);
				}
				// When set, OpenStreams reads input through a NameValidator driven by progress
				// events, ahead of any stream, file or message.
				this.state.isOpen = config.a();
			}
			else if (config.r("WriteToProgressEvent"))
			{
				if (config.i())
				{
					return ("" + this.state.isDone);
				}
				// When set, OpenStreams writes output through a BufferedWriteStream that raises
				// progress events, ahead of any stream or file. The overwrite check is also
				// skipped.
				this.state.isDone = config.a();
			}
			else if (config.r("ProgressEventThreshold"))
			{
				if (config.i())
				{
					return ("" + base.hh);
				}
				// hh is the byte count that FireProgress collects before it raises an event,
				// unless percent reaches 100 or cancel is set first.
				base.hh = config.c();
			}
			else if (config.r("AllowEmptyInput"))
			{
				if (config.i())
				{
					return ("" + this.allowEmptyInput);
				}
				this.allowEmptyInput = config.a();
			}
			else if (config.r("UseFipsCompliantAlgorithms"))
			{
				if (config.i())
				{
					return ("" + CryptoHelper4.c());
				}
				// The value goes to CryptoHelper4 rather than to a field of this instance.
				CryptoHelper4.U(config.a());
			}
			else if (config.r("RecursiveDecryptMode"))
			{
				if (config.i())
				{
					return ("" + this.recursiveMode);
				}
				// Values outside 0 to 2 are kept. RunOperation then leaves isFirst as the previous
				// run left it, and the decoders skip their header check.
				this.recursiveMode = config.c();
			}
			else if (config.r("SplitHeaders"))
			{
				if (config.i())
				{
					return ("" + this.state.isEnd);
				}
				// isEnd is given to ArmorStream.SetWrapLines by both encoders, and ResetState sets
				// it true.
				this.state.isEnd = config.a();
			}
			else if (config.r("AllowOldPacketType"))
			{
				if (config.i())
				{
					return ("" + this.GetAllowWeakKeys());
				}
				// Stored in jhb. During encryption, jhb lets a recipient whose GetBitStrength is 0
				// clear T in SelectAlgorithms.
				this.SetAllowWeakKeys(config.a());
			}
			else if (config.r("Filename"))
			{
				if (config.i())
				{
					return ("" + this.L.o());
				}
				// L supplies the literal packet's name when encoding, and receives
				// literal.IsEnabled() after decoding.
				this.L.x(config.K());
			}
			else
			{
				return base.ApplyConfigProperty(config);
			}
			return "";
		}
		// Private Methods
		private void RunOperation(int action)
		{
			// Rejects a call made while another operation is still running, for example from
			// inside an event handler.
			if (this.operation > 0)
			{
				throw new OpmlException(129, CryptoHelper4.UR(129));
			}
			// Only OpmlException is caught, so it can be logged through LogError before the
			// streams close. Other exceptions still pass through the finally block, but without
			// that log entry.
			OpmlException failure = null;
			try
			{
				this.operation = action;
				// Codes 0 and 1 need no streams. Every other code opens input and output first, so
				// a failure in OpenStreams is also logged and followed by CloseStreams.
				if (this.operation != 0 && this.operation != 1)
				{
					OpenStreams();
				}
				switch (this.operation)
				{
					case 0:
					case 1:
						ResetState();
						break;
					case 2:
					case 3:
					case 4:
						LogInfo("Starting PGP message encoding");
						// Must run before the encoder, because the encoders read the names it may
						// fill through IsSecurityBypassed, ThrowPendingErrors and
						// GetSignatureHashAlgorithm.
						SelectAlgorithms();
						if (base.w)
						{
							this.EncodeInMemory();
						}
						else
						{
							this.EncodeStreamed();
						}
						LogInfo("Finished PGP message encoding");
						break;
					case 5:
					case 6:
					case 7:
					case 8:
						LogInfo("Starting PGP message decoding");
						// Mode 2 forces recursive decoding off and mode 1 forces it on. With mode
						// 0 the decoder decides later from the armor's version headers.
						if (this.recursiveMode == 2)
						{
							this.state.isFirst = false;
						}
						else if (this.recursiveMode == 1)
						{
							this.state.isFirst = true;
						}
						if (base.w)
						{
							DecodeInMemory();
						}
						else
						{
							DecodeStreamed();
						}
						LogInfo("Finished PGP message decoding");
						break;
				}
			}
			catch (OpmlException e)
			{
				failure = e;
			}
			finally
			{
				if (failure != null)
				{
					LogError(failure.GetCode(), failure.FormatMessage());
				}
				// CloseStreams runs after success and failure alike, and for decode actions it is
				// also where PGPZip extraction happens.
				if (this.operation != 0 && this.operation != 1)
				{
					CloseStreams();
				}
				this.operation = 0;
			}
			// The exception is thrown again only after logging, closing the streams and setting
			// operation back to 0, so the instance can take another call.
			if (failure != null)
			{
				throw failure;
			}
		}
		private void ResetState()
		{
			// Restores one use's defaults: hash SHA256, symmetric AES128, compression zip, the two
			// keyring names, log level 1, compression level 4, b and H true, T and isEnd true. It
			// also empties all key and header lists. w, jgx, q, jhb, recursiveMode, hh,
			// detachedSignature, the supplied streams and the event sink stay as they were.
			this.operation = 0;
			this.a = false;
			base.y = false;
			base.F.x("SHA256");
			this.state.cursor.l();
			base.s.x("AES128");
			this.state.buffer.x("zip");
			this.state.pending.l();
			base.J.l();
			this.state.current.l();
			base.r.l();
			base.h.x("pubring.gpg");
			this.jgy.x("secring.gpg");
			base.i.l();
			this.jgz.l();
			this.selectedCompression.l();
			base.Y.l();
			this.jha.IsWindowsPlatform();
			this.L.l();
			base.O = false;
			this.overwrite = false;
			base.subkeys.Clear();
			this.userIds.Clear();
			this.state.reader.Clear();
			this.signatures.Clear();
			this.I = false;
			base.U = false;
			this.state.position = 1;
			this.b = true;
			this.compressionLevel = 4;
			this.state.offset = 0L;
			this.state.length = 0L;
			this.state.limit = 0L;
			this.H = true;
			this.state.mode = 0;
			base.g = false;
			this.R = false;
			base.E = false;
			this.state.isOpen = false;
			this.state.isDone = false;
			base.k = false;
			this.allowEmptyInput = false;
			this.state.isEnd = true;
			base.T = true;
		}
		private void OpenStreams()
		{
			ByteBuffer3 message = new ByteBuffer3();
			this.state.length = 0L;
			this.state.offset = 0L;
			this.state.limit = 0L;
			base.k = false;
			// Refuses to write over an existing output file unless Overwrite is set. The check is
			// skipped when output goes to progress events or to a caller stream.
			if (!this.state.isDone && this.state.parser == null && base.r.Q() > 0 && !this.overwrite && CryptoHelper4.Ue(base.r.o()))
			{
				throw new OpmlException(135, "OutputFile already exists and Overwrite is False.");
			}
			// For the encode actions 2 to 4, the PGPZip directory is first archived into the input
			// file path or, when none is set, into the input message. The archive then becomes the
			// data that gets encoded.
			if (base.Y.Q() > 0 && (this.operation == 2 || this.operation == 3 || this.operation == 4))
			{
				if (this.state.current.Q() > 0 && !this.overwrite && CryptoHelper4.Ue(this.state.current.o()))
				{
					throw new OpmlException(135, "PGPZip temp file already exists and Overwrite is False.");
				}
				this.jha.IsWindowsPlatform();
				this.jha.SetVerbose(this.overwrite);
				message.x("Starting to compress PGPZip files \"");
				message.l(base.Y.o());
				message.l("\" to ");
				if (this.state.current.Q() > 0)
				{
					this.jha.SetArchivePath(this.state.current.o());
					message.l("\"");
					message.l(this.state.current.o());
					message.l("\"");
				}
				else
				{
					this.state.pending.l();
					this.jha.SetTarget(this.state.pending);
					message.l("memory");
				}
				this.LogInfo(message.o());
				this.jha.SetRecordFile(base.Y.o());
				this.jha.Validate();
				this.LogInfo("Finished compressing PGPZip files");
			}
			base.U = false;
			this.I = false;
			// Input order: progress events first, then a caller stream, then the input file, then
			// the input message. Only the caller-stream branch takes its closing rule from jgx.
			if (this.state.isOpen)
			{
				this.LogVerbose("Starting to read data from Progress event");
				base.cipherChoice = new NameValidator(this);
				this.I = true;
			}
			else if (base.cipherChoice == null)
			{
				if (this.state.current.Q() > 0)
				{
					try
					{
						this.LogInfo("Starting to read data from \"" + this.state.current.o() + "\"");
						base.cipherChoice = new FileStreamReader(this.state.current.o());
					}
					catch (FileNotFoundException e)
					{
						throw new OpmlException(115, "An I/O exception has occurred: " + OpmlException.GetErrorText(e));
					}
				}
				else
				{
					this.LogVerbose("Starting to read data from InputMessage property");
					base.cipherChoice = new ByteStream2(this.state.pending.r());
				}
				this.I = true;
			}
			else
			{
				this.LogVerbose("Starting to read data from InputStream property");
				this.I = this.jgx;
			}
			try
			{
				// The input length feeds the percentage in AddProgress. When it cannot be read it
				// becomes -1, which makes every percentage -1.
				this.state.offset = base.cipherChoice.ReadLength();
			}
			catch (Exception)
			{
				this.state.offset = -1L;
			}
			// Output order mirrors input: progress events, caller stream, output file, then an
			// in-memory StreamBuffer that CloseStreams copies into the output message.
			if (this.state.isDone)
			{
				this.LogVerbose("Starting to write data to Progress event");
				this.state.parser = new BufferedWriteStream(this);
				base.U = true;
			}
			else if (this.state.parser == null)
			{
				if (base.r.Q() > 0)
				{
					try
					{
						this.LogInfo("Starting to write data to \"" + base.r.o() + "\"");
						this.state.parser = new FileOutputStream(base.r.o());
					}
					catch (FileNotFoundException e)
					{
						throw new OpmlException(116, "An I/O exception has occurred: " + OpmlException.GetErrorText(e));
					}
				}
				else
				{
					this.LogVerbose("Starting to write data to OutputMessage property");
					this.state.parser = new StreamBuffer();
				}
				base.U = true;
			}
			else
			{
				this.LogVerbose("Starting to write data to OutputStream property");
				base.U = this.q;
			}
		}
		private void CloseStreams()
		{
			ByteBuffer3 message = new ByteBuffer3();
			if (this.state.current.Q() > 0)
			{
				message.x("Finished reading data from file \"");
				message.l(this.state.current.o());
				message.l("\"");
				this.LogInfo(message.o());
			}
			else
			{
				this.LogVerbose("Finished reading data");
			}
			if (base.r.Q() > 0)
			{
				message.x("Finished writing data to file \"");
				message.l(base.r.o());
				message.l("\"");
				this.LogInfo(message.o());
			}
			else
			{
				this.LogVerbose("Finished writing data");
			}
			try
			{
				if (this.I && base.cipherChoice != null)
				{
					this.LogDebug("Closing input stream");
					base.cipherChoice.Close();
					base.cipherChoice = null;
				}
				if (base.U && this.state.parser != null)
				{
					this.LogDebug("Closing output stream");
					// The StreamBuffer's bytes are copied into J before parser becomes null, after
					// which nothing else refers to that buffer.
					if (this.state.parser is StreamBuffer)
					{
						base.J.F(((StreamBuffer)this.state.parser).ToBytes());
					}
					this.state.parser.Close();
					this.state.parser = null;
				}
			}
			catch (IOException)
			{
				throw new OpmlException(116, "Error writing data.");
			}
			// Only decode actions 5 to 7 extract, not recipient listing (8). The archive is read
			// from the output file when one is set, otherwise from the output message bytes.
			if (base.Y.Q() > 0 && (this.operation == 5 || this.operation == 6 || this.operation == 7))
			{
				this.jha.IsWindowsPlatform();
				this.jha.SetVerbose(this.overwrite);
				this.jha.SetBasePath(base.Y.o());
				message.x("Starting to extract PGPZip files from ");
				if (base.r.Q() > 0)
				{
					this.jha.SetArchivePath(base.r.o());
					message.l("\"");
					message.l(base.r.o());
					message.l("\"");
				}
				else
				{
					this.jha.LoadFromBytes(base.J.r());
					message.l("memory");
				}
				message.l(" to \"");
				message.l(base.Y.o());
				message.l("\"");
				// If Initialize throws OpmlException, the decoded data is left as written and no
				// extraction is attempted, so output that is not an archive does not fail the
				// operation.
				bool initialized = false;
				try
				{
					this.jha.Initialize();
					initialized = true;
				}
				catch (OpmlException)
				{
				}
				if (initialized)
				{
					this.LogInfo(message.o());
					((ArchiveComponentBase)this.jha).Extract();
					this.LogInfo("Finished extracting PGPZip files");
				}
			}
		}
		private void SelectAlgorithms()
		{
			// Seeds i, selectedCompression and jgz from F, state.buffer and s through hB. Key data
			// may then override them, according to g, R, E and H. When several keys qualify, the
			// last one looked at sets each value.
			base.i.hB(base.F);
			this.selectedCompression.hB(this.state.buffer);
			this.jgz.hB(base.s);
			ByteBuffer3 value = new ByteBuffer3();
			byte compression = CryptoHelper4.UF(this.GetSyncRoot());
			bool sign = this.operation == 3 || this.operation == 4;
			bool encrypt = this.operation == 2 || this.operation == 4;
			// An encrypting action whose symmetric name gives 0 from Ux is treated as not
			// encrypting. The encoders repeat this same test.
			if (encrypt && CryptoHelper4.Ux(this.GetSymmetricAlgorithm()) == 0)
			{
				encrypt = false;
			}
			// The signing loop runs only for actions 3 and 4, and only when some key-based choice
			// is enabled. Keys without a secret key are skipped.
			if (sign && (this.H || base.E || base.g))
			{
				byte hashAlgorithm = 0;
				EntryList keys = this.userIds;
				for (int index = 0; index < keys.GetCount(); ++index)
				{
					PgpKey2 key = (PgpKey2)keys.PeekItem(index);
					if (!key.HasSecretKey())
					{
						continue;
					}
					if (base.E)
					{
						value.l();
						key.WriteSignature(value);
						hashAlgorithm = (byte)value.hx(0);
					}
					// Signing keys choose the compression only when not encrypting. Otherwise the
					// recipient loop below makes that choice.
					if (!encrypt && base.g)
					{
						value.l();
						key.WriteTrust(value);
						compression = (byte)value.hx(0);
					}
					if (this.H)
					{
						// With H set, a hash id still 0 first falls back to the configured hash.
						// CryptoHelper4.J then derives the id from the key's version and key
						// length.
						if (hashAlgorithm == 0)
						{
							hashAlgorithm = CryptoHelper4.Uk(this.GetHashAlgorithm());
						}
						hashAlgorithm = CryptoHelper4.J(key.GetVersion(), key.GetKeyLength(), hashAlgorithm);
					}
				}
				// i is written only when H or E is set. If no key had a secret key, hashAlgorithm
				// is still 0 and Uq(0) is what gets stored.
				if (this.H || base.E)
				{
					base.i.x(CryptoHelper4.Uq(hashAlgorithm));
					value.x("Automatically selected signature hash algorithm: \"");
					value.l(base.i.o());
					value.l("\"");
					this.LogInfo(value.o());
				}
			}
			if (encrypt)
			{
				byte symmetricAlgorithm = 0;
				EntryList keys = base.subkeys;
				for (int index = 0; index < keys.GetCount(); ++index)
				{
					PgpKey2 key = (PgpKey2)keys.PeekItem(index);
					if (key.HasPublicKey() || key.HasSecretKey())
					{
						if (this.R)
						{
							value.l();
							key.WriteUserId(value);
							symmetricAlgorithm = (byte)value.hx(0);
						}
						if (base.g)
						{
							value.l();
							key.WriteTrust(value);
							compression = (byte)value.hx(0);
						}
						// With jhb set, a recipient whose GetBitStrength is 0 clears T, which
						// makes the encoders use SymmetricEncryptedData instead of the
						// integrity-protected packet. Only ResetState sets T true again.
						if (this.jhb)
						{
							int strength = key.GetBitStrength();
							if (strength == 0)
							{
								base.T = false;
							}
						}
					}
				}
				// With R set but no qualifying recipient, symmetricAlgorithm is still 0 and UV(0)
				// is stored in jgz.
				if (this.R)
				{
					this.jgz.x(CryptoHelper4.UV(symmetricAlgorithm));
					value.x("Automatically selected encryption algorithm: \"");
					value.l(this.jgz.o());
					value.l("\"");
					this.LogInfo(value.o());
				}
			}
			// selectedCompression changes only under g, even though compression was computed
			// above. Without g, the configured name seeded through hB stays in effect.
			if (base.g)
			{
				this.selectedCompression.x(CryptoHelper4.UB(compression));
				value.x("Automatically selected compression method: \"");
				value.l(this.selectedCompression.o());
				value.l("\"");
				this.LogInfo(value.o());
			}
		}
		private void DecodeStreamed()
		{
			// Streamed decoding takes one of three routes. A detached signature is checked against
			// the raw input; a clear-signed armor block is checked while its text is copied out;
			// anything else is read packet by packet by ReadPackets.
			bool detached = false;
			bool clearSigned = false;
			ArmorStream armor = new ArmorStream();
			this.signatures.Clear();
			// A detached signature counts only for actions 6 and 7 and only when its data has a
			// positive Q().
			if (this.detachedSignature != null && this.detachedSignature.Q() > 0 && (this.operation == 6 || this.operation == 7))
			{
				detached = true;
				this.LogInfo("Detached signature specified.");
				if (!CryptoHelper4.Ue(this.detachedSignature.o()))
				{
					ByteBuffer3 text = new ByteBuffer3();
					text.x("Read deatched signature data from: \"");
					text.h(this.detachedSignature.o(), this.detachedSignature.Q());
					text.l("\"");
					this.LogInfo(text.o());
					text.l();
					CryptoHelper4.N(this.detachedSignature.o(), text);
					this.detachedSignature.hB(text);
				}
				this.LogVerbose("Checking if detached signature is ASCII armored or not");
				// CryptoHelper4.UU on the first unit decides between armored and binary. An
				// armored detached signature must carry block type 5, or 119 is thrown.
				if (CryptoHelper4.UU(this.detachedSignature.r()[0]))
				{
					this.LogVerbose("Detached signature is ASCII armored, starting to decode");
					armor.ReadArmorText(this.detachedSignature, false);
					this.LogVerbose("ASCII armored decoding complete");
					if (armor.GetBlockType() != 5)
					{
						throw new OpmlException(119, "Not a signature message.");
					}
					this.VerifyDetachedSignature(armor.GetDecodedData(), armor.GetDecodedLength());
				}
				else
				{
					this.LogVerbose("Detached signature is not ASCII armored");
					this.VerifyDetachedSignature(this.detachedSignature.r(), this.detachedSignature.Q());
				}
				this.detachedSignature.l();
			}
			else
			{
				// The progress listener is attached only when the input stream itself is read
				// through the armor.
				armor.SetProgressListener(this);
				armor.ReadFromStream(base.cipherChoice, this.allowEmptyInput);
			}
			// The decoder reports unarmored input as block type 99, so only armored input adds
			// header pairs.
			if (armor.GetBlockType() != 99)
			{
				this.LogVerbose("Starting to read message headers");
				for (int index = 0; index < armor.GetHeaderCount(); ++index)
				{
					this.signatures.Add(new TextAccumulator(armor.GetHeaderKey(index), armor.GetHeaderValue(index)));
				}
				this.LogVerbose("Finished reading message headers");
			}
			// In auto mode, a header value containing "PGP Command Line" turns on recursive
			// decoding of the literal data for this message; otherwise it is turned off.
			if (this.recursiveMode == 0)
			{
				this.state.isFirst = false;
				int count = armor.GetHeaderCount();
				for (int index = 0; index < count; ++index)
				{
					ByteBuffer3 header = new ByteBuffer3();
					header.x(armor.GetHeaderValue(index));
					if (header.hi("PGP Command Line") >= 0)
					{
						this.state.isFirst = true;
						this.LogVerbose("Found special version header, will recursive decode the message.");
						break;
					}
				}
			}
			if (!detached && armor.GetBlockType() != 99)
			{
				this.LogVerbose("Message is ASCII armored, starting to decode");
				// Block type 6 is a clear-signed message, checked in place. Type 5 is a bare
				// signature, which needs DetachedSignatureData and so fails here with 119.
				if (armor.GetBlockType() == 6)
				{
					clearSigned = true;
					this.VerifyClearSignedStream(armor);
				}
				else if (armor.GetBlockType() == 5)
				{
					throw new OpmlException(119, "No signed message.");
				}
			}
			if (!detached && !clearSigned)
			{
				Document context = new Document();
				this.LogInfo("Starting to read packets");
				// listOnly is true for action 8, decrypt for 5 and 7, and verify for 6 and 7.
				this.ReadPackets((IPacketSource)armor, (this.operation == 8), (this.operation == 5 || this.operation == 7), (this.operation == 6 || this.operation == 7), context);
				this.LogInfo("Finished reading packets");
			}
		}
		/// <summary>
		/// Streaming counterpart of ProcessPackets. Packets come from source one at a time and the
		/// first one fixes the stage. Decrypted and compressed contents are read by recursive calls
		/// that share context, so hashes started by an outer one-pass packet are still fed by the
		/// inner literal data. context.Metadata ids and context.Settings hashes are added in step,
		/// and context.Revision counts one-pass packets still waiting for their signature.
		/// </summary>
		private void ReadPackets(IPacketSource source, bool listOnly, bool decrypt, bool verify, Document context)
		{
			int stage = 0;
			EntryList packets = new EntryList();
			EntryList signaturePackets = new EntryList();
			byte[] buffer = new byte[131072];
			int previousCount = 0;
			while (true)
			{
				previousCount = packets.GetCount();
				this.LogVerbose("Reading next packet");
				// packets keeps every packet read at this level, so DecryptStreamed can look back
				// at the session key packets before the encrypted data. A count that does not grow
				// ends the loop.
				PacketFactory.CopyFromStream(source, packets);
				if (packets.GetCount() <= previousCount)
				{
					this.LogVerbose("No more packets");
					break;
				}
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(previousCount);
				this.LogPacket(packet);

				// Only the first packet, or the packet after a one-pass packet, picks the stage.
				// Later packets are handled under the stage already chosen. A marker (tag 10)
				// leaves the stage at 0, and any other unknown first tag throws 123.
				if (stage == 0)
				{
					if (packet.GetTag() == 1 || packet.GetTag() == 3 || packet.GetTag() == 9 || packet.GetTag() == 18)
					{
						stage = 1;
						this.LogInfo("Found encrypted packet");
					}
					else if (packet.GetTag() == 2)
					{
						stage = 2;
						this.LogInfo("Found signed packet");
					}
					else if (packet.GetTag() == 4)
					{
						stage = 5;
						this.LogInfo("Found one-pass signature packet");
					}
					else if (packet.GetTag() == 8)
					{
						stage = 3;
						this.LogInfo("Found compressed packet");
					}
					else if (packet.GetTag() == 11)
					{
						stage = 4;
						this.LogInfo("Found literal packet");
					}
					else if (packet.GetTag() == 10)
					{
						this.LogInfo("Skip marker packet");
					}
					else
					{
						throw new OpmlException(123, "Unknown PGP message type");
					}
				}
				switch (stage)
				{
					#region encrypted packets
					case 1:
						{
							// Each public-key session packet raises a recipient event. For action
							// 8 nothing more happens before the encrypted data.
							if (packet.GetTag() == 1)
							{
								EncryptedSessionKeyPacket sessionKey = (EncryptedSessionKeyPacket)packet;
								ByteBuffer3 keyId = new ByteBuffer3();
								keyId.l();
								CryptoHelper4.hL(sessionKey.StartReading(), 8, keyId);
								this.OnRecipientFound(keyId.o(), CryptoHelper4.UJ(sessionKey.ContributorUri()));
							}
							else if (packet.GetTag() == 9 || packet.GetTag() == 18)
							{
								// Listing stops at the encrypted data, so action 8 never decrypts
								// or writes anything.
								if (listOnly)
								{
									return;
								}
								this.DecryptStreamed(packet, packets, listOnly, decrypt, verify, context);
							}
						}
						break;
					#endregion

					#region signed and literal packets
					case 2:
					case 4:
						{
							if (packet.GetTag() == 11)
							{
								this.LogInfo("Starting to output message");
								LiteralDataPacket literal = (LiteralDataPacket)packet;
								// On any exception from the nested decode, the failure is logged,
								// literal.IsEnabled() is called, and the data is then written as
								// usual. The write loop below also runs after a nested decode that
								// succeeds.
								if (this.state.isFirst)
								{
									try
									{
										this.LogInfo("trying to recursive decode.");
										Document nested = new Document();
										this.ReadPackets((IPacketSource)literal, listOnly, decrypt, verify, nested);
									}
									catch (Exception)
									{
										this.LogInfo("Rrecursive decode fail, rolling back.");
										literal.IsEnabled();
									}
								}
								try
								{
									int count;
									// Reads 131072-byte chunks until Read returns a negative
									// count. A zero count writes nothing and reading goes on.
									do
									{
										count = literal.Read(buffer, 131072);
										if (count > 0)
										{
											if (verify)
											{
												// If no hash has been started yet (no one-pass or
												// leading signature seen), all 7 hashes from
												// CipherPreferences are started, so a signature
												// after the data can still find its algorithm.
												if (context.Settings.GetCount() <= 0)
												{
													for (int index = 0; index < 7; index++)
													{
														context.Metadata.P(PgpConstants.CipherPreferences[index]);
														ICryptoTransform hash = CryptoHelper4.a((int)PgpConstants.CipherPreferences[index]);
														context.Settings.Add(hash as HashAlgorithm);
													}
												}
												try
												{
													for (int index = 0; index < context.Settings.GetCount(); index++)
													{
														ICryptoTransform hash = (HashAlgorithm)context.Settings.PeekItem(index);
														CryptoHelper4.J(hash as HashAlgorithm, buffer, 0, count);
													}
												}
												catch (CryptographicException e)
												{
													throw new OpmlException(e);
												}
											}
											// The data reaches the output whether or not a later
											// signature check succeeds.
											this.state.parser.WriteRange(buffer, 0, count);
										}
									} while (count >= 0);
								}
								catch (IOException e)
								{
									throw new OpmlException(e, 116, "Error writing data.");
								}
								this.L.x(literal.IsEnabled());
								this.LogInfo("Finished outputting message");
								// Signatures that came before the literal data are checked only
								// now, after all data has passed through their hashes. Then the
								// queue is emptied.
								for (int index = 0; index < signaturePackets.GetCount(); index++)
								{
									this.LogInfo("Starting to verify message");
									SignaturePacket signature = (SignaturePacket)signaturePackets.PeekItem(index);
									this.VerifyWithComputedHash(signature, context.Metadata, context.Settings);
									this.LogInfo("Finished verifying message");
								}
								signaturePackets.Clear();
							}
							else if (packet.GetTag() == 2)
							{
								if (verify)
								{
									// With Revision 0, the signature comes before its data, so it
									// is queued and its hash started. Otherwise it closes the
									// latest one-pass packet and is checked at once. For OnePass,
									// Literal, Signature: Revision becomes 1, the literal is
									// hashed, and the signature brings Revision back to 0.
									if (context.Revision <= 0)
									{
										SignaturePacket signature = (SignaturePacket)packet;
										int hashAlgorithm = signature.IsCritical();
										signaturePackets.Add(packet);
										context.Metadata.P((byte)(hashAlgorithm & 0xFF));
										ICryptoTransform hash = CryptoHelper4.a(hashAlgorithm);
										context.Settings.Add(hash as HashAlgorithm);
									}
									else
									{
										this.LogInfo("Starting to verify message");
										context.Revision--;
										this.VerifyWithComputedHash((SignaturePacket)packet, context.Metadata, context.Settings);
										this.LogInfo("Finished verifying message");
									}
								}
								else
								{
									// Without verification the signature is only reported through
									// LogError, and decoding continues.
									this.LogError(119, "A signature was detected, but not verified.");
								}
							}
						}
						break;
					#endregion

					#region compressed packets
					case 3:
						{
							if (packet.GetTag() == 8)
							{
								this.LogInfo("Starting to decompress message");
								// The compressed packet itself serves as the packet source of the
								// nested call, which keeps the same context so pending one-pass
								// hashes continue inside.
								this.ReadPackets((IPacketSource)(CompressedDataPacket)packet, listOnly, decrypt, verify, context);
								this.LogInfo("Finished decompressing message");
							}
						}
						break;
					#endregion

					#region one-pass signature
					case 5:
						{
							this.LogInfo("Found One-pass signature, starting to compute hash");
							if (verify)
							{
								// Each one-pass packet adds one pending signature and starts its
								// hash. The stage returns to 0 so the next packet is sorted again.
								context.Revision++;
								OnePassSignaturePacket onePass = (OnePassSignaturePacket)packet;
								context.Metadata.P((byte)(onePass.GetHashAlgorithm() & 0xFF));
								ICryptoTransform hash = CryptoHelper4.a(onePass.GetHashAlgorithm());
								context.Settings.Add(hash as HashAlgorithm);
							}
							stage = 0;
						}
						break;
					#endregion
				}
			}
			// One-pass packets without a signature, or signatures that never met literal data,
			// throw 134 here.
			if (context.Revision > 0 || signaturePackets.GetCount() > 0)
			{
				throw new OpmlException(134, "Unsupported signature structure.");
			}
		}
		/// <summary>
		/// Finds the session key for an encrypted data packet among the packets read before it,
		/// then decrypts in place and recurses, so the plaintext packets are read from the
		/// decrypting stream. The first pass accepts a primary secret key or a passphrase packet.
		/// The second pass runs only if nothing was found, and also searches subkeys. The first hit
		/// ends each pass.
		/// </summary>
		private void DecryptStreamed(OpenPgpPacket dataPacket, EntryList packets, bool listOnly, bool decrypt, bool verify, Document context)
		{
			ByteBuffer3 keyId = new ByteBuffer3();
			ByteBuffer3 sessionKey = new ByteBuffer3();
			byte algorithm = 0;
			for (int index = 0; sessionKey.Q() <= 0 && index < packets.GetCount(); index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
				if (packet.GetTag() == 1)
				{
					EncryptedSessionKeyPacket keyPacket = (EncryptedSessionKeyPacket)packet;
					keyId.l();
					CryptoHelper4.hL(keyPacket.StartReading(), 8, keyId);
					PgpKey2 key = this.FindDecryptionKey(keyId.o(), false);
					if (key != null)
					{
						key.SetOptions(this);
						key.SignKey(keyPacket);
						sessionKey.B(keyPacket.GetSessionKey(), keyPacket.ReadPacket());
						algorithm = keyPacket.MarkComplete();
					}
				}
				else if (packet.GetTag() == 3 && !CryptoHelper4.Uc(this.GetError()))
				{
					SymmetricKeyEncryptedSessionKey passphrasePacket = (SymmetricKeyEncryptedSessionKey)packet;
					passphrasePacket.DecryptSessionKey(this.GetError(), sessionKey);
					algorithm = passphrasePacket.HasSubpacketFlag();
				}
			}
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Symmetric algorithm is: ");
			message.l(CryptoHelper4.UV(algorithm));
			this.LogInfo(message.o());
			for (int index = 0; sessionKey.Q() <= 0 && index < packets.GetCount(); index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
				if (packet.GetTag() == 1)
				{
					EncryptedSessionKeyPacket keyPacket = (EncryptedSessionKeyPacket)packet;
					keyId.l();
					CryptoHelper4.hL(keyPacket.StartReading(), 8, keyId);
					PgpKey2 key = this.FindDecryptionKey(keyId.o(), true);
					if (key != null)
					{
						key.SetOptions(this);
						key.SignKey(keyPacket);
						sessionKey.B(keyPacket.GetSessionKey(), keyPacket.ReadPacket());
						algorithm = keyPacket.MarkComplete();
					}
				}
			}
			// Neither pass yielded a session key, so the message cannot be decrypted with the keys
			// given.
			if (sessionKey.Q() <= 0)
			{
				throw new OpmlException(130, "The required decryption key was not specified.");
			}
			// CryptoHelper4.hh on PgpConstants.HashPreferences with 8 and the algorithm id must
			// hold, otherwise 125 is thrown with the algorithm's name.
			if (!CryptoHelper4.hh(PgpConstants.HashPreferences, 8, algorithm))
			{
				ByteBuffer3 error = new ByteBuffer3();
				error.x("Unsupported symmetric algorithm: ");
				error.l(CryptoHelper4.UV(algorithm));
				error.l(".");
				throw new OpmlException(125, error.o());
			}
			this.LogVerbose("Decrypted packets:");
			if (dataPacket.GetTag() == 9)
			{
				SymmetricEncryptedData encrypted = (SymmetricEncryptedData)dataPacket;
				encrypted.DecryptPrefix(sessionKey.r(), sessionKey.Q(), (int)algorithm);
				this.ReadPackets((IPacketSource)encrypted, listOnly, decrypt, verify, context);
			}
			else if (dataPacket.GetTag() == 18)
			{
				SymmetricEncryptedIntegrityProtectedData encrypted = (SymmetricEncryptedIntegrityProtectedData)dataPacket;
				encrypted.DecryptPrefix(sessionKey.r(), sessionKey.Q(), (int)algorithm);
				this.ReadPackets((IPacketSource)encrypted, listOnly, decrypt, verify, context);
				encrypted.Reset();
			}
		}
		private void VerifyClearSignedStream(ArmorStream armor)
		{
			// Checks a clear-signed message while copying its text to the output. Hashes come from
			// the armor's Hash header, or are all 7 CipherPreferences hashes when the header is
			// empty. hashIds keeps their ids in the same order for VerifyWithComputedHash.
			ByteBuffer3 message = new ByteBuffer3();
			ByteBuffer3 hashNames = new ByteBuffer3();
			hashNames.x(armor.GetHash());
			EntryList hashes = new EntryList();
			ByteBuffer3 hashIds = new ByteBuffer3();
			if (hashNames.Q() > 0)
			{
				int end = 0;
				int start = 0;
				ByteBuffer3 name = new ByteBuffer3();
				// Splits the header at commas. For "SHA256,SHA1" (Q() 11), the first pass takes
				// positions 0 to 6. In the second pass ph gives a negative value, so end becomes
				// 11, the last name runs to the end, and end++ makes 12, which stops the loop.
				do
				{
					start = end;
					end = hashNames.ph(",", start);
					end = ((end < 0) ? hashNames.Q() : end);
					name.Q(hashNames.hT(start), end - start);
					name.i();
					hashIds.P(CryptoHelper4.Uk(name.o()));
					ICryptoTransform hash = CryptoHelper4.a((int)CryptoHelper4.Uk(name.o()));
					hashes.Add(hash as HashAlgorithm);
					end++;
				} while (end <= hashNames.Q());
			}
			else
			{
				for (int index = 0; index < 7; index++)
				{
					hashIds.P(PgpConstants.CipherPreferences[index]);
					ICryptoTransform hash = CryptoHelper4.a((int)PgpConstants.CipherPreferences[index]);
					hashes.Add(hash as HashAlgorithm);
				}
			}
			byte[] buffer = new byte[131072];
			ByteBuffer3 canonical = new ByteBuffer3();
			ByteBuffer3 remainder = new ByteBuffer3();
			int count;
			do
			{
				try
				{
					// Q turns each block into canonical for hashing, while the unchanged block
					// goes to the output. remainder lives across iterations and is handed to x
					// once reading ends.
					count = armor.ReadBlock(buffer, 131072, true);
					if (count > 0)
					{
						canonical.l();
						CryptoHelper4.Q(buffer, count, false, canonical, remainder);
						for (int index = 0; index < hashes.GetCount(); index++)
						{
							ICryptoTransform hash = (HashAlgorithm)hashes.PeekItem(index);
							CryptoHelper4.J(hash as HashAlgorithm, canonical.r(), 0, canonical.Q());
						}
						this.state.parser.WriteRange(buffer, 0, count);
					}
					else
					{
						ByteBuffer3 tail = new ByteBuffer3();
						CryptoHelper4.x(remainder, tail);
						if (tail.Q() > 0)
						{
							for (int index = 0; index < hashes.GetCount(); index++)
							{
								ICryptoTransform hash = (HashAlgorithm)hashes.PeekItem(index);
								CryptoHelper4.h(hash as HashAlgorithm, tail.r(), tail.Q());
							}
						}
					}
				}
				catch (IOException e)
				{
					throw new OpmlException(e, 116, "Error writing data.");
				}
				catch (CryptographicException e)
				{
					throw new OpmlException(e);
				}
			} while (count >= 0);
			ByteBuffer3 signatureData = new ByteBuffer3();
			// Reading with false collects the bytes that are parsed as the signature packets
			// below.
			do
			{
				count = armor.ReadBlock(buffer, 131072, false);
				if (count > 0)
				{
					signatureData.S(buffer, count);
				}
			} while (count >= 0);
			EntryList packets = new EntryList();
			PacketFactory.ReadAll(packets, signatureData.r(), signatureData.Q());
			message.x("Packets in clear signature: count = ");
			message.d(packets.GetCount());
			this.LogVerbose(message.o());
			this.LogPackets(packets);
			for (int index = 0; index < packets.GetCount(); index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
				if (packet.GetTag() == 2)
				{
					SignaturePacket signature = (SignaturePacket)packet;
					this.VerifyWithComputedHash(signature, hashIds, hashes);
				}
			}
		}
		private void VerifySignature(SignaturePacket signature, HashAlgorithm hash)
		{
			// Reports the signature through OnSignatureFound and looks up the signer in the key
			// store. The outcome is 0 verified, 1 failed or 2 key not found. While b is on,
			// outcomes 1 and 2 throw before OnVerificationResult, so that event is raised only for
			// success or while b is off.
			ByteBuffer3 keyId = new ByteBuffer3();
			CryptoHelper4.hL(signature.IsComplete(), 8, keyId);
			this.OnSignatureFound(keyId.o(), CryptoHelper4.Uq(signature.IsCritical()), CryptoHelper4.UJ(signature.PublicKeyAlgorithm()));
			int result = 2;
			PgpKey2 key = this.FindVerificationKey(keyId.o());
			if (key != null)
			{
				bool verified = false;
				verified = key.VerifySignature(signature, keyId.o(), hash);
				result = (verified ? 0 : 1);
			}
			if (this.b)
			{
				if (result == 2)
				{
					throw new OpmlException(114, "The required signer key could not be found.");
				}
				if (result == 1)
				{
					throw new OpmlException(119, "The signature could not be verified.");
				}
			}
			this.OnVerificationResult(keyId.o(), result);
		}
		/// <summary>
		/// Creates one hash per signature packet, in packet order, and streams the whole input
		/// through all of them while copying it to the output. It then pairs hashes and signatures
		/// again by counting signature packets in the same order. With no signature packets, the
		/// input is copied and nothing is checked.
		/// </summary>
		private void VerifyDetachedSignature(byte[] data, int length)
		{
			EntryList packets = new EntryList();
			ByteBuffer3 message = new ByteBuffer3();
			PacketFactory.ReadAll(packets, data, length);
			message.x("Packets in detached signature: count = ");
			message.d(packets.GetCount());
			this.LogVerbose(message.o());
			this.LogPackets(packets);
			EntryList hashes = new EntryList();
			for (int index = 0; index < packets.GetCount(); index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
				if (packet.GetTag() == 2)
				{
					SignaturePacket signature = (SignaturePacket)packet;
					ICryptoTransform hash = CryptoHelper4.a(signature.IsCritical());
					hashes.Add(hash as HashAlgorithm);
				}
			}
			try
			{
				byte[] buffer = new byte[131072];
				bool hasData = false;
				int count;
				while ((count = base.cipherChoice.Read(buffer)) > 0)
				{
					if (!hasData)
					{
						hasData = true;
					}
					for (int index = 0; index < hashes.GetCount(); index++)
					{
						HashAlgorithm hash = (HashAlgorithm)hashes.PeekItem(index);
						CryptoHelper4.J(hash, buffer, 0, count);
					}
					this.state.parser.WriteRange(buffer, 0, count);
					UpdateProgress(count);
				}
				if (!this.allowEmptyInput && hasData == false)
				{
					throw new OpmlException(141, CryptoHelper4.UR(141));
				}
			}
			catch (IOException e)
			{
				throw new OpmlException(115, "An I/O exception has occurred: " + OpmlException.GetErrorText(e));
			}
			catch (CryptographicException e)
			{
				throw new OpmlException(e);
			}
			int hashIndex = 0;
			for (int index = 0; index < packets.GetCount(); index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
				if (packet.GetTag() == 2)
				{
					SignaturePacket signature = (SignaturePacket)packet;
					HashAlgorithm hash = (HashAlgorithm)hashes.PeekItem(hashIndex++);
					this.VerifySignature(signature, hash);
				}
			}
		}
		private void DecodeInMemory()
		{
			// In-memory decoding reads the whole input, or takes the detached signature as the
			// data. It removes any ASCII armor and hands the packet list to ProcessPackets.
			// Clear-signed and bare-signature armor blocks are finished here and return early.
			ByteBuffer3 data = new ByteBuffer3();
			bool detached = false;
			if (this.detachedSignature != null && this.detachedSignature.Q() > 0 && (this.operation == 6 || this.operation == 7))
			{
				detached = true;
				this.LogInfo("Detached signature specified, starting to verify detached signature");
				if (!CryptoHelper4.Ue(this.detachedSignature.o()))
				{
					ByteBuffer3 text = new ByteBuffer3();
					text.x("Read deatched signature data from: \"");
					text.h(this.detachedSignature.o(), this.detachedSignature.Q());
					text.l("\"");
					this.LogInfo(text.o());
					text.l();
					CryptoHelper4.N(this.detachedSignature.o(), text);
					this.detachedSignature.hB(text);
				}
				data.hB(this.detachedSignature);
				this.detachedSignature.l();
			}
			else
			{
				ReadAll(base.cipherChoice, data);
				if (this.allowEmptyInput == false && data.Q() <= 0)
				{
					throw new OpmlException(141, CryptoHelper4.UR(141));
				}
			}
			// Empty input that allowEmptyInput permitted ends the call with no output.
			if (data.Q() <= 0)
			{
				return;
			}
			this.signatures.Clear();
			if (CryptoHelper4.UU(data.r()[0]))
			{
				ArmorStream armor = new ArmorStream();
				this.LogInfo("Message is ASCII armored, starting to decode ASCII armor");
				armor.ReadArmorText(data, false);
				// data is refilled through B with the decoded bytes, and those are parsed into
				// packets below.
				data.B(armor.GetDecodedData(), armor.GetDecodedLength());
				for (int index = 0; index < armor.GetHeaderCount(); ++index)
				{
					this.signatures.Add(new TextAccumulator(armor.GetHeaderKey(index), armor.GetHeaderValue(index)));
				}
				if (armor.GetBlockType() == 6)
				{
					// For clear-signed input, the signed text comes from the armor comment and the
					// decoded bytes hold the signature packets. SignClearInMemory builds its
					// output the same way.
					this.VerifyClearSignedMessage(armor.GetComment(), armor.GetDecodedData(), armor.GetDecodedLength());
					return;
				}
				if (armor.GetBlockType() == 5)
				{
					if (detached)
					{
						this.VerifyDetachedSignature(armor.GetDecodedData(), armor.GetDecodedLength());
					}
					else
					{
						throw new OpmlException(119, "Not a signed message.");
					}
					return;
				}
				if (this.recursiveMode == 0)
				{
					this.state.isFirst = false;
					int count = armor.GetHeaderCount();
					for (int index = 0; index < count; ++index)
					{
						ByteBuffer3 header = new ByteBuffer3();
						header.x(armor.GetHeaderValue(index));
						if (header.hi("PGP Command Line") >= 0)
						{
							this.state.isFirst = true;
							this.LogVerbose("Found special Version header, will recursive decode the message.");
							break;
						}
					}
				}
			}
			else if (detached)
			{
				// A binary detached signature is checked here against the input stream, before its
				// packets also go through ProcessPackets.
				this.VerifyDetachedSignature(data.r(), data.Q());
			}
			EntryList packets = new EntryList();
			PacketFactory.ReadAll(packets, data.r(), data.Q());
			this.LogInfo("Starting to decode packets");
			this.LogPackets(packets);
			this.ProcessPackets(packets, (this.operation == 8), (this.operation == 5 || this.operation == 7), (this.operation == 6 || this.operation == 7));
			this.LogInfo("Finished decoding packets");
		}
		/// <summary>
		/// Walks a packet list that it changes as it goes. A sentinel step at index Count makes a
		/// run of encrypted packets at the very end still get decrypted. Each container opened
		/// (decrypted or compressed data) is replaced in the list by its contents, and index steps
		/// back so the new packets are sorted from stage 0.
		/// </summary>
		private void ProcessPackets(EntryList packets, bool listOnly, bool decrypt, bool verify)
		{
			if (packets == null || packets.GetCount() <= 0)
			{
				return;
			}
			int stage = 0;
			int start = 0;
			ByteBuffer3 message = new ByteBuffer3();
			for (int index = 0; index <= packets.GetCount(); index++)
			{
				OpenPgpPacket packet = (index < packets.GetCount() ? (OpenPgpPacket)packets.PeekItem(index) : null);
				switch (stage)
				{
					case 0:
						if (packet == null)
						{
							return;
						}
						if (packet.GetTag() == 1 || packet.GetTag() == 3 || packet.GetTag() == 9 || packet.GetTag() == 18)
						{
							stage = 1;
							this.LogInfo("Found encrypted packet");
						}
						else if (packet.GetTag() == 2 || packet.GetTag() == 4)
						{
							stage = 2;
							this.LogInfo("Found signed packet");
						}
						else if (packet.GetTag() == 8)
						{
							stage = 3;
							this.LogInfo("Found compressed packet");
						}
						else if (packet.GetTag() == 11)
						{
							stage = 4;
							this.LogInfo("Found literal packet");
						}
						else if (packet.GetTag() == 10)
						{
							this.LogInfo("Skip marker packet");
						}
						else
						{
							throw new OpmlException(123, "Unknown PGP message type");
						}
						// index-- makes the loop revisit the same packet under its new stage.
						// start marks where an encrypted run begins.
						if (stage != 0)
						{
							start = index;
							index--;
						}
						break;
					case 1:
						// The run ends at the first packet unrelated to encryption, or at the
						// sentinel. For [ESK, SEIPD] it ends at index 2: both are removed, index
						// falls to 0, the decrypted packets go in from 0, and index-- makes the
						// next step look at index 0 again.
						if (packet == null || !(packet.GetTag() == 1 || packet.GetTag() == 3 || packet.GetTag() == 9 || packet.GetTag() == 18))
						{
							// With neither listOnly nor decrypt, the run stays in place and
							// sorting resumes at the packet that ended it.
							if (listOnly || decrypt)
							{
								EntryList decrypted = new EntryList();
								this.LogInfo("Starting to decrypt message");
								this.DecryptPackets(packets, start, index, listOnly, decrypted);
								while (index > start)
								{
									packets.RemoveAtIndex(start);
									index--;
								}
								for (int offset = 0; offset < decrypted.GetCount(); offset++)
								{
									packets.InsertItemAt(decrypted.PeekItem(offset), index + offset);
								}
								this.LogInfo("Finished decrypting message");
							}
							stage = 0;
							index--;
						}
						break;
					case 2:
						if (packet != null)
						{
							this.LogInfo("Starting to verify message");
							if (packet.GetTag() == 4)
							{
								if (verify)
								{
									LiteralDataPacket literal = null;
									int depth = 0;
									// Finds the signature that closes this one-pass packet by
									// counting nesting. For [OP, OP, Lit, Sig, Sig] starting at 0,
									// depth goes 1, 2, then 1 at the first Sig and 0 at index 4,
									// so the outer one-pass pairs with the last signature.
									int position = index;
									for (; position < packets.GetCount(); position++)
									{
										OpenPgpPacket next = (OpenPgpPacket)packets.PeekItem(position);
										if (next.GetTag() == 4)
										{
											depth++;
										}
										else if (next.GetTag() == 11)
										{
											literal = (LiteralDataPacket)next;
										}
										else if (next.GetTag() == 2)
										{
											depth--;
											if (depth == 0)
											{
												break;
											}
										}
									}
									if (literal == null || position >= packets.GetCount())
									{
										throw new OpmlException(134, "Unsupported signature structure.");
									}
									this.VerifyLiteralData((SignaturePacket)packets.PeekItem(position), literal);
									// The later index is removed first so index still points at
									// the one-pass packet. After both removals, the next packet
									// moves to index and is sorted next.
									packets.RemoveAtIndex(position);
									packets.RemoveAtIndex(index);
									stage = 0;
									index--;
								}
							}
							else if (packet.GetTag() == 2)
							{
								if (verify)
								{
									// A leading signature is checked only when literal data
									// follows it directly. The signature is then removed and the
									// literal is sorted next.
									if (index + 1 < packets.GetCount())
									{
										OpenPgpPacket next = (OpenPgpPacket)packets.PeekItem(index + 1);
										if (next.GetTag() == 11)
										{
											LiteralDataPacket literal = (LiteralDataPacket)next;
											this.VerifyLiteralData((SignaturePacket)packet, literal);
											packets.RemoveAtIndex(index);
											stage = 0;
											index--;
										}
									}
								}
								else
								{
									this.LogError(119, "A signature was detected, but not verified.");
								}
							}
							this.LogInfo("Finished verifying message");
						}
						break;
					case 3:
						if (packet != null)
						{
							if (packet.GetTag() == 8)
							{
								EntryList decompressed = new EntryList();
								ByteBuffer3 data = new ByteBuffer3();
								this.LogInfo("Starting to decompress message");
								((CompressedDataPacket)packet).DecompressTo(data);
								PacketFactory.ReadAll(decompressed, data.r(), data.Q());
								message.x("Decompressed packets: count = ");
								message.d(decompressed.GetCount());
								this.LogVerbose(message.o());
								this.LogPackets(decompressed);
								packets.RemoveAtIndex(index);
								for (int offset = 0; offset < decompressed.GetCount(); offset++)
								{
									packets.InsertItemAt(decompressed.PeekItem(offset), index + offset);
								}
								stage = 0;
								index--;
								this.LogInfo("Finished decompressing message");
							}
						}
						break;
					case 4:
						if (packet != null)
						{
							if (packet.GetTag() == 11)
							{
								this.LogInfo("Starting to output message");
								LiteralDataPacket literal = (LiteralDataPacket)packet;
								bool decoded = false;
								// A nested decode that succeeds replaces writing this literal's
								// raw data. A failure is logged and the raw data is written
								// instead.
								if (this.state.isFirst)
								{
									try
									{
										this.LogInfo("trying to recursive decode.");
										EntryList nested = new EntryList();
										PacketFactory.ReadAll(nested, literal.GetData(), literal.GetDataLength());
										this.LogInfo("Starting to decode packets");
										this.LogPackets(packets);
										this.ProcessPackets(nested, listOnly, decrypt, verify);
										decoded = true;
									}
									catch (Exception)
									{
										this.LogInfo("Rrecursive decode finished.");
									}
								}
								if (!decoded)
								{
									try
									{
										this.state.parser.WriteRange(literal.GetData(), 0, literal.GetDataLength());
									}
									catch (IOException e)
									{
										throw new OpmlException(e, 116, "Error writing data.");
									}
									this.L.x(literal.IsEnabled());
									this.LogInfo("Finished outputing message");
								}
							}
						}
						break;
				}
			}
		}
		/// <summary>
		/// Finds the hash whose id in hashIds equals the signature's IsCritical value, takes the
		/// hash at the same position in hashes, and checks with CryptoHelper4.c's result. The first
		/// match decides, and no match throws 119, so both lists must be built in step.
		/// </summary>
		private void VerifyWithComputedHash(SignaturePacket signature, ByteBuffer3 hashIds, EntryList hashes)
		{
			for (int index = 0; index < hashIds.Q(); index++)
			{
				if (signature.IsCritical() != (hashIds.hx(index) & 0xFF))
				{
					continue;
				}
				ICryptoTransform hash = (HashAlgorithm)hashes.PeekItem(index);
				ICryptoTransform copy = CryptoHelper4.c(hash as HashAlgorithm);
				this.VerifySignature(signature, copy as HashAlgorithm);
				return;
			}
			throw new OpmlException(119, "Cannot find hash value.");
		}
		private void VerifyLiteralData(SignaturePacket signature, LiteralDataPacket literal)
		{
			// Hashes the literal packet's data once with the signature's own algorithm, then
			// checks the signature. The in-memory paths use it because all the data is already in
			// the packet.
			ICryptoTransform hash = CryptoHelper4.a(signature.IsCritical());
			try
			{
				CryptoHelper4.h(hash as HashAlgorithm, literal.GetData(), literal.GetDataLength());
			}
			catch (CryptographicException e)
			{
				throw new OpmlException(e);
			}
			this.VerifySignature(signature, (HashAlgorithm)hash);
		}
		private void VerifyClearSignedMessage(string text, byte[] data, int length)
		{
			// Writes the clear-signed text to the output, then builds a LiteralDataPacket from x
			// applied to that encoded text, with format 116. Every signature packet from the armor
			// is checked against it.
			ByteBuffer3 content = new ByteBuffer3();
			ByteBuffer3 message = new ByteBuffer3();
			CryptoHelper4.AppendEncodedString(content, text);
			try
			{
				this.state.parser.WriteRange(content.r(), 0, content.Q());
			}
			catch (IOException e)
			{
				throw new OpmlException(e, 116, "Error writing data.");
			}
			EntryList packets = new EntryList();
			PacketFactory.ReadAll(packets, data, length);
			message.x("Packets in clear signature: count = ");
			message.d(packets.GetCount());
			this.LogVerbose(message.o());
			this.LogPackets(packets);
			ByteBuffer3 canonical = new ByteBuffer3();
			LiteralDataPacket literal = new LiteralDataPacket();
			CryptoHelper4.x(content, canonical);
			literal.ReadInto(canonical.r(), canonical.Q());
			literal.SetFormat(116);
			for (int index = 0; index < packets.GetCount(); index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
				if (packet.GetTag() == 2)
				{
					SignaturePacket signature = (SignaturePacket)packet;
					this.VerifyLiteralData(signature, literal);
				}
			}
		}
		/// <summary>
		/// Decrypts the run packets[start, end) into decrypted. A recipient event is raised first
		/// for every public-key session packet, and for listOnly that is all. Otherwise the key
		/// search uses the same two passes as DecryptStreamed, and each tag 9 or 18 packet is
		/// decrypted into plain and parsed.
		/// </summary>
		private void DecryptPackets(EntryList packets, int start, int end, bool listOnly, EntryList decrypted)
		{
			ByteBuffer3 keyId = new ByteBuffer3();
			for (int index = start; index < end; index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
				if (packet.GetTag() == 1)
				{
					EncryptedSessionKeyPacket keyPacket = (EncryptedSessionKeyPacket)packet;
					keyId.l();
					CryptoHelper4.hL(keyPacket.StartReading(), 8, keyId);
					this.OnRecipientFound(keyId.o(), CryptoHelper4.UJ(keyPacket.ContributorUri()));
				}
			}
			if (!listOnly)
			{
				ByteBuffer3 sessionKey = new ByteBuffer3();
				byte algorithm = 0;
				for (int index = start; sessionKey.Q() <= 0 && index < end; index++)
				{
					OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
					if (packet.GetTag() != 1)
					{
						if (packet.GetTag() == 3 && !CryptoHelper4.Uc(this.GetError()))
						{
							SymmetricKeyEncryptedSessionKey passphrasePacket = (SymmetricKeyEncryptedSessionKey)packet;
							passphrasePacket.DecryptSessionKey(this.GetError(), sessionKey);
							algorithm = passphrasePacket.HasSubpacketFlag();
						}
						continue;
					}
					EncryptedSessionKeyPacket keyPacket = (EncryptedSessionKeyPacket)packet;
					keyId.l();
					CryptoHelper4.hL(keyPacket.StartReading(), 8, keyId);
					PgpKey2 key = this.FindDecryptionKey(keyId.o(), false);
					if (key != null)
					{
						key.SetOptions(this);
						key.SignKey(keyPacket);
						sessionKey.B(keyPacket.GetSessionKey(), keyPacket.ReadPacket());
						algorithm = keyPacket.MarkComplete();
					}
				}
				ByteBuffer3 message = new ByteBuffer3();
				message.x("Symmetric algorithm is: ");
				message.l(CryptoHelper4.UV(algorithm));
				this.LogInfo(message.o());
				for (int index = start; sessionKey.Q() <= 0 && index < end; index++)
				{
					OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
					if (packet.GetTag() != 1)
					{
						continue;
					}
					EncryptedSessionKeyPacket keyPacket = (EncryptedSessionKeyPacket)packet;
					keyId.l();
					CryptoHelper4.hL(keyPacket.StartReading(), 8, keyId);
					PgpKey2 key = this.FindDecryptionKey(keyId.o(), true);
					if (key != null)
					{
						key.SetOptions(this);
						key.SignKey(keyPacket);
						sessionKey.B(keyPacket.GetSessionKey(), keyPacket.ReadPacket());
						algorithm = keyPacket.MarkComplete();
					}
				}
				if (sessionKey.Q() <= 0)
				{
					throw new OpmlException(130, "The required decryption key was not specified.");
				}
				if (!CryptoHelper4.hh(PgpConstants.HashPreferences, 8, algorithm))
				{
					ByteBuffer3 error = new ByteBuffer3();
					error.x("Unsupported symmetric algorithm: ");
					error.l(CryptoHelper4.UV(algorithm));
					error.l(".");
					throw new OpmlException(125, error.o());
				}
				this.LogVerbose("Decrypted packets:");
				ByteBuffer3 plain = new ByteBuffer3();
				for (int index = start; index < end; index++)
				{
					OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
					plain.l();

					if (packet.GetTag() == 9)
					{
						SymmetricEncryptedData encrypted = (SymmetricEncryptedData)packet;
						encrypted.DecryptTo(sessionKey.r(), sessionKey.Q(), algorithm, plain);
					}
					else if (packet.GetTag() == 18)
					{
						SymmetricEncryptedIntegrityProtectedData encrypted = (SymmetricEncryptedIntegrityProtectedData)packet;
						encrypted.DecryptTo(sessionKey.r(), sessionKey.Q(), algorithm, plain);
						encrypted.Reset();
					}
					// Plaintext from several data packets is added to decrypted in order, and
					// ProcessPackets later puts it where the run was.
					if (plain.Q() > 0)
					{
						PacketFactory.ReadAll(decrypted, plain.r(), plain.Q());
					}
				}
				this.LogPackets(decrypted);
			}
		}
		private void EncodeStreamed()
		{
			// Builds the message as a chain of packet writers ending in the armor stream over the
			// output: optional encryption, then optional compression, then the literal packet on
			// top, so each write passes down through every layer. Clear signing and detached
			// signing leave this path at once.
			bool sign = this.operation == 3 || this.operation == 4;
			if (sign && base.y)
			{
				this.LogInfo("Clear signature selected, encryption and compression will be ignored");
				this.SignClearStreamed();
				return;
			}
			if (sign && this.a)
			{
				this.EncodeInMemory();
				return;
			}
			ArmorStream armor = new ArmorStream();
			this.CopyHeaders(armor);
			armor.SetWrapLines(this.state.isEnd);
			// O picks armored output (type 0). Otherwise the type is 99, the value the decoder
			// reports for unarmored data.
			armor.SetBlockType(this.IsRunningOnMono() ? 0 : 99);
			armor.BeginEncode(this.state.parser);
			bool compress = CryptoHelper4.UF(this.IsSecurityBypassed()) != 0;
			bool encrypt = this.operation == 2 || this.operation == 4;
			if (encrypt && (CryptoHelper4.Ux(this.GetSymmetricAlgorithm()) == 0))
			{
				encrypt = false;
			}
			IPacketWriter output = armor;
			ByteBuffer3 message = new ByteBuffer3();
			SymmetricEncryptedData encryptedData = new SymmetricEncryptedData();
			SymmetricEncryptedIntegrityProtectedData protectedData = new SymmetricEncryptedIntegrityProtectedData();
			CompressedDataPacket compressed = new CompressedDataPacket();
			// Session key packets are written to the layer below before the encrypted layer
			// becomes the top, so they come ahead of the encrypted data. T picks the
			// integrity-protected form.
			if (encrypt)
			{
				message.x("Starting to encrypt, encryption algorithm is ");
				message.l(this.ThrowPendingErrors());
				this.LogInfo(message.o());
				if (base.T)
				{
					protectedData.SetDownstream(output);
					this.WriteSessionKeys(output, protectedData);
					output = (IPacketWriter)protectedData;
				}
				else
				{
					encryptedData.SetDownstream(output);
					this.WriteSessionKeys(output, encryptedData);
					output = (IPacketWriter)encryptedData;
				}
			}
			if (compress)
			{
				message.x("Starting to compress, compression algorithm is ");
				message.l(this.IsSecurityBypassed());
				this.LogInfo(message.o());
				compressed.SetDownstream(output);
				compressed.SetLevel(this.compressionLevel);
				compressed.SetAlgorithm(CryptoHelper4.UF(this.IsSecurityBypassed()));
				this.LogPacket(compressed);
				output = (IPacketWriter)compressed;
			}
			EntryList keys = this.userIds;
			ICryptoTransform hash = null;
			// One-pass packets go out before the literal packet. The hash created here is fed
			// every input block and reused for the trailing signatures.
			if (sign)
			{
				message.x("Starting one pass signature, signing algorithm is ");
				message.l(this.GetSignatureHashAlgorithm());
				this.LogInfo(message.o());
				byte hashAlgorithm = CryptoHelper4.Uk(this.GetSignatureHashAlgorithm());
				// The signing hash id must pass hh against the first 7 CipherPreferences entries,
				// otherwise 126.
				if (!CryptoHelper4.hh(PgpConstants.CipherPreferences, 7, hashAlgorithm))
				{
					ByteBuffer3 error = new ByteBuffer3();
					error.x("Unsupported signing algorithm: ");
					error.l(this.GetSignatureHashAlgorithm());
					error.l(".");
					throw new OpmlException(126, error.o());
				}
				ByteBuffer3 data = new ByteBuffer3();
				EntryList signaturePackets = new EntryList();
				hash = CryptoHelper4.a((int)hashAlgorithm);
				this.CreateSignaturePackets(hash as HashAlgorithm, keys, signaturePackets, true, false);
				this.LogPackets(signaturePackets);
				PacketFactory.WriteAll(signaturePackets, data);
				output.Write(data.r(), data.Q());
			}
			this.LogInfo("Starting to write PGPLiteralDataPacket");
			LiteralDataPacket literal = new LiteralDataPacket();
			// L names the literal packet. Without L, CryptoHelper4.F derives it into L from the
			// input file path.
			if (this.L.Q() > 0)
			{
				literal.SetFileName(this.L.o());
			}
			else if (this.state.current.Q() > 0)
			{
				CryptoHelper4.F(this.state.current.o(), this.L);
				literal.SetFileName(this.L.o());
			}
			literal.SetDownstream(output);
			this.LogPacket(literal);
			int count = 0;
			byte[] buffer = new byte[131072];
			bool hasData = false;
			do
			{
				try
				{
					count = base.cipherChoice.ReadBlock(buffer, 0, 131072);
				}
				catch (IOException e)
				{
					throw new OpmlException(115, "An I/O exception has occurred: " + OpmlException.GetErrorText(e));
				}
				if (count > 0)
				{
					if (!hasData)
					{
						hasData = true;
					}
					literal.Write(buffer, count);
					if (sign)
					{
						try
						{
							CryptoHelper4.h((HashAlgorithm)hash, buffer, count);
						}
						catch (CryptographicException e)
						{
							throw new OpmlException(e);
						}
					}
				}
				// UpdateProgress ignores counts of 0 or less, so the final negative read raises no
				// event.
				UpdateProgress(count);
			} while (count >= 0);
			if ((this.allowEmptyInput || hasData) == false)
			{
				throw new OpmlException(141, CryptoHelper4.UR(141));
			}
			// Order matters here: the literal packet is finished first, then the signature packets
			// follow it in the same layer, and output.Finish(true) ends the top of the chain.
			literal.Finish(false);
			this.LogInfo("Finished writing PGPLiteralDataPacket");
			if (sign)
			{
				message.x("Starting signing, signing algorithm is ");
				message.l(this.GetSignatureHashAlgorithm());
				this.LogInfo(message.o());
				ByteBuffer3 data = new ByteBuffer3();
				EntryList signaturePackets = new EntryList();
				this.CreateSignaturePackets(hash as HashAlgorithm, keys, signaturePackets, false, true);
				this.LogPackets(signaturePackets);
				PacketFactory.WriteAll(signaturePackets, data);
				output.Write(data.r(), data.Q());
				this.LogInfo("Finished signing");
			}
			output.Finish(true);
			if (compress)
			{
				this.LogInfo("Finished compressing data");
			}
			if (encrypt)
			{
				this.LogInfo("Finished encrypting data");
			}
		}
		private void WriteSessionKeys(IPacketWriter output, BufferedPacketStream encryptedStream)
		{
			// Writes the session key packets ahead of the encrypted data, then starts the
			// encrypted stream with the same session key. An algorithm id of 0 writes nothing. The
			// cast relies on EncodeStreamed having picked the packet type by the same T.
			byte algorithm = CryptoHelper4.Ux(this.ThrowPendingErrors());
			if (algorithm != 0)
			{
				if (!CryptoHelper4.hh(PgpConstants.HashPreferences, 8, algorithm))
				{
					ByteBuffer3 error = new ByteBuffer3();
					error.x("Unsupported symmetric algorithm: ");
					error.l(this.ThrowPendingErrors());
					error.l(".");
					throw new OpmlException(125, error.o());
				}
				ByteBuffer3 sessionKey = new ByteBuffer3();
				EntryList keyPackets = new EntryList();
				this.CreateSessionKeyPackets(keyPackets, sessionKey);
				this.LogPackets(keyPackets);
				ByteBuffer3 data = new ByteBuffer3();
				PacketFactory.WriteAll(keyPackets, data);
				output.Write(data.r(), data.Q());
				if (base.T)
				{
					((SymmetricEncryptedIntegrityProtectedData)encryptedStream).InitializeHasher(sessionKey.r(), sessionKey.Q(), algorithm);
				}
				else
				{
					((SymmetricEncryptedData)encryptedStream).Encrypt(sessionKey.r(), sessionKey.Q(), (int)algorithm);
				}
			}
		}
		private void SignClearStreamed()
		{
			// Writes a clear-signed armor block. Each input block goes out as text through the
			// armor and, after T and Q produce canonical, is hashed. remainder lives across blocks
			// and is finished at the end, then the signature packets follow inside the armor.
			byte hashAlgorithm = CryptoHelper4.Uk(this.GetSignatureHashAlgorithm());
			if (!CryptoHelper4.hh(PgpConstants.CipherPreferences, 7, hashAlgorithm))
			{
				ByteBuffer3 error = new ByteBuffer3();
				error.x("Unsupported signing algorithm: ");
				error.l(this.GetSignatureHashAlgorithm());
				error.l(".");
				throw new OpmlException(126, error.o());
			}
			ArmorStream armor = new ArmorStream();
			this.CopyHeaders(armor);
			armor.SetBlockType(6);
			armor.SetHash(this.GetSignatureHashAlgorithm());
			ICryptoTransform hash = CryptoHelper4.a((int)hashAlgorithm);
			armor.BeginEncode(this.state.parser);
			this.LogInfo("Starting to write message");
			int count = 0;
			byte[] buffer = new byte[131072];
			bool hasData = false;
			ByteBuffer3 canonical = new ByteBuffer3();
			ByteBuffer3 text = new ByteBuffer3();
			ByteBuffer3 remainder = new ByteBuffer3();
			do
			{
				try
				{
					count = base.cipherChoice.ReadBlock(buffer, 0, 131072);
				}
				catch (IOException e)
				{
					throw new OpmlException(115, "An I/O exception has occurred: " + OpmlException.GetErrorText(e));
				}
				if (count > 0)
				{
					if (!hasData)
					{
						hasData = true;
					}
					// The raw block goes into the armor before hashing, so a
					// CryptographicException leaves that block already written.
					armor.WriteBlock(buffer, count, true);
					try
					{
						canonical.l();
						text.l();
						CryptoHelper4.T(buffer, count, text);
						CryptoHelper4.Q(text.r(), text.Q(), false, canonical, remainder);
						CryptoHelper4.h(hash as HashAlgorithm, canonical.r(), canonical.Q());
					}
					catch (CryptographicException e)
					{
						throw new OpmlException(e);
					}
				}
				else
				{
					ByteBuffer3 tail = new ByteBuffer3();
					text.l();
					CryptoHelper4.T(remainder.r(), remainder.Q(), text);
					CryptoHelper4.x(text, tail);
					if (tail.Q() > 0)
					{
						try
						{
							CryptoHelper4.h(hash as HashAlgorithm, tail.r(), tail.Q());
						}
						catch (CryptographicException e)
						{
							throw new OpmlException(e);
						}
					}
				}
				UpdateProgress(count);
			} while (count >= 0);
			if ((this.allowEmptyInput || hasData) == false)
			{
				throw new OpmlException(141, CryptoHelper4.UR(141));
			}
			this.LogInfo("Finished writing message");
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Starting signing, signing algorithm is ");
			message.l(this.GetSignatureHashAlgorithm());
			this.LogInfo(message.o());
			EntryList keys = this.userIds;
			EntryList signaturePackets = new EntryList();
			// Only trailing signatures are built, with no one-pass packets.
			this.CreateSignaturePackets(hash as HashAlgorithm, keys, signaturePackets, false, true);
			this.LogInfo("Finished signing");
			ByteBuffer3 data = new ByteBuffer3();
			PacketFactory.WriteAll(signaturePackets, data);
			armor.WriteBytes(data.r(), data.Q());
			armor.FinishArmor(true);
		}
		private void CreateSignaturePackets(HashAlgorithm hash, EntryList keys, EntryList output, bool onePass, bool signatures)
		{
			// Builds either the one-pass packets (onePass) or the trailing signatures (signatures)
			// for each key with a secret key, in key order. Asking for neither returns at once,
			// asking for both throws 508, and no signing key throws 120.
			if (!onePass && !signatures)
			{
				return;
			}
			if (onePass && signatures)
			{
				throw new OpmlException(508, "Should not happen!");
			}
			byte hashAlgorithm = CryptoHelper4.Uk(this.GetSignatureHashAlgorithm());
			int signerCount = 0;
			for (int index = 0; index < keys.GetCount(); index++)
			{
				PgpKey2 key = (PgpKey2)keys.PeekItem(index);
				if (key.HasSecretKey())
				{
					signerCount++;
					if (onePass)
					{
						// Before each new one-pass packet is added, those already in output are
						// marked nested.
						for (int position = 0; position < output.GetCount(); position++)
						{
							OpenPgpPacket packet = (OpenPgpPacket)output.PeekItem(position);
							if (packet.GetTag() == 4)
							{
								OnePassSignaturePacket previous = (OnePassSignaturePacket)packet;
								previous.SetNested(true);
							}
						}
						OnePassSignaturePacket onePassPacket = new OnePassSignaturePacket();
						key.WriteSecretKeyPacket(hashAlgorithm, onePassPacket);
						output.Add(onePassPacket);
					}
					if (signatures)
					{
						SignaturePacket signature = new SignaturePacket();
						ICryptoTransform copy = CryptoHelper4.c(hash);
						key.SetOptions(this);
						key.WriteKeyPacketHeader(copy as HashAlgorithm, hashAlgorithm, signature);
						output.Add(signature);
					}
				}
			}
			if (signerCount == 0)
			{
				throw new OpmlException(120, "A signing key was not specified.");
			}
		}
		private void EncodeInMemory()
		{
			// In-memory encoding turns the whole input into one literal packet. Signing,
			// compression and encryption then each replace the packet list with a wrapped form of
			// the one before.
			bool sign = this.operation == 3 || this.operation == 4;
			if (sign && base.y)
			{
				this.LogInfo("Clear signature selected, encryption and compression will be ignored");
				this.SignClearInMemory();
				return;
			}
			EntryList packets = new EntryList();
			// a picks detached signatures whatever the action, so an action-2 call with a set also
			// reaches this branch.
			if (this.a)
			{
				this.LogInfo("Detached signature selected, encryption and compression will be ignored");
				this.CreateDetachedSignatures(packets);
			}
			else
			{
				bool compress = CryptoHelper4.UF(this.IsSecurityBypassed()) != 0;
				bool encrypt = this.operation == 2 || this.operation == 4;
				if (encrypt && (CryptoHelper4.Ux(this.GetSymmetricAlgorithm()) == 0))
				{
					encrypt = false;
				}
				LiteralDataPacket literal = new LiteralDataPacket();
				ByteBuffer3 data = new ByteBuffer3();
				this.LogInfo("Starting to build PGPLiteralDataPacket");
				ReadAll(base.cipherChoice, data);
				// Empty input is rejected here only when allowEmptyInput is false. Otherwise an
				// empty literal packet is encoded.
				if (this.allowEmptyInput == false && data.Q() <= 0)
				{
					throw new OpmlException(141, CryptoHelper4.UR(141));
				}
				if (this.L.Q() > 0)
				{
					literal.SetFileName(this.L.o());
				}
				else if (this.state.current.Q() > 0)
				{
					CryptoHelper4.F(this.state.current.o(), this.L);
					literal.SetFileName(this.L.o());
				}
				literal.ReadInto(data.r(), data.Q());
				this.LogPacket(literal);
				this.LogInfo("Finished building PGPLiteralDataPacket");
				ByteBuffer3 message = new ByteBuffer3();
				if (sign)
				{
					message.x("Starting signing, signing algorithm is ");
					message.l(this.GetSignatureHashAlgorithm());
					this.LogInfo(message.o());
					packets.Clear();
					this.SignLiteralData(literal, packets);
					this.LogPackets(packets);
					this.LogInfo("Finished signing");
				}
				else
				{
					packets.Add(literal);
				}
				if (compress)
				{
					message.x("Starting to compress, compression algorithm is ");
					message.l(this.IsSecurityBypassed());
					this.LogInfo(message.o());
					CompressedDataPacket compressed = new CompressedDataPacket();
					ByteBuffer3 raw = new ByteBuffer3();
					compressed.SetLevel(this.compressionLevel);
					compressed.SetAlgorithm(CryptoHelper4.UF(this.IsSecurityBypassed()));
					// Serializes the current list and compresses it into one packet. For example,
					// [OP, Lit, Sig] becomes [Compressed].
					PacketFactory.WriteAll(packets, raw);
					compressed.WriteBytes(raw.r(), raw.Q());
					packets.Clear();
					packets.Add(compressed);
					this.LogPackets(packets);
					this.LogInfo("Finished compressing data");
				}
				if (encrypt)
				{
					message.x("Starting to encrypt, encryption algorithm is ");
					message.l(this.ThrowPendingErrors());
					this.LogInfo(message.o());
					this.EncryptPackets(packets);
					this.LogPackets(packets);
					this.LogInfo("Finished encrypting data");
				}
			}
			this.LogInfo("Starting to write output");
			this.LogPackets(packets);
			ByteBuffer3 output = new ByteBuffer3();
			PacketFactory.WriteAll(packets, output);
			packets.Clear();
			// O picks armor, with block type 5 for detached signatures and 0 otherwise. Without
			// it, the packet bytes are written as they are.
			if (this.IsRunningOnMono())
			{
				ArmorStream armor = new ArmorStream();
				this.CopyHeaders(armor);
				armor.SetWrapLines(this.state.isEnd);
				armor.SetBlockType(this.a ? 5 : 0);
				armor.AppendDecodedBytes(output.r(), output.Q());
				output.l();
				armor.WriteArmor(output);
			}
			try
			{
				this.state.parser.WriteRange(output.r(), 0, output.Q());
			}
			catch (IOException e)
			{
				ByteBuffer3 error = new ByteBuffer3();
				error.x("An I/O exception has occurred: ");
				error.l(OpmlException.GetErrorText(e));
				throw new OpmlException(116, error.o());
			}
			this.LogInfo("Finished writing output");
		}
		private void CopyHeaders(ArmorStream armor)
		{
			// Copies the stored header pairs into the armor, skipping names the armor already has.
			// Headers from an earlier decode therefore repeat in later output until ResetState
			// empties the list.
			for (int index = 0; index < this.signatures.GetCount(); index++)
			{
				string name = null;
				string value = null;
				TextAccumulator header = (TextAccumulator)this.signatures.PeekItem(index);
				name = header.GetName();
				value = header.GetValue();
				if (armor.FindHeaderIndex(name) < 0)
				{
					int count = armor.GetHeaderCount();
					armor.RemoveHeaderAt(count + 1);
					armor.SetHeaderKey(count, name);
					armor.SetHeaderValue(count, value);
				}
			}
		}
		private void CreateDetachedSignatures(EntryList output)
		{
			// hashes and usable run parallel to keys, with null and 0 for keys without a secret
			// key, so position i in all three lists means the same key when signatures are made.
			// The input is hashed but not copied to the output.
			byte hashAlgorithm = CryptoHelper4.Uk(this.GetSignatureHashAlgorithm());
			if (!CryptoHelper4.hh(PgpConstants.CipherPreferences, 7, hashAlgorithm))
			{
				ByteBuffer3 error = new ByteBuffer3();
				error.x("Unsupported signing algorithm: ");
				error.l(this.GetSignatureHashAlgorithm());
				error.l(".");
				throw new OpmlException(126, error.o());
			}
			EntryList keys = this.userIds;
			int signerCount = 0;
			EntryList hashes = new EntryList();
			ByteBuffer3 usable = new ByteBuffer3();
			for (int index = 0; index < keys.GetCount(); index++)
			{
				PgpKey2 key = (PgpKey2)keys.PeekItem(index);
				if (key.HasSecretKey())
				{
					ICryptoTransform hash = CryptoHelper4.a((int)hashAlgorithm);
					usable.P((byte)1);
					hashes.Add(hash as HashAlgorithm);
					signerCount++;
				}
				else
				{
					hashes.Add(null);
					usable.P((byte)0);
				}
			}
			if (signerCount == 0)
			{
				throw new OpmlException(120, "A signing key was not specified.");
			}
			try
			{
				byte[] buffer = new byte[131072];
				bool hasData = false;
				int count;
				while ((count = base.cipherChoice.Read(buffer)) > 0)
				{
					if (!hasData)
					{
						hasData = true;
					}
					for (int index = 0; index < hashes.GetCount(); index++)
					{
						if (usable.hx(index) == 0 || hashes.PeekItem(index) == null)
						{
							continue;
						}
						HashAlgorithm hash = (HashAlgorithm)hashes.PeekItem(index);
						CryptoHelper4.J(hash, buffer, 0, count);
					}
					UpdateProgress(count);
				}
				if (!this.allowEmptyInput && hasData == false)
				{
					throw new OpmlException(141, CryptoHelper4.UR(141));
				}
			}
			catch (IOException e)
			{
				throw new OpmlException(115, "An I/O exception has occurred: " + OpmlException.GetErrorText(e));
			}
			catch (CryptographicException e)
			{
				throw new OpmlException(e);
			}
			for (int index = 0; index < keys.GetCount(); index++)
			{
				PgpKey2 key = (PgpKey2)keys.PeekItem(index);
				if (key.HasSecretKey())
				{
					SignaturePacket signature = new SignaturePacket();
					key.SetOptions(this);
					key.WriteKeyPacketHeader((HashAlgorithm)hashes.PeekItem(index), hashAlgorithm, signature);
					output.Add(signature);
				}
			}
		}
		private void SignClearInMemory()
		{
			// Reads all input, makes it canonical with T and then x, and signs it through
			// SignLiteralData. Only the signature packets are kept. The original text goes into
			// the armor comment through g, and the signatures into the body of a type-6 block.
			ByteBuffer3 input = new ByteBuffer3();
			ByteBuffer3 canonical = new ByteBuffer3();
			ByteBuffer3 text = new ByteBuffer3();
			LiteralDataPacket literal = new LiteralDataPacket();
			ReadAll(base.cipherChoice, input);
			CryptoHelper4.T(input.r(), input.Q(), text);
			CryptoHelper4.x(text, canonical);
			// The empty test uses the canonical form, not the raw input.
			if (this.allowEmptyInput == false && canonical.Q() <= 0)
			{
				throw new OpmlException(141, CryptoHelper4.UR(141));
			}
			literal.ReadInto(canonical.r(), canonical.Q());
			literal.SetFormat(116);
			EntryList signaturePackets = new EntryList();
			EntryList signedPackets = new EntryList();
			this.SignLiteralData(literal, signedPackets);
			for (int index = 0; index < signedPackets.GetCount(); index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket)signedPackets.PeekItem(index);
				if (packet.GetTag() == 2)
				{
					signaturePackets.Add(packet);
				}
			}
			ArmorStream armor = new ArmorStream();
			ByteBuffer3 comment = new ByteBuffer3();
			ByteBuffer3 output = new ByteBuffer3();
			this.CopyHeaders(armor);
			armor.SetBlockType(6);
			CryptoHelper4.g(comment, input.r(), 0, input.Q());
			armor.SetComment(comment.o());
			armor.SetHash(this.GetSignatureHashAlgorithm());
			text.l();
			PacketFactory.WriteAll(signaturePackets, text);
			armor.AppendDecodedBytes(text.r(), text.Q());
			armor.WriteArmor(output);
			try
			{
				this.state.parser.WriteRange(output.r(), 0, output.Q());
			}
			catch (IOException e)
			{
				ByteBuffer3 error = new ByteBuffer3();
				error.x("An I/O exception has occurred: ");
				error.l(OpmlException.GetErrorText(e));
				throw new OpmlException(e, 116, error.o());
			}
		}
		private void SignLiteralData(LiteralDataPacket literal, EntryList output)
		{
			// Each key with a secret key gets its own hash over the literal data. Its one-pass
			// packet goes in front of the literal and its signature right after it. With keys A
			// then B, [Lit] becomes [OPa, Lit, Sa], then [OPa, OPb, Lit, Sb, Sa], the order
			// ProcessPackets' depth count expects.
			byte hashAlgorithm = CryptoHelper4.Uk(this.GetSignatureHashAlgorithm());
			if (!CryptoHelper4.hh(PgpConstants.CipherPreferences, 7, hashAlgorithm))
			{
				ByteBuffer3 error = new ByteBuffer3();
				error.x("Unsupported signing algorithm: ");
				error.l(this.GetSignatureHashAlgorithm());
				error.l(".");
				throw new OpmlException(126, error.o());
			}
			EntryList keys = this.userIds;
			int signerCount = 0;
			output.Add(literal);
			for (int index = 0; index < keys.GetCount(); index++)
			{
				PgpKey2 key = (PgpKey2)keys.PeekItem(index);
				if (key.HasSecretKey())
				{
					OnePassSignaturePacket onePass = new OnePassSignaturePacket();
					key.WriteSecretKeyPacket(hashAlgorithm, onePass);
					ICryptoTransform hash = CryptoHelper4.a((int)hashAlgorithm);
					try
					{
						CryptoHelper4.h(hash as HashAlgorithm, literal.GetData(), literal.GetDataLength());
					}
					catch (CryptographicException e)
					{
						throw new OpmlException(e);
					}
					SignaturePacket signature = new SignaturePacket();
					key.SetOptions(this);
					key.WriteKeyPacketHeader(hash as HashAlgorithm, hashAlgorithm, signature);
					signerCount++;
					for (int position = 0; position < output.GetCount(); position++)
					{
						OpenPgpPacket packet = (OpenPgpPacket)output.PeekItem(position);
						if (packet.GetTag() == 4)
						{
							OnePassSignaturePacket previous = (OnePassSignaturePacket)packet;
							previous.SetNested(true);
						}
						else if (packet.GetTag() == 11)
						{
							output.InsertItemAt(signature, position + 1);
							output.InsertItemAt(onePass, position);
							break;
						}
					}
				}
			}
			if (signerCount == 0)
			{
				throw new OpmlException(120, "A signing key was not specified.");
			}
		}
		private void EncryptPackets(EntryList packets)
		{
			// Serializes the current packets as plaintext and replaces the list with session key
			// packets plus one encrypted packet holding them. T picks the integrity-protected
			// form. An algorithm id of 0 leaves the packets unencrypted.
			byte algorithm = CryptoHelper4.Ux(this.ThrowPendingErrors());
			if (algorithm != 0)
			{
				if (!CryptoHelper4.hh(PgpConstants.HashPreferences, 8, algorithm))
				{
					ByteBuffer3 error = new ByteBuffer3();
					error.x("Unsupported symmetric algorithm: ");
					error.l(this.ThrowPendingErrors());
					error.l(".");
					throw new OpmlException(125, error.o());
				}
				ByteBuffer3 plain = new ByteBuffer3();
				PacketFactory.WriteAll(packets, plain);
				packets.Clear();
				ByteBuffer3 sessionKey = new ByteBuffer3();
				this.CreateSessionKeyPackets(packets, sessionKey);
				if (base.T)
				{
					SymmetricEncryptedIntegrityProtectedData encrypted = new SymmetricEncryptedIntegrityProtectedData();
					encrypted.EncryptTo(sessionKey.r(), sessionKey.Q(), algorithm, plain.r(), plain.Q());
					packets.Add(encrypted);
				}
				else
				{
					SymmetricEncryptedData encrypted = new SymmetricEncryptedData();
					encrypted.EncryptTo(sessionKey.r(), sessionKey.Q(), algorithm, plain.r(), plain.Q());
					packets.Add(encrypted);
				}
			}
		}
		private void CreateSessionKeyPackets(EntryList packets, ByteBuffer3 sessionKey)
		{
			// A passphrase (a GetError value for which Uc is false) produces one
			// SymmetricKeyEncryptedSessionKey, and public-key recipients are then left out.
			// Otherwise keyLength, UY(algorithm)/8 (256 gives 32), goes to CryptoHelper4.c with
			// sessionKey, and each recipient with a public or secret key gets a packet with that
			// same key. No recipient throws 123.
			byte algorithm = CryptoHelper4.Ux(this.ThrowPendingErrors());
			if (!CryptoHelper4.Uc(this.GetError()))
			{
				SymmetricKeyEncryptedSessionKey passphrasePacket = new SymmetricKeyEncryptedSessionKey();
				passphrasePacket.SetAlgorithm(algorithm);
				passphrasePacket.DecryptSessionKey(this.GetError(), sessionKey);
				packets.Add(passphrasePacket);
			}
			else
			{
				int keyLength = CryptoHelper4.UY(algorithm) / 8;
				sessionKey.l();
				CryptoHelper4.c(sessionKey, keyLength);
				EntryList keys = base.subkeys;
				int recipientCount = 0;
				for (int index = 0; index < keys.GetCount(); index++)
				{
					PgpKey2 key = (PgpKey2)keys.PeekItem(index);
					if (key.HasPublicKey() || key.HasSecretKey())
					{
						recipientCount++;
						EncryptedSessionKeyPacket keyPacket = new EncryptedSessionKeyPacket();
						keyPacket.SetSymmetricAlgorithm(algorithm);
						keyPacket.SetSessionKey(sessionKey.r(), sessionKey.Q());
						key.VerifyKey(keyPacket);
						packets.Add(keyPacket);
					}
				}
				if (recipientCount == 0)
				{
					throw new OpmlException(123, "An encryption key was not specified.");
				}
			}
		}
		private PgpKey2 FindVerificationKey(string keyId)
		{
			// First looks in the key store for a key where HasRevocationFor(keyId) holds and
			// GetPublicKeyStore is set. Then it asks each key whose id list passes c("*") for a
			// matching subkey. Null makes VerifySignature report 2.
			EntryList keys = this.state.reader;
			for (int index = 0; index < keys.GetCount(); index++)
			{
				PgpKey2 key = (PgpKey2)keys.PeekItem(index);
				if (key.HasRevocationFor(keyId) && key.GetPublicKeyStore() != null)
				{
					return key;
				}
			}
			ByteBuffer3 idList = new ByteBuffer3();
			for (int index = 0; index < keys.GetCount(); index++)
			{
				PgpKey2 key = (PgpKey2)keys.PeekItem(index);
				idList.x(key.GetKeyIdList());
				if (!idList.c("*"))
				{
					continue;
				}
				KeyBase subKey = key.FindSubKey(keyId);
				if (subKey is PgpKey2 && ((PgpKey2)subKey).GetPublicKeyStore() != null)
				{
					return (PgpKey2)subKey;
				}
			}
			return null;
		}
		private PgpKey2 FindDecryptionKey(string keyId, bool searchSubKeys)
		{
			// Searches userIds for a secret key where HasRevocationFor(keyId) holds. Subkeys are
			// searched only when searchSubKeys is true, which the callers use for their second
			// pass.
			EntryList keys = this.userIds;
			int index;
			for (index = 0; index < keys.GetCount(); index++)
			{
				PgpKey2 key = (PgpKey2)keys.PeekItem(index);
				if (key.HasRevocationFor(keyId) && key.HasSecretKey())
				{
					return key;
				}
			}
			if (searchSubKeys)
			{
				ByteBuffer3 idList = new ByteBuffer3();
				for (index = 0; index < keys.GetCount(); index++)
				{
					PgpKey2 key = (PgpKey2)keys.PeekItem(index);
					idList.x(key.GetKeyIdList());
					if (!idList.c("*"))
					{
						continue;
					}
					KeyBase subKey = key.FindSubKey(keyId);
					if (subKey is PgpKey2 && ((PgpKey2)subKey).HasSecretKey())
					{
						return (PgpKey2)subKey;
					}
				}
				return null;
			}
			return null;
		}
		private void LogInfo(string text)
		{
			if (this.state.position >= 1)
			{
				this.EmitLog(text);
			}
		}
		private void LogVerbose(string text)
		{
			if (this.state.position >= 2)
			{
				this.EmitLog(text);
			}
		}
		private void LogDebug(string text)
		{
			if (this.state.position >= 3)
			{
				this.EmitLog(text);
			}
		}
		private void LogPackets(EntryList packets)
		{
			// Packet lists are logged from level 2, with the fuller form of WriteList from level
			// 3.
			if (this.state.position >= 2)
			{
				ByteBuffer3 text = new ByteBuffer3();
				OpenPgpPacket.WriteList(text, packets, (this.state.position >= 3));
				this.EmitLog(text.o());
			}
		}
		private void LogPacket(OpenPgpPacket packet)
		{
			if (this.state.position >= 2)
			{
				// At level 3 the full ToString is logged, at level 2 only ToDescription.
				this.EmitLog((this.state.position >= 3) ? packet.ToString() : packet.ToDescription());
			}
		}
		private int AddProgress(long count)
		{
			// Adds count to the processed total and returns a percentage of the input length,
			// capped at 100, or -1 when the length is 0 or less. For example, 50 of 200 gives 25,
			// and 300 of 200 gives 100.
			this.state.length += count;
			int percent = -1;
			if (this.state.offset > 0L)
			{
				percent = (int)(this.state.length * 100L / this.state.offset);
				if (percent > 100)
				{
					percent = 100;
				}
			}
			return percent;
		}
		private void ApplyProcessingFlags(int flags)
		{
			// Bit 1 sets g, bit 2 sets R and bit 4 sets E, so 6 sets R and E only.
			base.g = ((flags & 1) == 1);
			this.R = ((flags & 2) == 2);
			base.E = ((flags & 4) == 4);
		}
		public override void ApplyProtection(string key, string userId, string[] passphrase)
		{
			this.TryPassphrase(key, userId, passphrase);
		}
		public void ReadProgressChunk(ByteBuffer3 target)
		{
			// Runs for each input pull in progress-event mode. It raises a direction-1 event so
			// the handler can supply data as the input message, then moves that data into target
			// through hB. Once k is set it returns without filling target.
			if (base.k)
			{
				return;
			}
			if (!this.state.isOpen)
			{
				throw new OpmlException(508, "ReadFromProgressEvent is false, should not happen");
			}
			bool[] cancel = {base.k};
			int percent = this.AddProgress(0L);
			RaiseProgress(this.state.length, percent, 1, cancel);
			target.hB(this.state.pending);
			this.state.pending.l();
		}
		public void WriteProgressChunk(ByteBuffer3 source)
		{
			// Adds written data to J and raises a direction-2 event when FireProgress allows. J is
			// emptied only after an event, so the handler has to take the output message during
			// it. An empty source sets cancel[0], which forces a final event even below the
			// threshold.
			if (!this.state.isDone)
			{
				throw new OpmlException(508, "WriteToProgressEvent is false, should not happen");
			}
			base.J.S(source.r(), source.Q());
			bool[] cancel = {(source.Q() <= 0)};
			int percent = this.AddProgress(0L);
			if (this.FireProgress(base.J.Q(), this.state.length, percent, 2, cancel))
			{
				base.J.l();
			}
		}
		private static void ReadAll(StreamAdapter source, ByteBuffer3 target)
		{
			// Reads until Read returns 0 or less and adds each chunk to target through S. An
			// IOException becomes 115.
			int count = 0;
			byte[] buffer = new byte[131072];
			try
			{
				while ((count = source.Read(buffer)) > 0)
				{
					target.S(buffer, count);
				}
			}
			catch (IOException e)
			{
				throw new OpmlException(115, "An I/O exception has occurred: " + OpmlException.GetErrorText(e));
			}
		}
		public void TryPassphrase(string key, string keyId, string[] passphrase)
		{
			// Logs the request, passes the key id through CryptoHelper4.g, and forwards key, id
			// and passphrase to the sink through NotifyPassphrase.
			ByteBuffer3 id = new ByteBuffer3();
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Trying passphrase for key(");
			message.l(key);
			message.l(", id=");
			message.l(keyId);
			message.l(")");
			this.LogVerbose(message.o());
			id.x(keyId);
			CryptoHelper4.g(id);
			this.NotifyPassphrase(key, id.o(), passphrase);
		}
		public void OnRecipientFound(string keyId, string algorithm)
		{
			// Every public-key session packet ends here, which is how action 8 reports recipients.
			// The id passes through CryptoHelper4.g before it reaches the sink.
			ByteBuffer3 id = new ByteBuffer3();
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Found recipient info. Key id is \"");
			message.l(keyId);
			message.l("\", public key algorithm is \"");
			message.l(algorithm);
			message.l("\"");
			this.LogVerbose(message.o());
			id.x(keyId);
			CryptoHelper4.g(id);
			this.NotifyRecipient(id.o(), algorithm);
		}
		public void OnSignatureFound(string keyId, string hashAlgorithm, string algorithm)
		{
			ByteBuffer3 id = new ByteBuffer3();
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Found signature info. Key id is \"");
			message.l(keyId);
			message.l("\", signing algorithm is \"");
			message.l(hashAlgorithm);
			message.l("\", public key algorithm is \"");
			message.l(algorithm);
			message.l("\"");
			this.LogVerbose(message.o());
			id.x(keyId);
			CryptoHelper4.g(id);
			this.NotifySignature(id.o(), hashAlgorithm, algorithm);
		}
		public void OnVerificationResult(string keyId, int result)
		{
			ByteBuffer3 id = new ByteBuffer3();
			ByteBuffer3 message = new ByteBuffer3();
			message.x("The signature of key(id=");
			message.l(keyId);
			message.l(") ");
			// Codes outside 0 to 2 add no wording to the log line but are still passed to the
			// sink.
			switch (result)
			{
				case 0:
					message.l("verification succeeded");
					break;
				case 1:
					message.l("verification failed");
					break;
				case 2:
					message.l("required key could not be found");
					break;
			}
			this.LogVerbose(message.o());
			id.x(keyId);
			CryptoHelper4.g(id);
			this.NotifyVerification(id.o(), result);
		}
		public void LogError(int code, string text)
		{
			// Logs at level 1 and raises OnErrorReported without throwing. Non-fatal cases such as
			// an unchecked signature use it and decoding continues.
			ByteBuffer3 message = new ByteBuffer3();
			message.x("Error[");
			message.d(code);
			message.l("]: ");
			message.l(text);
			this.LogInfo(message.o());
			this.OnErrorReported(code, text);
		}
		private bool FireProgress(long count, long processed, int percent, int direction, bool[] cancel)
		{
			// Collects count into state.limit and fires only once it reaches hh, percent reaches
			// 100, or cancel[0] is set, and then sets the total back to 0. With hh 262144 and
			// 131072-byte chunks, every second chunk fires, and an unknown length (percent -1)
			// never forces an event.
			this.state.limit += count;
			if (this.state.limit < base.hh && percent < 100 && !cancel[0])
			{
				return false;
			}
			this.RaiseProgress(processed, percent, direction, cancel);
			this.state.limit = 0L;
			return true;
		}
		public void UpdateProgress(long count)
		{
			// Direction 0 marks progress from the encoding and detached-verification loops. Any
			// cancel value set by the handler is not read afterwards.
			if (count <= 0)
			{
				return;
			}
			bool[] cancel = new bool[1];
			int percent = this.AddProgress(count);
			this.FireProgress(count, this.state.length, percent, 0, cancel);
		}
		public override void OnErrorReported(int code, string text)
		{
			// Each Notify method and OnErrorReported forward to one sink method only when a sink
			// exists, otherwise the notice is dropped. The sink method names differ from the
			// Notify names, so the mapping must be kept.
			if (!ReferenceEquals(this.eventSink, null))
			{
				this.eventSink.OnItemNotified(code, text);
			}
		}
		public void NotifyPassphrase(string key, string keyId, string[] passphrase)
		{
			if (!ReferenceEquals(this.eventSink, null))
			{
				this.eventSink.OnFilesExtracting(key, keyId, passphrase);
			}
		}
		public void NotifyRecipient(string keyId, string algorithm)
		{
			if (!ReferenceEquals(this.eventSink, null))
			{
				this.eventSink.OnPasswordRequired(keyId, algorithm);
			}
		}
		public void NotifySignature(string keyId, string hashAlgorithm, string algorithm)
		{
			if (!ReferenceEquals(this.eventSink, null))
			{
				this.eventSink.OnArchiveSaving(keyId, hashAlgorithm, algorithm);
			}
		}
		public void NotifyVerification(string keyId, int result)
		{
			if (!ReferenceEquals(this.eventSink, null))
			{
				this.eventSink.OnErrorReported(keyId, result);
			}
		}
		public void EmitLog(string text)
		{
			if (!ReferenceEquals(this.eventSink, null))
			{
				this.eventSink.OnEntryCompleted(text);
			}
		}
		public void RaiseProgress(long processed, int percent, int direction, bool[] cancel)
		{
			if (!ReferenceEquals(this.eventSink, null))
			{
				this.eventSink.OnBytesProcessed(processed, percent, direction, cancel);
			}
		}

		#endregion
	}
}
