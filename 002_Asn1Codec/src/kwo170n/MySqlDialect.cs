/*
 * Gives the nij base MySQL-style answers: lowercase type names, backtick quoting, an
 * auto-increment key clause and several flags. Beyond the constants, ce picks varchar or longtext,
 * cc builds an ALTER TABLE ... RENAME statement, b builds an INSERT ... SELECT ... ON DUPLICATE
 * KEY UPDATE statement from a temporary table, and Wn escapes backticks before quoting. pI hands
 * out one static Formatter shared by all instances.
 */
namespace kwo170n
{
    internal class MySqlDialect : nij
    {
        public const string ProviderName = "MySql.Data.MySqlClient";
        public override string pe()
        {
            object d = ProviderName;
            return (string)d;
        }
        /// <summary>
        /// Returns the static Formatter, so every MySqlDialect and MariaDbDialect instance shares
        /// the same nuv object.
        /// </summary>
        public override njv pI()
        {
            object d = Formatter;
            return (njv)d;
        }
        public override string pW()
        {
            object d = " INTEGER PRIMARY KEY AUTO_INCREMENT ";
            return (string)d;
        }
        public override string po()
        {
            object d = "date";
            return (string)d;
        }
        public override string pG()
        {
            object d = "datetime";
            return (string)d;
        }
        public override string pq()
        {
            object d = "time";
            return (string)d;
        }
        public override string pU()
        {
            object d = "double";
            return (string)d;
        }
        protected internal override int pp()
        {
            int c = 65;
            return c;
        }
        protected internal override int pn()
        {
            int c = 30;
            return c;
        }
        public override string pt()
        {
            object d = "bigint";
            return (string)d;
        }
        public override string pk()
        {
            object d = "int";
            return (string)d;
        }
        public override string pR()
        {
            object d = "tinyint";
            return (string)d;
        }
        public override string pY()
        {
            object d = "bit";
            return (string)d;
        }
        public override string pd()
        {
            object d = "longtext";
            return (string)d;
        }
        /// <summary>
        /// The cutoff is 255: (false, 256) gives longtext, while (false, 255) gives varchar(255),
        /// and a true flag always gives the varchar form.
        /// </summary>
        public override string ce(bool a, int b)
        {
            object c;
            bool e = a || !(b > 255);
            if (!e)
            {
                c = "longtext";
            }
            else
            {
                c = StringConcatProxy.K<object,object,object>("varchar(", (object)b, ")", '\u03AE', 1022);
            }
            return (string)c;
        }
        public override string pc()
        {
            object d = "`{0}`";
            return (string)d;
        }
        /// <summary>
        /// Both names are appended exactly as given, with no quoting, so the result is ALTER TABLE
        /// a RENAME b.
        /// </summary>
        public override string cc(string a, string b)
        {
            object c = new EF();
            (c as EF).l("ALTER TABLE ");
            ((EF)c).l(a);
            ((EF)c).l(" RENAME ");
            ((EF)c).l(b);
            object d = nXk.Y<object>(c as EF, 159, '\u00D2');
            return (string)d;
        }
        protected internal override nij ne()
        {
            object c = new MySqlDialect();
            return (nij)c;
        }
        public override bool pj()
        {
            bool c = true;
            return c;
        }
        public override bool pb()
        {
            bool c = false;
            return c;
        }
        public override bool ps()
        {
            bool c = true;
            return c;
        }
        /// <summary>
        /// Only the column list is read. locations is not used, because under ON DUPLICATE KEY
        /// UPDATE the target table's own keys decide which rows collide. For columns x and y the
        /// update part reads WF(x)=B.WF(x),WF(y)=B.WF(y).
        /// </summary>
        public override string b(string tableName, string tempTableName, ng<string> columns, int[] locations)
        {
            object d = new EF();
            for (int startIndex = 0; startIndex < columns.h(); startIndex++)
            {
                string column = columns.Get(startIndex);
                // A comma is written only after the builder's x is positive, which puts a
                // separator before every column except the first.
                bool tf = ((d as EF).x <= 0);
                if (tf == false)
                {
                    (d as EF).l(",");
                }
                (d as EF).l(WF(column)).l("=").l("B.").l(WF(column));
            }
            string[] arg100 = new string[6];
            arg100[0] = "INSERT INTO ";
            arg100[1] = tableName;
            arg100[2] = " SELECT * FROM ";
            arg100[3] = tempTableName;
            arg100[4] = " AS B ON DUPLICATE KEY UPDATE ";
            arg100[5] = nXk.Y<object>(d as EF, 606, '\u0213');
            object res180 = EkR.f(arg100, '\u0172', 340);
            return (string)res180;
        }
        public override string nI()
        {
            object d = "4.1.0";
            return (string)d;
        }
        /// <summary>
        /// When jd reports false and the name contains a backtick, each backtick is doubled. The
        /// name is then placed into the `{0}` pattern from pc(), so a`b is first turned into a``b.
        /// </summary>
        public override string Wn(string identifier)
        {
            bool tf = (StringTools.jd(identifier) || (StringIndexOfProxy.V<string>(identifier, '`', '\u02FF', 690) == -1));
            if (tf == false)
            {
                identifier = StringTools.Kx(identifier,"`","``");
            }
            object newHolder = pc();
            string FORMAT = newHolder as string;
            object next = FRp.T<object,string>(FORMAT, identifier, '\u01AE', '\u019A');
            return (string)next;
        }
        public MySqlDialect()
        {
        }
        /// <summary>
        /// Created once and shared by pI across all instances.
        /// </summary>
        public static njv Formatter = new nuv();
    }
}
