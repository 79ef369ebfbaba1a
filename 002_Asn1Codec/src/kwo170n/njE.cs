/*
 * Builds, per query, a map from result column keys to value converters and a map of literal column
 * values, so later result reading can look them up by column. X, reached directly or through v
 * with a statement's select, runs FLS.K on both maps and then Collect walks the select list.
 * Collect resolves each table's column descriptions through a shared cache, which it fills from
 * the connection on a miss. An optional format string set through r overrides the ProcessOptions
 * value given to each converter, and tk and tt read the two maps afterwards.
 */
using System;
using System.Collections;
using MelmeTro;
namespace kwo170n
{
	internal class njE : nHT
	{
		private nvL connection;
		private nn<string, SqlLiteral> literals;
		/// <summary>
		/// state.y holds the converter map and state.D the format override; D starts null, which
		/// means the ProcessOptions value is used instead.
		/// </summary>
		private MelmeTro.AppOps.DeleteAppLogs.N state;
		public njE(nvL c)
		{
			this.state = new MelmeTro.AppOps.DeleteAppLogs.N();
			object columnMap = new nn<string, IColumnValueConverter>();
			this.state.y = (columnMap as nn<string, IColumnValueConverter>);
			this.literals = new nn<string, SqlLiteral>();
			this.connection = c;
			IConvertible defaultFormat = null;
			this.state.D = (defaultFormat as string);
		}
		public IColumnValueConverter tk(string c)
		{
			// Returns null when the OrdinalKeyList.b check finds no entry for the key derived from
			// c.
			object key = ResultColumn.F<string>(c, 70, '{');
			object result;
			if (OrdinalKeyList.b<object, Hashtable>(state.y, key as string, 750, '˪'))
			{
				result = state.y.e(key as string);
			}
			else
			{
				result = null;
			}
			return (IColumnValueConverter)result;
		}
		public SqlLiteral tt(string c)
		{
			object key = ResultColumn.F<string>(c, 863, '͢');
			object result;
			if (OrdinalKeyList.b<object, Hashtable>(literals, (string)key, 83, 'W'))
			{
				result = literals.e((string)key);
			}
			else
			{
				result = null;
			}
			return result as SqlLiteral;
		}
		public void r(string c)
		{
			this.state.D = c;
		}
		public void v(EFX c, nn<string, npw> e)
		{
			this.X(c.Q(), e);
		}
		public void X(ERE c, nn<string, npw> e)
		{
			if (e == null)
			{
				// A null cache is replaced with an empty one, so every table's columns are then
				// fetched from the connection.
				e = new nn<string, npw>();
			}
			FLS.K<Hashtable>(this.state.y, 966, 945);
			FLS.K<Hashtable>(this.literals, 348, 299);
			this.Collect(c, e);
		}
		private void Collect(ERE query, nn<string, npw> tables)
		{
			object columns = null;
			ISqlVisitable table = null;
			// Only an EFZ select, or an ERg whose nV() select is non-null, is walked; any other
			// query leaves both maps untouched.
			if (query is EFZ)
			{
				columns = query.nt();
				table = query.nk();
			}
			else
			{
				if (query is ERg && ((ERg)query).nV() != null)
				{
					columns = ((ERg)query).nV().nt();
					table = ((ERg)query).nV().nk();
				}
			}
			if (columns != null)
			{
				object catalog = null;
				object schema = null;
				// tableName stays empty when the select has no table.
				object tableName = "";
				if (table != null)
				{
					catalog = ((StatementTable)table).y();
					schema = ((StatementTable)table).v();
					tableName = ((StatementTable)table).P();
				}
				for (int i = 0; i < (columns as CloneableList<ERj>).v(); i++)
				{
					SqlExpressionNode column = (columns as CloneableList<ERj>).u(i);
					npT<ColumnDescription> tableColumns = null;
					if (column is EFR || column is EFY)
					{
						if (!StringTools.jd(tableName as string))
						{
							object tableKey = Http2ConnectionState.T<string>((string)tableName, 625, 'ɖ');
							// Column descriptions are fetched through connection.m at most once
							// per table key and cached in tables, which the caller can share
							// between calls.
							if (OrdinalKeyList.b<object, Hashtable>(tables, tableKey as string, 382, 'ź'))
							{
								tableColumns = tables.e(tableKey as string);
							}
							else
							{
								tableColumns = this.connection.m((string)catalog, (string)schema, tableName as string);
								tables.t(tableKey as string, (object)tableColumns as npw);
							}
						}
						EFR function;
						if (column is EFR)
						{
							function = (EFR)(column as ERj);
							for (int j = 0; j < function.K().v(); j++)
							{
								object argument = function.K().u(j);
								if (argument is EFR)
								{
									EFR inner = (EFR)argument;
									// Each nested EFR argument other than DISTINCT is wrapped in a
									// one-column EFZ over the same table and collected
									// recursively, so it gets its own converter entry.
									if (!StringTools.Fb(inner.f(), "DISTINCT"))
									{
										EFZ subquery = new EFZ((njv)null);
										CloneableList<ERj> selected = new CloneableList<ERj>();
										selected.Add((ERj)argument);
										subquery.Wd(selected);
										subquery.Wh(table);
										this.Collect(subquery, tables);
									}
								}
							}
						}
						else
						{
							// An EFY column is treated as an EXPR function over its single nj()
							// expression, keeping its alias when it has one.
							CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
							arguments.Add(((ERj)column).nj());
							object alias = null;
							if (((ERj)column).nb())
							{
								alias = ((ERj)column).P();
							}
							if (StringTools.jd((string)alias))
							{
								function = new EFR("EXPR", arguments);
							}
							else
							{
								function = new EFR("EXPR", alias as string, arguments);
							}
						}
						object format;
						if (state.D == null)
						{
							format = ProcessOptions.A.L(OptionKey.Rs, "");
						}
						else
						{
							format = state.D;
						}
						// The converter is built from the connection, the whole query, the
						// function, the table name, its column descriptions and the format, and is
						// stored under the key derived from the column's P().
						state.y.t(ResultColumn.F<string>((column as ERj).P(), 242, 'Ï'), njn.x(this.connection, query, function, (string)tableName, (npw)(object)tableColumns, (string)format));
					}
					else
					{
						if (column as ERj is ERi)
						{
							// Literal columns store their nn() value instead of a converter.
							literals.t(ResultColumn.F<string>((column as ERj).P(), 885, '͈'), (column as ERj).nn());
						}
						else
						{
							if (column as ERj is EgE)
							{
								// For an EgE column whose nj() is a non-null EgR, the nested query
								// from v() is collected into the same maps.
								SqlExpressionNode nested = (EgR)((EgE)(column as ERj)).nj();
								if ((EgR)nested != null)
								{
									this.Collect(((EgR)nested).v(), tables);
								}
							}
							else
							{
								// Any other column kind aborts collection with an exception naming
								// the column.
								throw ProviderMessages.T("Invalid column name '{0}'.", ((ERj)column).f(), new object[0]);
							}
						}
					}
				}
			}
		}
		internal static DateTime Y(ref DateTime c, double e, char f, int h)
		{
			DateTime result = default(DateTime);
			// Returns c plus e days only when f xor h equals 41, for example f = 'A' (65) with h =
			// 104; otherwise it returns default(DateTime). c itself is not modified.
			if ((f ^ h) - 41 == 0)
			{
				result = c.AddDays(e);
			}
			return result;
		}
	}
}
