/*
 * Reads a ZIP archive from a file path, a byte array or a stream, builds a table of entries from
 * its central directory, and rewrites archives to drop or replace entries. Every constructor ends
 * in zs, which finds the end-of-central-directory record, uses C for the Zip64 records when
 * needed, and fills E with one FHp per central header in header order. u opens one entry: it
 * checks the entry's local header against the table, then stacks a bounded reader, an optional
 * decryptor and a decoder. y and S copy the kept entry data into a temporary file, write a new
 * central directory and end records with recomputed offsets, swap the file in and call zs again.
 * zh, zF, zM and zV suspend and reopen the source, and compare a saved file timestamp so the table
 * is reparsed only when the file changed.
 */
namespace kwo170n
{
	using System;

	internal class FHj
	{
		/// <summary>
		/// Set on open for files longer than F, in zs when an end-record field holds its sentinel,
		/// or when any entry's 32-bit size or offset is 0xFFFFFFFF. Once set it stays set, so every
		/// later entry with extra data goes through ApplyZip64Extra, and y and S write Zip64 end
		/// records.
		/// </summary>
		protected internal bool isZip64Archive;
		/// <summary>
		/// Created for the first entry whose P() is true and that has extra data, then shared by
		/// every FSk that u opens.
		/// </summary>
		internal Fdu jnu;
		/// <summary>
		/// Source reader, moved with S. w gives the current position and l_ the length. It is
		/// replaced after each rewrite or resume.
		/// </summary>
		internal FHv G;
		/// <summary>
		/// Entries in central-directory order, so an index here is the index used by u, i, y and S.
		/// bF and zF set it to null, after which u throws code 199.
		/// </summary>
		internal FHp[] E;
		/// <summary>
		/// Absolute start of the central directory. y and S use it as the end of the last entry's
		/// data span.
		/// </summary>
		internal long centralDirectoryOffset;
		/// <summary>
		/// When empty, f and EncodeName use the default converters; otherwise it names the encoding
		/// for entry names and comments.
		/// </summary>
		internal string entryNameEncoding;
		internal string l;
		private bool optionFlag;
		/// <summary>
		/// Archive file path, empty for byte-array and stream sources. y, S and the resume methods
		/// open this path again.
		/// </summary>
		internal string j;
		/// <summary>
		/// Password for encrypted entries; u refuses encrypted entries while it is empty, which is
		/// the default.
		/// </summary>
		protected internal byte[] archivePassword;
		public virtual void K(byte[] password)
		{
			archivePassword = password;
		}
		/// <summary>
		/// -1 until zs has run; it then holds the entry count that sizes E.
		/// </summary>
		public int CentralEntryCount;
		/// <summary>
		/// 2000-byte buffer, allocated by CopyData on first use and reused by every later copy.
		/// </summary>
		private byte[] copyBuffer;
		/// <summary>
		/// File timestamp saved by zh; zF and zV compare the file's current timestamp with it.
		/// </summary>
		private long savedTimestamp;
		/// <summary>
		/// True between zh and the next zF or zM; while it is set, bF does not close G a second
		/// time.
		/// </summary>
		private bool isSuspended;
		/// <summary>
		/// Its o flag is the lenient switch: when it is true, C skips the disk-count and version
		/// checks on the Zip64 records.
		/// </summary>
		private CH.w settings;
		/// <summary>
		/// Sets defaults only and leaves G null; the public constructors chain here, then open a
		/// source and call zs.
		/// </summary>
		public FHj(IArchiveEvents owner)
		{
			settings = new CH.w();
			isZip64Archive = false;
			bool lenient = false;
			settings.o = lenient;
			jnu = null;
			centralDirectoryOffset = 0L;
			entryNameEncoding = "";
			l = "";
			j = "";
			optionFlag = false;
			archivePassword = new byte[0];
			CentralEntryCount = -1;
			W = null;
			savedTimestamp = 0L;
			isSuspended = false;
			archiveOwner = owner;
		}
		private IArchiveEvents archiveOwner;
		/// <summary>
		/// A file longer than F is marked Zip64 before parsing. If zs throws, G is closed before
		/// the exception is rethrown, so a failed open keeps no handle.
		/// </summary>
		public FHj(string path, string encoding, IArchiveEvents owner, bool lenient) : this(owner)
		{
			FHj archive = this;
			object file;
			archive.settings.o = lenient;
			entryNameEncoding = encoding;
			j = path;
			file = new RMM(path);
			if ((file as RMM).Y > F)
			{
				isZip64Archive = true;
			}
			G = new FHv((RMM)file, "r");
			try
			{
				zs();
			}
			catch (Exception)
			{
				G.u();
				throw;
			}
		}
		/// <summary>
		/// Scratch copy of an entry's extra data. FindExtraField with remove set replaces it with
		/// the same bytes minus the matched block.
		/// </summary>
		internal byte[] W = null;
		public FHj(byte[] data, string encoding, IArchiveEvents owner, bool lenient) : this(owner)
		{
			FHj archive = this;
			archive.settings.o = lenient;
			entryNameEncoding = encoding;
			j = "";
			G = new FHv(data);
			zs();
		}
		public FHj(StreamWrapperBase stream, string encoding, IArchiveEvents owner, bool lenient) : this(owner)
		{
			FHj archive = this;
			archive.settings.o = lenient;
			entryNameEncoding = encoding;
			j = "";
			G = new FHv(stream);
			zs();
		}
		public void m(bool value)
		{
			optionFlag = value;
		}
		/// <summary>
		/// Walks from the last byte to the first, shifting left 8 each time: bytes 0x34 0x12 give
		/// 0x1234. The &amp; 255 keeps a byte from sign-extending.
		/// </summary>
		private static long ReadLittleEndian(byte[] data, int offset, int length)
		{
			if (offset > data.Length - (length - 1))
			{
				throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
			}
			long value = 0L;
			for (int index = length - 1; index >= 0; index--)
			{
				value = (value << 8 | data[offset + index] & 255);
			}
			long result = value;
			return result;
		}
		/// <summary>
		/// i, Q and u read 2, 4 and 8 bytes. A 4-byte value of 0x80000000 or more comes out
		/// negative after the int cast.
		/// </summary>
		public static int i(byte[] data, int offset)
		{
			int value = (int)ReadLittleEndian(data, offset, 2);
			return value;
		}
		public static int Q(byte[] data, int offset)
		{
			int value = (int)ReadLittleEndian(data, offset, 4);
			return value;
		}
		public static long u(byte[] data, int offset)
		{
			long value = ReadLittleEndian(data, offset, 8);
			return value;
		}
		internal int zq()
		{
			int value = (int)G.Q() & 255;
			return value;
		}
		internal int zG()
		{
			// C# evaluates operands left to right, so the first byte read becomes the low byte.
			int value = zq() | zq() << 8;
			return value;
		}
		internal int zd()
		{
			int value = zG() | zG() << 16;
			return value;
		}
		internal long zj()
		{
			// Each half is masked before widening, so a low half with its top bit set does not
			// fill the upper 32 bits with ones.
			long value = ((long)zd() & 4294967295L | ((long)zd() & 4294967295L) << 32);
			return value;
		}
		/// <summary>
		/// G moves forward by length, which lets zs read a name, extra data and comment one after
		/// another.
		/// </summary>
		internal string f(int length)
		{
			byte[] buffer = new byte[length];
			G.a(buffer, 0, buffer.Length);
			object text = (StringEqualsProxy.Q<string, string>(entryNameEncoding, "", 54, 12) ? TextByteUtil.Hi(buffer) : TextByteUtil.BO(buffer, entryNameEncoding));
			return (string)text;
		}
		/// <summary>
		/// Reads the Zip64 locator and end record, given the offset of the classic end record, and
		/// sets CentralEntryCount and centralDirectoryOffset from them.
		/// </summary>
		internal void C(long endRecord)
		{
			// The 20-byte locator normally ends where the end record starts, so the pre-decrement
			// makes the first try endRecord - 20. The scan then backs up one byte at a time while
			// it stays within 65557 bytes of the end.
			long position = endRecord - 20L + 1L;
			do
			{
				if (--position < 0 || G.l_ - position > 65557L)
				{
					throw new CodedException(101, "The central directory was not found.");
				}
				G.S(position);
			}
			while (zd() != 117853008);
			if (zd() != 0)
			{
				throw new CodedException(101, "Archives spanning multiple disks are not supported.");
			}
			long directoryEnd = zj();
			// The field read here is the total disk count, which must be 1. When lenient is set,
			// short-circuiting skips the read entirely.
			if (settings.o || zd() == 1)
			{
				G.S(directoryEnd);
				// 0x06064b50 is the Zip64 end-record signature.
				if (zd() != 101075792)
				{
					throw new CodedException(101, "The Zip64 central directory was not found.");
				}
				// Skips the record size and the version made by; the version needed must be at
				// most 45 unless lenient is set.
				zj();
				zG();
				int versionNeeded = zG();
				if (settings.o || versionNeeded <= 45)
				{
					// This disk's number and the directory's disk number are read together as one
					// 8-byte value, so either one being non-zero fails.
					long diskNumber = zj();
					if (diskNumber != 0L)
					{
						throw new CodedException(101, "Archives spanning multiple disks are not supported.");
					}
					zj();
					long totalEntries = zj();
					// A central header is at least 46 bytes, so a 4600-byte file can hold at most
					// 100 entries. Larger or negative counts are rejected before they size E.
					if (totalEntries < 0L || totalEntries > G.l_ / 46L)
					{
						throw new CodedException(101, "Invalid number of entries in the Zip64 central directory.");
					}
					CentralEntryCount = (int)totalEntries;
					zj();
					centralDirectoryOffset = zj();
					return;
				}
				throw new CodedException(101, "The archive was created using an unsupported version of Zip.");
			}
			throw new CodedException(101, "Archives spanning multiple disks are not supported.");
		}
		private byte[] TakeZip64Extra()
		{
			byte[] field = FindExtraField(W, 1, true);
			return field;
		}
		/// <summary>
		/// Extra data is a series of blocks: a 2-byte id, a 2-byte length, then that many bytes.
		/// For example, 01 00 10 00 followed by 16 bytes is an id-1 block of length 16. Returns the
		/// first matching payload, or an empty array when nothing matches or extra is empty. With
		/// remove set, W is rebuilt without that block and its 4-byte header.
		/// </summary>
		private byte[] FindExtraField(byte[] extra, int headerId, bool remove)
		{
			if (extra.Length == 0)
			{
				return new byte[0];
			}
			if (extra.Length < 4)
			{
				throw new CodedException(101, "Invalid format for extra data.");
			}
			int position = 0;
			while (true)
			{
				if (position == extra.Length)
				{
					return new byte[0];
				}
				// A block header that runs past the end is rejected, including one reached after a
				// skipped length overshoots.
				if (extra.Length < position + 4)
				{
					throw new CodedException(101, "Invalid format for extra data.");
				}
				int id = i(extra, position);
				int length = i(extra, position + 2);
				if (id != headerId)
				{
					position += 4 + length;
					continue;
				}
				byte[] field = new byte[length];
				if (position + 4 + length > extra.Length)
				{
					throw new CodedException(101, "Unexpected end to extra data.");
				}
				RMO.y(extra, position + 4, field, 0, field.Length);
				if (!remove)
				{
					return field;
				}
				W = new byte[extra.Length - (field.Length + 4)];
				RMO.y(extra, 0, W, 0, position);
				RMO.y(extra, position + 4 + field.Length, W, position, W.Length - position);
				return field;
			}
		}
		/// <summary>
		/// Each 32-bit field holding 0xFFFFFFFF takes the next 8 bytes of the Zip64 block. The
		/// order is size, compressed size, then local offset, because the block packs only the
		/// values that are present. The entry keeps its extra data minus the Zip64 block.
		/// </summary>
		private void ApplyZip64Extra(FHp entry)
		{
			W = entry.WS();
			byte[] zip64 = TakeZip64Extra();
			entry.ty(W);
			if (zip64.Length > 0)
			{
				entry.P(true);
			}
			int position = 0;
			if (entry.J() == 4294967295L)
			{
				entry.f(u(zip64, position));
				position += 8;
			}
			if (entry.f() == 4294967295L)
			{
				entry.H(u(zip64, position));
				position += 8;
			}
			if (entry.Wf() == 4294967295L)
			{
				entry.tH(u(zip64, position));
				position += 8;
			}
		}
		/// <summary>
		/// The local Zip64 block must hold exactly size then compressed size, 16 bytes; anything
		/// else throws. The returned FHp only carries these two values.
		/// </summary>
		private FHp ReadLocalZip64Extra(byte[] extra)
		{
			FHp entry = new FHp("dummy");
			W = extra;
			byte[] zip64 = TakeZip64Extra();
			int position = 0;
			entry.f(u(zip64, position));
			position += 8;
			entry.H(u(zip64, position));
			position += 8;
			if (position != zip64.Length)
			{
				throw new CodedException(101, "Invalid Zip64 Local Extra Data Header. [" + position + "]");
			}
			return entry;
		}
		/// <summary>
		/// Steps backward one byte at a time and returns the first offset holding a central header
		/// signature (0x02014b50), or -1 after passing offset 0.
		/// </summary>
		internal long O(long position)
		{
			G.w();
			while (position >= 0L)
			{
				G.S(position);
				if (zd() == 33639248)
				{
					long found = position;
					return found;
				}
				position--;
			}
			return -1L;
		}
		/// <summary>
		/// Counts local header signatures (0x04034b50) from offset 0 and returns the offset of
		/// match number index, counting from 0. The scan stops at G's current position, which the
		/// caller has inside the central directory.
		/// </summary>
		internal long L(int index)
		{
			long length = G.w();
			int count = -1;
			long position = 0L;
			while (position < length - 4L)
			{
				G.S(position);
				if (zd() == 67324752)
				{
					count++;
					if (count == index)
					{
						long found = position;
						return found;
					}
					position += 4L;
				}
				position++;
			}
			return -1L;
		}
		/// <summary>
		/// Parses the end record and the whole central directory into E. Every constructor calls
		/// it, and so does each rewrite and each resume that finds a changed file.
		/// </summary>
		internal void zs()
		{
			// The end record is at least 22 bytes and its comment at most 65535, so the search
			// runs backward from length - 22 and gives up beyond 65557 bytes from the end. In a
			// 1000-byte archive with no comment, the first try is offset 978.
			long position = G.l_ - 22L;
			do
			{
				if (position < 0 || G.l_ - position > 65557L)
				{
					throw new CodedException(101, "The central directory was not found.");
				}
				G.S(position--);
			}
			while (zd() != 101010256);
			long endRecord = G.w() - 4L;
			if (zG() != 0)
			{
				throw new CodedException(101, "Archives spanning multiple disks are not supported.");
			}
			G.S(endRecord + 10L);
			// Reads the total entries at offset 10 and the directory offset at 16, masked to stay
			// unsigned. Either one at its maximum means the real values are in the Zip64 records.
			CentralEntryCount = zG();
			G.S(endRecord + 16L);
			centralDirectoryOffset = (long)zd() & 4294967295L;
			if (centralDirectoryOffset == 4294967295L || CentralEntryCount == 65535)
			{
				isZip64Archive = true;
				this.C(endRecord);
			}
			G.S(endRecord + 20L);
			int commentLength = zG();
			if (commentLength > 0)
			{
				l = f(commentLength);
			}
			G.S(centralDirectoryOffset);
			E = new FHp[CentralEntryCount];
			bool recovered = false;
			for (int index = 0; index < CentralEntryCount; index++)
			{
				long headerStart = G.w();
				if (zd() != 33639248)
				{
					// Recovery is tried only once; a second bad signature throws.
					if (recovered)
					{
						throw new CodedException(101, "Wrong central directory signature.");
					}
					recovered = true;
					// The search starts from the end-record scan variable, just before the end
					// record. The loop index steps back so that the same slot is read again from
					// the new offset.
					long found = this.O(position);
					if (found >= 0L)
					{
						centralDirectoryOffset = found;
						G.S(centralDirectoryOffset);
						index--;
						continue;
					}
					throw new CodedException(101, "Wrong central directory signature.");
				}
				// Fixed offsets in the 46-byte header: version made by at 6, then flags at 8,
				// method, time, CRC, both sizes and the three lengths. The two skipped fields are
				// the disk start and the internal attributes.
				G.S(headerStart + 6L);
				int versionMadeBy = zG();
				G.S(headerStart + 8L);
				int flags = zG();
				bool encrypted = ((flags & 1) == 1);
				int method = zG();
				int dosTime = zd();
				int crc = zd();
				long compressedSize = (long)zd() & 4294967295L;
				long size = (long)zd() & 4294967295L;
				int nameLength = zG();
				int extraLength = zG();
				int entryCommentLength = zG();
				zG();
				zG();
				int externalAttributes = zd();
				G.S(headerStart + 42L);
				long localOffset = (long)zd() & 4294967295L;
				// Any 32-bit sentinel marks the archive as Zip64 from this entry on.
				if (localOffset == 4294967295L || compressedSize == 4294967295L || size == 4294967295L)
				{
					isZip64Archive = true;
				}
				// A zero offset on any entry but the first, or after recovery, is replaced by
				// counting local signatures. G is restored afterwards so that the name is read
				// next.
				if (localOffset == 0L && (recovered || index > 0))
				{
					long current = G.w();
					long found = this.L(index);
					if (found >= 0L)
					{
						localOffset = found;
					}
					G.S(current);
				}
				string name = f(nameLength);
				FHp entry = new FHp(name);
				// Method 99 is not stored as the method; the entry is flagged through a(true)
				// instead.
				if (method != 99)
				{
					entry.L(method);
				}
				else
				{
					entry.a(true);
				}
				entry.Q((long)crc & 4294967295L);
				entry.f(size);
				entry.H(compressedSize);
				entry.My(dosTime);
				entry.E(encrypted);
				entry.tQ(flags);
				entry.Mu(versionMadeBy);
				entry.tE(externalAttributes);
				entry.tf(index);
				entry.tH(localOffset);
				if (extraLength > 0)
				{
					byte[] extra = new byte[extraLength];
					G.a(extra, 0, extraLength);
					entry.ty(extra);
					if (isZip64Archive)
					{
						ApplyZip64Extra(entry);
					}
					// For flag bit 6, the block with id 23 is stored on the entry when present.
					bool strongEncryption = ((flags & 64) != 0);
					if (strongEncryption)
					{
						byte[] encryptionHeader = FindExtraField(extra, 23, false);
						if (encryptionHeader != null && encryptionHeader.Length > 0)
						{
							entry.Mr(encryptionHeader);
						}
					}
					if (entry.P())
					{
						// The payload of block 0x9901, empty if that block is absent, is passed to
						// the entry.
						byte[] aesData = FindExtraField(extra, 39169, false);
						entry.Mi(aesData);
						if (jnu == null)
						{
							jnu = new Fdu();
						}
					}
				}
				if (entryCommentLength > 0)
				{
					entry.MP(f(entryCommentLength));
				}
				E[index] = entry;
			}
		}
		public FHp i(int index)
		{
			FHp entry = E[index];
			return entry;
		}
		/// <summary>
		/// handled[0] starts as ignorable and goes to the owner as a one-element array, so the
		/// owner can change the outcome. The error is thrown only if the flag is false on return.
		/// </summary>
		protected internal void f(bool ignorable, CodedException error, int index)
		{
			bool[] handled = new bool[]{ignorable};
			archiveOwner.lM(error.B(), 0, index, j, handled);
			if (!handled[0])
			{
				throw error;
			}
		}
		/// <summary>
		/// Compares the local header with the table entry and returns the data offset: the header
		/// start plus 30 plus the local name and extra lengths. Only a DOS time mismatch is
		/// reported as ignorable, and a local time of zero is not compared.
		/// </summary>
		private long ValidateLocalHeader(FHp entry, int index)
		{
			long headerStart;
			headerStart = entry.Wf();
			G.S(headerStart);
			if (zd() != 67324752)
			{
				f(false, new CodedException(101, "Wrong local header signature"), index);
			}
			G.S(headerStart + 6L);
			int flags = zG();
			if (entry.Q() != ((flags & 1) == 1))
			{
				f(false, new CodedException(101, "Encryption bit mismatch"), index);
			}
			if (entry.m() != zG())
			{
				f(false, new CodedException(101, "Compression method mismatch"), index);
			}
			long dosTime = zd();
			if (dosTime != 0L && entry.rr() != dosTime)
			{
				f(true, new CodedException(101, "Dos time mismatch"), index);
			}
			G.S(headerStart + 26L);
			int nameLength = zG();
			int extraLength = zG();
			long dataStart = headerStart + 30L + nameLength + extraLength;
			long size = 0L;
			long compressedSize = 0L;
			long result;
			// With flag bit 3 set, the CRC and sizes come after the data, so the local fields are
			// not compared.
			if ((flags & 8) == 8)
			{
				result = dataStart;
			}
			else
			{
				G.S(headerStart + 14L);
				if (entry.g() != (zd() & 4294967295L))
				{
					f(false, new CodedException(101, "CRC mismatch"), index);
				}
				long localCompressed = (long)zd() & 4294967295L;
				long localSize = (long)zd() & 4294967295L;
				if (localCompressed != 4294967295L)
				{
					compressedSize = localCompressed;
				}
				if (localSize != 4294967295L)
				{
					size = localSize;
				}
				// If either local size is 0xFFFFFFFF, both sizes are taken from the local Zip64
				// block.
				if (localCompressed == 4294967295L || localSize == 4294967295L)
				{
					G.S(headerStart + 30L + nameLength);
					byte[] extra = new byte[extraLength];
					for (int position = 0; position < extraLength; position++)
					{
						extra[position] = (byte)(G.Q());
					}
					FHp zip64 = ReadLocalZip64Extra(extra);
					compressedSize = zip64.f();
					size = zip64.J();
				}
				if (size != entry.J())
				{
					f(false, new CodedException(101, "Decompressed size mismatch in local header"), index);
				}
				if (compressedSize != entry.f())
				{
					f(false, new CodedException(101, "Ccompressed size mismatch in local header"), index);
				}
				result = dataStart;
			}
			return result;
		}
		/// <summary>
		/// Writes the low count bytes of value, least significant first; -1 gives all 0xFF, the
		/// Zip64 sentinel.
		/// </summary>
		private void WriteBytes(RiM output, long value, int count)
		{
			for (int position = 0; position < count; position++)
			{
				output.jY((int)((byte)((ulong)value >> 8 * position)));
			}
		}
		/// <summary>
		/// Copies in 2000-byte chunks: 4500 bytes go as 2000, 2000 and 500. A length of -1 copies
		/// until a read comes up short, and any short read ends the copy. If progress is not null
		/// and its L() turns true, the copy stops between chunks.
		/// </summary>
		private void CopyData(FHv source, RiM output, long length, FSO progress)
		{
			if (copyBuffer == null)
			{
				copyBuffer = new byte[2000];
			}
			long remaining = length;
			int read;
			while (remaining != 0L)
			{
				if (progress != null && progress.L())
				{
					break;
				}
				if (progress != null)
				{
					progress.dI(0);
				}
				int chunk = (remaining > 2000L || remaining <= -1) ? 2000 : (int)remaining;
				read = source.a(copyBuffer, 0, chunk);
				output.ck(copyBuffer, 0, read);
				remaining = (read == chunk) ? remaining - chunk : 0L;
			}
		}
		/// <summary>
		/// Each entry's span runs to the next entry's local offset, or to the central directory for
		/// the last entry. The method therefore relies on E following the file's data order, with
		/// the directory and end records directly after the data. progress must not be null.
		/// </summary>
		public void y(bool[] deleted, FSO progress)
		{
			if (!G.f())
			{
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			RMM tempFile = (RMM)RMM.P("ipwz", "tmp");
			RiM output = new RiM(tempFile);
			G.S(0L);
			long[] offsets = new long[this.E.Length];
			long dataLength = 0L;
			int keptCount = 0;
			for (int index = 0; index < this.E.Length; index++)
			{
				long entryLength;
				if (index == this.E.Length - 1)
				{
					entryLength = centralDirectoryOffset - this.E[index].Wf();
				}
				else
				{
					entryLength = this.E[index + 1].Wf() - this.E[index].Wf();
				}
				if (!deleted[index])
				{
					keptCount++;
					// On a stop request, the temporary file is closed and removed, and the
					// original is left as it was.
					CopyData(G, output, entryLength, progress);
					if (progress.L())
					{
						output.bF();
						tempFile.X();
						return;
					}
					// Kept data is packed from offset 0, so an entry's new local offset is the
					// running total of kept spans.
					offsets[index] = dataLength;
					dataLength += entryLength;
				}
				else
				{
					long remaining = entryLength;
					// G.m takes an int, so a deleted span is skipped in steps of at most
					// 1,000,000,000 bytes.
					int chunk = 1000000000;
					while (remaining > chunk)
					{
						G.m(chunk);
						remaining -= chunk;
					}
					G.m((int)remaining);
				}
			}
			// G now stands at the central directory. Each kept header is copied with its sizes,
			// extra length and offset rewritten, and a Zip64 block is added for values above
			// ZipFormatConstants.a.
			int directoryLength = 0;
			for (int index = 0; index < this.E.Length; index++)
			{
				long headerStart = G.w();
				G.S(headerStart + 28L);
				int nameLength = zG();
				G.S(headerStart + 32L);
				int commentLength = zG();
				G.S(headerStart + 30L);
				int extraLength = zG();
				G.S(headerStart);
				if (deleted[index])
				{
					// A deleted header is skipped: 46 fixed bytes plus its name, comment and extra
					// data.
					G.m(46);
					G.m(nameLength + commentLength + extraLength);
					continue;
				}
				int zip64Length = 0;
				if (this.E[index].f() > ZipFormatConstants.a)
				{
					zip64Length += 8;
				}
				if (this.E[index].J() > ZipFormatConstants.a)
				{
					zip64Length += 8;
				}
				if (offsets[index] > ZipFormatConstants.a)
				{
					zip64Length += 8;
				}
				if (zip64Length > 0)
				{
					zip64Length += 4;
				}
				// Copies signature through CRC (20 bytes), writes both sizes and skips the old
				// ones. The same copy, write and skip steps follow for the extra length and the
				// local offset.
				CopyData(G, output, 20L, null);
				WriteBytes(output, this.E[index].f() > ZipFormatConstants.a ? -1L : this.E[index].f(), 4);
				WriteBytes(output, this.E[index].J() > ZipFormatConstants.a ? -1L : this.E[index].J(), 4);
				G.m(8);
				CopyData(G, output, 2L, null);
				WriteBytes(output, (long)(zip64Length + this.E[index].WS().Length), 2);
				G.m(2);
				CopyData(G, output, 10L, null);
				if (offsets[index] > ZipFormatConstants.a)
				{
					WriteBytes(output, -1L, 4);
				}
				else
				{
					WriteBytes(output, offsets[index], 4);
				}
				G.m(4);
				CopyData(G, output, (long)nameLength, null);
				if (zip64Length > 0)
				{
					// Block id 1, with values in the order size, compressed size, offset, which is
					// the order ApplyZip64Extra reads.
					WriteBytes(output, 1L, 2);
					WriteBytes(output, (long)(zip64Length - 4), 2);
					if (this.E[index].J() > ZipFormatConstants.a)
					{
						WriteBytes(output, this.E[index].J(), 8);
					}
					if (this.E[index].f() > ZipFormatConstants.a)
					{
						WriteBytes(output, this.E[index].f(), 8);
					}
					if (offsets[index] > ZipFormatConstants.a)
					{
						WriteBytes(output, offsets[index], 8);
					}
				}
				output.jY(this.E[index].WS());
				G.m(extraLength);
				CopyData(G, output, (long)commentLength, null);
				directoryLength += 46 + nameLength + commentLength + this.E[index].WS().Length + zip64Length;
			}
			// Keeps the first 24 bytes of the Zip64 record, writes the counts, the directory size
			// and the offset, and skips the old 32 bytes. In the locator it writes the new record
			// offset between the copied signature, disk and disk-count fields.
			if (isZip64Archive)
			{
				CopyData(G, output, 24L, null);
				WriteBytes(output, (long)keptCount, 8);
				WriteBytes(output, (long)keptCount, 8);
				WriteBytes(output, (long)directoryLength, 8);
				WriteBytes(output, dataLength, 8);
				G.m(32);
				CopyData(G, output, 8L, null);
				WriteBytes(output, dataLength + directoryLength, 8);
				G.m(8);
				CopyData(G, output, 4L, null);
			}
			// End record: keeps the signature and disk numbers, writes the counts, size and offset
			// over the old 12 bytes, and copies the comment through to the end.
			CopyData(G, output, 8L, null);
			int recordCount = keptCount;
			// 65535 is the 16-bit sentinel, so 70000 kept entries are written as 65535.
			if (recordCount > 65534)
			{
				recordCount = 65535;
			}
			for (int index = 0; index < 2; index++)
			{
				WriteBytes(output, (long)recordCount, 2);
			}
			WriteBytes(output, (long)directoryLength, 4);
			if (isZip64Archive)
			{
				WriteBytes(output, -1L, 4);
			}
			else
			{
				WriteBytes(output, dataLength, 4);
			}
			G.m(12);
			CopyData(G, output, -1L, null);
			output.bF();
			G.u();
			// progress.B() chooses how the temporary file replaces the original. Unless B() is
			// true, the original must be deleted first, and a failed delete throws before anything
			// is moved.
			bool copyBack = progress.B();
			RMM archiveFile = new RMM(j);
			bool removed;
			if (!copyBack)
			{
				removed = archiveFile.X();
			}
			else
			{
				removed = true;
			}
			if (!removed)
			{
				throw new System.IO.IOException("Unable to overwrite file " + j + ".");
			}
			ReplaceFile(tempFile, archiveFile, copyBack);
			// The new file is reopened and reparsed, so E and every offset match the new layout.
			G = new FHv(archiveFile, "r");
			zs();
		}
		/// <summary>
		/// Keeps every entry and writes new data for those flagged in replaced, using the matching
		/// item. The central directory is built from FHp fields, and the old directory is read
		/// through only to keep G in place for the end records.
		/// </summary>
		public void S(bool[] replaced, ObjectVector items, FSO context)
		{
			if (!G.f())
			{
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			RMM tempFile = (RMM)RMM.P("ipwz", "tmp");
			RiM output = new RiM(tempFile);
			G.S(0L);
			long[] offsets = new long[this.E.Length];
			long dataLength = 0L;
			int entryCount = 0;
			int index = 0;
			while (index < this.E.Length)
			{
				long entryLength;
				if (index == this.E.Length - 1)
				{
					entryLength = centralDirectoryOffset - this.E[index].Wf();
				}
				else
				{
					entryLength = this.E[index + 1].Wf() - this.E[index].Wf();
				}
				if (!replaced[index])
				{
					entryCount++;
					CopyData(G, output, entryLength, context);
					if (context.L())
					{
						output.bF();
						tempFile.X();
						return;
					}
					offsets[index] = dataLength;
					dataLength += entryLength;
				}
				else
				{
					entryCount++;
					long remaining = entryLength;
					int chunk = 1000000000;
					while (remaining > chunk)
					{
						G.m(chunk);
						remaining -= chunk;
					}
					G.m((int)remaining);
					// Each replaced entry gets its own writer over output. zn(true) is set when
					// context's x exceeds ZipFormatConstants.joc or context.i holds 65534 or more
					// items.
					FHQ entryWriter = new FHi((StreamWrapperBase)output, context.Bd(), entryNameEncoding);
					((object)entryWriter as FHi).zq(false);
					if (((FRk)context).x > ZipFormatConstants.joc)
					{
						((object)entryWriter as FHi).zn(true);
					}
					if (context.i.v() >= 65534)
					{
						((object)entryWriter as FHi).zn(true);
					}
					bool rewrite = false;
					// If the item's name equals the stored name, the old compressed bytes are
					// copied under a header rebuilt from the item. Otherwise context.F produces
					// the entry through the writer, and its CRC is stored on the item.
					if (!StringEqualsProxy.Q<string, string>(((FSj)items.r(index)).yF(), this.E[index].D(), 736, 730))
					{
						rewrite = true;
					}
					object entry = null;
					if (!rewrite)
					{
						FvH source = (FvH)items.r(index);
						entry = (FHp)this.E[index].re();
						CopyEntryInfo(source, (FHp)entry);
						long headerStart = this.E[index].Wf();
						long compressedSize = this.E[index].f();
						// The compressed data is taken as the last compressedSize bytes of the
						// span, so after the copy G is back at the span's end.
						long dataStart = headerStart + entryLength - compressedSize;
						((object)entryWriter as FHi).zo((FHp)entry);
						G.S(dataStart);
						CopyData(G, output, compressedSize, context);
						((object)entryWriter as FHi).i();
					}
					else
					{
						entry = context.F(((FSj)items.r(index)).B(), ((FSj)items.r(index)).yF(), ((FSj)items.r(index)).L(), ((FSj)items.r(index)).C(), ((FSj)items.r(index)).yG(), RMX.O(((FSj)items.r(index)).m()), (object)entryWriter as FHi, ((FSj)items.r(index)).yP(), ((FSj)items.r(index)).yq(), ((FSj)items.r(index)).a(), ((FSj)items.r(index)).yy(), ((FSj)items.r(index)).y(), ((FSj)items.r(index)).yj());
						((FSj)context.i.r(index)).Q((entry as FHp).g());
					}
					// Only when context's F is false does the new entry replace its slot and add
					// to the running offset.
					if (!((FRk)context).F)
					{
						this.E[index] = (FHp)entry;
						offsets[index] = dataLength;
						dataLength += (entry as FHp).f();
						dataLength += 30 + EncodeName(this.E[index].D()).Length + this.E[index].WS().Length + (this.E[index].r() ? 20 : 0);
						dataLength += ((FHp)entry).Wf();
						dataLength += ((FHp)entry).ro();
					}
				}
				index++;
			}
			int directoryLength = 0;
			for (index = 0; index < this.E.Length; index++)
			{
				FHp current = this.E[index];
				int zip64Length = 0;
				int method = current.m();
				J(33639248, output);
				B(current.WZ(), output);
				B(current.WZ(), output);
				B(this.GetFlags(current), output);
				B((int)((short)method), output);
				J(current.rr(), output);
				J((int)current.g(), output);
				long compressedSize = current.f();
				if (compressedSize > ZipFormatConstants.a)
				{
					J(-1, output);
					zip64Length += 8;
				}
				else
				{
					J((int)compressedSize, output);
				}
				long size = current.J();
				if (size > ZipFormatConstants.a)
				{
					J(-1, output);
					zip64Length += 8;
				}
				else
				{
					J((int)size, output);
				}
				if (offsets[index] > ZipFormatConstants.a)
				{
					zip64Length += 8;
				}
				if (zip64Length > 0)
				{
					zip64Length += 4;
				}
				byte[] name = EncodeName(current.D());
				B(name.Length, output);
				byte[] extra = current.WS();
				B(extra.Length + zip64Length, output);
				byte[] comment = EncodeName(current.WK());
				B(comment.Length, output);
				B(0, output);
				B(current.WP() ? 1 : 0, output);
				// A name ending in '/' must have attribute bit 0x10; otherwise the rewrite fails.
				if (current.D().EndsWith("/") && (current.WQ() & 16) == 0)
				{
					throw new System.IO.IOException("Mismatch in directory attribute.");
				}
				J(current.WQ(), output);
				if (offsets[index] > ZipFormatConstants.a)
				{
					J(-1, output);
				}
				else
				{
					J((int)offsets[index], output);
				}
				output.ck(name, 0, name.Length);
				// The old header is consumed only to advance G: its lengths are read, then the
				// rest of it is skipped.
				long headerStart = G.w();
				G.S(headerStart + 28L);
				int nameLength = zG();
				G.S(headerStart + 32L);
				int commentLength = zG();
				G.S(headerStart + 30L);
				int extraLength = zG();
				G.S(headerStart + 42L);
				G.m(4);
				G.m(nameLength);
				if (zip64Length > 0)
				{
					WriteBytes(output, 1L, 2);
					WriteBytes(output, (long)(zip64Length - 4), 2);
					if (this.E[index].J() > ZipFormatConstants.a)
					{
						WriteBytes(output, this.E[index].J(), 8);
					}
					if (this.E[index].f() > ZipFormatConstants.a)
					{
						WriteBytes(output, this.E[index].f(), 8);
					}
					if (offsets[index] > ZipFormatConstants.a)
					{
						WriteBytes(output, offsets[index], 8);
					}
				}
				output.jY(this.E[index].WS());
				G.m(extraLength);
				G.m(commentLength);
				output.jY(comment);
				directoryLength += 46 + name.Length + comment.Length + this.E[index].WS().Length + zip64Length;
			}
			// The end records are written as in y, with entryCount counting kept and replaced
			// entries alike.
			if (isZip64Archive)
			{
				CopyData(G, output, 24L, null);
				WriteBytes(output, (long)entryCount, 8);
				WriteBytes(output, (long)entryCount, 8);
				WriteBytes(output, (long)directoryLength, 8);
				WriteBytes(output, dataLength, 8);
				G.m(32);
				CopyData(G, output, 8L, null);
				WriteBytes(output, dataLength + directoryLength, 8);
				G.m(8);
				CopyData(G, output, 4L, null);
			}
			CopyData(G, output, 8L, null);
			int recordCount = entryCount;
			if (recordCount > 65534)
			{
				recordCount = 65535;
			}
			for (index = 0; index < 2; index++)
			{
				WriteBytes(output, (long)recordCount, 2);
			}
			WriteBytes(output, (long)directoryLength, 4);
			if (isZip64Archive)
			{
				WriteBytes(output, -1L, 4);
			}
			else
			{
				WriteBytes(output, dataLength, 4);
			}
			G.m(12);
			CopyData(G, output, -1L, null);
			output.bF();
			G.u();
			RMM archiveFile = new RMM(j);
			bool copyBack = context.B();
			if (!(copyBack || archiveFile.X()))
			{
				throw new System.IO.IOException("Unable to overwrite file " + j + ".");
			}
			ReplaceFile(tempFile, archiveFile, copyBack);
			G = new FHv(archiveFile, "r");
			zs();
		}
		private void CopyEntryInfo(FvH source, FHp entry)
		{
			entry.Q(source.yk());
			entry.f(source.ys());
			entry.H(source.yx());
			entry.MQ(RMX.O(source.m()));
			entry.u(source.B());
			entry.tE(source.L());
			entry.MP(source.C());
			entry.i(source.yy());
			entry.tP(source.yP());
		}
		/// <summary>
		/// With copy set, both paths go to the helper calls; otherwise source.E(target) is used.
		/// </summary>
		private void ReplaceFile(RMM source, RMM target, bool copy)
		{
			if (copy)
			{
				RuH.i<string, string>(source.Z(), target.Z(), true, 406, 492);
				RgE.f<string>(source.Z(), 132, '\u00D2');
			}
			else
			{
				source.E(target);
			}
		}
		/// <summary>
		/// Returns the stored flags unless they are -1, in which case only bit 0, for encryption,
		/// can be set.
		/// </summary>
		private int GetFlags(FHp entry)
		{
			int flags;
			int result;
			if (entry.Wg() != -1)
			{
				result = entry.Wg();
			}
			else
			{
				flags = 0;
				if (entry.Q())
				{
					flags |= 1;
				}
				result = flags;
			}
			return result;
		}
		/// <summary>
		/// B, J and K write 2, 4 and 8 bytes, least significant first: J(0x12345678) writes 78 56
		/// 34 12.
		/// </summary>
		protected internal void B(int value, RiM output)
		{
			output.jY((int)((byte)value));
			output.jY((int)((byte)(value >> 8)));
		}
		protected internal void J(int value, RiM output)
		{
			B(value, output);
			B(value >> 16, output);
		}
		protected internal void K(long value, RiM output)
		{
			J((int)value, output);
			J((int)(value >> 32), output);
		}
		/// <summary>
		/// Inverse of f. A CodedException from the converter becomes an IOException that names the
		/// encoding.
		/// </summary>
		private byte[] EncodeName(string text)
		{
			object encoded;
			try
			{
				if (StringEqualsProxy.Q<string, string>(entryNameEncoding, "", 427, 401))
				{
					encoded = TextByteUtil.HP(text);
				}
				else
				{
					encoded = TextByteUtil.BK(text, entryNameEncoding);
				}
			}
			catch (CodedException)
			{
				throw new System.IO.IOException("Invalid encoding " + entryNameEncoding + ".");
			}
			return (byte[])encoded;
		}
		/// <summary>
		/// Checks the local header, limits reading to the compressed size from the data start, adds
		/// a decryptor for encrypted entries and picks a decoder by method. CRC checking is the
		/// negation of entry.K().
		/// </summary>
		public StreamWrapperBase u(int index)
		{
			if (E == null)
			{
				throw new CodedException(199, "Zip file has closed");
			}
			FHp entry = this.i(index);
			long dataStart = this.ValidateLocalHeader(entry, index);
			int method = entry.B();
			object stream = new FHa(G, dataStart, entry.f());
			if (entry.Q())
			{
				if (archivePassword.Length == 0)
				{
					throw new CodedException(105, "A password is required, but was not supplied.");
				}
				// P() selects FSk with the shared jnu, WD() selects FLC, and every other encrypted
				// entry uses FHw with its CRC and DOS time.
				if (entry.P())
				{
					stream = new FSk((StreamWrapperBase)stream, archivePassword, entry.WB(), entry.f(), jnu);
				}
				else if (entry.WD())
				{
					stream = new FLC((StreamWrapperBase)stream, archivePassword, entry.f());
				}
				else
				{
					stream = new FHw((StreamWrapperBase)stream, archivePassword, entry.g(), entry.rr());
				}
			}
			bool checkCrc = !entry.K();
			object result;
			switch (method)
			{
			case 0:
				result = new FHY(stream as StreamWrapperBase, (int)(entry.g() & 4294967295L), checkCrc);
				break;
			case 8:
				result = new FvC((StreamWrapperBase)stream, new FLk(), 4096, (int)(entry.g() & 4294967295L), checkCrc);
				break;
			case 9:
				result = new FvC((StreamWrapperBase)stream, (FLk)new FLn(), 4096, (int)(entry.g() & 4294967295L), checkCrc);
				break;
			case 98:
				result = new FvC((StreamWrapperBase)stream, (FLk)new FLv(entry.f()), 4096, (int)(entry.g() & 4294967295L), checkCrc);
				break;
			case 12:
				result = new FLd((StreamWrapperBase)stream, new FLE(), 4096, (int)(entry.g() & 4294967295L), checkCrc);
				break;
			// Any method other than 0, 8, 9, 12 and 98 throws code 199.
			default:
				throw new CodedException(199, "Unsupported compression method");
			}
			return (StreamWrapperBase)result;
		}
		/// <summary>
		/// Closes G unless zh already did, and drops E so that later calls to u throw code 199.
		/// </summary>
		public virtual void bF()
		{
			if (!isSuspended)
			{
				G.u();
			}
			E = null;
		}
		/// <summary>
		/// Closes G, and when G.f() is true, saves the file's timestamp for zF and zV.
		/// </summary>
		public void zh()
		{
			G.u();
			isSuspended = true;
			if (!G.f())
			{
				return;
			}
			savedTimestamp = new RMM(j).N();
		}
		/// <summary>
		/// Ends a suspension without reopening; when not suspended it closes G instead. The saved
		/// timestamp is cleared either way.
		/// </summary>
		public void zM()
		{
			if (isSuspended)
			{
				isSuspended = false;
			}
			else
			{
				G.u();
			}
			savedTimestamp = 0L;
		}
		/// <summary>
		/// Reopens j. E is kept if the timestamp is unchanged; otherwise zs rebuilds it, and on an
		/// IOException G is closed before rethrowing. When G.f() is false it returns at once and
		/// isSuspended stays set.
		/// </summary>
		public void zF()
		{
			if (!G.f())
			{
				return;
			}
			isSuspended = false;
			RMM file = new RMM(j);
			G = new FHv(file, "r");
			if (savedTimestamp != new RMM(j).N())
			{
				E = null;
				try
				{
					zs();
				}
				catch (System.IO.IOException)
				{
					G.u();
					throw;
				}
			}
		}
		/// <summary>
		/// False whenever G.f() is false. After zM clears the saved value, any non-zero file
		/// timestamp counts as a change.
		/// </summary>
		public bool zV()
		{
			bool changed;
			if (!G.f())
			{
				changed = false;
			}
			else
			{
				changed = savedTimestamp != new RMM(j).N();
			}
			return changed;
		}
		/// <summary>
		/// 0xFFFFFFFF, the largest unsigned 32-bit value; files longer than this are treated as
		/// Zip64 on open.
		/// </summary>
		internal static long F = 4294967295L;
	}
}
