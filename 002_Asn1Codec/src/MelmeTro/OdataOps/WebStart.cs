/*
 * Runs at web start-up. It records the setting names that hold driver client IDs and secrets,
 * initializes the server, then installs a CheckLicense as the license handler and checks the keys
 * once. A MIRORELException from that check is swallowed so start-up continues, and LicenseManager
 * still holds whatever CheckKeys stored.
 */
using EvdeFen;
using System.Data.Common;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Security;
using Asn1Codec;
namespace MelmeTro.OdataOps
{
    public class WebStart : MIRORELOperation
    {

        public string Info()
        {
            string info = @"";
            return info;
        }

        public void Exec(MIRORELContext ctx)
        {
            // Each call pairs a driver name and a property filter with the names of the settings
            // that hold its client ID and secret. The first driver gets one call per region value,
            // and the last driver gets an empty filter.
            ODataDriverInfo.SaveSettings("CData ExactOnline", new string[] { "region" }, new string[] { "United States" }, "EXACTONLINE_US_CLIENT_ID", "EXACTONLINE_US_CLIENT_SECRET");
            ODataDriverInfo.SaveSettings("CData ExactOnline", new string[] { "region" }, new string[] { "The Netherlands" }, "EXACTONLINE_NL_CLIENT_ID", "EXACTONLINE_NL_CLIENT_SECRET");
            ODataDriverInfo.SaveSettings("CData ExactOnline", new string[] { "region" }, new string[] { "Belgium" }, "EXACTONLINE_BE_CLIENT_ID", "EXACTONLINE_BE_CLIENT_SECRET");
            ODataDriverInfo.SaveSettings("CData ExactOnline", new string[] { "region" }, new string[] { "France" }, "EXACTONLINE_FR_CLIENT_ID", "EXACTONLINE_FR_CLIENT_SECRET");
            ODataDriverInfo.SaveSettings("CData ExactOnline", new string[] { "region" }, new string[] { "Spain" }, "EXACTONLINE_ES_CLIENT_ID", "EXACTONLINE_ES_CLIENT_SECRET");
            ODataDriverInfo.SaveSettings("CData ExactOnline", new string[] { "region" }, new string[] { "United Kingdom" }, "EXACTONLINE_UK_CLIENT_ID", "EXACTONLINE_UK_CLIENT_SECRET");
            ODataDriverInfo.SaveSettings("CData ExactOnline", new string[] { "region" }, new string[] { "Germany" }, "EXACTONLINE_DE_CLIENT_ID", "EXACTONLINE_DE_CLIENT_SECRET");
            ODataDriverInfo.SaveSettings("CData Square", new string[] { "" }, new string[] { "" }, "SQUARE_CLIENT_ID", "SQUARE_CLIENT_SECRET");

            ServerBootstrap.Initialize(ctx);
          
                        try
            {
                // Only MIRORELException is caught here, so any other exception from these two
                // calls propagates out of Exec.
                LicenseManager.SetLicenseHandler(new CheckLicense());
                CheckLicense.CheckKeys(ctx);
            }
            catch (MIRORELException)
            {
            }
        }

        internal sealed class WebStartState
        {
            internal IDictionaryEnumerator Settings;
            internal EnumeratorSource Context;
        }
    }
}
