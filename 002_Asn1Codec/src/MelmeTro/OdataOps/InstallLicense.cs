/*
 * Gets a license from a license server and stores it as a row in the app_settings table, or as a
 * file under app_data when there is no database connection. It first looks for an existing entry
 * so it can refuse a second trial, then builds the download URL from the node id and the user's
 * inputs, and can return just that URL. After storing the license, it reruns CheckKeys and reports
 * the resulting owner, day count and evaluation flag.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Security;
using Asn1Codec;
namespace MelmeTro.OdataOps {
	/// <summary>
	/// Installs a license for OData Connector
	/// </summary>
	public class InstallLicense:MIRORELOperation {

		public string Info()
		{
			string info = @"<mirorel:info desc='Installs a license.'><input name='name' description='The name of the user installing the license.' req='true'/><input name='email' description='The email of the user installing the license.'  req='true'/><input name='key' description='The product key.' /><input name='trial' description='Whether or not to install a trial.' values='True,False' def='False' /><input name='urlonly' values='True,False' def='False' /></mirorel:info>";
			return info;
		}
		
		public void Exec(MIRORELContext ctx)
		{
			// A null connection selects file storage, and a non-null one is closed in the finally
			// block.
			DbConnection cn=Utilities2.GetDbConnection();
			try 
			{
			
				MIRORELLanguageService rlk= (MIRORELLanguageService)ctx.GetService("language.service");
				MIRORELItem item = rlk.GetItem("_about");

				string trial=ctx.GetInput("trial");
				
				//For local file-based connections, first check if there is a already a license file.  
				//This is the only place license keys are stored for these connections as there is no web admin.
				string licenseFile="welvivel.odataops.lic";
				bool trialInstalled=false;
				if(cn==null)
				{
					// Only the file path is mapped; in database mode licenseFile stays the bare
					// name and is used as the row's name column.
					licenseFile=StringUtil.P(ctx.MapPath("~/app_data/"),licenseFile);
				}
				else
				{
					if(cn != null)
					{				
					TomorrowLiteralHandler.OpenConnection<DbConnection>(cn, 388, 'ǀ');
					}
					DbCommand cmd=MelmeTro.help.odata.pg_RSBenum_rst.BuildDbCommand<DbConnection>(cn, 541, 630);
					// An existing row for section "License" with this name sets trialInstalled.
					// That flag later blocks a trial and makes the store below an UPDATE instead
					// of an INSERT.
					CompressionStream2.SetCommandText<string, DbCommand>(cmd, "SELECT * FROM app_settings WHERE section=@p1 AND name=@p2", 186, 203);
					
					DbParameter p1=DbParameterFactory.CreateDbParameter<DbCommand>(cmd, '˓', 'ˑ');
					VarPAggregate.SetParameterName<string, DbParameter>(p1, "p1", 817, 845);
					ColumnMetadataResolver.SetParameterValue<object,DbParameter>(p1, "License", '»', 165);
					MelmeTro.Formatters.isnull.AddParameter<object,DbParameterCollection>(MelmeTro.help.odata.pg_datevalueformatters_rst.GetCommandParameters<DbCommand>(cmd, 'ϴ', 970), p1, 622, 'Ȏ');

					DbParameter p2=DbParameterFactory.CreateDbParameter<DbCommand>(cmd, 'Ȯ', 'Ȭ');
					VarPAggregate.SetParameterName<string, DbParameter>(p2, "p2", 742, 666);
					
					ColumnMetadataResolver.SetParameterValue<object,DbParameter>(p2, licenseFile, 'ǥ', 507);
					
					MelmeTro.Formatters.isnull.AddParameter<object,DbParameterCollection>(MelmeTro.help.odata.pg_datevalueformatters_rst.GetCommandParameters<DbCommand>(cmd, 'Ã', 253), p2, 626, 'Ȓ');

					DbDataReader reader=AesKeyStrength2.ExecuteReader<DbCommand>(cmd, 374, 'Ġ');
					if(reader!=null)
					{
						try
						{
							if(DataSource.ReaderHasRows<DbDataReader>(reader, 'O', 125))
							{		
								//Already has installed.
								trialInstalled=true;
							}
						}
						finally
						{
							// Closing in finally releases the reader whether or not ReaderHasRows
							// throws, before any later command runs on the connection.
							MIRORELData.CloseReader<DbDataReader>(reader, 'ɔ', 536);
						}
					}
				}


				string key=StringUtil.aI(ctx.GetInput("key"));
				string nodeid = item.GetAttr("nodeid");

				// The licence server's address: the setting LICENSE_SERVER (appSettings, then the environment) points it elsewhere.
				string server=ODataDriverInfo.ReadSetting("LICENSE_SERVER") ?? "http://www.vendor.example";
				// TrimEnd drops any trailing slashes from the server value, so exactly one slash
				// comes before "download". The name and email go through StringUtil.aa before they
				// are appended.
				string uri=server.TrimEnd('/')+"/download/lic.aspx?prod=KWCCA&nodeid=" + nodeid + "&canemail=1&c=2&name=" +                         StringUtil.aa(ctx.GetInput("name"))+"&email="+StringUtil.aa(ctx.GetInput("email"))+"&setup=true";			
				
				// When StringUtil.aR flags the trial input, or its GetPathPart value equals
				// "false", the request takes the product-key path. Any other value requests a
				// trial.
				if(StringUtil.aR(trial) || unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(trial, 584, 639), "false", 164, 217))
				{
					uri+="&a=vset&sno=" + key;
				}
				else
				{									
					// Two checks refuse a repeat trial: an existing row in database mode, and a
					// StringUtil.P result on licenseFile, which is tested in both modes.
					if(cn!=null && trialInstalled)
					{
						throw new MIRORELException("InstallLicense","The trial license has already been installed for this application.");
					}
					if(StringUtil.P(licenseFile))
					{
						throw new MIRORELException("InstallLicense","The trial license has already been installed for this application.");
					}
					uri+="&a=itrial";
				}

				
				// With urlonly, the URL plus the file name parameter is returned without
				// contacting the server, and the return still runs the finally block that closes
				// the connection.
				if(StringUtil.rg(ctx.GetInput("urlonly"),false))
				{
					ctx.SetOutput("url",uri + "&f=welvivel.odataops.lic");
					ctx.PushItem();

					return;
				}
				

				

				MIRORELItem i=ctx.CreateItem();
				i.SetAttr("proxy_auto","true");
				HttpRequest2 client=new HttpRequest2(i);				
				client.SetProxyMode(true);
				
				string license = client.a(uri);
				// The response is accepted only when StringIndexer.N returns a non-negative
				// position for "REGEDIT"; anything else ends in the product-key error.
				if(StringIndexer.N<string, string>(license, "REGEDIT", 300, 348) >= 0)
				{
					if (cn != null)
					{
						if (trialInstalled)
						{

							DbCommand cmd = MelmeTro.help.odata.pg_RSBenum_rst.BuildDbCommand<DbConnection>(cn, 245, 158);
							// The parameter order differs between the two statements. Here p1 is
							// the license text and p2 and p3 are the section and name, while the
							// INSERT below binds section, name and value as p1 to p3.
							CompressionStream2.SetCommandText<string, DbCommand>(cmd, "UPDATE app_settings SET value=@p1 WHERE section=@p2 AND name=@p3", 876, 797);
							
							DbParameter p1=DbParameterFactory.CreateDbParameter<DbCommand>(cmd, 'Ό', 'Ύ');
							VarPAggregate.SetParameterName<string, DbParameter>(p1, "p1", 252, 128);
							ColumnMetadataResolver.SetParameterValue<object, DbParameter>(p1, license, 'Ʀ', 440);
							MelmeTro.Formatters.isnull.AddParameter<object, DbParameterCollection>(MelmeTro.help.odata.pg_datevalueformatters_rst.GetCommandParameters<DbCommand>(cmd, 'ʚ', 676), p1, 202, 'ª');

							DbParameter p2=DbParameterFactory.CreateDbParameter<DbCommand>(cmd, '\u0352', '\u0350');
							VarPAggregate.SetParameterName<string, DbParameter>(p2, "p2", 873, 789);
							
							ColumnMetadataResolver.SetParameterValue<object, DbParameter>(p2, "License", 'ľ', 288);
							MelmeTro.Formatters.isnull.AddParameter<object, DbParameterCollection>(MelmeTro.help.odata.pg_datevalueformatters_rst.GetCommandParameters<DbCommand>(cmd, '\0', 62), p2, 541, 'ɽ');
							
							DbParameter p3 = DbParameterFactory.CreateDbParameter<DbCommand>(cmd, 'ʇ', 'ʅ');
							VarPAggregate.SetParameterName<string, DbParameter>(p3, "p3", 740, 664);
							
							ColumnMetadataResolver.SetParameterValue<object, DbParameter>(p3, licenseFile, '˼', 738);
							MelmeTro.Formatters.isnull.AddParameter<object, DbParameterCollection>(MelmeTro.help.odata.pg_datevalueformatters_rst.GetCommandParameters<DbCommand>(cmd, '\u0015', 43), p3, 562, 'ɒ');
							
							EvdeFen.Sql.SqlAlterTableStatement.t<DbCommand>(cmd, 718, 704);
						}
						else
						{
							DbCommand cmd =MelmeTro.help.odata.pg_RSBenum_rst.BuildDbCommand<DbConnection>(cn, 190, 213);
							CompressionStream2.SetCommandText<string, DbCommand>(cmd, "INSERT INTO app_settings (section, name, value) VALUES(@p1, @p2, @p3)", 624, 513);

							DbParameter p1 = DbParameterFactory.CreateDbParameter<DbCommand>(cmd, '\u0019', '\u001B');
							p1.ParameterName = "p1";
							p1.Value = "License";
							cmd.Parameters.Add(p1);

							DbParameter p2 = cmd.CreateParameter();
							p2.ParameterName = "p2";			
							p2.Value = licenseFile;
							cmd.Parameters.Add(p2);

							DbParameter p3 = cmd.CreateParameter();
							p3.ParameterName = "p3";
							p3.Value = license;
							cmd.Parameters.Add(p3);

							cmd.ExecuteNonQuery();
						}
					}
					else
					{
					StringUtil.t(ctx,license,licenseFile,false);
					}
				}
				else
				{
					throw new MIRORELException("InstallLicense","Unable to install license. Please check your product key.");
				}

                Exception firstException;
                try
                {
                    // CheckKeys is rerun so the outputs reflect the newly stored key. Its
                    // exception is caught here, so the outputs come from the state its finally
                    // block stored.
                    CheckLicense.CheckKeys(ctx);
                }
                catch (Exception ex)
                {
                    firstException = ex;
                }
				ctx.SetOutput("productkey",LicenseManager.GetOwner());
				ctx.SetOutput("expiredays",StringUtil.RG(LicenseManager.GetSeats()));
				ctx.SetOutput("issub",LicenseManager.IsEvaluation()?"true":"false");
				
				ctx.PushItem();
			
			}
			catch (Exception ex)
			{
				// Every failure above is wrapped again under the name odataInstallLicense,
				// including the MIRORELExceptions thrown on purpose, with a message built by
				// StringUtil.cP.
				throw new MIRORELException("odataInstallLicense", StringUtil.cP(ex));
			}
			finally
			{
				if(cn != null)
				{
					try
					{
						// An error while closing is swallowed so that it cannot replace the result
						// or the exception of the body.
						cn.Close();
					}
					catch (Exception exception) 
					{
						Exception exc = exception;
					}
				}
			}
		}

		internal sealed class ByteHolder
		{
			internal byte[] Bytes;
		}

		internal sealed class LicenseData
		{
			internal string Text;
			internal byte[] Blob;
		}
	}
}
