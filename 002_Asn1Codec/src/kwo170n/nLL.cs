/*
 * Visits conditions and flags pseudo-columns. In each ERX comparison, the left operand is checked
 * when it is a column or function reference, and the right operand when it is a column reference.
 * Each match gets a BoundColumnInfo whose column carries IsPseudoColumn set to true. Column names
 * match the list under option Fg or, failing that, the metadata of the columns given to the
 * constructor; function names match only the list under option Fp.
 */
using System;

namespace kwo170n
{
	internal sealed partial class nLL : nvg
	{
    		private String[] pseudoColumnNames;
    		private 
			String[] functionPseudoColumnNames;
    		private 
			FkS.akb columnInfo = new FkS.akb();
		public nLL(ColumnDescription[] b)
		{
			pseudoColumnNames = ProcessOptions.A.i(OptionKey.Fg, null as String[]);
			functionPseudoColumnNames = ProcessOptions.A.i(OptionKey.Fp, null as String[]);
			// A null or empty column array leaves columnInfo.x null, which turns off the metadata
			// check in IsPseudoColumn.
			Boolean empty = b == null || !(b.Length > 0);
			if (!empty)
			{
				npT<ColumnDescription> columns = new npw(b);
				columnInfo.x = (columns as npw);
			}
			else
			{
				columnInfo.x = null;
			}
		}
		protected override ERQ Visit(ERQ a)
		{
			if (a is ERX)
			{
				ERX comparison = (ERX)(a);
				if (comparison.Q() is EFg)
				{
					this.MarkColumn((EFg)comparison.Q());
				}
				else {
					if (comparison.Q() is EFR)
					{
						this.MarkFunction((EFR)comparison.Q());
					}
				}
				
				if (comparison.J() is EFg)
				{
					this.MarkColumn((EFg)comparison.J());
				}
			}
			return base.Visit(a);
		}

		private void MarkFunction(EFR e)
		{
			if (!(IsFunctionPseudoColumn((e).f())))
			{
				return;
			}
			Object info = e.a();
			// A reference without bound info gets one built from its name and e.P(), so the flag
			// has a column to sit on.
			if ((info as BoundColumnInfo) == null)
			{
				info = new BoundColumnInfo(new ColumnDescription(((e).f()), e.P(), -99, 0));
				e.K(info as BoundColumnInfo);
			}
			Object column = (info as BoundColumnInfo).y();
			System.Collections.Hashtable properties = (column as ColumnDescription).an();
			if ((properties as nk) == null)
			{
				// The flag is set on a new properties table and applied as a new ColumnDescription copy rather
				// than written into the existing column.
				properties = new nk();
			}
			(properties as nk).R("IsPseudoColumn", "true");
			(info as BoundColumnInfo).Q(new ColumnDescription((ColumnDescription)column, properties as nk));
			
		}

		/// <summary>
		/// Same steps as MarkFunction, for column references.
		/// </summary>
		private void MarkColumn(EFg e)
		{
			if (!(this.IsPseudoColumn(((ERj)e).f())))
			{
				return;
			}
			Object info = e.a();
			if ((BoundColumnInfo)info == null)
			{
				info = new BoundColumnInfo(new ColumnDescription(((ERj)e).f(), e.P(), -99, 0));
				e.K((BoundColumnInfo)info);
			}
			Object column = ((BoundColumnInfo)info).y();
			System.Collections.Hashtable properties = ((ColumnDescription)column).an();
			if ((properties as nk) == null)
			{
				properties = new nk();
			}
			(properties as nk).R("IsPseudoColumn", "true");
			(info as BoundColumnInfo).Q(new ColumnDescription((ColumnDescription)column, properties as nk));
			
		}

		/// <summary>
		/// Configured names are checked first; a ua thrown while reading the column metadata is
		/// swallowed and counts as no match.
		/// </summary>
		private Boolean IsPseudoColumn(String c)
		{
			if (!(pseudoColumnNames == null))
			{
				for (Int32 index = 0; index < pseudoColumnNames.Length; index++)
				{
					if (StringTools.Fb(pseudoColumnNames[index], c))
					{
						return true;
					}
				}
			}
			if (!(columnInfo.x == null))
			{
				try
				{
					if (columnInfo.x.v(c))
					{
						if (StringTools.FV(columnInfo.x.eq(c, "IsPseudoColumn"), false))
						{
							return true;
						}
					}
				}
				catch (ua)
				{
				}
			}
			return false;
		}
		/// <summary>
		/// Unlike IsPseudoColumn, consults no column metadata.
		/// </summary>
		private Boolean IsFunctionPseudoColumn(String c)
		{
			if (!(functionPseudoColumnNames == null))
			{
				for (Int32 index = 0; index < functionPseudoColumnNames.Length; index++)
				{
					if (StringTools.Fb(functionPseudoColumnNames[index], c))
					{
						return true;
					}
				}
			}
			return (false);
		}
	}
}
