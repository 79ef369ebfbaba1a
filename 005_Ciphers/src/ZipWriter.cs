/*
 * Streams ZIP entries. PutNextEntry writes a local header with zeroed size fields and, on a
 * seekable sink, records where they sit. Write checksums, encrypts or compresses the data.
 * CloseEntry totals the sizes and either patches the placeholders or appends a descriptor.
 * bytesWritten tracks the offset of the next local header, and each closed entry joins a list from
 * which WriteCentralDirectory writes the directory and end records. WriteCentralDirectory then
 * sets that list to null, so any further entry throws.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

namespace Ciphers
{
/// <summary>
/// Writes a ZIP archive through the sink Output: local headers as each entry starts, a data descriptor
/// or a patched local header as it ends, then the central directory and end records on close.
/// </summary>
internal sealed class ZipWriter : Model, Asn1Codec.IArchiveCallback
{
	public const int Encrypted = 1;
	public const int DeflateMaximum = 2;
	public const int DeflateFast = 4;
	public const int DataDescriptor = 8;
	public const int Utf8Names = 1 << 11;
	private string archiveComment = "";
	internal byte[] encryptionHeader;
	private ZipEntryMetadata currentEntry = null;
	internal long entryBytesWritten = 0L;
	internal long bytesWritten = 0L;
	internal string encodingName = "";
	private DsaAsn1Key.DsaKeyHeader entryState = new DsaAsn1Key.DsaKeyHeader();

	public void SetComment(string e)
	{
		archiveComment = e;
	}

	public void SetUseZip64(bool e)
	{
		UseZip64 = e;
	}

	/// <summary>
	/// Builds 12 random header bytes and overwrites the last one or two with check bytes, then
	/// encrypts them with the new keys. Each byte is XORed with the keystream before the keys
	/// absorb the plaintext; swapping those steps would change the output. Example: with o true and
	/// m = 0x12345678, byte 11 becomes 0x56.
	/// </summary>
	private void InitZipCrypto(byte[] e, long k, int m, bool o)
	{
		base.KeyStream = new ZipCryptoKeys(e);
		encryptionHeader = new byte[12];
		using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
			random.GetBytes(encryptionHeader);
		}
		if (o) {
			encryptionHeader[11] = (byte)(m >> 8);
		}
		else {
			encryptionHeader[10] = (byte)(k >> 16);
			encryptionHeader[11] = (byte)(k >> 24);
		}
		for (int i = 0; i < 12; i++) {
			byte encrypted = (byte)(encryptionHeader[i] ^ base.KeyStream.KeyStreamByte());
			base.KeyStream.UpdateKeys(encryptionHeader[i]);
			encryptionHeader[i] = encrypted;
		}
	}

	public ZipWriter(IChannelReader e, string k) : base(e)
	{
		UseZip64 = false;
		archiveComment = "";
		base.Options = null;
		currentEntry = null;
		entryState.Algorithm = new ObjectList();
		entryState.Parameters = new Crc32Checksum();
		entryBytesWritten = 0L;
		bytesWritten = 0L;
		encodingName = "";
		encodingName = k;
	}

	public ZipWriter(IChannelReader e, CodecBase k, string m) : base(e, k)
	{
		UseZip64 = false;
		archiveComment = "";
		base.Options = null;
		currentEntry = null;
		entryState.Algorithm = new ObjectList();
		entryState.Parameters = new Crc32Checksum();
		entryBytesWritten = 0L;
		bytesWritten = 0L;
		encodingName = "";
		encodingName = m;
		if (k is IChildNode) {
			((IChildNode) k).AttachChild(this);
		}
	}

	public void AddEntries(ZipEntryMetadata[] e)
	{
		for (int k = 0; k < e.Length; k++) {
			FinallyElement.AppendItem<object, ArrayList>(entryState.Algorithm, e[k], 142, 'Ë');
		}
	}

	public void SetBytesWritten(long e)
	{
		bytesWritten = e;
	}

	/// <summary>
	/// Raw flags other than -1 are returned as they are. Otherwise bits come from the entry and
	/// sink: 1 for IsStored, 8 when the sink reports IsReady, 2048 when a charset is named, and for
	/// methods 8 and 9 the hash size picks 6, 4 or 2. Example: method 8 with hash size 2, on a
	/// non-seekable buffered sink, no charset and not stored, gives 8 | 4 = 12.
	/// </summary>
	private int GetGeneralPurposeFlags(ZipEntryMetadata e)
	{
		int k, m;
		if (e.GetRawFlags() != -1) {
			m = e.GetRawFlags();
		}
		else {
			k = 0;
			if (e.IsStored()) {
				k |= 1;
			}
			if (Output.IsReady()) {
				k |= 8;
			}
			if (!Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(encodingName)) {
				k |= Utf8Names;
			}
			if (e.GetCompressionMethod() == 8 || e.GetCompressionMethod() == 9) {
				if (e.GetHashSize() == 1) {
					k |= 2 + 4;
				}
				else {
					if (e.GetHashSize() == 2) {
						k |= 4;
					}
					else {
						if (e.GetHashSize() == 6) {
							k |= 2;
						}
					}
				}
			}
			m = k;
		}
		return m;
	}

	/// <summary>
	/// Records the current position under "restore" on a RollbackZipSink; on any other sink nothing
	/// is marked.
	/// </summary>
	public void MarkRestorePoint()
	{
		if (Output is RollbackZipSink) {
			((RollbackZipSink) Output).SetPath("restore");
		}
	}

	/// <summary>
	/// Drops the open entry, seeks to the mark, cuts the file there and writes the central
	/// directory and end records at that point. Only a RollbackZipSink can do this.
	/// </summary>
	public void RestoreToMark()
	{
		currentEntry = null;
		if (Output is RollbackZipSink) {
			if (!((RollbackZipSink) Output).Exists("restore")) {
				throw new CodecException(199, "Unable to restore file.");
			}
			((RollbackZipSink) Output).SavePosition();
			WriteCentralDirectory();
		}
		else {
			throw new CodecException(199, "No restore point marked.");
		}
	}

	public void PutNextEntry(ZipEntryMetadata e)
	{
		int k;
		// A null list means WriteCentralDirectory has already run.
		if (entryState.Algorithm == null) {
			throw new CodecException(199, "Can't put another zip entry -- stream was finished!");
		}
		k = e.GetCompressionMethod();
		if (k == 0) {
			e.SetCrc32(e.GetCompressedSize());
		}
		if (currentEntry != null) {
			CloseEntry();
		}
		// The running total is the offset of this local header. It is stored as the entry's file
		// length and written later as the header offset in the directory.
		e.SetFileLength(bytesWritten);
		e.SetCompressionMethod(k);
		WriteInt32(67324752);
		WriteInt16(e.GetVersionNeeded());
		WriteInt16(GetGeneralPurposeFlags(e));
		WriteInt16(e.GetEffectiveCompressionMethod());
		WriteInt32(e.GetDosTimestamp());
		// Marks the start of the three zeroed 4-byte fields, so WriteDataDescriptor can come back
		// and fill them.
		Output.SetPath("descriptor");
		WriteInt32(0);
		WriteInt32(0);
		WriteInt32(0);
		byte[] m = EncodeName(e.GetFileName());
		if (e.IsAesEncrypted()) {
			e.AppendAesExtraData();
		}
		int o, p;
		o = e.GetExtraData().Length;
		// IsChanged entries reserve 20 extra bytes, a 4-byte header and two 8-byte sizes, matching
		// what WriteDataDescriptor writes there.
		p = e.IsChanged() ? 20 : 0;
		WriteInt16(m.Length);
		WriteInt16(o + p);
		Output.ReadChunk(m, 0, m.Length);
		if (e.IsChanged()) {
			Output.SetPath("zip64header");
			WriteInt32(0);
			WriteInt64(0L);
			WriteInt64(0L);
		}
		Output.ReadChunk(e.GetExtraData(), 0, o);
		entryBytesWritten = 0L;
		currentEntry = e;
		entryState.Parameters.B();
		// Methods 8, 98 and 12 go through the Deflater, which must start empty for each entry.
		switch (k) {
			case 8 : case 98 :
			case 12 :
			{
				Deflater.Reset();
				break;
			}
		}
		if (e.IsStored()) {
			if (e.IsAesEncrypted()) {
				if (base.Options == null) {
					base.Options = new AesKeyDeriver();
				}
				// Each entry draws a fresh random salt unless it supplies its own.
				base.Options.SetInitialized(false);
				if (e.GetSalt() != null && e.GetSalt().Length > 0) {
					base.Options.CachedNonce = e.GetSalt();
					base.Options.SetInitialized(true);
				}
				// From here the entry's bytes pass through the AES stream; CloseEntry finishes it
				// and puts the previous sink back.
				Output = new AesEncryptStream(Output, e.GetKeyStrength(), e.GetEncodedNameBytes(), base.Options);
				base.KeyStream = null;
			}
			else {
				// The encrypted 12-byte header goes out right after the local header, before any
				// entry data.
				InitZipCrypto(e.GetEncodedNameBytes(), e.GetStreamOffset(), e.GetDosTimestamp(), e.HasDescriptor());
				Output.ReadChunk(encryptionHeader, 0, encryptionHeader.Length);
			}
		}
		else {
			base.KeyStream = null;
		}
	}

	public void CloseEntry()
	{
		if (currentEntry == null) {
			throw new CodecException(199, "current entry is null");
		}
		if (currentEntry.GetCompressionMethod() == 8 || currentEntry.GetCompressionMethod() == 98 || currentEntry.GetCompressionMethod() == 12) {
			base.WriteCentralDirectory();
		}
		long e;
		// Compressed methods count the Deflater's output; the others count the bytes given to
		// Write.
		e = currentEntry.GetCompressionMethod() == 8 || currentEntry.GetCompressionMethod() == 98 || currentEntry.GetCompressionMethod() == 12 ? Deflater.GetTotalBytes() : entryBytesWritten;
		// Encrypted entries add their header bytes: 12 for the legacy scheme, or the AES stream's
		// position after it finishes.
		if (currentEntry.GetEncodedNameBytes().Length > 0 && currentEntry.IsStored()) {
			if (!currentEntry.IsAesEncrypted()) {
				if (currentEntry.HasDescriptor()) {
					currentEntry.SetStreamOffset(entryState.Parameters.GetChecksum());
				}
				e += encryptionHeader.Length;
			}
			else {
				AesEncryptStream aesStream = (AesEncryptStream) Output;
				Output = aesStream.Finish();
				e += aesStream.GetPosition();
				currentEntry.SetStreamOffset(0L);
			}
		}
		else {
			currentEntry.SetStreamOffset(entryState.Parameters.GetChecksum());
		}
		// SetCompressedSize receives the bytes given to Write, SetCrc32 the bytes actually stored,
		// and the stream offset field the checksum. The directory reads them back in those roles.
		currentEntry.SetCompressedSize(entryBytesWritten);
		currentEntry.SetCrc32(e);
		bytesWritten += e;
		// Adds the stored bytes and the local header size, so bytesWritten points at the next
		// header. Example: 100 stored bytes, a 5-byte name, no extra data and no reserved block
		// give 100 + 30 + 5 = 135, plus 16 if a descriptor follows.
		bytesWritten += 30 + (long) EncodeName(currentEntry.GetFileName()).Length + (long) currentEntry.GetExtraData().Length + (currentEntry.IsChanged() ? 20 : 0);
		WriteDataDescriptor();
		FinallyElement.AppendItem<object, ArrayList>(entryState.Algorithm, currentEntry, 498, 'Ʒ');
		currentEntry = null;
	}

	public void WriteDataDescriptor()
	{
		// On a seekable sink this also saves the end position and moves to the zeroed fields.
		// False means the fields can't be revisited.
		bool descriptorFound = Output.Exists("descriptor");
		long k = currentEntry.GetCrc32();
		entryBytesWritten = currentEntry.GetCompressedSize();
		// Entries with a descriptor, and any entry on a sink that can't seek, get the values
		// appended after the data; otherwise the header placeholders are overwritten.
		if (currentEntry.HasDescriptor() || !descriptorFound) {
			// Back to the end of the data first, so the descriptor follows it.
			if (descriptorFound) {
				Output.ClearBuffer();
			}
			WriteInt32(134695760);
			WriteInt32((int) currentEntry.GetStreamOffset());
			if (UseZip64) {
				WriteInt64(k);
				WriteInt64(entryBytesWritten);
			}
			else {
				WriteInt32((int) k);
				WriteInt32((int) entryBytesWritten);
			}
			// A descriptor adds 16 bytes, or 24 when sizes are 8 bytes wide, so the next header
			// offset stays correct.
			bytesWritten += 16L;
			if (UseZip64) {
				bytesWritten += 8L;
			}
			Output.Close();
			currentEntry.SetWritePhase(UseZip64 ? 24 : 16);
		}
		else {
			if (descriptorFound) {
				WriteInt32((int) currentEntry.GetStreamOffset());
				if (! currentEntry.IsChanged()) {
					WriteInt32((int) k);
					WriteInt32((int) entryBytesWritten);
				}
				else {
					// Both 32-bit sizes become -1 and the real values go in the reserved block.
					// The sink returns to the end first, so the second Exists saves the end, not
					// this spot, as the place to come back to.
					WriteInt32(-1);
					WriteInt32(-1);
					Output.ClearBuffer();
					Output.Exists("zip64header");
					WriteInt16(1);
					WriteInt16(16);
					WriteInt64(entryBytesWritten);
					WriteInt64(k);
				}
				// Back to the end of the data, so the next header follows it.
				Output.ClearBuffer();
			}
		}
	}

	public override void Write(byte[] e, int k, int m)
	{
		int o;
		byte p;
		if (currentEntry == null) {
			throw new CodecException(199, "current entry is null");
		}
		// The checksum covers the plain input, taken before any encryption or compression.
		if (currentEntry.GetEncodedNameBytes().Length == 0 || currentEntry.HasDescriptor()) {
			entryState.Parameters.Update(e, k, m);
		}
		if (currentEntry.GetCompressionMethod() == 0) {
			// The legacy cipher works in place, so the caller's array holds ciphertext after this
			// call.
			if (currentEntry.NeedsLegacyCrypt()) {
				o = k;
				while (o < k + m) {
					p = (byte)(e[o] ^ base.KeyStream.KeyStreamByte());
					base.KeyStream.UpdateKeys(e[o]);
					e[o] = p;
					o++;
				}
			}
			Output.ReadChunk(e, k, m);
		}
		else {
			if (currentEntry.GetCompressionMethod() == 12) {
				CompressInChunks(e, k, m);
			}
			else {
				base.Write(e, k, m);
			}
		}
		// Counts input bytes, not stored bytes.
		entryBytesWritten += (long) m;
	}

	/// <summary>
	/// Feeds the Deflater at most 1000 bytes at a time. Example: 2500 bytes go in as 1000, 1000 and
	/// 500; a zero length feeds nothing.
	/// </summary>
	private void CompressInChunks(byte[] e, int k, int m)
	{
		while (m > 0) {
			int o = m < 1000 ? m : 1000;
			Deflater.SetInputRange(e, k, o);
			Deflater.Transform((byte[]) null, 0, 0);
			k += o;
			m -= o;
		}
	}

	/// <summary>
	/// Receives the bytes a BufferedZipSink mirrors to its callback. Any exception is discarded, so
	/// the sink's own write still goes on.
	/// </summary>
	public void TryWrite(byte[] e, int k, int m)
	{
		try {
			WriteEncrypted(e, m);
		}
		catch (Exception) {
		}
	}

	/// <summary>
	/// An empty encodingName means UTF-8; any other value is a charset name. A CodecException from
	/// it becomes an IOException naming the encoding.
	/// </summary>
	private byte[] EncodeName(string e)
	{
		byte[] m;
		try {
			if (ObjectStack.AreStringsEqual<string, string>(encodingName, "", 81, 47)) {
				m = EncodingUtilities.EncodeUtf8(e);
			}
			else {
				m = Asn1Codec.PemEncodingHelper.EncodeWithCharset(e, encodingName);
			}
		}
		catch (CodecException) {
			throw new IOException("Invalid encoding " + encodingName + ".");
		}
		return m;
	}

	private void EnsureZip64(ZipEntryMetadata e)
	{
		if (! e.IsChanged()) {
			throw new IOException("Expected to be writing Zip64 format archive.");
		}
		if (! UseZip64) {
			throw new IOException("Expected to be writing Zip64 format archive.");
		}
	}

	/// <summary>
	/// The locator after the record points back to it. The directory starts at bytesWritten and
	/// spans k bytes, so the record begins at bytesWritten + k, for example 1000 + 92 = 1092.
	/// </summary>
	public void WriteZip64EndOfCentralDirectory(int e, int k)
	{
		WriteInt32(101075792);
		WriteInt64(44L);
		WriteInt16(45);
		WriteInt16(45);
		WriteInt64(0L);
		WriteInt64(e);
		WriteInt64(e);
		WriteInt64(k);
		WriteInt64(bytesWritten);
		WriteInt32(117853008);
		WriteInt32(0);
		WriteInt64(bytesWritten + (long) k);
		WriteInt32(1);
	}

	public override void WriteCentralDirectory()
	{
		// Returns at once if the archive is already finished, so a second Close writes nothing
		// more.
		if (entryState.Algorithm == null) {
			return;
		}
		if (currentEntry != null) {
			CloseEntry();
		}
		byte[] nameBytes;
		byte[] e = EncodeName(archiveComment);
		int k = 0;
		int m = 0;
		while (m < entryState.Algorithm.GetCount()) {
			ZipEntryMetadata o = (ZipEntryMetadata) entryState.Algorithm.Get(m);
			int p = 0;
			int q = o.GetEffectiveCompressionMethod();
			WriteInt32(33639248);
			WriteInt16(o.GetVersionNeeded());
			WriteInt16(o.GetVersionNeeded());
			WriteInt16(GetGeneralPurposeFlags(o));
			WriteInt16((short) q);
			WriteInt32(o.GetDosTimestamp());
			WriteInt32((int) o.GetStreamOffset());
			long u = o.GetCrc32();
			// A value too large for 32 bits writes -1 here and reserves 8 bytes in a zip64 extra
			// field. EnsureZip64 allows this only for IsChanged entries when UseZip64 is on.
			if (u > ZipConstants.Max32BitValue) {
				EnsureZip64(o);
				WriteInt32(-1);
				p += 8;
			}
			else {
				WriteInt32((int) u);
			}
			long v = o.GetCompressedSize();
			if (v > ZipConstants.Max32BitValue) {
				EnsureZip64(o);
				WriteInt32(-1);
				p += 8;
			}
			else {
				WriteInt32((int) v);
			}
			long z = o.GetFileLength();
			if (z > ZipConstants.Max32BitValue) {
				EnsureZip64(o);
				p += 8;
			}
			// The extra field's 4-byte header counts only when some value is oversized. Example:
			// only the second size too large gives p = 8 + 4 = 12, written as tag 1 with length 8.
			if (p > 0) {
				p += 4;
			}
			nameBytes = EncodeName(o.GetFileName());
			WriteInt16(nameBytes.Length);
			byte[] extra = o.GetExtraData();
			WriteInt16(extra.Length + p);
			byte[] comment = EncodeName(o.GetComment());
			WriteInt16(comment.Length);
			WriteInt16(0);
			WriteInt16(o.IsFolderFlagSet() ? 1 : 0);
			if (TransformHost.h<string, string>(o.GetFileName(), "/", 208, 183) && (o.GetInternalFlags() & 16) == 0) {
				throw new IOException("Mismatch in directory attribute.");
			}
			WriteInt32((int) o.GetInternalFlags());
			if (z > ZipConstants.Max32BitValue) {
				WriteInt32(-1);
			}
			else {
				WriteInt32((int) z);
			}
			Output.ReadChunk(nameBytes, 0, nameBytes.Length);
			if (p > 0) {
				WriteInt16(1);
				WriteInt16(p - 4);
				if (v > ZipConstants.Max32BitValue) {
					WriteInt64(v);
				}
				if (u > ZipConstants.Max32BitValue) {
					WriteInt64(u);
				}
				if (z > ZipConstants.Max32BitValue) {
					WriteInt64(z);
				}
			}
			Output.ReadChunk(extra, 0, extra.Length);
			Output.ReadChunk(comment, 0, comment.Length);
			// k sums the size of each record, giving the directory length used in the end records.
			k += 46 + nameBytes.Length + p + extra.Length + comment.Length;
			m++;
		}
		if (UseZip64) {
			WriteZip64EndOfCentralDirectory(entryState.Algorithm.GetCount(), k);
		}
		WriteInt32(101010256);
		WriteInt16(0);
		WriteInt16(0);
		// Counts of 65534 or more are written as -1, which is all ones as a 16-bit value. An
		// offset beyond LargeSizeThreshold is likewise written as -1.
		int an = entryState.Algorithm.GetCount() >= 65534 ? -1 : entryState.Algorithm.GetCount();
		WriteInt16((short) an);
		WriteInt16((short) an);
		WriteInt32(k);
		int ao = bytesWritten > ZipConstants.LargeSizeThreshold ? -1 : (int) bytesWritten;
		WriteInt32(ao);
		WriteInt16(e.Length);
		Output.ReadChunk(e, 0, e.Length);
		Output.Close();
		// Nulling the list marks the archive finished: PutNextEntry then throws and this method
		// returns early.
		entryState.Algorithm = null;
	}

	/// <summary>
	/// Output.Open runs in finally, so the sink is flushed or truncated even if writing the
	/// directory fails.
	/// </summary>
	public override void Close() { try { WriteCentralDirectory(); } finally { Output.Open(); } }
}
}
