using System.IO;
using System.Text;

namespace Asn1Codec
{
	/// <summary>
	/// Reads lines ended by CR LF from a stream, byte by byte
	/// </summary>
	internal sealed class LineReader
	{
		// Holder of the stream
		private SymmetricCipherBase.StreamHolder holder = new SymmetricCipherBase.StreamHolder();
		/// <summary>
		/// Supply stream
		/// </summary>
		/// <param name="input"></param>
		internal LineReader(Stream input)
		{
			// Reads byte by byte so the stream stays positioned right after the line, where the
			// raw data starts.
			this.holder.Stream = input;
		}
		/// <summary>
		/// Retrieve the next line from the stream, null at its end
		/// </summary>
		/// <returns></returns>
		internal string ReadLine()
		{
			object line = new StringBuilder();
			while (true)
			{
				// Read next
				int value = PassthroughInputStream.K<Stream>(this.holder.Stream, 384, 'Ǩ');
				// End of stream: the rest, or null when nothing is left
				if (value == -1)
				{
					return ItemForwarder.s<StringBuilder>((StringBuilder)line, '̮', 770) != 0 ?
					ValueHelper2.ConvertToString<object>((StringBuilder)line, '-', 14) : null;
				}
				// A CR ends the line and the next byte, expected to be LF, is dropped unchecked.
				if (value == 13)
				{
					PassthroughInputStream.K<Stream>(this.holder.Stream, 363, 'ă');
					return ValueHelper2.ConvertToString<object>(line as StringBuilder, 'ķ', 276);
				}
				((StringBuilder)line).Append((char)value);
			}
		}
	}
}
