/*
 * Orders Binding rows and gives each a lookup key by their ColumnName string, for use by the
 * SearchableList base. Compare and GetKey read the same field, so the sort order and the search
 * key agree.
 */
using System;

namespace SqlFunctions
{
    internal class ColumnNameComparer : SearchableList<Binding>
    {
        public ColumnNameComparer(Binding[] values) : base(values)
        {
        }

        /// <summary>
        /// Two nulls, or a null and a row, compare as equal (0). A NamedException from GetString is
        /// caught, and the result reached so far is returned, which is 0 for the single ColumnName
        /// field. The strings are compared with string.CompareTo, which is culture-sensitive.
        /// </summary>
        public override int Compare(Binding c, Binding e)
        {
            if (c != null && e != null)
            {
                var g = new string[] { "ColumnName" };
                var i = 0;
                try
                {
                    for (var p = 0; p < g.Length; p++)
                    {
                        var r = c.GetString(g[p]);
                        var s = e.GetString(g[p]);
                        i = r.CompareTo(s);
                        if (i != 0) break;
                    }
                }
                catch (NamedException)
                {
                }
                return (i);
            }
            return (0);
        }

        /// <summary>
        /// A row whose ColumnName lookup throws NamedException gets the empty key.
        /// </summary>
        protected internal override string GetKey(Binding c)
        {
            try
            {
                return (c.GetString("ColumnName"));
            }
            catch (NamedException)
            {
            }
            return ("");
        }
    }
}
