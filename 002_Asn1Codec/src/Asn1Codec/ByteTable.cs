using System.IO;

namespace Asn1Codec
{
	/// <summary>
	/// A buffered output over another stream (the file outputs): writes collect in a buffer and go
	/// to the inner stream on Flush or Close.
	/// </summary>
	internal sealed class ByteTable : StreamAdapter
	{
		internal ByteTable(StreamAdapter inner) : base(new BufferedStream((Stream)inner))
		{
		}
	}
}
