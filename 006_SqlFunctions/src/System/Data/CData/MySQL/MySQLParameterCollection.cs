using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using SqlFunctions;

namespace System.Data.CData.MySQL {
    /// <summary>
    /// The parameters of a MySQLCommand, found by position or by name; names match without regard
    /// to case and to a leading '@'.
    /// </summary>
    public class MySQLParameterCollection : ParameterCollectionBase {
        private List<MySQLParameter> items = new List<MySQLParameter>();
        private object syncRoot = new object();

        public MySQLParameter Add(MySQLParameter parameter) {
            if (parameter == null)
                throw new ArgumentNullException("parameter");
            items.Add(parameter);
            return parameter;
        }

        public MySQLParameter Add(string parameterName, object value) {
            return Add(new MySQLParameter(parameterName, value));
        }

        public new MySQLParameter this[int index] {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public new MySQLParameter this[string parameterName] {
            get { return items[IndexOfExisting(parameterName)]; }
            set { items[IndexOfExisting(parameterName)] = value; }
        }

        public override int Add(object value) {
            Add((MySQLParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values) {
            foreach (object value in values)
                Add((MySQLParameter)value);
        }

        public override void Clear() {
            items.Clear();
        }

        public override bool Contains(object value) {
            return items.Contains(value as MySQLParameter);
        }

        public override bool Contains(string value) {
            return IndexOf(value) > -1;
        }

        public override void CopyTo(Array array, int index) {
            ((ICollection)items).CopyTo(array, index);
        }

        public override int Count {
            get { return items.Count; }
        }

        public override IEnumerator GetEnumerator() {
            return items.GetEnumerator();
        }

        public override int IndexOf(object value) {
            return items.IndexOf(value as MySQLParameter);
        }

        public override int IndexOf(string parameterName) {
            string name = Bare(parameterName);
            for (int i = 0; i < items.Count; i++) {
                if (string.Equals(Bare(items[i].ParameterName), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public override void Insert(int index, object value) {
            items.Insert(index, (MySQLParameter)value);
        }

        public override bool IsFixedSize {
            get { return false; }
        }

        public override bool IsReadOnly {
            get { return false; }
        }

        public override bool IsSynchronized {
            get { return false; }
        }

        public override void Remove(object value) {
            items.Remove(value as MySQLParameter);
        }

        public override void RemoveAt(int index) {
            items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName) {
            items.RemoveAt(IndexOfExisting(parameterName));
        }

        public override object SyncRoot {
            get { return syncRoot; }
        }

        protected override DbParameter GetParameter(int index) {
            return items[index];
        }

        protected override DbParameter GetParameter(string parameterName) {
            return items[IndexOfExisting(parameterName)];
        }

        protected override void SetParameter(int index, DbParameter value) {
            items[index] = (MySQLParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value) {
            items[IndexOfExisting(parameterName)] = (MySQLParameter)value;
        }

        private int IndexOfExisting(string parameterName) {
            int index = IndexOf(parameterName);
            if (index < 0)
                throw new IndexOutOfRangeException(string.Format("The parameter '{0}' could not be found.", parameterName));
            return index;
        }

        private static string Bare(string name) {
            if (name != null && name.StartsWith("@"))
                return name.Substring(1);
            return name;
        }
    }
}
