/*
 * Adapts a RandomAccessStream to a channel with named position marks. SetEntryName records a name
 * together with the current position. ContainsEntry saves the current position and then seeks to
 * the newest mark with that name, and Rewind returns to the saved position. Flush and Rewind2
 * truncate the stream at the current position. ZipOutputStream uses these calls to patch local
 * headers after an entry's data has been written.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Asn1Codec {
	internal sealed class ZipStreamAdapter : IChannelReader {
		/// <summary>
		/// Position saved by the most recent ContainsEntry call, whether or not a mark was found.
		/// </summary>
		internal long SavedOffset;
		/// <summary>
		/// Parallel lists: MarkOffsets holds, at each index, the position for the name at the same
		/// index in MarkNames.
		/// </summary>
		internal EntryList MarkNames;
		internal EntryList MarkOffsets;
		private RandomAccessStream stream;
		private AuthSettings.ProxyHolder settings;
		/// <summary>
		/// When true, Flush also closes the stream; the default is false.
		/// </summary>
		public void SetAutoFlush(bool enabled) {
			ZipStreamAdapter adapter = this; bool value = enabled;
			adapter.settings.s = value;
		}
		public ZipStreamAdapter(RandomAccessStream target) {
			settings = new AuthSettings.ProxyHolder();
			bool value = false; settings.s = value;
			SavedOffset = 0L;
			MarkNames = new EntryList(); MarkOffsets = new EntryList();
			stream = target;
		}

		public void Write(byte[] buffer, int offset, int count) {
			stream.WriteRange(buffer, offset, count);
		}

		public void WriteByte(int value) {
			stream.WriteByte(value);
		}

		public void Finish() {
		}

		/// <summary>
		/// Cuts off anything past the current position, then closes the stream if the flag is set,
		/// even when SetLength throws.
		/// </summary>
		public void Flush() {
			try {
				stream.SetLength(stream.GetPosition());
			} finally {
				bool keepOpen = !settings.s;
				if (!keepOpen) {
					stream.Close();
				}
			}
		}

		public void SetEntryName(string name) {
			DavLockEntry.AddAndGetIndex<ArrayList, object>(MarkNames, name, '¤', 180);
			MarkOffsets.Add(stream.GetPosition());
		}

		public bool ContainsEntry(string name) {
			SavedOffset = stream.GetPosition();
			// Searching from the end makes the newest mark of a repeated name win; on a miss the
			// position stays where it was.
			for (int index = MarkNames.GetCount() - 1; index >= 0; index--) {
				if (XmlName.AreEqual<string, string>((string)MarkNames.PeekItem(index), name, 561, 582)) {
					stream.Seek((long)MarkOffsets.PeekItem(index));
					return true;
				}
			}
			return false;
		}

		public void Rewind2() {
			stream.SetLength(stream.GetPosition());
		}

		public void Rewind() {
			stream.Seek(SavedOffset);
		}

		public bool CanSeek() {
			bool result = false;
			return result;
		}
		/// <summary>
		/// Throws ArgumentOutOfRangeException unless high and low form a valid surrogate pair; the
		/// keys are unused.
		/// </summary>
		internal static int ToCodePoint(char high, char low, char keyA, char keyB) {
			return char.ConvertToUtf32(high, low);
		}
		internal static string GetEntryName<T0>(T0 parameters, short keyA, int keyB) where T0 : nsoftware.Sys.Internal.Public.RASDIALPARAMS {
			return parameters.szEntryName;
		}
		internal static string GetPassword<T0>(T0 parameters, short keyA, short keyB) where T0 : nsoftware.Sys.Internal.Public.RASDIALPARAMS {
			return parameters.szPassword;
		}
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ConnectionParams {
			internal bool IsDefault;
			internal bool IsEnabled;
			internal bool IsRequired;
			internal string LocalName;
			internal string UserName;
			internal string Domain;
			internal bool UseCache;
			internal bool AllowRetry;
			internal bool IsSecure;
			internal int Timeout;
			internal string Host;
			internal string Endpoint;
			internal bool UseProxy;
			internal Http2Connection ProxyOptions;
			internal int Port;
			internal string Address;
			internal EntryList Headers;
			internal string Label;
			internal ByteBuffer3 Handler;
			internal StreamBuffer Policy;
			internal byte[] Token;
			internal bool IsCompressed;
			internal ByteBuffer3 Fallback;
			internal bool IsDebug;
			internal int Retries;
			internal string Comment;
			internal bool IsLocked;
		}
	}		
}
