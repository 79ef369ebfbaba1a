/*
 * Turns database configuration text into small integer codes. EpZ's cM override maps a parameter
 * type name to a type code, and f maps an ADO.NET provider name to a provider code. ETk holds the
 * related string constants, including the provider names f tests and the date and time format
 * patterns. cM throws a LocalizedException for a type name that no branch accepts, while f returns
 * -1 instead of throwing.
 */
using System;

namespace kwo170n
{
    public class EpZ : Epd
    {
        /// <summary>
        /// F is an XML-like input descriptor that declares a required api setting, limited to OLEDB
        /// or ODBC, with OLEDB as the default.
        /// </summary>
        public const string F = "<input" +
                    "  name=api desc='The API to use for communicating with the database.'" +
                    " values='OLEDB, ODBC' required='true' default='OLEDB' />";


        /// <summary>
        /// Tests s against each group of type names in the written order and returns the code of
        /// the first group that accepts it. A name accepted by the datetime test yields 5 even
        /// though a later branch tests date, so reordering the branches can change results.
        /// </summary>
        protected internal override int cM(int l, string s)
        {
            if (Ek.p(s, "String")
                || Ek.p(s, "char")
                || Ek.p(s, "text")
                || Ek.p(s, "varchar")
                || Ek.p(s, "varchar2")
                || Ek.p(s, "nvarchar2"))
            {
                return 1;
            }
            else if (Ek.p(s, "integer")
                || Ek.p(s, "number")
                || Ek.p(s, "int")
                || Ek.p(s, "decimal"))
            {
                return 2;
            }
            else if (Ek.p(s, "long"))//bigint
            {
                return 14;
            }
            else if (Ek.p(s, "double")
                || Ek.p(s, "float"))
            {
                return 3;
            }
            else if (Ek.p(s, "datetime")
                || Ek.p(s, "timestamp"))
            {
                return 5;
            }
            else if (Ek.p(s, "date"))
            {
                return 8;
            }
            else if (Ek.p(s, "time"))
            {
                return 9;
            }
            else if (Ek.p(s, "refcursor"))
            {
                return 121;
            }
            else
            {
                // A name outside every group ends here, so callers get an exception rather than a
                // default code.
                throw new Asn1Codec.LocalizedException(
                    RvB.J<string, string, string>(
                        "The '", s, "' parameter type is not supported in the DbOps operations.", 'È', 254));
            }
        }
        /// <summary>
        /// Maps a provider name to a code: MySQL gives 1, SqlClient 0, either Oracle name 3, Npgsql
        /// 5 and SQLite 4.
        /// </summary>
        protected internal int f(string l)
        {
            if (StringEqualsProxy.Q<string, string>(l, "System.Data.CData.MySQL", 522, 560))
            {
                return 1;
            }
            else if (StringEqualsProxy.Q<string, string>(l, "System.Data.SqlClient", 483, 473))
            {
                return 0;
            }
            else if (StringEqualsProxy.Q<string, string>(l, "Oracle.DataAccess.Client", 18, 40)
                || StringEqualsProxy.Q<string, string>(l, "System.Data.OracleClient", 880, 842))
            {
                return 3;
            }
            else if (StringEqualsProxy.Q<string, string>(l, "Npgsql", 376, 322))
            {
                return 5;
            }
            else if (l.Equals("System.Data.SQLite"))
            {
                return 4;
            }
            // Any other name gives -1, including IBM.Data.DB2 from ETk, so callers must check for
            // it.
            return -1;
        }
    }

    /// <summary>
    /// Constants struct for DbApi.
    /// </summary>
    internal sealed class ETk
    {
        public const string n = "db";
        public const string u = "";
        public const string t = "dbblob";
        public const string d = "db";
        public const string E = "DbOps";
        public const string P = "String";
        public const string Y = "String";

        public const int m = -1;
        public const int W = 8;
        public const string k = "";
        public const string r = "yyyy-MM-dd HH':'mm':'ss.fff";
        public const string x = "yyyy-MM-dd";
        public const string I = "HH':'mm':'ss";
        public const int dzz = 0;
        public const int a = 1;
        public const int o = 2;

        /// <summary>
        /// These provider names match the strings f compares against, except w, which f does not
        /// map.
        /// </summary>
        public const string eaa = "System.Data.CData.MySQL";
        public const string F = "Oracle.DataAccess.Client";
        public const string G = "System.Data.OracleClient";
        public const string Q = "Npgsql";
        public const string eab = "System.Data.SqlClient";
        public const string h = "System.Data.SQLite";
        public const string w = "IBM.Data.DB2";
    }
}
