/*
 * An ASP.NET page that, during initialization, runs the script matching the request URL through a
 * new MIRORELEngine and writes the engine's output straight to the response. It first resolves a
 * script file on disk from the raw URL. If there is none, it looks for a compiled type named from
 * the app-relative path. If neither exists, it answers 404. The engine lives in the session field
 * so Page_Error can log to it, and the page is hidden so its own rendering adds nothing after the
 * engine's output.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using MelmeTro;
using Ciphers;
using System.Web.SessionState;

namespace MelmeTro
{
	public class MIRORELData : System.Web.UI.Page, IReadOnlySessionState, IRequiresSessionState
	{
		WildcardFilter.EngineSession session;

		public MIRORELData()
		{
			// Engine starts null so Page_Error can tell whether OnInit got as far as creating an
			// engine.
			session.Engine = null;
			session.Provider = new ArgumentTable();
		}
	
		protected override void OnInit(EventArgs e) 
		{
			string querystring = Context.Request.QueryString.ToString();
			string appl_path = Context.Server.MapPath("~/bin");

			// The engine is given the raw query string and the physical path of the application's
			// bin folder.
			session.Engine = new MIRORELEngine(querystring, appl_path);
			session.Engine.SetResponseStream(Context.Response.OutputStream);
			// Output goes through the response stream wired above, while the template stream is
			// set to null; MIRORELTemplate does the opposite.
			session.Engine.SetTemplateStream(null);

			session.Engine.SetInput(Context.Request);
			session.Engine.SetOdataInput(Context.Request);

			// Both casts throw InvalidCastException if the engine's context is not a
			// MirorelCallContext wrapping a FeedContext.
			FeedContext rh = (FeedContext)((MirorelCallContext)session.Engine.w).GetUnderlyingContext();
			string template = StringUtil.ResolveFullPath(rh, Context.Request.RawUrl);
			// A script file on disk wins over a compiled type for the same path.
			if(File.Exists(template))
			{
				session.Engine.Call(template);
			}
			else
			{
				// For example "~/a/b.x" becomes "a/b.x". The type looked up is
				// CodeBuilder.GetFileName of that path, a dot, and the value
				// CodeBuilder.GetClassName returns.
				string tpath = Context.Request.AppRelativeCurrentExecutionFilePath.Replace("~/", "");
				string ext = CodeBuilder.GetClassName(tpath);
				if(rh.GetRenderer().ResolveType(CodeBuilder.GetFileName(tpath)+"."+ext, 5) != null)
					session.Engine.Call("compiled://" + tpath);
				else
					Context.Response.StatusCode = 404;
			}

			// Reached on the file, compiled and 404 paths alike, so every request that gets
			// through OnInit is logged.
			session.Engine.LogRequest();
			// Hiding the page stops it rendering its own markup after the engine has written the
			// response.
			this.Visible = false;
		}
		
		protected void Page_Error(object sender, EventArgs e)
		{
			// Reports the failure as an RSS 2.0 channel carrying mirorel:ecode "page_error" and the
			// message. It is logged only if the engine was created before the failure.
			Exception exc = Server.GetLastError();
			
			// GetBaseException unwraps wrapper exceptions so the reported message is the innermost
			// cause.
			if (exc != null)
				exc = exc.GetBaseException();

			if (session.Engine != null)
				session.Engine.LogException("An error was encountered while processing the script: " + Request.RawUrl, exc); 
			
			string strout = "";

			strout += "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
			strout += "<rss version=\"2.0\" ";
			strout += "xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\">";

			strout += "<channel>";

			strout += "<generator>" + StringUtil.EscapeXml("MelmeTro - http://www.melmetro.com") + "</generator>";

			strout += "<mirorel:ecode>page_error</mirorel:ecode>";
			strout += "<mirorel:emessage>" + StringUtil.EscapeXml(exc.Message) + "</mirorel:emessage>";

			strout += "</channel></rss>";

			Response.ContentType = "application/xml";
			Response.Write(strout.ToString());

			// Clearing the error keeps ASP.NET from replacing this XML with its own error page.
			Server.ClearError();
		}

		public bool IsReusable
		{
			get
			{
				return false;
			}
		}
	}
}
