
/*
 * Builds and parses ALTER TABLE action text and column definitions by overriding the njv members.
 * UY renders an add, alter, drop or rename action, using Ut for a full column definition. UR reads
 * the same four forms from the EgS source, using Uk for a column definition. Anything not matched
 * here is handed to the njv base. Both directions style names through the shared identifierStyle,
 * and both read types against the shared dataTypeNames list.
 */
namespace kwo170n
{
	internal class DB2Dialect : njv
	{
		/// <summary>
		/// Appends a leading space and the styled table name only when b.yG() passes.
		/// </summary>
		public override string Uc(StatementTable b)
		{
			object obj = new EF();
			bool flag = b.yG();
			if (flag)
			{
				((EF)obj).l(" ");
				((EF)obj).l(DB2Dialect.identifierStyle.r(b.N()));
			}
			string result = nXk.Y<object>((EF)obj, 754, 'ʿ');
			return result;
		}

		public override string UI(Egd b)
		{
			string result;
			bool flag = b.i;
			if (flag)
			{
				result = b.G;
			}
			else
			{
				result = StringTools.Kr(b.G);
			}
			return result;
		}

		/// <summary>
		/// Only AlterTableActionClause instances of kind y, u, B or E are rendered here; everything
		/// else goes to base.UY. The y, u and B kinds need exactly one column in K(), or a ua is
		/// thrown. For an add of column C with type text T, the result is " ADD" followed by Ut's "
		/// C T", and an alter gives " ALTER C SET DATA TYPE T".
		/// </summary>
		public override string UY(AlterTableClause b)
		{
			bool flag = b is AlterTableActionClause;
			string result;
			if (flag)
			{
				object obj = (AlterTableActionClause)b;
				object obj2 = ((AlterTableActionClause)obj).K();
				AlterTableActionKind obj3 = ((AlterTableActionClause)obj).S();
				flag = (obj3 == AlterTableActionKind.y);
				if (flag)
				{
					flag = (((CloneableList<ColumnDeclaration>)obj2).v() != 1);
					if (flag)
					{
						throw new ua("DB2Dialect", "Add column action must have one column definition.");
					}
					object obj4 = new EF();
					((EF)obj4).l(" ADD");
					((EF)obj4).l(this.Ut(((CloneableList<ColumnDeclaration>)obj2).u(0)));
					result = nXk.Y<object>((EF)obj4, 323, 'Ď');
				}
				else
				{
					flag = (obj3 == AlterTableActionKind.u);
					if (flag)
					{
						flag = ((CloneableList<ColumnDeclaration>)obj2).v() != 1;
						if (flag)
						{
							throw new ua("DB2Dialect", "Alter column action must have one column definition.");
						}
						object obj5 = new EF();
						((EF)obj5).l(" ALTER");
						object obj6 = ((CloneableList<ColumnDeclaration>)obj2).u(0);
						((EF)obj5).l(" ").l(DB2Dialect.identifierStyle.r(Edg.P(((ColumnDeclaration)obj6).R, DB2Dialect.identifierStyle)));
						((EF)obj5).l(" SET DATA TYPE ").l(nTB.L(((ColumnDeclaration)obj6).p, ((ColumnDeclaration)obj6).v, ((ColumnDeclaration)obj6).n));
						result = nXk.Y<object>((EF)obj5, 548, 'ɩ');
					}
					else
					{
						flag = (obj3 == AlterTableActionKind.B);
						if (flag)
						{
							object obj7 = new EF();
							((EF)obj7).l(" DROP");
							flag = ((CloneableList<ColumnDeclaration>)obj2).v() != 1;
							if (flag)
							{
								throw new ua("DB2Dialect", "Drop column action must have one column definition.");
							}
							object obj8 = ((CloneableList<ColumnDeclaration>)obj2).u(0);
							((EF)obj7).l(" ").l(DB2Dialect.identifierStyle.r(Edg.P(((ColumnDeclaration)obj8).R, DB2Dialect.identifierStyle)));
							result = nXk.Y<object>((EF)obj7, 121, '4');
						}
						else
						{
							flag = (obj3 == AlterTableActionKind.E);
							if (flag)
							{
								// The rename kind is cast to EEu, which carries the old and new
								// names in S() and D() rather than in the column list, so no
								// column count check applies to it.
								object obj9 = (EEu)(AlterTableActionClause)obj;
								object obj10 = new EF();
								((EF)obj10).l(" RENAME COLUMN");
								((EF)obj10).l(" ").l(DB2Dialect.identifierStyle.r(Edg.P(((EEu)obj9).S().f(), DB2Dialect.identifierStyle)));
								((EF)obj10).l(" TO ").l(DB2Dialect.identifierStyle.r(Edg.P(((EEu)obj9).D().f(), DB2Dialect.identifierStyle)));
								result = nXk.Y<object>((EF)obj10, 201, '\u0084');
							}
							else
							{
								result = base.UY(b);
							}
						}
					}
				}
			}
			else
			{
				result = base.UY(b);
			}
			return result;
		}

		/// <summary>
		/// Checks the token from g against ADD, ALTER, DROP and RENAME, in that order, and builds
		/// the matching clause. Any other word goes to base.UR.
		/// </summary>
		public override AlterTableClause UR(EgS b)
		{
			object obj = b.g();
			bool flag = EwT.t<object, object>((Egd)obj, "ADD", 766, 707);
			if (flag)
			{
				object obj2 = new CloneableList<ColumnDeclaration>();
				b.S();
				((CloneableList<ColumnDeclaration>)obj2).Add(this.Uk(b));
				return new AddColumnClause((CloneableList<ColumnDeclaration>)obj2, false, false);
			}
			flag = EwT.t<object, object>((Egd)obj, "ALTER", 858, 871);
			if (flag)
			{
				object obj3 = new CloneableList<ColumnDeclaration>();
				// The position from O is taken before any S call. If SET DATA does not follow,
				// that position is passed to v before base.UR gets the clause.
				int position = b.O();
				b.S();
				obj = b.S();
				object obj4 = new ColumnDeclaration();
				((ColumnDeclaration)obj4).R = nTB.es((Egd)obj, this);
				obj = b.g();
				flag = EwT.t<object, object>((Egd)obj, "SET", 655, 690);
				if (flag)
				{
					b.S();
					obj = b.g();
					flag = EwT.t<object, object>((Egd)obj, "DATA", 385, 444);
					if (flag)
					{
						b.S();
						b.u("TYPE");
						object obj5 = nTB.ej(b, DB2Dialect.dataTypeNames);
						((ColumnDeclaration)obj4).p = ((ParsedTypeName)obj5).UG();
						// A first Ud element goes to v and a second goes to n. With fewer
						// elements, those fields keep whatever ColumnDeclaration gave them.
						bool flag2 = ((ParsedTypeName)obj5).Ud().Length >= 1;
						if (flag2)
						{
							((ColumnDeclaration)obj4).v = ((ParsedTypeName)obj5).Ud()[0];
						}
						flag2 = ((ParsedTypeName)obj5).Ud().Length >= 2;
						if (flag2)
						{
							((ColumnDeclaration)obj4).n = ((ParsedTypeName)obj5).Ud()[1];
						}
						((CloneableList<ColumnDeclaration>)obj3).Add((ColumnDeclaration)obj4);
						return new AlterColumnClause((CloneableList<ColumnDeclaration>)obj3);
					}
				}
				b.v(position);
				return base.UR(b);
			}
			flag = EwT.t<object, object>((Egd)obj, "DROP", 316, 257);
			if (flag)
			{
				object obj6 = new CloneableList<ColumnDeclaration>();
				b.S();
				obj = b.S();
				object obj7 = new ColumnDeclaration();
				((ColumnDeclaration)obj7).R = nTB.es((Egd)obj, this);
				((CloneableList<ColumnDeclaration>)obj6).Add((ColumnDeclaration)obj7);
				return new DropColumnClause((CloneableList<ColumnDeclaration>)obj6, false);
			}
			flag = EwT.t<object, object>((Egd)obj, "RENAME", 662, 683);
			if (!flag)
			{
				return base.UR(b);
			}
			b.S();
			obj = b.g();
			flag = EwT.t<object, object>((Egd)obj, "COLUMN", 386, 447);
			if (flag)
			{
				b.S();
			}
			// catalog is never assigned, so the StatementTable always gets a null catalog. With
			// fewer name parts, schema and table also stay null.
			string catalog = null;
			string schema = null;
			string table = null;
			string column = null;
			string newName = null;
			// A three-part result [S, T, C] fills schema S, table T and column C. Two parts fill
			// table and column, and one part fills column. Any other count throws ua with the
			// parts joined by commas.
			string[] array = Edd.L(b, this);
			bool flag3 = array.Length == 3;
			if (flag3)
			{
				schema = array[0];
				table = array[1];
				column = array[2];
			}
			else
			{
				bool flag4 = array.Length == 2;
				if (flag4)
				{
					table = array[0];
					column = array[1];
				}
				else
				{
					bool flag5 = array.Length == 1;
					if (!flag5)
					{
						throw new ua("DB2Dialect", TwoPartConcatProxy.B<string, string>("Invalid column name : ", StringTools.RK(",", array), '\u0347', 855));
					}
					column = array[0];
				}
			}
			b.u("TO");
			obj = b.S();
			newName = nTB.es((Egd)obj, this);
			return new EEu(new EFg(new StatementTable(catalog, schema, table), column), new EFg(newName));
		}

		/// <summary>
		/// The output starts with a space so that UY can append it directly after " ADD". A primary
		/// key column C with type text T gives " C T PRIMARY KEY NOT NULL".
		/// </summary>
		public override string Ut(ColumnDeclaration b)
		{
			object obj = new EF();
			((EF)obj).l(" ").l(DB2Dialect.identifierStyle.r(Edg.P(b.R, DB2Dialect.identifierStyle)));
			((EF)obj).l(" ").l(nTB.L(b.p, b.v, b.n));
			bool flag = b.H;
			if (flag)
			{
				((EF)obj).l(" PRIMARY KEY");
			}
			// K is the nullable flag; a primary key column is always written NOT NULL.
			flag = (!b.K || b.H);
			if (flag)
			{
				((EF)obj).l(" NOT NULL");
			}
			string result = nXk.Y<object>((EF)obj, 764, 'ʱ');
			return result;
		}

		/// <summary>
		/// Reads the name, then the type, then an optional PRIMARY KEY and an optional NOT NULL, in
		/// that order only. If NOT NULL comes before PRIMARY KEY, the PRIMARY token is left
		/// unconsumed for the caller.
		/// </summary>
		public override ColumnDeclaration Uk(EgS b)
		{
			object obj = b.S();
			object obj2 = new ColumnDeclaration();
			((ColumnDeclaration)obj2).R = this.UI((Egd)obj);
			object obj3 = nTB.ej(b, DB2Dialect.dataTypeNames);
			((ColumnDeclaration)obj2).p = ((ParsedTypeName)obj3).UG();
			bool flag = ((ParsedTypeName)obj3).Ud().Length >= 1;
			if (flag)
			{
				((ColumnDeclaration)obj2).v = ((ParsedTypeName)obj3).Ud()[0];
			}
			flag = ((ParsedTypeName)obj3).Ud().Length >= 2;
			if (flag)
			{
				((ColumnDeclaration)obj2).n = ((ParsedTypeName)obj3).Ud()[1];
			}
			obj = b.g();
			flag = EwT.t<object, object>((Egd)obj, "PRIMARY", 153, 164);
			if (flag)
			{
				b.S();
				b.u("KEY");
				((ColumnDeclaration)obj2).H = true;
			}
			obj = b.g();
			flag = EwT.t<object, object>((Egd)obj, "NOT", 989, 992);
			if (flag)
			{
				b.S();
				b.u("NULL");
				((ColumnDeclaration)obj2).K = false;
			}
			return (ColumnDeclaration)obj2;
		}

		public DB2Dialect()
		{
		}

		/// <summary>
		/// nTB.ej matches type words against dataTypeNames in both Uk and the ALTER branch of UR,
		/// so a type added here is accepted by both.
		/// </summary>
		static DB2Dialect()
		{
			DB2Dialect.identifierStyle = EEi.dov;
			DB2Dialect.dataTypeNames = new string[]
			{
				"SMALLINT",
				"INTEGER",
				"INT",
				"BIGINT",
				"DECIMAL",
				"DEC",
				"NUMERIC",
				"NUM",
				"FLOAT",
				"REAL",
				"DOUBLE",
				"DECFLOAT",
				"CHARACTER",
				"CHAR",
				"VARCHAR",
				"CHARACTER VARYING",
				"CHAR VARYING",
				"CLOB",
				"CHAR",
				"GRAPHIC",
				"VARGRAPHIC",
				"DBCLOB",
				"NCHAR",
				"NATIONAL CHAR",
				"NATIONAL CHARACTER",
				"NVARCHAR",
				"NCHAR VARYING",
				"CHARACTER",
				"NCLOB",
				"BLOB",
				"DATE",
				"TIME",
				"TIMESTAMP",
				"XML",
				"DB2SECURITYLABEL"
			};
		}

		private static EEi identifierStyle;

		private static string[] dataTypeNames;
	}
}
