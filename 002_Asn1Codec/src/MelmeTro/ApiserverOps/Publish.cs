/*
 * Checks the stored license state and then passes the request to the apiserverPublishImpl call.
 * CheckKeys must run first so that the CAN_PUBLISH flag and the setting read afterward reflect the
 * current key. That setting is added as the rtk attribute of an item built from the input with
 * CopyFrom.
 */
using EvdeFen;
using System.Data.Common;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Security;
using Asn1Codec;
namespace MelmeTro.ApiserverOps {
	public partial class Publish:MIRORELOperation {

		public string Info()
		{
			string info = @"<mirorel:info title=""Publish"" description='Publish API.'>  <input name='*'/></mirorel:info>";
			return info;
		}

		public void Exec(MIRORELContext ctx)
		{
			MIRORELItem unsubTemp = ctx.CreateItem();
			unsubTemp.CopyFrom(ctx.GetInputItem());

			OdataOps.CheckLicense.CheckKeys(ctx);
			if(!LicenseManager.GetBoolSetting(OdataOps.CheckLicense.CAN_PUBLISH, false)) {
				throw new MIRORELException("Publish","The publish feature is not available in this version.");
			}
			if(StringUtil.aR(LicenseManager.GetSetting(""))) {
				throw new MIRORELException("Publish","Can't get the RuntimeKey.");
			}
			unsubTemp.SetAttr("rtk",LicenseManager.GetSetting(""));
			ctx.Call("apiserverPublishImpl",unsubTemp);
		}

	}
}
