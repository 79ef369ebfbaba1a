/*
 * Drives OpenPGP message encoding and decoding over streams, files or memory, one operation at a
 * time. A public verb such as yG or yL calls RunOperation, which opens input and output
 * (OpenStreams), then runs either an in-memory path that holds whole packet lists (EncodeInMemory,
 * DecodeInMemory) or a streaming path that chains packet writers or reads packets one by one
 * (EncodeStreaming, DecodeStreaming), and finally closes streams. Options live in settings,
 * inherited fields and buffers created in the constructor; Reset restores most of them and dx
 * reads or writes them by name. Every event reaches the listener only when it is an FEZ.
 */
using System;
using System.IO;
using System.Collections;
using System.Security;
using System.Security.Cryptography;

namespace kwo170n
{
	/// <summary>
	/// The PGP component is used to encrypt, decrypt, sign, or verify files, streams, or in-memory messages.
	/// </summary>
	internal sealed class FEi : FEQ, FEM, FEC {
		/// <summary>
		/// Operation codes kept in currentOperation. OperationNone (0) means idle, and RunOperation
		/// refuses to start while any other value is set, so a nested call fails with error 129.
		/// </summary>
		private const int OperationNone = 0;
		private const int OperationReset = 1;
		private const int OperationEncrypt = 2;
		private const int OperationSign = 3;
		private const int OperationSignAndEncrypt = 4;
		private const int OperationDecrypt = 5;
		private const int OperationVerify = 6;
		private const int OperationDecryptAndVerify = 7;
		private const int OperationReadRecipients = 8;
		/// <summary>
		/// States used by ReadPackets and DecodePacketList. The first packet seen while in
		/// PacketStateNone picks the state, and that state decides how the packets after it are
		/// handled until the state returns to None.
		/// </summary>
		private const int PacketStateNone = 0;
		private const int PacketStateEncrypted = 1;
		private const int PacketStateSigned = 2;
		private const int PacketStateCompressed = 3;
		private const int PacketStateLiteral = 4;
		private const int PacketStateOnePassSigned = 5;
		/// <summary>
		/// Verification results passed to the signature-status event. VerifySignature starts from
		/// SignatureKeyNotFound and moves to Valid or Invalid only once a public key is found.
		/// </summary>
		private const int SignatureValid = 0;
		private const int SignatureInvalid = 1;
		private const int SignatureKeyNotFound = 2;
		/// <summary>
		/// Direction codes sent with progress events: Process for bytes consumed by Vz, Read when
		/// zA requests data, and Write when zl delivers output.
		/// </summary>
		private const int ProgressProcess = 0;
		private const int ProgressRead = 1;
		private const int ProgressWrite = 2;
		/// <summary>
		/// Bit flags for Q(int). ApplyAutoSelectFlags tests each bit on its own, so a value of 5 (1
		/// | 4) turns on automatic compression and hash choice but leaves the cipher choice off.
		/// </summary>
		private const int AutoSelectCompression = 1;
		private const int AutoSelectEncryption = 2;
		private const int AutoSelectHash = 4;

		/// <summary>
		/// Set through S(bool). When true, signing produces only signature packets (SignDetached),
		/// and both encode paths skip compression and encryption.
		/// </summary>
		private bool detachedSignature;
		/// <summary>
		/// Configured compression name, read by L(). Reset sets it to "zip", and SelectAlgorithms
		/// copies it into base.k so that automatic choice never overwrites it.
		/// </summary>
		private GrowableByteBuffer compressionMethod;
		/// <summary>
		/// Input path; when it is empty, input comes from G. For encode operations with a PGPZip
		/// directory, the archive is written here first and then read back as input.
		/// </summary>
		private GrowableByteBuffer inputFile;
		private bool overwrite;
		/// <summary>
		/// Tells CloseStreams whether to close base.T. It is true for streams OpenStreams created
		/// itself; for a caller's stream it follows CloseOutputStreamAfterProcess (settings.F).
		/// </summary>
		private bool closeOutputStream;
		/// <summary>
		/// Input stream, either supplied by the caller or created by OpenStreams. CloseStreams
		/// closes and nulls it only when base.C is set, so a caller's stream is kept unless
		/// CloseInputStreamAfterProcess is on.
		/// </summary>
		private StreamWrapperBase inputStream;
		/// <summary>
		/// Log threshold: 1 enables LogInfo, 2 adds LogVerbose and packet dumps, and 3 adds
		/// LogDebug and detailed packet text. A value of 0 or less silences logging.
		/// </summary>
		private int logLevel;
		/// <summary>
		/// Returned to OperationNone in RunOperation's finally block, even when the operation
		/// fails.
		/// </summary>
		private int currentOperation;
		private GrowableByteBuffer secretKeyringFile;
		/// <summary>
		/// Bytes counted by UpdateProgress since OpenStreams; it is divided by ixx to give the
		/// percentage.
		/// </summary>
		private long bytesProcessed;
		/// <summary>
		/// The AutoSelectDSASignatureHashAlgorithm option, true after Reset. When set,
		/// SelectAlgorithms adjusts the signing hash for each signer key through FgL.X.
		/// </summary>
		private bool autoSelectSignatureHash;
		private int autoSelectFlags;
		/// <summary>
		/// PGPZip helper. It packs a directory before encoding and extracts it after decoding; it
		/// is created once in the constructor and reinitialised with O() before each use.
		/// </summary>
		private FRd pgpZip;
		/// <summary>
		/// Checked by zA: once set, further read requests return without firing events. OpenStreams
		/// and Reset clear it.
		/// </summary>
		private bool readCancelled;
		/// <summary>
		/// The AllowOldPacketType option. When true, SelectAlgorithms clears base.n for any
		/// recipient key whose Z() is 0, so encoding uses Fgd packets instead of FgS.
		/// </summary>
		private bool allowOldPacketType;
		/// <summary>
		/// Holds key lists, option buffers and the listener: Q for signer and secret keys, W for
		/// recipients, t for verification keys, e for the listener, U for captured output and djr
		/// for detached signature data.
		/// </summary>
		private naa.R settings;

		#region Constructors

		/// <summary>
		/// Allocates every buffer and list before calling Reset, because Reset writes into them.
		/// The listener is kept only if it is an FEZ; otherwise settings.e stays null and every
		/// event method does nothing. Values set here but not in Reset (base.t, settings.F,
		/// allowOldPacketType, dX, dd) keep the values given here until they are changed, and later
		/// resets do not restore them.
		/// </summary>
		public FEi(object listener, object owner) : base(owner)
		{
			settings = new naa.R();
			settings.Q = new ObjectVector();
			settings.W = new ObjectVector();
			settings.t = new ObjectVector();
			base.M = new ObjectVector();
			settings.J = new GrowableByteBuffer();
			F = new GrowableByteBuffer();
			settings.i = new GrowableByteBuffer();
			compressionMethod = new GrowableByteBuffer();
			G = new GrowableByteBuffer();
			settings.U = new GrowableByteBuffer();
			inputFile = new GrowableByteBuffer();
			b = new GrowableByteBuffer();
			base.C = false;
			closeOutputStream = false;
			inputStream = null;
			base.T = null;
			base.t = true;
			settings.F = true;
			settings.djr = new GrowableByteBuffer();
			base.X = new GrowableByteBuffer();
			secretKeyringFile = new GrowableByteBuffer();
			base.N = new GrowableByteBuffer();
			ixz = new GrowableByteBuffer();
			base.k = new GrowableByteBuffer();
			base.m = new GrowableByteBuffer();
			base.d = new GrowableByteBuffer();
			settings.e = null;
			// A listener of any other type is ignored, not rejected.
			if (listener is FEZ) settings.e = (FEZ)listener;
			pgpZip = new FRd(listener, owner);
			base.B = false;
			allowOldPacketType = false;
			iya = false;
			this.dX = 0;
			this.dd = 0;
			x = 0L;
			Reset();
		}
		
		#endregion Constructors
		
		#region Properties

		/// <summary>
		/// Flag read by the encoders. When true, EncodeInMemory wraps the output in ASCII armor,
		/// and EncodeStreaming gives the armor writer type 0 instead of 99, the value the decoders
		/// treat as unarmored.
		/// </summary>
		public bool y() {
			return settings.v;
		}

		public void K(bool value) {
			settings.v = value;
		}

		/// <summary>
		/// Clear-signature flag. When it is set for a signing operation, both encode paths take the
		/// clear-sign route and ignore encryption and compression.
		/// </summary>
		public bool P() {
			return base.O;
		}

		public void u(bool value) {
			base.O = value;
		}

		/// <summary>
		/// Effective compression name: the working copy SelectAlgorithms put in base.k, or the
		/// configured name when that copy is empty, as it is after Reset.
		/// </summary>
		public string a() {
			return base.k.O() > 0 ? base.k.i() : L();
		}

		public string L() {
			return compressionMethod.i();
		}

		public void X(string value) {
			compressionMethod.m(value);
		}

		public bool C() {
			return detachedSignature;
		}

		public void S(bool value) {
			detachedSignature = value;
		}

		public string m() {
			return F.i();
		}

		public void v(string value) {
			F.m(value);
		}

		/// <summary>
		/// Effective cipher name: the working copy ixz if SelectAlgorithms filled it, otherwise the
		/// configured value. yx() always returns the configured value.
		/// </summary>
		public string B() {
			return ixz.O() > 0 ? ixz.i() : yx();
		}

		public string yx() {
			return settings.i.i();
		}

		public void g(string value) {
			settings.i.m(value);
		}

		public bool yy() {
			return overwrite;
		}

		public void w(bool value) {
			overwrite = value;
		}

		public void Q(int value) {
			autoSelectFlags = value;
			ApplyAutoSelectFlags(autoSelectFlags);
		}

		public int yk() {
			return autoSelectFlags;
		}

		public bool yF() {
			return allowOldPacketType;
		}

		public void r(bool value) {
			allowOldPacketType = value;
		}

		public ObjectVector ys() {
			return settings.Q;
		}

		public ObjectVector yP() {
			return base.M;
		}

		public ObjectVector yn() {
			return settings.W;
		}

		public ObjectVector yU() {
			return settings.t;
		}

		/// <summary>
		/// G is the in-memory input message. OpenStreams reads it when no stream or file is given,
		/// and the PGPZip step and zA also fill it.
		/// </summary>
		public byte[] yq() {
			return G.w();
		}

		public void C(byte[] value) {
			G.SR(value);
		}

		/// <summary>
		/// settings.U receives the output that CloseStreams captures from an in-memory output
		/// stream, as well as data delivered through zl.
		/// </summary>
		public byte[] yt() {
			return settings.U.w();
		}

		public void Z(byte[] value) {
			settings.U.SR(value);
		}

		public string yW() {
			return inputFile.i();
		}

		public void Ke(string value) {
			inputFile.m(value);
		}

		public string ya() {
			return b.i();
		}

		public void KK(string value) {
			b.m(value);
		}

		public string yj() {
			return settings.J.i();
		}

		public void Kj(string value) {
			settings.J.m(value);
		}

		/// <summary>
		/// Effective signing hash name. The working copy base.N set by SelectAlgorithms takes
		/// precedence over the configured settings.J, which is SHA256 after Reset.
		/// </summary>
		public string yo() {
			return base.N.O() > 0 ? base.N.i() : yj();
		}

		/// <summary>
		/// Stores detached signature data. If the buffer has at least two bytes, both of the first
		/// two pass FgL.pr, and FgL.pB is false for the stored string, the buffer is cleared and
		/// refilled by FgL.WS from the original value; otherwise the value is kept as given.
		/// </summary>
		public void Ku(string value) {
			settings.djr.m(value);
			if (settings.djr.O() >= 2 && FgL.pr(settings.djr.Sp(0)) && FgL.pr(settings.djr.Sp(1)) && !FgL.pB(settings.djr.i())) {
				settings.djr.D();
				FgL.WS(value, settings.djr);
			}
		}

		public int yR() {
			return logLevel;
		}

		public void KF(int value) {
			logLevel = value;
		}

		/// <summary>
		/// A stream set here is reused across operations until CloseStreams closes and nulls it,
		/// which happens only when base.C is true.
		/// </summary>
		public void Kd(StreamWrapperBase stream) {
			inputStream = stream;
		}

		public void Ko(StreamWrapperBase stream) {
			base.T = stream;
		}
		
		#endregion Properties
		
		#region Methods

		/// <summary>
		/// Each verb runs one operation through RunOperation. yh (ReadRecipients) goes down the
		/// decode path but stops once the recipient key ids have been reported.
		/// </summary>
		public void yL() {
			RunOperation(OperationDecrypt);
		}

		public void yI() {
			RunOperation(OperationDecryptAndVerify);
		}

		public void yG() {
			RunOperation(OperationEncrypt);
		}

		public void yh() {
			RunOperation(OperationReadRecipients);
		}

		public void yC() {
			RunOperation(OperationReset);
		}

		public void yd() {
			RunOperation(OperationSign);
		}

		public void ye() {
			RunOperation(OperationSignAndEncrypt);
		}

		public void yV() {
			RunOperation(OperationVerify);
		}

		public string KY(RTZ config) {
			return dx(config);
		}

		/// <summary>
		/// Gets or sets an option by name. For each known name, config.a() selects a read, which
		/// returns the current value as a string. Otherwise the new value is taken from config.C(),
		/// B() or yx() for text, boolean and integer options, and the method returns an empty
		/// string. Unknown names go to base.dx. DetachedSignatureData has no read branch, so
		/// reading it falls through to the later checks.
		/// </summary>
		protected internal override string dx(RTZ config) {
			if (config.y("DetachedSignatureData") && !config.a()) {
				Ku(config.C());
			} else if (config.y("VersionHeader")) {
				if (config.a()) {return FgL.T();}
				FgL.i(config.C());
			} else if (config.y("KeyIdLength")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", FgL.jds, 'Ė', 'ũ');}
				// Any value other than 8 stores 4; for example, 16 gives 4.
				FgL.jds = config.yx() == 8 ? 8 : 4;
			} else if (config.y("CloseInputStreamAfterProcess")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", base.t, 'ˋ', 'ʴ');}
				base.t = config.B();
			} else if (config.y("CloseOutputStreamAfterProcess")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", settings.F, 'Ɩ', 'ǩ');}
				settings.F = config.B();
			} else if (config.y("RequireValidSignature")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", settings.L, '˂', 'ʽ');}
				settings.L = config.B();
			} else if (config.y("")) {
				if (config.a()) {return m();}
				v(config.C());
			} else if (config.y("LogLevel")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", logLevel, 'ď', 'Ű');}
				logLevel = config.yx();
			} else if (config.y("CompressionLevel")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", df, 'ǡ', 'ƞ');}
				df = config.yx();
			} else if (config.y("UseMemoryMode")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", base.B, 'Ȗ', 'ɩ');}
				base.B = config.B();
			} else if (config.y("PublicKeyringFile")) {
				if (config.a()) {return base.X.i();}
				base.X.m(config.C());
			} else if (config.y("SecretKeyringFile")) {
				if (config.a()) {return secretKeyringFile.i();}
				secretKeyringFile.m(config.C());
			} else if (config.y("AutoSelectDSASignatureHashAlgorithm") || config.y("EnsureValidDSASignatureHashAlgorithm")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", autoSelectSignatureHash, '2', 'M');}
				autoSelectSignatureHash = config.B();
			} else if (config.y("PGPZipDir")) {
				if (config.a()) {return base.m.i();}
				base.m.m(config.C());
			} else if (config.y("ReadFromProgressEvent")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", base.V, '̲', '͍');}
				base.V = config.B();
			} else if (config.y("WriteToProgressEvent")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", base.Q, '\u0093', 'ì');}
				base.Q = config.B();
			} else if (config.y("ProgressEventThreshold")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", this.dd, '\u0379', '̆');}
				this.dd = config.yx();
			} else if (config.y("AllowEmptyInput")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", base.a, '͟', '̠');}
				base.a = config.B();
			} else if (config.y("UseFipsCompliantAlgorithms")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", FgL.K(), 'V', ')');}
				FgL.Q(config.B());
			} else if (config.y("RecursiveDecryptMode")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", this.dX, ']', '"');}
				// RecursiveDecryptMode. RunOperation sets iya to false for 2 and to true for 1;
				// for 0, the decoders decide per message from the armor headers.
				this.dX = config.yx();
			} else if (config.y("SplitHeaders")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", settings.n, '̿', '̀');}
				settings.n = config.B();
			} else if (config.y("AllowOldPacketType")) {
				if (config.a()) {return (string)ConcatProxy.K<object, object>("", yF(), 'ǳ', 'ƌ');}
				r(config.B());
			} else if (config.y("Filename")) {
				if (config.a()) {return string.Concat("", base.d.i());}
				base.d.m(config.C());
			} else {
				return base.dx(config);
			}
			return "";
		}

		/// <summary>
		/// Runs one operation under a re-entry guard. Only a CodedException is captured: it is
		/// reported through S, which logs it and raises the error event, then the streams are
		/// closed and the exception is rethrown. Other exception types skip the report but still
		/// pass through the finally block, so currentOperation returns to None in every case. A
		/// reset never opens or closes streams.
		/// </summary>
		private void RunOperation(int operation) {
			if (currentOperation != OperationNone) {
				throw new CodedException(129, FgL.pH(129));
			}
			CodedException error = null;
			try {
				try {
					currentOperation = operation;
					if (currentOperation != OperationNone && currentOperation != OperationReset) {
						OpenStreams();
					}
					switch (currentOperation) {
					case OperationNone:
					case OperationReset:
						Reset();
						break;
					case OperationEncrypt:
					case OperationSign:
					case OperationSignAndEncrypt:
						LogInfo("Starting PGP message encoding");
						SelectAlgorithms();
						if (base.B) {
							EncodeInMemory();
						} else {
							EncodeStreaming();
						}
						LogInfo("Finished PGP message encoding");
						break;
					case OperationDecrypt:
					case OperationVerify:
					case OperationDecryptAndVerify:
					case OperationReadRecipients:
						LogInfo("Starting PGP message decoding");
						// Other values leave iya unchanged; when dX is 0, the decoder sets iya
						// from the headers.
						if (this.dX == 2) {
							iya = false;
						} else if (this.dX == 1) {
							iya = true;
						}
						if (base.B) {
							DecodeInMemory();
						} else {
							DecodeStreaming();
						}
						LogInfo("Finished PGP message decoding");
						break;
					}
				} catch (CodedException ex) {
					error = ex;
				}
			} finally {
				// The error is reported before CloseStreams runs, so the error event comes before
				// any logging done while closing.
				if (error != null) {
					S(error.T(), error.B());
				}
				if (currentOperation != OperationNone && currentOperation != OperationReset) {
					CloseStreams();
				}
				currentOperation = OperationNone;
			}
			if (error != null) {
				throw error;
			}
		}

		/// <summary>
		/// Restores defaults: SHA256 hash, AES128 cipher, zip compression at level 4, the default
		/// keyring file names, log level 1 and RequireValidSignature on. It also clears buffers,
		/// key lists, the working algorithm copies and progress counters. Detached signature data
		/// (djr), the close-after-process flags, RecursiveDecryptMode, the progress threshold and
		/// AllowOldPacketType are left untouched.
		/// </summary>
		private void Reset() {
			currentOperation = OperationNone;
			detachedSignature = false;
			base.O = false;
			settings.J.m("SHA256");
			F.D();
			settings.i.m("AES128");
			compressionMethod.m("zip");
			G.D();
			settings.U.D();
			inputFile.D();
			b.D();
			base.X.m("pubring.gpg");
			secretKeyringFile.m("secring.gpg");
			base.N.D();
			ixz.D();
			base.k.D();
			base.m.D();
			pgpZip.O();
			base.d.D();
			settings.v = false;
			overwrite = false;
			RXH.a<ArrayList>(settings.W, 877, 785);
			RXH.a<ArrayList>(settings.Q, 40, 84);
			RXH.a<ArrayList>(settings.t, 655, 755);
			RXH.a<ArrayList>(base.M, 509, 385);
			base.C = false;
			closeOutputStream = false;
			logLevel = 1;
			settings.L = true;
			df = 4;
			ixx = 0L;
			bytesProcessed = 0L;
			x = 0L;
			autoSelectSignatureHash = true;
			autoSelectFlags = 0;
			base.S = false;
			I = false;
			ixy = false;
			base.V = false;
			base.Q = false;
			readCancelled = false;
			base.a = false;
			settings.n = true;
			// base.n true selects FgS encryption packets; SelectAlgorithms may clear it, depending
			// on the recipient keys.
			base.n = true;
		}

		/// <summary>
		/// Resets the counters, builds the PGPZip archive if one is needed, then chooses input and
		/// output. For input, the progress event comes first, then an inputStream already set, then
		/// inputFile, then the in-memory G. For output, the order is the progress event, an
		/// existing base.T, the output file b, then a memory stream. base.C and closeOutputStream
		/// record whether CloseStreams must close each side.
		/// </summary>
		private void OpenStreams() {
			GrowableByteBuffer text = new GrowableByteBuffer();
			ixx = bytesProcessed = 0L;
			x = 0L;
			readCancelled = false;
			// This check is skipped when output goes to the progress event or to a caller stream.
			// It throws 135 when b is non-empty, Overwrite is off and FgL.pB is true for b.
			if (!base.Q && base.T == null && b.O() > 0 && !overwrite && FgL.pB(b.i())) {
				throw new CodedException(135, "OutputFile already exists and Overwrite is False.");
			}
			// PGPZip packing must run before input selection, because its result (the file
			// inputFile or the buffer G) becomes the input read next.
			if (base.m.O() > 0 && (currentOperation == OperationEncrypt || currentOperation == OperationSign || currentOperation == OperationSignAndEncrypt)) {
				if (inputFile.O() > 0 && !overwrite && FgL.pB(inputFile.i())) {
					throw new CodedException(135, "PGPZip temp file already exists and Overwrite is False.");
				}
				pgpZip.O();
				pgpZip.S(overwrite);
				text.m("Starting to compress PGPZip files \"");
				text.S(base.m.i());
				text.S("\" to ");
				if (inputFile.O() > 0) {
					pgpZip.zc(inputFile.i());
					text.S("\"");
					text.S(inputFile.i());
					text.S("\"");
				} else {
					// G is cleared first so that the archive replaces any message already stored
					// there.
					G.D();
					pgpZip.T(G);
					text.S("memory");
				}
				LogInfo(text.i());
				((FRn)pgpZip).E(base.m.i());
				pgpZip.VG();
				LogInfo("Finished compressing PGPZip files");
			}
			base.C = closeOutputStream = false;
			if (base.V) {
				LogVerbose("Starting to read data from Progress event");
				inputStream = new FgH(this);
				base.C = true;
			} else if (inputStream == null) {
				if (inputFile.O() > 0) {
					try {
						LogInfo(RvB.J<string, string, string>("Starting to read data from \"", inputFile.i(), "\"", 'ǂ', 500));
						inputStream = new RiX(inputFile.i());
					} catch (FileNotFoundException ex) {
						throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'Ă', 274));
					}
				} else {
					LogVerbose("Starting to read data from InputMessage property");
					inputStream = new RiB(G.w());
				}
				base.C = true;
			} else {
				LogVerbose("Starting to read data from InputStream property");
				// A caller's input stream is closed afterwards only when
				// CloseInputStreamAfterProcess (base.t) is set.
				base.C = base.t;
			}
			try {
				// Total input length, used for percentages. If bh() throws, the value -1 makes
				// UpdateProgress report -1 for the whole run.
				ixx = inputStream.bh();
			} catch (Exception) {
				ixx = -1L;
			}
			if (base.Q) {
				LogVerbose("Starting to write data to Progress event");
				base.T = new FgT(this);
				closeOutputStream = true;
			} else if (base.T == null) {
				if (b.O() > 0) {
					try {
						LogInfo(RvB.J<string, string, string>("Starting to write data to \"", b.i(), "\"", '\u009B', 173));
						base.T = new RiM(b.i());
					} catch (FileNotFoundException ex) {
						throw new CodedException(116, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'Ǳ', 481));
					}
				} else {
					LogVerbose("Starting to write data to OutputMessage property");
					base.T = new MemoryStreamWrapper();
				}
				closeOutputStream = true;
			} else {
				LogVerbose("Starting to write data to OutputStream property");
				// A caller's output stream follows CloseOutputStreamAfterProcess (settings.F),
				// which is true by default.
				closeOutputStream = settings.F;
			}
		}

		/// <summary>
		/// Logs where the data came from and went to, and closes the streams OpenStreams marked for
		/// closing. For decode operations with a PGPZip directory, it then extracts the archive
		/// from the output file or from the captured memory output. Memory output is copied to
		/// settings.U before closing, so yt() can return it and extraction can read it. An
		/// IOException while closing becomes error 116.
		/// </summary>
		private void CloseStreams() {
			GrowableByteBuffer text = new GrowableByteBuffer();
			if (inputFile.O() > 0) {
				text.m("Finished reading data from file \"");
				text.S(inputFile.i());
				text.S("\"");
				LogInfo(text.i());
			} else {
				LogVerbose("Finished reading data");
			}
			if (b.O() > 0) {
				text.m("Finished writing data to file \"");
				text.S(b.i());
				text.S("\"");
				LogInfo(text.i());
			} else {
				LogVerbose("Finished writing data");
			}
			try {
				if (base.C && inputStream != null) {
					LogDebug("Closing input stream");
					inputStream.bF();
					inputStream = null;
				}
				if (closeOutputStream && base.T != null) {
					LogDebug("Closing output stream");
					if ((object)base.T is MemoryStreamWrapper) {
						settings.U.SR(((MemoryStreamWrapper)(object)base.T).Q());
					}
					base.T.bF();
					base.T = null;
				}
			} catch (IOException) {
				throw new CodedException(116, "Error writing data.");
			}
			// Extraction runs only for decrypt and verify operations; read-recipients and encode
			// operations skip it.
			if (base.m.O() > 0 && (currentOperation == OperationDecrypt || currentOperation == OperationVerify || currentOperation == OperationDecryptAndVerify)) {
				pgpZip.O();
				pgpZip.S(overwrite);
				pgpZip.u(base.m.i());
				text.m("Starting to extract PGPZip files from ");
				if (b.O() > 0) {
					pgpZip.zc(b.i());
					text.S("\"");
					text.S(b.i());
					text.S("\"");
				} else {
					pgpZip.iJ(settings.U.w());
					text.S("memory");
				}
				text.S(" to \"");
				text.S(base.m.i());
				text.S("\"");
				bool extracted = false;
				// A CodedException from Vd is swallowed, so output that is not an archive still
				// completes normally. The extraction log lines and r() run only when Vd succeeds.
				try {
					pgpZip.Vd();
					extracted = true;
				} catch (CodedException) {
				}
				if (extracted) {
					LogInfo(text.i());
					((FRn)pgpZip).r();
					LogInfo("Finished extracting PGPZip files");
				}
			}
		}

		/// <summary>
		/// Copies the configured hash, compression and cipher names into the working buffers
		/// base.N, base.k and ixz, then overrides them from key preferences when auto-selection is
		/// on. Keys are visited in list order, and each qualifying key overwrites the previous
		/// choice, so the last signer or recipient wins. a(), B() and yo() return these working
		/// copies to the encoders.
		/// </summary>
		private void SelectAlgorithms() {
			base.N.SN(settings.J);
			base.k.SN(compressionMethod);
			ixz.SN(settings.i);
			GrowableByteBuffer buffer = new GrowableByteBuffer();
			// Starts from the configured compression's code, which stays unless a key supplies a
			// preference.
			byte compression = FgL.QM(L());
			bool sign = currentOperation == OperationSign || currentOperation == OperationSignAndEncrypt;
			bool encrypt = currentOperation == OperationEncrypt || currentOperation == OperationSignAndEncrypt;
			// A cipher name for which FgL.QF gives 0 turns encryption off for this selection; the
			// encoders make the same check.
			if (encrypt && FgL.QF(yx()) == 0) {
				encrypt = false;
			}
			// When encrypting, compression preference is taken from the recipients below instead
			// of from the signers.
			if (sign && (autoSelectSignatureHash || ixy || base.S)) {
				byte hash = 0;
				ObjectVector signers = settings.Q;
				for (int i = 0; i < signers.v(); i++) {
					FEa key = (FEa)signers.r(i);
					if (!key.f()) {
						continue;
					}
					if (ixy) {
						buffer.D();
						key.WO(buffer);
						// Only the first byte of the key's preference list is used.
						hash = (byte)buffer.Sp(0);
					}
					if (!encrypt && base.S) {
						buffer.D();
						key.WS(buffer);
						compression = (byte)buffer.Sp(0);
					}
					if (autoSelectSignatureHash) {
						// If no preference byte has been taken, start from the configured hash's
						// id before FgL.X adjusts it for this key.
						if (hash == 0) {
							hash = FgL.Qu(yj());
						}
						hash = FgL.X(key.y(), key.S(), hash);
					}
				}
				if (autoSelectSignatureHash || ixy) {
					base.N.m(FgL.QW(hash));
					buffer.m("Automatically selected signature hash algorithm: \"");
					buffer.S(base.N.i());
					buffer.S("\"");
					LogInfo(buffer.i());
				}
			}
			if (encrypt) {
				byte symmetric = 0;
				ObjectVector recipients = settings.W;
				for (int i = 0; i < recipients.v(); i++) {
					FEa key = (FEa)recipients.r(i);
					if (!key.w() && !key.f()) {
						continue;
					}
					if (I) {
						buffer.D();
						key.WL(buffer);
						symmetric = (byte)buffer.Sp(0);
					}
					if (base.S) {
						buffer.D();
						key.WS(buffer);
						compression = (byte)buffer.Sp(0);
					}
					// With AllowOldPacketType on, a single recipient whose Z() is 0 is enough to
					// switch the whole message to Fgd packets.
					if (allowOldPacketType && key.Z() == 0) {
						base.n = false;
					}
				}
				if (I) {
					ixz.m(FgL.Qx(symmetric));
					buffer.m("Automatically selected encryption algorithm: \"");
					buffer.S(ixz.i());
					buffer.S("\"");
					LogInfo(buffer.i());
				}
			}
			// If no key supplied a preference, this writes the configured method's name back
			// through FgL.QB.
			if (base.S) {
				base.k.m(FgL.QB(compression));
				buffer.m("Automatically selected compression method: \"");
				buffer.S(base.k.i());
				buffer.S("\"");
				LogInfo(buffer.i());
			}
		}

		/// <summary>
		/// Streams a message to base.T. With detached data and a verify operation, the detached
		/// signature is checked against the raw input. Otherwise the input is read through an FEY
		/// armor reader, whose headers are copied to base.M. Clear-signed messages (armor type 6)
		/// go to VerifyClearSignedStream, and type 5 without detached data is rejected. Everything
		/// else goes to ReadPackets, with the armor reader as the packet source.
		/// </summary>
		private void DecodeStreaming() {
			bool detached = false;
			bool clearSigned = false;
			FEY armor = new FEY();
			RXH.a<ArrayList>(base.M, 441, 453);
			if (settings.djr != null && settings.djr.O() > 0 && (currentOperation == OperationVerify || currentOperation == OperationDecryptAndVerify)) {
				detached = true;
				LogInfo("Detached signature specified.");
				if (FgL.pB(settings.djr.i())) {
					LoadDetachedSignatureFile();
				}
				LogVerbose("Checking if detached signature is ASCII armored or not");
				// Only the first byte, tested with FgL.pu, decides between armored and binary
				// detached data.
				if (FgL.pu(settings.djr.w()[0])) {
					LogVerbose("Detached signature is ASCII armored, starting to decode");
					armor.E(settings.djr, false);
					LogVerbose("ASCII armored decoding complete");
					if (armor.O() != 5) {
						throw new CodedException(119, "Not a signature message.");
					}
					VerifyDetached(armor.Q(), armor.E());
				} else {
					LogVerbose("Detached signature is not ASCII armored");
					VerifyDetached(settings.djr.w(), settings.djr.O());
				}
				// Reset does not clear djr, so it is cleared here to keep the same detached
				// signature from applying to the next operation.
				settings.djr.D();
			} else {
				armor.SR(this);
				armor.r(inputStream, base.a);
			}
			// 99 marks input without ASCII armor, which has no headers to copy.
			if (armor.O() != 99) {
				LogVerbose("Starting to read message headers");
				for (int i = 0; i < armor.v(); i++) {
					ListAddProxy.R<object, ArrayList>(base.M, new RLj(armor.D(i), armor.v(i)), 998, 901);
				}
				LogVerbose("Finished reading message headers");
			}
			// With RecursiveDecryptMode 0, recursion is turned on only when some header value
			// contains the fixed marker string searched for below.
			if (this.dX == 0) {
				iya = false;
				int count = armor.v();
				for (int i = 0; i < count; i++) {
					GrowableByteBuffer header = new GrowableByteBuffer();
					header.m(armor.v(i));
					if (header.So("PGP Command Line") >= 0) {
						iya = true;
						LogVerbose("Found special version header, will recursive decode the message.");
						break;
					}
				}
			}
			if (!detached && armor.O() != 99) {
				LogVerbose("Message is ASCII armored, starting to decode");
				if (armor.O() == 6) {
					clearSigned = true;
					VerifyClearSignedStream(armor);
				} else if (armor.O() == 5) {
					throw new CodedException(119, "No signed message.");
				}
			}
			if (!detached && !clearSigned) {
				FEX context = new FEX();
				LogInfo("Starting to read packets");
				ReadPackets((FEj)armor, currentOperation == OperationReadRecipients, currentOperation == OperationDecrypt || currentOperation == OperationDecryptAndVerify, currentOperation == OperationVerify || currentOperation == OperationDecryptAndVerify, context);
				LogInfo("Finished reading packets");
			}
		}

		/// <summary>
		/// Treats the detached-signature text as a source name: logs it, then replaces the buffer
		/// with what FgL.WQ produces for that name.
		/// </summary>
		private void LoadDetachedSignatureFile() {
			GrowableByteBuffer text = new GrowableByteBuffer();
			text.m("Read deatched signature data from: \"");
			text.y(settings.djr.i(), settings.djr.O());
			text.S("\"");
			LogInfo(text.i());
			text.D();
			FgL.WQ(settings.djr.i(), text);
			settings.djr.SN(text);
		}

		/// <summary>
		/// Reads packets one at a time from source and acts on each. In PacketStateNone the packet
		/// type picks the state. Encrypted data and compressed packets recurse, using an FEj over
		/// their inner content. Signature hashes live in context: context.i holds hash ids,
		/// context.T holds the hash objects at matching positions, and context.t counts one-pass
		/// signatures still waiting for their signature packet. Anything still waiting at the end
		/// gives error 134.
		/// </summary>
		private void ReadPackets(FEj source, bool recipientInfoOnly, bool decrypt, bool verify, FEX context) {
			int state = PacketStateNone;
			ObjectVector packets = new ObjectVector();
			ObjectVector pendingSignatures = new ObjectVector();
			// A 128 KiB copy buffer, reused for every literal chunk at this level.
			byte[] buffer = new byte[131072];
			while (true) {
				int index = packets.v();
				LogVerbose("Reading next packet");
				// FFn.f adds the next packet, if there is one, to packets; when the list does not
				// grow, the source is exhausted.
				FFn.f(source, packets);
				if (packets.v() <= index) {
					LogVerbose("No more packets");
					break;
				}
				FRS packet = (FRS)packets.r(index);
				LogPacket(packet);
				if (state == PacketStateNone) {
					int type = packet.u();
					// Types 1, 3, 9 and 18 all belong to the encrypted section: key packets are
					// reported or collected, and the data packet triggers decryption.
					if (type == 1 || type == 3 || type == 9 || type == 18) {
						state = PacketStateEncrypted;
						LogInfo("Found encrypted packet");
					} else if (type == 2) {
						state = PacketStateSigned;
						LogInfo("Found signed packet");
					} else if (type == 4) {
						state = PacketStateOnePassSigned;
						LogInfo("Found one-pass signature packet");
					} else if (type == 8) {
						state = PacketStateCompressed;
						LogInfo("Found compressed packet");
					} else if (type == 11) {
						state = PacketStateLiteral;
						LogInfo("Found literal packet");
					} else if (type == 10) {
						LogInfo("Skip marker packet");
					} else {
						throw new CodedException(123, "Unknown PGP message type");
					}
				}
				switch (state) {
				case PacketStateEncrypted:
					GrowableByteBuffer keyId = new GrowableByteBuffer();
					if (packet.u() == 1) {
						FFE keyPacket = (FFE)packet;
						keyId.D();
						FgL.dd(keyPacket.u(), 8, keyId);
						// Each key packet is reported as a recipient before decryption starts,
						// which is all ReadRecipients needs.
						r(keyId.i(), FgL.QN(keyPacket.X()));
					} else if (packet.u() == 9 || packet.u() == 18) {
						// ReadRecipients stops at the first encrypted data packet, after every key
						// packet before it has been reported.
						if (recipientInfoOnly) {
							return;
						}
						// packets holds every key packet read so far, and DecryptPackets searches
						// them for a usable session key.
						DecryptPackets(packet, packets, recipientInfoOnly, decrypt, verify, context);
					}
					break;
				case PacketStateSigned:
				case PacketStateLiteral:
					if (packet.u() == 11) {
						LogInfo("Starting to output message");
						FRO literal = (FRO)packet;
						// If the recursive attempt throws, literal.E() is called and the literal
						// is then copied out as ordinary data.
						if (iya) {
							try {
								LogInfo("trying to recursive decode.");
								FEX nestedContext = new FEX();
								ReadPackets((FEj)literal, recipientInfoOnly, decrypt, verify, nestedContext);
							} catch (Exception) {
								LogInfo("Rrecursive decode fail, rolling back.");
								literal.E();
							}
						}
						try {
							int read;
							do {
								// The loop ends when ne returns a negative count; zero-length
								// reads are skipped.
								read = literal.ne(buffer, 131072);
								if (read > 0) {
									if (verify) {
										// When no one-pass or earlier signature has registered a
										// hash, all seven standard hashes are computed, so a
										// signature that follows the literal can still find its
										// algorithm in context.i.
										if (context.T.v() <= 0) {
											for (int h = 0; h < 7; h++) {
												context.i.SA(OpenPgpConstants.HashAlgorithmIds[h]);
												HashAlgorithm hash = FgL.B((int)OpenPgpConstants.HashAlgorithmIds[h]);
												ListAddProxy.R<object, ArrayList>(context.T, hash, 627, 528);
											}
										}
										try {
											for (int h = 0; h < context.T.v(); h++) {
												HashAlgorithm hash = (HashAlgorithm)context.T.r(h);
												FgL.f(hash, buffer, 0, read);
											}
										} catch (CryptographicException ex) {
											throw new CodedException(ex);
										}
									}
									base.T.ck(buffer, 0, read);
								}
							} while (read >= 0);
						} catch (IOException ex) {
							throw new CodedException(ex, 116, "Error writing data.");
						}
						base.d.m(literal.P());
						LogInfo("Finished outputting message");
						// Signatures read before the literal are checked now, when their hashes
						// cover the whole content.
						for (int s = 0; s < pendingSignatures.v(); s++) {
							LogInfo("Starting to verify message");
							FFS signature = (FFS)pendingSignatures.r(s);
							VerifyWithHashes(signature, context.i, context.T);
							LogInfo("Finished verifying message");
							RXH.a<ArrayList>(pendingSignatures, 487, 411);
						}
					} else if (packet.u() == 2) {
						if (verify) {
							// With no one-pass signature pending, a signature packet comes before
							// its data. It is kept, and a hash of its algorithm is registered for
							// the literal that follows.
							if (context.t <= 0) {
								FFS signature = (FFS)packet;
								int hashId = signature.f();
								ListAddProxy.R<object, ArrayList>(pendingSignatures, packet, 467, 432);
								context.i.SA((byte)(hashId & 255));
								HashAlgorithm hash = FgL.B(hashId);
								ListAddProxy.R<object, ArrayList>(context.T, hash, 224, 131);
							} else {
								// Otherwise this signature closes a one-pass signature read
								// earlier, whose hash has already covered the literal.
								LogInfo("Starting to verify message");
								context.t--;
								VerifyWithHashes((FFS)packet, context.i, context.T);
								LogInfo("Finished verifying message");
							}
						} else {
							// When not verifying, a signature only raises error event 119, and
							// decoding continues.
							S(119, "A signature was detected, but not verified.");
						}
					}
					break;
				case PacketStateCompressed:
					if (packet.u() == 8) {
						LogInfo("Starting to decompress message");
						ReadPackets((FEj)(FRL)packet, recipientInfoOnly, decrypt, verify, context);
						LogInfo("Finished decompressing message");
					}
					break;
				case PacketStateOnePassSigned:
					LogInfo("Found One-pass signature, starting to compute hash");
					if (verify) {
						// The count is kept only when verifying, so the final check cannot fail
						// for plain decryption.
						context.t++;
						FRX onePass = (FRX)packet;
						context.i.SA((byte)(onePass.u() & 255));
						HashAlgorithm hash = FgL.B(onePass.u());
						ListAddProxy.R<object, ArrayList>(context.T, hash, 157, 254);
					}
					// Returning to None lets the next packet (another one-pass packet, or the
					// literal) choose its own state.
					state = PacketStateNone;
					break;
				}
			}
			if (context.t > 0 || pendingSignatures.v() > 0) {
				throw new CodedException(134, "Unsupported signature structure.");
			}
		}

		/// <summary>
		/// Recovers the session key from every key packet collected so far and prepares the
		/// encrypted packet for streaming decryption with it. The plaintext packets are then read
		/// recursively with the same context. For type 18, X() runs after the inner packets are
		/// consumed.
		/// </summary>
		private void DecryptPackets(FRS encrypted, ObjectVector packets, bool recipientInfoOnly, bool decrypt, bool verify, FEX context) {
			GrowableByteBuffer sessionKey = new GrowableByteBuffer();
			byte algorithm = RecoverSessionKey(packets, 0, packets.v(), sessionKey);
			LogVerbose("Decrypted packets:");
			if (encrypted.u() == 9) {
				Fgd data = (Fgd)encrypted;
				data.S(sessionKey.w(), sessionKey.O(), algorithm);
				ReadPackets((FEj)data, recipientInfoOnly, decrypt, verify, context);
			} else if (encrypted.u() == 18) {
				FgS data = (FgS)encrypted;
				data.P(sessionKey.w(), sessionKey.O(), algorithm);
				ReadPackets((FEj)data, recipientInfoOnly, decrypt, verify, context);
				data.X();
			}
		}

		/// <summary>
		/// Searches packets in [start, end) until sessionKey holds data. The first pass tries
		/// secret keys matched directly by id, and for type 3 packets the value of m() when
		/// FgL.pa(m()) is false. The second pass retries type 1 packets with pattern-resolved keys,
		/// so a direct key or the m() value takes priority over a pattern entry. Throws 130 if
		/// nothing yields a key, and 125 if the algorithm is not among the eight in
		/// OpenPgpConstants.k.
		/// </summary>
		private byte RecoverSessionKey(ObjectVector packets, int start, int end, GrowableByteBuffer sessionKey) {
			GrowableByteBuffer keyId = new GrowableByteBuffer();
			byte algorithm = 0;
			for (int i = start; sessionKey.O() <= 0 && i < end; i++) {
				FRS packet = (FRS)packets.r(i);
				if (packet.u() == 1) {
					FFE keyPacket = (FFE)packet;
					keyId.D();
					FgL.dd(keyPacket.u(), 8, keyId);
					FEa key = FindSecretKey(keyId.i(), false);
					if (key != null) {
						key.Jt(this);
						key.tJ(keyPacket);
						sessionKey.g(keyPacket.P(), keyPacket.Q());
						algorithm = keyPacket.J();
					}
				} else if (packet.u() == 3) {
					if (!FgL.pa(m())) {
						Fgv passphrasePacket = (Fgv)packet;
						passphrasePacket.K(m(), sessionKey);
						algorithm = passphrasePacket.u();
					}
				}
			}
			// The algorithm logged here comes from the first pass, or is 0 when that pass found
			// nothing.
			GrowableByteBuffer text = new GrowableByteBuffer();
			text.m("Symmetric algorithm is: ");
			text.S(FgL.Qx(algorithm));
			LogInfo(text.i());
			for (int i = start; sessionKey.O() <= 0 && i < end; i++) {
				FRS packet = (FRS)packets.r(i);
				if (packet.u() == 1) {
					FFE keyPacket = (FFE)packet;
					keyId.D();
					FgL.dd(keyPacket.u(), 8, keyId);
					FEa key = FindSecretKey(keyId.i(), true);
					if (key != null) {
						key.Jt(this);
						key.tJ(keyPacket);
						sessionKey.g(keyPacket.P(), keyPacket.Q());
						algorithm = keyPacket.J();
					}
				}
			}
			if (sessionKey.O() <= 0) {
				throw new CodedException(130, "The required decryption key was not specified.");
			}
			if (!FgL.w(OpenPgpConstants.k, 8, algorithm)) {
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("Unsupported symmetric algorithm: ");
				message.S(FgL.Qx(algorithm));
				message.S(".");
				throw new CodedException(125, message.i());
			}
			return algorithm;
		}

		/// <summary>
		/// Verifies a clear-signed armored stream. Hashes are prepared from the armor's Hash
		/// header, or all seven standard hashes are used when the header is absent. hashIds and
		/// hashes stay parallel so that VerifyWithHashes can find a hash by id. The clear text is
		/// written to output as read, while a canonicalised copy feeds the hashes; the signature
		/// block is then read, parsed and checked.
		/// </summary>
		private void VerifyClearSignedStream(FEY armor) {
			GrowableByteBuffer text = new GrowableByteBuffer();
			GrowableByteBuffer hashNames = new GrowableByteBuffer();
			hashNames.m(armor.w());
			ObjectVector hashes = new ObjectVector();
			GrowableByteBuffer hashIds = new GrowableByteBuffer();
			if (hashNames.O() > 0) {
				int end = 0;
				int start = 0;
				GrowableByteBuffer name = new GrowableByteBuffer();
				// Splits the header at commas. For "A,B" (length 3), the first search finds the
				// comma at 1 and "A" is taken; end becomes 2, the next search fails so end is 3
				// and "B" is taken; end then becomes 4 and the loop stops.
				do {
					start = end;
					end = hashNames.O(",", start);
					end = end < 0 ? hashNames.O() : end;
					name.P(hashNames.Sb(start), end - start);
					name.a();
					hashIds.SA(FgL.Qu(name.i()));
					HashAlgorithm hash = FgL.B((int)FgL.Qu(name.i()));
					ListAddProxy.R<object, ArrayList>(hashes, hash, 227, 128);
					end++;
				} while (end <= hashNames.O());
			} else {
				for (int i = 0; i < 7; i++) {
					hashIds.SA(OpenPgpConstants.HashAlgorithmIds[i]);
					HashAlgorithm hash = FgL.B((int)OpenPgpConstants.HashAlgorithmIds[i]);
					ListAddProxy.R<object, ArrayList>(hashes, hash, 186, 217);
				}
			}
			byte[] buffer = new byte[131072];
			GrowableByteBuffer canonical = new GrowableByteBuffer();
			GrowableByteBuffer pending = new GrowableByteBuffer();
			int read = 0;
			do {
				try {
					read = armor.K(buffer, 131072, true);
					if (read > 0) {
						canonical.D();
						// FgL.lF keeps any incomplete tail in pending for the next chunk, so the
						// result does not depend on where the chunks split.
						FgL.lF(buffer, read, false, canonical, pending);
						for (int i = 0; i < hashes.v(); i++) {
							HashAlgorithm hash = (HashAlgorithm)hashes.r(i);
							FgL.f(hash, canonical.w(), 0, canonical.O());
						}
						base.T.ck(buffer, 0, read);
					} else {
						GrowableByteBuffer rest = new GrowableByteBuffer();
						FgL.WJ(pending, rest);
						if (rest.O() > 0) {
							for (int i = 0; i < hashes.v(); i++) {
								HashAlgorithm hash = (HashAlgorithm)hashes.r(i);
								FgL.f(hash, rest.w(), rest.O());
							}
						}
					}
				} catch (IOException ex) {
					throw new CodedException(ex, 116, "Error writing data.");
				} catch (CryptographicException ex) {
					throw new CodedException(ex);
				}
			} while (read >= 0);
			GrowableByteBuffer signatureData = new GrowableByteBuffer();
			do {
				// The second pass, with false, returns the armored signature part, which is
				// collected in full before parsing.
				read = armor.K(buffer, 131072, false);
				if (read > 0) {
					signatureData.u(buffer, read);
				}
			} while (read >= 0);
			ObjectVector packets = new ObjectVector();
			FFn.v(packets, signatureData.w(), signatureData.O());
			text.m("Packets in clear signature: count = ");
			text.T(packets.v());
			LogVerbose(text.i());
			LogPackets(packets);
			for (int i = 0; i < packets.v(); i++) {
				FRS packet = (FRS)packets.r(i);
				if (packet.u() == 2) {
					VerifyWithHashes((FFS)packet, hashIds, hashes);
				}
			}
		}

		/// <summary>
		/// Reports the signature info, looks up the signer's public key and checks the signature
		/// with hash. When RequireValidSignature (settings.L) is on, a missing key throws 114 and a
		/// failed check throws 119, both before the status event fires. When it is off, the status
		/// is only reported.
		/// </summary>
		private void VerifySignature(FFS signature, HashAlgorithm hash) {
			GrowableByteBuffer keyId = new GrowableByteBuffer();
			FgL.dd(signature.ab(), 8, keyId);
			this.O(keyId.i(), FgL.QW(signature.f()), FgL.QN(signature.i()));
			int status = SignatureKeyNotFound;
			FEa key = FindPublicKey(keyId.i());
			if (key != null) {
				bool valid = key.B(signature, keyId.i(), hash);
				status = valid ? SignatureValid : SignatureInvalid;
			}
			if (settings.L) {
				if (status == SignatureKeyNotFound) {
					throw new CodedException(114, "The required signer key could not be found.");
				}
				if (status == SignatureInvalid) {
					throw new CodedException(119, "The signature could not be verified.");
				}
			}
			y(keyId.i(), status);
		}

		/// <summary>
		/// Creates one hash per signature packet (type 2), in packet order. The whole input is
		/// streamed through all of them, copied to base.T and counted for progress. The signatures
		/// are then verified in the same order, so the k-th signature packet uses the k-th hash.
		/// Empty input throws 141 unless AllowEmptyInput (base.a) is set.
		/// </summary>
		private void VerifyDetached(byte[] data, int length) {
			ObjectVector packets = new ObjectVector();
			GrowableByteBuffer text = new GrowableByteBuffer();
			FFn.v(packets, data, length);
			text.m("Packets in detached signature: count = ");
			text.T(packets.v());
			LogVerbose(text.i());
			LogPackets(packets);
			ObjectVector hashes = new ObjectVector();
			for (int i = 0; i < packets.v(); i++) {
				FRS packet = (FRS)packets.r(i);
				if (packet.u() == 2) {
					HashAlgorithm hash = FgL.B(((FFS)packet).f());
					ListAddProxy.R<object, ArrayList>(hashes, hash, 480, 387);
				}
			}
			try {
				byte[] buffer = new byte[131072];
				bool hasInput = false;
				int read;
				// A return of 0 or less from jR ends the input.
				while ((read = inputStream.jR(buffer)) > 0) {
					hasInput = true;
					for (int i = 0; i < hashes.v(); i++) {
						HashAlgorithm hash = (HashAlgorithm)hashes.r(i);
						FgL.f(hash, buffer, 0, read);
					}
					base.T.ck(buffer, 0, read);
					Vz(read);
				}
				if (!base.a && !hasInput) {
					throw new CodedException(141, FgL.pH(141));
				}
			} catch (IOException ex) {
				throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'ʰ', 672));
			} catch (CryptographicException ex) {
				throw new CodedException(ex);
			}
			int hashIndex = 0;
			for (int i = 0; i < packets.v(); i++) {
				FRS packet = (FRS)packets.r(i);
				if (packet.u() == 2) {
					HashAlgorithm hash = (HashAlgorithm)hashes.r(hashIndex++);
					VerifySignature((FFS)packet, hash);
				}
			}
		}

		/// <summary>
		/// Reads the whole input, or takes the detached signature data, into memory, and strips
		/// ASCII armor when the first byte indicates it. Clear-signed armor goes to
		/// VerifyClearSigned, and signature-only armor is accepted only with detached data. Other
		/// data is parsed into a packet list for DecodePacketList.
		/// </summary>
		private void DecodeInMemory() {
			GrowableByteBuffer data = new GrowableByteBuffer();
			bool detached = false;
			if (settings.djr != null && settings.djr.O() > 0 && (currentOperation == OperationVerify || currentOperation == OperationDecryptAndVerify)) {
				detached = true;
				LogInfo("Detached signature specified, starting to verify detached signature");
				if (FgL.pB(settings.djr.i())) {
					LoadDetachedSignatureFile();
				}
				data.SN(settings.djr);
				settings.djr.D();
			} else {
				ReadAll(inputStream, data);
				// With AllowEmptyInput on, empty input passes this check and the method returns
				// below without writing output.
				if (!base.a && data.O() <= 0) {
					throw new CodedException(141, FgL.pH(141));
				}
			}
			if (data.O() <= 0) {
				return;
			}
			RXH.a<ArrayList>(base.M, 469, 425);
			if (FgL.pu(data.w()[0])) {
				FEY armor = new FEY();
				LogInfo("Message is ASCII armored, starting to decode ASCII armor");
				armor.E(data, false);
				// From here the buffer holds the decoded binary packets instead of the armored
				// text.
				data.g(armor.Q(), armor.E());
				for (int i = 0; i < armor.v(); i++) {
					ListAddProxy.R<object, ArrayList>(base.M, new RLj(armor.D(i), armor.v(i)), 128, 227);
				}
				if (armor.O() == 6) {
					VerifyClearSigned(armor.X(), armor.Q(), armor.E());
					return;
				}
				if (armor.O() == 5) {
					if (detached) {
						VerifyDetached(armor.Q(), armor.E());
					} else {
						throw new CodedException(119, "Not a signed message.");
					}
					return;
				}
				if (this.dX == 0) {
					iya = false;
					int count = armor.v();
					for (int i = 0; i < count; i++) {
						GrowableByteBuffer header = new GrowableByteBuffer();
						header.m(armor.v(i));
						if (header.So("PGP Command Line") >= 0) {
							iya = true;
							LogVerbose("Found special Version header, will recursive decode the message.");
							break;
						}
					}
				}
			} else if (detached) {
				VerifyDetached(data.w(), data.O());
			}
			ObjectVector packets = new ObjectVector();
			FFn.v(packets, data.w(), data.O());
			LogInfo("Starting to decode packets");
			LogPackets(packets);
			DecodePacketList(packets, currentOperation == OperationReadRecipients, currentOperation == OperationDecrypt || currentOperation == OperationDecryptAndVerify, currentOperation == OperationVerify || currentOperation == OperationDecryptAndVerify);
			LogInfo("Finished decoding packets");
		}

		/// <summary>
		/// Processes an in-memory packet list as a state machine that rewrites the list as it goes.
		/// Decrypted and decompressed packets replace the packets they came from, verified
		/// signature packets are removed, and index-- makes the loop revisit the same position with
		/// the new contents. The loop runs up to index == packets.v() with a null packet, so a
		/// section that reaches the end of the list is still finished.
		/// </summary>
		private void DecodePacketList(ObjectVector packets, bool recipientInfoOnly, bool decrypt, bool verify) {
			if (packets == null || packets.v() <= 0) {
				return;
			}
			int state = PacketStateNone;
			int start = 0;
			GrowableByteBuffer text = new GrowableByteBuffer();
			for (int index = 0; index <= packets.v(); index++) {
				FRS packet = index < packets.v() ? (FRS)packets.r(index) : null;
				switch (state) {
				case PacketStateNone:
					if (packet == null) {
						return;
					}
					int type = packet.u();
					if (type == 1 || type == 3 || type == 9 || type == 18) {
						state = PacketStateEncrypted;
						LogInfo("Found encrypted packet");
					} else if (type == 2 || type == 4) {
						state = PacketStateSigned;
						LogInfo("Found signed packet");
					} else if (type == 8) {
						state = PacketStateCompressed;
						LogInfo("Found compressed packet");
					} else if (type == 11) {
						state = PacketStateLiteral;
						LogInfo("Found literal packet");
					} else if (type == 10) {
						LogInfo("Skip marker packet");
					} else {
						throw new CodedException(123, "Unknown PGP message type");
					}
					// Stepping back leaves start at this packet, so the chosen state handles it
					// first.
					if (state != PacketStateNone) {
						start = index;
						index--;
					}
					break;
				case PacketStateEncrypted:
					// The encrypted section lasts while packets are of type 1, 3, 9 or 18. For [1,
					// 1, 18]: the first packet sets the state with start 0, and indices 1 and 2
					// stay inside. At index 3 the packet is null, so [0, 3) is decrypted, the
					// three packets are removed, the plaintext packets are placed from position 0,
					// and index-- returns to 0 to start over on them.
					if (!(packet != null && (packet.u() == 1 || packet.u() == 3 || packet.u() == 9 || packet.u() == 18))) {
						if (recipientInfoOnly || decrypt) {
							ObjectVector decrypted = new ObjectVector();
							LogInfo("Starting to decrypt message");
							DecryptPacketRange(packets, start, index, recipientInfoOnly, decrypted);
							while (index > start) {
								packets.je(start);
								index--;
							}
							for (int i = 0; i < decrypted.v(); i++) {
								packets.Yo(decrypted.r(i), index + i);
							}
							LogInfo("Finished decrypting message");
						}
						// When neither decrypting nor reading recipients, the encrypted packets
						// are left in place and skipped.
						state = PacketStateNone;
						index--;
					}
					break;
				case PacketStateSigned:
					if (packet != null) {
						LogInfo("Starting to verify message");
						if (packet.u() == 4) {
							if (verify) {
								FRO literal = null;
								int depth = 0;
								int position;
								// Scans forward, counting one-pass packets up and signature
								// packets down, to find the signature that closes the first
								// one-pass packet and the literal inside it. For [4, 11, 2]: depth
								// becomes 1, the literal is noted, and the signature at position 2
								// brings depth back to 0.
								for (position = index; position < packets.v(); position++) {
									FRS next = (FRS)packets.r(position);
									if (next.u() == 4) {
										depth++;
									} else if (next.u() == 11) {
										literal = (FRO)next;
									} else if (next.u() == 2) {
										depth--;
										if (depth == 0) {
											break;
										}
									}
								}
								if (literal == null || position >= packets.v()) {
									throw new CodedException(134, "Unsupported signature structure.");
								}
								VerifyLiteral((FFS)packets.r(position), literal);
								// The signature at position is removed before the one-pass packet
								// at index, because index is lower and removing it first would
								// shift position.
								packets.je(position);
								packets.je(index);
								state = PacketStateNone;
								index--;
							}
						} else if (packet.u() == 2) {
							if (verify) {
								// A leading signature is checked against an immediately following
								// literal, which stays in the list to be written out.
								if (index + 1 < packets.v()) {
									FRS next = (FRS)packets.r(index + 1);
									if (next.u() == 11) {
										VerifyLiteral((FFS)packet, (FRO)next);
										packets.je(index);
										state = PacketStateNone;
										index--;
									}
								}
							} else {
								S(119, "A signature was detected, but not verified.");
							}
						}
						LogInfo("Finished verifying message");
					}
					break;
				case PacketStateCompressed:
					if (packet != null && packet.u() == 8) {
						ObjectVector inner = new ObjectVector();
						GrowableByteBuffer decompressed = new GrowableByteBuffer();
						LogInfo("Starting to decompress message");
						((FRL)packet).f(decompressed);
						FFn.v(inner, decompressed.w(), decompressed.O());
						text.m("Decompressed packets: count = ");
						text.T(inner.v());
						LogVerbose(text.i());
						LogPackets(inner);
						packets.je(index);
						for (int i = 0; i < inner.v(); i++) {
							packets.Yo(inner.r(i), index + i);
						}
						state = PacketStateNone;
						index--;
						LogInfo("Finished decompressing message");
					}
					break;
				case PacketStateLiteral:
					if (packet != null && packet.u() == 11) {
						LogInfo("Starting to output message");
						FRO literal = (FRO)packet;
						bool decodedNested = false;
						// If the recursive decode of the literal's content succeeds, its result
						// replaces the literal's own output; if it throws, the literal is written
						// as it is.
						if (iya) {
							try {
								LogInfo("trying to recursive decode.");
								ObjectVector nested = new ObjectVector();
								FFn.v(nested, literal.Q(), literal.N());
								LogInfo("Starting to decode packets");
								LogPackets(packets);
								DecodePacketList(nested, recipientInfoOnly, decrypt, verify);
								decodedNested = true;
							} catch (Exception) {
								LogInfo("Rrecursive decode finished.");
							}
						}
						if (!decodedNested) {
							try {
								base.T.ck(literal.Q(), 0, literal.N());
							} catch (IOException ex) {
								throw new CodedException(ex, 116, "Error writing data.");
							}
							base.d.m(literal.P());
							LogInfo("Finished outputing message");
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Finds the first position whose id in hashIds equals the signature's hash id, masked to
		/// one byte, and verifies with the hash at the same position in hashes after passing it
		/// through FgL.J. With duplicate ids the first wins; no match throws 119.
		/// </summary>
		private void VerifyWithHashes(FFS signature, GrowableByteBuffer hashIds, ObjectVector hashes) {
			for (int i = 0; i < hashIds.O(); i++) {
				if (signature.f() == (hashIds.Sp(i) & 255)) {
					HashAlgorithm hash = FgL.J((HashAlgorithm)hashes.r(i));
					VerifySignature(signature, hash);
					return;
				}
			}
			throw new CodedException(119, "Cannot find hash value.");
		}

		/// <summary>
		/// Hashes the literal's whole content (Q() for N() bytes) with a new hash of the
		/// signature's algorithm, then verifies.
		/// </summary>
		private void VerifyLiteral(FFS signature, FRO literal) {
			HashAlgorithm hash = FgL.B(signature.f());
			try {
				FgL.f(hash, literal.Q(), literal.N());
			} catch (CryptographicException ex) {
				throw new CodedException(ex);
			}
			VerifySignature(signature, hash);
		}

		/// <summary>
		/// Writes the clear text as converted by FgL.Wi, then checks each signature packet against
		/// a literal built from the form FgL.WJ makes of that text. S(116) is applied, as
		/// ClearSignInMemory does, so the signing and verifying sides hash the same packet form.
		/// </summary>
		private void VerifyClearSigned(string clearText, byte[] data, int length) {
			GrowableByteBuffer text = new GrowableByteBuffer();
			GrowableByteBuffer message = new GrowableByteBuffer();
			FgL.Wi(text, clearText);
			try {
				base.T.ck(text.w(), 0, text.O());
			} catch (IOException ex) {
				throw new CodedException(ex, 116, "Error writing data.");
			}
			ObjectVector packets = new ObjectVector();
			FFn.v(packets, data, length);
			message.m("Packets in clear signature: count = ");
			message.T(packets.v());
			LogVerbose(message.i());
			LogPackets(packets);
			GrowableByteBuffer canonical = new GrowableByteBuffer();
			FRO literal = new FRO();
			FgL.WJ(text, canonical);
			literal.C(canonical.w(), canonical.O());
			literal.S(116);
			for (int i = 0; i < packets.v(); i++) {
				FRS packet = (FRS)packets.r(i);
				if (packet.u() == 2) {
					VerifyLiteral((FFS)packet, literal);
				}
			}
		}

		/// <summary>
		/// Reports every key packet in [start, end) as a recipient and stops there for
		/// ReadRecipients. Otherwise it recovers the session key and decrypts each type 9 or 18
		/// packet into plain, parsing the plaintext packets into output. Packets of other types in
		/// the range add nothing.
		/// </summary>
		private void DecryptPacketRange(ObjectVector packets, int start, int end, bool recipientInfoOnly, ObjectVector output) {
			GrowableByteBuffer keyId = new GrowableByteBuffer();
			for (int i = start; i < end; i++) {
				FRS packet = (FRS)packets.r(i);
				if (packet.u() == 1) {
					FFE keyPacket = (FFE)packet;
					keyId.D();
					FgL.dd(keyPacket.u(), 8, keyId);
					r(keyId.i(), FgL.QN(keyPacket.X()));
				}
			}
			if (recipientInfoOnly) {
				return;
			}
			GrowableByteBuffer sessionKey = new GrowableByteBuffer();
			byte algorithm = RecoverSessionKey(packets, start, end, sessionKey);
			LogVerbose("Decrypted packets:");
			GrowableByteBuffer plain = new GrowableByteBuffer();
			for (int i = start; i < end; i++) {
				FRS packet = (FRS)packets.r(i);
				plain.D();
				if (packet.u() == 9) {
					((Fgd)packet).r(sessionKey.w(), sessionKey.O(), algorithm, plain);
				} else if (packet.u() == 18) {
					FgS protectedData = (FgS)packet;
					protectedData.Q(sessionKey.w(), sessionKey.O(), algorithm, plain);
					protectedData.X();
				}
				if (plain.O() > 0) {
					FFn.v(output, plain.w(), plain.O());
				}
			}
			LogPackets(output);
		}

		/// <summary>
		/// Builds a chain of writers: literal, then compressor, then encrypted-data writer, then
		/// the armor writer over base.T, leaving out any layer that is off. Session key packets go
		/// into the layer beneath encryption before encryption starts. One-pass signature packets
		/// come before the literal, and signature packets after it, made with the hash updated on
		/// every input chunk. Clear signing takes its own path, and detached signing takes the
		/// in-memory path.
		/// </summary>
		private void EncodeStreaming() {
			bool sign = currentOperation == OperationSign || currentOperation == OperationSignAndEncrypt;
			if (sign && base.O) {
				LogInfo("Clear signature selected, encryption and compression will be ignored");
				ClearSignStreaming();
				return;
			}
			if (sign && detachedSignature) {
				EncodeInMemory();
				return;
			}
			FEY armor = new FEY();
			AddHeaders(armor);
			armor.y(settings.n);
			armor.T(y() ? 0 : 99);
			armor.SD(base.T);
			// Compression is on when FgL.QM gives a non-zero code for the effective name.
			bool compress = FgL.QM(a()) != 0;
			bool encrypt = currentOperation == OperationEncrypt || currentOperation == OperationSignAndEncrypt;
			if (encrypt && FgL.QF(yx()) == 0) {
				encrypt = false;
			}
			// output always refers to the innermost writer built so far; each new layer is linked
			// to the previous one through S(output).
			FEw output = armor;
			GrowableByteBuffer text = new GrowableByteBuffer();
			Fgd encryptedData = new Fgd();
			FgS protectedData = new FgS();
			FRL compressor = new FRL();
			if (encrypt) {
				text.m("Starting to encrypt, encryption algorithm is ");
				text.S(B());
				LogInfo(text.i());
				if (base.n) {
					protectedData.S(output);
					WriteSessionKeys(output, protectedData);
					output = protectedData;
				} else {
					encryptedData.S(output);
					WriteSessionKeys(output, encryptedData);
					output = encryptedData;
				}
			}
			if (compress) {
				text.m("Starting to compress, compression algorithm is ");
				text.S(a());
				LogInfo(text.i());
				compressor.S(output);
				compressor.B(df);
				compressor.u(FgL.QM(a()));
				LogPacket(compressor);
				output = compressor;
			}
			ObjectVector signers = settings.Q;
			HashAlgorithm hash = null;
			if (sign) {
				text.m("Starting one pass signature, signing algorithm is ");
				text.S(yo());
				LogInfo(text.i());
				byte hashId = FgL.Qu(yo());
				if (!FgL.w(OpenPgpConstants.HashAlgorithmIds, 7, hashId)) {
					GrowableByteBuffer message = new GrowableByteBuffer();
					message.m("Unsupported signing algorithm: ");
					message.S(yo());
					message.S(".");
					throw new CodedException(126, message.i());
				}
				GrowableByteBuffer packetData = new GrowableByteBuffer();
				ObjectVector signaturePackets = new ObjectVector();
				hash = FgL.B((int)hashId);
				CreateSignatures(hash, signers, signaturePackets, true, false);
				LogPackets(signaturePackets);
				FFn.r(signaturePackets, packetData);
				// One-pass packets are written into the innermost layer, so they are compressed
				// and encrypted along with the data.
				output.nc(packetData.w(), packetData.O());
			}
			LogInfo("Starting to write PGPLiteralDataPacket");
			FRO literal = new FRO();
			// The literal's name is the Filename option if it is set; otherwise FgL.Wv derives one
			// from inputFile and also stores it in base.d.
			if (base.d.O() > 0) {
				literal.P(base.d.i());
			} else if (inputFile.O() > 0) {
				FgL.Wv(inputFile.i(), base.d);
				literal.P(base.d.i());
			}
			literal.S(output);
			LogPacket(literal);
			int read = 0;
			byte[] buffer = new byte[131072];
			bool hasInput = false;
			do {
				try {
					read = inputStream.cY(buffer, 0, 131072);
				} catch (IOException ex) {
					throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), '͕', 837));
				}
				if (read > 0) {
					hasInput = true;
					literal.nc(buffer, read);
					if (sign) {
						try {
							FgL.f(hash, buffer, read);
						} catch (CryptographicException ex) {
							throw new CodedException(ex);
						}
					}
				}
				// Vz ignores the final negative count, so only real bytes advance progress.
				Vz(read);
			} while (read >= 0);
			if (!base.a && !hasInput) {
				throw new CodedException(141, FgL.pH(141));
			}
			// The literal is ended with false, the trailing signatures are written next, and only
			// then is the chain ended with true on output.
			literal.Vd(false);
			LogInfo("Finished writing PGPLiteralDataPacket");
			if (sign) {
				text.m("Starting signing, signing algorithm is ");
				text.S(yo());
				LogInfo(text.i());
				GrowableByteBuffer packetData = new GrowableByteBuffer();
				ObjectVector signaturePackets = new ObjectVector();
				// The same hash that saw every input chunk produces the trailing signatures, which
				// match the one-pass packets written earlier.
				CreateSignatures(hash, signers, signaturePackets, false, true);
				LogPackets(signaturePackets);
				FFn.r(signaturePackets, packetData);
				output.nc(packetData.w(), packetData.O());
				LogInfo("Finished signing");
			}
			output.Vd(true);
			if (compress) {
				LogInfo("Finished compressing data");
			}
			if (encrypt) {
				LogInfo("Finished encrypting data");
			}
		}

		/// <summary>
		/// Writes session key packets into output ahead of the encrypted data, then gives the same
		/// key and algorithm to data, cast to FgS or Fgd according to base.n, the same flag the
		/// caller used to choose the type. A cipher for which QF gives 0 writes nothing; one not
		/// listed in OpenPgpConstants.k throws 125.
		/// </summary>
		private void WriteSessionKeys(FEw output, FRv data) {
			byte algorithm = FgL.QF(B());
			if (algorithm == 0) {
				return;
			}
			if (!FgL.w(OpenPgpConstants.k, 8, algorithm)) {
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("Unsupported symmetric algorithm: ");
				message.S(B());
				message.S(".");
				throw new CodedException(125, message.i());
			}
			GrowableByteBuffer sessionKey = new GrowableByteBuffer();
			ObjectVector keyPackets = new ObjectVector();
			CreateSessionKeyPackets(keyPackets, sessionKey);
			LogPackets(keyPackets);
			GrowableByteBuffer packetData = new GrowableByteBuffer();
			FFn.r(keyPackets, packetData);
			output.nc(packetData.w(), packetData.O());
			if (base.n) {
				((FgS)data).u(sessionKey.w(), sessionKey.O(), algorithm);
			} else {
				((Fgd)data).D(sessionKey.w(), sessionKey.O(), algorithm);
			}
		}

		/// <summary>
		/// Writes a clear-signed armored message. Each input chunk goes to the armor as text, while
		/// a converted and canonicalised copy updates the hash, and pending carries any unfinished
		/// tail between chunks. At end of input the tail is converted, finished by WJ and hashed;
		/// signature packets from every active signer are then appended and the armor finished.
		/// Encryption, compression and detached settings are not consulted.
		/// </summary>
		private void ClearSignStreaming() {
			byte hashId = FgL.Qu(yo());
			if (!FgL.w(OpenPgpConstants.HashAlgorithmIds, 7, hashId)) {
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("Unsupported signing algorithm: ");
				message.S(yo());
				message.S(".");
				throw new CodedException(126, message.i());
			}
			FEY armor = new FEY();
			AddHeaders(armor);
			armor.T(6);
			armor.L(yo());
			HashAlgorithm hash = FgL.B((int)hashId);
			armor.SD(base.T);
			LogInfo("Starting to write message");
			int read = 0;
			byte[] buffer = new byte[131072];
			bool hasInput = false;
			GrowableByteBuffer canonical = new GrowableByteBuffer();
			GrowableByteBuffer converted = new GrowableByteBuffer();
			GrowableByteBuffer pending = new GrowableByteBuffer();
			do {
				try {
					read = inputStream.cY(buffer, 0, 131072);
				} catch (IOException ex) {
					throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'Ă', 274));
				}
				if (read > 0) {
					hasInput = true;
					armor.m(buffer, read, true);
					try {
						canonical.D();
						converted.D();
						FgL.a(buffer, read, converted);
						FgL.lF(converted.w(), converted.O(), false, canonical, pending);
						FgL.f(hash, canonical.w(), canonical.O());
					} catch (CryptographicException ex) {
						throw new CodedException(ex);
					}
				} else {
					GrowableByteBuffer rest = new GrowableByteBuffer();
					converted.D();
					FgL.a(pending.w(), pending.O(), converted);
					FgL.WJ(converted, rest);
					if (rest.O() > 0) {
						try {
							FgL.f(hash, rest.w(), rest.O());
						} catch (CryptographicException ex) {
							throw new CodedException(ex);
						}
					}
				}
				Vz(read);
			} while (read >= 0);
			if (!base.a && !hasInput) {
				throw new CodedException(141, FgL.pH(141));
			}
			LogInfo("Finished writing message");
			GrowableByteBuffer text = new GrowableByteBuffer();
			text.m("Starting signing, signing algorithm is ");
			text.S(yo());
			LogInfo(text.i());
			ObjectVector signers = settings.Q;
			ObjectVector signaturePackets = new ObjectVector();
			CreateSignatures(hash, signers, signaturePackets, false, true);
			LogInfo("Finished signing");
			GrowableByteBuffer packetData = new GrowableByteBuffer();
			FFn.r(signaturePackets, packetData);
			armor.nc(packetData.w(), packetData.O());
			armor.Vd(true);
		}

		/// <summary>
		/// Called twice per streaming signature: once with onePass to make one one-pass packet per
		/// active signer, and once with finish to make the matching signature packets. Neither flag
		/// does nothing, and both flags throw 508. Before each new one-pass packet is added,
		/// i(true) is called on every one-pass packet already in the list, so only the last one
		/// added lacks it. No active signer throws 120.
		/// </summary>
		private void CreateSignatures(HashAlgorithm hash, ObjectVector signers, ObjectVector packets, bool onePass, bool finish) {
			if (!onePass && !finish) {
				return;
			}
			if (onePass && finish) {
				throw new CodedException(508, "Should not happen!");
			}
			byte hashId = FgL.Qu(yo());
			int count = 0;
			for (int i = 0; i < signers.v(); i++) {
				FEa key = (FEa)signers.r(i);
				if (!key.f()) {
					continue;
				}
				count++;
				if (onePass) {
					for (int j = 0; j < packets.v(); j++) {
						FRS packet = (FRS)packets.r(j);
						if (packet.u() == 4) {
							((FRX)packet).i(true);
						}
					}
					FRX onePassPacket = new FRX();
					key.nI(hashId, onePassPacket);
					ListAddProxy.R<object, ArrayList>(packets, onePassPacket, 125, 30);
				}
				if (finish) {
					FFS signature = new FFS();
					// Each signer signs with its own result of FgL.J(hash), not with hash itself.
					HashAlgorithm hashCopy = FgL.J(hash);
					key.Jt(this);
					key.H(hashCopy, hashId, signature);
					ListAddProxy.R<object, ArrayList>(packets, signature, 752, 659);
				}
			}
			if (count == 0) {
				throw new CodedException(120, "A signing key was not specified.");
			}
		}

		/// <summary>
		/// Builds the whole message as a packet list: the literal, then signature packets around
		/// it, then one compressed packet holding them, then session key packets plus one encrypted
		/// packet. The list is serialised, armored if y() is set (type 5 for a detached signature,
		/// 0 otherwise), and written to base.T in one call. Detached signing produces signature
		/// packets only, and clear signing has its own path.
		/// </summary>
		private void EncodeInMemory() {
			bool sign = currentOperation == OperationSign || currentOperation == OperationSignAndEncrypt;
			if (sign && base.O) {
				LogInfo("Clear signature selected, encryption and compression will be ignored");
				ClearSignInMemory();
				return;
			}
			ObjectVector packets = new ObjectVector();
			if (detachedSignature) {
				LogInfo("Detached signature selected, encryption and compression will be ignored");
				SignDetached(packets);
			} else {
				bool compress = FgL.QM(a()) != 0;
				bool encrypt = currentOperation == OperationEncrypt || currentOperation == OperationSignAndEncrypt;
				if (encrypt && FgL.QF(yx()) == 0) {
					encrypt = false;
				}
				FRO literal = new FRO();
				GrowableByteBuffer data = new GrowableByteBuffer();
				LogInfo("Starting to build PGPLiteralDataPacket");
				ReadAll(inputStream, data);
				// Empty input is rejected with 141 unless AllowEmptyInput is set.
				if (!base.a && data.O() <= 0) {
					throw new CodedException(141, FgL.pH(141));
				}
				if (base.d.O() > 0) {
					literal.P(base.d.i());
				} else if (inputFile.O() > 0) {
					FgL.Wv(inputFile.i(), base.d);
					literal.P(base.d.i());
				}
				literal.C(data.w(), data.O());
				LogPacket(literal);
				LogInfo("Finished building PGPLiteralDataPacket");
				GrowableByteBuffer text = new GrowableByteBuffer();
				if (sign) {
					text.m("Starting signing, signing algorithm is ");
					text.S(yo());
					LogInfo(text.i());
					RXH.a<ArrayList>(packets, 760, 644);
					SignLiteral(literal, packets);
					LogPackets(packets);
					LogInfo("Finished signing");
				} else {
					ListAddProxy.R<object, ArrayList>(packets, literal, 286, 381);
				}
				if (compress) {
					text.m("Starting to compress, compression algorithm is ");
					text.S(a());
					LogInfo(text.i());
					FRL compressed = new FRL();
					GrowableByteBuffer packetData = new GrowableByteBuffer();
					compressed.B(df);
					compressed.u(FgL.QM(a()));
					// The current packets are serialised into the compressed packet, and the list
					// is then rebuilt to hold only that packet.
					FFn.r(packets, packetData);
					compressed.D(packetData.w(), packetData.O());
					RXH.a<ArrayList>(packets, 424, 468);
					ListAddProxy.R<object, ArrayList>(packets, compressed, 99, 0);
					LogPackets(packets);
					LogInfo("Finished compressing data");
				}
				if (encrypt) {
					text.m("Starting to encrypt, encryption algorithm is ");
					text.S(B());
					LogInfo(text.i());
					EncryptPackets(packets);
					LogPackets(packets);
					LogInfo("Finished encrypting data");
				}
			}
			LogInfo("Starting to write output");
			LogPackets(packets);
			GrowableByteBuffer output = new GrowableByteBuffer();
			FFn.r(packets, output);
			RXH.a<ArrayList>(packets, 91, 39);
			if (y()) {
				FEY armor = new FEY();
				AddHeaders(armor);
				armor.y(settings.n);
				armor.T(detachedSignature ? 5 : 0);
				armor.D(output.w(), output.O());
				output.D();
				armor.u(output);
			}
			try {
				base.T.ck(output.w(), 0, output.O());
			} catch (IOException ex) {
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("An I/O exception has occurred: ");
				message.S(CodedException.P(ex));
				throw new CodedException(116, message.i());
			}
			LogInfo("Finished writing output");
		}

		/// <summary>
		/// Copies the headers in base.M into the armor writer, skipping any name the armor already
		/// has, so for duplicate names the first one wins. Each new header raises the header count
		/// by one and fills the new slot, at the index equal to the old count.
		/// </summary>
		private void AddHeaders(FEY armor) {
			for (int i = 0; i < base.M.v(); i++) {
				RLj header = (RLj)base.M.r(i);
				string name = header.T();
				string value = header.v();
				if (armor.m(name) < 0) {
					int count = armor.v();
					armor.S(count + 1);
					armor.f(count, name);
					armor.P(count, value);
				}
			}
		}

		/// <summary>
		/// Keeps hashes and activeSigners parallel with the signer list: active keys get a hash and
		/// flag 1, others get null and 0. All input is hashed by each active signer's hash without
		/// being copied to output, then each active signer's signature packet is appended in list
		/// order. With no active signer it throws 120 before any input is read.
		/// </summary>
		private void SignDetached(ObjectVector packets) {
			byte hashId = FgL.Qu(yo());
			if (!FgL.w(OpenPgpConstants.HashAlgorithmIds, 7, hashId)) {
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("Unsupported signing algorithm: ");
				message.S(yo());
				message.S(".");
				throw new CodedException(126, message.i());
			}
			ObjectVector signers = settings.Q;
			int count = 0;
			ObjectVector hashes = new ObjectVector();
			GrowableByteBuffer activeSigners = new GrowableByteBuffer();
			for (int i = 0; i < signers.v(); i++) {
				FEa key = (FEa)signers.r(i);
				if (key.f()) {
					HashAlgorithm hash = FgL.B((int)hashId);
					activeSigners.SA(1);
					ListAddProxy.R<object, ArrayList>(hashes, hash, 795, 888);
					count++;
				} else {
					ListAddProxy.R<object, ArrayList>(hashes, null, 515, 608);
					activeSigners.SA(0);
				}
			}
			if (count == 0) {
				throw new CodedException(120, "A signing key was not specified.");
			}
			try {
				byte[] buffer = new byte[131072];
				bool hasInput = false;
				int read;
				while ((read = inputStream.jR(buffer)) > 0) {
					hasInput = true;
					for (int i = 0; i < hashes.v(); i++) {
						if (activeSigners.Sp(i) != 0 && hashes.r(i) != null) {
							HashAlgorithm hash = (HashAlgorithm)hashes.r(i);
							FgL.f(hash, buffer, 0, read);
						}
					}
					Vz(read);
				}
				if (!base.a && !hasInput) {
					throw new CodedException(141, FgL.pH(141));
				}
			} catch (IOException ex) {
				throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'μ', 940));
			} catch (CryptographicException ex) {
				throw new CodedException(ex);
			}
			for (int i = 0; i < signers.v(); i++) {
				FEa key = (FEa)signers.r(i);
				if (key.f()) {
					FFS signature = new FFS();
					key.Jt(this);
					key.H((HashAlgorithm)hashes.r(i), hashId, signature);
					ListAddProxy.R<object, ArrayList>(packets, signature, 151, 244);
				}
			}
		}

		/// <summary>
		/// Reads all input, converts it with FgL.a and canonicalises it with WJ, signs a literal
		/// built from that form, and keeps only the signature packets (type 2). The armor gets type
		/// 6, the original input as clear text through FgL.Q, and the hash name header, and is
		/// written in one piece.
		/// </summary>
		private void ClearSignInMemory() {
			GrowableByteBuffer data = new GrowableByteBuffer();
			GrowableByteBuffer canonical = new GrowableByteBuffer();
			GrowableByteBuffer converted = new GrowableByteBuffer();
			FRO literal = new FRO();
			ReadAll(inputStream, data);
			FgL.a(data.w(), data.O(), converted);
			FgL.WJ(converted, canonical);
			// The empty-input check uses the canonical form, not the raw input.
			if (!base.a && canonical.O() <= 0) {
				throw new CodedException(141, FgL.pH(141));
			}
			literal.C(canonical.w(), canonical.O());
			literal.S(116);
			ObjectVector signatures = new ObjectVector();
			ObjectVector signedPackets = new ObjectVector();
			SignLiteral(literal, signedPackets);
			for (int i = 0; i < signedPackets.v(); i++) {
				FRS packet = (FRS)signedPackets.r(i);
				if (packet.u() == 2) {
					ListAddProxy.R<object, ArrayList>(signatures, packet, 577, 546);
				}
			}
			FEY armor = new FEY();
			GrowableByteBuffer text = new GrowableByteBuffer();
			GrowableByteBuffer output = new GrowableByteBuffer();
			AddHeaders(armor);
			armor.T(6);
			FgL.Q(text, data.w(), 0, data.O());
			armor.N(text.i());
			armor.L(yo());
			converted.D();
			FFn.r(signatures, converted);
			armor.D(converted.w(), converted.O());
			armor.u(output);
			try {
				base.T.ck(output.w(), 0, output.O());
			} catch (IOException ex) {
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("An I/O exception has occurred: ");
				message.S(CodedException.P(ex));
				throw new CodedException(ex, 116, message.i());
			}
		}

		/// <summary>
		/// Adds the literal, then for each active signer hashes the literal's content with a new
		/// hash and signs it. After i(true) is called on the one-pass packets already present, the
		/// new one-pass packet is placed at the literal's position and its signature right after
		/// the literal. No active signer throws 120.
		/// </summary>
		private void SignLiteral(FRO literal, ObjectVector packets) {
			byte hashId = FgL.Qu(yo());
			if (!FgL.w(OpenPgpConstants.HashAlgorithmIds, 7, hashId)) {
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("Unsupported signing algorithm: ");
				message.S(yo());
				message.S(".");
				throw new CodedException(126, message.i());
			}
			ObjectVector signers = settings.Q;
			int count = 0;
			ListAddProxy.R<object, ArrayList>(packets, literal, 966, 933);
			for (int i = 0; i < signers.v(); i++) {
				FEa key = (FEa)signers.r(i);
				if (!key.f()) {
					continue;
				}
				FRX onePass = new FRX();
				key.nI(hashId, onePass);
				HashAlgorithm hash = FgL.B((int)hashId);
				try {
					FgL.f(hash, literal.Q(), literal.N());
				} catch (CryptographicException ex) {
					throw new CodedException(ex);
				}
				FFS signature = new FFS();
				key.Jt(this);
				key.H(hash, hashId, signature);
				count++;
				for (int j = 0; j < packets.v(); j++) {
					FRS packet = (FRS)packets.r(j);
					if (packet.u() == 4) {
						((FRX)packet).i(true);
					} else if (packet.u() == 11) {
						packets.Yo(signature, j + 1);
						packets.Yo(onePass, j);
						break;
					}
				}
			}
			if (count == 0) {
				throw new CodedException(120, "A signing key was not specified.");
			}
		}

		/// <summary>
		/// Replaces the packet list with session key packets followed by one encrypted packet over
		/// the serialised former list, using FgS when base.n is set and Fgd otherwise. When QF
		/// gives 0, the list is left unencrypted.
		/// </summary>
		private void EncryptPackets(ObjectVector packets) {
			byte algorithm = FgL.QF(B());
			if (algorithm == 0) {
				return;
			}
			if (!FgL.w(OpenPgpConstants.k, 8, algorithm)) {
				GrowableByteBuffer message = new GrowableByteBuffer();
				message.m("Unsupported symmetric algorithm: ");
				message.S(B());
				message.S(".");
				throw new CodedException(125, message.i());
			}
			GrowableByteBuffer data = new GrowableByteBuffer();
			FFn.r(packets, data);
			RXH.a<ArrayList>(packets, 423, 475);
			GrowableByteBuffer sessionKey = new GrowableByteBuffer();
			CreateSessionKeyPackets(packets, sessionKey);
			if (base.n) {
				FgS protectedData = new FgS();
				protectedData.v(sessionKey.w(), sessionKey.O(), algorithm, data.w(), data.O());
				ListAddProxy.R<object, ArrayList>(packets, protectedData, 769, 866);
			} else {
				Fgd encryptedData = new Fgd();
				encryptedData.w(sessionKey.w(), sessionKey.O(), algorithm, data.w(), data.O());
				packets.Add(encryptedData);
			}
		}

		/// <summary>
		/// When FgL.pa(m()) is false, a single Fgv packet derives the session key from m().
		/// Otherwise a key of FgL.pS(algorithm) / 8 bytes is filled by FgL.a (a value of 128 gives
		/// 16 bytes), and every recipient with w() or f() true gets its own FFE packet carrying
		/// that same key. No qualifying recipient throws 123.
		/// </summary>
		private void CreateSessionKeyPackets(ObjectVector packets, GrowableByteBuffer sessionKey) {
			byte algorithm = FgL.QF(B());
			if (!FgL.pa(m())) {
				Fgv passphrasePacket = new Fgv();
				passphrasePacket.a(algorithm);
				passphrasePacket.K(m(), sessionKey);
				ListAddProxy.R<object, ArrayList>(packets, passphrasePacket, 297, 330);
			} else {
				int length = FgL.pS(algorithm) / 8;
				sessionKey.D();
				FgL.a(sessionKey, length);
				ObjectVector recipients = settings.W;
				int count = 0;
				for (int i = 0; i < recipients.v(); i++) {
					FEa key = (FEa)recipients.r(i);
					if (key.w() || key.f()) {
						count++;
						FFE keyPacket = new FFE();
						keyPacket.u(algorithm);
						keyPacket.J(sessionKey.w(), sessionKey.O());
						key.ti(keyPacket);
						ListAddProxy.R<object, ArrayList>(packets, keyPacket, 96, 3);
					}
				}
				if (count == 0) {
					throw new CodedException(123, "An encryption key was not specified.");
				}
			}
		}

		/// <summary>
		/// Searches settings.t in two passes. The first looks for an entry matched directly by Ji
		/// with a non-null qO(); the second asks entries whose T() text satisfies Sc("*") to
		/// resolve the id through tQ. A direct match anywhere in the list wins over a resolved one,
		/// and null means no key.
		/// </summary>
		private FEa FindPublicKey(string keyId) {
			ObjectVector keys = settings.t;
			for (int i = 0; i < keys.v(); i++) {
				FEa key = (FEa)keys.r(i);
				if (key.Ji(keyId) && key.qO() != null) {
					return key;
				}
			}
			GrowableByteBuffer pattern = new GrowableByteBuffer();
			for (int i = 0; i < keys.v(); i++) {
				FEa key = (FEa)keys.r(i);
				pattern.m(key.T());
				if (pattern.Sc("*")) {
					FEa match = key.tQ(keyId);
					if (match != null && match.qO() != null) {
						return match;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The same two-pass search over settings.Q, requiring f() to be true. The second pass runs
		/// only when allowPatterns is set, which RecoverSessionKey does only on its own second
		/// pass.
		/// </summary>
		private FEa FindSecretKey(string keyId, bool allowPatterns) {
			ObjectVector keys = settings.Q;
			for (int i = 0; i < keys.v(); i++) {
				FEa key = (FEa)keys.r(i);
				if (key.Ji(keyId) && key.f()) {
					return key;
				}
			}
			if (!allowPatterns) {
				return null;
			}
			GrowableByteBuffer pattern = new GrowableByteBuffer();
			for (int i = 0; i < keys.v(); i++) {
				FEa key = (FEa)keys.r(i);
				pattern.m(key.T());
				if (pattern.Sc("*")) {
					FEa match = key.tQ(keyId);
					if (match != null && match.f()) {
						return match;
					}
				}
			}
			return null;
		}

		private void LogInfo(string message) {
			if (logLevel >= 1) {
				Kr(message);
			}
		}

		private void LogVerbose(string message) {
			if (logLevel >= 2) {
				Kr(message);
			}
		}

		private void LogDebug(string message) {
			if (logLevel >= 3) {
				Kr(message);
			}
		}

		/// <summary>
		/// Packet dumps appear from level 2, and FRS.X is passed true for full detail from level 3.
		/// </summary>
		private void LogPackets(ObjectVector packets) {
			if (logLevel >= 2) {
				GrowableByteBuffer text = new GrowableByteBuffer();
				FRS.X(text, packets, logLevel >= 3);
				Kr(text.i());
			}
		}

		private void LogPacket(FRS packet) {
			if (logLevel >= 2) {
				Kr(logLevel >= 3 ? nXk.Y<object>(packet, 592, 'ȝ') : packet.vg());
			}
		}

		/// <summary>
		/// Adds count to bytesProcessed and returns a percentage of the input length ixx, capped at
		/// 100; for example, 50 of 200 bytes gives 25. When the length is unknown (0 or -1) it
		/// returns -1. Callers pass 0 to read the percentage without counting.
		/// </summary>
		private int UpdateProgress(long count) {
			bytesProcessed += count;
			int percentDone = -1;
			if (ixx > 0L) {
				percentDone = (int)(bytesProcessed * 100L / ixx);
				if (percentDone > 100) {
					percentDone = 100;
				}
			}
			return percentDone;
		}

		private void ApplyAutoSelectFlags(int flags) {
			base.S = (flags & AutoSelectCompression) == AutoSelectCompression;
			I = (flags & AutoSelectEncryption) == AutoSelectEncryption;
			ixy = (flags & AutoSelectHash) == AutoSelectHash;
		}

		/// <summary>
		/// Reads until jR returns 0 or less, appending each chunk to output; an IOException becomes
		/// error 115.
		/// </summary>
		private static void ReadAll(StreamWrapperBase stream, GrowableByteBuffer output) {
			byte[] buffer = new byte[131072];
			int read;
			try {
				while ((read = stream.jR(buffer)) > 0) {
					output.u(buffer, read);
				}
			} catch (IOException ex) {
				throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'Υ', 949));
			}
		}

		#endregion Methods
		
		#region Events

		/// <summary>
		/// Key callback, passed on to D for logging and id normalisation.
		/// </summary>
		public override void YA(string userId, string keyId, string[] values) {
			D(userId, keyId, values);
		}

		/// <summary>
		/// Used when input comes from the progress event. It fires a Read progress event, then
		/// moves whatever G holds afterwards into data and clears G, so an event handler supplies
		/// the next chunk by setting the input message. Once readCancelled is set it does nothing,
		/// and it throws 508 if ReadFromProgressEvent is off.
		/// </summary>
		public void zA(GrowableByteBuffer data) {
			if (readCancelled) {
				return;
			}
			if (!base.V) {
				throw new CodedException(508, "ReadFromProgressEvent is false, should not happen");
			}
			bool[] cancel = new bool[1];
			cancel[0] = readCancelled;
			int percentDone = UpdateProgress(0L);
			B(bytesProcessed, percentDone, ProgressRead, cancel);
			data.SN(G);
			G.D();
		}

		/// <summary>
		/// Called for each block of output when writing to the progress event. Data builds up in
		/// settings.U. An empty block sets cancel[0], so FireProgress fires whatever the threshold.
		/// settings.U is cleared whenever an event fires, so each event sees only the output since
		/// the previous one.
		/// </summary>
		public void zl(GrowableByteBuffer data) {
			if (!base.Q) {
				throw new CodedException(508, "WriteToProgressEvent is false, should not happen");
			}
			settings.U.u(data.w(), data.O());
			bool[] cancel = new bool[1];
			cancel[0] = data.O() <= 0;
			int percentDone = UpdateProgress(0L);
			if (FireProgress((long)settings.U.O(), bytesProcessed, percentDone, ProgressWrite, cancel)) {
				settings.U.D();
			}
		}

		/// <summary>
		/// Passphrase request path: logs the request, normalises the key id with FgL.L, then passes
		/// it to a, which calls the listener.
		/// </summary>
		public void D(string userId, string keyId, string[] values) {
			GrowableByteBuffer id = new GrowableByteBuffer();
			GrowableByteBuffer text = new GrowableByteBuffer();
			text.m("Trying passphrase for key(");
			text.S(userId);
			text.S(", id=");
			text.S(keyId);
			text.S(")");
			LogVerbose(text.i());
			id.m(keyId);
			FgL.L(id);
			this.a(userId, id.i(), values);
		}

		/// <summary>
		/// Logs the recipient, normalises the id with FgL.L and raises the recipient event through
		/// N.
		/// </summary>
		public void r(string keyId, string publicKeyAlgorithm) {
			GrowableByteBuffer id = new GrowableByteBuffer();
			GrowableByteBuffer text = new GrowableByteBuffer();
			text.m("Found recipient info. Key id is \"");
			text.S(keyId);
			text.S("\", public key algorithm is \"");
			text.S(publicKeyAlgorithm);
			text.S("\"");
			LogVerbose(text.i());
			id.m(keyId);
			FgL.L(id);
			N(id.i(), publicKeyAlgorithm);
		}

		public void O(string keyId, string hashAlgorithm, string publicKeyAlgorithm) {
			GrowableByteBuffer id = new GrowableByteBuffer();
			GrowableByteBuffer text = new GrowableByteBuffer();
			text.m("Found signature info. Key id is \"");
			text.S(keyId);
			text.S("\", signing algorithm is \"");
			text.S(hashAlgorithm);
			text.S("\", public key algorithm is \"");
			text.S(publicKeyAlgorithm);
			text.S("\"");
			LogVerbose(text.i());
			id.m(keyId);
			FgL.L(id);
			this.C(id.i(), hashAlgorithm, publicKeyAlgorithm);
		}

		/// <summary>
		/// Logs a description of the status, normalises the id and raises the status event; a
		/// status outside the three known values adds no description.
		/// </summary>
		public void y(string keyId, int status) {
			GrowableByteBuffer id = new GrowableByteBuffer();
			GrowableByteBuffer text = new GrowableByteBuffer();
			text.m("The signature of key(id=");
			text.S(keyId);
			text.S(") ");
			switch (status) {
			case SignatureValid:
				text.S("verification succeeded");
				break;
			case SignatureInvalid:
				text.S("verification failed");
				break;
			case SignatureKeyNotFound:
				text.S("required key could not be found");
				break;
			}
			LogVerbose(text.i());
			id.m(keyId);
			FgL.L(id);
			this.E(id.i(), status);
		}

		/// <summary>
		/// Every reported error is logged at info level before the error event is raised.
		/// </summary>
		public void S(int code, string description) {
			GrowableByteBuffer text = new GrowableByteBuffer();
			text.m("Error[");
			text.T(code);
			text.S("]: ");
			text.S(description);
			LogInfo(text.i());
			YI(code, description);
		}

		/// <summary>
		/// Adds count to x and fires only when x reaches the ProgressEventThreshold (dd), the work
		/// is complete, or cancel[0] is already set; firing resets x. With a threshold of 1000 and
		/// 400-byte chunks, the first two calls are skipped and the third (x = 1200) fires. Returns
		/// whether an event fired.
		/// </summary>
		private bool FireProgress(long count, long total, int percentDone, int direction, bool[] cancel) {
			x = x + count;
			bool belowThreshold = x < this.dd && percentDone < 100 && !cancel[0];
			if (belowThreshold) {
				return false;
			}
			B(total, percentDone, direction, cancel);
			x = 0L;
			return true;
		}

		/// <summary>
		/// Progress for processed bytes. Non-positive counts, such as the -1 end marker from the
		/// read loops, are ignored.
		/// </summary>
		public void Vz(long bytesTransferred) {
			if (bytesTransferred <= 0L) {
				return;
			}
			bool[] cancel = new bool[1];
			int percentDone = UpdateProgress(bytesTransferred);
			FireProgress(bytesTransferred, bytesProcessed, percentDone, ProgressProcess, cancel);
		}

		/// <summary>
		/// Each listener-forwarding method does nothing when no FEZ listener was given.
		/// </summary>
		public override void YI(int code, string description) {
			if (settings.e != null) {
				settings.e.nR(code, description);
			}
		}

		public void a(string userId, string keyId, string[] values) {
			if (settings.e != null) {
				settings.e.Ye(userId, keyId, values);
			}
		}

		public void N(string keyId, string publicKeyAlgorithm) {
			if (settings.e != null) {
				settings.e.nY(keyId, publicKeyAlgorithm);
			}
		}

		public void C(string keyId, string hashAlgorithm, string publicKeyAlgorithm) {
			if (settings.e != null) {
				settings.e.Yc(keyId, hashAlgorithm, publicKeyAlgorithm);
			}
		}

		public void E(string keyId, int status) {
			if (settings.e != null) {
				settings.e.nk(keyId, status);
			}
		}

		public void Kr(string message) {
			if (settings.e != null) {
				settings.e.ze(message);
			}
		}

		public void B(long total, int percentDone, int direction, bool[] cancel) {
			if (settings.e != null) {
				settings.e.xb(total, percentDone, direction, cancel);
			}
		}
		
		#endregion Events
	}
}
