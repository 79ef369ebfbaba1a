/*
 * Wraps InflaterStream so that the Inflater2 it is given gets this stream attached at
 * construction, and adds a buffer fill that swallows IOException.
 */
using System.IO;

namespace Asn1Codec
{
	internal sealed class Inflater2Stream : InflaterStream
	{
		public Inflater2Stream(StreamAdapter stream, Inflater2 inflater, int bufferSize, int offset, bool closeUnderlying) : base(stream, inflater, bufferSize, offset, closeUnderlying)
		{
			inflater.AttachOutput(this);
		}

		public void FlushIgnoringIOErrors()
		{
			try
			{
				this.FillBuffer();
			}
			catch (IOException)
			{
			}
		}
	}
}
