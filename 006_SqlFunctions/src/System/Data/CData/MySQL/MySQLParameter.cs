using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

using SqlFunctions;

namespace System.Data.CData.MySQL {
    /// <summary>
    /// A parameter of a MySQLCommand. The name may carry a leading '@'; the statement matches it
    /// without one (GetTargetIdentifier). Setting a value infers the DbType unless one was set.
    /// </summary>
    public class MySQLParameter : DataParameterBase, ICloneable {

        public MySQLParameter() {
            ResetDbType();
        }

        public MySQLParameter(string parameterName, DbType dbType) : this() {
            this.ParameterName = parameterName;
            this.DbType = dbType;
        }

        public MySQLParameter(string parameterName, object value) : this() {
            this.ParameterName = parameterName;
            this.Value = value;
        }

        public override DbType DbType {
            get { return GetDbType(); }
            set { SetDbType(value); }
        }

        public override ParameterDirection Direction {
            get { return GetDirection(); }
            set { SetDirection(value); }
        }

        public override bool IsNullable {
            get { return GetNullable(); }
            set { SetNullable(value); }
        }

        public override string ParameterName {
            get { return GetParameterName(); }
            set { SetParameterName(value); }
        }

        public override int Size {
            get { return GetSize(); }
            set { SetSize(value); }
        }

        public override string SourceColumn {
            get { return GetSourceColumn(); }
            set { SetSourceColumn(value); }
        }

        public override bool SourceColumnNullMapping {
            get { return GetSourceNullMapping(); }
            set { SetSourceNullMapping(value); }
        }

        public override DataRowVersion SourceVersion {
            get { return GetSourceVersion(); }
            set { SetSourceVersion(value); }
        }

        [TypeConverter(typeof(StringConverter))]
        public override object Value {
            get { return GetParameterValue(); }
            set { AssignValue(value); }
        }

        /// <summary>
        /// The name the statement knows the parameter by: the parameter name without its '@'.
        /// </summary>
        internal string GetTargetIdentifier() {
            return GetBareParameterName();
        }

        public object Clone() {
            MySQLParameter copy = (MySQLParameter)MemberwiseClone();
            return copy;
        }

        public override string ToString() {
            return ParameterName;
        }
    }
}
