/*
 * Holds JwsSigner's working state: the token context, output bytes and output file name, the two
 * stream references, their ownership flags and configured options.
 */
using Asn1Codec;

namespace MelmeTro.help.odata.pg_op_dblistcolumns_state
{
	internal class ColumnState
	{
		public JwsContext Source = new JwsContext();
		public ByteBuffer3 Columns;

		public int Count;
		public bool IsValid;
		public int Version;
		public ByteBuffer3 Rows;

		public long Offset;
		public bool IsLoaded;
		public bool IsEmpty;
		public StreamAdapter Primary;
		public StreamAdapter Secondary;
		public bool IsDirty;

		public ColumnState()
		{
			Columns = new ByteBuffer3();
			Rows = new ByteBuffer3();
		}
	}
}
