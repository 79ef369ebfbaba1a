/*
 * Wraps a ZipOutputStream, kept in holder.r, and forwards each archive call to it. The constructor
 * used decides the channel: a ZipStreamAdapter over a RandomAccessStream, which can seek back to
 * patch headers, or a BufferedStreamWriter over a StreamAdapter. The caller has to keep the same
 * call order that ZipOutputStream needs.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Asn1Codec {
	internal sealed class ZipWriter : IChannelWriter {
		private QSU.J holder;
		
		public void AddEntries(ZipEntry[] entries) {
			holder.r.AddEntries(entries);
		}
		public void SetZip64(bool enabled) {
			holder.r.SetZip64(enabled);
		}
		public void SetArchiveSize(long size) {
			holder.r.SetArchiveSize(size);
		}
		public void SetCompressionLevel(int level) {
			holder.r.X(level);
		}
		/// <summary>
		/// On a ZipStreamAdapter channel, true makes Close also close the underlying stream.
		/// </summary>
		public void SetBuffered(bool buffered) {
			((IStreamHolder)holder.r).F.SetAutoFlush(buffered);
		}
		public ZipWriter(RandomAccessStream stream, CoderBase coder, string encodingName) {
			ZipWriter writer = this; ZipOutputStream output = new ZipOutputStream(new ZipStreamAdapter(stream), coder, encodingName); writer.holder.r = output;
		}
		public ZipWriter(StreamAdapter stream, CoderBase coder, string encodingName) {
			ZipWriter writer = this; ZipOutputStream output = new ZipOutputStream(new BufferedStreamWriter(stream, null), coder, encodingName); writer.holder.r = output;
		}
		public void PutEntry(ZipEntry entry) {
			holder.r.PutEntry(entry);
		}
		public void WriteDataDescriptor() {
			holder.r.WriteDataDescriptor();
		}
		public void CloseEntry() {
			holder.r.CloseEntry();
		}
		public void WriteRange(byte[] buffer, int offset, int count) {
			holder.r.Write(buffer, offset, count);
		}
		/// <summary>
		/// Only the low byte is written; 0x1FF writes 0xFF.
		/// </summary>
		public void Write(int value) {
			byte[] buffer = new byte[1]; buffer[0] = (byte)value;
			WriteRange(buffer, 0, 1);
		}
		public void Finish() {
			holder.r.Finish();
		}
		public void Close() {
			holder.r.Close();
		}
		public void SetComment(string comment) {
			holder.r.SetComment(comment);
		}
		public void MarkRestorePoint() {
			holder.r.MarkRestorePoint();
		}
		public void RestoreToMark() {
			holder.r.RestoreToMark();
		}
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct EncryptionState {
			internal System.Security.Cryptography.SymmetricAlgorithm Cipher;
			internal long Offset;
			internal int Index;
			internal int Count;
			internal byte[] Key;
		}
	}
}
