/*
 * Works out a license tier and a set of flags from either a runtime key or a provider token,
 * stores them in LicenseManager, and refuses requests the tier does not allow. CheckKeys
 * classifies the key, applies the free-tier limits and then checks the driver through CheckDriver.
 * Its finally block stores the results even when one of these checks throws. Exec and LicenseCheck
 * both run it, and Exec then reports the stored values as outputs.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Security;

using Asn1Codec;
namespace MelmeTro.OdataOps {
	/// <summary>
	/// Check license for API Server
	/// </summary>
	public partial class CheckLicense:MIRORELOperation,LicenseHandler {

		public string Info()
		{
			string info = @"<mirorel:info desc='Check license for API Server.'></mirorel:info>";
			return info;
		}

		public void Exec(MIRORELContext ctx)
		{
            CheckLicense.CheckKeys(ctx);
			// These outputs read back what CheckKeys just stored. license:isbeta is the activated
			// flag, which is set only when ProviderCommands.ShouldSkip is true. license:issub is
			// the evaluation flag, which is set for beta tokens. If CheckKeys throws, no output is
			// set.
			ctx.SetOutput("license:isbeta",LicenseManager.IsActivated()?"true":"false");
			ctx.SetOutput("license:serialnumber",LicenseManager.GetOwner());

			if (LicenseManager.IsLicensed())
			{
				// license:trialday appears only when the time-limited flag was set, while
				// license:expiredays reports the same day count in every case.
				ctx.SetOutput("license:trialday",StringUtil.RG(LicenseManager.GetSeats()));
			}
			ctx.SetOutput("license:expiredays",StringUtil.RG(LicenseManager.GetSeats()));
            ctx.SetOutput("license:ispaid", LicenseManager.IsStarterOrAbove() ? "true" : "false");
			ctx.SetOutput("license:issub",LicenseManager.IsEvaluation()?"true":"false");


			ctx.PushItem();
		}

		/// <summary>
		/// Index 0 is cast to the driver name and index 1 to the connection count, so a value of
		/// another type throws InvalidCastException. A null array or missing entries leave null and
		/// 0.
		/// </summary>
		public void LicenseCheck(MIRORELContext ctx, object[] parameters)
		{
			string driverName = null;
			int connectionNum = 0;

			if (parameters != null)
			{
				if (parameters.Length >= 1)
				{
					driverName = (string)parameters[0];
				}
				if (parameters.Length >= 2)
				{
					connectionNum = (int)parameters[1];
				}
			}

			CheckKeys(ctx, driverName, connectionNum);
		}

		

	
		// Constants
		public const string CAN_PUBLISH="CAN_PUBLISH";
		public const string RuntimeKeySetting="KKTTRR";
		
		public static void CheckKeys(MIRORELContext ctx)
		{
            CheckKeys(ctx, null, 0);
        }

		/// <summary>
		/// The tier codes are -1 when nothing matches, then 0, 10, 25 and 100, and a runtime key or
		/// a time-limited token forces 100. The locals start at no-license values because the
		/// finally block stores them whatever happens.
		/// </summary>
		public static void CheckKeys(MIRORELContext ctx, string driver, int numConnections)
		{
            int daysLeft=0;
            bool isTimeLimited=false;
            bool isBeta=false;
            bool isTimeLimitedBeta=false;
            // Single-element arrays let ProviderCommands.Execute pass values back. The code after
            // the call reads token[0], and rtk[0] is stored as the owner text.
            string[] rtk={null};
            int type=-1;
            string sub=null;
            bool canPublish=false;
            
			try
			{
                //First check if this is a Runtime Key
                if (!StringUtil.aR(ctx.GetInput("rtk")))
                {
                    // The runtime-key path takes the top tier and keeps the key in sub for
                    // RuntimeKeySetting; canPublish stays false on this path.
                    ProviderCommands.ExecuteByName(ctx, ctx.GetInput("rtk"));

                    rtk[0]="[RTK-KEY-LIC]";
                    type=100;
                    sub = ctx.GetInput("rtk");
                }
                else
                {
                    byte[][] token = {null};
                    ProviderCommands.Execute(ctx, rtk, token);
                    // A null token skips classification and leaves type at -1, so CheckDriver
                    // rejects any driver it goes on to check.
                    if (token[0] != null)
                    {
                        // The first matching pattern decides the tier, and each Length guard keeps
                        // the highest index read in range, for example Length > 9 for index 9. A
                        // 10-byte token whose bytes 7 to 9 match this triple gets type 0, and a
                        // token matching no pattern keeps -1.
                        if (token[0].Length > 9 && token[0][7] == 70 && token[0][8] == 82 && token[0][9] == 69)
                        {
                            type=0;
                        }
                        else if (token[0].Length > 9	  && token[0][7] == 83 && token[0][8] == 84 && token[0][9] == 68)
                        {
                            type=10;
                        }
                        else if (token[0].Length > 14	&& token[0][13]==80 && token[0][14]==82)
                        {
                            type=25;
                        }
                        else if (token[0].Length > 9 && token[0][7] == 80 && token[0][8] == 82 )
                        {
                            type=25;
                        }
                        else if (token[0].Length > 15	  && token[0][13]==69 && token[0][14]==78 && token[0][15]==84 )
                        {
                            type = 100;
                        }
                        else if (token[0].Length > 9 && token[0][7] == 69 && token[0][8] == 78 && token[0][9] == 84 )
                        {
                            type = 100;
                        }

                        if (token[0].Length > 5 && S.e(token[0][5]))
                        {
                            canPublish=true;
                        }
                        
                        // A time-limited token replaces the tier from the pattern match with 100
                        // and puts its TrialInfo.a day count into the owner text.
                        isTimeLimited = TrialInfo.T(token[0]);
                        if (isTimeLimited)
                        {
                            rtk[0] = "[30 DAY TRIAL VERSION - " + TrialInfo.a(token[0]) + " DAYS LEFT]";
                            daysLeft = TrialInfo.a(token[0]);
                            type=100;
                        }

                        if (TrialInfo.S(token[0]))
                        {
                            //Okay we found a beta key;
                            isBeta = true;
                            daysLeft = TrialInfo.a(token[0]);
                        }

                        try
                        {
                            sub = TrialInfo.Q(ctx, 0, null, new int[1]);
                        }
                        catch (Exception e)
                        { throw new MIRORELException("CheckLicense", StringUtil.cP(e), e); }
                        

                    }
                }

                if (ProviderCommands.ShouldSkip())
                {
                    isTimeLimitedBeta = true;
                    rtk[0] = "[TIME-LIMITED-BETA]";
                }
                // Only type 0 gets these limits. More than one connection is refused, and so is a
                // request for which StringUtil.rg returns true on the HTTPS server variable. With
                // no current request, the HTTPS test is skipped.
                if (type == 0)//free version
                {
                    if (numConnections > 1)
                    {
                        throw new MIRORELException("CheckLicense", "The current license for this application has reached the maximum amount of allowed connections. Please contact sales@vendor.example to enable more connections.");
                    }
                
                    WebContext props = ContextHolder.J();
                    if (props != null && props.GetRequest() != null)
                    {
                        if (StringUtil.rg(props.GetRequest().GetServerVariable("HTTPS"), false))
                        {
                            throw new MIRORELException("CheckLicense", "The current license for this application does not support HTTPS connections. Please contact sales@vendor.example to enable HTTPS.");
                        }
                    }
                }
               	
                CheckDriver(type, driver);    
			}
			finally
			{
				// This runs even when a check above throws, so LicenseManager holds the values
				// computed so far. GetLicenseInfo and WebStart rely on this after catching the
				// exception.
				LicenseManager.SetOwner(rtk[0]);
				LicenseManager.SetActivated(isTimeLimitedBeta);
				LicenseManager.SetEvaluation(isBeta);
				LicenseManager.SetLicensed(isTimeLimited);
				LicenseManager.SetLevel(type);
				LicenseManager.SetSeats(daysLeft);
				LicenseManager.SetSetting(RuntimeKeySetting,sub);
                LicenseManager.SetSetting(CAN_PUBLISH, ColumnVisitor.ConcatToString<object, object>(String.Empty, canPublish, 671, 723));
			}
		}

        /// <summary>
        /// The tiers add up: each block runs only while the driver is still disallowed and the type
        /// is at or above its threshold, so a higher tier also gets the drivers of every lower
        /// tier. For example, type 25 with a driver matching ".sqlserver." passes at the first
        /// block it reaches. Type 10 with that driver skips the 25 block and matches nothing below,
        /// so it throws. Type -1 enters no block.
        /// </summary>
        private static void CheckDriver(int licType, String driver)
        {
            bool driverAllowed;
    
            //If the Provider isn't set yet, skip this check.  We'll need to check 
            //more later once the provider is set.
            if(StringUtil.aR(driver))
                return;
        
            driver = StringUtil.RD(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(driver, 700, '˞'));
    
            driverAllowed = false;
            //If it IS a CData driver and we're able to access it, then the license check above is sufficient.
            if(licType >= 100)
                driverAllowed = true;
            if(!driverAllowed && licType >= 25)
            {
                if(IsCDataDriver(driver) || DsaSubjectKey.ContainsText<string, string>(driver, ".sqlserver.", 531, 628) || DsaSubjectKey.ContainsText<string, string>(driver, ".sqlclient", 258, 357))
                    driverAllowed = true;
            }
            if(!driverAllowed && licType >= 10)
            {
                if(IsCDataDriver(driver) || DsaSubjectKey.ContainsText<string, string>(driver, ".postgresql.", 450, 421) || unauth_rst.StringsEqual<string, string>(driver, ".redshift.", 61, 64))
                    driverAllowed = true;
                if(!IsCDataDriver(driver) && DsaSubjectKey.ContainsText<string, string>(driver, "redshift", 770, 869))
                    driverAllowed = true;
            }
            // The lowest tier allows only ".sqlite" or ".derby." drivers outside the IsCDataDriver
            // prefixes, so a prefixed driver needs type 10 or higher.
            if(!driverAllowed && licType >= 0)
            {
                if(!IsCDataDriver(driver) && DsaSubjectKey.ContainsText<string, string>(driver, ".sqlite", 831, 856))
                    driverAllowed = true;
                if(!IsCDataDriver(driver) && DsaSubjectKey.ContainsText<string, string>(driver, ".derby.", 750, 649))
                    driverAllowed = true;
            }
            if (!driverAllowed)
            {
                throw new MIRORELException("CheckLicense", "Unable to execute this query.  The API Server is not licensed to execute queries to the driver " + driver + ".  Please contact sales@vendor.example to attain a license for querying this data source.");
            }
            
        }
    
        private static bool IsCDataDriver(string driver)
        {
            return (!StringUtil.aR(driver) && (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(driver, "cdata.jdbc.", 470, 510) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(driver, "system.data.cdata.", 756, 732)));
        }
	}
}
