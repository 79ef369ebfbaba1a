/*
 * Rewrites a statement tree while it is visited. Table names are replaced by their nwZ.w form. In
 * mode nvg.cV.a, with a parameter list supplied, literal values assigned to columns become
 * @-prefixed parameter references, and their values are appended to that list. The constructor
 * seeds the set of taken names from the incoming parameters, and each generated name joins that
 * set.
 */
using System;

namespace kwo170n
{
	internal sealed class nLH : nvg
	{
			[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct j
		{
			internal Rju K;
		}
		private StatementParameterList parameters;
		private FRC.UsedNames usedNames;
		
		/// <summary>
		/// A null parameter list leaves the name set empty and also turns off literal replacement
		/// in Visit(ERj).
		/// </summary>
		public nLH(nvL b, StatementParameterList c)
		{
			this.usedNames=new FRC.UsedNames();
			dbh = b;
			parameters = c;

			Object names = new ng<String>();
			this.usedNames.T = (ng<String>)names;
			if (parameters == null)
			{
				return;
			}
			for (Int32 index = 0; index < c.v(); index++)
			{
				this.usedNames.T.Add(c.u(index).S());
			}
			
		}

		protected override StatementTable Visit(StatementTable c)
		{
			Object name = c.f();
			// The table is rebuilt only when StringTools.jd rejects the name and nwZ.w changes it;
			// otherwise the base visitor handles it.
			if (!StringTools.jd((name) as String))
			{
				String normalized = nwZ.w((name) as String);
				if (!StringTools.Fb(((name) as String), normalized))
				{
					String alias = c.N();
					// An alias equal to the old name follows the rename.
					if (StringTools.Fb(((name) as String), alias))
					{
						alias = normalized;
					}
					return new StatementTable(c.y(), c.v(), normalized, alias, c.S(), c.J(), c.u(), c.Q());
				}
			}
			return base.Visit(c);
		}

		protected override ERj Visit(ERj d)
		{
			npT<ColumnDescription> columns = null;
			if (dbf == nvg.cV.a && d is EFg && !d.nG() && parameters != null)
			{
				Object value = d.r();
				SqlLiteralKind valueType = (value as SqlLiteral).J();
				// Literals of type SqlLiteralKind.y are left inline and not turned into parameters.
				if (valueType == SqlLiteralKind.y)
				{
					return d;
				}

				String parameterName = UniqueName("param", this.usedNames.T, 0);
				EFg replaced;
				if (d.nb())
				{
					replaced = new EFg(d.no(), d.f(), d.P(), (SqlExpressionNode)new EgM(TwoPartConcatProxy.B<string, string>("@", parameterName, '\u0375', 869)));
				}
				else {
					replaced = new EFg(d.no(), d.f(), (SqlExpressionNode)new EgM(TwoPartConcatProxy.B<string, string>("@", parameterName, '\u00B8', 168)));
				}

				this.usedNames.T.Add(parameterName);
				Object parameter;
				// The type code comes from the literal kind: 3 for kind F, 8 for kind s, and the
				// column's metadata type for kind k. Other kinds pass no type code.
				if (valueType == SqlLiteralKind.F)
				{
					parameter = new StatementParameter(parameterName, 3, (Object)((SqlLiteral)value).S(false));
				}
				else if (valueType == SqlLiteralKind.s)
				{
					parameter = new StatementParameter(parameterName, 8, (Object)(value as SqlLiteral).B(0D));
				}
				else if (valueType == SqlLiteralKind.k)
				{
					Int32 type = 16;
					// columns is local, so the table's column list is fetched for every literal of
					// kind k; a column missing from it keeps type 16.
					if ((columns as npw) == null)
					{
						String tableName = nwZ.w(dbg.E());
						columns = dbh.m((String)null, (String)null, tableName);
					}
					String columnName = d.f();
					if (((npw)columns).v(columnName))
					{
						type = ((npw)columns).jG(columnName);
					}
					if (type == 5 || type == 6)
					{
						parameter = new StatementParameter(parameterName, type, (Object)(value as SqlLiteral).N(EHa.y()));
					}
					else {
						parameter = new StatementParameter(parameterName, type, (Object)((SqlLiteral)value).T(""));
					}
				}
				else
				{
					parameter = new StatementParameter(parameterName, (value as SqlLiteral).v());
				}

				parameters.Add(parameter as StatementParameter);
				return replaced;
			}
			return base.Visit(d);
		}

		/// <summary>
		/// Counts upward from index until the name built from prefix and index is absent from
		/// names, then builds that name again.
		/// </summary>
		private static String UniqueName(String prefix, ng<string> names, int index)
		{
			while (names.Contains(ConcatProxy.K<object, object>(prefix, (object)index, 'Ú', '¥') as String))
			{
				index++;
			}
			Object name = ConcatProxy.K<object, object>(prefix, (object)index, ('\u009B'), ('ä'));
			return (name) as String;
		}
	}
}
