/*
 * Subclass of CryptoStreamProcessor built with 7 as the third argument; SetValue hands an integer
 * to ApplyTeaVariant, and GetKeyMaterial returns what GetTeaVariant gives back.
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
	internal sealed class IntValue : CryptoStreamProcessor
	{
		public IntValue(object owner, object context) : base(owner, context, 7)
		{
		}

		public void SetValue(int value)
		{
			this.ApplyTeaVariant(value);
		}

		public int GetKeyMaterial()
		{
			return this.GetTeaVariant();
		}
	}
}
