/*
 * An nTO variant that reads column metadata and runs queries through a connection. The connection
 * is created on first use and cached in connectionHolder. G asks it for the table's columns, and
 * td runs an ESa query built from R and dcy. The flag b, true by default, chooses between a
 * connection wrapped in ExecModel and njR that connects at once, and a bare nwC.
 */
using System;

namespace kwo170n
{
	internal sealed class nTX : nTO
	{
		private execmodel.Debug.v connectionHolder;

		public nTX(bool c)
		{
			b = c;
		}

		public nTX()
			: this(true)
		{
		}

		protected internal override nn<string, npw> G(string catalog,string schema,string table,ng<EFL> columns)
		{
			object found = this.GetConnection().GetColumns(catalog, schema, table);
			object tables = new nn<string, npw>();
			// An empty table name gives an empty map, although the column lookup above has already
			// run.
			if (!StringTools.jd(table))
			{
				(tables as nn<string, npw>).t(Http2ConnectionState.T<string>(table, 602, 'ɽ'), new npw(found as ColumnDescription[]));
			}
			return (nn<string, npw>)tables;
		}

		protected internal override IResultCursor td()
		{
			object query = new ESa(R, dcy);
			object result = this.GetConnection().ExecuteQuery(query as ESa, l, base.F);
			return result as IResultCursor;
		}

		private nvp GetConnection()
		{
			if (connectionHolder.n == null)
			{
				connectionHolder.n = CreateConnection();
			}
			return connectionHolder.n as nvp;
		}

		private nvp CreateConnection()
		{
			object connection;
			if (b)
			{
				connection = new execmodel.ExecModel((nvp)new nwC());
				connection = new njR((nvp)connection);
				((nvp)connection).SetConnection(A);
				try
				{
					((nvp)connection).Connect();
				}
				catch (Exception)
				{
				}
			}
			else
			{
				connection = new nwC();
				((nvp)connection).SetConnection(A);
			}
			((nvp)connection).SetParent(this);
			return (nvp)connection;
		}
	}
}
