/*
 * Turns a flat string array into property records, one Binding per row with one field per name.
 * The records are kept in a searchable list keyed by each record's Name field and ordered by
 * Category, then Name.
 */
namespace SqlFunctions {
    internal class ConnectionPropertyCollection : SearchableList<Binding> {
        public ConnectionPropertyCollection(string[] values) : this(values, KnownPropertyNames) {
        }
        /// <summary>
        /// The base gets an empty array, then items is replaced with a fresh list that Populate
        /// adds rows to.
        /// </summary>
        protected internal ConnectionPropertyCollection(string[] values, string[] names) : base(new Binding[0]) {
            items = new ExpressionList<Binding>();
            Populate(values, names);
        }
        public void Populate(string[] values, string[] names) {
            if (names == null || values == null || names.Length == 0 || values.Length == 0) {
                return;
            }
            // Values are read row by row, names.Length per row, and integer division drops a
            // partial last row. For example, 25 values with the ten KnownPropertyNames give two
            // rows, and the last five values are ignored.
            int rowCount = values.Length / names.Length;
            for (int row = 0; row < rowCount; row++) {
                Asn1Codec.FeedElement item = new Asn1Codec.FeedElement();
                Binding record = new Asn1Codec.AttributeItem(item);
                record.SetOpen(true);
                Binding property = record;
                for (int column = 0; column < names.Length; column++) {
                    // A field that raises NamedException stays unset, and the record is still
                    // added.
                    try {
                        property.SetStringField(names[column], values[row * names.Length + column]);
                    } catch (NamedException) {
                    }
                }
                items.Add(property);
            }
        }
        /// <summary>
        /// Compares Category first, and Name only when the Categories tie. A NamedException while
        /// reading a field ends the loop and returns the last result, which is 0 if Category could
        /// not be read.
        /// </summary>
        public override int Compare(Binding first, Binding second) {
            if (first == null || second == null) {
                return 0;
            }
            string[] fields = new string[] { "Category", "Name" };
            int result = 0;
            try {
                for (int index = 0; index < fields.Length; index++) {
                    string firstValue = first.GetString(fields[index]);
                    string secondValue = second.GetString(fields[index]);
                    result = firstValue.CompareTo(secondValue);
                    if (result != 0) {
                        break;
                    }
                }
            } catch (NamedException) {
            }
            return result;
        }
        /// <summary>
        /// A record with no readable Name field gets an empty key.
        /// </summary>
        protected internal override string GetKey(Binding property) {
            try {
                return property.GetString("Name");
            } catch (NamedException) {
                return "";
            }
        }
        protected internal override void ThrowIndexOutOfRange(int index) {
            throw new NamedException("SqlException", ErrorFactory.f("Invalid porperty index [{0}].", new object[] { index }));
        }
        protected internal override void ThrowKeyNotFound(string name) {
            throw new NamedException("SqlException", ErrorFactory.f("Invalid property name '{0}'.", new object[] { name }));
        }
        public static string[] KnownPropertyNames = new string[]{"Name", "ShortDescription", "Type", "Values", "Default", "Category", "Required", "Value", "IsSessionProperty", "PropertyName"};
    }
}
