/*
 * Accumulates incoming bytes as decoded text in pending.name and hands blocks of it, count long
 * and starting at pending.index, to CipherBuffer, which subclasses can override; the base version
 * does nothing. Reset clears the text, the block size and the position.
 */
using System.Collections.Specialized;
using System.Security.Cryptography;

namespace Ciphers
{
	internal class StreamBuffer
	{
		private int count;
		
		private BufferedZipSink.RestorePoint pending;
		public StreamBuffer()
		{
			this.pending = new BufferedZipSink.RestorePoint();
			this.pending.name = "";
			this.Reset();
		}
		
		public bool IsEmpty()
		{
			return this.count == 0;
		}
		
		public void Reset()
		{
			this.pending.name = "";
			this.count = 0;
			this.pending.index = 0;
		}
		
		public int GetCount()
		{
			return this.count;
		}
		
		public void SetCount(int value)
		{
			this.count = value;
		}
		
		/// <summary>
		/// Appends the decoded range to the pending text; with count at zero it stops there and
		/// returns 0. Otherwise, while input remains, it passes a count-long block from index to
		/// CipherBuffer and advances index by count, returning how far the position moved from
		/// offset.
		/// </summary>
		public int Feed(byte[] data, int offset, int length)
		{
			int num = offset;
			this.pending.name = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.pending.name, Asn1Codec.PemEncodingHelper.DecodeRangeDefault(data, offset, length), 541, 614);
			while (this.count > 0 && length > 0)
			{
				int num2 = this.pending.name.Length - this.pending.index;
				if (this.count <= num2)
				{
					int num3 = length + this.count + this.pending.index - this.pending.name.Length;
					num += num3;
					length -= num3;
					int num4 = this.count;
					this.CipherBuffer(EncodingUtilities.EncodeUtf8(this.pending.name), this.pending.index, num4);
					StreamBuffer buffer = this;
					int index = buffer.pending.index + num4;
					buffer.pending.index = index;
				}
				else
				{
					num += length;
					length = 0;
				}
			}
			return num - offset;
		}
		
		public virtual void CipherBuffer(byte[] data, int offset, int length)
		{
		}
		
		internal static void ConfigureCipher<T0>(T0 algorithm, CipherMode mode, char key1, int key2) where T0 : SymmetricAlgorithm
		{
			algorithm.Mode = mode;
		}
		
		internal static string GetNameValue<T0, T1>(T0 collection, T1 name, short key1, int key2) where T0 : NameValueCollection where T1 : class
		{
			return ((NameValueCollection)collection)[(string)(object)name];
		}
	}
}
