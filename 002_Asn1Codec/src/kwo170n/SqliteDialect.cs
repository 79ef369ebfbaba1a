/*
 * Answers the nij base for SQLite. It supplies type names, bracket quoting and value conversion:
 * WW declares booleans as Int32, and cl turns them into 1 or 0. Wp runs BuildSelect, which
 * rewrites the statement before producing SQL through an nTw: DATEPART calls become strftime, a
 * single INTEGER column carrying a d clause becomes PRIMARY KEY AUTOINCREMENT, and
 * LiteralConverter re-types literals using this dialect's own WW and cl. BuildRename is static and
 * is also used by OracleDialect.
 */
using System;
using System.Data;
namespace kwo170n
{
    internal class SqliteDialect : nij
    {
        public const string ProviderName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
        internal string Label;

        public SqliteDialect()
        {
        }

        public override string pe()
        {
            object d = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
            return (string)d;
        }

        public override njv pI()
        {
            object d = Formatter;
            return (njv)d;
        }

        /// <summary>
        /// Only DbType.Boolean is remapped, to Int32. Every other type passes through unchanged.
        /// </summary>
        public override DbType WW(DbType type)
        {
            DbType fdt;
            DbType v11 = type;
            switch (v11)
            {
                case DbType.Boolean:
                    {
                        fdt = DbType.Int32;
                        break;
                    }
                default:
                    {
                        fdt = type;
                        break;
                    }
            }
            return fdt;
        }

        /// <summary>
        /// A null value stays null whatever the type. Time values are returned as nXk.Y produces
        /// them, without reaching base.cl. A bool declared as Boolean becomes 1 or 0 before the
        /// base conversion. Every other value goes straight to base.cl.
        /// </summary>
        public override object cl(object value, DbType type)
        {
            object obj;
            bool v11 = (value == null);
            if (v11)
            {
                obj = null;
            }
            else
            {
                v11 = (type == DbType.Time);
                if (v11)
                {
                    obj = nXk.Y<object>(value, 684, '\u02E1');
                }
                else
                {
                    v11 = ((type == DbType.Boolean) && (value is bool));
                    if (v11)
                    {
                        value = ((bool)value ? 1 : 0);
                    }
                    obj = base.cl(value, type);
                }
            }
            return obj;
        }

        public override string pq()
        {
            object d = "datetime";
            return d as string;
        }

        public override string po()
        {
            object d = "date";
            return d as string;
        }

        public override string pG()
        {
            object d = "datetime";
            return d as string;
        }

        public override string pU()
        {
            object d = "double";
            return d as string;
        }

        public override bool pM()
        {
            return false;
        }

        /// <summary>
        /// Length and scale are ignored, and decimal is returned for every call.
        /// </summary>
        public override string cx(int length, int scale)
        {
            object d = "decimal";
            return d as string;
        }

        protected internal override int pp()
        {
            int c = 31;
            return c;
        }

        public override string pt()
        {
            object d = "bigint";
            return (string)d;
        }

        public override string pk()
        {
            object d = "integer";
            return d as string;
        }

        public override string pR()
        {
            object d = "tinyint";
            return d as string;
        }

        public override string pY()
        {
            object d = "tinyint";
            return d as string;
        }

        public override string pd()
        {
            object d = "TEXT";
            return (string)d;
        }

        /// <summary>
        /// Unlike the other dialects there is no size cutoff and a is ignored, so (false, 10000)
        /// still gives nvarchar(10000).
        /// </summary>
        public override string ce(bool a, int b)
        {
            object c = StringConcatProxy.K<object,object,object>("nvarchar(", (object)b, ")", '\u0176', 294);
            return c as string;
        }

        public override string pc()
        {
            object d = "[{0}]";
            return (string)d;
        }

        protected internal override nij ne()
        {
            object next = new SqliteDialect();
            return (nij)next;
        }

        /// <summary>
        /// selectStmt is changed in place: column declarations are edited, and LiteralConverter
        /// runs over the statement. Converted calls are collected into v before that, and are
        /// handed to the nTw through xL only after the second S call. With convertColumns false,
        /// the list reached through selectStmt.a() is never rewritten.
        /// </summary>
        protected internal string BuildSelect(EFX selectStmt, bool convertColumns)
        {
            object m = nTw.m(pI());
            (m as nTw).xw(nA());
            (m as nTw).S(selectStmt.Q());
            object v = null;
            bool tf7 = ((selectStmt.a() != null) && (convertColumns == true));
            if (tf7)
            {
                v = new CloneableList<ERj>();
                // Calls that are EFR are passed through ConvertFunction, and every other item is
                // added as it is, so the list keeps its original order and length.
                CloneableListEnumerator<ERj> items = (CloneableListEnumerator<ERj>)selectStmt.a().nt().g();
                try
                {
                    while (items.MoveNext())
                    {
                        SqlExpressionNode item = items.i;
                        if ((object)item is EFR)
                        {
                            (v as CloneableList<ERj>).Add(ConvertFunction((EFR)(object)item));
                        }
                        else
                        {
                            (v as CloneableList<ERj>).Add((ERj)(object)item);
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
            tf7 = (selectStmt.E() != null);
            if (tf7)
            {
                ColumnDeclaration pkata = null;
                int pkpos = 0;
                CloneableListEnumerator<ColumnDeclaration> columns = (CloneableListEnumerator<ColumnDeclaration>)selectStmt.E().B().g();
                try
                {
                    while (columns.MoveNext())
                    {
                        ColumnDeclaration set = (object)columns.i as ColumnDeclaration;
                        // A column with a d value is accepted only if H is set, it is the first
                        // such column, and Ek.p matches its p against INTEGER. Otherwise
                        // nvB.w(406), 407 or 408 is thrown.
                        if (set.d != null && aR.h<string>(set.d, '\u03BD', '\u03D8') > 0)
                        {
                            if (set.H == false)
                            {
                                throw nvB.w(406);
                            }
                            if (pkata != null)
                            {
                                throw nvB.w(407);
                            }
                            if (!Ek.p((object)set.p as string, "INTEGER"))
                            {
                                throw nvB.w(408);
                            }
                            pkata = set;
                        }
                        // pkpos counts every column with H set, including the one chosen above.
                        if (set.H)
                        {
                            pkpos++;
                        }
                    }
                }
                finally
                {
                    if (columns != null)
                    {
                        ((IDisposable)columns).Dispose();
                    }
                }
                // When such a column exists alongside any other H column, nvB.w(409) is thrown.
                // Otherwise H is cleared and d holds the AUTOINCREMENT clause.
                if (pkata != null)
                {
                    if (pkpos > 1)
                    {
                        throw nvB.w(409);
                    }
                    pkata.H = false;
                    pkata.d = "PRIMARY KEY AUTOINCREMENT";
                }
            }
            object nao = new LiteralConverter(this);
            (nao as LiteralConverter).O(selectStmt);
            (m as nTw).S(selectStmt.Q());
            tf7 = (v != null);
            if (tf7)
            {
                (m as nTw).xL(v as CloneableList<ERj>);
            }
            object token = (m as nTw).L();
            return (string)token;
        }

        public override string Wp(EFX selectStmt)
        {
            object d = BuildSelect(selectStmt, true);
            return (string)d;
        }

        /// <summary>
        /// Only calls whose name, read through ResultColumn.F on call.f(), equals DATEPART are
        /// rewritten. All other calls come back as the same object.
        /// </summary>
        private EFR ConvertFunction(EFR call)
        {
            object d;
            bool v16 = StringEqualsProxy.Q<string,string>(ResultColumn.F<string>(call.f(), 364, '\u0151'), "DATEPART", 227, 217);
            if (v16)
            {
                d = ToStrftime(call);
            }
            else
            {
                d = call;
            }
            return (EFR)d;
        }

        /// <summary>
        /// DATEPART(month, created) becomes strftime('%m', created), and call.P() is kept on the
        /// new node. The first argument is turned into text by nXk.Y and then
        /// Http2ConnectionState.T before it is compared with the aliases.
        /// </summary>
        private EFR ToStrftime(EFR call)
        {
            // A call without exactly two arguments cannot be mapped, so it is returned untouched.
            if (call.K().v() != 2)
            {
                return call;
            }

            object partValue = Http2ConnectionState.T<string>(nXk.Y<object>(call.K().u(0), 351, '\u0112'), 685, '\u028A');
            string partType = partValue as string;
            ICopyable argument = call.K().u(1);
            string format = "";
            if (StringEqualsProxy.Q<string,string>(partType, "year", 48, 10) || StringEqualsProxy.Q<string,string>(partType, "yy", 903, 957) || StringEqualsProxy.Q<string,string>(partType, "yyyy", 588, 630))
            {
                format = "%Y";
            }
            else if (StringEqualsProxy.Q<string,string>(partType, "month", 240, 202) || StringEqualsProxy.Q<string,string>(partType, "mm", 778, 816) || StringEqualsProxy.Q<string,string>(partType, "m", 270, 308))
            {
                format = "%m";
            }
            else if (StringEqualsProxy.Q<string,string>(partType, "day", 181, 143) || StringEqualsProxy.Q<string,string>(partType, "dd", 487, 477) || StringEqualsProxy.Q<string,string>(partType, "d", 576, 634))
            {
                format = "%d";
            }
            else if (StringEqualsProxy.Q<string,string>(partType, "hour", 1014, 972) || StringEqualsProxy.Q<string,string>(partType, "hh", 608, 602))
            {
                format = "%H";
            }
            else if (StringEqualsProxy.Q<string,string>(partType, "minute", 797, 807) || StringEqualsProxy.Q<string,string>(partType, "mi", 450, 504) || StringEqualsProxy.Q<string,string>(partType, "n", 345, 355))
            {
                format = "%M";
            }
            else if (StringEqualsProxy.Q<string,string>(partType, "second", 961, 1019) || StringEqualsProxy.Q<string,string>(partType, "ss", 117, 79) || StringEqualsProxy.Q<string,string>(partType, "s", 286, 292))
            {
                format = "%S";
            }
            else if (StringEqualsProxy.Q<string,string>(partType, "week", 2, 56) || StringEqualsProxy.Q<string,string>(partType, "wk", 794, 800) || StringEqualsProxy.Q<string,string>(partType, "ww", 229, 223))
            {
                format = "%W";
            }
            else if (partType.Equals("weekday") || partType.Equals("dw"))
            {
                format = "%w";
            }
            // An unrecognised part name leaves the original DATEPART call in place.
            if (format.Equals(""))
            {
                return call;
            }

            // Format first and expression second, matching the argument order of strftime(format,
            // time).
            object d = new CloneableList<SqlExpressionNode>();
            (d as CloneableList<SqlExpressionNode>).Add(new EgM(SqlLiteralKind.k, format));
            (d as CloneableList<SqlExpressionNode>).Add((object)argument as SqlExpressionNode);
            object next167 = new EFR("strftime", call.P(), d as CloneableList<SqlExpressionNode>);
            return (EFR)next167;
        }

        public override bool pj()
        {
            return true;
        }

        public override bool pb()
        {
            return false;
        }

        public override bool ps()
        {
            return true;
        }

        public override bool pF()
        {
            return false;
        }

        public override bool ph()
        {
            return true;
        }

        public override string cc(string c, string e)
        {
            object d = BuildRename(c, e);
            return d as string;
        }

        /// <summary>
        /// Names are appended as given, producing ALTER TABLE a RENAME TO b. OracleDialect.cc
        /// shares this builder.
        /// </summary>
        internal static string BuildRename(string tableName, string newName)
        {
            object d = new EF();
            (d as EF).l("ALTER TABLE ");
            (d as EF).l(tableName);
            (d as EF).l(" RENAME TO ");
            (d as EF).l(newName);
            object lex999 = (nXk.Y<object>(d as EF, 673, '\u02EC'));
            return (string)lex999;
        }

        /// <summary>
        /// A name that jd rejects and that contains [ or ] cannot sit inside bracket quoting. Its
        /// double quotes are doubled and it is wrapped in double quotes instead, so a]b becomes
        /// "a]b". All other names use the [{0}] pattern, so Orders becomes [Orders].
        /// </summary>
        public override string Wn(string identifier)
        {
            object d;
            bool v22 = ((StringTools.jd(identifier) != true));
            if (v22)
            {
                v22 = !(StringIndexOfProxy.V<string>(identifier, '[', '\u0189', 452) == -1 && StringIndexOfProxy.V<string>(identifier, ']', '\u029A', 727) == -1);
                if (v22)
                {
                    identifier = StringTools.Kx(identifier,"\"","\"\"");
                    object lex105 = RvB.J<string,string,string>("\"", identifier, "\"", '\u02C3', 757);
                    return (string)lex105;
                }
            }
            d = string.Format(pc(), identifier);
            return (string)d;
        }

        /// <summary>
        /// Private and static, so every SqliteDialect instance returns the same nuL from pI.
        /// </summary>
        private static njv Formatter = new nuL();

        /// <summary>
        /// Walks a statement and replaces some literals. For an EgM where np() is true and f() is
        /// false, the literal's kind is mapped through nLj.vA and then the dialect's WW. When the
        /// mapped type equals nLj.vA(11) and literal.Q() is 3, a new literal is built with the
        /// mapped kind and a value passed through the dialect's cl. Every other node goes to
        /// base.Visit.
        /// </summary>
        internal sealed class LiteralConverter : nvg
        {
            private FHH.t Scope = new FHH.t();

            public LiteralConverter(SqliteDialect c)
            {
                // The dialect is kept in Scope.x so that Visit uses this instance's WW and cl,
                // including any overrides from a subclass.
                LiteralConverter o = this; object m = c; o.Scope.x = (m as SqliteDialect);
            }

            protected override SqlExpressionNode Visit(SqlExpressionNode A_0)
            {
                bool v24 = ((A_0 is EgM) == true);
                if (v24)
                {
                    EgM m = (EgM)(object)A_0;
                    v24 = ((m.np() == true) && (m.f() == false));
                    if (v24)
                    {
                        object v = null;
                        SqlLiteral literal = (object)m.nn() as SqlLiteral;
                        DbType c26 = this.Scope.x.WW(nLj.vA(literal.Q()));
                        v24 = ((c26 == nLj.vA(11)) && (literal.Q() == 3));
                        if (v24)
                        {
                            v = literal.S(false);
                            object cl971 = this.Scope.x.cl(v, nLj.vA(literal.Q()));
                            object d = new EgM(new SqlLiteral((int)c26, cl971, (string)null));
                            return (SqlExpressionNode)d;
                        }
                    }
                }
                object next = base.Visit(A_0);
                return (SqlExpressionNode)next;
            }
        }
    }
}
