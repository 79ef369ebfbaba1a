/*
 * Computes a plain digest or an HMAC over input taken from a stream the caller sets, a file named
 * by the text, or in-memory bytes, and reports progress to an optional IPairWriter listener.
 * state.Version picks the algorithm through SelectAlgorithm. The inherited field aR tracks ready,
 * running and done states, and Transform both advances and rewinds them. Process opens the source,
 * feeds it to Transform in 256 KiB chunks, finishes with one final Transform, and closes the
 * source when IsFinal allows. The digest ends up in state.Head, which Transform and
 * GetSignerCertificate return, while state.Tail supplies the HMAC key; IsFlagSet restores the
 * SHA-256 defaults and is run by both the constructor and Reset.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class HashingStream : BufferDefaults
	{
		internal sealed class HashWords
		{
			internal uint Word0;
			internal uint Word1;
			internal uint Word2;
		}

		public const int AlgorithmSha1 = 0;
		public const int AlgorithmSha224 = 1;
		public const int AlgorithmSha256 = 2;
		public const int AlgorithmSha384 = 3;
		public const int AlgorithmSha512 = 4;
		public const int AlgorithmMd2 = 5;
		public const int AlgorithmMd4 = 6;
		public const int AlgorithmMd5 = 7;
		public const int AlgorithmRipemd160 = 8;
		public const int AlgorithmMd5Sha1 = 9;
		public const int AlgorithmHmacMd5 = 10;
		public const int AlgorithmHmacSha1 = 11;
		public const int AlgorithmHmacSha224 = 12;
		public const int AlgorithmHmacSha256 = 13;
		public const int AlgorithmHmacSha384 = 14;
		public const int AlgorithmHmacSha512 = 15;
		public const int AlgorithmHmacRipemd160 = 16;
		public const int AlgorithmSha3_224 = 17;
		public const int AlgorithmSha3_256 = 18;
		public const int AlgorithmSha3_384 = 19;
		public const int AlgorithmSha3_512 = 20;
		public const int AlgorithmSha512_224 = 21;
		public const int AlgorithmSha512_256 = 22;
		/// <summary>
		/// Values held in aR. Plain hashes move between StateHashReady and StateHashDone. HMACs go
		/// from StateKeyedReady (key not yet applied) to StateKeyedRunning to StateKeyedDone. On
		/// the next call, Transform turns either done state back into its ready state.
		/// </summary>
		private const int StateHashReady = 0;
		private const int StateKeyedReady = 1;
		private const int StateKeyedRunning = 2;
		private const int StateKeyedDone = 3;
		private const int StateHashDone = 4;
		/// <summary>
		/// Values stored in ab, which Transform hands to the SHA-3 algorithm; the constructor
		/// applies the default.
		/// </summary>
		private const int Sha3VersionDefault = 1;
		private const int Sha3VersionAlternate = 2;
		/// <summary>
		/// Holds the plain (non-HMAC) algorithm; HMACs live in state.Hasher instead. After
		/// switching algorithms both fields may be non-null, so aR, not a null check, decides which
		/// one is live.
		/// </summary>
		protected internal HashAlgorithm hashAlgorithm;
		protected internal IPairWriter progressListener;
		protected internal BufferedStreamBase source;
		/// <summary>
		/// When non-empty and no source is set, OpenSource treats this text as a file path to hash.
		/// </summary>
		protected internal ByteBuffer2 textBuffer;
		/// <summary>
		/// Supplies the input bytes for an in-memory stream when neither a source nor a text path
		/// is set.
		/// </summary>
		protected internal ExtensionChecks keyBuffer;
		private bool initialized;
		/// <summary>
		/// Head receives the digest and Tail holds the HMAC key. Offset and Total drive progress.
		/// IsFinal says whether CloseSource may close the source, and IsClosed holds the
		/// CloseInputStreamAfterProcessing setting.
		/// </summary>
		private PropertyNamespaces.HashState state;

		public HashingStream(object listener, object owner) : base(owner)
		{
			this.state = new PropertyNamespaces.HashState();
			this.progressListener = null;
			this.source = null;
			this.textBuffer = new ByteBuffer2();
			this.keyBuffer = new ExtensionChecks();
			this.state.Head = new ByteBuffer2();
			this.state.Tail = new ByteBuffer2();
			this.state.IsFinal = false;
			// IsClosed defaults to true, so a stream the caller sets is closed after Process
			// unless the setting is turned off.
			this.state.IsClosed = true;
			// Any other listener type is ignored, which leaves progress and message reports
			// silent.
			if (listener is IPairWriter)
			{
				this.progressListener = (IPairWriter) listener;
			}
			// IsFlagSet does not touch ab, so the SHA-3 version is set after it.
			this.IsFlagSet();
			this.ab = HashingStream.Sha3VersionDefault;
		}

		public byte[] GetKeyBytes()
		{
			return (byte[]) this.keyBuffer.t();
		}

		public void SetKeyBytes(byte[] value)
		{
			this.keyBuffer.C(value);
		}

		public string GetText()
		{
			return this.textBuffer.Q() as string;
		}

		public void SetText(string value)
		{
			this.textBuffer.i(value);
		}

		public byte[] GetSignerCertificate()
		{
			// Compares Head's S() with the digest size in bytes (GetHashSize() / 8, e.g. 256 bits
			// gives 32). If initialized is set and the sizes match, Head is rebuilt from a copy
			// through PemEncoder.e. If initialized is not set and the sizes differ, Head is
			// rebuilt through PemEncoder.S from the copy's Q(). In the other two combinations Head
			// is returned as it stands.
			bool sizeMismatch = this.state.Head.S() != this.GetHashSize() / 8;
			if (sizeMismatch || this.initialized)
			{
				ByteBuffer2 copy = new ByteBuffer2();
				copy.f(this.state.Head.j(), this.state.Head.S());
				if (this.initialized && !sizeMismatch)
				{
					this.state.Head.K();
					PemEncoder.e(copy.j(), copy.S(), this.state.Head);
				}
				else if (!this.initialized && sizeMismatch)
				{
					this.state.Head.K();
					PemEncoder.S(copy.Q(), this.state.Head);
				}
			}
			return (byte[]) this.state.Head.j();
		}

		public void SetAlgorithm(int algorithm)
		{
			// Version is stored before SelectAlgorithm runs, so an unsupported value stays in
			// Version even though SelectAlgorithm throws. Buffers, key and source are not reset
			// here.
			this.state.Version = algorithm;
			this.SelectAlgorithm();
		}

		public int GetAlgorithm2()
		{
			return this.state.Version;
		}

		public void SetBuffer(byte[] value)
		{
			// Tail is the HMAC key. Transform passes it to CryptoBridge.SetHashKey while the state
			// is StateKeyedReady, so it must be set before a keyed run starts.
			this.state.Tail.u(value);
		}

		public byte[] GetHeaders()
		{
			return (byte[]) this.state.Tail.j();
		}

		public void SetInitialized(bool value)
		{
			this.initialized = value;
		}

		public bool IsInitialized()
		{
			return this.initialized;
		}

		public int GetHashSize()
		{
			int result;
			// aR, not a null check, picks which algorithm to measure. GetSignerCertificate divides
			// the result by 8 to compare it with a byte count.
			if (this.aR == HashingStream.StateHashReady || this.aR == HashingStream.StateHashDone)
			{
				result = CryptoBridge.GetHashSize(this.hashAlgorithm);
			}
			else
			{
				result = CryptoBridge.GetHashSize(this.state.Hasher);
			}
			return result;
		}

		public void Process()
		{
			// 256 KiB read buffer (262,144 bytes), reused for every chunk.
			byte[] array = new byte[262144];
			int num = 0;
			this.state.Head.K();
			this.OpenSource();
			try
			{
				while (true)
				{
					num = this.source.Read(array);
					if (num > 0)
					{
						// Only the bytes read are copied out, because Transform uses data.Length
						// as the count. For example, a last read of 1,000 bytes passes a
						// 1,000-byte array, not the whole buffer.
						this.Transform(TextCodec3.CopySegment(array, 0, num), false);
					}
					// Also called when num is 0 or less; AddProgressBytes ignores those values.
					// The loop ends on the first such read.
					this.AddProgressBytes(num);
					if (num <= 0)
					{
						break;
					}
				}
				// The final call hashes BufferDefaults.v as its last data and writes the digest
				// into Head.
				this.Transform(BufferDefaults.v, true);
			}
			catch (IOException ex)
			{
				throw new PgpException(104, "An I/O exception has occurred: " + PgpException.Y(ex));
			}
			finally
			{
				// Runs on success and on failure, but closes the source only when OpenSource set
				// IsFinal.
				this.CloseSource();
			}
		}

		public byte[] Transform(byte[] data, bool isFinal)
		{
			// data.Length is the count on both the final path and the block path, so the array
			// must hold exactly the bytes to hash.
			int num = data.Length;
			this.state.Head.K();
			try
			{
				// A done state means a previous digest was finished. The algorithm is
				// reinitialised and the state rewound, so a new message can start on the same
				// object.
				if (this.aR == HashingStream.StateHashDone)
				{
					HashInitializer.InitializeHash(this.hashAlgorithm, 462, 434);
					this.aR = HashingStream.StateHashReady;
				}
				else if (this.aR == HashingStream.StateKeyedDone)
				{
					HashInitializer.InitializeHash(this.state.Hasher, 887, 779);
					this.aR = HashingStream.StateKeyedReady;
				}
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			// The HMAC key from Tail is applied only in StateKeyedReady, and the state then moves
			// to running so later chunks skip this step. For plain SHA-3 versions 17 to 20, ab is
			// instead passed to hashAlgorithm cast to Sha3_512Hash.
			if (this.aR == HashingStream.StateKeyedReady)
			{
				try
				{
					CryptoBridge.SetHashKey(this.state.Hasher, this.state.Tail.j());
				}
				catch (CryptographicException ex)
				{
					throw new PgpException(ex);
				}
				this.aR = HashingStream.StateKeyedRunning;
			}
			else if (this.aR == HashingStream.StateHashReady && this.state.Version <= HashingStream.AlgorithmSha3_512 && this.state.Version >= HashingStream.AlgorithmSha3_224)
			{
				((Sha3_512Hash)this.hashAlgorithm).i(this.ab);
			}
			// The final call hashes the last bytes, stores the digest in Head and sets the done
			// state; the next Transform then reinitialises.
			if (isFinal)
			{
				try
				{
					if (this.aR == HashingStream.StateKeyedRunning)
					{
						ReadWriteBuffer.TransformData(this.state.Hasher, data, 0, num, 446, 399);
						this.state.Head.u(CryptoBridge.GetHashValue(this.state.Hasher));
						this.aR = HashingStream.StateKeyedDone;
					}
					else
					{
						ReadWriteBuffer.TransformData(this.hashAlgorithm, data, 0, num, 91, 106);
						this.state.Head.u(CryptoBridge.GetHashValue(this.hashAlgorithm));
						this.aR = HashingStream.StateHashDone;
					}
				}
				catch (Exception ex)
				{
					// Any failure, not only cryptographic ones, is rethrown as PgpException code
					// 0.
					throw new PgpException(0, PgpException.Y(ex));
				}
			}
			else
			{
				try
				{
					if (this.aR == HashingStream.StateKeyedRunning)
					{
						// Intermediate chunks go through TransformHashBlock with a scratch output
						// array of the same length; this branch does not touch Head.
						CbcCipher.TransformHashBlock(this.state.Hasher, data, 0, num, new byte[num], 0, '\u01D1', 417);
					}
					else
					{
						CbcCipher.TransformHashBlock(this.hashAlgorithm, data, 0, num, new byte[num], 0, '\u0119', 361);
					}
				}
				catch (Exception ex)
				{
					throw new PgpException(0, PgpException.Y(ex));
				}
			}
			// Returns what Head holds after the K() at the start; only the final branch puts a
			// digest there.
			return this.state.Head.j() as byte[];
		}

		public void Reset()
		{
			// Reset leaves ab (SHA-3 version) and IsClosed at their last settings, because
			// IsFlagSet does not touch them.
			this.IsFlagSet();
		}

		public void SetSource(BufferedStreamBase stream)
		{
			// A stream set here is closed after Process only when IsClosed is true. Once closed,
			// it is set to null, and later runs fall back to the text path or key bytes unless it
			// is set again.
			this.source = stream;
		}

		protected internal override string ApplySetting(ConfigEntry2 entry)
		{
			// entry.X picks the setting by name. When entry.t() is true, the branch returns the
			// value as text; otherwise it stores the new value and returns an empty string. A
			// write to HashSize is not handled here and reaches base.ApplySetting.
			if (entry.X("HashSize") && entry.t())
			{
				return NumberBlock.JoinPair<object, object>("", this.GetHashSize(), 387, 454) as string;
			}
			if (entry.X("SHA3Version"))
			{
				if (entry.t())
				{
					return NumberBlock.JoinPair<object, object>("", this.ab, 922, 991) as string;
				}
				this.ab = entry.C();
			}
			else if (entry.X("CloseInputStreamAfterProcessing"))
			{
				if (entry.t())
				{
					return NumberBlock.JoinPair<object, object>("", this.state.IsClosed, 868, 801) as string;
				}
				this.state.IsClosed = entry.u();
			}
			else if (entry.X("UseFIPSCompliantAPI"))
			{
				if (entry.t())
				{
					return base.ApplySetting(entry);
				}
				// Only when the new value differs from BufferDefaults.aqa does base apply it,
				// after which the algorithm object is rebuilt.
				if (BufferDefaults.aqa != entry.u())
				{
					base.ApplySetting(entry);
					this.SelectAlgorithm();
				}
			}
			else
			{
				return base.ApplySetting(entry);
			}
			return "";
		}

		protected internal void IsFlagSet()
		{
			// Full reset shared by the constructor and Reset. SHA-256 becomes the algorithm, both
			// algorithm objects are reinitialised if present, buffers are cleared, a source is
			// closed when IsFinal is set, and progress counters are zeroed.
			this.state.Version = HashingStream.AlgorithmSha256;
			try
			{
				this.SelectAlgorithm();
				if (this.hashAlgorithm != null)
				{
					HashInitializer.InitializeHash(this.hashAlgorithm, 371, 271);
				}
				if (this.state.Hasher != null)
				{
					HashInitializer.InitializeHash(this.state.Hasher, 640, 764);
				}
			}
			catch (CryptographicException)
			{
				// Any CryptographicException during setup becomes PgpException 101.
				throw new PgpException(101, "Initialization error");
			}
			this.state.Tail.K();
			this.keyBuffer.b();
			this.textBuffer.K();
			this.state.Head.K();
			this.CloseSource();
			this.state.Offset = 0L;
			this.state.Total = 0L;
			// The state is forced to StateHashReady, matching the SHA-256 choice above. Setting
			// initialized changes how GetSignerCertificate treats Head.
			this.aR = HashingStream.StateHashReady;
			this.initialized = true;
		}

		protected internal void SelectAlgorithm()
		{
			try
			{
				// Plain hashes go into hashAlgorithm with StateHashReady. HMACs go into
				// state.Hasher with StateKeyedReady, so that Transform applies the key first. The
				// other field keeps whatever it held.
				switch (this.state.Version)
				{
				case 0:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha1");
					this.aR = HashingStream.StateHashReady;
					break;
				case 1:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha224");
					this.aR = HashingStream.StateHashReady;
					break;
				case 2:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha256");
					this.aR = HashingStream.StateHashReady;
					break;
				case 3:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha384");
					this.aR = HashingStream.StateHashReady;
					break;
				case 4:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha512");
					this.aR = HashingStream.StateHashReady;
					break;
				case 21:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("SHA512/224");
					this.aR = HashingStream.StateHashReady;
					break;
				case 22:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("SHA512/256");
					this.aR = HashingStream.StateHashReady;
					break;
				case 5:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("md2");
					this.aR = HashingStream.StateHashReady;
					break;
				case 6:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("md4");
					this.aR = HashingStream.StateHashReady;
					break;
				case 7:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("md5");
					this.aR = HashingStream.StateHashReady;
					break;
				case 8:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("ripemd160");
					this.aR = HashingStream.StateHashReady;
					break;
				case 9:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("md5sha1");
					this.aR = HashingStream.StateHashReady;
					break;
				case 10:
					this.state.Hasher = (KeyedHashAlgorithm) CryptoBridge.CreateKeyedHashAlgorithm("hmacmd5");
					this.aR = HashingStream.StateKeyedReady;
					break;
				case 16:
					this.state.Hasher = (KeyedHashAlgorithm) CryptoBridge.CreateKeyedHashAlgorithm("hmacripemd160");
					this.aR = HashingStream.StateKeyedReady;
					break;
				case 11:
					this.state.Hasher = (KeyedHashAlgorithm) CryptoBridge.CreateKeyedHashAlgorithm("hmacsha1");
					this.aR = HashingStream.StateKeyedReady;
					break;
				case 13:
					this.state.Hasher = (KeyedHashAlgorithm) CryptoBridge.CreateKeyedHashAlgorithm("hmacsha256");
					this.aR = HashingStream.StateKeyedReady;
					break;
				case 14:
					this.state.Hasher = (KeyedHashAlgorithm) CryptoBridge.CreateKeyedHashAlgorithm("hmacsha384");
					this.aR = HashingStream.StateKeyedReady;
					break;
				case 15:
					this.state.Hasher = (KeyedHashAlgorithm) CryptoBridge.CreateKeyedHashAlgorithm("hmacsha512");
					this.aR = HashingStream.StateKeyedReady;
					break;
				case 12:
					this.state.Hasher = (KeyedHashAlgorithm) CryptoBridge.CreateKeyedHashAlgorithm("hmacsha224");
					this.aR = HashingStream.StateKeyedReady;
					break;
				case 17:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha3_224");
					this.aR = HashingStream.StateHashReady;
					break;
				case 18:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha3_256");
					this.aR = HashingStream.StateHashReady;
					break;
				case 19:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha3_384");
					this.aR = HashingStream.StateHashReady;
					break;
				case 20:
					this.hashAlgorithm = CryptoBridge.CreateHashAlgorithm("sha3_512");
					this.aR = HashingStream.StateHashReady;
					break;
				default:
					// An unknown Version still leaves the state at StateHashReady before the
					// exception.
					this.aR = HashingStream.StateHashReady;
					throw new PgpException(101, "Unsupported algorithm");
				}
			}
			catch (CryptographicException)
			{
				// Creation failures in the crypto layer are reported the same way as unknown
				// Version values.
				throw new PgpException(101, "Unsupported algorithm");
			}
		}

		private void OpenSource()
		{
			// Resets progress counters; Offset then becomes the expected total length used for
			// percentages.
			this.state.Total = (this.state.Offset = 0L);
			this.state.IsFinal = false;
			bool fromFile = false;
			// A stream built here gets IsFinal set, so CloseSource will close it after Process.
			if (this.source == null)
			{
				this.state.IsFinal = true;
				if (this.textBuffer.S() > 0)
				{
					fromFile = true;
					try
					{
						this.source = new FileBackedStream(this.textBuffer.Q());
					}
					catch (FileNotFoundException ex)
					{
						throw new PgpException(305, "An I/O exception has occurred: " + PgpException.Y(ex));
					}
				}
				else
				{
					this.source = new MemoryBackedStream(this.keyBuffer.t());
				}
			}
			else
			{
				// For a stream the caller supplied, closing follows the
				// CloseInputStreamAfterProcessing setting.
				this.state.IsFinal = this.state.IsClosed;
			}
			try
			{
				if (fromFile)
				{
					this.state.Offset = PemEncoder.X(this.textBuffer.Q());
				}
				else
				{
					this.state.Offset = this.source.GetLength();
				}
			}
			catch (IOException)
			{
				// An unknown length leaves Offset at -1, so AddProgressBytes reports -1 as the
				// percentage.
				this.state.Offset = -1L;
			}
		}

		private void CloseSource()
		{
			try
			{
				// The source is cleared after closing, so the next OpenSource builds a fresh one.
				if (this.state.IsFinal && this.source != null)
				{
					this.source.Close();
					this.source = null;
				}
			}
			catch (IOException)
			{
				throw new PgpException(304, "Error writing data.");
			}
		}

		public void AddProgressBytes(long count)
		{
			// Counts of zero or less, including the end-of-stream read, change nothing and send no
			// notification.
			if (count <= 0L)
			{
				return;
			}
			this.state.Total += count;
			int percent = -1;
			if (this.state.Offset > 0L)
			{
				// For example, Offset 1,000,000 and Total 262,144 give 26,214,400 / 1,000,000 =
				// 26. A source that yields more than Offset is capped at 100.
				percent = (int) (this.state.Total * 100L / this.state.Offset);
				if (percent > 100)
				{
					percent = 100;
				}
			}
			this.NotifyProgress(this.state.Total, percent);
		}

		public override void ReportMessage(int code, string message)
		{
			if (this.progressListener != null)
			{
				this.progressListener.I(code, message);
			}
		}

		public void NotifyProgress(long bytesProcessed, int percent)
		{
			// Does nothing when no IPairWriter listener was supplied.
			if (this.progressListener != null)
			{
				this.progressListener.H(bytesProcessed, percent);
			}
		}
	}
}
