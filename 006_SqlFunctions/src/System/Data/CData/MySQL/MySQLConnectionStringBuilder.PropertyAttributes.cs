/*
 * Attributes placed on connection string properties. CandidateValueAttribute carries a
 * comma-separated list of choices that the builder converter turns into a drop-down.
 * MyBrowsableAttribute carries a single integer.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Resources;
using System.Security.Permissions;

namespace System.Data.CData.MySQL {
    /// <summary>
    /// Each property may have at most one of these, and subclasses do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class CandidateValueAttribute : Attribute {
        private string _value;

        public string Value {
             get {
                return _value;
            }
        }

        public CandidateValueAttribute (string value) {
            _value = value;
        }
    }

    /// <summary>
    /// Holds a settable integer NamedInt, and allows one per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class MyBrowsableAttribute : Attribute {

        public MyBrowsableAttribute () {
        }

        private int namedInt;
        public int NamedInt {
          get 
          {
            return namedInt;
          }
          set 
          {
            namedInt = value;
          }
        }
    }
}
