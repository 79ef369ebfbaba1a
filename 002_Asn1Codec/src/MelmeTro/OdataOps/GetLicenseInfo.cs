/*
 * Reports the license state as outputs. It runs CheckKeys first and holds back any
 * MIRORELException, so the outputs still come from what the finally block of CheckKeys stored.
 * That exception is rethrown after PushItem only when StringUtil.rg reads the silent input as
 * false.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Security;

using Asn1Codec;
namespace MelmeTro.OdataOps {
	/// <summary>
	/// Gets license info for current OData Connector
	/// </summary>
	public class GetLicenseInfo:MIRORELOperation {

		public string Info()
		{
			string info = @"<mirorel:info desc='Gets license info for the OData Connector.'></mirorel:info>";
			return info;
		}

		public void Exec(MIRORELContext ctx)
		{
            bool silent = StringUtil.rg(ctx.GetInput("silent"), true);
            MIRORELException firstException = null;
            try
            {
                CheckLicense.CheckKeys(ctx);
            }
            catch (MIRORELException ex)
            {
                firstException = ex;
            }

			ctx.SetOutput("version","17.0.6667.0");
			ctx.SetOutput("isbeta",LicenseManager.IsActivated()?"true":"false");
			ctx.SetOutput("serialnumber",LicenseManager.GetOwner());
			// isfree is the inverse of IsStarterOrAbove, and canpublish reads the flag that
			// CheckKeys stored under CAN_PUBLISH.
			ctx.SetOutput("isfree",LicenseManager.IsStarterOrAbove()?"false":"true");
			ctx.SetOutput("canpublish",LicenseManager.GetBoolSetting(CheckLicense.CAN_PUBLISH, false)?"true":"false");
			ctx.SetOutput("expiredays",StringUtil.RG(LicenseManager.GetSeats()));
			ctx.SetOutput("issub",LicenseManager.IsEvaluation()?"true":"false");

			ctx.PushItem();
            if (!silent && firstException != null)
            {
                throw firstException;
            }
		}
	}
}
