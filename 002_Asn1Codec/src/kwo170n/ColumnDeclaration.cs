/*
 * Holds a column's declared properties and maps the SQL type name in p to a short type name such
 * as "int" or "string". The map is a static table that is filled on first use. w passes p to
 * MapType, which converts the name through ResultColumn.F, checks the result against the table and
 * throws a QueryException when it is missing. nY copies all nine fields into a new instance.
 */
using System.Collections;

namespace kwo170n
{
    public class ColumnDeclaration: ICopyable
    {
        public string R = "";
        public string v = "";
        public string n = null;
        public string p = "";
        public string Y = "";
        public bool K = true;
        public bool H = false;
        public bool c = false;
        public string d = "";

        public string w()
        {
            // Example: a p whose converted form is "BIGINT" gives "long". A name absent from the
            // table throws instead of returning null.
            return MapType(p) as string;
        }

        /// <summary>
        /// Shared by every instance and empty until DataTypes fills it for the first time.
        /// </summary>
        private static nn<string,string> dataTypes = new nn<string,string>();

        private static nn<string, string> DataTypes()
        {
            nn<string, string> local;
            // A table with any entries is returned as it is, so the fill below runs only while K()
            // reports zero.
            if (dataTypes.K() > 0)
            {
                local = dataTypes;
            }
            else
            {
                // The fill holds a lock on the table object itself. It adds 18 SQL names, and
                // several of them share a target. For example, TINYINT, SMALLINT, INT and INTEGER
                // all map to "int", and NUMERIC maps to "double" while DECIMAL maps to "decimal".
                lock ((local = dataTypes))
                {
                    dataTypes.t("BIT", "bool");
                    dataTypes.t("TINYINT", "int");
                    dataTypes.t("SMALLINT", "int");
                    dataTypes.t("INT", "int");
                    dataTypes.t("INTEGER", "int");
                    dataTypes.t("DOUBLE", "double");
                    dataTypes.t("BIGINT", "long");
                    dataTypes.t("FLOAT", "double");
                    dataTypes.t("DECIMAL", "decimal");
                    dataTypes.t("NUMERIC", "double");
                    dataTypes.t("DATE", "datetime");
                    dataTypes.t("TIME", "datetime");
                    dataTypes.t("TIMESTAMP", "datetime");
                    dataTypes.t("DATETIME", "datetime");
                    dataTypes.t("VARCHAR", "string");
                    dataTypes.t("TEXT", "string");
                    dataTypes.t("NVARCHAR", "string");
                    dataTypes.t("LONGTEXT", "string");
                }
                local = dataTypes;
            }
            return local;
        }

        private static string MapType(string typeName)
        {
            object localObject1 = ResultColumn.F<string>(typeName, 419, 'ƞ');
            // The check and the later lookup both use the converted name, not typeName. An unknown
            // name throws here, so it never reaches e.
            if (OrdinalKeyList.b<object, Hashtable>(DataTypes(), localObject1 as string, 912, 'Δ') == false)
            {
                throw Asn1Codec.ErrorFactory2.Y("QueryException", "The value [{0}] is not valid as a data type.",
                    new object[] { localObject1 });
            }
            return DataTypes().e((localObject1 as string));
        }

        public object nY()
        {
            // The copy holds only strings and bools, so it shares no mutable state with this
            // instance.
            ColumnDeclaration localColumn = new ColumnDeclaration() { R = R, v = v, n = n, p = this.p, Y = this.Y, K = K, H = H, c = c, d = this.d };
            return localColumn as object;
        }
    }
}
