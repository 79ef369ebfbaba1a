/*
 * Startup operation for the web application, run through Exec. After bootstrapping the server, it
 * logs environment details, sets driver discovery and loads drivers. It then creates local script
 * and settings tables, applies a command timeout, creates user tables and finally requests the
 * WebStart feed. Most stages sit in their own try/catch that only logs, so a failure there does
 * not stop later stages. The calls outside those blocks, such as bootstrap initialization and
 * discovery setup, can still abort Exec. Each stage is gated by ServerBootstrap flags for
 * installed, connect, data sync and publish modes.
 */
using Asn1Codec;
using nsoftware.Sys.Internal.Public;
using MelmeTro;
using MelmeTro.help;
using MelmeTro.help.odata;
using MelmeTro.includes;
using MelmeTro.src;
using System;
using System.Net.Sockets;
using System.Web;
namespace MelmeTro.AppOps
{
	public partial class WebStart : OperationHelper, MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Called when the Web application is started.'><ns prefix='app' name='http://www.melmetro.com/ns?AppOps/v1/'/></mirorel:info>";
		}
		public void Exec(MIRORELContext context)
		{
			ServerBootstrap.Initialize(context);
			// Every later log call is null-checked, so a missing log service only silences
			// logging.
			MIRORELLogService miroRelLogService = (MIRORELLogService)context.GetService("log.service");
			try
			{
				if (miroRelLogService != null)
				{
					miroRelLogService.Log("debug", "Starting EvdeFen APIServer 17.0.6667.0");
					miroRelLogService.Log("debug", string.Concat("System Version: ", Environment.OSVersion));
					miroRelLogService.Log("debug", "VM Version: " + Environment.Version);
					// The server software is logged only when a current HTTP context exists,
					// because the value comes from its request's server variables.
					if (StringUtil.GetWebHost(context).GetContext() != null)
					{
						miroRelLogService.Log("debug", "Server: " + ((HttpContext)StringUtil.GetWebHost(context).GetContext()).Request.ServerVariables["SERVER_SOFTWARE"]);
					}
				}
			}
			catch (Exception value)
			{
				if (miroRelLogService != null)
				{
					miroRelLogService.LogError("Log System Environment Error: " + StringUtil.GetMessage(value));
				}
			}
			// On an installed server, the users connection is pointed at app_users.db in the
			// bootstrap database directory and discovery is enabled. Otherwise discovery is
			// enabled only when connect or data sync is on.
			if (ServerBootstrap.IsServerInstalled())
			{
				ServerBootstrap.SetUsersConnection(DatabaseConnector.GetProviderName(), DatabaseConnector.BuildConnectionString(ServerBootstrap.GetDbDirectory(), "app_users.db"));
				DriverInfo.SetDiscoveryEnabled(true);
			}			
			else if (ServerBootstrap.IsConnectEnabled() || ServerBootstrap.IsDataSyncEnabled())
			{
				DriverInfo.SetDiscoveryEnabled(true);
			}
			try
			{
				DriverInfo.InitializeDrivers(context);
			}
			catch (Exception value2)
			{
				if (miroRelLogService != null)
				{
					miroRelLogService.LogError(value2);
				}
			}
			// The local app_scripts and app_settings tables are created only when connect mode is
			// off.
			if (!ServerBootstrap.IsConnectEnabled())
			{
				object obj = null;
				try
				{
					obj = DatabaseConnector.CreateLocalDatabase();
					if (obj != null)
					{
						ConnectionProvider sP = DatabaseConnector.GetDbFactory((DbConnection2)obj);
						// Each table is probed with a WHERE 0=1 select and created only if the
						// probe throws. FormatParameter gets 255 and 32672 for the name and script
						// columns, and 200, 200 and 2000 for section, name and value.
						string qry = "CREATE TABLE " + sP.GetRebuildOptions().QuoteIdentifier("app_scripts") + " (" + sP.GetRebuildOptions().QuoteIdentifier("name") + " " + sP.FormatParameter(false, 255) + "," + sP.GetRebuildOptions().QuoteIdentifier("script") + " " + sP.FormatParameter(false, 32672) + ")";
						try
						{
							string query = "SELECT * FROM app_scripts WHERE 0=1";
							((DbConnection2)obj).QueryRows(query).Close();
						}
						catch (Exception)
						{
							((DbConnection2)obj).SetAutoCommit(false);
							((DbConnection2)obj).ExecuteNonQuery(qry);
							((DbConnection2)obj).SetAutoCommit(true);
						}
						string qry2 = "CREATE TABLE " + sP.GetRebuildOptions().QuoteIdentifier("app_settings") + " (" + sP.GetRebuildOptions().QuoteIdentifier("section") + " " + sP.FormatParameter(false, 200) + "," + sP.GetRebuildOptions().QuoteIdentifier("name") + " " + sP.FormatParameter(false, 200) + "," + sP.GetRebuildOptions().QuoteIdentifier("value") + " " + sP.FormatParameter(false, 2000) + ")";
						try
						{
							string query2 = "SELECT * FROM [app_settings] WHERE 0=1";
							((DbConnection2)obj).QueryRows(query2).Close();
						}
						catch (Exception)
						{
							((DbConnection2)obj).SetAutoCommit(false);
							((DbConnection2)obj).ExecuteNonQuery(qry2);
							((DbConnection2)obj).SetAutoCommit(true);
						}
					}
				}
				catch (Exception value3)
				{
					if (miroRelLogService != null)
					{
						miroRelLogService.LogError(value3);
					}
				}
				finally
				{
					// The local connection is closed whether or not table creation failed, and a
					// failure to close is logged rather than thrown.
					if (obj as DbConnection2 != null)
					{
						try
						{
							((DbConnection2)obj).Close();
						}
						catch (Exception value6)
						{
							if (miroRelLogService != null)
							{
								miroRelLogService.LogError(value6);
							}
						}
					}
				}
			}
			try
			{
				MIRORELLanguageService miroRelLanguageService = (MIRORELLanguageService)context.GetService("language.service");
				MIRORELItem settings = miroRelLanguageService.GetItem("_settings");
				string attr = settings.GetAttr("commandtimeout");
				// The default timeout changes only for a non-empty integer attribute; otherwise
				// CommandSettings.DefaultTimeout keeps its current value. 60 is the fallback
				// passed to StringUtil.ToInt.
				if (!StringUtil.IsNullOrEmpty(attr) && StringUtil.IsInteger(attr))
				{
					CommandSettings.DefaultTimeout = StringUtil.ToInt(attr, 60);
				}
			}
			catch (Exception value7)
			{
				if (miroRelLogService != null)
				{
					miroRelLogService.LogError("Can't get CommandTimeout: " + StringUtil.GetMessage(value7));
					miroRelLogService.Log("debug", StringUtil.GetStackTrace(value7));
					// Walks the InnerException chain so each nested cause's message and stack
					// trace are logged at debug level.
					while (value7.InnerException != null)
					{
						value7 = value7.InnerException;
						miroRelLogService.Log("debug", "Inner Exception: " + StringUtil.GetMessage(value7));
						miroRelLogService.Log("debug", StringUtil.GetStackTrace(value7));
					}
				}
			}
			if (!ServerBootstrap.IsPublishEnabled())
			{
				try
				{
					UserAccount.CreateUserTable(context, (string)null);
				}
				catch (Exception value8)
				{
					if (miroRelLogService != null)
					{
						miroRelLogService.LogError("Can't create User table: " + StringUtil.GetMessage(value8));
					}
				}
			}
			// The user table is created only when publish is disabled. The user-connection table
			// is created afterwards, and only on an installed server where IsKindAtMost(18) holds.
			if (ServerBootstrap.IsServerInstalled() && DatabaseConnector.IsKindAtMost(18))
			{
				try
				{
					UserConnection.CreateTable(context);
				}
				catch (Exception value9)
				{
					if (miroRelLogService != null)
					{
						miroRelLogService.LogError("Can't create User Connection table: " + StringUtil.GetMessage(value9));
					}
				}
			}
			try
			{
				// Runs last, after drivers, tables and the timeout are set up. The requested feed
				// name is the lower-cased prefix plus WebStart, giving odataWebStart.
				context.GetFeed("OData".ToLower() + "WebStart", context.CreateItem());
			}
			catch (Exception value10)
			{
				if (miroRelLogService != null)
				{
					miroRelLogService.LogError("Can't call " + "OData".ToLower() + "WebStart: " + StringUtil.GetMessage(value10));
				}
			}
		}
	}
}
