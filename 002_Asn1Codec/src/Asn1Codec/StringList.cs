using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Asn1Codec
{
    /// <summary>
    /// Growable list of strings; numbers are kept as their decimal text.
    /// </summary>
    public partial class StringList
    {
        private readonly List<string> items = new List<string>();

        public int v() { return this.items.Count; }
        public int Count() { return this.items.Count; }
        public int GetCount() { return this.items.Count; }

        public void P(string value) { this.items.Add(value); }
        public void Add(string value) { this.items.Add(value); }
        public void Q(int value) { this.items.Add(value.ToString(CultureInfo.InvariantCulture)); }

        public string J(int index) { return this.items[index]; }
        public string Get(int index) { return this.items[index]; }
        public string GetAt(int index) { return this.items[index]; }
        public string GetItem(int index) { return this.items[index]; }
        public string PeekItem(int index) { return this.items[index]; }
        public int w(int index) { return int.Parse(this.items[index], CultureInfo.InvariantCulture); }
        public int GetInt(int index) { return this.w(index); }
        /// <summary>The length of the item at index.</summary>
        public int o(int index) { return this.items[index].Length; }

        public void a(int index) { this.items.RemoveAt(index); }
        public void B(int index, string value) { this.items[index] = value; }
        public void Assign(int index, int value) { this.items[index] = value.ToString(CultureInfo.InvariantCulture); }

        public int M(string value) { return this.items.IndexOf(value); }
        public int IndexOf(string value) { return this.items.IndexOf(value); }
        public int Find(string value) { return this.items.IndexOf(value); }

        public void B() { this.items.Clear(); }
        public void Clear() { this.items.Clear(); }

        /// <summary>Cuts the list to count items, or fills it up to count with empty strings.</summary>
        public void T(int count)
        {
            if (count < this.items.Count)
            {
                this.items.RemoveRange(count, this.items.Count - count);
            }
            while (this.items.Count < count)
            {
                this.items.Add("");
            }
        }
        public void Resize(int count) { this.T(count); }
    }
}
