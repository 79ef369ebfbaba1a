/*
 * Turns a command into a parameter collection that maps names to value strings. It takes one of
 * two paths. For procedure-style calls, supplied values are matched by position against procedure
 * parameter descriptions. Otherwise the parsed statement is walked: insert or update column
 * entries, then the condition tree, with each value converted through the connection's mapping and
 * data managers by column type. Every value goes through SetParameter. cmd, cursor, cmdParameters
 * and TableColumnMgr are shared fields that K resets on each call, so the private methods depend
 * on K having set them first.
 */
using System;
using System.Collections;
using System.Data;
using MelmeTro.OdataOps;


namespace kwo170n
{
	/// <summary>
	/// Processes query commands
	/// </summary>
	internal class njY
	{
		/// <summary>
		/// counter used to name mapped parameters
		/// </summary>
		private int cursor;
		/// <summary>
		/// parameters for this query
		/// </summary>
		private nk cmdParameters;
		/// <summary>
		/// the command being processed
		/// </summary>
		private EFX cmd;
		/// <summary>
		/// column collections of the tables in the query
		/// </summary>
		private nn<string, npw> TableColumnMgr;
		/// <summary>
		/// the connection manager
		/// </summary>
		private nvL parent;

		/// <summary>
		/// Initializes an instance of the QueryCommander class
		/// </summary>
		/// <param name="ConMgr">the connection manager</param>
		public njY(nvL ConMgr) 
		{
			// K replaces this collection on every call; this one only covers use before the first
			// call.
			cmdParameters = new nk();
			
			TableColumnMgr = new nn<string, npw>();
			this.parent = ConMgr;
		}

		/// <summary>
		/// processes a Command object
		/// </summary>
		public nk K(EFX cmd, int comType, StatementParameterList icurData)
		{
			this.cmd = cmd as EFX;
			// Resetting cursor to 1 makes mapped names start from the first number again for each
			// command.
			cursor = 1;

			cmdParameters = new nk();

			int procType = 0;

			// comType 4 or cmd.u() takes the procedure path, which skips the statement-type check
			// and the statement walk.
			if (comType == 4 || this.cmd.u()) 
			{
				cmdParameters = FromJson(icurData);
			}
			else
			{
				if (this.cmd.Q() != null)
				{
					try
					{
						// A failed lookup or cast is swallowed, and TableColumnMgr keeps its
						// earlier value. AddParameter then falls back to a default column
						// description for unknown columns.
						TableColumnMgr = (nn<string, npw>)parent.C(this.cmd.Q());
					}
					catch (System.Exception e)
					{
					}
				}

				if (this.cmd.N() == EgZ.x)
				{
					throw ProviderMessages.T("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
				}

				// procType is 2 for EgZ.n, 1 for EgZ.s or EgZ.P, 3 for EgZ.F, 4 for EgZ.a and 0
				// otherwise. With 0, ParseCommand skips the column entries but still reads the
				// conditions.
				if (this.cmd.N() == EgZ.n)
				{
					procType = 2;
				}
				else if (this.cmd.N() == EgZ.s || this.cmd.N() == EgZ.P)
				{
					procType = 1;
				}
				else if (this.cmd.N() == EgZ.F)
				{
					procType = 3;
				}
				else if (this.cmd.N() == EgZ.a)
				{
					procType = 4;
				}

				if (this.cmd.Q() != null)
				{
					ParseCommand(cmdParameters, this.cmd.Q(), icurData, procType);
				}
			}
			return cmdParameters;
		}


		/// <summary>
		/// Parses a command and fills the parameters for the command.
		/// </summary>
		/// <param name="pms"></param>
		/// <param name="cmd"></param>
		/// <param name="icurData"></param>
		/// <param name="procType"></param>
		private void ParseCommand(nk pms, ERE cmd, StatementParameterList icurData, int procType)
		{
			// When one of these three statement kinds has its member set, no parameters are
			// produced at all, including none from conditions.
			if (cmd is EFv && ((EFv)cmd).D() != null)
			{
			}
			else if (cmd is EgL && ((EgL)cmd).K() != null)
			{
			}
			else if (cmd is ERZ && ((ERZ)cmd).K() != null)
			{
			}
			else
			{
				if (cmd.nt() != null && procType != 0)
				{
					object target = null;
					CloneableListEnumerator<ERj> entries = (CloneableListEnumerator<ERj>)cmd.nt().g();
					try
					{
						while (entries.MoveNext())
						{
							ERj entry = entries.i;

							if (procType == 2)
							{
								// Columns are checked only for procType 2 with OptionKey.Fj off.
								// The target column collection is fetched once, on the first
								// entry, and reused.
								if (ProcessOptions.A.f(OptionKey.Fj, false) == false)
								{
									if (target == null)
									{
										ISqlVisitable declaredWhere = cmd.nk();
										//get the column collection of the target table
										target = parent.F((declaredWhere as StatementTable).y(), (declaredWhere as StatementTable).v(), (declaredWhere as StatementTable).f(), false, true);
									}

									//throw exception if the column does not exist or is read-only
									ParseInsertUpdate(parent, entry as ERj, target as npw);
								}
							}

							// Column entries are added with append set, so a column that repeats
							// gathers its values into a list.
							if (entry is EFg)
							{
								//this is either an insert or an update column so store it in the params collection
								AddParameter(pms, entry as EFg, null, icurData, true);
							}
						}
					}
					finally
					{
						// The enumerator is disposed even when ParseInsertUpdate throws partway
						// through.
						if (entries != null)
						{
							((IDisposable)entries).Dispose();
						}
					}
				}

				// Conditions are read for every procType once the statement passed the branches
				// above.
				if (cmd.nU() != null) ParseConditions(pms, cmd.nU(), icurData);
			}
		}


		/// <summary>
		/// Parses conditions.
		/// </summary>
		/// <param name="pms"></param>
		/// <param name="cond"></param>
		/// <param name="icurData"></param>
		private void ParseConditions(nk pms, SqlExpressionNode cond, StatementParameterList icurData)
		{
			// Walks the tree depth-first. ERC passes through to its single child, ERB visits its
			// left side then its right, and ERX adds a parameter only when its Q is a column. ERX
			// uses append false, and every other node type is ignored.
			if (cond is ERC)
			{
				ParseConditions(pms, ((ERC)cond).L(), icurData);
			}
			else if (cond is ERX)
			{
				if (((ERX)cond).Q() is EFg) AddParameter(pms, (EFg)((ERX)cond).Q(), ((ERX)cond).J(), icurData, false);
			}
			else if (cond is ERB)
			{
				ParseConditions(pms, ((ERB)cond).v(), icurData);
				ParseConditions(pms, ((ERB)cond).X(), icurData);
			}
		}

		/// <summary>
		/// Adds a parameter to get replaced in the query
		/// </summary>
		/// <param name="pms">parameters for the query</param>
		/// <param name="col">the column that contains the value</param>
		/// <param name="val">the value to add</param>
		private void AddParameter(nk pms, EFg col,  SqlExpressionNode val, StatementParameterList icurData, bool append)
		{
			// paramName comes from the statement. It serves as the table argument for parent.F and
			// as the TableColumnMgr key when the column has no qualifier.
			string paramName = Http2ConnectionState.T<string>(this.cmd.Q().E(), 975, 'Ϩ') as string;
			string columnName = ((ERj)col).f() as string;
			string paramCheck;

			// With no explicit value, as for insert or update entries, the column's own value
			// expression is used.
			if (val == null)
			{
				val = col.nq();
			}

			paramCheck = columnName;

			// With OptionKey.QN on, the stored name becomes the column's "internalcolumnname" from
			// the table's column collection. The lookup uses the name with any '#' suffix removed.
			// If the result is null or fails the aR.h check, the plain column name stays.
			if (ProcessOptions.A.i(OptionKey.QN))
			{
				object tcmg = parent.F((string)null, (string)null, paramName, false, true);

				string paramValue = RstParamVal(columnName);

				if ((tcmg as npw).v(paramValue))
				{
					paramCheck = ((npw)tcmg).eq(paramValue, "internalcolumnname") as string;
				}

				if (!(paramCheck != null && aR.h<string>(paramCheck, '̶', '͓') > 0))
				{
					paramCheck = columnName;
				}
			}

			object dataMgr = parent.mD();
			object mappingMgr = parent.mk();

			object tableColumns = null;
			// The column collection is chosen by the column's qualifier when present, otherwise by
			// paramName.
			if (col.no() != null)
			{
				tableColumns = TableColumnMgr.e(col.no().P());
			}
			else
			{
				tableColumns = TableColumnMgr.e(paramName);
			}

			// Columns not found in the collection get this default description, so their values
			// are treated as type 16.
			ColumnDescription data = new ColumnDescription(columnName, 16, 2000);
			if ((npw)tableColumns != null && ((npw)tableColumns).v(columnName))
			{
				data = ((npw)tableColumns).f(columnName) as ColumnDescription;
			}

			// Three value shapes are handled: a bound parameter (Edd.m true), a grouped list, and
			// a literal. Anything else adds nothing.
			if (Edd.m(val))
			{
				StatementParameter paramData = GetParamData(icurData, ((EgM)val).Q());
				if (paramData != null && paramData.N() != null && !OrdinalKeyList.b<object, Hashtable>(pms, columnName, 219, 'ß'))
				{
					object toParse = paramData.N();
					string paramValue;
					if (toParse is string)
					{
						// String values of types 7, 8, 15, 6 and 5 are parsed by the mapping
						// manager and written back by the data manager. Other string values pass
						// through unchanged, and non-strings always go through the data manager.
						if (data.m() == 7 || data.m() == 8 || data.m() == 15 || data.m() == 6 || data.m() == 5)
						{
							object deserialized = ((npZ)mappingMgr).y((string)toParse, data.m(), data.X());
							paramValue = ((npZ)dataMgr).X(deserialized) as string;
						}
						else
						{
							paramValue = (string)toParse;
						}
					}
					else
					{
						paramValue = ((npZ)dataMgr).X(paramData.N()) as string;
					}
					SetParameter(pms, paramCheck, paramValue, append);
				}
			}
			else if (val is GroupingExpression)
			{
				// Builds the text of a list: items are separated by "," and kinds k and P are
				// quoted. A value O'Neil of kind k becomes 'O''Neil'. The text is then passed with
				// "(" and ")" to RvB.J.
				EF inList = new EF();
				SqlExpressionNode[] items = ((GroupingExpression)val).v() as SqlExpressionNode[];
				for (int i = 0; i < items.Length; i++)
				{
					SqlExpressionNode item = items[i];
					if (inList.x > 0)
					{
						inList.l(",");
					}

					// A bound item with no data keeps kind x and empty text, so it is added
					// unquoted and empty.
					SqlLiteralKind itemType = SqlLiteralKind.x;
					string itemValue = "";

					if (Edd.m(item))
					{
						StatementParameter itemData = GetParamData(icurData, ((EgM)item).Q());
						if (itemData != null && itemData.N() != null && !OrdinalKeyList.b<object, Hashtable>(pms, columnName, 578, 'Ɇ'))
						{
							itemType = nLj.vg(data.m());
							object toParse = itemData.N();
							if (toParse is string)
							{
								// A numeric column's value is parsed and written back as a number, as a
								// numeric literal is below.
								if (data.m() == 7 || data.m() == 8 || data.m() == 15 || data.m() == 6 || data.m() == 5 || itemType == SqlLiteralKind.s)
								{
									object deserialized = ((npZ)mappingMgr).y((string)toParse, data.m(), data.X());
									itemValue = ((npZ)dataMgr).X(deserialized) as string;
								}
								else
								{
									itemValue = (string)toParse;
								}
							}
							else
							{
								itemValue = ((npZ)dataMgr).X(toParse) as string;
							}
						}
					}
					else
					{
						// Items that are not bound parameters are literals. Kind s is parsed with
						// the shared npZ.x instance rather than the connection's mapping manager,
						// and other kinds are used as written.
						object literal = item.nn();
						itemType = (literal as SqlLiteral).J();
						string literalValue = (literal as SqlLiteral).T("");
						if (itemType == SqlLiteralKind.s)
						{
							object deserialized = npZ.x.y(literalValue, data.m(), data.X());
							itemValue = ((npZ)dataMgr).X(deserialized) as string;
						}
						else
						{
							itemValue = literalValue;
						}
					}

					if (itemType == SqlLiteralKind.k || itemType == SqlLiteralKind.P)
					{
						inList.l("'").l(EscapeQuotes(itemValue)).l("'");
					}
					else
					{
						inList.l(itemValue);
					}
				}
				SetParameter(pms, paramCheck, RvB.J<string, string, string>("(", nXk.Y<object>(inList, 834, '̏'), ")", '\u008B', 189) as string, append);
			}
			else if (val is EgM)
			{
				// For types 7, 8 and 15, literal kind s is parsed by npZ.x and other kinds by the
				// mapping manager. Types 6 and 5 always use the mapping manager, and every other
				// type keeps the literal text.
				object literal = val == null ? null : val.nn();
				// Literals of kind SqlLiteralKind.y produce no parameter.
				if (literal is SqlLiteral && ((SqlLiteral)literal).J() != SqlLiteralKind.y)
				{
					string paramValue;
					if (data.m() == 7 || data.m() == 8 || data.m() == 15)
					{
						if (((SqlLiteral)literal).J() == SqlLiteralKind.s)
						{
							object deserialized = npZ.x.y(((SqlLiteral)literal).T(null), data.m(), data.X());
							paramValue = ((npZ)dataMgr).X(deserialized) as string;
						}
						else
						{
							object deserialized = ((npZ)mappingMgr).y(((SqlLiteral)literal).T(null), data.m(), data.X());
							paramValue = ((npZ)dataMgr).X(deserialized) as string;
						}
					}
					else if (data.m() == 6 || data.m() == 5)
					{
						object deserialized = ((npZ)mappingMgr).y(((SqlLiteral)literal).T(null), data.m(), data.X());
						paramValue = ((npZ)dataMgr).X(deserialized) as string;
					}
					else
					{
						paramValue = ((SqlLiteral)literal).T(null);
					}
					SetParameter(pms, paramCheck, paramValue, append);
				}
			}
		}

		/// <summary>
		/// Stores a parameter value, collecting repeated values into a list when appending.
		/// </summary>
		private void SetParameter(nk pms, string paramName, string paramValue, bool append)
		{
			// Unless OptionKey.Fj is on, the name is cut at its first '#', so "id#2" is stored as "id".
			string paramCheck = ProcessOptions.A.i(OptionKey.Fj) ? paramName : RstParamVal(paramName);

			// With OptionKey.QM on, the real name is recorded under a key built from
			// "map:mappedname" and cursor. The value is then stored under a key built from
			// "mappedname" and the same cursor value, and the post-increment gives the next call a
			// new number.
			if (ProcessOptions.A.i(OptionKey.QM))
			{
				pms.R(ConcatProxy.K<object, object>("map:mappedname", cursor, 'ʛ', 'ˤ') as string, paramCheck);
				paramCheck = ConcatProxy.K<object, object>("mappedname", cursor++, 'ž', 'ā') as string;
			}

			// When appending to a name that passes the OrdinalKeyList.b check, values accumulate.
			// A string "5" already stored under "id" is removed and replaced by a list holding "5"
			// and the new "7", and later values are added to that list.
			if (OrdinalKeyList.b<object, Hashtable>(pms, paramCheck, 486, 'Ǣ') && append)
			{
				object Params = pms.K(paramCheck);

				if (Params is ng<string>)
				{
					((ng<string>)Params).Add(paramValue);
				}
				else
				{
					string tmp = (string)Params;
					pms.H(paramCheck);
					ng<string> newParam = new ng<string>();
					newParam.Add(tmp);
					newParam.Add(paramValue);
					pms.R(paramCheck, newParam);
				}
			}
			else
			{
				pms.R(paramCheck, paramValue);
			}
		}

		/// <summary>
		/// Doubles each single quote so a value can sit inside quotes; null stays null.
		/// </summary>
		private static string EscapeQuotes(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Throws ColumnDoesNotExistException when the collection does not know the column. Throws
		/// ReadOnlyException when the column is read-only, unless the connection's
		/// "allowreadonlycolumnsinupdate" lookup, which defaults to false, returns true.
		/// </summary>
		private static void ParseInsertUpdate(nvL cannnection, ERj entry, npw columnCollection)
		{
			if (!columnCollection.v(entry.f()))
			{
				System.Array args_1 = new object[1];
				((object[])args_1)[0] = entry.f();
				throw ProviderMessages.T("ColumnDoesNotExistException", "The column [{0}] does not exist", (object[])args_1);
			}
			if (!cannnection.m("allowreadonlycolumnsinupdate", false) && columnCollection.jZ(entry.f()))
			{
				System.Array args_1 = new object[1];
				((object[])args_1)[0] = entry.f();
				throw ProviderMessages.T("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", (object[])args_1);
			}
		}

		private static StatementParameter GetParamData(StatementParameterList icurData, string paramName)
		{
			return (StatementParameter)nLj.C(icurData, paramName);
		}

		/// <summary>
		/// When the prefix before the first '#' fails the StringTools.jd check, as for "#1",
		/// StringTools.Kx is applied with "#" and "_" instead.
		/// </summary>
		private static string RstParamVal(string param)
		{
			//only get the first value in an array.
			if (FRH.f<string, string>(param, "#", 66, '\u001D') == true)
			{
				object paramDelim = Ek.M(param, 0, StringIndexOfProxy.V<string>(param, '#', '\u0094', 217));

				if (StringTools.jd(paramDelim as string))
				{
					paramDelim = StringTools.Kx(param, "#", "_");
				}

				return paramDelim as string;
			}
			else
			{
				return param;
			}
		}

		/// <summary>
		/// EgZ.B commands name the procedure from cmd.C(); other commands take it from the parsed
		/// statement. If the parameter lookup fails, the list stays empty, and every value then
		/// uses type 16 with subtype 255.
		/// </summary>
		private nk FromJson(StatementParameterList icurData)
		{
			nk pms = new nk();
			object dataMgr = parent.mD();
			object mappingMgr = parent.mk();

			ICopyable declaredProc = cmd.N() == EgZ.B ? new StatementTable(cmd.C()) : cmd.Q().nk();

			ProcedureParameterDescription[] procDsParms = new ProcedureParameterDescription[] { };

			try
			{
				procDsParms = parent.GetProcedureParameters((declaredProc as StatementTable).y(), (declaredProc as StatementTable).v(), (declaredProc as StatementTable).f());
			}
			catch (System.Exception stgParam)
			{
			}


			ng<ProcedureParameterDescription> DsParams = new ng<ProcedureParameterDescription>();
			foreach (ProcedureParameterDescription param in procDsParms)
			{
				// Only descriptions whose X is 1 or 2 are kept. They are matched by position: with
				// two kept and three supplied values, the third falls back to type 16, subtype
				// 255.
				if (param.X() == 1 || param.X() == 2)
				{
					DsParams.Add(param);
				}
			}


			for (int i = 0; icurData != null && i < icurData.v(); i++)
			{
				StatementParameter parameter = icurData.u(i);
				int type = 16;
				int subType = 255;
				if (i < DsParams.h())
				{
					type = DsParams.Get(i).L();
					subType = DsParams.Get(i).bh();
				}

				// Entries with a null name or a null value are skipped.
				if (parameter.S() != null && parameter.N() != null)
				{
					object toParse = parameter.N();
					string value = nXk.Y<object>(toParse, 487, 'ƪ');

					if (toParse is string  )
					{
						// Unlike AddParameter, type 5 is not converted here. A failed conversion
						// keeps the text produced by nXk.Y.
						if (type == 7 || type == 8 || type == 15 || type == 6)
						{
							try
							{
								var deserialized = ((npZ)mappingMgr).y((string)toParse, type, subType);
								value = ((npZ)dataMgr).X(deserialized) as string;
							}
							catch (System.Exception content)
							{
							}
						}
						else
						{
							value = toParse as string;
						}
					}
					else
					{
						value = ((npZ)dataMgr).X(parameter.N()) as string;
					}

					pms.R(parameter.S(), value);
				}
			}
			return pms as nk;
		}
	}
}
