/*
 * Provides stream layers for zip entries: a reader that undoes traditional zip encryption, a
 * pass-through that checks a CRC-32 on Flush, a window over a byte range, an archive opened
 * read-write for appending entries, zip format constants, and a writer that applies AES with an
 * HMAC trailer. Each reader pulls from the source it wraps through ReadByte or ReadBlock. The AES
 * writer holds input back in 16-byte blocks, so Finish or Close must run for the last partial
 * block and the 10-byte authentication code to reach its output.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Web;
using CryptoBridge = Asn1Codec.CryptoHelper3;
using Sha1Hash = Asn1Codec.HmacSha12;

namespace Ciphers
{
	// Decryption for traditional zip encryption
	sealed class ZipCryptoReadStream : StreamWrapper
	{
		internal StreamWrapper BaseStream2;
		internal ZipCryptoKeys KeyState;
		internal long Crc;
		internal long ModificationTime;

		public ZipCryptoReadStream(StreamWrapper baseStream, byte[] password, long crc, long modificationTime)
		{
			this.BaseStream2 = baseStream;
			// Key state starts from the password and then changes with every decrypted byte, so it
			// is only valid while bytes are consumed strictly in stream order.
			this.KeyState = new ZipCryptoKeys(password);

			this.Crc = crc;
			this.ModificationTime = modificationTime;

			// The 12-byte header is consumed here, before any caller read, so the key state is
			// aligned with the first data byte and a wrong password fails at construction.
			ReadEncryptionHeader();
		}

		private void ReadEncryptionHeader()
		{
			for (int t = 0; t < 12; ++t)
			{
				int N = BaseStream2.ReadByte();

				// Only the last header byte is checked. It must equal the top byte of Crc
				// (0xA1B2C3D4 gives 0xA1) or bits 8 to 15 of ModificationTime; either match is
				// accepted.
				if (t == (12 - 1)) {
					byte E = (byte)(N ^ this.KeyState.KeyStreamByte());
					byte s = (byte)(this.Crc >> 24), c = (byte)(this.ModificationTime >> 8);

					if (((E != s) && (E != c))) {
						throw new CodecException(105, "The password supplied is incorrect.");
					}
				}

				// Keys are updated with the decrypted byte, not the raw one, for every header byte
				// including the checked one.
				this.KeyState.UpdateKeys((byte)(N ^ this.KeyState.KeyStreamByte()));
			}
		}

		public override int ReadByte()
		{
			int Y = this.BaseStream2.ReadByte();

			int N;
			// End of stream (-1) is returned without touching the keys, so repeated reads at the
			// end leave the state unchanged.
			if (Y == -1)
			{
				N = -1;
			}
			else
			{
				// Masking keeps the result in 0 to 255, so a decrypted byte can never be mistaken
				// for the -1 end marker.
				N = (Y ^ this.KeyState.KeyStreamByte()) & 0xff;
				this.KeyState.UpdateKeys((byte)N);
			}

			return N;
		}

		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			int N = this.BaseStream2.ReadBlock(buffer, offset, count);

			// Only the N bytes actually read are decrypted; a zero or negative N runs no
			// iterations and is returned unchanged.
			for (int i = 0; i < N; ++i)
			{
				buffer[offset + i] = (byte)((buffer[offset + i] & 0xff) ^ this.KeyState.KeyStreamByte());
				this.KeyState.UpdateKeys(buffer[offset + i]);
			}

			return N;
		}

		internal static DbProviderFactory LookupProviderFactory<T0>(T0 name, char e, char g) where T0 : class
		{
			return DbProviderFactories.GetFactory(name as string);
		}

		internal static void CompleteHttpRequest<T0>(T0 application, char e, char g) where T0 : HttpApplication
		{
			application.CompleteRequest();
		}

		internal static void DeleteDirectory<T0>(T0 path, bool recursive, char g, char i) where T0 : class
		{
			Directory.Delete(path as string, recursive);
		}
	}


	sealed class CrcVerifyStream : StreamWrapper
	{
		internal StreamWrapper BaseStream3;
		internal Crc32Checksum CrcCalculator;
		internal int ExpectedCrc;

		/// <summary>
		/// With verify false, CrcCalculator stays null and both the accumulation in ReadBlock and
		/// the check in Flush are skipped.
		/// </summary>
		public CrcVerifyStream(StreamWrapper baseStream, int expectedCrc, bool verify)
		{
			this.BaseStream3 = baseStream;

			if (verify)
			{
				this.CrcCalculator = new Crc32Checksum();
				this.ExpectedCrc = expectedCrc;
			}
		}

		/// <summary>
		/// Only block reads are supported, so every byte a caller receives also passes the checksum
		/// step in ReadBlock.
		/// </summary>
		public override int Available()
		{
			throw new System.IO.IOException("Method not supported");
		}

		public override int ReadByte()
		{
			throw new System.IO.IOException("Method not supported");
		}

		public override long Seek(long w)
		{
			// Bytes skipped by Seek are not added to the checksum.
			long O = this.BaseStream3.Seek(w);
			return O;
		}

		public override int ReadBlock(byte[] c, int l, int M)
		{
			int D = this.BaseStream3.ReadBlock(c, l, M);

			if (this.CrcCalculator != null)
			{
				// The count actually read (D), not the requested M, bounds what is checksummed.
				this.CrcCalculator.i(c, l, D);
			}

			return D;
		}

		public override void Flush()
		{
			this.BaseStream3.Flush();
			// The unchecked cast reinterprets the stored signed value, so -1 is compared as
			// 0xFFFFFFFF.
			if (this.CrcCalculator != null && unchecked((uint)this.ExpectedCrc) != this.CrcCalculator.W())
			{
				throw new CodecException(127, "The CRC checksum is incorrect.");
			}
		}

		internal sealed class CrcValue
		{
			internal uint Value;
		}

		internal static DateTime GetCreationTime<T0>(T0 info, char e, int g) where T0 : FileSystemInfo
		{
			return info.CreationTime;
		}
	}


	sealed class SegmentStream : StreamWrapper
	{
		internal ByteStream Source;
		/// <summary>
		/// Position2 is an absolute offset into Source; End is exclusive, one past the last byte of
		/// the window.
		/// </summary>
		internal long Position2;
		internal long End;

		public SegmentStream(ByteStream source, long start, long length)
		{
			this.Source = source;
			this.Position2 = start;
			this.End = start + length;
		}

		public SegmentStream(FileAccessor file, long start, long length)
		{
			// This overload wraps the file in a new ByteStream of its own.
			this.Source = new ByteStream(file);

			this.Position2 = start;
			this.End = start + length;
		}

		public override int Available()
		{
			// Remaining bytes in the window, narrowed to int.
			int m = (int)(this.End - this.Position2);
			return m;
		}

		public override int ReadByte()
		{
			int mZt;

			if (this.Position2 == this.End)
			{
				mZt = -1;
			}
			else
			{
				// Source is repositioned before every read, so results do not depend on where
				// Source was left.
				this.Source.Seek(this.Position2++);
				mZt = this.Source.ReadUnsignedByte() & 0xFF;
			}

			return mZt;
		}

		public override int ReadBlock(byte[] c, int l, int M)
		{
			int mZt;

			// Requests are clamped to the window: End 100, Position2 95, M 10 gives M 5; at the
			// end the clamp gives 0 and -1 is returned instead.
			if (M > this.End - this.Position2)
			{
				M = (int)(this.End - this.Position2);
				if (M == 0)
				{
					return -1;
				}
			}

			this.Source.Seek(this.Position2);
			int cjf = this.Source.Read(c, l, M);
			// Only a positive count advances the position, so a failed or empty read leaves it in
			// place.
			if (cjf > 0)
			{
				// Position advances by the count read.
				Position2 += cjf;
			}

			mZt = cjf;

			return mZt;
		}

		/// <summary>
		/// Seek skips relative to the current position: a negative w moves nothing and returns 0;
		/// with 5 bytes left, w 8 moves 5 and returns 5.
		/// </summary>
		public override long Seek(long w)
		{
			long cjk;

			if (w < 0L)
			{
				cjk = 0L;
			}
			else
			{
				if (w > this.End - this.Position2)
				{
					w = this.End - this.Position2;
				}

				Position2 += w;
				cjk = w;
			}

			return cjk;
		}

		internal static void SetUserAgent<T0, T1>(T1 request, T0 userAgent, int i, int n) where T0 : class where T1 : HttpWebRequest
		{
			request.UserAgent = userAgent as string;
		}

		internal static void StoreEntry<T0, T1, T2>(T0 table, T1 key, T2 value, int n, int p) where T0 : System.Collections.Hashtable
		{
			table[key] = value;
		}
	}


	sealed partial class ZipArchiveFile : ZipArchive2, ISession
	{
		internal ZipStreamAdapter Writer;
		internal FileAccessor Output = null;

		/// <summary>
		/// The file must exist; it is opened read-write, and its central directory is read before
		/// the writer is configured, so the writer gets the zip64 flag and existing entries.
		/// </summary>
		public ZipArchiveFile(string path, CodecBase codec, string encodingName, IRecordWriter recordWriter) : base(recordWriter)
		{
			this.filePath = path;
			this.encodingName = encodingName;

			Object obj = new Asn1Codec.FileItem(path);
			if (!(obj as Asn1Codec.FileItem).IsAccessible())
			{
				throw new System.IO.IOException("File " + path + " does not exist or has been deleted.");
			}

			this.stream = new ByteStream(path, "rw");

			try
			{
				this.Output = this.stream.GetFile();
				// Writer writes through the same file object the archive stream uses.
				this.Writer = new ZipStreamAdapter(this.Output, codec, encodingName);

				this.ReadCentralDirectory();
				this.Writer.SetEnabled(this.isZip64);
				this.Writer.AddEntries(this.entries);
			}
			catch (Exception error)
			{
				try
				{
					// On an error the stream is flushed best-effort, and its own failure is
					// ignored so the original error is rethrown.
					this.stream.Flush();
				}
				catch (Exception)
				{
				}

				throw error;
			}
		}


		public void SetEnabled(bool enabled)
		{
			this.Writer.SetEnabled(enabled);
		}

		public void SetActive(bool active)
		{
			this.Writer.SetActive(active);
		}

		/// <summary>
		/// Writer is flushed first so its buffered entry data reaches the file before the base
		/// flush.
		/// </summary>
		public override void Flush()
		{
			this.Writer.Flush();
			base.Flush();
		}

		/// <summary>
		/// On the first call after opening, the file is cut back to where the old central directory
		/// began, so new entries overwrite it; the writer continues from that offset and records a
		/// restore point. Zeroing centralDirOffset makes later calls skip this step.
		/// </summary>
		public void SetHandler(ZipEntryMetadata entry)
		{
			if (this.centralDirOffset != 0L)
			{
				this.stream.Seek(this.centralDirOffset);
				this.Output.SetLength(this.centralDirOffset);
				this.Writer.SetOffset(this.centralDirOffset);
				this.Writer.MarkRestorePoint();
				this.centralDirOffset = 0L;
			}

			this.Writer.SetHandler(entry);
		}

		public void CompleteArchive()
		{
			// Returns the writer to the point recorded in SetHandler.
			this.Writer.RestoreToMark();
		}

		
		public void WriteRange(byte[] c, int offset, int count)
		{
			this.Writer.WriteRange(c, offset, count);
		}

		public void Write(int value)
		{
			this.Writer.Write(value);
		}

		public void SetTimeout(int timeout)
		{
			this.Writer.SetTimeout(timeout);
		}

		public void Reset()
		{
			this.Writer.Reset();
		}

		public void Start()
		{
			this.Writer.Start();
		}

		public void SetName(string name)
		{
			this.Writer.SetName(name);
		}

		public void SetOffset(long offset)
		{
			this.Writer.SetOffset(offset);
		}

		internal sealed class ShortBuffer
		{
			internal short[] Values;
		}

		internal static void SetContentLength<T0>(T0 request, long length, char k, int r) where T0 : System.Net.WebRequest
		{
			request.ContentLength = length;
		}
	}

	sealed class ZipConstants
	{
		// Length of a local file header (including signature)
		public const int LocalHeaderSize = 30;

		// Local file header signature
		public const int LocalFileHeaderSignature = 0x04034b50;

		public const int VersionMadeBy = 4;

		public const int AesExtractVersion = 6;

		/// <summary>
		/// Offsets 10, 14, 26 and 28 follow the local file header layout: time, CRC-32, file name
		/// length and extra field length.
		/// </summary>
		public const int CrcOffset = 14;

		public const int FileNameLengthOffset = 26;

		public const int HeaderPrefixSize = 30;

		public const int SingleDiskMarker = 1;

		// Extra field id of AES encryption data
		public const int AesExtraFieldId = 0x9901;

		public const int EndRecordOffset = 23;

		// Signature for start of data descriptor
		public const int DataDescriptorSignature = 0x08074b50;

		public const int ExtraHeaderSize = 16;

		// Zip64 end of central directory signature
		public const int Zip64EndRecordSignature = 0x06064b50;

		// Zip64 end of central directory locator signature
		public const int Zip64LocatorSignature = 0x07064b50;

		public const int MinExtractVersion = 20;

		// Start of Central directory signature
		public const int CentralHeaderSignature = 0x02014b50;

		// Length of Zip central header (including signature)
		public const int CentralHeaderFixedSize = 46;

		public const int AesVersion = 6;

		public const int DeflateMethod = 8;

		public const int TimeFieldOffset = 10;

		public const int ExtraLengthFieldOffset = 28;

		public const int LocalFixedHeaderSize = 30;

		/// <summary>
		/// Offsets 32 and 42 are the comment length and local header offset fields of a central
		/// directory header.
		/// </summary>
		public const int CentralCommentOffset = 32;

		public const int LocalHeaderOffsetField = 42;

		// End of Central directory signature
		public const int EndOfCentralDirSignature = 0x06054b50;

		// Length of Zip end of central directory record (including signature and excluding extended data)
		public const int EndRecordMinSize = 22;

		/// <summary>
		/// Matches the 10 bytes of the HMAC result that WriteFinalBlock appends.
		/// </summary>
		public const int AuthCodeLength = 10;

		public const int AesKeySize = 16;

		public const int PbkdfDerivedLength = 20;

		/// <summary>
		/// 65557 is 65535 plus EndRecordMinSize.
		/// </summary>
		public const int MaxCommentEndSearch = 65557;

		public const int MaxZipEntryCount = 65534;

		public static long LargeSizeThreshold = 4200000000L;

		public static long Max32BitValue = 4294967294L;
	}

	// Encryption for Advanced AES
	// See https://www.winzip.com/aes_info.htm
	sealed partial class AesEncryptStream : IChannelReader
	{
		public const int AesBlockSize = 16;

		internal IChannelReader OutputStream = null;
		internal byte[] EncryptionKey = null;
		internal byte[] AuthKey = null;
		internal byte[] Salt = null;
		internal byte[] PasswordVerifier = null;
		internal AesCtrCipher Cipher = null;
		internal Sha1Hash Hmac = null;
		internal int BytesWritten = 0;
		internal bool IsFinished = false;
		/// <summary>
		/// Block holds plaintext that has not yet made a full 16-byte block; BufferedCount says how
		/// many of its bytes are valid.
		/// </summary>
		internal byte[] Block = new byte[16];
		internal int BufferedCount = 0;

		public AesEncryptStream(IChannelReader output, int keyStrength, byte[] password, AesKeyDeriver keyDeriver)
		{
			// Salt and password verifier go to the output ahead of any data, and both count toward
			// BytesWritten.
			this.OutputStream = output;

			try
			{
				this.DeriveKeys(keyStrength, password, keyDeriver);
			}
			catch (Exception exception)
			{
				// Key derivation failures surface as IOException with the original message.
				throw new System.IO.IOException(CodecException.GetMessage(exception));
			}

			output.ReadChunk(this.Salt, 0, this.Salt.Length);
			output.ReadChunk(this.PasswordVerifier, 0, this.PasswordVerifier.Length);
			this.BytesWritten += this.Salt.Length + this.PasswordVerifier.Length;
		}

		private void DeriveKeys(int keyStrength, byte[] password, AesKeyDeriver keyDeriver)
		{
			object m = new AesKeyStrength(keyStrength);
			keyDeriver.EnsureKeys(password, m as AesKeyStrength);
			this.Salt = keyDeriver.GetCachedNonce();
			this.EncryptionKey = keyDeriver.GetEncryptionKey();
			this.AuthKey = keyDeriver.GetAuthenticationKey();
			this.PasswordVerifier = keyDeriver.GetPasswordVerifier();

			try
			{
				this.Cipher = new AesCtrCipher(this.EncryptionKey);
				this.Hmac = new Sha1Hash(this.AuthKey);
				// The hash is prepared here, before ReadChunk first uses it.
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this.Hmac, 831, '\u0316');
			}
			catch (Exception exception)
			{
				throw new System.IO.IOException(CodecException.GetMessage(exception));
			}
		}

		public int GetPosition()
		{
			int cha = this.BytesWritten;
			return cha;
		}

		public void SetVerbose(bool F)
		{
		}

		public void ReadChunk(byte[] buffer, int offset, int count)
		{
			// After WriteFinalBlock no more data is accepted, since the authentication code has
			// already been written.
			if (this.IsFinished)
			{
				throw new System.IO.IOException("Zip AES output was already finished.");
			}

			try
			{
				// A pending partial block is topped up first. BufferedCount 10 and count 20 take 6
				// bytes, encrypt and emit the full block, then leave 14 to process below.
				if (this.BufferedCount > 0)
				{
					int cll = 0;
					cll = AesBlockSize - this.BufferedCount;
					if (count < cll)
					{
						cll = count;
					}

					ArrayUtil.m(buffer, offset, this.Block, this.BufferedCount, cll);
					this.BufferedCount += cll;
					if (this.BufferedCount == AesBlockSize)
					{
						// Encryption runs before the block is passed with Hmac to
						// HashBlockWriter.Q, so Q receives ciphertext.
						this.Cipher.ApplyKeystream(this.Block);
						System.Array clm = new byte[this.Block.Length];
						HashBlockWriter.Q<HashAlgorithm>(this.Hmac, this.Block, 0, this.Block.Length, clm as byte[], 0, 296, 328);
						this.OutputStream.ReadChunk(this.Block, 0, AesBlockSize);
						this.BufferedCount = 0;
					}

					offset += cll;
					count -= cll;
				}

				if (count > 0)
				{
					// Whole blocks go out together: with nothing pending, count 40 encrypts and
					// emits 32 bytes and keeps 8 in Block.
					int cln = count - count % AesBlockSize;
					if (cln > 0)
					{
						System.Array clx = Asn1Codec.PemEncodingHelper.CopyRange(buffer, offset, cln);
						this.Cipher.ApplyKeystream(clx as byte[]);
						HashBlockWriter.Q<HashAlgorithm>(this.Hmac, clx as byte[], 0, (clx as byte[]).Length, clx as byte[], 0, 665, 761);
						this.OutputStream.ReadChunk(clx as byte[], 0, (clx as byte[]).Length);
					}

					ArrayUtil.m(buffer, offset + cln, this.Block, 0, count % AesBlockSize);
					this.BufferedCount = count % AesBlockSize;
				}
			}
			catch (Exception exception)
			{
				throw new System.IO.IOException(CodecException.GetMessage(exception));
			}
		}

		public void SetPriority(int value)
		{
			// Only the low 8 bits of value are written; 300 becomes 44.
			System.Array clp = new byte[1];
			(clp as byte[])[0] = (byte)value;
			this.ReadChunk(clp as byte[], 0, 1);
		}

		public IChannelReader Finish()
		{
			// Finish can be called more than once; only the first call writes the final block.
			if (!this.IsFinished)
			{
				this.WriteFinalBlock();
			}

			IChannelReader clr = this.OutputStream;
			return clr as IChannelReader;
		}

		private void WriteFinalBlock()
		{
			try
			{
				if (this.BufferedCount > 0)
				{
					// The whole Block is encrypted, but only the first BufferedCount bytes are
					// hashed and sent, so a tail shorter than 16 bytes produces an equally short
					// output.
					this.Cipher.ApplyKeystream(this.Block);
					HashBlockWriter.Q<HashAlgorithm>(this.Hmac, this.Block, 0, this.BufferedCount, this.Block, 0, 987, 955);
					this.OutputStream.ReadChunk(this.Block, 0, this.BufferedCount);
				}

				ZipEntryMetadata.FinalizeTransform<HashAlgorithm>(this.Hmac, Asn1Codec.SessionBase.EmptyBytes, 0, 0, 916, 957);
				System.Array clt = CryptoBridge.GetHashValue(this.Hmac as HashAlgorithm);
				// Only the first 10 bytes of the hash result are written as the authentication
				// code.
				this.OutputStream.ReadChunk(clt as byte[], 0, 10);
				this.BytesWritten += 10;
				this.IsFinished = true;
			}
			catch (Exception exception)
			{
				throw new System.IO.IOException(CodecException.GetMessage(exception));
			}
		}

		public void Close()
		{
			// Unlike Finish, a second Close throws instead of returning quietly.
			if (!this.IsFinished)
			{
				this.WriteFinalBlock();
			}
			else
			{
				throw new System.IO.IOException("Zip AES output was already finished.");
			}
		}

		public void Open()
		{
			this.OutputStream.Open();
		}

		/// <summary>
		/// Path, existence and buffer operations are not available on this writer and always throw.
		/// </summary>
		public void SetPath(string path)
		{
			throw new System.IO.IOException("Not supported.");
		}

		public bool Exists(string name)
		{
			throw new System.IO.IOException("Not supported.");
		}

		public void ClearBuffer()
		{
			throw new System.IO.IOException("Not supported.");
		}

		public bool IsReady()
		{
			bool clz = false;
			return clz;
		}
	}
}
