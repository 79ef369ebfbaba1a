/*
 * Rwj subclass whose only behaviour is the Yz test.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Web;
using System.Web.SessionState;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace kwo170n
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class Rww : Rwj
	{
		public bool Yz(RMM item, string name)
		{
			// Ignores item and returns FRC.F applied to name with ".queued", 5 and 63.
			return FRC.F<string, string>(name, ".queued", 5, 63);
		}
        public Rww()
        {
        }
	}
}
