using System.Data.Common;
using System.Xml.Serialization;

namespace WelviVel
{
    /// <summary>
    /// Holds one column, with its name in A and its value in e.
    /// </summary>
    internal class nBY
    {
        internal static char[] o;

		public string A;
        public string e;

        public nBY(string name, string value)
        {
            this.A = name;
            this.e = value;
        }
    }
}
