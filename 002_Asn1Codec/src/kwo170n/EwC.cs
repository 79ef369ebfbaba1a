/*
 * Declares a class deriving from EwM, with a nested struct that groups three values and a regular
 * expression.
 */
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml.XPath;
using Microsoft.VisualBasic;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms.Design;

namespace kwo170n
{
    class EwC : EwM
    {
        /// <summary>
        /// Passes null as the EYO argument to the one-argument constructor.
        /// </summary>
        public EwC() : this(null) { }
        public EwC(EYO c) : base(c) { }

        /// <summary>
        /// Auto layout lets the runtime reorder the four fields, so the struct cannot be marshalled
        /// to unmanaged code.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct PatternEntry
        {
            internal nkH First;
            internal vj Second;
            internal uH Third;
            internal System.Text.RegularExpressions.Regex Pattern;
        }
    }
}
