/*
 * Keeps all SqliteDialect behaviour, changing only pe to report System.Data.SQLite and ne to
 * create a SystemDataSqliteDialect. The nested NameEntry class only holds a name.
 */
namespace kwo170n
{
    internal sealed class SystemDataSqliteDialect : SqliteDialect
    {
        public const string SQLiteProviderName = "System.Data.SQLite";
        public SystemDataSqliteDialect()
        {
        }
        public override string pe()
        {
            object d = SQLiteProviderName;
            return (string)d;
        }
        protected internal override nij ne()
        {
            object c = new SystemDataSqliteDialect();
            return (nij)c;
        }
        internal sealed class NameEntry
        {
            internal string Name;
            internal NameEntry() { }
        }
    }
}
