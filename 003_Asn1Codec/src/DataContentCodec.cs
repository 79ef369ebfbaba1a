/*
 * Decodes an OCTET STRING in any BER form: primitive, constructed with a definite length, or
 * constructed with an indefinite length. The bytes are either appended to Data or, when a block
 * handler is set, passed to it piece by piece instead. When a chunk or header is not fully inside
 * the buffer, the decoder returns the offset it reached so a later call can continue. Encoding
 * empty data yields a constructed, indefinite-length header with no chunks.
 */
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using nsoftware.Sys;
using nsoftware.Sys.EvdeFen;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class DataContentCodec : Asn1BytesReader
	{
		/// <summary>
		/// When set, content goes to this handler and Data is not filled.
		/// </summary>
		internal IBlockHandler Sink = null;

		/// <summary>
		/// Bytes of a primitive string already passed to Sink, so a partial delivery can resume
		/// across calls.
		/// </summary>
		internal int BytesWritten = 0;

		public DataContentCodec()
		{
			this.ExpectedTag = 4;
		}

		public DataContentCodec(IBlockHandler handler)
		{
			this.ExpectedTag = 4;
			this.Sink = handler;
			this.BytesWritten = 0;
		}

		public override void Encode(BerCodec codec)
		{
			bool flag = this.Data.Length == 0;
			BerCodec writer;
			if (flag)
			{
				writer = new BerCodec();
				writer.SetLengthDefinite(false);
				// 4 | 32 sets the constructed bit on the OCTET STRING tag.
				writer.SetTag(this.ExpectedTag | 32);
				codec.WriteEncoded(writer.EncodeValue());
			}
			else
			{
				base.Encode(codec);
			}
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			int next;
			bool flag = base.IsIndefinite;
			if (flag)
			{
				while (!this.IsComplete)
				{
					// Clears HasHeader so ReadHeader parses the next chunk's header into this
					// object's Tag and Length.
					this.HasHeader = false;
					next = this.ReadHeader(data, offset);
					// Reading the chunk header reuses this object's header fields, so the
					// indefinite flag of the outer string is set again.
					base.IsIndefinite = true;
					if (this.IsComplete)
					{
						break;
					}
					flag = this.HasHeader;
					if (!flag)
					{
						// The chunk header is not fully in the buffer. HasHeader is restored and
						// the offset before the chunk is returned so the chunk is retried later.
						this.HasHeader = true;
						return offset;
					}
					if (this.IsComplete)
					{
						break;
					}
					// The chunk is handled only when its content lies wholly before the end of the
					// buffer; otherwise decoding waits for more data.
					flag = this.Tag > 0 && next + this.Length < data.Length;
					if (!flag)
					{
						return offset;
					}
					flag = this.Sink != null;
					if (flag)
					{
						this.Sink.Write(data, next, this.Length);
					}
					else
					{
						// Grows Data by the chunk length and appends the chunk after the existing
						// bytes.
						byte[] array = (byte[])PemEncodingHelper.CopyBytesOrEmpty(this.Data);
						this.Data = new byte[array.Length + this.Length];
						ArrayCopier.Copy(array, 0, this.Data, 0, array.Length);
						ArrayCopier.Copy(data, next, this.Data, array.Length, this.Length);
					}
					offset = next + this.Length;
				}
			}
			else
			{
				flag = this.HasHeader && offset + this.Length <= data.Length;
				if (flag)
				{
					flag = (this.Tag & 32) == 32;
					if (flag)
					{
						// end marks where the definite-length constructed content stops; chunks
						// are read until it is reached or a chunk cannot be parsed.
						int end = offset + this.Length;
						while (!this.IsComplete && offset < end)
						{
							this.HasHeader = false;
							next = this.ReadHeader(data, offset);
							bool stop = this.IsComplete || next > end;
							if (stop)
							{
								break;
							}
							flag = this.HasHeader;
							if (!flag)
							{
								this.HasHeader = true;
								break;
							}
							flag = this.Tag > 0 && next + this.Length <= data.Length;
							if (!flag)
							{
								break;
							}
							flag = this.Sink != null;
							if (flag)
							{
								this.Sink.Write(data, next, this.Length);
							}
							else
							{
								byte[] array = (byte[])PemEncodingHelper.CopyBytesOrEmpty(this.Data);
								this.Data = new byte[array.Length + this.Length];
								ArrayCopier.Copy(array, 0, this.Data, 0, array.Length);
								ArrayCopier.Copy(data, next, this.Data, array.Length, this.Length);
							}
							offset = next + this.Length;
						}
						// All of the definite-length content is in the buffer, so the string
						// counts as complete and decoding continues at end, even if the loop
						// stopped early.
						this.IsComplete = true;
						return end;
					}
					flag = this.Sink != null;
					if (flag)
					{
						this.Sink.Write(data, offset, this.Length);
					}
					else
					{
						this.Data = (byte[])PemEncodingHelper.CopySegment(data, offset, this.Length);
					}
					offset += this.Length;
				}
				else
				{
					flag = this.HasHeader && this.Sink != null;
					if (!flag)
					{
						return offset;
					}
					// Streams as much of a partial primitive string as is available. With Length
					// 100, 40 already written and 30 bytes left in the buffer, it writes 30,
					// reaches 70 and returns to wait.
					int count = ClampHelper.Min(this.Length - this.BytesWritten, data.Length - offset, '̲', 795);
					this.Sink.Write(data, offset, count);
					offset += count;
					this.BytesWritten += count;
					flag = this.BytesWritten < this.Length;
					if (flag)
					{
						return offset;
					}
				}
			}
			offset = this.SkipEndOfContents(data, offset);
			return offset;
		}
	}
}
