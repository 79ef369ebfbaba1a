/*
 * Holds the connection, SQL, parameters, output columns, result table, initial table name, row
 * count and container provider given at construction, and returns each through a getter; nothing
 * changes them afterwards.
 */
using EvdeFen;

namespace kwo170n {
	internal class nYv
	{

		private string _initialTableName;
		private nk _returnDataTable;
		private long _rows;
		private string _containerProvider;

		private StatementParameterList _parameters;

		private nvp _connection;

		private EFX _sql;

		private string _outputColumns;

		/// <summary>
		/// Arguments map in order: c connection, e SQL, f parameters, h output columns, j result
		/// table, l initial table name, m rows, n container provider.
		/// </summary>
		public nYv(nvp c, EFX e, StatementParameterList f, string h, nk j, string l, long m, string n)
		{
			this._connection = c;

			this._sql = e;

			this._parameters = f;
			this._outputColumns = h;
			this._returnDataTable = j;

			this._initialTableName = l;

			this._rows = m;
			this._containerProvider = n;
		}

		public nvp v()
		{
			return _connection;
		}

		public EFX O()
		{
			return _sql;
		}

		public StatementParameterList g()
		{
			return _parameters;
		}

		public string u()
		{
			return _outputColumns;
		}

		public nk X()
		{
			return this._returnDataTable;
		}

		public string w()
		{
			return this._initialTableName;
		}

		public long Q()
		{
			return this._rows;
		}

		public string E()
		{
			return _containerProvider;
		}
	}
}
