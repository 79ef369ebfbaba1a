/*
 * Exposes a parsed statement as named text values. The constructor stores the statement, parameter
 * list and mode in one shared state object, YM lists the accepted names, and YV returns the value
 * for a name by way of GetValue. GetValue picks the statement part matching the name and renders
 * it with an nTw writer. It returns an empty string when the statement yields no root, the name
 * matches no key, or the part does not apply to that statement kind.
 */
using System;

namespace kwo170n
{
	internal class nLS : nRQ
	{
		private 
			ad.abb state = new ad.abb();

    		public  nLS(EFX query, StatementParameterList parameters, int mode)
		{
			ICopyable statement = query;
			state.x = statement as EFX;
			Object values = parameters;
			state.y = (StatementParameterList)values;
			state.k = mode;
		}
		/// <summary>
		/// Any exception from GetValue is rethrown as a ua tagged ADOQueryItem, built from vk.L of
		/// the original exception.
		/// </summary>
		public  String YV(String b)
		{
			String value;
			try
			{
				value = GetValue(b);
			}
			catch (System.Exception ex)
			{
				throw new ua("ADOQueryItem", vk.L(ex));
			}
			return value;
		}

		/// <summary>
		/// Ignores both arguments and always returns an empty string.
		/// </summary>
		public  String ec(String b, String c)
		{
			System.IConvertible d = "";
			return (string)d;
		}
		

		/// <summary>
		/// Returns a new array on each call, listing the same key fields GetValue compares against.
		/// </summary>
		public  String[] YM()
		{
			String[] names = new String[]{QueryKey, SelectColumnsKey, TableKey, IsJoinKey, JoinTableKey, CriteriaKey, OrderByKey, GroupByKey, LimitKey, OffsetKey, InsertSelectKey, UpdateSelectKey, UpsertSelectKey, DeleteSelectKey, BulkOperationColumnsKey, TempTableColumnsKey, NullUpdatesKey, IsSchemaOnlyKey};
			return names;
		}

		public  String YF()
		{
			System.IComparable name = ("_query");
			return name as string;
		}

		/// <summary>
		/// Keys are tested in the listed order, so the first key StringTools.Fb matches decides the
		/// value.
		/// </summary>
		private  String GetValue(String name)
		{
			Object writer = nTw.P();
			ISqlVisitable statement = state.x.Q();
			ERE query = (ERE)statement;
			Object result = "";
			if (query != null)
			{
				// Query returns the statement's own C() text instead of a writer rendering.
				if (StringTools.Fb(QueryKey, name))
				{
					if (state.x != null)
					{
						result = state.x.C();
					}
				}
				else if (StringTools.Fb(SelectColumnsKey, name))
				{
					result = (writer as nTw).xZ(query.nt());
				}
				else if (StringTools.Fb(TableKey, name))
				{
					result = (writer as nTw).qq(query.nk());
				}
				else if (StringTools.Fb(IsJoinKey, name))
				{
					Object table = query.nk();
					result = (table as StatementTable).yt() ? "True" : "False";
				}
				else if (StringTools.Fb(JoinTableKey, name))
				{
					Object table = query.nk();
					if ((table as StatementTable).yt() && (table as StatementTable).S() != null)
					{
						result = (writer as nTw).qq((table as StatementTable).S().Q());
					}
				}
				else if (StringTools.Fb(CriteriaKey, name))
				{
					result = (writer as nTw).qK(query.nU());
				}
				else if (StringTools.Fb(OrderByKey, name))
				{
					if (query is EFZ)
					{
						result = (writer as nTw).qh(((EFZ)query).nM());
					}
				}
				else if (StringTools.Fb(GroupByKey, name))
				{
					result = (writer as nTw).qm(((EFZ)query).nz());
				}
				else if (StringTools.Fb(LimitKey, name))
				{
					// Limit and Offset apply only to EFC statements, and both go through the
					// writer's qx.
					if (query is EFC)
					{
						result = (writer as nTw).qx(((EFC)query).E());
					}
				}
				else if (StringTools.Fb(OffsetKey, name))
				{
					if (query is EFC)
					{
						result = (writer as nTw).qx(((EFC)query).K());
					}
				}
				else if (StringTools.Fb(InsertSelectKey, name))
				{
					// Each of the four select keys requires its statement kind and a non-null
					// nested part (D() or K()); the whole statement is then rendered with qf.
					if (query is EFv && ((EFv)query).D() != null)
					{
						result = (writer as nTw).qf(query);
					}
				}
				else if (StringTools.Fb(UpdateSelectKey, name))
				{
					if (query is EgL && ((EgL)query).K() != null)
					{
						result = (writer as nTw).qf(query);
					}
				}
				else if (StringTools.Fb(UpsertSelectKey, name))
				{
					if (query is EgH && ((EgH)query).D() != null)
					{
						result = (writer as nTw).qf(query);
					}
				}
				else if (StringTools.Fb(DeleteSelectKey, name))
				{
					if (query is ERZ && ((ERZ)query).K() != null)
					{
						result = (writer as nTw).qf(query);
					}
				}
				else if (StringTools.Fb(BulkOperationColumnsKey, name))
				{
					// BulkOperationColumns renders the outer statement's columns, except for ERZ,
					// where the nested part's columns are used.
					if (query is EFv && ((EFv)query).D() != null)
					{
						result = (writer as nTw).xZ(query.nt());
					}
					else if (query is EgL && ((EgL)query).K() != null)
					{
						result = (writer as nTw).xZ(query.nt());
					}
					else if (query is EgH && ((EgH)query).D() != null)
					{
						result = (writer as nTw).xZ(query.nt());
					}
					else if (query is ERZ && ((ERZ)query).K() != null)
					{
						result = (writer as nTw).xZ(((ERZ)query).K().nt());
					}
				}
				else if (StringTools.Fb(TempTableColumnsKey, name))
				{
					// TempTableColumns takes the columns of the nested part for all four statement
					// kinds.
					if (query is EFv && ((EFv)query).D() != null)
					{
						result = (writer as nTw).xZ(((EFv)query).D().nt());
					}
					else if (query is ERZ && ((ERZ)query).K() != null)
					{
						result = (writer as nTw).xZ(((ERZ)query).K().nt());
					}
					else if (query is EgL && ((EgL)query).K() != null)
					{
						result = (writer as nTw).xZ(((EgL)query).K().nt());
					}
					else if (query is EgH && ((EgH)query).D() != null)
					{
						result = (writer as nTw).xZ(((EgH)query).D().nt());
					}
				}
				else if (StringTools.Fb(NullUpdatesKey, name))
				{
					// NullUpdates delegates to a new nLY on each request.
					result = new nLY().tx(query);
				}
				else if (StringTools.Fb(IsSchemaOnlyKey, name))
				{
					// IsSchemaOnly is True only for mode 2.
					result = ((state.k == 2) ? ("True") : ("False"));
				}
			}
			return (string)result;
		}

		/// <summary>
		/// Names are matched through StringTools.Fb, so the casing of these values decides only the names
		/// YM reports.
		/// </summary>
		private static string QueryKey = ("Query");
		
		private static string SelectColumnsKey = ("SelectColumns");
		
		private static string TableKey = ("Table");

		private static string IsJoinKey = ("Isjoin");

		private static string JoinTableKey = ("Jointable");

		private static string CriteriaKey = ("Criteria");

		private static string OrderByKey = ("Orderby");

		private static string GroupByKey = ("Groupby");

		private static string LimitKey = ("Limit");

		private static string OffsetKey = ("Offset");

		private static string InsertSelectKey = ("Insertselect");

		private static string UpdateSelectKey = ("Updateselect");

		private static string UpsertSelectKey = ("Upsertselect");

		private static string DeleteSelectKey = ("Deleteselect");

		private static string BulkOperationColumnsKey = ("Bulkoperationcolumns");

		private static string TempTableColumnsKey = ("Temptablecolumns");

		private static string NullUpdatesKey = ("Nullupdates");

		private static string IsSchemaOnlyKey = ("Isschemaonly");
	}

}
