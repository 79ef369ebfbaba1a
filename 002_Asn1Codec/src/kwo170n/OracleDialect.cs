/*
 * Answers the nij base for Oracle. The provider name is fixed by the constructor and returned by
 * pe. Most numeric and bit kinds map to Number, text maps to VARCHAR2 or CLOB, and dates map to
 * DATE or TIMESTAMP. Booleans are turned into integers in step: WW maps DbType.Boolean to Int32
 * and cl turns a bool into 1 or 0. BuildPagedSelect wraps a select in a rownum subquery when
 * limits are present. b emits a MERGE statement, cc reuses SqliteDialect.BuildRename, and Wn
 * escapes a name with StringTools.Kr before formatting it with pc().
 */
using System;
using System.Data;
namespace kwo170n
{
	internal class OracleDialect : nij
	{
		public const string OdpProviderName = "Oracle.DataAccess.Client";

		public const string ClientProviderName = "System.Data.OracleClient";

		/// <summary>
		/// Set only by the constructor, and returned unchanged by pe.
		/// </summary>
		private string provider;

		public OracleDialect(string providerClsId)
		{
			this.provider = providerClsId;
		}

		/// <summary>
		/// The parameterless constructor chains to the Oracle.DataAccess.Client provider name.
		/// </summary>
		public OracleDialect() : this("Oracle.DataAccess.Client")
		{
		}

		public override njv pI()
		{
            object d = Formatter;
            return (njv)d;
		}

		public override string po()
		{
			object d = "DATE";
			return d as string;
		}

		public override string pG()
		{
            object d = "TIMESTAMP";
            return (string)d;
		}

		public override string pq()
		{
            object d = "TIMESTAMP";
            return d as string;
		}

		public override string pU()
		{
            object d = "Number";
            return d as string;
		}

		protected internal override int pp()
		{
            int x = 31;
            return x;
		}

		public override string pt()
		{
            object d = "Number";
            return (string)d;
		}

		public override string pk()
		{
            object d = "Number";
            return d as string;
		}

		public override string pR()
		{
            object d = "Number";
            return (string)d;
		}

		public override string pY()
		{
            object d = "Number";
            return d as string;
		}

		public override string pd()
		{
            object d = "CLOB";
            return (string)d;
		}

		/// <summary>
		/// The cutoff is 4000: (false, 4001) gives CLOB, while (false, 4000) gives VARCHAR2(4000
		/// CHAR). The CHAR suffix makes Oracle count the length in characters rather than bytes.
		/// </summary>
		public override string ce(bool a, int b)
		{
            object c;
            bool e = a || !(b > 4000);
            if (!e)
            {
                c = "CLOB";
            }
            else
            {
                c = StringConcatProxy.K<object,object,object>("VARCHAR2(", (object)b, " CHAR)", '\u01F4', 420);
            }
            return (string)c;
		}

		/// <summary>
		/// Pattern that puts a colon before a name, so id becomes :id.
		/// </summary>
		public override string nx()
		{
			object d = ":{0}";
			return (string)d;
		}

		public override bool pV()
		{
            return true;
		}

		public override bool pj()
		{
            return false;
		}

		public override bool pb()
		{
            return false;
		}

		public override bool ps()
		{
            return false;
		}

		/// <summary>
		/// A bool is replaced by the integer 1 or 0 here and never reaches base.cl. This matches WW
		/// declaring such parameters as Int32. Every other value is left to the base.
		/// </summary>
		public override object cl(object value, DbType type)
		{
            object obj;
            bool v11 = !(value is bool);
            if (!v11)
            {
                obj = (bool)value ? 1 : 0;
            }
            else
            {
                obj = base.cl(value, type);
            }
            return obj;
		}

		/// <summary>
		/// Only DbType.Boolean is remapped, to Int32. Every other type passes through unchanged.
		/// </summary>
		public override DbType WW(DbType type)
		{
            DbType fdt;
            DbType v25 = type;
            switch (v25)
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

        protected internal override nij ne()
		{
            object c = new OracleDialect();
            return (nij)c;
		}

		/// <summary>
		/// Delegates to the static BuildPagedSelect, passing this dialect's nA() and pI().
		/// </summary>
		public override string Wp(EFX selectStmt)
		{
            object d = BuildPagedSelect(selectStmt, nA(), pI());
            return (string)d;
		}

		public override string cc(string c, string e)
		{
            object d = SqliteDialect.BuildRename(c, e);
            return d as string;
		}

		public override bool nl()
		{
            return false;
		}

		/// <summary>
		/// The SQL text comes from an nTw built from the formatter and given the parameters through
		/// xw. When selectStmt.a() is null, or when neither v() nor w() is positive, the plain qf
		/// text of Q() is returned. Otherwise the text becomes {0} in a rownum template and the row
		/// condition becomes {1}. For example, v()=10 and w()=20 give row_number &gt; 20 and
		/// row_number &lt;= 30, w() alone gives &gt; w(), and v() alone gives &lt;= v().
		/// </summary>
		internal static string BuildPagedSelect(EFX selectStmt, EEi parameters, njv formatter)
		{
            EFC limit = (EFC)(object)selectStmt.a();
            object m = nTw.m(formatter);
            (m as nTw).xw(parameters);
            if (limit != null)
            {
                object template = "SELECT * FROM ( SELECT sql.*, rownum row_number FROM ({0}) sql ) WHERE row_number {1}";
                // With both values positive, the upper bound is v()+w(), so the window covers the
                // rows after the first w() rows, up to v() of them.
                if (limit.v() > 0 && limit.w() > 0)
                {
                    object[] range = new object[4];
                    range[0] = "> ";
                    range[1] = limit.w();
                    range[2] = " and row_number <= ";
                    range[3] = limit.v() + limit.w();
                    object condition = SystemCertificateStore.B(range, '\u0314', 816);
                    template = StringTools.RO((string)template, new string[2] { (m as nTw).qf(selectStmt.Q()), (string)condition });
                    return (string)template;
                }
                if (limit.v() > 0 || limit.w() > 0)
                {
                    if (limit.w() > 0)
                    {
                        object condition = ConcatProxy.K<object,object>("> ", (object)limit.w(), 'd', '\u001B');
                        template = StringTools.RO((string)template, new string[2] { (m as nTw).qf(selectStmt.Q()), (string)condition });
                        return (string)template;
                    }
                    if (limit.v() > 0)
                    {
                        object condition = ConcatProxy.K<object,object>("<= ", (object)limit.v(), '\u030F', '\u0370');
                        template = StringTools.RO((string)template, new string[2] { (m as nTw).qf(selectStmt.Q()), (string)condition });
                    }
                    return (string)template;
                }
            }
            return (m as nTw).qf(selectStmt.Q());
        }

		public override string pe()
		{
            object d = provider;
            return (string)d;
		}

		/// <summary>
		/// Four builders are filled in one pass. d collects A.col=B.col joined by AND for columns
		/// whose index appears in locations. u collects A.col=B.col for the other columns. a
		/// collects the insert column list and b the B.col values. For columns id and name with
		/// locations {0}, the result is ON (A.id=B.id) WHEN MATCHED THEN UPDATE SET A.name=B.name,
		/// with each name passed through WF.
		/// </summary>
		public override string b(string tableName, string tempTableName, ng<string> columns, int[] locations)
		{
            object d = new EF();
            object u = new EF();
            object a = new EF();
            object b = new EF();
            for (int startIndex = 0; startIndex < columns.h(); startIndex++)
            {
                string column = columns.Get(startIndex);
                bool v6 = ((a as EF).x <= 0);
                if (v6 == false)
                {
                    (a as EF).l(",");
                }
                (a as EF).l(WF(column));
                bool isKey = false;
                // The inner loop stops at the first matching position, so a position listed twice
                // still adds its key condition only once.
                for (int p = 0; p < locations.Length; p++)
                {
                    if (locations[p] == startIndex)
                    {
                        isKey = true;
                        v6 = ((d as EF).x <= 0);
                        if (v6 == false)
                        {
                            (d as EF).l(" AND ");
                        }
                        (d as EF).l("A.").l(WF(column)).l("=B.").l(WF(column));
                        break;
                    }
                }
                if (isKey == false)
                {
                    v6 = ((u as EF).x <= 0);
                    if (v6 == false)
                    {
                        (u as EF).l(",");
                    }
                    (u as EF).l("A.").l(WF(column)).l("=B.").l(WF(column));
                }
                v6 = ((b as EF).x <= 0);
                if (v6 == false)
                {
                    (b as EF).l(",");
                }
                (b as EF).l("B.").l(WF(column));
            }
            string[] arg238 = new string[13];
            arg238[0] = "MERGE INTO ";
            arg238[1] = tableName;
            arg238[2] = " A USING ";
            arg238[3] = tempTableName;
            arg238[4] = " B ON (";
            arg238[5] = nXk.Y<object>(d as EF, 86, '\u001B');
            arg238[6] = ")";
            // When every column is a key, u is empty, so the WHEN MATCHED clause is left out
            // instead of emitting an empty SET.
            arg238[7] = (((u as EF).x > 0) ? TwoPartConcatProxy.B<string,string>(" WHEN MATCHED THEN UPDATE SET ", nXk.Y<object>(u as EF, 709, '\u0288'), '\u0353', 835) : "");
            arg238[8] = " WHEN NOT MATCHED THEN INSERT (";
            arg238[9] = nXk.Y<object>(a as EF, 802, '\u036F');
            arg238[10] = ") VALUES (";
            arg238[11] = (b as EF).ToString();
            arg238[12] = ")";
            string timeout = string.Concat(arg238);
            object res194 = (string)timeout;
            return (string)res194;
        }

        public override string nI()
        {
            object c = "9.0.0";
            return (string)c;
        }

        public override string Wn(string identifier)
        {
            bool tf35 = ((StringTools.jd(identifier) != true));
            if (tf35)
            {
                identifier = StringTools.Kr(identifier);
            }
            string format = pc();
            object next36 = FRp.T<object,string>(format, identifier, '\u021E', '\u022A');
            return (string)next36;
        }

        public override string pW()
        {
            object d = " INTEGER Primary Key";
            return (string)d;
        }

        /// <summary>
        /// Shared static instance handed out by pI, and by BuildPagedSelect through Wp.
        /// </summary>
        public static njv Formatter = new nuH();
	}
}
