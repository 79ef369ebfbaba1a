/*
 * Implements MIRORELOperation steps that send notification email and write application and request
 * log rows. SendEmail merges per-call inputs with stored notification settings into one item and
 * hands it to the smtpSendMessage operation, either directly or through CallAsync. The three
 * logging classes open a transaction through BeginTrans, insert one row per indexed input set with
 * long text capped, and then, in a finally block, purge old rows and call EndTrans. Each logging
 * class keeps its own static nextCleanup value, so all of its instances share one purge schedule.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.Common;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Data.SqlClient;
using System.CodeDom.Compiler;
using MelmeTro;
using System.Security;
using System.Resources;
using MelmeTro.AppOps;
using Asn1Codec;

namespace MelmeTro.AppOps
{
    public class SendEmail : MIRORELOperation
    {
        /// <summary>
        /// Returns a fixed XML description of the operation and the inputs it reads.
        /// </summary>
        public string Info()
        {
			string strInfo = @"<mirorel:info desc='Sends notifications.'>  <input name='To' description='A comma separated list of addresses for destinations.'/>  <input name='Subject' description='The subject to send.'/>  <input name='Message' description='The message to send.' default=''/>  <input name='Html' description='The HTML body of the message to be sent.'/>  <input name='Attachment#' description='File(s) to attach to the message.'/>  <input name='AttachmentData#' description='Base64 encoded file data to attach to the message. (Must specify filename in attachment.)' default=''/>  <input name='Async'   description='Is send asynchronously.' values='true, false' def='true'/></mirorel:info>";
            return strInfo;
        }

        /// <summary>
        /// Builds the argument item for smtpSendMessage. The order matters: the server and
        /// recipient checks throw before any argument is set, and the body check throws before the
        /// send.
        /// </summary>
        public void Exec(MIRORELContext data)
        {
            // Every setting below is read through GetSetting, which prefers a same-named input
            // over this settings item.
            MIRORELItem metaItem = Notify.GetSettingsItem(data);
            object smtpServer = GetSetting(data, metaItem, "SMTPServer");
            if (StringUtil.IsNullOrWhiteSpace(Convert.ToString(smtpServer)))
            {
                throw new LocalizedException("No mail server has been configured.");
            }

            // Recipients come from the To input, with the stored NotifyEmailTo setting as the
            // fallback. A blank result after the fallback stops the send.
            object to  = StringUtil.Coalesce(data.GetInput("To"),GetSetting(data, metaItem, "NotifyEmailTo"));
            object from = StringUtil.Coalesce(data.GetInput("From"), GetSetting(data, metaItem, "NotifyEmailFrom"));

            if (StringUtil.IsNullOrWhiteSpace(Convert.ToString(to)))
            {
                throw new LocalizedException("No recipients were configured.");
            }

            MIRORELItem args = data.CreateItem();

            // SMTPServer is read again rather than reusing smtpServer, so the same
            // input-over-setting rule applies here.
            args.SetAttr("smtpserver", GetSetting(data, metaItem, "SMTPServer"));
            args.SetAttr("smtpport", GetSetting(data, metaItem, "SMTPPort"));
            args.SetAttr("from", Convert.ToString(from));
            args.SetAttr("to", Convert.ToString(to));

            Object subject = GetSetting(data, metaItem, "NotifyEmailSubject");
            // The input subject is appended to the configured subject rather than replacing it.
            // For example, setting "Alert" with input "Disk full" gives "Alert - Disk full". With
            // a blank setting the result is just "Disk full". With a blank input the setting is
            // used as is.
            if (!StringUtil.IsNullOrWhiteSpace(data.GetInput("subject")))
            {
                subject = Convert.ToString(subject) + ((StringUtil.IsNullOrWhiteSpace(Convert.ToString(subject)) ? "" : " - ") + data.GetInput("subject") + "");
            }
			
            args.SetAttr("subject", Convert.ToString(subject));

            // An HTML body takes precedence. The plain message is read only when html is blank, so
            // only one of html or text is ever set.
            object html = data.GetInput("html");
            if (!StringUtil.IsNullOrWhiteSpace(Convert.ToString(html)))
            {
                args.SetAttr("html", Convert.ToString(html));
            }
            else
            {
                object message = data.GetInput("message");
                if (StringUtil.IsNullOrWhiteSpace(Convert.ToString(message)))
                {
                    throw new MIRORELException("SendEmail", "The 'Message' and 'Html' can't be empty at the same time.");
                }
                args.SetAttr("text", data.GetInput("message"));
            }

            // Attachments keep their input index. attachmentdata at index i is copied only when it
            // is non-blank, so it always pairs with the Attachment at the same index.
            for (int i = 0; i < data.GetInputCount("Attachment"); i++)
            {
                args.SetAttr("Attachment", data.GetInput("Attachment", i), i);

                if (!StringUtil.IsNullOrWhiteSpace(data.GetInput("attachmentdata", i)))
                {
                    args.SetAttr("attachmentdata", data.GetInput("attachmentdata", i), i);
                }
            }

            // user and password are always set, using an empty string when blank. authmechanism
            // and authorizationidentity are set only when they have a value.
            if (!StringUtil.IsNullOrWhiteSpace(GetSetting(data, metaItem, "SMTPUser")))
            {
                args.SetAttr("user", GetSetting(data, metaItem, "SMTPUser"));
            }
            else					
            {				
                args.SetAttr("user", "");
            }
            if (!StringUtil.IsNullOrWhiteSpace(GetSetting(data, metaItem, "SMTPPassword")))
            {
                args.SetAttr("password", GetSetting(data, metaItem, "SMTPPassword"));
            }
            else					
            {				
                args.SetAttr("password", "");
            }
            if (!StringUtil.IsNullOrWhiteSpace(GetSetting(data, metaItem, "SMTPAuthMechanism")))
            {
                args.SetAttr("authmechanism", GetSetting(data, metaItem, "SMTPAuthMechanism"));
            }
            if (!StringUtil.IsNullOrWhiteSpace(GetSetting(data, metaItem, "SMTPAuthorizationIdentity")))
            {
                args.SetAttr("authorizationidentity", GetSetting(data, metaItem, "SMTPAuthorizationIdentity"));
            }
			
            args.SetAttr("sslmode", GetSetting(data, metaItem, "SMTPSSLMode"));
            args.SetAttr("sslcert", GetSetting(data, metaItem, "SMTPSSLCert"));

			
			// The send is asynchronous only when the async input converts to true. A missing or
			// unparsable value falls back to false and a synchronous Call.
			if (StringUtil.ToBoolean(data.GetInput("async"),false))
			{
                data.CallAsync("smtpSendMessage", (MIRORELItem)args);
            }
			else
			{
                data.Call("smtpSendMessage", args);
            }
        }

        /// <summary>
        /// Returns the input value when at least one input with this name exists, otherwise the
        /// metaItem attribute. Any value that is not a string comes back as null because of the as
        /// cast.
        /// </summary>
        private string GetSetting(MIRORELContext data, MIRORELItem metaItem, string name)
        {
            object value = null;
            if (data.GetInputCount(name) > 0)
            {
                value = data.GetInput(name, 0);
				// When ServerBootstrap.IsConnectEnabled() is true and the SMTPPassword input
				// matches the row of asterisks under this StringsEqual comparison, the stored
				// password replaces the input value.
				if (ServerBootstrap.IsConnectEnabled() && ByteConverter.EqualsOrdinalIgnoreCase(name, "SMTPPassword") && unauth_rst.StringsEqual((string)value, "***************", 221, 160))
				{
					value = metaItem.GetAttr(name);
				}
            }
            else
            {
                value = metaItem.GetAttr(name);
            }
            return value as string;
        }
    }

    /// <summary>
    /// Writes extended request log rows to app_requests, including time, status and error, inside
    /// one transaction per Exec call.
    /// </summary>
    public class SetAPIRequestLogs : OracleSchemaBuilder, MIRORELOperation
    {
        /// <summary>
        /// Shared by every instance of this class. It stays null until the first purge, so the
        /// first Exec in the process always purges.
        /// </summary>
        private static FlexDate nextCleanup;
        public string Info()
        {
			string strInfo = @"<mirorel:info desc='Sets the request log.'><input name='url#' description='The URL of the request.'/><input name='script#' description='The user.'/><input name='timestamp#' description='The time when the request was handled.'/><input name='method#' description='The HTTP method.'/><input name='user#' description='The user.'/><input name='remoteip#' description='The remote IP address from the request.'/><input name='bytes#' description='The size of the request.'/><input name='time#' description='The time of the request spending.'/><input name='status#' description='The status of the request result.'/><input name='error#' description='The error of the request.'/></mirorel:info>";
            return strInfo;
        }

        /// <summary>
        /// One row is inserted per url input. The other fields are read at the same index, and a
        /// missing one becomes an empty string.
        /// </summary>
        public void Exec(MIRORELContext data)
        {
            try
            {
                BeginTrans(data);
				
				for (int i=0; i<data.GetInputCount("url"); i++)
				{
					// Coalescing to "" lets the string casts and Length checks below work when an
					// indexed input is absent.
					object timestamp = StringUtil.Coalesce(data.GetInput("timestamp",i),"");
					object remoteip = StringUtil.Coalesce(data.GetInput("remoteip",i),"");
					object method = StringUtil.Coalesce(data.GetInput("method",i),"");
					object url = StringUtil.Coalesce(data.GetInput("url",i),"");
					// The table input is stored in the script column; see the @script parameter in
					// InsertRequestLog.
					object table = StringUtil.Coalesce(data.GetInput("table",i),"");
					object user = StringUtil.Coalesce(data.GetInput("user",i),"");
					object bytes = StringUtil.Coalesce(data.GetInput("bytes",i),"");
					object time = StringUtil.Coalesce(data.GetInput("time",i),"");
					object status = StringUtil.Coalesce(data.GetInput("status",i),"");
					object error = StringUtil.Coalesce(data.GetInput("error",i),"");

					
					// url is capped at 1500 characters, table at 250 and error at 8000. For
					// example, a 2000-character url keeps its first 1500.
					if (((string)url).Length > 1500)
					{
						url = ((string)url).Substring(0,1500);
					}
					if (((string)table).Length > 250)
					{
						table = ((string)table).Substring(0,250);
					}
					if (((string)error).Length > 8000)
					{
						error = ((string)error).Substring(0,8000);
					}
					InsertRequestLog((string)timestamp, (string)remoteip, (string)method, (string)url, (string)table, (string)user, (string)bytes, (string)time, (string)status, (string)error);
				}
            }
            catch (Exception ex)
            {
				// Any insert failure is rethrown as a MIRORELException tagged appapirequestlogs,
				// with the text from GetExceptionText.
				throw new MIRORELException("appapirequestlogs", MimeCodecException.GetExceptionText(ex));
            }
            finally
            {
                // The purge runs whether or not the inserts succeeded, before EndTrans, so it
                // shares the same transaction.
                try
                {
					//clean the old data to save space
					PurgeOldRequests();
                }
                catch (Exception ex)
                {
					throw new MIRORELException("appapirequestlogs", MimeCodecException.GetExceptionText(ex));
                }
                m_transactionUtil.EndTrans();
            }
        }

		/// <summary>
		/// Inserts one row through m_transactionUtil. PrepareSql is called first so the parameters
		/// added here belong to this statement only.
		/// </summary>
		public void InsertRequestLog(string timestamp, string remoteip, string method, string url, string table, string user, string bytes, string time, string status, string error)
		{
            string sql = "INSERT INTO [app_requests]([url], [script], [timestamp], [method], [user], [remoteip], [bytes], [time], [status], [error]) VALUES(@url, @script, @timestamp, @method, @username, @remoteip, @bytes, @time, @status, @error)";
            m_transactionUtil.PrepareSql();
            m_transactionUtil.AddParam("url", url);
            m_transactionUtil.AddParam("script", table);
            // The timestamp string is parsed with FlexDate.TryParse and bound as a DateTime.
            m_transactionUtil.AddParam("timestamp", FlexDate.TryParse(timestamp).ToDateTime(), 5);
            m_transactionUtil.AddParam("method", method);
            m_transactionUtil.AddParam("username", user);
            m_transactionUtil.AddParam("remoteip", remoteip);
            // bytes and time are converted by IntParser.ToInt before binding. The extra arguments
            // are passed exactly as shown.
            m_transactionUtil.AddParam("bytes", IntParser.ToInt(bytes, '\u0008', 55), 2);
            m_transactionUtil.AddParam("time", IntParser.ToInt(time, 'ʴ', 651), 2);
            m_transactionUtil.AddParam("status", status);
            m_transactionUtil.AddParam("error", error);
            m_transactionUtil.ExecuteNonQuery(sql);
		}
		
		/// <summary>
		/// Runs the delete only when nextCleanup is unset or FlexDate.Empty() has more ticks than
		/// it.
		/// </summary>
		public void PurgeOldRequests()
		{
			if(nextCleanup == null || FlexDate.Empty().GetTicks() > nextCleanup.GetTicks()) 
			{
				FlexDate cutoff = FlexDate.Empty();
				// The cutoff is FlexDate.Empty() shifted back 30 years. It is formatted as
				// yyyy-MM-dd and parsed again, so the time of day is dropped before binding.
				cutoff.AddYears(-30);

				m_transactionUtil.PrepareSql();
				m_transactionUtil.AddParam("timestamp", FlexDate.TryParse(cutoff.FormatWith("yyyy-MM-dd")).ToDateTime(), 5);
				string sql = "DELETE FROM [app_requests] WHERE [timestamp]<@timestamp";
				m_transactionUtil.ExecuteNonQuery(sql);
				// The next purge is allowed only once FlexDate.Empty() passes a point one year on
				// from now.
				nextCleanup = FlexDate.Empty();
				nextCleanup.AddYears(1);
			}
			
		}
    }

    /// <summary>
    /// Writes application log rows to app_logs. The type, script, message and timestamp inputs
    /// share an index.
    /// </summary>
    public class SetAppLogs : OracleSchemaBuilder, MIRORELOperation
    {
		static FlexDate nextCleanup;
        public string Info()
        {
			string strInfo = @"<mirorel:info desc='Sets the app log.'><input name='type#' description='The type of log message.' def='Info'/><input name='script#' description='The app causing the error.'/><input name='message#' description='The message.'/><input name='timestamp#' description='The time when the event occurred.'/></mirorel:info>";
            return strInfo;
        }

        public void Exec(MIRORELContext data)
        {
			Object script = "";
			Object message = "";
			Object timestamp = "";

			Object type = "";
            try
            {
                BeginTrans(data);
				
				// The loop count comes from the type inputs, so a message without a matching type
				// input is not written.
				for (int i=0; i<data.GetInputCount("type"); i++)
				{
					type = data.GetInput("type",i);
					// Known types in any letter case are rewritten to a fixed spelling; for
					// example, "ERROR" becomes "Error". Any other value is stored unchanged.
					if(ByteConverter.EqualsOrdinalIgnoreCase(Convert.ToString(type), "info"))
					{
						type = "Info";
					}
					if(ByteConverter.EqualsOrdinalIgnoreCase(Convert.ToString(type), "error"))
					{
						type = "Error";
					}
					if(ByteConverter.EqualsOrdinalIgnoreCase(Convert.ToString(type), "warning"))
					{
						type = "Warning";
					}
					if(ByteConverter.EqualsOrdinalIgnoreCase(Convert.ToString(type), "debug"))
					{
						type = "Debug";
					}
					if(ByteConverter.EqualsOrdinalIgnoreCase(Convert.ToString(type), "verbose"))
					{
						type = "Verbose";
					}
					script = data.GetInput("script",i);
					message = data.GetInput("message",i);
					timestamp = data.GetInput("timestamp",i);
					
					// script is capped at 250 characters only when it is not null. message is
					// capped at 8000 only when it is a string.
					if (!(script == null) && (((string)script).Length > 250))
					{
						script = ((string)script).Substring(0,250);
					}
					if((message is string) && ((string)message).Length > 8000)
					{
						message = ((string)message).Substring(0,8000);
					}
					InsertLog((string)timestamp, (string)type, (string)script, (string)message);
				}
            }
            catch (Exception e)
            {
            }
            finally
            {
                try
                {
					//clean the old data to save space
					PurgeOldLogs(data);
                }
                catch (Exception e)
                {
                }

                // EndTrans is called only when m_transactionUtil has been set.
                if (m_transactionUtil != null)
                {
                    m_transactionUtil.EndTrans();
                }
            }
        }

		public void InsertLog(string timestamp, string type, string script, string message)
		{
            string sql = "INSERT INTO [app_logs]([type], [script], [message], [timestamp]) VALUES(@type, @script, @message, @timestamp)";
            m_transactionUtil.PrepareSql();
            m_transactionUtil.AddParam("type", type);
            m_transactionUtil.AddParam("script", script);
            m_transactionUtil.AddParam("message", message);
            m_transactionUtil.AddParam("timestamp", FlexDate.TryParse(timestamp).ToDateTime(), 5);
            m_transactionUtil.ExecuteNonQuery(sql);
		}
		
		/// <summary>
		/// Uses the same schedule as the request purge, but reads the retention from the
		/// settings:autotaskinterval value returned by the Settings feed.
		/// </summary>
		public void PurgeOldLogs(MIRORELContext data)
		{
			if(m_transactionUtil != null && (nextCleanup == null || FlexDate.Empty().GetTicks() > nextCleanup.GetTicks())) 
			{
				MIRORELItem config = data.CreateItem();
				config.SetAttr("settings:autotaskinterval","");
				MIRORELItem[] result = data.GetFeed(new Settings(), config, data.GetMetaItem());
				// The default is 30. It is also used when the feed returns nothing or the value
				// does not convert to an int. The number is applied through AddYears, so a setting
				// of 2 deletes rows older than FlexDate.Empty() minus two years.
				int interval = 30;
				if ((result != null && result.Length > 0))
				{
					interval = StringUtil.ToInt(result[0].GetAttr("settings:autotaskinterval"), 30);
				}
				FlexDate cutoff = FlexDate.Empty();
				cutoff.AddYears(-interval);

				m_transactionUtil.PrepareSql();
				m_transactionUtil.AddParam("timestamp", FlexDate.TryParse(cutoff.FormatWith("yyyy-MM-dd")).ToDateTime(), 5);
				string sql = "DELETE FROM [app_logs] WHERE [timestamp]<@timestamp";
				m_transactionUtil.ExecuteNonQuery(sql);
				nextCleanup = FlexDate.Empty();
				nextCleanup.AddYears(1);
			}
			
		}
    }

    /// <summary>
    /// Writes basic request rows (url, script, timestamp, method, user, remoteip, bytes) to
    /// app_requests. Its purge retention comes from settings.
    /// </summary>
    public class SetRequestLogs : OracleSchemaBuilder, MIRORELOperation
    {
		private static FlexDate nextCleanup;
        public string Info()
        {
			string strInfo = @"<mirorel:info desc='Sets the request log.'><input name='url#' description='The URL of the request.'/><input name='script#' description='The user.'/><input name='timestamp#' description='The time when the request was handled.'/><input name='method#' description='The HTTP method.'/><input name='user#' description='The user.'/><input name='remoteip#' description='The remote IP address from the request.'/><input name='bytes#' description='The size of the request.'/></mirorel:info>";
            return strInfo;
        }

        public void Exec(MIRORELContext data)
        {
            try
            {
                BeginTrans(data);
				
				// Only user is coalesced to "". The other inputs are cast as they are, so a
				// missing value is passed on as null.
				for (int i=0; i<data.GetInputCount("url"); i++)
				{
					object timestamp = data.GetInput("timestamp",i);
					object remoteip = data.GetInput("remoteip",i);
					object method = data.GetInput("method",i);
					object url = data.GetInput("url",i);
					object script = data.GetInput("script",i);
					object user = StringUtil.Coalesce(data.GetInput("user",i),"");
					object bytes = data.GetInput("bytes",i);
					
					// url is capped at 1500 characters and script at 250, each only when the value
					// is a string.
					if((url is string) && ((string)url).Length > 1500)
					{
						url = ((string)url).Substring(0,1500);
					}
					if((script is string) && ((string)script).Length > 250)
					{
						script = ((string)script).Substring(0,250);
					}
					InsertRequestLog((string)timestamp, (string)remoteip, (string)method, (string)url, (string)script, (string)user, (string)bytes);
				}
            }
            catch (Exception e)
            {
				// Insert failures are rethrown as a MIRORELException tagged apprequestlogs.
				throw new MIRORELException("apprequestlogs", MimeCodecException.GetExceptionText(e));
            }
            finally
            {
                try
                {
					//clean the old data to save space
					PurgeOldRequests(data);
                }
                catch (Exception e)
                {
					throw new MIRORELException("apprequestlogs", MimeCodecException.GetExceptionText(e));
                }

                m_transactionUtil.EndTrans();
            }
        }

		/// <summary>
		/// Inserts one row without the time, status and error columns.
		/// </summary>
		public void InsertRequestLog(string timestamp, string remoteip, string method, string url, string script, string user, string bytes)
		{
            string sql = "INSERT INTO [app_requests]([url], [script], [timestamp], [method], [user], [remoteip], [bytes]) VALUES(@url, @script, @timestamp, @method, @username, @remoteip, @bytes)";
            m_transactionUtil.PrepareSql();
            m_transactionUtil.AddParam("url", url);
            m_transactionUtil.AddParam("script", script);
            m_transactionUtil.AddParam("timestamp", FlexDate.TryParse(timestamp).ToDateTime(), 5);
            m_transactionUtil.AddParam("method", method);
            m_transactionUtil.AddParam("username", user);
            m_transactionUtil.AddParam("remoteip", remoteip);
            m_transactionUtil.AddParam("bytes", IntParser.ToInt(bytes, 'ʾ', 641), 2);
            m_transactionUtil.ExecuteNonQuery(sql);
		}
		
		/// <summary>
		/// Deletes app_requests rows older than the configured interval in years, with 30 as the
		/// default. It runs only when m_transactionUtil exists and the shared nextCleanup time has
		/// passed.
		/// </summary>
		public void PurgeOldRequests(MIRORELContext data)
		{
			if(m_transactionUtil != null && (nextCleanup == null || FlexDate.Empty().GetTicks() > nextCleanup.GetTicks())) 
			{
				MIRORELItem config = data.CreateItem();
				config.SetAttr("settings:autotaskinterval","");
				MIRORELItem[] result = data.GetFeed(new Settings(), config, data.GetMetaItem());
				int interval = 30;
				if ((result != null && result.Length > 0))
				{
					interval = StringUtil.ToInt(result[0].GetAttr("settings:autotaskinterval"), 30);
				}
				FlexDate cutoff = FlexDate.Empty();
				cutoff.AddYears(-interval);

				m_transactionUtil.PrepareSql();
				m_transactionUtil.AddParam("timestamp", FlexDate.TryParse(cutoff.FormatWith("yyyy-MM-dd")).ToDateTime(), 5);
				string sql = "DELETE FROM [app_requests] WHERE [timestamp]<@timestamp";
				m_transactionUtil.ExecuteNonQuery(sql);
				nextCleanup = FlexDate.Empty();
				nextCleanup.AddYears(1);
			}
			
		}
    }
}
