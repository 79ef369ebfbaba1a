/*
 * A write-only in-memory stream that collects bytes and later writes them as text to an
 * HtmlTextWriter. Write appends to a private MemoryStream. RenderOutput rewinds the buffer, reads
 * all of it, turns the bytes into a string with the object BlockSizeReader.I returns, and writes
 * that string. A null writer makes RenderOutput do nothing.
 */
using System;
using System.IO;
using Ciphers;

namespace MelmeTro
{
	public class PanelOutputStream : Stream
	{
		/// <summary>
		/// Created in the constructor and never cleared. RenderOutput leaves the position at the
		/// end, so later writes append, and a second RenderOutput writes everything again.
		/// </summary>
		MemoryStream MS = null;

		public PanelOutputStream()
		{
			MS = (new MemoryStream());
		}

		public override bool CanRead
		{
			get { throw (new Exception("The method or operation is not implemented.")); }
		}

		public override bool CanSeek
		{
			get { throw (new Exception("The method or operation is not implemented.")); }
		}

		public override bool CanWrite
		{
			get { throw (new Exception("The method or operation is not implemented.")); }
		}

		public override void Flush()
		{
			throw (new Exception("The method or operation is not implemented."));
		}

		public override long Length
		{
			get { throw (new Exception("The method or operation is not implemented.")); }
		}

		public override long Position
		{
			get
			{
				throw (new Exception("The method or operation is not implemented."));
			}
			set
			{
				throw (new Exception("The method or operation is not implemented."));
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw (new Exception("The method or operation is not implemented."));
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw (new Exception("The method or operation is not implemented."));
		}

		public override void SetLength(long value)
		{
			throw (new Exception("The method or operation is not implemented."));
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			// Bytes are copied straight into the buffer, and MemoryStream checks the offset and
			// count.
			MS.Write(buffer, offset, count);
		}

		public void RenderOutput(System.Web.UI.HtmlTextWriter writer)
		{
			if (writer != null)
			{
				// The write position sits at the end of the data, so the buffer must be rewound
				// before reading. Without this, Read would return zero bytes.
				MS.Seek(0, SeekOrigin.Begin);
				byte[] data = new byte[MS.Length];
				MS.Read(data, 0, data.Length);
				// The whole buffer is decoded at once, so characters whose bytes came in separate
				// Write calls are still decoded together.
				string outPut = BlockSizeReader.I('Ũ', 316).GetString(data);
				writer.Write(outPut);
			}
		}
	}
}
