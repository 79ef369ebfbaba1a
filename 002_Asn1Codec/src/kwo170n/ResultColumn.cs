using System;
using System.Resources;
using System.Web;

namespace kwo170n
{
	/// <summary>
	/// Описывает колонку, которая будет выведена в результат запроса.
	/// </summary>
	public sealed partial class ResultColumn
	{
		#region Fields

		private readonly EdR _physicalTable;

		private BL.l _physicalColumn = new BL.l();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ResultColumn"/> class.
		/// </summary>
		/// <param name="physicalTable">
		/// The physical table.
		/// </param>
		/// <param name="physicalColumn">
		/// The physical column.
		/// </param>
		public ResultColumn(EdR physicalTable, SqlExpressionNode physicalColumn)
		{
			_physicalTable = physicalTable;
			_physicalColumn.A = physicalColumn;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the parent <see cref="EdR"/>.
		/// </summary>
		/// <value>
		/// Parent <see cref="EdR"/> object value.
		/// </value>
		public EdR a() => _physicalTable;

		/// <summary>
		/// Gets the physical column.
		/// </summary>
		/// <value>The physical column.</value>
		public SqlExpressionNode C() => (SqlExpressionNode)_physicalColumn.A;

		#endregion

		#region Methods

		/// <summary>
		/// Only the branches that lower case, upper case or URL decode the string change the
		/// result; the others leave it null.
		/// </summary>
		internal static string F<T0>(T0 value, short key, char salt) where T0 : class
		{
			IEquatable<string> result = null;
			int attempt = 0;
			char[] chars = nnu.DF;
			byte[] sourceBytes = execmodel.SourcePath.Q;
			byte[] tableBytes = ETd.gW.DI;
			char[] keyChars = nXQ.DK;
			byte[] stepBytes = wF.y;
			int state = 3;

			for (;;)
			{
				switch (state)
				{
					case 0:
						switch ((key ^ salt) - 61 ^ attempt)
						{
							case 0:
								state = sourceBytes[107] - 126;
								break;
							case 1:
								state = tableBytes[31] - 199;
								break;
							case 2:
								state = 10;
								break;
							default:
								state = 7;
								break;
						}
						break;
					case 1:
						state = sourceBytes[93] - 163;
						break;
					case 2:
						// The cast assumes T0 is a string at run time; any other class type fails
						// here.
						result = ((string)(object)value).ToUpper();
						state = 12;
						break;
					case 4:
						state = 12;
						break;
					case 6:
					case 12:
						attempt++;
						int step = 38;
						int limit = 664 - step * 6;
						ndg.Dc[387] = (char)(ndg.Dc[387] * key & 112);
						state = 3984 > limit ? sourceBytes[36] - sourceBytes[47] : 8;
						break;
					case 7:
						result = null;
						state = 12;
						break;
					case 8:
						state = stepBytes[42] - stepBytes[42];
						break;
					case 9:
						return result as string;
					case 10:
						result = ((string)(object)value).ToLowerInvariant();
						state = 12;
						break;
					case 11:
						result = HttpUtility.UrlDecode((string)(object)value);
						state = keyChars[88] - 42686;
						break;
					default:
						attempt = 0;
						state = chars[231] - 56109;
						break;
				}
			}
		}

		#endregion
	}
}
