/*
 * Encodes and decodes PGP messages: encoding wraps input into literal, optional signature,
 * compressed and encrypted packets, optionally ASCII armored, and decoding reverses that while
 * reporting recipients and checking signatures. Setters store settings in buffers and flags, and
 * each Start method passes an operation code to Run. Run opens the input and output streams,
 * chooses a whole-buffer or a streaming path by the flag the UseMemoryMode entry sets, and always
 * closes streams and clears the operation code afterwards. Decoding is a packet state machine,
 * ReadPackets for streams and ProcessPackets for lists, which recurses into compressed, encrypted
 * and optionally literal contents. Log lines, signature results and progress go out through
 * state.Handler, which is set only when the constructor's sink implements IDocumentWriter.
 */
namespace Asn1Codec
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Security.Cryptography;

	/// <summary>
	/// One instance runs one operation at a time: Run throws while base.z holds any code other than
	/// OperationNone, and resets it to OperationNone when the operation ends.
	/// </summary>
	internal sealed class PgpProcessor :
		ChannelBase,
		IOffsetReader,
		ISubscriber
	{
		/// <summary>
		/// Operation codes passed to Run and held in base.z during an operation; OperationNone and
		/// OperationReset are the two codes for which no streams are opened or closed.
		/// </summary>
		private const int OperationNone = 0;
		private const int OperationReset = 1;
		private const int OperationEncrypt = 2;
		private const int OperationSign = 3;
		private const int OperationSignAndEncrypt = 4;
		private const int OperationDecrypt = 5;
		private const int OperationVerify = 6;
		private const int OperationDecryptAndVerify = 7;
		private const int OperationInspect = 8;
		/// <summary>
		/// States of the packet readers. The first packet of a message part sets the state, and
		/// later packets are read in that state until the code resets it to PacketKindNone.
		/// PacketKindOnePass is used only by ReadPackets; ProcessPackets treats a one-pass packet
		/// (tag 4) as PacketKindSigned.
		/// </summary>
		private const int PacketKindNone = 0;
		private const int PacketKindEncrypted = 1;
		private const int PacketKindSigned = 2;
		private const int PacketKindCompressed = 3;
		private const int PacketKindLiteral = 4;
		private const int PacketKindOnePass = 5;
		/// <summary>
		/// Results passed to NotifySignatureResult and the handler; VerifySignature starts from
		/// SignatureKeyMissing and changes it only when a verification key is found.
		/// </summary>
		private const int SignatureVerified = 0;
		private const int SignatureInvalid = 1;
		private const int SignatureKeyMissing = 2;
		/// <summary>
		/// Values of state.Depth, set by the RecursiveDecryptMode entry. Always and Never set the
		/// recursion flag base.l in Run; Auto lets the decode paths set it from armor headers; any
		/// other value leaves base.l as the previous run left it.
		/// </summary>
		private const int RecursiveAuto = 0;
		private const int RecursiveAlways = 1;
		private const int RecursiveNever = 2;
		/// <summary>
		/// Bit flags decoded by ApplyAutoSelectFlags; for example 5 turns on compression and hash
		/// selection but not symmetric selection.
		/// </summary>
		private const int AutoSelectCompression = 1;
		private const int AutoSelectSymmetric = 2;
		private const int AutoSelectHash = 4;

		/// <summary>
		/// Keys searched by FindVerificationKey when checking signatures; ResetSettings empties the
		/// list and GetKeyRingList hands it out for the caller to fill.
		/// </summary>
		private NamespaceList verificationKeys;
		private ByteBuffer2 compressionMethod;
		private ByteBuffer2 outputMessage;
		/// <summary>
		/// Tells CloseStreams whether to close state.Left. It is true whenever OpenStreams creates
		/// the input itself, and follows base.H, the CloseInputStreamAfterProcess setting, when the
		/// caller supplied the stream.
		/// </summary>
		private bool ownsInputStream;
		/// <summary>
		/// When true, VerifySignature throws on a signature whose key is not found (code 114) or
		/// that fails (code 119) instead of only reporting the result; ResetSettings sets it to
		/// true.
		/// </summary>
		private bool requireValidSignature;
		private ByteBuffer2 secretKeyringFile;
		/// <summary>
		/// Bytes counted since the last progress event; FireProgressIfNeeded compares it with
		/// state.Length and sets it back to zero after each event.
		/// </summary>
		private long pendingProgressBytes;
		/// <summary>
		/// Lets AutoSelectAlgorithms pass each usable signing key through CryptoHelper.DT to adjust
		/// the signature hash; set by either of two config entries and true after ResetSettings.
		/// </summary>
		private bool autoSelectDsaHash;
		/// <summary>
		/// Effective signature hash name chosen by AutoSelectAlgorithms; while it is empty
		/// GetSignatureHashName falls back to the configured signing hash.
		/// </summary>
		private ByteBuffer2 signatureHashName;
		/// <summary>
		/// Sends output to the Progress event: OpenStreams then uses an S2kWriteStream, and
		/// ReportWrite requires this to be true.
		/// </summary>
		private bool writeToProgressEvent;
		/// <summary>
		/// Shared per-instance state: input and output streams, the handler, the archive helper and
		/// several settings that the members read and write during an operation.
		/// </summary>
		private IntStack.ParseState state;

		/// <summary>
		/// Sets up every buffer and list before ResetSettings runs, because ResetSettings writes
		/// into them and calls state.Options.GetHeaders, so state.Options must already exist. The
		/// sink is always handed to the PacketForwarder, but becomes the event handler only if it
		/// implements IDocumentWriter.
		/// </summary>
		public PgpProcessor(object sink, object owner) :
			base(owner)
		{
			this.state = new IntStack.ParseState();
			base.V = new NamespaceList();
			base.e = new NamespaceList();
			this.verificationKeys = new NamespaceList();
			base.J = new NamespaceList();
			base.h = new ByteBuffer2();
			this.state.Head = new ByteBuffer2();
			this.keyFileTemp = new ByteBuffer2();
			this.compressionMethod = new ByteBuffer2();
			base.U = new ByteBuffer2();
			this.outputMessage = new ByteBuffer2();
			this.tempFileName = new ByteBuffer2();
			this.state.Tail = new ByteBuffer2();
			this.ownsInputStream = false;
			this.state.IsClosed = false;
			this.state.Left = null;
			this.state.Right = null;
			// Both stream-closing flags start true here, and ResetSettings does not change them,
			// so streams supplied by the caller are closed after each operation unless the config
			// entries turn that off.
			base.H = true;
			base.v = true;
			this.state.Root = new ByteBuffer2();
			this.publicKeyringFile = new ByteBuffer2();
			this.secretKeyringFile = new ByteBuffer2();
			this.signatureHashName = new ByteBuffer2();
			base.t = new ByteBuffer2();
			this.compressionMethodName = new ByteBuffer2();
			this.state.Next = new ByteBuffer2();
			this.outputFileName = new ByteBuffer2();
			this.state.Handler = null;
			// With any other sink type Handler stays null, and every Forward method then drops its
			// event without error.
			if (sink is IDocumentWriter)
			{
				this.state.Handler = (IDocumentWriter)sink;
			}
			this.state.Options = new PacketForwarder(sink, owner);
			base.W = false;
			this.state.Quiet = false;
			base.l = false;
			// state.Depth and state.Length are set only here and through config entries;
			// ResetSettings leaves them alone, so the recursion mode and the progress threshold
			// persist across resets.
			this.state.Depth = 0;
			this.state.Length = 0;
			this.pendingProgressBytes = 0L;
			this.ResetSettings();
		}

		/// <summary>
		/// Reads base.O, which both encode paths use to choose armored output (block type 0) over
		/// raw binary (block type 99).
		/// </summary>
		public bool IsArmored()
		{
			bool armored = base.O;
			return armored;
		}

		public void SetArmored(bool value)
		{
			base.O = value;
			return;
		}

		/// <summary>
		/// When true, both sign paths produce a clear-signed message and skip compression and
		/// encryption, as their log line says.
		/// </summary>
		public bool IsDetached()
		{
			bool detached = this.detachedFlag;
			return detached;
		}

		public void SetDetached(bool value)
		{
			this.detachedFlag = value;
			return;
		}

		/// <summary>
		/// Returns the name chosen by AutoSelectAlgorithms when one was stored, else the configured
		/// method; AutoSelectAlgorithms copies the configured method into compressionMethodName at
		/// the start of every encode, so after an encode this name stays non-empty.
		/// </summary>
		public string GetCompressionName()
		{
			string text;
			if (this.compressionMethodName.S() > 0)
			{
				text = this.compressionMethodName.Q();
			}
			else
			{
				text = this.GetCompressionMethod();
			}
			string result = text;
			return result;
		}

		public string GetCompressionMethod()
		{
			string text = this.compressionMethod.Q();
			return text;
		}

		public void SetCompressionMethod(string value)
		{
			this.compressionMethod.i(value);
			return;
		}

		/// <summary>
		/// Reads state.Ready, which the encode paths use to choose a detached signature; the
		/// UseMemoryMode config entry writes the separate flag base.W, which Run tests to pick the
		/// whole-buffer paths.
		/// </summary>
		public bool GetUseMemoryMode()
		{
			bool ready = this.state.Ready;
			return ready;
		}

		public void SetUseMemoryMode(bool value)
		{
			this.state.Ready = value;
			return;
		}

		/// <summary>
		/// The passphrase is kept in state.Head; BuildSessionKeyPackets and the session-key
		/// searches use it wherever CryptoHelper.qr returns false for it, and ResetSettings clears
		/// it.
		/// </summary>
		public string GetPassphrase()
		{
			string text = (string)this.state.Head.Q();
			return text;
		}

		public void SetPassphrase(string value)
		{
			this.state.Head.i(value);
			return;
		}

		/// <summary>
		/// Same fallback as GetCompressionName: the auto-selected cipher name in base.t if present,
		/// else the configured one.
		/// </summary>
		public string GetSymmetricName()
		{
			string text;
			if (base.t.S() > 0)
			{
				text = base.t.Q();
			}
			else
			{
				text = this.GetSymmetricAlgorithm();
			}
			string result = text;
			return result;
		}

		public string GetSymmetricAlgorithm()
		{
			string text = (string)this.keyFileTemp.Q();
			return text;
		}

		public void SetSymmetricAlgorithm(string value)
		{
			this.keyFileTemp.i(value);
			return;
		}

		/// <summary>
		/// Reads base.P, the flag that OpenStreams tests before refusing to replace an existing
		/// output or temp file (error 135) and that is handed to the archive helper through
		/// SetActive3.
		/// </summary>
		public bool GetRecursiveMode()
		{
			bool overwrite = base.P;
			return overwrite;
		}

		public void SetRecursiveMode(bool value)
		{
			base.P = value;
			return;
		}

		/// <summary>
		/// Stores the mode and splits its bits into the three auto-select flags right away, so the
		/// next encode sees them; for example 3 turns on compression and symmetric selection.
		/// </summary>
		public void SetProgressThreshold(int value)
		{
			this.progressThresholdMode = value;
			this.ApplyAutoSelectFlags(this.progressThresholdMode);
			return;
		}

		public int GetProgressThreshold()
		{
			int mode = this.progressThresholdMode;
			return mode;
		}

		/// <summary>
		/// Reads state.Quiet, which the AllowOldPacketType entry also sets. During an encrypting
		/// encode with it true, a recipient key whose Uc() returns 0 clears base.j, and the
		/// encoders then build an EncryptedDataPacket instead of an EncryptedIntegrityPacket.
		/// </summary>
		public bool GetOverwrite()
		{
			bool quiet = this.state.Quiet;
			return quiet;
		}

		public void SetOverwrite(bool value)
		{
			this.state.Quiet = value;
			return;
		}

		/// <summary>
		/// Returns base.V, the list the signing code iterates as keys and that FindDecryptionKey
		/// searches when decrypting.
		/// </summary>
		public NamespaceList GetSignaturePackets()
		{
			NamespaceList result = (NamespaceList)base.V;
			return result;
		}

		/// <summary>
		/// Returns base.J: decoding fills it with the armor header name and value pairs, and
		/// CopyHeaders copies it into the armor when encoding.
		/// </summary>
		public NamespaceList GetEncryptionPackets()
		{
			NamespaceList result = (NamespaceList)base.J;
			return result;
		}

		/// <summary>
		/// Returns base.e, the list BuildSessionKeyPackets iterates to make one session key packet
		/// per usable recipient.
		/// </summary>
		public NamespaceList GetEncryptionKeys()
		{
			NamespaceList result = (NamespaceList)base.e;
			return result;
		}

		public NamespaceList GetKeyRingList()
		{
			NamespaceList result = this.verificationKeys;
			return result;
		}

		/// <summary>
		/// base.U is the input used when neither an input stream nor an input path is set; PGPZip
		/// encoding also writes its archive into it, and ReportRead empties it after each call.
		/// </summary>
		public byte[] GetInputMessage()
		{
			byte[] bytes = (byte[])base.U.j();
			return bytes;
		}

		public void SetInputMessage(byte[] value)
		{
			base.U.u(value);
			return;
		}

		/// <summary>
		/// CloseStreams fills this from the in-memory output stream, and ReportWrite appends to it
		/// between progress events.
		/// </summary>
		public byte[] GetOutputMessage()
		{
			byte[] bytes = (byte[])this.outputMessage.j();
			return bytes;
		}

		public void SetOutputMessage(byte[] value)
		{
			this.outputMessage.u(value);
			return;
		}

		/// <summary>
		/// tempFileName is what OpenStreams opens as the input file when no input stream is set,
		/// and its path also feeds the literal packet's file name in the encoders.
		/// </summary>
		public string GetPublicKeyringPath()
		{
			string text = (string)this.tempFileName.Q();
			return text;
		}

		public void SetPublicKeyringPath(string value)
		{
			this.tempFileName.i(value);
			return;
		}

		/// <summary>
		/// state.Tail is the path OpenStreams opens for output when no output stream is set;
		/// CloseStreams also extracts PGPZip files from it after decoding.
		/// </summary>
		public string GetSigningAlgorithm()
		{
			string text = (string)this.state.Tail.Q();
			return text;
		}

		public void SetSigningAlgorithm(string value)
		{
			this.state.Tail.i(value);
			return;
		}

		public string GetSigningHashAlgorithm()
		{
			string text = (string)base.h.Q();
			return text;
		}

		public void SetSigningHashAlgorithm(string value)
		{
			base.h.i(value);
			return;
		}

		/// <summary>
		/// Prefers the hash chosen by AutoSelectAlgorithms and falls back to the configured signing
		/// hash; every signing path reads the hash through this method.
		/// </summary>
		public string GetSignatureHashName()
		{
			string text;
			if (this.signatureHashName.S() > 0)
			{
				text = (string)this.signatureHashName.Q();
			}
			else
			{
				text = this.GetSigningHashAlgorithm();
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// Stores the detached signature text in state.Root. When the text has at least two
		/// characters, both of its first two pass CryptoHelper.qF, and qP, the file-exists test
		/// OpenStreams uses, is false for it, the buffer is cleared and refilled by CryptoHelper.vM
		/// from the value.
		/// </summary>
		public void AddSignatureFile(string value)
		{
			this.state.Root.i(value);
			if (this.state.Root.S() >= 2 && CryptoHelper.qF(this.state.Root.jL(0)) && CryptoHelper.qF(this.state.Root.jL(1)) && !CryptoHelper.qP(this.state.Root.Q()))
			{
				this.state.Root.K();
				CryptoHelper.vM(value, this.state.Root);
			}
			return;
		}

		public int GetLogLevel()
		{
			int level = this.logLevel;
			return level;
		}

		public void SetLogLevel(int value)
		{
			this.logLevel = value;
			return;
		}

		/// <summary>
		/// Decrypts without checking signatures: ReadPackets and ProcessPackets get verify false,
		/// so each signature is only reported as error 119 through LogError.
		/// </summary>
		public void StartDecrypt()
		{
			this.Run(OperationDecrypt);
			return;
		}

		/// <summary>
		/// Runs the combined decrypt-and-verify operation, the only code that gets both the decrypt
		/// and verify flags in the decode paths.
		/// </summary>
		public void StartVerify()
		{
			this.Run(OperationDecryptAndVerify);
			return;
		}

		public void StartEncrypt()
		{
			this.Run(OperationEncrypt);
			return;
		}

		/// <summary>
		/// Runs OperationInspect, which decodes with inspectOnly true: recipients are reported, but
		/// ReadPackets returns at the first encrypted data packet and DecryptPackets returns before
		/// looking for a session key.
		/// </summary>
		public void StartSignOnly()
		{
			this.Run(OperationInspect);
			return;
		}

		/// <summary>
		/// Runs OperationReset, which only calls ResetSettings; no streams are opened or closed.
		/// </summary>
		public void StartReset()
		{
			this.Run(OperationReset);
			return;
		}

		/// <summary>
		/// Must be set before each Start call if wanted: CloseStreams sets state.Left to null after
		/// closing a stream it owns, so the next run falls back to the input path or InputMessage.
		/// </summary>
		public void SetInputStream(BufferedStreamBase stream)
		{
			this.state.Left = stream;
			return;
		}

		public void SetOutputStream(BufferedStreamBase stream)
		{
			this.state.Right = stream;
			return;
		}

		/// <summary>
		/// Runs OperationSign; AutoSelectAlgorithms and the encoders treat it as signing without
		/// encryption.
		/// </summary>
		public void StartSign()
		{
			this.Run(OperationSign);
			return;
		}

		/// <summary>
		/// Runs OperationSignAndEncrypt, which signs and encrypts, or clear-signs without
		/// encryption when the detached flag is set.
		/// </summary>
		public void StartClearSign()
		{
			this.Run(OperationSignAndEncrypt);
			return;
		}

		/// <summary>
		/// Runs OperationVerify, which checks signatures without decrypting; an encrypted group is
		/// left in place by ProcessPackets.
		/// </summary>
		public void StartDecode()
		{
			this.Run(OperationVerify);
			return;
		}

		public string ReadConfig(ConfigEntry2 entry)
		{
			string value = this.ReadConfigEntry(entry);
			return value;
		}

		/// <summary>
		/// Each branch matches one config key. In the branch where entry.t() is true the current
		/// value is turned into the result, otherwise the value from the entry is stored and result
		/// keeps its initial value. Keys matched by no branch go to the base class.
		/// </summary>
		protected internal override string ReadConfigEntry(ConfigEntry2 entry)
		{
			object result = "";
			// Only setting is handled here; a query for DetachedSignatureData fails this test,
			// matches none of the later keys and reaches base.ReadConfigEntry.
			if (entry.X("DetachedSignatureData") && !entry.t())
			{
				this.AddSignatureFile(entry.W());
			}
			else if (entry.X("VersionHeader"))
			{
				if (entry.t())
				{
					result = CryptoHelper.X();
				}
				else
				{
					CryptoHelper.i(entry.W());
				}
			}
			else if (entry.X("KeyIdLength"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)CryptoHelper.ebf, 676, 737);
				}
				else
				{
					// CryptoHelper.ebf is static, so this changes the setting for every instance;
					// any value other than 8, including 16 or 0, is stored as 4.
					CryptoHelper.ebf = (entry.C() == 8) ? 8 : 4;
				}
			}
			else if (entry.X("CloseInputStreamAfterProcess"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)base.H, 101, 32);
				}
				else
				{
					base.H = entry.u();
				}
			}
			else if (entry.X("CloseOutputStreamAfterProcess"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)base.v, 186, 255);
				}
				else
				{
					base.v = entry.u();
				}
			}
			else if (entry.X("RequireValidSignature"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.requireValidSignature, 805, 864);
				}
				else
				{
					this.requireValidSignature = entry.u();
				}
			}
			else if (entry.X(""))
			{
				if (entry.t())
				{
					result = this.GetPassphrase();
				}
				else
				{
					this.SetPassphrase(entry.W());
				}
			}
			else if (entry.X("LogLevel"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.logLevel, 19, 86);
				}
				else
				{
					this.logLevel = entry.C();
				}
			}
			else if (entry.X("CompressionLevel"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.compressionLevel, 434, 503);
				}
				else
				{
					this.compressionLevel = entry.C();
				}
			}
			else if (entry.X("UseMemoryMode"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)base.W, 914, 983);
				}
				else
				{
					base.W = entry.u();
				}
			}
			else if (entry.X("PublicKeyringFile"))
			{
				if (entry.t())
				{
					result = this.publicKeyringFile.Q();
				}
				else
				{
					this.publicKeyringFile.i(entry.W());
				}
			}
			else if (entry.X("SecretKeyringFile"))
			{
				if (entry.t())
				{
					result = this.secretKeyringFile.Q();
				}
				else
				{
					this.secretKeyringFile.i(entry.W());
				}
			}
			else if (entry.X("AutoSelectDSASignatureHashAlgorithm") || entry.X("EnsureValidDSASignatureHashAlgorithm"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.autoSelectDsaHash, 79, 10);
				}
				else
				{
					this.autoSelectDsaHash = entry.u();
				}
			}
			else if (entry.X("PGPZipDir"))
			{
				if (entry.t())
				{
					result = this.state.Next.Q();
				}
				else
				{
					this.state.Next.i(entry.W());
				}
			}
			else if (entry.X("ReadFromProgressEvent"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)base.X, 118, 51);
				}
				else
				{
					base.X = entry.u();
				}
			}
			else if (entry.X("WriteToProgressEvent"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.writeToProgressEvent, 139, 206);
				}
				else
				{
					this.writeToProgressEvent = entry.u();
				}
			}
			else if (entry.X("ProgressEventThreshold"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.state.Length, 731, 670);
				}
				else
				{
					// state.Length is the byte count FireProgressIfNeeded waits for before raising
					// a progress event; 0, its constructor value, raises one on every call.
					this.state.Length = entry.C();
				}
			}
			else if (entry.X("AllowEmptyInput"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.allowEmptyInput, 528, 597);
				}
				else
				{
					this.allowEmptyInput = entry.u();
				}
			}
			else if (entry.X("UseFipsCompliantAlgorithms"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)CryptoHelper.W(), 231, 162);
				}
				else
				{
					CryptoHelper.P(entry.u());
				}
			}
			else if (entry.X("RecursiveDecryptMode"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.state.Depth, 60, 121);
				}
				else
				{
					// Stored as given; only 0, 1 and 2 match the Recursive constants that Run and
					// the decode paths compare against.
					this.state.Depth = entry.C();
				}
			}
			else if (entry.X("SplitHeaders"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.state.Strict, 555, 622);
				}
				else
				{
					this.state.Strict = entry.u();
				}
			}
			else if (entry.X("AllowOldPacketType"))
			{
				if (entry.t())
				{
					result = NumberBlock.JoinPair<object, object>("", (object)this.GetOverwrite(), 675, 742);
				}
				else
				{
					// Goes through SetOverwrite, so this entry and GetOverwrite share state.Quiet.
					this.SetOverwrite(entry.u());
				}
			}
			else if (entry.X("Filename"))
			{
				if (entry.t())
				{
					result = string.Concat("", this.outputFileName.Q());
				}
				else
				{
					// The same buffer the encoders write into the literal packet's file name and
					// the decoders overwrite with the name from a decoded literal.
					this.outputFileName.i(entry.W());
				}
			}
			else
			{
				result = base.ReadConfigEntry(entry);
			}
			return (string)result;
		}

		/// <summary>
		/// Sets base.z first so that everything below can read the operation from it. A
		/// PgpException is caught, logged and rethrown after the finally block; other exception
		/// types pass straight through, but the finally block still closes the streams and clears
		/// base.z.
		/// </summary>
		private void Run(int operation)
		{
			// Rejects a second operation while one runs, for example a Start call made from a
			// handler callback in the middle of an operation.
			if (base.z != OperationNone)
			{
				throw new PgpException(129, CryptoHelper.qW(129));
			}
			PgpException error = null;
			try
			{
				base.z = operation;
				if (base.z != OperationNone && base.z != OperationReset)
				{
					// OpenStreams runs before the switch, so an error it throws, such as code 135
					// for an existing output file, still reaches the finally block and
					// CloseStreams.
					this.OpenStreams();
				}
				switch (base.z)
				{
				case OperationNone:
				case OperationReset:
					this.ResetSettings();
					break;
				case OperationEncrypt:
				case OperationSign:
				case OperationSignAndEncrypt:
					this.LogInfo("Starting PGP message encoding");
					// Runs before either encoder so that the Get...Name methods return the
					// selected algorithms for this operation.
					this.AutoSelectAlgorithms();
					if (base.W)
					{
						this.EncodeInMemory();
					}
					else
					{
						this.EncodeStreaming();
					}
					this.LogInfo("Finished PGP message encoding");
					break;
				case OperationDecrypt:
				case OperationVerify:
				case OperationDecryptAndVerify:
				case OperationInspect:
					this.LogInfo("Starting PGP message decoding");
					// Never and Always decide the recursion flag here; in Auto mode the decode
					// paths set it from the armor headers after reading them.
					if (this.state.Depth == RecursiveNever)
					{
						base.l = false;
					}
					else
					{
						if (this.state.Depth == RecursiveAlways)
						{
							base.l = true;
						}
					}
					if (base.W)
					{
						this.DecodeInMemory();
					}
					else
					{
						this.DecodeStreaming();
					}
					this.LogInfo("Finished PGP message decoding");
					break;
				}
			}
			catch (PgpException ex)
			{
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					// The error is logged and forwarded to the handler before the streams are
					// closed, so the handler sees it while the output is still open.
					this.LogError(error.r(), error.C());
				}
				if (base.z != OperationNone && base.z != OperationReset)
				{
					this.CloseStreams();
				}
				// Clearing the code here is what lets the next Start call pass the check at the
				// top.
				base.z = OperationNone;
			}
			if (error != null)
			{
				throw error;
			}
		}

		/// <summary>
		/// Restores defaults: SHA256 hash, AES128 cipher, zip compression, keyring names
		/// pubring.gpg and secring.gpg, log level 1, compression level 4, and true for requiring
		/// valid signatures, strict headers and base.j. Key lists, headers and message buffers are
		/// emptied. Streams, the handler, state.Depth, state.Length and the static CryptoHelper
		/// settings are left as they are.
		/// </summary>
		private void ResetSettings()
		{
			base.z = OperationNone;
			this.state.Ready = false;
			this.detachedFlag = false;
			base.h.i("SHA256");
			this.state.Head.K();
			this.keyFileTemp.i("AES128");
			this.compressionMethod.i("zip");
			base.U.K();
			this.outputMessage.K();
			this.tempFileName.K();
			this.state.Tail.K();
			this.publicKeyringFile.i("pubring.gpg");
			this.secretKeyringFile.i("secring.gpg");
			this.signatureHashName.K();
			base.t.K();
			this.compressionMethodName.K();
			this.state.Next.K();
			this.state.Options.GetHeaders();
			this.outputFileName.K();
			base.O = false;
			base.P = false;
			HashWriter.ClearArrayList<ArrayList>(base.e, 430, 461);
			HashWriter.ClearArrayList<ArrayList>(base.V, 951, 980);
			HashWriter.ClearArrayList<ArrayList>(this.verificationKeys, 17, 114);
			HashWriter.ClearArrayList<ArrayList>(base.J, 229, 134);
			this.ownsInputStream = false;
			this.state.IsClosed = false;
			this.logLevel = 1;
			this.requireValidSignature = true;
			this.compressionLevel = 4;
			this.totalLength = 0L;
			this.processedLength = 0L;
			this.pendingProgressBytes = 0L;
			this.autoSelectDsaHash = true;
			this.progressThresholdMode = 0;
			base.i = false;
			base.c = false;
			base.E = false;
			base.X = false;
			this.writeToProgressEvent = false;
			this.state.IsEnabled = false;
			this.allowEmptyInput = false;
			this.state.Strict = true;
			// base.j true makes EncodeStreaming, WriteSessionKeys and EncryptPackets use the
			// EncryptedIntegrityPacket form.
			base.j = true;
			return;
		}

		/// <summary>
		/// Resets progress counters and picks the streams. Input order: the Progress event when
		/// base.X is set, then a caller stream, then the file at tempFileName, then InputMessage
		/// bytes. Output order: the Progress event, a caller stream, the file at state.Tail, then
		/// an in-memory StreamHelper. ownsInputStream and state.IsClosed record which streams
		/// CloseStreams must close.
		/// </summary>
		private void OpenStreams()
		{
			ByteBuffer2 message = new ByteBuffer2();
			this.totalLength = (this.processedLength = 0L);
			this.pendingProgressBytes = 0L;
			this.state.IsEnabled = false;
			// The existence check applies only when output will go to the state.Tail file; base.P
			// set to true lets an existing file be replaced.
			if (!this.writeToProgressEvent && this.state.Right == null && this.state.Tail.S() > 0 && !base.P && CryptoHelper.qP(this.state.Tail.Q()))
			{
				throw new PgpException(135, "OutputFile already exists and Overwrite is False.");
			}
			// For encoding with a PGPZip directory, the directory is archived first into the
			// tempFileName file or into base.U. When no input stream is set, the input code below
			// then reads exactly that file or buffer, so the archive becomes the message being
			// encoded.
			if (this.state.Next.S() > 0 && (base.z == OperationEncrypt || base.z == OperationSign || base.z == OperationSignAndEncrypt))
			{
				if (this.tempFileName.S() > 0 && !base.P && CryptoHelper.qP(this.tempFileName.Q()))
				{
					throw new PgpException(135, "PGPZip temp file already exists and Overwrite is False.");
				}
				this.state.Options.GetHeaders();
				((ArchiveComponent)this.state.Options).SetActive3(base.P);
				message.i("Starting to compress PGPZip files \"");
				message.O(this.state.Next.Q());
				message.O("\" to ");
				if (this.tempFileName.S() > 0)
				{
					this.state.Options.SetFileName(this.tempFileName.Q());
					message.O("\"");
					message.O(this.tempFileName.Q());
					message.O("\"");
				}
				else
				{
					// base.U is cleared before becoming the archive destination, so InputMessage
					// bytes set earlier are replaced by the archive.
					base.U.K();
					this.state.Options.SetDestination(base.U);
					message.O("memory");
				}
				this.LogInfo(message.Q());
				this.state.Options.SetInputString(this.state.Next.Q());
				this.state.Options.InitializeEntries();
				this.LogInfo("Finished compressing PGPZip files");
			}
			this.ownsInputStream = false;
			this.state.IsClosed = false;
			if (base.X)
			{
				this.LogVerbose("Starting to read data from Progress event");
				// A stream built on this instance; it is marked owned so CloseStreams closes it.
				this.state.Left = new S2kReadStream(this);
				this.ownsInputStream = true;
			}
			else
			{
				if (this.state.Left == null)
				{
					if (this.tempFileName.S() > 0)
					{
						try
						{
							this.LogInfo(MessageBuilder.M<string, string, string>("Starting to read data from \"", this.tempFileName.Q(), "\"", 346, 'Ļ'));
							// Only FileNotFoundException is turned into PgpException 115 here; any
							// other exception from opening the file is not caught in this method.
							this.state.Left = new FileBackedStream(this.tempFileName.Q());
						}
						catch (FileNotFoundException ex)
						{
							throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 988, 997));
						}
					}
					else
					{
						this.LogVerbose("Starting to read data from InputMessage property");
						// An empty InputMessage gives an empty stream; the empty-input checks in
						// the encoders and decoders then throw 141 unless AllowEmptyInput is set.
						this.state.Left = new MemoryBackedStream(base.U.j());
					}
					this.ownsInputStream = true;
				}
				else
				{
					this.LogVerbose("Starting to read data from InputStream property");
					// A caller's input stream is closed afterwards only when
					// CloseInputStreamAfterProcess (base.H) is true, which it is by default.
					this.ownsInputStream = base.H;
				}
			}
			try
			{
				// totalLength drives the percentage in UpdateProgress; a stream whose length
				// cannot be read gets -1, and UpdateProgress then reports -1.
				this.totalLength = this.state.Left.GetLength();
			}
			catch (Exception)
			{
				this.totalLength = -1L;
			}
			if (this.writeToProgressEvent)
			{
				this.LogVerbose("Starting to write data to Progress event");
				this.state.Right = new S2kWriteStream(this);
				// state.IsClosed here means CloseStreams must close state.Right; it is true for
				// every output this method creates.
				this.state.IsClosed = true;
			}
			else
			{
				if (this.state.Right == null)
				{
					if (this.state.Tail.S() > 0)
					{
						try
						{
							this.LogInfo(MessageBuilder.M<string, string, string>("Starting to write data to \"", this.state.Tail.Q(), "\"", 395, 'Ǫ'));
							this.state.Right = new FileDataSink(this.state.Tail.Q());
						}
						catch (FileNotFoundException ex2)
						{
							throw new PgpException(116, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex2), 125, 68));
						}
					}
					else
					{
						this.LogVerbose("Starting to write data to OutputMessage property");
						// The StreamHelper keeps output in memory, and CloseStreams copies it into
						// outputMessage just before closing it.
						this.state.Right = new StreamHelper();
					}
					this.state.IsClosed = true;
				}
				else
				{
					this.LogVerbose("Starting to write data to OutputStream property");
					// A caller's output stream is closed only when CloseOutputStreamAfterProcess
					// (base.v) is true.
					this.state.IsClosed = base.v;
				}
			}
		}

		/// <summary>
		/// Logs, closes the streams this run owns, keeps in-memory output and, after a decode with
		/// a PGPZip directory, extracts the decoded archive. Extraction comes after the close so
		/// the output file or outputMessage holds the complete archive.
		/// </summary>
		private void CloseStreams()
		{
			ByteBuffer2 message = new ByteBuffer2();
			if (this.tempFileName.S() > 0)
			{
				message.i("Finished reading data from file \"");
				message.O(this.tempFileName.Q());
				message.O("\"");
				this.LogInfo(message.Q());
			}
			else
			{
				this.LogVerbose("Finished reading data");
			}
			if (this.state.Tail.S() > 0)
			{
				message.i("Finished writing data to file \"");
				message.O(this.state.Tail.Q());
				message.O("\"");
				this.LogInfo(message.Q());
			}
			else
			{
				this.LogVerbose("Finished writing data");
			}
			try
			{
				if (this.ownsInputStream && this.state.Left != null)
				{
					this.LogDebug("Closing input stream");
					this.state.Left.Close();
					this.state.Left = null;
				}
				if (this.state.IsClosed && this.state.Right != null)
				{
					this.LogDebug("Closing output stream");
					if (this.state.Right is StreamHelper)
					{
						// The bytes are taken before Close, so outputMessage holds the full
						// in-memory output after the run.
						this.outputMessage.u(((StreamHelper)this.state.Right).ToByteArray());
					}
					this.state.Right.Close();
					this.state.Right = null;
				}
			}
			catch (IOException)
			{
				// An IOException from either Close becomes PgpException 116; the streams after the
				// failing one are then not closed here.
				throw new PgpException(116, "Error writing data.");
			}
			if (this.state.Next.S() > 0 && (base.z == OperationDecrypt || base.z == OperationVerify || base.z == OperationDecryptAndVerify))
			{
				this.state.Options.GetHeaders();
				((ArchiveComponent)this.state.Options).SetActive3(base.P);
				this.state.Options.SetBaseDirectory(this.state.Next.Q());
				message.i("Starting to extract PGPZip files from ");
				if (this.state.Tail.S() > 0)
				{
					this.state.Options.SetFileName(this.state.Tail.Q());
					message.O("\"");
					message.O(this.state.Tail.Q());
					message.O("\"");
				}
				else
				{
					this.state.Options.SetArchiveBytes(this.outputMessage.j());
					message.O("memory");
				}
				message.O(" to \"");
				message.O(this.state.Next.Q());
				message.O("\"");
				bool extracted = false;
				// A PgpException from CompleteEntries is discarded; extracted then stays false, so
				// the extraction log lines and ThrowUnspecifiedError are skipped.
				try
				{
					this.state.Options.CompleteEntries();
					extracted = true;
				}
				catch (PgpException)
				{
				}
				if (extracted)
				{
					this.LogInfo(message.Q());
					this.state.Options.ThrowUnspecifiedError();
					this.LogInfo("Finished extracting PGPZip files");
				}
			}
		}

		/// <summary>
		/// Copies the configured hash, compression and cipher names into the effective names, then
		/// overrides them from key preferences according to the flags. Keys are visited in list
		/// order, so with two usable keys the second key's value is the one kept. Compression comes
		/// from signing keys only when not encrypting, and from recipient keys when encrypting.
		/// </summary>
		private void AutoSelectAlgorithms()
		{
			this.signatureHashName.jX(base.h);
			this.compressionMethodName.jX(this.compressionMethod);
			base.t.jX(this.keyFileTemp);
			ByteBuffer2 buffer = new ByteBuffer2();
			byte compression = CryptoHelper.qK(this.GetCompressionMethod());
			bool sign = base.z == OperationSign || base.z == OperationSignAndEncrypt;
			bool encrypt = base.z == OperationEncrypt || base.z == OperationSignAndEncrypt;
			// A cipher for which CryptoHelper.ql returns 0 turns off encryption; EncodeStreaming
			// and EncodeInMemory repeat this same test.
			if (encrypt && CryptoHelper.ql(this.GetSymmetricAlgorithm()) == 0)
			{
				encrypt = false;
			}
			// The key loop runs when any of the three flags is set, but the hash name is written
			// back only when autoSelectDsaHash or base.E is set.
			if (sign && (this.autoSelectDsaHash || base.E || base.i))
			{
				byte hash = 0;
				NamespaceList signingKeys = (NamespaceList)base.V;
				for (int i = 0; i < signingKeys.ItemCount(); i++)
				{
					IPgpKey key = (IPgpKey)signingKeys.GetItemAt(i);
					// Only keys for which Ux() is true take part; the same test picks the signing
					// keys in AddSignaturePackets, SignLiteral and SignDetached.
					if (key.Ux())
					{
						if (base.E)
						{
							buffer.K();
							key.aL(buffer);
							// Only the entry at index 0 of what key.aL writes is kept as the hash.
							hash = (byte)buffer.jL(0);
						}
						if (!encrypt && base.i)
						{
							buffer.K();
							key.aJ(buffer);
							compression = (byte)buffer.jL(0);
						}
						if (this.autoSelectDsaHash)
						{
							// When no preference was taken from the key, the hash starts from the
							// configured signing hash before CryptoHelper.DT adjusts it for this
							// key.
							if (hash == 0)
							{
								hash = CryptoHelper.qy(this.GetSigningHashAlgorithm());
							}
							hash = CryptoHelper.DT(key.UE(), key.UU(), hash);
						}
					}
				}
				if (this.autoSelectDsaHash || base.E)
				{
					this.signatureHashName.i(CryptoHelper.qc(hash));
					buffer.i("Automatically selected signature hash algorithm: \"");
					buffer.O(this.signatureHashName.Q());
					buffer.O("\"");
					this.LogInfo(buffer.Q());
				}
			}
			if (encrypt)
			{
				byte symmetric = 0;
				NamespaceList encryptionKeys = (NamespaceList)base.e;
				for (int i = 0; i < encryptionKeys.ItemCount(); i++)
				{
					IPgpKey key = (IPgpKey)encryptionKeys.GetItemAt(i);
					// Recipient keys count when either Uo() or Ux() is true, the same test
					// BuildSessionKeyPackets uses.
					if (key.Uo() || key.Ux())
					{
						if (base.c)
						{
							buffer.K();
							key.aW(buffer);
							symmetric = (byte)buffer.jL(0);
						}
						if (base.i)
						{
							buffer.K();
							key.aJ(buffer);
							compression = (byte)buffer.jL(0);
						}
						// Only with state.Quiet set can a recipient key turn off base.j; once
						// cleared it stays false until ResetSettings.
						if (this.state.Quiet)
						{
							int features = key.Uc();
							if (features == 0)
							{
								base.j = false;
							}
						}
					}
				}
				if (base.c)
				{
					base.t.i(CryptoHelper.qA(symmetric));
					buffer.i("Automatically selected encryption algorithm: \"");
					buffer.O(base.t.Q());
					buffer.O("\"");
					this.LogInfo(buffer.Q());
				}
			}
			if (base.i)
			{
				this.compressionMethodName.i(CryptoHelper.qM(compression));
				buffer.i("Automatically selected compression method: \"");
				buffer.O(this.compressionMethodName.Q());
				buffer.O("\"");
				this.LogInfo(buffer.Q());
			}
		}

		/// <summary>
		/// Either verifies a detached signature against the whole input, or reads the input through
		/// an ArmoredStream and decodes it. Armor headers go into base.J, the recursion flag is
		/// settled, clear-signed text goes to VerifyClearSignedStream, and everything else goes to
		/// ReadPackets.
		/// </summary>
		private void DecodeStreaming()
		{
			bool detached = false;
			bool clearSigned = false;
			ArmoredStream armor = new ArmoredStream();
			HashWriter.ClearArrayList<ArrayList>(base.J, 88, 59);
			// A detached signature is used only when verifying; for OperationDecrypt the contents
			// of state.Root are ignored here and not cleared.
			if (this.state.Root != null && this.state.Root.S() > 0 && (base.z == OperationVerify || base.z == OperationDecryptAndVerify))
			{
				detached = true;
				this.LogInfo("Detached signature specified.");
				// When state.Root names an existing file, the file's contents replace the path in
				// the buffer.
				if (CryptoHelper.qP(this.state.Root.Q()))
				{
					ByteBuffer2 message = new ByteBuffer2();
					message.i("Read deatched signature data from: \"");
					message.m(this.state.Root.Q(), this.state.Root.S());
					message.O("\"");
					this.LogInfo(message.Q());
					message.K();
					CryptoHelper.S(this.state.Root.Q(), message);
					this.state.Root.jX(message);
				}
				this.LogVerbose("Checking if detached signature is ASCII armored or not");
				// CryptoHelper.X decides on the first byte whether the signature is armored, as
				// the log lines state; an armored signature must decode to block type 5 or code
				// 119 is thrown.
				if (CryptoHelper.X(this.state.Root.j()[0]))
				{
					this.LogVerbose("Detached signature is ASCII armored, starting to decode");
					armor.ParseLines(this.state.Root, false);
					this.LogVerbose("ASCII armored decoding complete");
					if (armor.GetBlockType() != 5)
					{
						throw new PgpException(119, "Not a signature message.");
					}
					this.VerifyDetached(armor.GetOutputBytes(), armor.GetOutputLength());
				}
				else
				{
					this.LogVerbose("Detached signature is not ASCII armored");
					this.VerifyDetached(this.state.Root.j(), this.state.Root.S());
				}
				// Cleared after use, so a later run needs AddSignatureFile again.
				this.state.Root.K();
			}
			else
			{
				armor.SetProgressHandler(this);
				armor.ReadStream(this.state.Left, this.allowEmptyInput);
			}
			// Block type 99 marks unarmored input, which has no headers to copy.
			if (armor.GetBlockType() != 99)
			{
				this.LogVerbose("Starting to read message headers");
				for (int i = 0; i < armor.GetHeaderCount(); i++)
				{
					DavLockEntry.AddAndGetIndex<ArrayList, object>(base.J, new TokenBuilder(armor.GetHeaderName(i), armor.GetHeaderValue(i)), '(', 56);
				}
				this.LogVerbose("Finished reading message headers");
			}
			// In Auto mode recursion turns on only when a header value contains the text "PGP
			// Command Line"; the first such header ends the scan.
			if (this.state.Depth == RecursiveAuto)
			{
				base.l = false;
				int count = armor.GetHeaderCount();
				for (int i = 0; i < count; i++)
				{
					ByteBuffer2 header = new ByteBuffer2();
					header.i(armor.GetHeaderValue(i));
					if (header.jS("PGP Command Line") >= 0)
					{
						base.l = true;
						this.LogVerbose("Found special version header, will recursive decode the message.");
						break;
					}
				}
			}
			if (!detached)
			{
				if (armor.GetBlockType() != 99)
				{
					this.LogVerbose("Message is ASCII armored, starting to decode");
					// Block type 6 is clear-signed text and is handled entirely by
					// VerifyClearSignedStream; block type 5 alone, with no detached data, carries
					// no message and throws 119.
					if (armor.GetBlockType() == 6)
					{
						clearSigned = true;
						this.VerifyClearSignedStream(armor);
					}
					else
					{
						if (armor.GetBlockType() == 5)
						{
							throw new PgpException(119, "No signed message.");
						}
					}
				}
			}
			if (!detached && !clearSigned)
			{
				SessionState session = new SessionState();
				this.LogInfo("Starting to read packets");
				// inspectOnly is true only for OperationInspect, decrypt for Decrypt and
				// DecryptAndVerify, verify for Verify and DecryptAndVerify; a fresh SessionState
				// collects the hashes for this message.
				this.ReadPackets(armor, base.z == OperationInspect, base.z == OperationDecrypt || base.z == OperationDecryptAndVerify, base.z == OperationVerify || base.z == OperationDecryptAndVerify, session);
				this.LogInfo("Finished reading packets");
			}
		}

		/// <summary>
		/// Streaming state machine. Each pass decodes one packet from source and appends it to
		/// packets, so the list keeps every packet read so far and DecryptStreaming can look back
		/// at earlier session key packets. The first packet of a part sets kind; the same method
		/// recurses into compressed, encrypted and optionally literal contents, sharing session.
		/// Signatures before the literal are queued with a hash, one-pass packets raise
		/// session.Index, and each closing signature lowers it.
		/// </summary>
		private void ReadPackets(IHashSource source, bool inspectOnly, bool decrypt, bool verify, SessionState session)
		{
			int kind = PacketKindNone;
			NamespaceList packets = new NamespaceList();
			NamespaceList pendingSignatures = new NamespaceList();
			// Literal data is copied and hashed in chunks of 131072 bytes (128 KiB).
			byte[] buffer = new byte[131072];
			while (true)
			{
				int start = packets.ItemCount();
				this.LogVerbose("Reading next packet");
				ValueSerializer.DecodeStream(source, packets);
				// No new item in the list means the source is exhausted.
				if (packets.ItemCount() <= start)
				{
					this.LogVerbose("No more packets");
					break;
				}
				Packet packet = (Packet)packets.GetItemAt(start);
				this.LogPacket(packet);
				// kind is chosen once per part; a marker packet (tag 10) leaves it at None so the
				// next packet chooses, and any unlisted first tag throws 123.
				if (kind == PacketKindNone)
				{
					if (packet.GetTag2() == 1 || packet.GetTag2() == 3 || packet.GetTag2() == 9 || packet.GetTag2() == 18)
					{
						kind = PacketKindEncrypted;
						this.LogInfo("Found encrypted packet");
					}
					else if (packet.GetTag2() == 2)
					{
						kind = PacketKindSigned;
						this.LogInfo("Found signed packet");
					}
					else if (packet.GetTag2() == 4)
					{
						kind = PacketKindOnePass;
						this.LogInfo("Found one-pass signature packet");
					}
					else if (packet.GetTag2() == 8)
					{
						kind = PacketKindCompressed;
						this.LogInfo("Found compressed packet");
					}
					else if (packet.GetTag2() == 11)
					{
						kind = PacketKindLiteral;
						this.LogInfo("Found literal packet");
					}
					else if (packet.GetTag2() == 10)
					{
						this.LogInfo("Skip marker packet");
					}
					else
					{
						throw new PgpException(123, "Unknown PGP message type");
					}
				}
				switch (kind)
				{
				case PacketKindEncrypted:
				{
					ByteBuffer2 keyId = new ByteBuffer2();
					if (packet.GetTag2() == 1)
					{
						PublicKeyEncryptedSessionKeyPacket keyPacket = (PublicKeyEncryptedSessionKeyPacket)packet;
						keyId.K();
						CryptoHelper.Dk(keyPacket.GetNetVersion(), 8, keyId);
						// A public-key session key packet (tag 1) is only reported here; its key
						// is used later by DecryptStreaming when the data packet arrives.
						this.NotifyRecipient(keyId.Q(), CryptoHelper.qE(keyPacket.GetPublicKeyAlgorithm()));
					}
					else if (packet.GetTag2() == 9 || packet.GetTag2() == 18)
					{
						if (inspectOnly)
						{
							// Inspection stops at the first encrypted data packet, after the
							// recipients before it have been reported.
							return;
						}
						// Tags 9 and 18 are the encrypted data; DecryptStreaming finds the session
						// key among the packets read so far and reads the decrypted contents with
						// the same session.
						this.DecryptStreaming(packet, packets, inspectOnly, decrypt, verify, session);
					}
					break;
				}
				case PacketKindSigned:
				case PacketKindLiteral:
					if (packet.GetTag2() == 11)
					{
						this.LogInfo("Starting to output message");
						LiteralDataPacket literal = (LiteralDataPacket)packet;
						// With recursion on, the literal's contents are first read as a nested PGP
						// message; on any exception the literal is rewound and output as plain
						// data. After a successful nested decode the read loop below still runs on
						// the same literal.
						if (base.l)
						{
							try
							{
								this.LogInfo("trying to recursive decode.");
								SessionState nested = new SessionState();
								this.ReadPackets(literal, inspectOnly, decrypt, verify, nested);
							}
							catch (Exception)
							{
								this.LogInfo("Rrecursive decode fail, rolling back.");
								((BufferedPacket)literal).Rewind();
							}
						}
						try
						{
							int read;
							// Reads until Read returns a negative count; a count of 0 writes
							// nothing and the loop goes on.
							do
							{
								read = literal.Read(buffer, 131072);
								if (read > 0)
								{
									if (verify)
									{
										// When no signature or one-pass packet came first, one
										// hash for each of the seven SignatureTypes entries is
										// created, so a signature that appears after the data can
										// still find a matching hash in VerifyWithHashList.
										if (session.Storage.ItemCount() <= 0)
										{
											for (int i = 0; i < 7; i++)
											{
												session.Options2.b(PgpConstants.SignatureTypes[i]);
												HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V((int)PgpConstants.SignatureTypes[i]);
												DavLockEntry.AddAndGetIndex<ArrayList, object>(session.Storage, hash, 'Ɍ', 604);
											}
										}
										try
										{
											for (int i = 0; i < session.Storage.ItemCount(); i++)
											{
												HashAlgorithm hash = (HashAlgorithm)session.Storage.GetItemAt(i);
												CryptoHelper.Y(hash, buffer, 0, read);
											}
										}
										catch (CryptographicException ex)
										{
											throw new PgpException(ex);
										}
									}
									// Data is written whether or not it is being verified, so a
									// failing signature throws only after the output has been
									// written.
									this.state.Right.WriteRange(buffer, 0, read);
								}
							}
							while (read >= 0);
						}
						catch (IOException ex)
						{
							throw new PgpException(ex, 116, "Error writing data.");
						}
						// Stores the name taken from the literal packet into outputFileName, where
						// the Filename config entry can read it.
						this.outputFileName.i(literal.GetOsMajor());
						this.LogInfo("Finished outputting message");
						// Signatures that came before the literal are checked here against the
						// hashes of the data just written.
						for (int i = 0; i < pendingSignatures.ItemCount(); i++)
						{
							this.LogInfo("Starting to verify message");
							SignaturePacket signature = (SignaturePacket)pendingSignatures.GetItemAt(i);
							this.VerifyWithHashList(signature, session.Options2, session.Storage);
							this.LogInfo("Finished verifying message");
							HashWriter.ClearArrayList<ArrayList>(pendingSignatures, 540, 639);
						}
					}
					else
					{
						if (packet.GetTag2() == 2)
						{
							if (!verify)
							{
								// Without the verify flag a signature is reported as error 119
								// through LogError and decoding continues.
								this.LogError(119, "A signature was detected, but not verified.");
							}
							else
							{
								// With no one-pass packet open, the signature precedes the data,
								// so it is queued and its hash is registered; otherwise it closes
								// the most recent one-pass packet and is checked now against the
								// hashes gathered so far.
								if (session.Index <= 0)
								{
									SignaturePacket signature = (SignaturePacket)packet;
									int hashId = signature.HashAlgorithm();
									DavLockEntry.AddAndGetIndex<ArrayList, object>(pendingSignatures, packet, 'ƚ', 394);
									// session.Options2 holds the hash ids in the same order as
									// session.Storage holds the hash objects; VerifyWithHashList
									// depends on that pairing by index.
									session.Options2.b((byte)(hashId & 255));
									HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V(hashId);
									DavLockEntry.AddAndGetIndex<ArrayList, object>(session.Storage, hash, 'Ξ', 910);
								}
								else
								{
									this.LogInfo("Starting to verify message");
									session.Index--;
									SignaturePacket signature = (SignaturePacket)packet;
									this.VerifyWithHashList(signature, session.Options2, session.Storage);
									this.LogInfo("Finished verifying message");
								}
							}
						}
					}
					break;
				case PacketKindCompressed:
					if (packet.GetTag2() == 8)
					{
						this.LogInfo("Starting to decompress message");
						// The compressed packet becomes the source of a nested read that shares
						// the session; kind stays Compressed, so only further tag 8 packets are
						// handled.
						this.ReadPackets((CompressedPacket)packet, inspectOnly, decrypt, verify, session);
						this.LogInfo("Finished decompressing message");
					}
					break;
				case PacketKindOnePass:
				{
					this.LogInfo("Found One-pass signature, starting to compute hash");
					if (verify)
					{
						// Each one-pass packet opens one pending signature and registers the hash
						// named by onePass.GetTag2(); kind goes back to None so the next packet,
						// another one-pass, a literal or a compressed packet, is classified again.
						session.Index++;
						OnePassSignaturePacket onePass = (OnePassSignaturePacket)packet;
						session.Options2.b((byte)(onePass.GetTag2() & 255));
						HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V(onePass.GetTag2());
						DavLockEntry.AddAndGetIndex<ArrayList, object>(session.Storage, hash, ',', 60);
					}
					kind = PacketKindNone;
					break;
				}
				}
			}
			// One-pass packets without a closing signature, or queued signatures never checked,
			// make the structure invalid (134).
			if (session.Index > 0 || pendingSignatures.ItemCount() > 0)
			{
				throw new PgpException(134, "Unsupported signature structure.");
			}
		}

		/// <summary>
		/// Finds the session key in two passes over every packet read so far: first exact key id
		/// matches and passphrase packets, then wildcard key matches only if nothing was found. The
		/// cipher must pass CryptoHelper.DB against the first eight CipherAlgorithms entries. The
		/// encrypted packet is then set up with the key and read as a nested source.
		/// </summary>
		private void DecryptStreaming(Packet encrypted, NamespaceList packets, bool inspectOnly, bool decrypt, bool verify, SessionState session)
		{
			ByteBuffer2 keyId = new ByteBuffer2();
			ByteBuffer2 sessionKey = new ByteBuffer2();
			byte algorithm = 0;
			// Each loop stops at the first session key found, so later key packets are ignored.
			for (int i = 0; sessionKey.S() <= 0 && i < packets.ItemCount(); i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 1)
				{
					PublicKeyEncryptedSessionKeyPacket keyPacket = (PublicKeyEncryptedSessionKeyPacket)packet;
					keyId.K();
					CryptoHelper.Dk(keyPacket.GetNetVersion(), 8, keyId);
					IPgpKey key = this.FindDecryptionKey(keyId.Q(), false);
					if (key != null)
					{
						key.aG(this);
						key.aC(keyPacket);
						sessionKey.X(keyPacket.GetEncryptedSessionKey(), keyPacket.IsSubpacketType());
						algorithm = keyPacket.MarkIdle();
					}
				}
				else
				{
					if (packet.GetTag2() == 3)
					{
						// A passphrase packet (tag 3) is used only when CryptoHelper.qr returns
						// false for the passphrase.
						if (!CryptoHelper.qr(this.GetPassphrase()))
						{
							SymmetricKeyPacket symmetricPacket = (SymmetricKeyPacket)packet;
							symmetricPacket.DecryptSessionKey(this.GetPassphrase(), sessionKey);
							algorithm = symmetricPacket.GetTag();
						}
					}
				}
			}
			this.LogInfo("Symmetric algorithm is: " + CryptoHelper.qA(algorithm));
			// The wildcard pass runs only when the exact pass found no key, so an exact match in
			// any packet wins over a wildcard match in an earlier one.
			for (int i = 0; sessionKey.S() <= 0 && i < packets.ItemCount(); i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 1)
				{
					PublicKeyEncryptedSessionKeyPacket keyPacket = (PublicKeyEncryptedSessionKeyPacket)packet;
					keyId.K();
					CryptoHelper.Dk(keyPacket.GetNetVersion(), 8, keyId);
					IPgpKey key = this.FindDecryptionKey(keyId.Q(), true);
					if (key != null)
					{
						key.aG(this);
						key.aC(keyPacket);
						sessionKey.X(keyPacket.GetEncryptedSessionKey(), keyPacket.IsSubpacketType());
						algorithm = keyPacket.MarkIdle();
					}
				}
			}
			if (sessionKey.S() <= 0)
			{
				throw new PgpException(130, "The required decryption key was not specified.");
			}
			if (!CryptoHelper.DB(PgpConstants.CipherAlgorithms, 8, algorithm))
			{
				ByteBuffer2 message = new ByteBuffer2();
				message.i("Unsupported symmetric algorithm: ");
				message.O(CryptoHelper.qA(algorithm));
				message.O(".");
				throw new PgpException(125, message.Q());
			}
			this.LogVerbose("Decrypted packets:");
			if (encrypted.GetTag2() == 9)
			{
				EncryptedDataPacket dataPacket = (EncryptedDataPacket)encrypted;
				dataPacket.VerifyHeader(sessionKey.j(), sessionKey.S(), algorithm);
				this.ReadPackets(dataPacket, inspectOnly, decrypt, verify, session);
			}
			else
			{
				if (encrypted.GetTag2() == 18)
				{
					EncryptedIntegrityPacket integrityPacket = (EncryptedIntegrityPacket)encrypted;
					integrityPacket.ReadHeader(sessionKey.j(), sessionKey.S(), (int)algorithm);
					this.ReadPackets(integrityPacket, inspectOnly, decrypt, verify, session);
					// HasSink is called only after the nested read has consumed all of the
					// packet's contents.
					integrityPacket.HasSink();
				}
			}
		}

		/// <summary>
		/// Verifies clear-signed text while copying it to the output. Hash ids and hash objects
		/// come from the armor's hash names, or from all seven defaults when none are given, kept
		/// in two lists paired by index. The text is canonicalized chunk by chunk, with a partial
		/// line carried in pending, and hashed; the signature block is then read, decoded and each
		/// signature checked.
		/// </summary>
		private void VerifyClearSignedStream(ArmoredStream armor)
		{
			ByteBuffer2 message = new ByteBuffer2();
			ByteBuffer2 hashNames = new ByteBuffer2();
			hashNames.i(armor.GetHashNames());
			NamespaceList hashes = new NamespaceList();
			ByteBuffer2 hashIds = new ByteBuffer2();
			if (hashNames.S() > 0)
			{
				int end = 0;
				int start = 0;
				ByteBuffer2 name = new ByteBuffer2();
				// Splits the comma-separated names; for "SHA256,SHA1" the first pass takes
				// characters 0 to 6 and the second, finding no comma, runs to the end, so end
				// becomes 12 and the loop stops at 12 > 11.
				do
				{
					start = end;
					end = hashNames.z(",", start);
					// No comma left means the last name runs to the end of the string.
					end = ((end < 0) ? hashNames.S() : end);
					name.V(hashNames.jd(start), end - start);
					name.f();
					hashIds.b(CryptoHelper.qy(name.Q()));
					HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V((int)CryptoHelper.qy(name.Q()));
					DavLockEntry.AddAndGetIndex<ArrayList, object>(hashes, hash, 'Ɲ', 397);
					end++;
				}
				while (end <= hashNames.S());
			}
			else
			{
				for (int i = 0; i < 7; i++)
				{
					hashIds.b(PgpConstants.SignatureTypes[i]);
					HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V((int)PgpConstants.SignatureTypes[i]);
					DavLockEntry.AddAndGetIndex<ArrayList, object>(hashes, hash, 'Ǭ', 508);
				}
			}
			byte[] buffer = new byte[131072];
			ByteBuffer2 canonical = new ByteBuffer2();
			ByteBuffer2 pending = new ByteBuffer2();
			int read = 0;
			do
			{
				try
				{
					read = armor.ReadBytes(buffer, 131072, true);
					if (read <= 0)
					{
						ByteBuffer2 trailing = new ByteBuffer2();
						// At the end of the text the partial line left in pending is finished into
						// trailing, and it is hashed only if anything remains.
						CryptoHelper.X(pending, trailing);
						if (trailing.S() > 0)
						{
							for (int i = 0; i < hashes.ItemCount(); i++)
							{
								CryptoHelper.Dx((HashAlgorithm)hashes.GetItemAt(i), trailing.j(), trailing.S());
							}
						}
					}
					else
					{
						canonical.K();
						CryptoHelper.h(buffer, read, false, canonical, pending);
						for (int i = 0; i < hashes.ItemCount(); i++)
						{
							HashAlgorithm hash = (HashAlgorithm)hashes.GetItemAt(i);
							CryptoHelper.Y(hash, canonical.j(), 0, canonical.S());
						}
						// The output receives the text as read; only the hashes see the canonical
						// form.
						this.state.Right.WriteRange(buffer, 0, read);
					}
				}
				catch (IOException ex)
				{
					throw new PgpException(ex, 116, "Error writing data.");
				}
				catch (CryptographicException ex)
				{
					throw new PgpException(ex);
				}
			}
			while (read >= 0);
			ByteBuffer2 signatureData = new ByteBuffer2();
			do
			{
				// The second read, with false, collects the bytes of the signature block that
				// follows the text.
				read = armor.ReadBytes(buffer, 131072, false);
				if (read > 0)
				{
					signatureData.f(buffer, read);
				}
			}
			while (read >= 0);
			NamespaceList packets = new NamespaceList();
			ValueSerializer.DecodeAll(packets, signatureData.j(), signatureData.S());
			message.i("Packets in clear signature: count = ");
			message.S(packets.ItemCount());
			this.LogVerbose(message.Q());
			this.LogPackets(packets);
			for (int i = 0; i < packets.ItemCount(); i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 2)
				{
					SignaturePacket signature = (SignaturePacket)packet;
					this.VerifyWithHashList(signature, hashIds, hashes);
				}
			}
		}

		/// <summary>
		/// Reports the signature to the handler, looks up the key by id in verificationKeys and
		/// lets key.l check it against the hash. With requireValidSignature set, an unverified
		/// result throws before NotifySignatureResult is called; otherwise every result is
		/// reported.
		/// </summary>
		private void VerifySignature(SignaturePacket signature, HashAlgorithm hash)
		{
			ByteBuffer2 keyId = new ByteBuffer2();
			CryptoHelper.Dk(signature.GetNetVersion(), 8, keyId);
			this.NotifySignature(keyId.Q(), CryptoHelper.qc(signature.HashAlgorithm()), CryptoHelper.qE(signature.GetTag()));
			int result = SignatureKeyMissing;
			IPgpKey key = this.FindVerificationKey(keyId.Q());
			if (key != null)
			{
				bool verified = key.l(signature, keyId.Q(), hash);
				result = verified ? SignatureVerified : SignatureInvalid;
			}
			if (this.requireValidSignature)
			{
				if (result == SignatureKeyMissing)
				{
					throw new PgpException(114, "The required signer key could not be found.");
				}
				if (result == SignatureInvalid)
				{
					throw new PgpException(119, "The signature could not be verified.");
				}
			}
			this.NotifySignatureResult(keyId.Q(), result);
		}

		/// <summary>
		/// Decodes the signature packets, makes one hash per signature packet in order, streams the
		/// whole input through all of them while copying it to the output, and then pairs the
		/// hashes with the signatures again in the same order.
		/// </summary>
		private void VerifyDetached(byte[] data, int length)
		{
			NamespaceList packets = new NamespaceList();
			ByteBuffer2 message = new ByteBuffer2();
			ValueSerializer.DecodeAll(packets, data, length);
			message.i("Packets in detached signature: count = ");
			message.S(packets.ItemCount());
			this.LogVerbose(message.Q());
			this.LogPackets(packets);
			NamespaceList hashes = new NamespaceList();
			for (int i = 0; i < packets.ItemCount(); i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 2)
				{
					SignaturePacket signature = (SignaturePacket)packet;
					HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V(signature.HashAlgorithm());
					DavLockEntry.AddAndGetIndex<ArrayList, object>(hashes, hash, 'ɏ', 607);
				}
			}
			try
			{
				byte[] buffer = new byte[131072];
				bool any = false;
				int read;
				while ((read = this.state.Left.Read(buffer)) > 0)
				{
					if (!any)
					{
						any = true;
					}
					for (int i = 0; i < hashes.ItemCount(); i++)
					{
						HashAlgorithm hash = (HashAlgorithm)hashes.GetItemAt(i);
						CryptoHelper.Y(hash, buffer, 0, read);
					}
					this.state.Right.WriteRange(buffer, 0, read);
					this.ReportWritten((long)read);
				}
				// With no input data at all this throws 141 unless AllowEmptyInput is set.
				if (!this.allowEmptyInput && !any)
				{
					throw new PgpException(141, CryptoHelper.qW(141));
				}
			}
			catch (IOException ex)
			{
				throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 286, 295));
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			int hashIndex = 0;
			for (int i = 0; i < packets.ItemCount(); i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 2)
				{
					SignaturePacket signature = (SignaturePacket)packet;
					// hashIndex advances only on signature packets, matching the filter in the
					// first loop, so each signature gets the hash of its own algorithm.
					HashAlgorithm hash = (HashAlgorithm)hashes.GetItemAt(hashIndex++);
					this.VerifySignature(signature, hash);
				}
			}
		}

		/// <summary>
		/// Reads the whole input, or the detached signature, into one buffer, removes the armor if
		/// present and copies its headers into base.J. Clear-signed text and armored signature-only
		/// data are handled and the method returns; everything else is decoded into a packet list
		/// for ProcessPackets.
		/// </summary>
		private void DecodeInMemory()
		{
			ByteBuffer2 data = new ByteBuffer2();
			bool detached = false;
			if (this.state.Root != null && this.state.Root.S() > 0 && (base.z == OperationVerify || base.z == OperationDecryptAndVerify))
			{
				detached = true;
				this.LogInfo("Detached signature specified, starting to verify detached signature");
				if (CryptoHelper.qP(this.state.Root.Q()))
				{
					ByteBuffer2 message = new ByteBuffer2();
					message.i("Read deatched signature data from: \"");
					message.m(this.state.Root.Q(), this.state.Root.S());
					message.O("\"");
					this.LogInfo(message.Q());
					message.K();
					CryptoHelper.S(this.state.Root.Q(), message);
					this.state.Root.jX(message);
				}
				data.jX(this.state.Root);
				this.state.Root.K();
			}
			else
			{
				PgpProcessor.ReadAll(this.state.Left, data);
				if (!this.allowEmptyInput && data.S() <= 0)
				{
					throw new PgpException(141, CryptoHelper.qW(141));
				}
			}
			// With AllowEmptyInput set and no data, the method returns without output or error.
			if (data.S() <= 0)
			{
				return;
			}
			HashWriter.ClearArrayList<ArrayList>(base.J, 402, 497);
			if (CryptoHelper.X(data.j()[0]))
			{
				ArmoredStream armor = new ArmoredStream();
				this.LogInfo("Message is ASCII armored, starting to decode ASCII armor");
				armor.ParseLines(data, false);
				// From here on data holds the decoded binary packets instead of the armored text.
				data.X(armor.GetOutputBytes(), armor.GetOutputLength());
				for (int i = 0; i < armor.GetHeaderCount(); i++)
				{
					DavLockEntry.AddAndGetIndex<ArrayList, object>(base.J, new TokenBuilder(armor.GetHeaderName(i), armor.GetHeaderValue(i)), 'V', 70);
				}
				if (armor.GetBlockType() == 6)
				{
					this.VerifyClearSigned(armor.GetText(), armor.GetOutputBytes(), armor.GetOutputLength());
					return;
				}
				if (armor.GetBlockType() == 5)
				{
					if (detached)
					{
						// Block type 5 is accepted only as a detached signature; as a normal
						// message it has no content and throws 119.
						this.VerifyDetached(armor.GetOutputBytes(), armor.GetOutputLength());
					}
					else
					{
						throw new PgpException(119, "Not a signed message.");
					}
					return;
				}
				if (this.state.Depth == RecursiveAuto)
				{
					base.l = false;
					int count = armor.GetHeaderCount();
					for (int i = 0; i < count; i++)
					{
						ByteBuffer2 header = new ByteBuffer2();
						header.i(armor.GetHeaderValue(i));
						if (header.jS("PGP Command Line") >= 0)
						{
							base.l = true;
							this.LogVerbose("Found special Version header, will recursive decode the message.");
							break;
						}
					}
				}
			}
			else
			{
				if (detached)
				{
					this.VerifyDetached(data.j(), data.S());
				}
			}
			NamespaceList packets = new NamespaceList();
			ValueSerializer.DecodeAll(packets, data.j(), data.S());
			this.LogInfo("Starting to decode packets");
			this.LogPackets(packets);
			this.ProcessPackets(packets, base.z == OperationInspect, base.z == OperationDecrypt || base.z == OperationDecryptAndVerify, base.z == OperationVerify || base.z == OperationDecryptAndVerify);
			this.LogInfo("Finished decoding packets");
		}

		/// <summary>
		/// List-based state machine that rewrites packets in place: encrypted groups and compressed
		/// packets are replaced by their decoded packets, and verified one-pass and signature
		/// packets are removed. After each replacement i is stepped back one so the packet now at
		/// that index is read again in state None.
		/// </summary>
		private void ProcessPackets(NamespaceList packets, bool inspectOnly, bool decrypt, bool verify)
		{
			if (packets == null || packets.ItemCount() <= 0)
			{
				return;
			}
			int kind = PacketKindNone;
			int start = 0;
			ByteBuffer2 message = new ByteBuffer2();
			// The loop runs one past the end with packet null, so an encrypted group that ends the
			// list is still decrypted.
			for (int i = 0; i <= packets.ItemCount(); i++)
			{
				Packet packet = (i < packets.ItemCount()) ? (Packet)packets.GetItemAt(i) : null;
				switch (kind)
				{
				case PacketKindNone:
					if (packet == null)
					{
						return;
					}
					if (packet.GetTag2() == 1 || packet.GetTag2() == 3 || packet.GetTag2() == 9 || packet.GetTag2() == 18)
					{
						kind = PacketKindEncrypted;
						this.LogInfo("Found encrypted packet");
					}
					else if (packet.GetTag2() == 2 || packet.GetTag2() == 4)
					{
						kind = PacketKindSigned;
						this.LogInfo("Found signed packet");
					}
					else if (packet.GetTag2() == 8)
					{
						kind = PacketKindCompressed;
						this.LogInfo("Found compressed packet");
					}
					else if (packet.GetTag2() == 11)
					{
						kind = PacketKindLiteral;
						this.LogInfo("Found literal packet");
					}
					else if (packet.GetTag2() == 10)
					{
						this.LogInfo("Skip marker packet");
					}
					else
					{
						throw new PgpException(123, "Unknown PGP message type");
					}
					// start marks the group's first packet, and stepping i back makes the same
					// packet be handled again in the new state.
					if (kind != PacketKindNone)
					{
						start = i;
						i--;
					}
					break;
				case PacketKindEncrypted:
					// An encrypted group is the run of tags 1, 3, 9 and 18; it ends at the first
					// other packet or at the null entry past the end.
					if (!(packet != null && (packet.GetTag2() == 1 || packet.GetTag2() == 3 || packet.GetTag2() == 9 || packet.GetTag2() == 18)))
					{
						// For OperationVerify neither flag is set, so the group stays in the list
						// undecoded; inspectOnly gets recipients reported and the group removed
						// with nothing put in its place.
						if (inspectOnly || decrypt)
						{
							NamespaceList decrypted = new NamespaceList();
							this.LogInfo("Starting to decrypt message");
							this.DecryptPackets(packets, start, i, inspectOnly, decrypted);
							// Example: with start 0 and i 3, three removals at index 0 bring i to
							// 0, the decrypted packets go in at 0 onwards, and the i-- below makes
							// the next pass read index 0.
							while (i > start)
							{
								packets.RemoveAtIndex(start);
								i--;
							}
							for (int j = 0; j < decrypted.ItemCount(); j++)
							{
								packets.InsertItem(decrypted.GetItemAt(j), i + j);
							}
							this.LogInfo("Finished decrypting message");
						}
						kind = PacketKindNone;
						i--;
					}
					break;
				case PacketKindSigned:
					if (packet != null)
					{
						this.LogInfo("Starting to verify message");
						if (packet.GetTag2() == 4)
						{
							if (verify)
							{
								// Finds the signature that closes this one-pass packet by depth
								// counting: for tags 4, 4, 11, 2, 2 the depth goes 1, 2, 2, 1, 0,
								// so j stops on the last signature, the one paired with the
								// outermost one-pass packet.
								LiteralDataPacket literal = null;
								int depth = 0;
								int j;
								for (j = i; j < packets.ItemCount(); j++)
								{
									Packet candidate = (Packet)packets.GetItemAt(j);
									if (candidate.GetTag2() == 4)
									{
										depth++;
									}
									else if (candidate.GetTag2() == 11)
									{
										literal = (LiteralDataPacket)candidate;
									}
									else if (candidate.GetTag2() == 2)
									{
										depth--;
										if (depth == 0)
										{
											break;
										}
									}
								}
								// Without a literal, or without a closing signature before the
								// end, the structure is rejected with 134.
								if (literal == null || j >= packets.ItemCount())
								{
									throw new PgpException(134, "Unsupported signature structure.");
								}
								this.VerifyLiteral((SignaturePacket)packets.GetItemAt(j), literal);
								// j is removed before i because j is larger, so removing it leaves
								// index i unchanged.
								packets.RemoveAtIndex(j);
								packets.RemoveAtIndex(i);
								kind = PacketKindNone;
								i--;
							}
						}
						else
						{
							if (packet.GetTag2() == 2)
							{
								if (verify)
								{
									// A signature is checked here only when a literal follows it
									// directly; it is then removed so the literal moves to index i
									// and is read next. Otherwise kind stays Signed and the
									// following packets are seen in that state.
									if (i + 1 < packets.ItemCount())
									{
										Packet next = (Packet)packets.GetItemAt(i + 1);
										if (next.GetTag2() == 11)
										{
											LiteralDataPacket literal = (LiteralDataPacket)next;
											this.VerifyLiteral((SignaturePacket)packet, literal);
											packets.RemoveAtIndex(i);
											kind = PacketKindNone;
											i--;
										}
									}
								}
								else
								{
									this.LogError(119, "A signature was detected, but not verified.");
								}
							}
						}
						this.LogInfo("Finished verifying message");
					}
					break;
				case PacketKindCompressed:
					if (packet != null && packet.GetTag2() == 8)
					{
						NamespaceList inner = new NamespaceList();
						ByteBuffer2 decompressed = new ByteBuffer2();
						this.LogInfo("Starting to decompress message");
						((CompressedPacket)packet).Decompress(decompressed);
						ValueSerializer.DecodeAll(inner, decompressed.j(), decompressed.S());
						message.i("Decompressed packets: count = ");
						message.S(inner.ItemCount());
						this.LogVerbose(message.Q());
						this.LogPackets(inner);
						packets.RemoveAtIndex(i);
						for (int j = 0; j < inner.ItemCount(); j++)
						{
							packets.InsertItem(inner.GetItemAt(j), i + j);
						}
						kind = PacketKindNone;
						i--;
						this.LogInfo("Finished decompressing message");
					}
					break;
				case PacketKindLiteral:
					if (packet != null && packet.GetTag2() == 11)
					{
						this.LogInfo("Starting to output message");
						LiteralDataPacket literal = (LiteralDataPacket)packet;
						bool decodedRecursively = false;
						// With recursion on, the literal's bytes are first decoded as packets; on
						// success nothing of the literal is written, and any exception, including
						// one from a nested verification, falls back to writing the literal as it
						// is.
						if (base.l)
						{
							try
							{
								this.LogInfo("trying to recursive decode.");
								NamespaceList inner = new NamespaceList();
								ValueSerializer.DecodeAll(inner, literal.Process(), literal.MarkIdle());
								this.LogInfo("Starting to decode packets");
								this.LogPackets(packets);
								this.ProcessPackets(inner, inspectOnly, decrypt, verify);
								decodedRecursively = true;
							}
							catch (Exception)
							{
								this.LogInfo("Rrecursive decode finished.");
							}
						}
						if (!decodedRecursively)
						{
							try
							{
								this.state.Right.WriteRange(literal.Process(), 0, literal.MarkIdle());
							}
							catch (IOException ex)
							{
								throw new PgpException(ex, 116, "Error writing data.");
							}
							this.outputFileName.i(literal.GetOsMajor());
							this.LogInfo("Finished outputing message");
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Uses the first hash id whose value equals the signature's hash algorithm in the low 8
		/// bits, and takes the hash at the same index, so hashIds and hashes must line up.
		/// VerifySignature receives the object CryptoHelper.d returns for that hash rather than the
		/// list entry itself; no match throws 119.
		/// </summary>
		private void VerifyWithHashList(SignaturePacket signature, ByteBuffer2 hashIds, NamespaceList hashes)
		{
			for (int i = 0; i < hashIds.S(); i++)
			{
				if ((int)signature.HashAlgorithm() == ((int)hashIds.jL(i) & 255))
				{
					HashAlgorithm hash = (HashAlgorithm)hashes.GetItemAt(i);
					HashAlgorithm copy = (HashAlgorithm)CryptoHelper.d(hash);
					this.VerifySignature(signature, copy);
					return;
				}
			}
			throw new PgpException(119, "Cannot find hash value.");
		}

		/// <summary>
		/// Hashes the literal's bytes with a new hash of the signature's own algorithm and then
		/// checks the signature.
		/// </summary>
		private void VerifyLiteral(SignaturePacket signature, LiteralDataPacket literal)
		{
			HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V(signature.HashAlgorithm());
			try
			{
				CryptoHelper.Dx(hash, literal.Process(), literal.MarkIdle());
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			this.VerifySignature(signature, hash);
		}

		/// <summary>
		/// Writes the clear text, after CryptoHelper.j turns it into bytes, to the output, then
		/// builds a literal from its canonical form so each signature packet can be checked with
		/// VerifyLiteral.
		/// </summary>
		private void VerifyClearSigned(string clearText, byte[] data, int length)
		{
			ByteBuffer2 text = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			CryptoHelper.j(text, clearText);
			try
			{
				this.state.Right.WriteRange(text.j(), 0, text.S());
			}
			catch (IOException ex)
			{
				throw new PgpException(ex, 116, "Error writing data.");
			}
			NamespaceList packets = new NamespaceList();
			ValueSerializer.DecodeAll(packets, data, length);
			message.i("Packets in clear signature: count = ");
			message.S(packets.ItemCount());
			this.LogVerbose(message.Q());
			this.LogPackets(packets);
			ByteBuffer2 canonical = new ByteBuffer2();
			LiteralDataPacket literal = new LiteralDataPacket();
			CryptoHelper.X(text, canonical);
			literal.SetData(canonical.j(), canonical.S());
			literal.SetFormat(116);
			for (int i = 0; i < packets.ItemCount(); i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 2)
				{
					SignaturePacket signature = (SignaturePacket)packet;
					this.VerifyLiteral(signature, literal);
				}
			}
		}

		/// <summary>
		/// Works on the packets from start up to but not including end. Recipients are reported
		/// first; inspection returns after that. Otherwise the session key is found as in
		/// DecryptStreaming, and every encrypted data packet in the range is decrypted with it and
		/// decoded into decrypted.
		/// </summary>
		private void DecryptPackets(NamespaceList packets, int start, int end, bool skipDecrypt, NamespaceList decrypted)
		{
			ByteBuffer2 keyId = new ByteBuffer2();
			for (int i = start; i < end; i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 1)
				{
					PublicKeyEncryptedSessionKeyPacket keyPacket = (PublicKeyEncryptedSessionKeyPacket)packet;
					keyId.K();
					CryptoHelper.Dk(keyPacket.GetNetVersion(), 8, keyId);
					this.NotifyRecipient(keyId.Q(), CryptoHelper.qE(keyPacket.GetPublicKeyAlgorithm()));
				}
			}
			if (skipDecrypt)
			{
				return;
			}
			ByteBuffer2 sessionKey = new ByteBuffer2();
			byte algorithm = 0;
			// As in DecryptStreaming, exact matches and passphrase packets are tried before
			// wildcard key matches, and the first key found ends the search.
			for (int i = start; sessionKey.S() <= 0 && i < end; i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 1)
				{
					PublicKeyEncryptedSessionKeyPacket keyPacket = (PublicKeyEncryptedSessionKeyPacket)packet;
					keyId.K();
					CryptoHelper.Dk(keyPacket.GetNetVersion(), 8, keyId);
					IPgpKey key = this.FindDecryptionKey(keyId.Q(), false);
					if (key != null)
					{
						key.aG(this);
						key.aC(keyPacket);
						sessionKey.X(keyPacket.GetEncryptedSessionKey(), keyPacket.IsSubpacketType());
						algorithm = keyPacket.MarkIdle();
					}
				}
				else
				{
					if (packet.GetTag2() == 3)
					{
						if (!CryptoHelper.qr(this.GetPassphrase()))
						{
							SymmetricKeyPacket symmetricPacket = (SymmetricKeyPacket)packet;
							symmetricPacket.DecryptSessionKey(this.GetPassphrase(), sessionKey);
							algorithm = symmetricPacket.GetTag();
						}
					}
				}
			}
			this.LogInfo("Symmetric algorithm is: " + CryptoHelper.qA(algorithm));
			for (int i = start; sessionKey.S() <= 0 && i < end; i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 1)
				{
					PublicKeyEncryptedSessionKeyPacket keyPacket = (PublicKeyEncryptedSessionKeyPacket)packet;
					keyId.K();
					CryptoHelper.Dk(keyPacket.GetNetVersion(), 8, keyId);
					IPgpKey key = this.FindDecryptionKey(keyId.Q(), true);
					if (key != null)
					{
						key.aG(this);
						key.aC(keyPacket);
						sessionKey.X(keyPacket.GetEncryptedSessionKey(), keyPacket.IsSubpacketType());
						algorithm = keyPacket.MarkIdle();
					}
				}
			}
			if (sessionKey.S() <= 0)
			{
				throw new PgpException(130, "The required decryption key was not specified.");
			}
			if (!CryptoHelper.DB(PgpConstants.CipherAlgorithms, 8, algorithm))
			{
				ByteBuffer2 message = new ByteBuffer2();
				message.i("Unsupported symmetric algorithm: ");
				message.O(CryptoHelper.qA(algorithm));
				message.O(".");
				throw new PgpException(125, message.Q());
			}
			this.LogVerbose("Decrypted packets:");
			ByteBuffer2 plain = new ByteBuffer2();
			for (int i = start; i < end; i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				plain.K();
				if (packet.GetTag2() == 9)
				{
					EncryptedDataPacket dataPacket = (EncryptedDataPacket)packet;
					dataPacket.DecryptInto(sessionKey.j(), sessionKey.S(), (int)algorithm, plain);
				}
				else
				{
					if (packet.GetTag2() == 18)
					{
						EncryptedIntegrityPacket integrityPacket = (EncryptedIntegrityPacket)packet;
						integrityPacket.ReadHeader(sessionKey.j(), sessionKey.S(), (int)algorithm, plain);
						integrityPacket.HasSink();
					}
				}
				// A packet in the range that yields no plaintext, such as a key packet, adds
				// nothing to decrypted.
				if (plain.S() > 0)
				{
					ValueSerializer.DecodeAll(decrypted, plain.j(), plain.S());
				}
			}
			this.LogPackets(decrypted);
		}

		/// <summary>
		/// Builds a chain of writers around the output: armor, then the encrypted packet, then the
		/// compressed packet, each writing into the one before it, with the literal at the end.
		/// Session key packets go into the armor before encryption starts, one-pass packets precede
		/// the literal, and the signature packets follow it.
		/// </summary>
		private void EncodeStreaming()
		{
			bool sign = base.z == OperationSign || base.z == OperationSignAndEncrypt;
			if (sign && this.detachedFlag)
			{
				// The clear-sign path does its own armoring, so encryption and compression are not
				// applied.
				this.LogInfo("Clear signature selected, encryption and compression will be ignored");
				this.ClearSignStreaming();
				return;
			}
			if (sign && this.state.Ready)
			{
				// A detached signature goes through EncodeInMemory, where SignDetached produces
				// it.
				this.EncodeInMemory();
				return;
			}
			ArmoredStream armor = new ArmoredStream();
			this.CopyHeaders(armor);
			armor.SetWrapHeaders(this.state.Strict);
			// The armor is always the base writer; block type 0 gives armored output, and 99 is
			// the block type the decoders treat as not armored.
			armor.SetBlockType(this.IsArmored() ? 0 : 99);
			armor.BeginWrite(this.state.Right);
			bool compress = CryptoHelper.qK(this.GetCompressionName()) != 0;
			bool encrypt = base.z == OperationEncrypt || base.z == OperationSignAndEncrypt;
			if (encrypt && CryptoHelper.ql(this.GetSymmetricAlgorithm()) == 0)
			{
				encrypt = false;
			}
			IBufferWriter writer = armor;
			ByteBuffer2 message = new ByteBuffer2();
			EncryptedDataPacket dataPacket = new EncryptedDataPacket();
			EncryptedIntegrityPacket integrityPacket = new EncryptedIntegrityPacket();
			CompressedPacket compressed = new CompressedPacket();
			if (encrypt)
			{
				message.i("Starting to encrypt, encryption algorithm is ");
				message.O(this.GetSymmetricName());
				this.LogInfo(message.Q());
				// base.j picks the integrity-protected packet; WriteSessionKeys casts to the
				// matching type using the same flag.
				if (base.j)
				{
					integrityPacket.SetSink(writer);
					this.WriteSessionKeys(writer, integrityPacket);
					writer = integrityPacket;
				}
				else
				{
					dataPacket.SetSink(writer);
					this.WriteSessionKeys(writer, dataPacket);
					writer = dataPacket;
				}
			}
			if (compress)
			{
				message.i("Starting to compress, compression algorithm is ");
				message.O(this.GetCompressionName());
				this.LogInfo(message.Q());
				compressed.SetSink(writer);
				compressed.SetLevel(this.compressionLevel);
				compressed.SetAlgorithm(CryptoHelper.qK(this.GetCompressionName()));
				this.LogPacket(compressed);
				writer = compressed;
			}
			NamespaceList signingKeys = (NamespaceList)base.V;
			HashAlgorithm hash = null;
			if (sign)
			{
				message.i("Starting one pass signature, signing algorithm is ");
				message.O(this.GetSignatureHashName());
				this.LogInfo(message.Q());
				byte hashId = CryptoHelper.qy(this.GetSignatureHashName());
				// The hash must pass CryptoHelper.DB against the first seven SignatureTypes
				// entries, otherwise 126.
				if (!CryptoHelper.DB(PgpConstants.SignatureTypes, 7, hashId))
				{
					ByteBuffer2 error = new ByteBuffer2();
					error.i("Unsupported signing algorithm: ");
					error.O(this.GetSignatureHashName());
					error.O(".");
					throw new PgpException(126, error.Q());
				}
				ByteBuffer2 encoded = new ByteBuffer2();
				NamespaceList onePassPackets = new NamespaceList();
				hash = (HashAlgorithm)CryptoHelper.V((int)hashId);
				// One one-pass packet per usable signing key is written before the literal.
				this.AddSignaturePackets(hash, signingKeys, onePassPackets, true, false);
				this.LogPackets(onePassPackets);
				ValueSerializer.EncodeAll(onePassPackets, encoded);
				writer.Write(encoded.j(), encoded.S());
			}
			this.LogInfo("Starting to write PGPLiteralDataPacket");
			LiteralDataPacket literal = new LiteralDataPacket();
			// The literal's file name is the Filename setting, else one CryptoHelper.vu derives
			// from the input path into outputFileName, else none.
			if (this.outputFileName.S() > 0)
			{
				literal.AppendFileName(this.outputFileName.Q());
			}
			else
			{
				if (this.tempFileName.S() > 0)
				{
					CryptoHelper.vu(this.tempFileName.Q(), this.outputFileName);
					literal.AppendFileName(this.outputFileName.Q());
				}
			}
			literal.SetSink(writer);
			this.LogPacket(literal);
			int read = 0;
			byte[] buffer = new byte[131072];
			bool any = false;
			// Reads until ReadRange returns a negative count; each chunk goes into the literal
			// and, when signing, into the one shared hash.
			do
			{
				try
				{
					read = this.state.Left.ReadRange(buffer, 0, 131072);
				}
				catch (IOException ex)
				{
					throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 513, 568));
				}
				if (read > 0)
				{
					if (!any)
					{
						any = true;
					}
					literal.Write(buffer, read);
					if (sign)
					{
						try
						{
							CryptoHelper.Dx(hash, buffer, read);
						}
						catch (CryptographicException ex)
						{
							throw new PgpException(ex);
						}
					}
				}
				this.ReportWritten((long)read);
			}
			while (read >= 0);
			if (!this.allowEmptyInput && !any)
			{
				throw new PgpException(141, CryptoHelper.qW(141));
			}
			// The literal is finished before the signatures are written so they follow it inside
			// the same layer.
			literal.FinishWrite(false);
			this.LogInfo("Finished writing PGPLiteralDataPacket");
			if (sign)
			{
				message.i("Starting signing, signing algorithm is ");
				message.O(this.GetSignatureHashName());
				this.LogInfo(message.Q());
				ByteBuffer2 encoded = new ByteBuffer2();
				NamespaceList signaturePackets = new NamespaceList();
				// All keys sign the same hash; AddSignaturePackets gives each key the object
				// CryptoHelper.d returns for it.
				this.AddSignaturePackets(hash, signingKeys, signaturePackets, false, true);
				this.LogPackets(signaturePackets);
				ValueSerializer.EncodeAll(signaturePackets, encoded);
				writer.Write(encoded.j(), encoded.S());
				this.LogInfo("Finished signing");
			}
			writer.FinishWrite(true);
			if (compress)
			{
				this.LogInfo("Finished compressing data");
			}
			if (encrypt)
			{
				this.LogInfo("Finished encrypting data");
			}
		}

		/// <summary>
		/// Validates the cipher, builds the session key packets (one passphrase packet or one
		/// packet per recipient), writes them ahead of the encrypted data and then sets up the
		/// encrypted packet with the same key. The cast depends on base.j, so the caller must have
		/// built the packet type that matches it.
		/// </summary>
		private void WriteSessionKeys(IBufferWriter writer, BufferedPacket encryptedPacket)
		{
			byte algorithm = CryptoHelper.ql(this.GetSymmetricName());
			if (algorithm != 0)
			{
				if (!CryptoHelper.DB(PgpConstants.CipherAlgorithms, 8, algorithm))
				{
					ByteBuffer2 message = new ByteBuffer2();
					message.i("Unsupported symmetric algorithm: ");
					message.O(this.GetSymmetricName());
					message.O(".");
					throw new PgpException(125, message.Q());
				}
				ByteBuffer2 sessionKey = new ByteBuffer2();
				NamespaceList keyPackets = new NamespaceList();
				this.BuildSessionKeyPackets(keyPackets, sessionKey);
				this.LogPackets(keyPackets);
				ByteBuffer2 encoded = new ByteBuffer2();
				ValueSerializer.EncodeAll(keyPackets, encoded);
				writer.Write(encoded.j(), encoded.S());
				if (base.j)
				{
					EncryptedIntegrityPacket integrityPacket = (EncryptedIntegrityPacket)encryptedPacket;
					integrityPacket.SetupCipher(sessionKey.j(), sessionKey.S(), algorithm);
				}
				else
				{
					EncryptedDataPacket dataPacket = (EncryptedDataPacket)encryptedPacket;
					dataPacket.PrepareDecryption(sessionKey.j(), sessionKey.S(), algorithm);
				}
			}
		}

		/// <summary>
		/// Writes the input into a clear-signed armor block (type 6) with its hash name header. The
		/// raw bytes go to the armor, while the hash sees text converted by CryptoHelper.DA and
		/// canonicalized with a partial line carried in pending, finished at end of input. The
		/// signatures are appended as the last armor section.
		/// </summary>
		private void ClearSignStreaming()
		{
			byte hashId = CryptoHelper.qy(this.GetSignatureHashName());
			if (!CryptoHelper.DB(PgpConstants.SignatureTypes, 7, hashId))
			{
				ByteBuffer2 error = new ByteBuffer2();
				error.i("Unsupported signing algorithm: ");
				error.O(this.GetSignatureHashName());
				error.O(".");
				throw new PgpException(126, error.Q());
			}
			ArmoredStream armor = new ArmoredStream();
			this.CopyHeaders(armor);
			armor.SetBlockType(6);
			armor.AddHashName(this.GetSignatureHashName());
			HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V((int)hashId);
			armor.BeginWrite(this.state.Right);
			this.LogInfo("Starting to write message");
			int read = 0;
			byte[] buffer = new byte[131072];
			bool any = false;
			ByteBuffer2 canonical = new ByteBuffer2();
			ByteBuffer2 text = new ByteBuffer2();
			ByteBuffer2 pending = new ByteBuffer2();
			do
			{
				try
				{
					read = this.state.Left.ReadRange(buffer, 0, 131072);
				}
				catch (IOException ex)
				{
					throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 316, 261));
				}
				if (read > 0)
				{
					if (!any)
					{
						any = true;
					}
					armor.WriteBuffered(buffer, read, true);
					try
					{
						canonical.K();
						text.K();
						CryptoHelper.DA(buffer, read, text);
						CryptoHelper.h(text.j(), text.S(), false, canonical, pending);
						CryptoHelper.Dx(hash, canonical.j(), canonical.S());
					}
					catch (CryptographicException ex)
					{
						throw new PgpException(ex);
					}
				}
				else
				{
					ByteBuffer2 trailing = new ByteBuffer2();
					text.K();
					CryptoHelper.DA(pending.j(), pending.S(), text);
					CryptoHelper.X(text, trailing);
					if (trailing.S() > 0)
					{
						try
						{
							CryptoHelper.Dx(hash, trailing.j(), trailing.S());
						}
						catch (CryptographicException ex)
						{
							throw new PgpException(ex);
						}
					}
				}
				this.ReportWritten((long)read);
			}
			while (read >= 0);
			if (!this.allowEmptyInput && !any)
			{
				throw new PgpException(141, CryptoHelper.qW(141));
			}
			this.LogInfo("Finished writing message");
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Starting signing, signing algorithm is ");
			message.O(this.GetSignatureHashName());
			this.LogInfo(message.Q());
			NamespaceList signingKeys = (NamespaceList)base.V;
			NamespaceList signaturePackets = new NamespaceList();
			this.AddSignaturePackets(hash, signingKeys, signaturePackets, false, true);
			this.LogInfo("Finished signing");
			ByteBuffer2 encoded = new ByteBuffer2();
			ValueSerializer.EncodeAll(signaturePackets, encoded);
			armor.Write(encoded.j(), encoded.S());
			armor.FinishWrite(true);
		}

		/// <summary>
		/// Exactly one of addOnePass and addSignatures must be set; neither returns at once and
		/// both throw 508. Each usable key adds either a one-pass packet or a signature over its
		/// own copy of the hash; no usable key throws 120.
		/// </summary>
		private void AddSignaturePackets(HashAlgorithm hash, NamespaceList keys, NamespaceList packets, bool addOnePass, bool addSignatures)
		{
			if (!addOnePass && !addSignatures)
			{
				return;
			}
			if (addOnePass && addSignatures)
			{
				throw new PgpException(508, "Should not happen!");
			}
			byte hashId = CryptoHelper.qy(this.GetSignatureHashName());
			int count = 0;
			for (int i = 0; i < keys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)keys.GetItemAt(i);
				if (key.Ux())
				{
					count++;
					if (addOnePass)
					{
						// Before each new one-pass packet, those already in the list are marked
						// nested, so with keys A and B only the one-pass packet of B, the last,
						// stays unmarked.
						for (int j = 0; j < packets.ItemCount(); j++)
						{
							Packet packet = (Packet)packets.GetItemAt(j);
							if (packet.GetTag2() == 4)
							{
								((OnePassSignaturePacket)packet).SetNested(true);
							}
						}
						OnePassSignaturePacket onePass = new OnePassSignaturePacket();
						key.N(hashId, onePass);
						DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, onePass, 'Ɨ', 391);
					}
					if (addSignatures)
					{
						SignaturePacket signature = new SignaturePacket();
						HashAlgorithm copy = (HashAlgorithm)CryptoHelper.d(hash);
						key.aG(this);
						key.S(copy, hashId, signature);
						DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, signature, 'ʗ', 647);
					}
				}
			}
			if (count == 0)
			{
				throw new PgpException(120, "A signing key was not specified.");
			}
		}

		/// <summary>
		/// Whole-buffer encoder. Clear-signing and detached signatures ignore compression and
		/// encryption; otherwise the input becomes a literal, signed into one-pass, literal and
		/// signature packets when needed, then wrapped into one compressed packet and then into
		/// session key and encrypted packets. The final list is serialized, optionally armored, and
		/// written once.
		/// </summary>
		private void EncodeInMemory()
		{
			bool sign = base.z == OperationSign || base.z == OperationSignAndEncrypt;
			if (sign && this.detachedFlag)
			{
				this.LogInfo("Clear signature selected, encryption and compression will be ignored");
				this.ClearSignInMemory();
				return;
			}
			NamespaceList packets = new NamespaceList();
			if (this.state.Ready)
			{
				this.LogInfo("Detached signature selected, encryption and compression will be ignored");
				this.SignDetached(packets);
			}
			else
			{
				bool compress = CryptoHelper.qK(this.GetCompressionName()) != 0;
				bool encrypt = base.z == OperationEncrypt || base.z == OperationSignAndEncrypt;
				if (encrypt && CryptoHelper.ql(this.GetSymmetricAlgorithm()) == 0)
				{
					encrypt = false;
				}
				LiteralDataPacket literal = new LiteralDataPacket();
				ByteBuffer2 data = new ByteBuffer2();
				this.LogInfo("Starting to build PGPLiteralDataPacket");
				PgpProcessor.ReadAll(this.state.Left, data);
				if (!this.allowEmptyInput && data.S() <= 0)
				{
					throw new PgpException(141, CryptoHelper.qW(141));
				}
				if (this.outputFileName.S() > 0)
				{
					literal.AppendFileName(this.outputFileName.Q());
				}
				else
				{
					if (this.tempFileName.S() > 0)
					{
						CryptoHelper.vu(this.tempFileName.Q(), this.outputFileName);
						literal.AppendFileName(this.outputFileName.Q());
					}
				}
				literal.SetData(data.j(), data.S());
				this.LogPacket(literal);
				this.LogInfo("Finished building PGPLiteralDataPacket");
				ByteBuffer2 message = new ByteBuffer2();
				if (sign)
				{
					message.i("Starting signing, signing algorithm is ");
					message.O(this.GetSignatureHashName());
					this.LogInfo(message.Q());
					// The list is emptied because SignLiteral adds the literal itself.
					HashWriter.ClearArrayList<ArrayList>(packets, 966, 933);
					this.SignLiteral(literal, packets);
					this.LogPackets(packets);
					this.LogInfo("Finished signing");
				}
				else
				{
					DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, literal, '˥', 757);
				}
				if (compress)
				{
					message.i("Starting to compress, compression algorithm is ");
					message.O(this.GetCompressionName());
					this.LogInfo(message.Q());
					CompressedPacket compressed = new CompressedPacket();
					ByteBuffer2 encoded = new ByteBuffer2();
					compressed.SetLevel(this.compressionLevel);
					compressed.SetAlgorithm(CryptoHelper.qK(this.GetCompressionName()));
					ValueSerializer.EncodeAll(packets, encoded);
					compressed.Compress(encoded.j(), encoded.S());
					// After compression the list holds only the compressed packet, which is what
					// EncryptPackets serializes next.
					HashWriter.ClearArrayList<ArrayList>(packets, 804, 839);
					DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, compressed, 'ϊ', 986);
					this.LogPackets(packets);
					this.LogInfo("Finished compressing data");
				}
				if (encrypt)
				{
					message.i("Starting to encrypt, encryption algorithm is ");
					message.O(this.GetSymmetricName());
					this.LogInfo(message.Q());
					this.EncryptPackets(packets);
					this.LogPackets(packets);
					this.LogInfo("Finished encrypting data");
				}
			}
			this.LogInfo("Starting to write output");
			this.LogPackets(packets);
			ByteBuffer2 output = new ByteBuffer2();
			ValueSerializer.EncodeAll(packets, output);
			HashWriter.ClearArrayList<ArrayList>(packets, 961, 930);
			if (this.IsArmored())
			{
				ArmoredStream armor = new ArmoredStream();
				this.CopyHeaders(armor);
				armor.SetWrapHeaders(this.state.Strict);
				// Block type 5 marks a signature-only armor for the detached case; 0 is used for a
				// full message.
				armor.SetBlockType(this.state.Ready ? 5 : 0);
				armor.AppendOutputBytes(output.j(), output.S());
				output.K();
				armor.WriteArmor(output);
			}
			try
			{
				this.state.Right.WriteRange(output.j(), 0, output.S());
			}
			catch (IOException ex)
			{
				ByteBuffer2 error = new ByteBuffer2();
				error.i("An I/O exception has occurred: ");
				error.O(PgpException.Y(ex));
				throw new PgpException(116, error.Q());
			}
			this.LogInfo("Finished writing output");
		}

		/// <summary>
		/// Copies base.J headers into the armor, skipping names the armor already has, so the first
		/// value for a name wins.
		/// </summary>
		private void CopyHeaders(ArmoredStream armor)
		{
			for (int i = 0; i < base.J.ItemCount(); i++)
			{
				TokenBuilder header = (TokenBuilder)base.J.GetItemAt(i);
				object name = header.GetOsMajor();
				object value = header.GetValue();
				if (armor.FindHeaderIndex((string)name) < 0)
				{
					int index = armor.GetHeaderCount();
					armor.RemoveHeader(index + 1);
					armor.SetHeaderName(index, (string)name);
					armor.SetHeaderValue(index, (string)value);
				}
			}
		}

		/// <summary>
		/// Hashes the whole input once per usable signing key and adds one signature packet each,
		/// without writing the data itself to the output. hashes and active have one slot per key,
		/// null and 0 for unusable keys, so keys [unusable, usable] give hashes [null, H] and
		/// active [0, 1], and index i in the second loop finds key i's hash.
		/// </summary>
		private void SignDetached(NamespaceList packets)
		{
			byte hashId = CryptoHelper.qy(this.GetSignatureHashName());
			if (!CryptoHelper.DB(PgpConstants.SignatureTypes, 7, hashId))
			{
				ByteBuffer2 error = new ByteBuffer2();
				error.i("Unsupported signing algorithm: ");
				error.O(this.GetSignatureHashName());
				error.O(".");
				throw new PgpException(126, error.Q());
			}
			NamespaceList signingKeys = (NamespaceList)base.V;
			int count = 0;
			NamespaceList hashes = new NamespaceList();
			ByteBuffer2 active = new ByteBuffer2();
			for (int i = 0; i < signingKeys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)signingKeys.GetItemAt(i);
				if (key.Ux())
				{
					HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V((int)hashId);
					active.b((byte)1);
					DavLockEntry.AddAndGetIndex<ArrayList, object>(hashes, hash, 'β', 930);
					count++;
				}
				else
				{
					DavLockEntry.AddAndGetIndex<ArrayList, object>(hashes, null, '͍', 861);
					active.b((byte)0);
				}
			}
			if (count == 0)
			{
				throw new PgpException(120, "A signing key was not specified.");
			}
			try
			{
				byte[] buffer = new byte[131072];
				bool any = false;
				int read;
				while ((read = this.state.Left.Read(buffer)) > 0)
				{
					if (!any)
					{
						any = true;
					}
					for (int i = 0; i < hashes.ItemCount(); i++)
					{
						if (active.jL(i) != 0 && hashes.GetItemAt(i) != null)
						{
							HashAlgorithm hash = (HashAlgorithm)hashes.GetItemAt(i);
							CryptoHelper.Y(hash, buffer, 0, read);
						}
					}
					this.ReportWritten((long)read);
				}
				if (!this.allowEmptyInput && !any)
				{
					throw new PgpException(141, CryptoHelper.qW(141));
				}
			}
			catch (IOException ex)
			{
				throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 623, 598));
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			for (int i = 0; i < signingKeys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)signingKeys.GetItemAt(i);
				if (key.Ux())
				{
					SignaturePacket signature = new SignaturePacket();
					key.aG(this);
					key.S((HashAlgorithm)hashes.GetItemAt(i), hashId, signature);
					DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, signature, '˘', 712);
				}
			}
		}

		/// <summary>
		/// Reads the whole input, canonicalizes it through CryptoHelper.DA and CryptoHelper.X, and
		/// signs that text as a literal. From SignLiteral's result only the signature packets are
		/// kept, and they follow the clear text built by CryptoHelper.Q from the input bytes in a
		/// type 6 armor block.
		/// </summary>
		private void ClearSignInMemory()
		{
			ByteBuffer2 data = new ByteBuffer2();
			ByteBuffer2 canonical = new ByteBuffer2();
			ByteBuffer2 text = new ByteBuffer2();
			LiteralDataPacket literal = new LiteralDataPacket();
			PgpProcessor.ReadAll(this.state.Left, data);
			CryptoHelper.DA(data.j(), data.S(), text);
			CryptoHelper.X(text, canonical);
			if (!this.allowEmptyInput && canonical.S() <= 0)
			{
				throw new PgpException(141, CryptoHelper.qW(141));
			}
			literal.SetData(canonical.j(), canonical.S());
			literal.SetFormat(116);
			NamespaceList signatures = new NamespaceList();
			NamespaceList packets = new NamespaceList();
			this.SignLiteral(literal, packets);
			for (int i = 0; i < packets.ItemCount(); i++)
			{
				Packet packet = (Packet)packets.GetItemAt(i);
				if (packet.GetTag2() == 2)
				{
					DavLockEntry.AddAndGetIndex<ArrayList, object>(signatures, packet, '̛', 779);
				}
			}
			ArmoredStream armor = new ArmoredStream();
			ByteBuffer2 escaped = new ByteBuffer2();
			ByteBuffer2 output = new ByteBuffer2();
			this.CopyHeaders(armor);
			armor.SetBlockType(6);
			CryptoHelper.Q(escaped, data.j(), 0, data.S());
			armor.AppendText(escaped.Q());
			armor.AddHashName(this.GetSignatureHashName());
			text.K();
			ValueSerializer.EncodeAll(signatures, text);
			armor.AppendOutputBytes(text.j(), text.S());
			armor.WriteArmor(output);
			try
			{
				this.state.Right.WriteRange(output.j(), 0, output.S());
			}
			catch (IOException ex)
			{
				ByteBuffer2 error = new ByteBuffer2();
				error.i("An I/O exception has occurred: ");
				error.O(PgpException.Y(ex));
				throw new PgpException(ex, 116, error.Q());
			}
		}

		/// <summary>
		/// Puts the literal first, then for each usable key hashes the literal's bytes afresh,
		/// signs, and places the signature right after the literal and the one-pass packet right
		/// before it. With keys A and B the list goes [OP_A, L, S_A] and then [OP_A, OP_B, L, S_B,
		/// S_A], the nesting that ProcessPackets' depth count pairs back up.
		/// </summary>
		private void SignLiteral(LiteralDataPacket literal, NamespaceList packets)
		{
			byte hashId = CryptoHelper.qy(this.GetSignatureHashName());
			if (!CryptoHelper.DB(PgpConstants.SignatureTypes, 7, hashId))
			{
				ByteBuffer2 error = new ByteBuffer2();
				error.i("Unsupported signing algorithm: ");
				error.O(this.GetSignatureHashName());
				error.O(".");
				throw new PgpException(126, error.Q());
			}
			NamespaceList signingKeys = (NamespaceList)base.V;
			int count = 0;
			DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, literal, 'ñ', 225);
			for (int i = 0; i < signingKeys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)signingKeys.GetItemAt(i);
				if (key.Ux())
				{
					OnePassSignaturePacket onePass = new OnePassSignaturePacket();
					key.N(hashId, onePass);
					HashAlgorithm hash = (HashAlgorithm)CryptoHelper.V((int)hashId);
					try
					{
						CryptoHelper.Dx(hash, literal.Process(), literal.MarkIdle());
					}
					catch (CryptographicException ex)
					{
						throw new PgpException(ex);
					}
					SignaturePacket signature = new SignaturePacket();
					key.aG(this);
					key.S(hash, hashId, signature);
					count++;
					for (int j = 0; j < packets.ItemCount(); j++)
					{
						Packet packet = (Packet)packets.GetItemAt(j);
						if (packet.GetTag2() == 4)
						{
							((OnePassSignaturePacket)packet).SetNested(true);
						}
						else if (packet.GetTag2() == 11)
						{
							// The signature is inserted at j + 1 before the one-pass packet at j,
							// so both insertions use the literal's index from before either
							// insert.
							packets.InsertItem(signature, j + 1);
							packets.InsertItem(onePass, j);
							break;
						}
					}
				}
			}
			if (count == 0)
			{
				throw new PgpException(120, "A signing key was not specified.");
			}
		}

		/// <summary>
		/// Serializes the current packets as plaintext, empties the list, then adds the session key
		/// packets followed by one encrypted packet holding that plaintext; a cipher for which
		/// CryptoHelper.ql returns 0 leaves the list untouched.
		/// </summary>
		private void EncryptPackets(NamespaceList packets)
		{
			byte algorithm = CryptoHelper.ql(this.GetSymmetricName());
			if (algorithm != 0)
			{
				if (!CryptoHelper.DB(PgpConstants.CipherAlgorithms, 8, algorithm))
				{
					ByteBuffer2 message = new ByteBuffer2();
					message.i("Unsupported symmetric algorithm: ");
					message.O(this.GetSymmetricName());
					message.O(".");
					throw new PgpException(125, message.Q());
				}
				ByteBuffer2 plain = new ByteBuffer2();
				ValueSerializer.EncodeAll(packets, plain);
				HashWriter.ClearArrayList<ArrayList>(packets, 125, 30);
				ByteBuffer2 sessionKey = new ByteBuffer2();
				this.BuildSessionKeyPackets(packets, sessionKey);
				if (base.j)
				{
					EncryptedIntegrityPacket integrityPacket = new EncryptedIntegrityPacket();
					integrityPacket.WriteTrailer(sessionKey.j(), sessionKey.S(), algorithm, plain.j(), plain.S());
					DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, integrityPacket, 'u', 101);
				}
				else
				{
					EncryptedDataPacket dataPacket = new EncryptedDataPacket();
					dataPacket.DecryptBlock(sessionKey.j(), sessionKey.S(), algorithm, plain.j(), plain.S());
					packets.Add(dataPacket);
				}
			}
		}

		/// <summary>
		/// With a usable passphrase a single passphrase packet supplies the session key and the
		/// recipient keys are not used. Otherwise CryptoHelper.a fills a key whose length is
		/// CryptoHelper.qt of the cipher divided by 8, so 256 gives 32 bytes, and each recipient
		/// gets a packet carrying that same key; no recipient throws 123.
		/// </summary>
		private void BuildSessionKeyPackets(NamespaceList packets, ByteBuffer2 sessionKey)
		{
			byte algorithm = CryptoHelper.ql(this.GetSymmetricName());
			if (!CryptoHelper.qr(this.GetPassphrase()))
			{
				SymmetricKeyPacket symmetricPacket = new SymmetricKeyPacket();
				symmetricPacket.SetAlgorithm(algorithm);
				symmetricPacket.DecryptSessionKey(this.GetPassphrase(), sessionKey);
				DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, symmetricPacket, 'Ƙ', 392);
				return;
			}
			int keyLength = CryptoHelper.qt(algorithm) / 8;
			sessionKey.K();
			CryptoHelper.a(sessionKey, keyLength);
			NamespaceList encryptionKeys = (NamespaceList)base.e;
			int count = 0;
			for (int i = 0; i < encryptionKeys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)encryptionKeys.GetItemAt(i);
				if (key.Uo() || key.Ux())
				{
					count++;
					PublicKeyEncryptedSessionKeyPacket keyPacket = new PublicKeyEncryptedSessionKeyPacket();
					keyPacket.SetSymmetricAlgorithm(algorithm);
					keyPacket.SetEncryptedSessionKey(sessionKey.j(), sessionKey.S());
					key.ae(keyPacket);
					DavLockEntry.AddAndGetIndex<ArrayList, object>(packets, keyPacket, 'ʯ', 703);
				}
			}
			if (count == 0)
			{
				throw new PgpException(123, "An encryption key was not specified.");
			}
		}

		/// <summary>
		/// Exact key id matches with a non-null xv() win over everything; only then are keys whose
		/// Rk() text passes jj("*") asked through aU for a match. null means the caller records
		/// SignatureKeyMissing.
		/// </summary>
		private IPgpKey FindVerificationKey(string keyId)
		{
			NamespaceList keys = this.verificationKeys;
			for (int i = 0; i < keys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)keys.GetItemAt(i);
				if (key.at(keyId) && key.xv() != null)
				{
					return key;
				}
			}
			ByteBuffer2 userId = new ByteBuffer2();
			for (int i = 0; i < keys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)keys.GetItemAt(i);
				userId.i(key.Rk());
				if (userId.jj("*"))
				{
					object match = key.aU(keyId);
					if (match is IPgpKey && ((IPgpKey)match).xv() != null)
					{
						return (IPgpKey)match;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Searches base.V, the same list the signing code uses; an exact id match needs Ux() true,
		/// and the wildcard pass runs only when matchWildcards is set.
		/// </summary>
		private IPgpKey FindDecryptionKey(string keyId, bool matchWildcards)
		{
			NamespaceList keys = (NamespaceList)base.V;
			for (int i = 0; i < keys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)keys.GetItemAt(i);
				if (key.at(keyId) && key.Ux())
				{
					return key;
				}
			}
			if (!matchWildcards)
			{
				return null;
			}
			ByteBuffer2 userId = new ByteBuffer2();
			for (int i = 0; i < keys.ItemCount(); i++)
			{
				IPgpKey key = (IPgpKey)keys.GetItemAt(i);
				userId.i(key.Rk());
				if (userId.jj("*"))
				{
					object match = key.aU(keyId);
					IPgpKey candidate = (IPgpKey)match;
					if (candidate != null && candidate.Ux())
					{
						return candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Log levels: 1 info, 2 verbose, 3 debug; level 0 silences all of them, though LogError
		/// still forwards the error code to the handler.
		/// </summary>
		private void LogInfo(string text)
		{
			if (this.logLevel >= 1)
			{
				this.ForwardMessage(text);
			}
		}

		private void LogVerbose(string text)
		{
			if (this.logLevel >= 2)
			{
				this.ForwardMessage(text);
			}
		}

		private void LogDebug(string text)
		{
			if (this.logLevel >= 3)
			{
				this.ForwardMessage(text);
			}
		}

		/// <summary>
		/// Level 2 gives a packet summary, and level 3 passes true to WritePacketInfo for the
		/// detailed form.
		/// </summary>
		private void LogPackets(NamespaceList packets)
		{
			if (this.logLevel < 2)
			{
				return;
			}
			ByteBuffer2 text = new ByteBuffer2();
			Packet.WritePacketInfo(text, packets, this.logLevel >= 3);
			this.ForwardMessage(text.Q());
		}

		private void LogPacket(Packet packet)
		{
			if (this.logLevel < 2)
			{
				return;
			}
			if (this.logLevel >= 3)
			{
				this.ForwardMessage(PrimaryChannel.ConvertToString<object>(packet, 658, '˙'));
				return;
			}
			this.ForwardMessage(packet.Describe2());
		}

		/// <summary>
		/// Adds count to the processed total and returns a percentage capped at 100; with 250 of
		/// 1000 bytes it gives 25. An unknown length (-1) or a length of 0 gives -1.
		/// </summary>
		private int UpdateProgress(long count)
		{
			this.processedLength += count;
			int result = -1;
			if (this.totalLength > 0L)
			{
				result = (int)(this.processedLength * 100L / this.totalLength);
				if (result > 100)
				{
					result = 100;
				}
			}
			return result;
		}

		/// <summary>
		/// Each bit sets one flag: AutoSelectCompression base.i, AutoSelectSymmetric base.c,
		/// AutoSelectHash base.E.
		/// </summary>
		private void ApplyAutoSelectFlags(int flags)
		{
			base.i = ((flags & AutoSelectCompression) == AutoSelectCompression);
			base.c = ((flags & AutoSelectSymmetric) == AutoSelectSymmetric);
			base.E = ((flags & AutoSelectHash) == AutoSelectHash);
			return;
		}

		public override void ForwardPassphraseOverride(string userId, string keyId, string[] passphrase)
		{
			this.EnterPassphrase(userId, keyId, passphrase);
			return;
		}

		/// <summary>
		/// Does nothing while state.IsEnabled is true and needs ReadFromProgressEvent set. It
		/// raises a read progress event (direction 1), then passes whatever base.U holds to buffer
		/// through jX and clears base.U, so bytes given through SetInputMessage during the event
		/// are the next input.
		/// </summary>
		public void ReportRead(ByteBuffer2 buffer)
		{
			if (this.state.IsEnabled)
			{
				return;
			}
			if (!base.X)
			{
				throw new PgpException(508, "ReadFromProgressEvent is false, should not happen");
			}
			bool[] flags = new bool[1];
			flags[0] = this.state.IsEnabled;
			int progressPercent = this.UpdateProgress(0L);
			this.ForwardProgress(this.processedLength, progressPercent, 1, flags);
			buffer.jX(base.U);
			base.U.K();
			return;
		}

		/// <summary>
		/// Appends the written bytes to outputMessage and raises a write progress event (direction
		/// 2) once the threshold is reached, on 100 percent, or on an empty buffer, which sets
		/// flags[0]. outputMessage is cleared after each event, so GetOutputMessage inside the
		/// handler returns only the bytes since the last event.
		/// </summary>
		public void ReportWrite(ByteBuffer2 buffer)
		{
			if (!this.writeToProgressEvent)
			{
				throw new PgpException(508, "WriteToProgressEvent is false, should not happen");
			}
			this.outputMessage.f(buffer.j(), buffer.S());
			bool[] flags = new bool[1];
			flags[0] = (buffer.S() <= 0);
			int progressPercent = this.UpdateProgress(0L);
			if (this.FireProgressIfNeeded((long)this.outputMessage.S(), this.processedLength, progressPercent, 2, flags))
			{
				this.outputMessage.K();
			}
			return;
		}

		/// <summary>
		/// Reads in 128 KiB chunks until Read returns zero or less, appending each chunk to target;
		/// an IOException becomes PgpException 115.
		/// </summary>
		private static void ReadAll(BufferedStreamBase source, ByteBuffer2 target)
		{
			int read = 0;
			byte[] buffer = new byte[131072];
			try
			{
				while ((read = source.Read(buffer)) > 0)
				{
					target.f(buffer, read);
				}
			}
			catch (IOException ex)
			{
				throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 76, 117));
			}
		}

		/// <summary>
		/// Logs the request, reformats the key id with CryptoHelper.r and passes the passphrase
		/// array on to the handler.
		/// </summary>
		public void EnterPassphrase(string userId, string keyId, string[] passphrase)
		{
			ByteBuffer2 formattedId = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Trying passphrase for key(");
			message.O(userId);
			message.O(", id=");
			message.O(keyId);
			message.O(")");
			this.LogVerbose(message.Q());
			formattedId.i(keyId);
			CryptoHelper.r(formattedId);
			this.ForwardPassphrase(userId, formattedId.Q(), passphrase);
			return;
		}

		public void NotifyRecipient(string keyId, string publicKeyAlgorithm)
		{
			ByteBuffer2 formattedId = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Found recipient info. Key id is \"");
			message.O(keyId);
			message.O("\", public key algorithm is \"");
			message.O(publicKeyAlgorithm);
			message.O("\"");
			this.LogVerbose(message.Q());
			formattedId.i(keyId);
			CryptoHelper.r(formattedId);
			this.ForwardRecipient(formattedId.Q(), publicKeyAlgorithm);
			return;
		}

		public void NotifySignature(string keyId, string hashAlgorithm, string publicKeyAlgorithm)
		{
			ByteBuffer2 formattedId = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Found signature info. Key id is \"");
			message.O(keyId);
			message.O("\", signing algorithm is \"");
			message.O(hashAlgorithm);
			message.O("\", public key algorithm is \"");
			message.O(publicKeyAlgorithm);
			message.O("\"");
			this.LogVerbose(message.Q());
			formattedId.i(keyId);
			CryptoHelper.r(formattedId);
			this.ForwardSignature(formattedId.Q(), hashAlgorithm, publicKeyAlgorithm);
			return;
		}

		/// <summary>
		/// The log text covers the three result codes; any other value adds no wording but is still
		/// forwarded.
		/// </summary>
		public void NotifySignatureResult(string keyId, int result)
		{
			ByteBuffer2 formattedId = new ByteBuffer2();
			ByteBuffer2 message = new ByteBuffer2();
			message.i("The signature of key(id=");
			message.O(keyId);
			message.O(") ");
			switch (result)
			{
			case SignatureVerified:
				message.O("verification succeeded");
				break;
			case SignatureInvalid:
				message.O("verification failed");
				break;
			case SignatureKeyMissing:
				message.O("required key could not be found");
				break;
			}
			this.LogVerbose(message.Q());
			formattedId.i(keyId);
			CryptoHelper.r(formattedId);
			this.ForwardSignatureResult(formattedId.Q(), result);
			return;
		}

		public void LogError(int code, string text)
		{
			ByteBuffer2 message = new ByteBuffer2();
			message.i("Error[");
			message.S(code);
			message.O("]: ");
			message.O(text);
			this.LogInfo(message.Q());
			this.ForwardError(code, text);
			return;
		}

		/// <summary>
		/// Raises the event once the bytes since the last event reach state.Length, at 100 percent,
		/// or when flags[0] is set. With a threshold of 65536 and 131072-byte chunks every chunk
		/// fires; with a threshold of 0 every call does.
		/// </summary>
		private bool FireProgressIfNeeded(long count, long position, int progressPercent, int direction, bool[] flags)
		{
			this.pendingProgressBytes += count;
			if (this.pendingProgressBytes >= (long)this.state.Length || progressPercent >= 100 || flags[0])
			{
				this.ForwardProgress(position, progressPercent, direction, flags);
				this.pendingProgressBytes = 0L;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Ignores zero and negative counts, so the end-of-input reads in the encoders raise no
		/// event; otherwise raises a direction-0 event with flags[0] false.
		/// </summary>
		public void ReportWritten(long count)
		{
			if (count <= 0L)
			{
				return;
			}
			bool[] flags = new bool[1];
			int progressPercent = this.UpdateProgress(count);
			this.FireProgressIfNeeded(count, this.processedLength, progressPercent, 0, flags);
		}

		/// <summary>
		/// The Forward methods send one event each to the handler and do nothing when there is
		/// none.
		/// </summary>
		public override void ForwardError(int code, string text)
		{
			if (this.state.Handler != null)
			{
				this.state.Handler.ReportMessage(code, text);
			}
			return;
		}

		public void ForwardPassphrase(string userId, string keyId, string[] passphrase)
		{
			if (this.state.Handler != null)
			{
				this.state.Handler.OnAttribute(userId, keyId, passphrase);
			}
			return;
		}

		public void ForwardRecipient(string keyId, string publicKeyAlgorithm)
		{
			if (this.state.Handler != null)
			{
				this.state.Handler.OnInfo(keyId, publicKeyAlgorithm);
			}
			return;
		}

		public void ForwardSignature(string keyId, string hashAlgorithm, string publicKeyAlgorithm)
		{
			if (this.state.Handler != null)
			{
				this.state.Handler.OnWarning(keyId, hashAlgorithm, publicKeyAlgorithm);
			}
			return;
		}

		public void ForwardSignatureResult(string keyId, int result)
		{
			if (this.state.Handler != null)
			{
				this.state.Handler.OnCount(keyId, result);
			}
			return;
		}

		public void ForwardMessage(string text)
		{
			if (this.state.Handler != null)
			{
				this.state.Handler.OnMessage(text);
			}
			return;
		}

		public void ForwardProgress(long position, int progressPercent, int direction, bool[] flags)
		{
			if (this.state.Handler != null)
			{
				this.state.Handler.OnProgress(position, progressPercent, direction, flags);
			}
			return;
		}
	}
}
