/*
 * A design-time type editor that asks for modal editing and can open a web page carrying licensing
 * details. OpenProductPage gets a serial number and a counter from LicenseCache, turns the counter
 * into a letter, adds the node id from Asn1Codec.NodeIdentity, starts the address with
 * Process.Start and returns a fixed display string.
 */
namespace SqlFunctions
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class AboutEditor : UITypeEditor
    {
        public object OpenProductPage(int product, ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            int y = 0;
            string sSerialNumber = null;
            // Any failure in the lookup is ignored, leaving y at 0 and the serial null, so the
            // page gets code A and an empty sno value.
            try
            {
                sSerialNumber = LicenseCache.GetSerialNumber(product, null, ref y, ref sSerialNumber, false);
            }
            catch (Exception)
            {
            }
            // Offsets character code 0x41 by y: y 0 gives "A", y 2 gives "C".
            string code = Convert.ToString((char) (0x41 + y));
            string str2 = "http://www.provider.example/about/?prod=HMN17A";
            string url = str2 + "&code=" + code + "&bld=6656&nodeid=" + Asn1Codec.NodeIdentity.GetNodeId() + "&sno=" + sSerialNumber;
            Process.Start(url);
            return "CData ADO.NET Provider for MySQL 2017J [Build 6656]";
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal only when an instance is being edited; otherwise the base class decides.
            if ((context != null) && (context.Instance != null))
            {
                return UITypeEditorEditStyle.Modal;
            }
            return base.GetEditStyle(context);
        }
    }
}
