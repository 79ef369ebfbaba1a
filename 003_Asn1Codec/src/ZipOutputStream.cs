/*
 * Writes a ZIP-style archive to a channel, one entry at a time. PutEntry writes a local header
 * with placeholder fields and, on a ZipStreamAdapter channel, records named positions. Write sends
 * entry data through a stored, chunked or base compression path and counts the bytes. CloseEntry
 * works out the sizes, and WriteDataDescriptor either seeks back to patch the header or appends a
 * descriptor. Finish then writes a central directory record for every closed or added entry,
 * followed by the end records. The calls must run in order: PutEntry, then Write, then CloseEntry
 * (which the next PutEntry or Finish also performs), then Finish once.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace Asn1Codec {
	internal sealed class ZipOutputStream : IStreamHolder, IByteSink {
		public
		const int FlagEncrypted = 1;
		public
		const int FlagSuperFastCompression = 2;
		public
		const int FlagFastCompression = 4;
		public
		const int FlagDataDescriptor = 8;
		public
		const int FlagUtf8 = 2048;
		/// <summary>
		/// Set by InitializeEncryption to the 12 encrypted bytes written ahead of a ZipCrypto
		/// entry's data; CloseEntry adds its length to that entry's data size.
		/// </summary>
		internal byte[] CipherHeader;
		/// <summary>
		/// Central directory entries in the order they were added; Finish sets this to null, so
		/// later Finish calls return at once and PutEntry throws.
		/// </summary>
		private NamespaceList entries;
		/// <summary>
		/// Despite its name, this counts the raw bytes passed to Write for the current entry;
		/// PutEntry resets it and WriteDataDescriptor reloads it from the entry.
		/// </summary>
		internal long LocalHeaderOffset;
		/// <summary>
		/// Running position where the next local header starts; PutEntry stores it in the entry and
		/// Finish writes it as the central directory offset.
		/// </summary>
		internal long ArchiveSize;
		internal string EncodingName;
		/// <summary>
		/// Label holds the archive comment that Finish writes; Info is the AES key header reused by
		/// every AES entry.
		/// </summary>
		private MemoryBufferStream.EntryRecord entryRecord;
		public void SetComment(string comment) {
			ZipOutputStream stream = this;
			System.IComparable value = (System.IComparable)(object)comment;
			stream.entryRecord.Label = (string)value;
		}
		public void SetZip64(bool enabled) {
			base.h = enabled;
		}
		/// <summary>
		/// Builds the 12-byte ZipCrypto header from random bytes whose last one or two bytes are
		/// check values; with crc 0x12345678 and no descriptor, bytes 10 and 11 become 0x34 and
		/// 0x12.
		/// </summary>
		private void InitializeEncryption(byte[] password, long crc, int dosTime, bool useDescriptor) {
			k = new ZipCrypto(password);
			CipherHeader = new byte[12];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
				random.GetBytes(CipherHeader);
			}
			if (useDescriptor) {
				CipherHeader[11] = (byte)(dosTime >> 8);
			} else {
				CipherHeader[10] = (byte)(crc >> 16);
				CipherHeader[11] = (byte)(crc >> 24);
			}
			// Each byte is XORed with the key stream before the keys take in its plaintext, the
			// same order Write uses for stored data.
			for (int i = 0; i < 12; i++) {
				byte encrypted = (byte)(CipherHeader[i] ^ k.GetKeyStreamByte());
				k.UpdateKeys(CipherHeader[i]);
				CipherHeader[i] = encrypted;
			}
		}
		public ZipOutputStream(IChannelReader reader, string encodingName) : base(reader) {
			entryRecord = new MemoryBufferStream.EntryRecord();
			base.h = false;
			System.ICloneable label = (System.ICloneable)"";
			entryRecord.Label = (string)label;
			object empty = (object)null; KeyHeader info = (KeyHeader) empty;
			entryRecord.Info = info;
			S = null;
			entries = new NamespaceList();
			eng = new Crc32();
			LocalHeaderOffset = 0L;
			ArchiveSize = 0L;
			EncodingName = "";
			EncodingName = encodingName;
		}
		public ZipOutputStream(IChannelReader reader, CoderBase coder, string encodingName) : base(reader, coder) {
			entryRecord = new MemoryBufferStream.EntryRecord();
			base.h = false;
			System.IConvertible label = (System.IConvertible)"";
			entryRecord.Label = label as string;
			object empty; KeyHeader info = (empty = null) as KeyHeader;
			entryRecord.Info = info;
			S = null;
			entries = new NamespaceList();
			eng = new Crc32();
			LocalHeaderOffset = 0L;
			ArchiveSize = 0L;
			EncodingName = "";
			EncodingName = encodingName;
			// A buffering coder gets this stream as its sink, so its compressed output comes back
			// through this object.
			bool notBuffered = !((object)coder is IBufferedOutput);
			if (!notBuffered) {
				((IBufferedOutput)(object)coder).SetSink((IByteSink)(object)this);
			}
		}
		/// <summary>
		/// Nothing is written here; these entries simply appear in the central directory ahead of
		/// entries closed later.
		/// </summary>
		public void AddEntries(ZipEntry[] entryList) {
			for (int i = 0; i < entryList.Length; i++) {
				DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, entryList[i], '˷', 743);
			}
		}
		public void SetArchiveSize(long size) {
			ArchiveSize = size;
		}
		/// <summary>
		/// A non-default version-made-by value replaces the whole result; otherwise, for example,
		/// method 8 at level 1 gives 2|4 = 6, plus 2048 when an encoding name is set.
		/// </summary>
		private int ComputeFlags(ZipEntry entry) {
			if (entry.GetVersionMadeBy() != -1) {
				return entry.GetVersionMadeBy();
			}
			int flags = 0;
			if (entry.IsSymbolicLink()) {
				flags |= FlagEncrypted;
			}
			if (base.F.CanSeek()) {
				flags |= FlagDataDescriptor;
			}
			if (!TextCodec3.IsNullOrShort(EncodingName)) {
				flags |= FlagUtf8;
			}
			if (entry.GetCompressionMethod() == 8 || entry.GetCompressionMethod() == 9) {
				if (entry.GetCompressionLevel() == 1) {
					flags |= FlagSuperFastCompression | FlagFastCompression;
				} else if (entry.GetCompressionLevel() == 2) {
					flags |= FlagFastCompression;
				} else if (entry.GetCompressionLevel() == 6) {
					flags |= FlagSuperFastCompression;
				}
			}
			return flags;
		}
		/// <summary>
		/// The mark is recorded only on a ZipStreamAdapter channel; otherwise nothing happens and
		/// RestoreToMark throws.
		/// </summary>
		public void MarkRestorePoint() {
			if ((object)base.F is ZipStreamAdapter) {
				((ZipStreamAdapter)(object)base.F).SetEntryName("restore");
			}
		}
		/// <summary>
		/// Drops the open entry without closing it, seeks to the newest "restore" mark, truncates
		/// there and writes the central directory.
		/// </summary>
		public void RestoreToMark() {
			S = null;
			if (!((object)base.F is ZipStreamAdapter)) {
				throw new PgpException(199, "No restore point marked.");
			}
			ZipStreamAdapter adapter = (ZipStreamAdapter)(object)base.F;
			if (!adapter.ContainsEntry("restore")) {
				throw new PgpException(199, "Unable to restore file.");
			}
			adapter.Rewind2();
			Finish();
		}
		public void PutEntry(ZipEntry entry) {
			if (entries == null) {
				throw new PgpException(199, "Can't put another zip entry -- stream was finished!");
			}
			int method = entry.GetCompressionMethod();
			if (method == 0) {
				entry.SetLocalHeaderOffset(entry.GetOffset());
			}
			if (S != null) {
				CloseEntry();
			}
			entry.SetUncompressedSize(ArchiveSize);
			entry.SetCompressionMethod(method);
			// Local header; the three zero fields after the "descriptor" mark are placeholders
			// that WriteDataDescriptor overwrites when it can seek back.
			base.K(67324752);
			O(entry.GetVersionNeeded());
			O(ComputeFlags(entry));
			O(entry.GetEffectiveCompressionMethod());
			base.K(entry.GetLastModifiedDosTime());
			base.F.SetEntryName("descriptor");
			base.K(0);
			base.K(0);
			base.K(0);
			byte[] name = EncodeName(entry.GetName());
			if (entry.IsEncryptedMode()) {
				entry.WriteAesExtraData();
			}
			int extraLength = entry.GetExtraField().Length;
			// The zip64 reserve is counted in the extra length now and written under the
			// "zip64header" mark, so the header length is fixed before sizes are known.
			int zip64Length = entry.GetUseZip64() ? 20 : 0;
			O(name.Length);
			O(extraLength + zip64Length);
			base.F.Write(name, 0, name.Length);
			if (entry.GetUseZip64()) {
				base.F.SetEntryName("zip64header");
				base.K(0);
				N(0L);
				N(0L);
			}
			base.F.Write(entry.GetExtraField(), 0, extraLength);
			// Resets the per-entry byte count and checksum, and the compressor for methods 8, 98
			// and 12, so nothing carries over from the previous entry.
			LocalHeaderOffset = 0L;
			S = entry;
			eng.f();
			if (method == 8 || method == 98 || method == 12) {
				enf.ResetState();
			}
			if (entry.IsSymbolicLink()) {
				if (entry.IsEncryptedMode()) {
					// One key header is shared by every AES entry in the archive. Each entry draws a
					// fresh random salt; it comes from the entry when the entry supplies key data.
					if (entryRecord.Info == null) {
						entryRecord.Info = new KeyHeader();
					}
					entryRecord.Info.SetUseCachedSalt(false);
					if (entry.GetEncryptionKeyData() != null && entry.GetEncryptionKeyData().Length > 0) {
						entryRecord.Info.Salt = entry.GetEncryptionKeyData();
						entryRecord.Info.SetUseCachedSalt(true);
					}
					// The channel is wrapped for AES; CloseEntry unwraps it with Complete, so F
					// must stay this wrapper while the entry is open.
					base.F = new AesEncryptStream(base.F, entry.GetAesStrength(), entry.GetFileNameBytes(), entryRecord.Info);
					k = null;
				} else {
					InitializeEncryption(entry.GetFileNameBytes(), entry.GetCompressedSize(), entry.GetLastModifiedDosTime(), entry.GetDataDescriptorFlag());
					base.F.Write(CipherHeader, 0, CipherHeader.Length);
				}
			} else {
				k = null;
			}
		}
		public void CloseEntry() {
			if (S == null) {
				throw new PgpException(199, "current entry is null");
			}
			// Compressed methods are flushed through base.Finish before enf's total is read;
			// stored data uses the raw Write count.
			bool compressed = S.GetCompressionMethod() == 8 || S.GetCompressionMethod() == 98 || S.GetCompressionMethod() == 12;
			if (compressed) {
				base.Finish();
			}
			long size = S.GetCompressionMethod() == 8 || S.GetCompressionMethod() == 98 || S.GetCompressionMethod() == 12 ? enf.GetTotalBytes() : LocalHeaderOffset;
			if (S.GetFileNameBytes().Length > 0 && S.IsSymbolicLink()) {
				if (!S.IsEncryptedMode()) {
					if (S.GetDataDescriptorFlag()) {
						S.SetCompressedSize(eng.Eg());
					}
					size += CipherHeader.Length;
				} else {
					AesEncryptStream aes = (AesEncryptStream)(object)base.F;
					base.F = aes.Complete();
					size += aes.GetBytesWritten();
					S.SetCompressedSize(0L);
				}
			} else {
				// This value is the one that WriteDataDescriptor and Finish later write from
				// GetCompressedSize.
				S.SetCompressedSize(eng.Eg());
			}
			S.SetOffset(LocalHeaderOffset);
			S.SetLocalHeaderOffset(size);
			ArchiveSize += size;
			// Adds the local header length; for name "a.txt", no extra field and no zip64, 100
			// data bytes advance ArchiveSize by 135.
			ArchiveSize += 30 + EncodeName(S.GetName()).Length + S.GetExtraField().Length + (S.GetUseZip64() ? 20 : 0);
			WriteDataDescriptor();
			DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, S, '̛', 779);
			S = null;
		}
		public void WriteDataDescriptor() {
			// On a ZipStreamAdapter channel a found mark moves the position back to the header
			// placeholders, and the end of the data is saved for Rewind.
			bool f = base.F.ContainsEntry("descriptor");
			long m = S.GetLocalHeaderOffset();
			LocalHeaderOffset = S.GetOffset();
			bool n = S.GetDataDescriptorFlag() ? false : f;
			if (!n) {
				// Back to the end of the data first, so the descriptor follows it.
				if (f) {
					// The position returns to the end of the data first, so the descriptor follows
					// the data.
					base.F.Rewind();
				}
				base.K(134695760);
				base.K((int)S.GetCompressedSize());
				if (base.h) {
					N(m);
					N(LocalHeaderOffset);
				} else {
					base.K((int)m);
					base.K((int)LocalHeaderOffset);
				}
				ArchiveSize += 16L;
				if (base.h) {
					ArchiveSize += 8L;
				}
				base.F.Finish();
				S.SetInternalFileAttributes(base.h ? 24 : 16);
			} else {
				base.K((int)S.GetCompressedSize());
				if (!S.GetUseZip64()) {
					base.K((int)m);
					base.K((int)LocalHeaderOffset);
				} else {
					// Both sizes become -1, then the zip64 reserve is filled in: Rewind goes back
					// to the end of the data, and ContainsEntry saves that end and seeks to the
					// reserve.
					base.K(-1);
					base.K(-1);
					base.F.Rewind();
					base.F.ContainsEntry("zip64header");
					O(1);
					O(16);
					N(LocalHeaderOffset);
					N(m);
				}
				// Returns to the end of the data so the next entry follows it.
				base.F.Rewind();
			}
		}
		/// <summary>
		/// The byte count grows by the raw input length on every path, whatever the compression or
		/// encryption.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count) {
			if (S == null) {
				throw new PgpException(199, "current entry is null");
			}
			if (S.GetFileNameBytes().Length == 0 || S.GetDataDescriptorFlag()) {
				eng.h(buffer, offset, count);
			}
			if (S.GetCompressionMethod() == 0) {
				if (S.IsPlainSymbolicLink()) {
					for (int i = offset; i < offset + count; i++) {
						// Stored ZipCrypto data is encrypted in place, so the caller's buffer
						// holds ciphertext afterwards.
						byte encrypted = (byte)(buffer[i] ^ k.GetKeyStreamByte());
						k.UpdateKeys(buffer[i]);
						buffer[i] = encrypted;
					}
				}
				base.F.Write(buffer, offset, count);
			} else if (S.GetCompressionMethod() == 12) {
				WriteCompressedChunks(buffer, offset, count);
			} else {
				base.Write(buffer, offset, count);
			}
			LocalHeaderOffset += count;
		}
		/// <summary>
		/// Feeds the encoder at most 1000 bytes at a time: 2500 bytes go in as 1000, 1000 and 500;
		/// a count of zero makes no call.
		/// </summary>
		private void WriteCompressedChunks(byte[] buffer, int offset, int count) {
			while (count > 0) {
				int chunk = count < 1000 ? count : 1000;
				enf.SetInputBuffer(buffer, offset, chunk);
				enf.EncodeBlock(null, 0, 0);
				offset += chunk;
				count -= chunk;
			}
		}
		public void WriteSafely(byte[] buffer, int offset, int count) {
			try {
				// The offset is not passed on, and any exception is swallowed.
				i(buffer, count);
			} catch (Exception) {
			}
		}
		/// <summary>
		/// An empty EncodingName selects the default encoding; an encoding failure becomes an
		/// IOException that names the encoding.
		/// </summary>
		private byte[] EncodeName(string text) {
			object n;
			try {
				if (XmlName.AreEqual<string, string>(EncodingName, "", 166, 209)) {
					n = TextCodec3.EncodeDefault(text);
				} else {
					n = TextCodec3.EncodeWithCharset(text, EncodingName);
				}
			} catch (PgpException) {
				throw new IOException("Invalid encoding " + EncodingName + ".");
			}
			return (byte[])n;
		}
		/// <summary>
		/// Both the entry and the stream must be in zip64 mode before a field may overflow.
		/// </summary>
		private void EnsureZip64(ZipEntry entry) {
			bool m = entry.GetUseZip64();
			if (!m) {
				throw new IOException("Expected to be writing Zip64 format archive.");
			}
			m = base.h;
			if (!m) {
				throw new IOException("Expected to be writing Zip64 format archive.");
			}
		}
		public void WriteZip64EndRecord(int entryCount, int directorySize) {
			base.K(101075792);
			N(44L);
			O(45);
			O(45);
			N(0L);
			N(entryCount);
			N(entryCount);
			N(directorySize);
			N(ArchiveSize);
			base.K(117853008);
			base.K(0);
			// The central directory starts at ArchiveSize and is directorySize long, so the zip64
			// end record begins right after it.
			N(ArchiveSize + (long)directorySize);
			base.K(1);
		}
		public override void Finish() {
			if (entries == null) {
				return;
			}
			if (S != null) {
				CloseEntry();
			}
			byte[] comment = EncodeName(entryRecord.Label);
			int directorySize = 0;
			for (int index = 0; index < entries.ItemCount(); index++) {
				ZipEntry entry = (ZipEntry)entries.GetItemAt(index);
				int zip64Length = 0;
				int method = entry.GetEffectiveCompressionMethod();
				base.K(33639248);
				O(entry.GetVersionNeeded());
				O(entry.GetVersionNeeded());
				O(ComputeFlags(entry));
				O((int)(short)method);
				base.K(entry.GetLastModifiedDosTime());
				base.K((int)entry.GetCompressedSize());
				long compressedSize = entry.GetLocalHeaderOffset();
				// Each field above the limit is written as -1 and gets an 8-byte slot in the zip64
				// extra field; two such fields give 8+8+4 = 20 bytes.
				if (compressedSize > ZipConstants.MaxSizeLimit) {
					EnsureZip64(entry);
					base.K(-1);
					zip64Length += 8;
				} else {
					base.K((int)compressedSize);
				}
				long uncompressedSize = entry.GetOffset();
				if (uncompressedSize > ZipConstants.MaxSizeLimit) {
					EnsureZip64(entry);
					base.K(-1);
					zip64Length += 8;
				} else {
					base.K((int)uncompressedSize);
				}
				long headerOffset = entry.GetUncompressedSize();
				if (headerOffset > ZipConstants.MaxSizeLimit) {
					EnsureZip64(entry);
					zip64Length += 8;
				}
				if (zip64Length > 0) {
					zip64Length += 4;
				}
				byte[] name = EncodeName(entry.GetName());
				O(name.Length);
				byte[] extra = entry.GetExtraField();
				O(extra.Length + zip64Length);
				byte[] entryComment = EncodeName(entry.GetComment());
				O(entryComment.Length);
				O(0);
				O(entry.GetUsesUtf8() ? 1 : 0);
				// A name ending in "/" must carry bit 16 in the general-purpose flags.
				if (Poly1305Mac.EndsWithText<string, string>(entry.GetName(), "/", 'ƕ', 'ƽ') && (entry.GetGeneralPurposeFlags() & 16) == 0) {
					throw new IOException("Mismatch in directory attribute.");
				}
				base.K(entry.GetGeneralPurposeFlags());
				if (headerOffset > ZipConstants.MaxSizeLimit) {
					base.K(-1);
				} else {
					base.K((int)headerOffset);
				}
				base.F.Write(name, 0, name.Length);
				if (zip64Length > 0) {
					O(1);
					O(zip64Length - 4);
					if (uncompressedSize > ZipConstants.MaxSizeLimit) {
						N(uncompressedSize);
					}
					if (compressedSize > ZipConstants.MaxSizeLimit) {
						N(compressedSize);
					}
					if (headerOffset > ZipConstants.MaxSizeLimit) {
						N(headerOffset);
					}
				}
				base.F.Write(extra, 0, extra.Length);
				base.F.Write(entryComment, 0, entryComment.Length);
				directorySize += 46 + name.Length + zip64Length + extra.Length + entryComment.Length;
			}
			if (base.h) {
				WriteZip64EndRecord(entries.ItemCount(), directorySize);
			}
			base.K(101010256);
			O(0);
			O(0);
			// 65534 or more entries are written as -1, which becomes 0xFFFF after the cast to
			// short.
			int entryCount = entries.ItemCount() >= 65534 ? -1 : entries.ItemCount();
			O((int)(short)entryCount);
			O((int)(short)entryCount);
			base.K(directorySize);
			int directoryOffset = ArchiveSize > ZipConstants.Zip64Threshold ? -1 : (int)ArchiveSize;
			base.K(directoryOffset);
			O(comment.Length);
			base.F.Write(comment, 0, comment.Length);
			base.F.Finish();
			entries = null;
		}
		public override void Close() {
			try {
				Finish();
			} finally {
				base.F.Flush();
			}
		}
		/// <summary>
		/// The two keys are unused.
		/// </summary>
		internal static ListViewItem.ListViewSubItemCollection GetSubItems<T0>(T0 item, short keyA, short keyB) where T0 : ListViewItem {
			return item.SubItems;
		}
		internal sealed class Buffers {
			internal ByteBuffer2 PrimaryBuffer;
			internal ByteBuffer2 SecondaryBuffer;
			internal ByteBuffer2 LocalBuffer;
			internal ByteBuffer2 CentralBuffer;
			internal ByteBuffer2 ExtraBuffer;
			internal ByteBuffer2 TempBuffer;
			internal ByteBuffer2 ScratchBuffer;
			internal NamespaceList EntryList;
			internal FormVariableList SourceStream;
			internal FormVariableList TargetStream;
			internal Buffers() {
			}
		}
	}
}
