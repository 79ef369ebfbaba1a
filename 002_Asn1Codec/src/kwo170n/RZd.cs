/*
 * Computes a plain or keyed hash of a byte array, a named file or a caller's stream, and reports
 * progress to an optional Fni listener. yF builds the engine for the algorithm number in
 * keyedState.N: hashEngine for plain hashes, keyedState.u for HMAC variants. r feeds one block at
 * a time and steps De, so that the next message restarts the engine and applies the key again. yx
 * opens the input, streams it through r and closes it. a returns the finished value in raw or
 * encoded form, and yk restores the defaults.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class RZd : ComponentCore
	{
		/// <summary>
		/// These are the algorithm numbers yF switches on. For example, 2 selects sha256, 13
		/// selects hmacsha256, and 17 to 20 select the sha3 engines that the SHA3Version check in r
		/// tests for.
		/// </summary>
		public const int F = 0;
		public const int D = 1;
		public const int A = 2;
		public const int iqn = 3;
		public const int X = 4;
		public const int e = 5;
		public const int iqo = 6;
		public const int iqp = 7;
		public const int iqq = 8;
		public const int H = 9;
		public const int R = 10;
		public const int t = 11;
		public const int G = 12;
		public const int J = 13;
		public const int iqr = 14;
		public const int c = 15;
		public const int n = 16;
		public const int o = 17;
		public const int I = 18;
		public const int l = 19;
		public const int iqs = 20;
		public const int iqt = 21;
		public const int iqu = 22;
		/// <summary>
		/// De moves through these values. yF sets 0 or 1, and the first keyed r call moves 1 to 2
		/// after applying the key. The final block moves 0 to 4 or 2 to 3, and the next r call
		/// turns 4 back to 0 and 3 back to 1.
		/// </summary>
		private const int StateHashReady = 0;
		private const int StateHmacReady = 1;
		private const int StateHmacKeyed = 2;
		private const int StateHmacFinished = 3;
		private const int StateHashFinished = 4;
		private const int Sha3VersionOne = 1;
		private const int Sha3VersionTwo = 2;
		protected internal HashAlgorithm hashEngine;
		protected internal Fni iqw;
		protected internal StreamWrapperBase hashInputStream;
		protected internal GrowableByteBuffer iqy;
		protected internal FpS x;
		private GrowableByteBuffer hashValue;
		private long totalBytes;
		private long processedBytes;
		private bool encodeOutput;
		/// <summary>
		/// closeInput decides whether CloseInput disposes the current stream; when the caller
		/// supplied the stream, it is copied from closeInputAfterProcessing.
		/// </summary>
		private bool closeInput;
		private bool closeInputAfterProcessing;
		private int sha3Version;
		private Mw.J keyedState;

		public RZd(object listener, object owner) : base(owner)
		{
			this.keyedState = new Mw.J();
			this.iqw = null;
			this.hashInputStream = null;
			this.iqy = new GrowableByteBuffer();
			this.x = new FpS();
			this.hashValue = new GrowableByteBuffer();
			this.keyedState.c = new GrowableByteBuffer();
			this.closeInput = false;
			this.closeInputAfterProcessing = true;
			if (listener is Fni)
			{
				this.iqw = (Fni)listener;
			}
			// closeInput is false and no stream is set yet, so the CloseInput inside yk closes
			// nothing. sha3Version is set only here, because yk never resets it, so yy keeps the
			// current value.
			this.yk();
			this.sha3Version = 1;
		}

		public byte[] y()
		{
			return this.x.u();
		}

		public void w(byte[] data)
		{
			this.x.vv(data);
		}

		public string P()
		{
			return this.iqy.i();
		}

		public void Q(string fileName)
		{
			this.iqy.m(fileName);
		}

		public byte[] a()
		{
			// B() is divided by 8 to compare with the stored byte count. With a size of 256, a
			// 32-byte value counts as raw, and any other length is taken as already encoded.
			bool notRawLength = this.hashValue.O() != this.B() / 8;
			if (this.encodeOutput || notRawLength)
			{
				GrowableByteBuffer copy = new GrowableByteBuffer();
				copy.u(this.hashValue.w(), this.hashValue.O());
				// Conversion happens only when the stored form disagrees with encodeOutput.
				// hashValue is rewritten in place, so later calls find it already converted.
				if (this.encodeOutput && !notRawLength)
				{
					this.hashValue.D();
					Fnp.X(copy.w(), copy.O(), this.hashValue);
				}
				else if (!this.encodeOutput && notRawLength)
				{
					this.hashValue.D();
					Fnp.T(copy.i(), this.hashValue);
				}
			}
			return this.hashValue.w() as byte[];
		}

		public void C(int algorithm)
		{
			// yF also sets De to 0 or 1, so changing the algorithm abandons any message in
			// progress.
			this.keyedState.N = algorithm;
			this.yF();
		}

		public int L()
		{
			return this.keyedState.N;
		}

		public void N(byte[] key)
		{
			// The key is only stored here; r applies it to the keyed engine on the first block
			// after De is 1.
			this.keyedState.c.SR(key);
		}

		public byte[] C()
		{
			return this.keyedState.c.w() as byte[];
		}

		public void u(bool encode)
		{
			this.encodeOutput = encode;
		}

		public bool m()
		{
			return this.encodeOutput;
		}

		public int B()
		{
			int size;
			if (this.De == 0 || this.De == 4)
			{
				size = EZd.yF(this.hashEngine);
			}
			else
			{
				size = EZd.yF((HashAlgorithm)this.keyedState.u);
			}
			return size;
		}

		public void yx()
		{
			// Input is read in chunks of 262144 bytes. Each chunk is hashed as a non-final block
			// and counted for progress, and the loop ends on a read of 0 or less.
			byte[] buffer = new byte[262144];
			int read = 0;
			this.hashValue.D();
			this.OpenInput();
			try
			{
				try
				{
					do
					{
						read = this.hashInputStream.jR(buffer);
						if (read > 0)
						{
							this.r(TextByteUtil.S(buffer, 0, read), false);
						}
						this.a((long)read);
					}
					while (read > 0);
					// A separate finishing call means the last data chunk needs no special
					// handling.
					this.r(ComponentCore.gfr, true);
				}
				catch (IOException ex)
				{
					throw new CodedException(104, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'ȍ', 541));
				}
			}
			finally
			{
				// Runs on failure too, so a stream that closeInput marks for closing is released
				// and cleared before the exception leaves.
				this.CloseInput();
			}
		}

		public byte[] r(byte[] data, bool isLast)
		{
			int length = data.Length;
			this.hashValue.D();
			try
			{
				// A finished engine is passed through RSn.x and returned to its ready state before
				// new data arrives, so one instance can hash several messages in turn.
				if (this.De == 4)
				{
					RSn.x<HashAlgorithm>(this.hashEngine, 74, 62);
					this.De = 0;
				}
				else if (this.De == 3)
				{
					RSn.x<HashAlgorithm>(this.keyedState.u, 927, 1003);
					this.De = 1;
				}
			}
			catch (CryptographicException ex)
			{
				throw new CodedException(ex);
			}
			// The key is applied once per message, just before the first keyed block, so a key
			// changed with N between messages takes effect.
			if (this.De == 1)
			{
				try
				{
					EZd.yF(this.keyedState.u, this.keyedState.c.w());
				}
				catch (CryptographicException ex)
				{
					throw new CodedException(ex);
				}
				this.De = 2;
			}
			else if (this.De == 0)
			{
				// Ids 17 to 20 are the sha3 engines; they are cast to REY to receive the
				// SHA3Version value before every plain block.
				if (this.keyedState.N <= 20 && this.keyedState.N >= RZd.o)
				{
					((REY)this.hashEngine).K(this.sha3Version);
				}
			}
			if (isLast)
			{
				try
				{
					if (this.De == 2)
					{
						RYO.l<HashAlgorithm>(this.keyedState.u, data, 0, length, 'Τ', 930);
						this.hashValue.SR(EZd.yP((HashAlgorithm)this.keyedState.u));
						this.De = 3;
					}
					else
					{
						RYO.l<HashAlgorithm>(this.hashEngine, data, 0, length, '˓', 725);
						this.hashValue.SR(EZd.yP(this.hashEngine));
						this.De = 4;
					}
				}
				catch (Exception ex)
				{
					throw new CodedException(0, CodedException.P(ex));
				}
			}
			else
			{
				try
				{
					if (this.De == 2)
					{
						ETd.W<HashAlgorithm>(this.keyedState.u, data, 0, length, new byte[length], 0, 'η', 946);
					}
					else
					{
						ETd.W<HashAlgorithm>(this.hashEngine, data, 0, length, new byte[length], 0, 'L', 73);
					}
				}
				catch (Exception ex)
				{
					throw new CodedException(0, CodedException.P(ex));
				}
			}
			return this.hashValue.w() as byte[];
		}

		public void yy()
		{
			this.yk();
		}

		public void K(StreamWrapperBase input)
		{
			this.hashInputStream = input;
		}

		protected internal override string dx(RTZ request)
		{
			string result;
			if (request.y("HashSize") && request.a())
			{
				// HashSize can only be read; a write falls through the later checks and ends in
				// base.dx.
				result = ConcatProxy.K<object, object>("", (object)this.B(), 'ͅ', '̺');
			}
			else
			{
				if (request.y("SHA3Version"))
				{
					if (request.a())
					{
						return ConcatProxy.K<object, object>("", (object)this.sha3Version, '4', 'K');
					}
					this.sha3Version = request.yx();
				}
				else if (request.y("CloseInputStreamAfterProcessing"))
				{
					if (request.a())
					{
						return ConcatProxy.K<object, object>("", (object)this.closeInputAfterProcessing, '̺', 'ͅ');
					}
					this.closeInputAfterProcessing = request.B();
				}
				else if (request.y("UseFIPSCompliantAPI"))
				{
					if (request.a())
					{
						return base.dx(request);
					}
					// Only an actual change of the FIPS setting reaches the base and yF, which
					// rebuilds the engine and resets De.
					if (ComponentCore.K != request.B())
					{
						base.dx(request);
						this.yF();
					}
				}
				else
				{
					return base.dx(request);
				}
				result = "";
			}
			return result;
		}

		protected internal void yk()
		{
			// Resets to algorithm 2 (sha256 in yF) and passes both existing engines through RSn.x.
			// A keyed engine from an earlier algorithm stays in keyedState.u.
			this.keyedState.N = 2;
			try
			{
				this.yF();
				if (this.hashEngine != null)
				{
					RSn.x<HashAlgorithm>(this.hashEngine, 663, 739);
				}
				if (this.keyedState.u != null)
				{
					RSn.x<HashAlgorithm>(this.keyedState.u, 517, 625);
				}
			}
			catch (CryptographicException)
			{
				throw new CodedException(101, "Initialization error");
			}
			this.keyedState.c.D();
			this.x.X();
			this.iqy.D();
			this.hashValue.D();
			this.CloseInput();
			this.totalBytes = 0L;
			this.processedBytes = 0L;
			this.De = 0;
			this.encodeOutput = true;
		}

		protected internal void yF()
		{
			try
			{
				switch (this.keyedState.N)
				{
					case 0:
						this.hashEngine = EZd.yW("sha1");
						this.De = 0;
						break;
					case 1:
						this.hashEngine = EZd.yW("sha224");
						this.De = 0;
						break;
					case 2:
						this.hashEngine = EZd.yW("sha256");
						this.De = 0;
						break;
					case 3:
						this.hashEngine = EZd.yW("sha384");
						this.De = 0;
						break;
					case 4:
						this.hashEngine = EZd.yW("sha512");
						this.De = 0;
						break;
					case 21:
						this.hashEngine = EZd.yW("SHA512/224");
						this.De = 0;
						break;
					case 22:
						this.hashEngine = EZd.yW("SHA512/256");
						this.De = 0;
						break;
					case 5:
						this.hashEngine = EZd.yW("md2");
						this.De = 0;
						break;
					case 6:
						this.hashEngine = EZd.yW("md4");
						this.De = 0;
						break;
					case 7:
						this.hashEngine = EZd.yW("md5");
						this.De = 0;
						break;
					case 8:
						this.hashEngine = EZd.yW("ripemd160");
						this.De = 0;
						break;
					case 9:
						this.hashEngine = EZd.yW("md5sha1");
						this.De = 0;
						break;
					case 10:
						this.keyedState.u = (KeyedHashAlgorithm)(object)EZd.yj("hmacmd5");
						this.De = 1;
						break;
					case 16:
						this.keyedState.u = (KeyedHashAlgorithm)(object)EZd.yj("hmacripemd160");
						this.De = 1;
						break;
					case 11:
						this.keyedState.u = (object)EZd.yj("hmacsha1") as KeyedHashAlgorithm;
						this.De = 1;
						break;
					case 13:
						this.keyedState.u = (KeyedHashAlgorithm)(object)EZd.yj("hmacsha256");
						this.De = 1;
						break;
					case 14:
						this.keyedState.u = (object)EZd.yj("hmacsha384") as KeyedHashAlgorithm;
						this.De = 1;
						break;
					case 15:
						this.keyedState.u = (KeyedHashAlgorithm)(object)EZd.yj("hmacsha512");
						this.De = 1;
						break;
					case 12:
						this.keyedState.u = (object)EZd.yj("hmacsha224") as KeyedHashAlgorithm;
						this.De = 1;
						break;
					case 17:
						this.hashEngine = EZd.yW("sha3_224");
						this.De = 0;
						break;
					case 18:
						this.hashEngine = EZd.yW("sha3_256");
						this.De = 0;
						break;
					case 19:
						this.hashEngine = EZd.yW("sha3_384");
						this.De = 0;
						break;
					case 20:
						this.hashEngine = EZd.yW("sha3_512");
						this.De = 0;
						break;
					default:
						this.De = 0;
						throw new CodedException(101, "Unsupported algorithm");
				}
			}
			catch (CryptographicException)
			{
				throw new CodedException(101, "Unsupported algorithm");
			}
		}

		private void OpenInput()
		{
			this.totalBytes = this.processedBytes = 0L;
			this.closeInput = false;
			bool fromFile = false;
			// Without a caller stream, the input is the named file if a name is stored, otherwise
			// the bytes held in x. Such a stream is closed afterwards, while a caller's stream is
			// closed only if closeInputAfterProcessing is set.
			if (this.hashInputStream == null)
			{
				this.closeInput = true;
				if (this.iqy.O() > 0)
				{
					fromFile = true;
					try
					{
						this.hashInputStream = new RiX(this.iqy.i());
					}
					catch (FileNotFoundException ex)
					{
						throw new CodedException(305, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'ɪ', 634));
					}
				}
				else
				{
					this.hashInputStream = new RiB(this.x.u());
				}
			}
			else
			{
				this.closeInput = this.closeInputAfterProcessing;
			}
			try
			{
				if (fromFile)
				{
					this.totalBytes = Fnp.S(this.iqy.i());
				}
				else
				{
					this.totalBytes = this.hashInputStream.bh();
				}
			}
			catch (IOException)
			{
				this.totalBytes = -1L;
			}
		}

		private void CloseInput()
		{
			try
			{
				if (this.closeInput && this.hashInputStream != null)
				{
					this.hashInputStream.bF();
					// Clearing the field makes the next yx build a new stream from the file name
					// or x instead of reusing this one.
					this.hashInputStream = null;
				}
			}
			catch (IOException)
			{
				throw new CodedException(304, "Error writing data.");
			}
		}

		public void a(long count)
		{
			if (count > 0L)
			{
				this.processedBytes += count;
				int percent = -1;
				if (this.totalBytes > 0L)
				{
					// For example, 262144 bytes of a 1000000-byte input give 26. The cap holds the
					// value at 100 if more bytes arrive than the reported size, and percent stays
					// -1 when the size is 0 or less.
					percent = (int)(this.processedBytes * 100L / this.totalBytes);
					if (percent > 100)
					{
						percent = 100;
					}
				}
				this.C(this.processedBytes, percent);
			}
		}

		public override void YI(int code, string message)
		{
			if (this.iqw != null)
			{
				this.iqw.pG(code, message);
			}
		}

		public void C(long processed, int percent)
		{
			if (this.iqw != null)
			{
				this.iqw.pd(processed, percent);
			}
		}
	}
}
