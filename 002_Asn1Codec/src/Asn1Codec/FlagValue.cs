/*
 * Subclass of CryptoStreamProcessor that passes 9 as the third base-constructor argument, along
 * with the owner and context, and adds no members of its own.
 */
using System.Reflection.Emit;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Web;

namespace Asn1Codec
{
	internal sealed class FlagValue : CryptoStreamProcessor
	{
		public FlagValue(object owner, object context) : base(owner, context, 9)
		{
		}
	}
}
