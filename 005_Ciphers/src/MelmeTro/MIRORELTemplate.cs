/*
 * An ASP.NET page that renders templates through a MIRORELEngine that writes to the template
 * stream. The response stream is also wired when OutputOptions.R is "info". Before running a
 * template, it looks for a ".rst" resource that wraps it, either as a file beside the template or
 * as a compiled "._rst" type. If one is found, it registers a "_master" item whose "content" names
 * the template and calls the resource instead. Existing templates prefer the file resource and
 * missing ones prefer the compiled resource. Failing all that, it tries a compiled template type
 * and then answers 404.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Resources;
using System.CodeDom.Compiler;
using MelmeTro;
using Ciphers;

namespace MelmeTro
{	
	public class MIRORELTemplate : System.Web.UI.Page, IRequiresSessionState
	{
		/// <summary>
		/// Holds the engine in its w field. It stays null until OnInit creates the engine, which
		/// Page_Error checks before logging.
		/// </summary>
		private AssemblyCache.r engineHolder;
		internal ArgumentTable pageState;
		
		public MIRORELTemplate()
		{
			engineHolder.w = null;
			pageState = new ArgumentTable();
			
			int h = 0;
			
			try
			{
				h = Context.Request.QueryString.Count;
			}
			catch(HttpRequestValidationException)
			{
			}
		}

		protected override void OnInit(EventArgs e) 
		{
			string querystring = Context.Request.QueryString.ToString();
			string appl_path = Context.Server.MapPath("~/bin");

			engineHolder.w = new MIRORELEngine(querystring, appl_path);

			// The template stream is always the response output, and the response stream joins it
			// only in "info" mode below.
			engineHolder.w.SetTemplateStream(Context.Response.OutputStream);

			engineHolder.w.SetInput(Context.Request);

			FeedContext rh = (FeedContext)((MirorelCallContext)engineHolder.w.w).GetUnderlyingContext();

			string tmp = (rh.OutputOptions.R);
			// Only the exact, case-sensitive value "info" wires the response stream as well.
			if(tmp.Equals("info"))
				engineHolder.w.SetResponseStream(Context.Response.OutputStream);

			string template = StringUtil.ResolveFullPath(rh, Context.Request.RawUrl);
			string template_resource = null;
			// When the path cannot be resolved, template_resource stays null and the "is string"
			// tests below are false.
			if (template != null)
				template_resource = template + ".rst";

			string rw = Context.Request.AppRelativeCurrentExecutionFilePath.Replace("~/", "");
			// For example rw "a/b.mirorel" gives "a/b.mirorel.rst", and the compiled lookup uses its file
			// name plus "._rst".
			string res_path = rw + ".rst";


			if(File.Exists(template))
			{
				if((template_resource is string) && File.Exists(template_resource))
				{
					// "_master" is fetched or created, its name added to OutputOptions.N and its
					// "content" set, all before the resource is called. In this branch "content"
					// is the template's full path.
					AnnotationSource m = (AnnotationSource)rh.GetOrCreateItem("_master");
					rh.OutputOptions.N.Add("_master");
					m.kf("content", template);
					engineHolder.w.Call(template_resource);
				}
				else if((rh.GetRenderer().ResolveType(CodeBuilder.GetFileName(res_path) + "._rst", 5)) != null)
				{
					AnnotationSource m = (AnnotationSource)rh.GetOrCreateItem("_master");
					rh.OutputOptions.N.Add("_master");
					m.kf("content", template);
					engineHolder.w.Call("compiled://" + res_path);
				}
				else
				{
					engineHolder.w.Call(template);
				}
			}
			else
			{
				// The template file is missing, so the compiled resource is tried before the file
				// resource, the reverse of the branch above. "content" then gets the app-relative
				// path rw rather than a full path.
				if((rh.GetRenderer().ResolveType(CodeBuilder.GetFileName(res_path) + "._rst", 5)) != null)
				{
					AnnotationSource m = (AnnotationSource)rh.GetOrCreateItem("_master");
					rh.OutputOptions.N.Add("_master");
					m.kf("content", rw);
					engineHolder.w.Call("compiled://" + res_path);
				}
				else if((template_resource is string) && File.Exists(template_resource))
				{ 
					AnnotationSource m = (AnnotationSource)rh.GetOrCreateItem("_master");
					rh.OutputOptions.N.Add("_master");
					m.kf("content", rw);
					engineHolder.w.Call(template_resource);
				}
				else
				{
					// Last fallback: a compiled type named from rw, built the same way as in the
					// data handlers.
					string ext = CodeBuilder.GetClassName(rw);
					if(rh.GetRenderer().ResolveType(CodeBuilder.GetFileName(rw)+"."+ext, 5) != null)
						engineHolder.w.Call("compiled://" + rw);
					else
						Response.StatusCode = 404;
				}
			}

			engineHolder.w.LogRequest();

			this.Visible = false;

			// The base stream's A is called only after the template has run and the request was
			// logged.
			if(rh.BaseStream != null)
				rh.BaseStream.A();
		}

		/// <summary>
		/// Writes an HTML fragment. Only MIRORELException supplies a code. The message and URL are
		/// HTML-encoded because both can carry request text.
		/// </summary>
		protected void Page_Error(object sender, EventArgs e)
		{
			Exception exc = Server.GetLastError();
			// Any exception other than MIRORELException reports this fixed text in place of a
			// code.
			string code = "Code is not available, only MelmeTro exceptions have a code.";

			if (exc is MIRORELException)
				code = ((MIRORELException)exc).Code.ToString();

			if (engineHolder.w != null)
				engineHolder.w.LogException("An error was encountered while processing the template: " + Request.RawUrl, exc); 

			string strout = "";

			// The code is written without encoding, because it is either the fixed text above or
			// MIRORELException.Code as text.
			strout += "<br><b>Code</b>: " + code;
			strout += "<br><b>Error</b>: " + HttpUtility.HtmlEncode(exc.Message);
			strout += "<br><b>URL</b>: " + HttpUtility.HtmlEncode(Request.RawUrl);

			Response.Write(strout.ToString());
			// Clearing the error stops ASP.NET from showing its default error page after this
			// fragment.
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
