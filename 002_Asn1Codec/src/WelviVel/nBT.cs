using kwo170n;
using System;
using System.Data.Common;
using System.Xml.Schema;

namespace WelviVel
{
    /// <summary>
    /// Holds table descriptions looked up by position or by table name; invalid lookups raise ua
    /// through tG and td rather than returning null.
    /// </summary>
    public class nBT : npT<TableDescription>
    {
        /// <summary>
        /// Column index that o treats specially; every other index is accepted unconditionally.
        /// </summary>
        public const int F = 1001;

        /// <summary>
        /// Initializes a new instance of the <see cref="nBT" /> class.
        /// </summary>
        public nBT(TableDescription[] tables) :
                base(tables)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="nBT" /> class.
        /// </summary>
        public nBT() :
                base(new TableDescription[0])
        {
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public TableDescription y(int index)
        {
            // The as cast yields null rather than throwing if the stored item is not an TableDescription.
            return P(index) as TableDescription;
        }

        /// <summary>
        /// Gets the item associated with the specified table name.
        /// </summary>
        public TableDescription P(string tableName)
        {
            return X(tableName) as TableDescription;
        }

        /// <summary>
        /// Gets the 'CatalogName' value at the specified index.
        /// </summary>
        public string a(int index)
        {
            return P(index).w();
        }

        /// <summary>
        /// Gets the 'CatalogName' value for the specified <see cref="TableDescription" />.
        /// </summary>
        public string L(string tableName)
        {
            return X(tableName).w() as string;
        }

        /// <summary>
        /// Gets the 'SchemaName' value at the specified index.
        /// </summary>
        public string C(int index)
        {
            return P(index).Q();
        }

        /// <summary>
        /// Gets the 'SchemaName' value for the specified <see cref="TableDescription" />.
        /// </summary>
        public string m(string tableName)
        {
            return X(tableName).Q() as string;
        }

        /// <summary>
        /// Gets the 'TableName' value at the specified index.
        /// </summary>
        public string B(int index)
        {
            return P(index).C();
        }

        /// <summary>
        /// Gets the 'TableName' value for the specified <see cref="TableDescription" />.
        /// </summary>
        public string yx(string tableName)
        {
            return X(tableName).C();
        }

        public string yy(int index)
        {
            return P(index).N();
        }

        public string yk(string tableName)
        {
            return X(tableName).N();
        }

        public string yF(int index)
        {
            return P(index).u();
        }

        public string ys(string tableName)
        {
            return X(tableName).u();
        }

        public bool yP(int index)
        {
            return P(index).a();
        }

        public bool yn(string tableName)
        {
            return X(tableName).a();
        }

        /// <summary>
        /// Find the index of a <see cref="TableDescription" /> in the 
        /// collection by its catalog, schema and table name. Returns -1 if not found.
        /// </summary>
        public int a(string catalogName, string schemaName, string tableName)
        {
            // Builds a probe that carries only the three name parts, since eo compares nothing
            // else.
            int count = y();
            TableDescription item = new TableDescription(catalogName, schemaName, tableName, null, null, null, false, null);
            for (int i = 0; i < count; i++)
            {
                // An entry that throws while being read or compared is skipped, so the search goes
                // on to the next index instead of failing.
                try
                {
                    var currentTable = y(i);

                    if (eo(item, currentTable) == 0)
                    {
                        return i;
                    }
                }
                catch (Exception)
                {

                }
            }
            // Reached for an empty collection too.
            return -1;
        }

        public override string eq(int index, string name)
        {
            return P(index).w(name) as string;
        }

        public override string eq(string tableName, string name)
        {
            return X(tableName).w(name);
        }

        public override string[] eG(int index, string name)
        {
            // The name argument is ignored; the result is the same as tq for that table.
            return P(index).E() as string[];
        }

        public override string[] tq(string tableName)
        {
            return X(tableName).E();
        }

        /// <summary>
        /// Orders by catalog, then schema, then table name, stopping at the first part that
        /// differs.
        /// </summary>
        public override int eo(TableDescription x, TableDescription y)
        {
            if (x != null && y != null)
            {
                int tCompare = i(x.w(), y.w());
                if (tCompare != 0)
                    return tCompare;
                tCompare = i(x.Q(), y.Q());
                if (tCompare != 0)
                    return tCompare;
                return i(x.C(), y.C());
            }

            // A null on either side compares as equal (0), so a null entry matches any probe in
            // the index search.
            return 0;
        }

        protected internal override string tj(TableDescription value)
        {
            return value.C();
        }

        /// <summary>
        /// Unrecognized names fall back to the table name, so this never returns null for a valid
        /// value.
        /// </summary>
        protected internal override string ed(TableDescription value, string name)
        {
            if (StringTools.Fb("CatalogName", name))
            {
                return value.w();
            }
            if (StringTools.Fb("SchemaName", name))
            {
                return value.Q();
            }
            if (StringTools.Fb("TableName", name))
            {
                return value.C();
            }
            return value.C();
        }

        /// <summary>
        /// For column F the value is accepted only when the table's a() flag is false; val and
        /// xsdType are not inspected.
        /// </summary>
        protected internal override bool o(TableDescription table, int columnIndex, string val, string xsdType)
        {

            if (columnIndex == F)
                return !table.a();
            return true;

        }

        protected internal override void tG(int index)
        {
            throw new ua("SqlException", ProviderMessages.f("Invalid table index [{0}].", new object[] { index }));
        }

        protected internal override void td(string tableName)
        {
            throw new ua("SqlException", ProviderMessages.f("Invalid table name '{0}'", new object[] { tableName }));
        }
	}
}
