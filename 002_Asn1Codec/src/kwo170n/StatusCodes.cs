/*
 * Declares fixed integer codes and a nested holder for per-connection data. ConnectionContext has
 * no behaviour of its own. Its fields start at their type defaults and are read and written
 * directly by whatever code creates it. Each code is a compile-time constant equal to the number
 * in its name, so its value is copied into calling code when that code is built.
 */
using System.Data.Common;

namespace kwo170n
{
	internal sealed class StatusCodes
	{
		/// <summary>
		/// This is a mutable bag of fields. The DbConnection and DbDataAdapter it holds are plain
		/// references: its empty constructor neither opens nor disposes them.
		/// </summary>
		internal sealed class ConnectionContext
		{
			internal string Provider;

			internal string ConnectionString;

			internal string Command;

			internal string Table;

			internal DbConnection Connection;

			internal int Timeout;

			internal string Schema;

			internal string Catalog;

			internal long RowCount;

			internal nvv Settings;

			internal nuT Handler;

			internal ERE Log;

			internal DbDataAdapter Adapter;

			internal ConnectionContext()
			{
			}
		}

		/// <summary>
		/// The values are not contiguous. For example, 107 to 110, 123 and 136 to 149 are skipped,
		/// so code must not assume that every number in a range is defined.
		/// </summary>
		internal const int Code100 = 100;

		internal const int Code101 = 101;

		internal const int Code102 = 102;

		internal const int Code103 = 103;

		internal const int Code104 = 104;

		internal const int Code105 = 105;

		internal const int Code106 = 106;

		internal const int Code111 = 111;

		internal const int Code112 = 112;

		internal const int Code113 = 113;

		internal const int Code114 = 114;

		internal const int Code115 = 115;

		internal const int Code116 = 116;

		internal const int Code117 = 117;

		internal const int Code118 = 118;

		internal const int Code119 = 119;

		internal const int Code120 = 120;

		internal const int Code121 = 121;

		internal const int Code122 = 122;

		internal const int Code124 = 124;

		internal const int Code125 = 125;

		internal const int Code126 = 126;

		internal const int Code127 = 127;

		internal const int Code128 = 128;

		internal const int Code129 = 129;

		internal const int Code130 = 130;

		internal const int Code131 = 131;

		internal const int Code132 = 132;

		internal const int Code133 = 133;

		internal const int Code134 = 134;

		internal const int Code135 = 135;

		internal const int Code150 = 150;

		internal const int Code151 = 151;

		internal const int Code152 = 152;

		internal const int Code153 = 153;

		internal const int Code154 = 154;

		internal const int Code155 = 155;

		internal const int Code156 = 156;

		internal const int Code199 = 199;

		internal const int Code250 = 250;

		internal const int Code300 = 300;

		internal const int Code301 = 301;
	}
}
