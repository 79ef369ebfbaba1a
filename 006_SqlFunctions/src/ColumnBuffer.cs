/*
 * Points into a row packet for one column: offset, length (negative for SQL NULL), column type
 * code and decoding encoding.
 */
using System.Text;

namespace SqlFunctions
{
	internal class ColumnBuffer
	{
		public int dataOffset;
		public int dataLength;
		public int columnType;
		public System.Text.Encoding encoding;
	}
}
