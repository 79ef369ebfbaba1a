/*
 * An IHttpHandler that runs a script for each request the same way the MIRORELData page does, with
 * an added CORS step first. It creates a MIRORELEngine and reads the "_settings" item from the
 * language service. If that item has EnableCORS set, StringUtil.ApplyCorsHeaders decides whether
 * processing goes on, and it reports a status code through a one-element array. After that, the
 * handler resolves a script file from the raw URL, falls back to a compiled type, or answers 404.
 */
using System;
using System.Data.Common;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Security;
using MelmeTro;
using Ciphers;
using System.CodeDom.Compiler;

using System.Web.Security;
using System.Security.Principal;
using System.Security.Cryptography;

namespace MelmeTro
{
	public class MIRORELDataCollection : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
	{
		/// <summary>
		/// RD is replaced on every ProcessRequest, and IsReusable returning false keeps one
		/// instance from serving two requests through this field.
		/// </summary>
		MIRORELEngine RD = null;
		ArgumentTable arguments = new ArgumentTable();

		public void ProcessRequest(HttpContext Context)
		{
			string QueryString = Context.Request.QueryString.ToString();
			string ApplPath = Context.Server.MapPath("~/bin");

			RD = new MIRORELEngine(QueryString, ApplPath);
			RD.SetResponseStream(Context.Response.OutputStream);
			RD.SetTemplateStream(null);

			RD.SetInput(Context.Request);
			RD.SetOdataInput(Context.Request, true);

			FeedContext rh = (FeedContext)((MirorelCallContext)RD.w).GetUnderlyingContext();
			MIRORELLanguageService RLS = (MIRORELLanguageService)(rh.CreateService("language.service"));
			MIRORELItem RI = RLS.GetItem("_settings") as MIRORELItem;
			// A one-element array lets ApplyCorsHeaders hand a status code back even when it ends
			// by throwing, for example 403 or 405.
			int[] StatusCode = new int[1];

			// CORS handling runs only when "_settings" exists and ExpressionEvaluator.ob turns its
			// EnableCORS attribute into true, with false as the fallback passed in.
			if (RI != null && ExpressionEvaluator.ob(RI.GetAttr("EnableCORS"), false))
			{
				try
				{
					// A false result ends the request here, before any script runs. The finally
					// block still logs it.
					if(!StringUtil.ApplyCorsHeaders(RLS, RI, (MirorelCallContext)RD.GetContext(), StatusCode))
					{
						return;
					}
				}
				catch(MIRORELException)
				{
					string reason = null;
					// Only 403 and 405 get a written reason. With any other code the response is
					// left as is and the exception is rethrown.
					if(StatusCode[0] == 403)
					{
						reason = " Forbidden error.";
					}
					else if(StatusCode[0] == 405)
					{
						reason = " Method not allowed.";
					}

					if(reason != null)
					{
						Context.Response.StatusCode = (int)StatusCode[0];
						Context.Response.Write(reason);
						Context.Response.Flush();
						// Response.End throws ThreadAbortException, so the rethrow below is
						// reached only when no reason was written.
						Context.Response.End();
					}

					throw;
				}
				finally
				{
					// Logs the CORS step whether it returns, throws or goes on. On the path that
					// goes on, LogRequest is called once more after the script.
					RD.LogRequest();
				}
			}

			rh.OutputOptions.F = null;

			string template = StringUtil.ResolveFullPath(rh, Context.Request.RawUrl);
			if(File.Exists(template))
			{
				RD.Call(template);
			}
			else
			{
				// For example "~/a/b.x" becomes "a/b.x", and the type name is
				// CodeBuilder.GetFileName of it, a dot, and the CodeBuilder.GetClassName value.
				string fp = Context.Request.AppRelativeCurrentExecutionFilePath.Replace("~/", "");
				string ext = CodeBuilder.GetClassName(fp);
				if(rh.GetRenderer().ResolveType(CodeBuilder.GetFileName(fp) + "." + ext, 5) != null)
					RD.Call("compiled://" + fp);
				else
					Context.Response.StatusCode = 404;
			}

			RD.LogRequest();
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
