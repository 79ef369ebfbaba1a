/*
 * Buffers single bytes in a 1000-byte array and passes them, along with larger writes, to an
 * optional stream target and an optional byte sink. The pending buffer is emptied before any other
 * data goes out, so output order is kept. When only a target is set, SetEntryName records each
 * name with the target stream's position, ContainsEntry saves the current position and seeks to
 * the most recent matching name, and Rewind returns to the saved position. Write(null, 0, 0) is
 * the internal way to push buffered bytes out before a seek or flush.
 */
namespace Asn1Codec {
	using System;
	using System.Collections;
	using System.IO;
	using System.Security.Cryptography;
	
	internal sealed class BufferedStreamWriter : IChannelReader {

		/// <summary>
		/// Keys and Positions are parallel lists: index i of Keys holds a name and index i of
		/// Positions holds the target position recorded for it.
		/// </summary>
		internal EntryList Keys;
		internal EntryList Positions;
		/// <summary>
		/// Position saved by ContainsEntry, which Rewind seeks back to.
		/// </summary>
		internal long Position;
		internal byte[] Buffer;
		internal int BufferCount;
		private AeadTransforms.StreamOptions options;

		public void SetAutoFlush(bool autoFlush) {
			options.AutoFlush = autoFlush;
		}

		/// <summary>
		/// Pending buffered bytes go out before buf, so a byte from WriteByte never lands after
		/// later block data; with count zero this only empties the buffer.
		/// </summary>
		public void Write(byte[] buf, int offset, int count) {
			if (BufferCount != 0) {
				if (options.Target != null) {
					options.Target.WriteRange(Buffer, 0, BufferCount);
				}
				if (options.Sink != null) {
					options.Sink.WriteSafely(Buffer, 0, BufferCount);
				}
				BufferCount = 0;
			}
			if (count != 0) {
				if (options.Target != null) {
					options.Target.WriteRange(buf, offset, count);
				}
				if (options.Sink != null) {
					options.Sink.WriteSafely(buf, offset, count);
				}
			}
		}

		/// <summary>
		/// When the buffer is full, all 1000 bytes go out first and the count resets; for example,
		/// the 1001st byte becomes Buffer[0].
		/// </summary>
		public void WriteByte(int b) {
			if (BufferCount == Buffer.Length) {
				if (options.Target != null) {
					options.Target.WriteRange(Buffer, 0, Buffer.Length);
				}
				if (options.Sink != null) {
					options.Sink.WriteSafely(Buffer, 0, Buffer.Length);
				}
				BufferCount = 0;
			}
			Buffer[BufferCount++] = (byte)b;
		}
		
		/// <summary>
		/// Empties the buffer and flushes the target without closing it.
		/// </summary>
		public void Finish() {
			Write(null, 0, 0);
			if (options.Target != null) {
				options.Target.Flush();
			}
		}

		/// <summary>
		/// Empties the buffer, then closes the target only when AutoFlush is set; otherwise the
		/// target stays open.
		/// </summary>
		public void Flush() {
			Write(null, 0, 0);
			if (options.Target != null) {
				if (options.AutoFlush) {
					options.Target.Close();
				}
			}
		}

		/// <summary>
		/// Records nothing when a sink is present or the target is missing; buffered bytes are
		/// written first so the recorded position includes them.
		/// </summary>
		public void SetEntryName(string a) {
			if (options.Target != null && options.Sink == null) {
				Write(null, 0, 0);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Keys, a, 'r', 98);
				Positions.Add((object)RandomAccessStream.ReadPosition<System.IO.Stream>(options.Target.BaseStream, 1012, 'Ρ'));
			}
		}

		public bool ContainsEntry(string recordName) {
			
			if (options.Sink != null || options.Target == null || !EncryptedDataWriter.IsStreamSeekable<System.IO.Stream>(options.Target.BaseStream, '͍', '̮')) {
				return false;
			}
			
			Write(null, 0, 0);
			// Saves the current position before seeking so that Rewind can come back to it.
			Position = RandomAccessStream.ReadPosition<System.IO.Stream>(options.Target.BaseStream, 276, 'Ł');
			// Searching from the end means that when a name was recorded twice, the latest entry
			// wins.
			for (int i = Keys.GetCount() - 1; i >= 0; i--) {
				if (XmlName.AreEqual<string, string>((string)Keys.PeekItem(i), recordName, 882, 773)) {
					StaticHeaderTable.SeekStream<System.IO.Stream>(options.Target.BaseStream, (long)Positions.PeekItem(i), System.IO.SeekOrigin.Begin, 801, 849);
					
					return true;
				}
			}
			return false;
		}

		public void Rewind() {
			if (options.Sink != null || options.Target == null || !EncryptedDataWriter.IsStreamSeekable<System.IO.Stream>(options.Target.BaseStream, 'ˇ', 'ʤ')) {
				return;
			}
			
			Write(null, 0, 0);
			options.Target.BaseStream.Seek(Position, System.IO.SeekOrigin.Begin);
		}

		public bool CanSeek() {
			if (options.Sink != null || options.Target == null || !EncryptedDataWriter.IsStreamSeekable<System.IO.Stream>(options.Target.BaseStream, 'ƅ', 'Ǧ')) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// AutoFlush starts false; either target or sink may be null, and each write method skips
		/// the one that is.
		/// </summary>
		public BufferedStreamWriter(StreamAdapter target, IByteSink sink) {
			options = new AeadTransforms.StreamOptions();
			Keys = new EntryList();
			Positions = new EntryList();
			Position = 0;
			Buffer = new byte[1000];
			BufferCount = 0;
			
			bool autoFlush = false;
			options.AutoFlush = autoFlush;
			
			object source = target;
			options.Target = source as StreamAdapter;
			
			object destination = sink;
			options.Sink = (IByteSink)destination;
		}
		
		/// <summary>
		/// Imports the given parameters into the RSA instance.
		/// </summary>
		internal static void ImportKey<T0>(T0 rsa, System.Security.Cryptography.RSAParameters parameters, int state, char key) where T0:System.Security.Cryptography.RSA {
			rsa.ImportParameters(parameters);
		}
	}
}
