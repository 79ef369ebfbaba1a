/*
 * Turns incoming transfer data into decompressed output chunks. DecodeInto optionally
 * base64-decodes each input block, joins it with leftover bytes and hands the result to a
 * ContentTypeChoice, which was given this object as its raw sink. Bytes reaching WriteRawBytes
 * collect in a 64 KB buffer and are inflated by the DeflateCodec once they would fill it. Finish
 * then flushes the rest as the final chunk. Each inflated chunk goes to the CursorSource through
 * ProcessOutputChunk or ProcessDecompressChunk, chosen by the flag given at construction.
 */
using System;
namespace Asn1Codec
{
	internal sealed partial class Base64Decoder2 : IRawSink
	{
		private ContentTypeChoice contentReader;
		private byte[] pending;
		private byte[] buffer;
		private DeflateCodec codec;
		private Base64Decoder base64;
		private CommandHandlerBase.CursorState state;
		internal Base64Decoder2(CursorSource c, string d, bool e)
		{
			this.state = new CommandHandlerBase.CursorState();
			this.state.Source = null;
			this.contentReader = null;
			this.pending = new byte[0];
			this.state.Position = 0;
			this.buffer = new byte[65536];
			this.codec = new DeflateCodec();
			this.base64 = null;
			this.state.IsOpen = false;
			this.state.Source = c;
			this.state.IsOpen = e;
			this.contentReader = new ContentTypeChoice(this);
			d = MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 391, 432);
			// Base64 decoding is switched on only when both index lookups, for
			// "content-transfer-encoding" and for "base64", return something other than -1.
			bool flag = StringIndexer.N<string, string>(d, "content-transfer-encoding", 363, 283) != -1 && StringIndexer.N<string, string>(d, "base64", 933, 981) != -1;
			if (flag)
			{
				this.base64 = new Base64Decoder();
			}
		}
		public int DecodeInto(byte[] c, int d, int e)
		{
			int result;
			try
			{
				if (this.base64 != null)
				{
					c = this.base64.Decode(c, d, e);
					d = 0;
					e = c.Length;
				}
				// Bytes that ReadFrom left unconsumed last time are placed ahead of the new input.
				// For example, 3 pending plus 10 new bytes with 8 consumed leaves 5 pending and
				// returns 8, a count over the combined data rather than over the caller's input.
				byte[] array = new byte[this.pending.Length + e];
				Array.Copy(this.pending, 0, array, 0, this.pending.Length);
				Array.Copy(c, d, array, this.pending.Length, e);
				int num = this.contentReader.ReadFrom(array, 0);
				this.pending = new byte[array.Length - num];
				Array.Copy(array, num, this.pending, 0, array.Length - num);
				result = num;
			}
			catch (Exception ex)
			{
				if (ex is OpmlException && ((OpmlException)ex).GetCode() == 447)
				{
					throw new StreamException(ex, 447, "Missing data.");
				}
				throw new StreamException(ex, 501, "Decompression failed.");
			}
			return result;
		}
		public void WriteRawBytes(byte[] c, int d, int e)
		{
			// The >= test flushes even when the data would exactly fill the buffer. For example,
			// Position 65000 plus 600 bytes builds one 65600-byte array, decompresses it as
			// non-final and resets Position to 0.
			if (this.state.Position + e >= this.buffer.Length)
			{
				byte[] array = new byte[this.state.Position + e];
				Array.Copy(this.buffer, 0, array, 0, this.state.Position);
				Array.Copy(c, d, array, this.state.Position, e);
				this.Decompress(array, 0, array.Length, false);
				this.state.Position = 0;
			}
			else
			{
				Array.Copy(c, d, this.buffer, this.state.Position, e);
				Base64Decoder2 xDP = this;
				xDP.state.Position += e;
			}
		}
		private void Decompress(byte[] c, int d, int e, bool f)
		{
			this.codec.SetInput(c, d, e);
			int num = 0;
			byte[] array = new byte[65536];
			while ((num = this.codec.ReadDecompressed(array, 0, array.Length)) > 0)
			{
				if (this.state.IsOpen)
				{
					this.state.Source.ProcessOutputChunk(array, 0, num, f);
				}
				else
				{
					this.state.Source.ProcessDecompressChunk(array, 0, num, f);
				}
			}
		}
		public void Finish()
		{
			if (this.state.Position > 0)
			{
				this.Decompress(this.buffer, 0, this.state.Position, true);
			}
			else if (this.state.IsOpen)
			{
				this.state.Source.ProcessOutputChunk(this.buffer, 0, 0, true);
			}
			else
			{
				this.state.Source.ProcessDecompressChunk(this.buffer, 0, 0, true);
			}
			// The end-of-data check runs only after the last chunk has been pushed, so the output
			// reaches the CursorSource before this throws.
			if (!this.contentReader.complete)
			{
				throw new StreamException(447, "No more data.");
			}
			this.codec.CloseStreams();
		}
	}
}
