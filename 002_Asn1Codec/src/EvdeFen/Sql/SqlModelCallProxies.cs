using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace EvdeFen.Sql
{
    // Call-proxy helpers that other classes call on the SQL model's classes: each is the one
    // library call its callers show.

    public partial class SqlSelectStatement
    {
        // The keys pick the member, as their callers and twins show: 43 the bare name, 44 the full path.
        internal static string h<T0>(object info, char key1, int key2) {
            return (key1 ^ key2) - 43 == 0 ? ((FileSystemInfo)info).Name : ((FileSystemInfo)info).FullName;
        }

        internal static string GetFullPath<T0>(object info, char key1, int key2) {
            return (key1 ^ key2) - 43 == 0 ? ((FileSystemInfo)info).Name : ((FileSystemInfo)info).FullName;
        }

        internal static string i<T0>(object certificate, char key1, int key2) {
            return ((X509Certificate2)certificate).SerialNumber;
        }
    }

    public abstract partial class SqlModifier
    {
        internal static int w<T0, T1>(object columns, object name, int key1, int key2) {
            return ((DataColumnCollection)columns).IndexOf((string)name);
        }

        internal static IntPtr T(IntPtr address, int key1, char key2) {
            return Marshal.ReadIntPtr(address);
        }
    }

    public abstract partial class SqlXsertStatement
    {
        internal static System.Web.SessionState.HttpSessionState S<T0>(object context, int key1, char key2) {
            return ((HttpContext)context).Session;
        }
    }

    public partial class SqlExpressionList
    {
        internal static DateTime V<T0, T1>(object text, string[] formats, object provider, DateTimeStyles styles, int key1, int key2) {
            return DateTime.ParseExact((string)text, formats, (IFormatProvider)provider, styles);
        }
    }

    public partial class SqlTokenizer
    {
        internal static object F<T0, T1>(object state, object name, char key1, int key2) {
            return ((HttpApplicationState)state)[(string)name];
        }
    }

    public partial class SqlOperationColumn
    {
        internal static string h<T0>(object assemblyName, char key1, int key2) {
            return ((AssemblyName)assemblyName).Name;
        }
    }

    public partial class SqlOverClause
    {
        internal static StringBuilder h<T0>(object builder, object value, int key1, int key2) {
            return ((StringBuilder)builder).Append(value);
        }
    }
}
