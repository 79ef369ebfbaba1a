/*
 * Property-grid converter that lists connection string properties in a fixed order. The first
 * listed properties are the connection ones, for example Server, Port, User and Password. It
 * leaves the order alone when the hosting grid is already sorted alphabetically.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace System.Data.CData.MySQL {
    public class MySQLConnectionStringBuilderPropertySorter : ExpandableObjectConverter {

        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes) {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);

            // Looks up the editor service and treats it as a Control. If that control's parent is
            // a PropertyGrid in alphabetical mode, the grid's own sort is kept.
            Control ctlContext = context.GetService(typeof(IWindowsFormsEditorService)) as Control;
            if (ctlContext != null && ctlContext.Parent is PropertyGrid && ((PropertyGrid)ctlContext.Parent).PropertySort == PropertySort.Alphabetical) {
                return pdc; // do not sort alphabetically twice
            }

            // Names in this list come first, in the listed order. Any properties not listed
            // follow, sorted by name, and names that match no property are ignored.
            return pdc.Sort(new string[]{
                "Server",
                "Port",
                "User",
                "Password",
                "IntegratedSecurity",
                "Database",
                "Offline",
                "Logfile",
                "MaxLogFileSize",
                "Verbosity",
                "Other",
                "PoolIdleTimeout",
                "PoolMaxSize",
                "PoolWaitTime",
                "QueryPassthrough",
                "Readonly",
                "RTK",
                "Timeout",
                "UseConnectionPooling",
                "ZeroDatesToNull",
                "Location",
                "Tables",
                "Views",
            });
        }
    }
}
