/*
 * Gives the nij base an Access-style answer through OLE DB: fixed type names, bracket quoting,
 * flag values and a provider name. Most members return constants. ce chooses between a sized
 * VARCHAR and LONGTEXT, cl screens DateTime values before they are used, and Wp hands paging to
 * niw.P along with this dialect's nA() and pI(). ne returns a new AccessDialect. The nested
 * Binding and FieldEntry classes only hold fields.
 */
using System;
using System.Data;
namespace kwo170n
{
    internal class AccessDialect : nij
    {
        public const string AceProviderName = "Microsoft.ACE.OLEDB.12.0";
        public override string pt()
        {
            object d = "DOUBLE";
            return (string)d;
        }
        public override string po()
        {
            object d = "DATE";
            return (string)d;
        }
        public override string pG()
        {
            object d = "DATETIME";
            return (string)d;
        }
        /// <summary>
        /// Both arguments are ignored and CURRENCY is returned for every call, so any requested
        /// length or scale is dropped.
        /// </summary>
        public override string cx(int length, int scale)
        {
            object d = "CURRENCY";
            return d as string;
        }
        protected internal override int pp()
        {
            int c = 31;
            return c;
        }
        public override string pU()
        {
            object d = "DOUBLE";
            return (string)d;
        }
        public override string pk()
        {
            object d = "LONG";
            return d as string;
        }
        public override string pR()
        {
            object d = "LONG";
            return (string)d;
        }
        public override string pY()
        {
            object d = "BIT";
            return d as string;
        }
        public override string pd()
        {
            object d = "LONGTEXT";
            return d as string;
        }
        /// <summary>
        /// LONGTEXT is chosen only when a is false and b exceeds 255. In every other case b goes
        /// between VARCHAR( and ). For example, (false, 300) gives LONGTEXT, while (false, 100)
        /// gives VARCHAR(100) and (true, 1000) gives VARCHAR(1000).
        /// </summary>
        public override string ce(bool a, int b)
        {
            object c;
            bool e = a || !(b > 255);
            if (!e)
            {
                c = "LONGTEXT";
            }
            else
            {
                c = StringConcatProxy.K<object,object,object>("VARCHAR(", (object)b, ")", '\u0360', 816);
            }
            return (string)c;
        }
        public override string pq()
        {
            object d = "DATETIME";
            return d as string;
        }
        public override string pe()
        {
            object d = "System.Data.OleDb";
            return d as string;
        }
        public override string pc()
        {
            // Pattern that wraps a name in square brackets, so Orders becomes [Orders].
            object d = "[{0}]";
            return (string)d;
        }
        protected internal override nij ne()
        {
            object next = new AccessDialect();
            return (nij)next;
        }
        /// <summary>
        /// Non-DateTime values come back unchanged, and so does a DateTime whose Fdd.L result is
        /// 1753 or more. Below that threshold, the result depends on w(): if w() returns true the
        /// value becomes null, otherwise an exception from ProviderMessages.T is thrown that
        /// carries the value formatted by nXk.Y.
        /// </summary>
        public override object cl(object value, DbType type)
        {
            object obj;
            bool v10 = !(value is DateTime);
            if (!v10)
            {
                DateTime date = (DateTime)value;
                v10 = Fdd.L(ref date, 599, 595) >= 1753;
                if (!v10)
                {
                    v10 = !w();
                    if (!v10)
                    {
                        obj = null;
                        return obj;
                    }
                    string methodName = "SQLException";
                    string msg = "Value [{0}] does not fall within the expected range,";
                    object[] d30 = new object[1];
                    d30[0] = nXk.Y<object>(value, 27, 'V');
                    throw ProviderMessages.T(methodName, msg, d30);
                }
            }
            obj = value;
            return obj;
        }
        public override bool pj()
        {
            bool c = false;
            return c;
        }
        public override bool pb()
        {
            bool c = true;
            return c;
        }
        public override bool ps()
        {
            bool c = false;
            return c;
        }
        /// <summary>
        /// Always throws the exception built by nvB.w(404) and never returns a string.
        /// </summary>
        public override string cc(string c, string e)
        {
            throw nvB.w(404);
        }
        /// <summary>
        /// Paging is delegated entirely to niw.P, passed this dialect's nA() and pI().
        /// </summary>
        public override string Wp(EFX selectStmt)
        {
            object d = niw.P(selectStmt, nA(), pI());
            return (string)d;
        }
        public AccessDialect()
        {
        }
        internal sealed class Binding
        {
            internal p Parent;
            internal Tg Target;
            internal Binding() { }
        }
        internal sealed class FieldEntry
        {
            internal string Name;
            internal int Size;
            internal string TypeName;
            internal string Caption;
            internal string Key;
            internal FieldEntry() { }
        }
    }
}
