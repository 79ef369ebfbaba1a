/*
 * An ASP.NET panel that turns its attribute pairs, literal child text, nested panels and
 * link-button markup into a script, then hands that script to an engine object shared per
 * application path. When an HttpContext exists, the constructor fetches or creates that engine
 * under a lock and takes an operation context for the panel. Process runs at PreRender when F is
 * true and otherwise at render time, and RenderControl then writes the output through Q. Tags
 * written as asp:linkbutton become nFB buttons whose links post back "name::argument" to their
 * parent, and RaisePostBackEvent splits that into an nFa passed to event a.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.UI;

namespace kwo170n
{
	[System.Web.UI.ControlBuilder(typeof(nFQ))]
	public partial class nFY : System.Web.UI.WebControls.Panel, System.Web.UI.IPostBackEventHandler, IItemCallback
	{
		protected virtual void OnCommand(nFa e)
		{
			// With no subscribers to event a, the command is dropped without error.
			if (commandHandlers is null)
			{
				return;
			}
			commandHandlers(this, e);
		}

		public virtual void RaisePostBackEvent(string eventArgument)
		{
			string targname = null;
			string targarg = null;
			// Text before the first "::" is the command name and the rest is the argument; without
			// "::" both stay null. Example: "del::42" gives sso 3, name "del", then sso 5 and
			// argument "42".
			int sso = eventArgument.IndexOf("::");
			if (sso > - 1)
			{
				targname = eventArgument.Substring(0, sso);
				sso = sso + 2;
				targarg = eventArgument.Substring(sso, eventArgument.Length - sso);
			}
			nFa eventData = new nFa(targname, targarg);
			OnCommand(eventData);
		}

		/// <summary>
		/// Backs event b and is invoked from kx for each processed script item.
		/// </summary>
		private nFY.HL itemProcessed;
		private bool readRequest;
		/// <summary>
		/// -1 means all results, and the S setter maps every value below 1 to -1.
		/// </summary>
		private int pageSize;
		/// <summary>
		/// Children that Process cannot turn into script text are kept here and rendered later, by
		/// kx, into state.j.
		/// </summary>
		private System.Collections.ArrayList deferredControls;
		internal nk A;
		internal IOperationContext cxn;
		internal nnH cxo;
		internal nnp cxp;
		private nFY.Hs commandHandlers;
		[Description("Fired on each item processed by the panel.")]
		public event nFY.HL b
		{
			// The Synchronized accessors lock the instance, so concurrent add and remove calls
			// cannot lose a delegate from the multicast chain.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				itemProcessed = (HL) Delegate.Combine(itemProcessed, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				itemProcessed = (HL) Delegate.Remove(itemProcessed, value);
			}
		}

		private pH.y state;
		public nFY()
		{
			// Defaults: processing at render time (S false), no operation call (W empty) and no
			// page (Y -1).
			state = new pH.y();
			Q = new nFw();
			readRequest = false;
			state.S = false;
			state.W = "";
			state.Y = -1;
			pageSize = -1;
			state.F = null;
			deferredControls = new System.Collections.ArrayList();
			state.j = null;
			A = new nk();
			cxn = null;
			cxo = null;
			// Without an HttpContext, cxp, cxn and cxo stay null and no PreRender hook is
			// attached, so Process later returns before running the script.
			bool hasContext = Context is object;
			if (!hasContext)
			{
				return;
			}
			string appPath = Context.Request.PhysicalApplicationPath;
			string binPath = Context.Server.MapPath("~/bin");
			// A string literal is interned, so every instance in the AppDomain locks the same
			// object; this makes the check-and-create below store at most one nnp per application
			// path.
			string syncRoot = "v2";
			Monitor.Enter(syncRoot);
			try
			{
				cxp = (nnp) Context.Application["MelmeTro.MIRORELEngine" + appPath];
				if (cxp is null)
				{
					cxp = new nnp(appPath, binPath);
					Context.Application["MelmeTro.MIRORELEngine" + appPath] = cxp;
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			// Each panel gets its own operation context from the shared engine, with Q as its
			// output target.
			cxn = cxp.T(new nEX(this), null, (Eg) Q);
			cxo = ((Zv) cxn).O();
			PreRender += OnPanelPreRender;
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("Querystring formatted input for MelmeTro Panel")]
		public string K
		{
			get
			{
				// Keyed by UniqueID so the input survives postbacks in ViewState; null when never
				// set.
				object stored = ViewState[this.UniqueID + "_Input"];
				string input;
				if (stored is object)
				{
					input = (string) stored;
				}
				else
				{
					input = null;
				}
				return input;
			}
			set
			{
				ViewState[this.UniqueID + "_Input"] = value;
			}
		}

		[Browsable(true), DefaultValue(""), Description("Optional operation (feed) to call.")]
		public string H
		{
			get
			{
				return state.W;
			}
			set
			{
				state.W = value;
			}
		}

		[Browsable(true), DefaultValue(-1), Description("The desired page of the result.")]
		public int R
		{
			get
			{
				return state.Y;
			}
			set
			{
				state.Y = value;
			}
		}

		[Browsable(true), DefaultValue(-1), Description("The desired page size, -1 indicates all results.")]
		public int S
		{
			get
			{
				return pageSize;
			}
			set
			{
				// Example: 0 becomes -1 (all results), while 25 is kept.
				if (value < 1)
				{
					value = -1;
				}
				pageSize = value;
			}
		}

		[Browsable(true), DefaultValue(false), Description("Enables or disables reading the request. The form variables override the query string.")]
		public bool w
		{
			get
			{
				return readRequest;
			}
			set
			{
				readRequest = value;
			}
		}

		[Browsable(true), DefaultValue(false), Description("Enables processing the Panel before Render - useful in scenarios where the MIRORELScript needs to change response headers.")]
		public bool F
		{
			get
			{
				return state.S;
			}
			set
			{
				state.S = value;
			}
		}

		public void y(string e, string f)
		{
			// Pairs stored in A become mirorel:set elements in the generated script.
			A[e] = f;
		}

		private string BuildScript()
		{
			// Used for nested panels: the set elements come first, then the optional call opening,
			// then literal text and deeper panels, then the call closing. Link buttons and other
			// controls are left out here.
			string script = "";
			string call = "";
			string callEnd = "";
			foreach (string key in A.y())
			{
				// SecurityElement.Escape replaces quotes, ampersands and angle brackets with XML
				// entities, so keys and values stay inside their attribute.
				script = string.Concat(script, "<mirorel:set attr=\"", System.Security.SecurityElement.Escape(key), "\" value=\"", System.Security.SecurityElement.Escape(A[key]), "\"/>\r\n");
			}
			if (state.W != null && state.W != "")
			{
				call = "<mirorel:call op=\"" + state.W;
				// Paging is added only when both numbers are positive. Example: W "list", Y 2,
				// size 10 gives <mirorel:call op="list" page="2" pagesize="10">.
				if (state.Y > 0 && pageSize > 0)
				{
					call = string.Concat(call, "\" page=\"", state.Y, "\" pagesize=\"", pageSize);
				}
				call = call + "\">\r\n";
				callEnd = "<mirorel:push/></mirorel:call>\r\n";
			}
			script = script + call;
			foreach (Control control in Controls)
			{
				if (control is LiteralControl)
				{
					script = script + ((LiteralControl) control).Text;
				}
				else if (control is nFY)
				{
					script = script + ((nFY) control).BuildScript();
				}
			}
			script = script + callEnd;
			return script;
		}

		public override void RenderControl(HtmlTextWriter e)
		{
			// Process runs here only when F is false, but output is written through Q in both
			// cases.
			bool renderNow = !state.S;
			if (renderNow)
			{
				Process();
			}
			Q.i(e);
		}

		private void OnPanelPreRender(object sender, EventArgs args)
		{
			bool processBeforeRender = state.S;
			if (processBeforeRender)
			{
				Process();
			}
		}

		private void Process()
		{
			if (K is object)
			{
				// A pair without "=" is skipped, and text after a second "=" is dropped.
				string[] result = K.Split(new char[] { '&' });
				int counter = 0;
				while (counter < result.Length)
				{
					string pair = result[counter];
					string[] data = pair.Split(new char[] { '=' });
					if (data.Length > 1)
					{
						y(data[0], data[1]);
					}
					++counter;
				}
			}
			// Without a context, the parsed pairs are stored but no script runs.
			if (Context is null)
			{
				return;
			}
			try
			{
				try
				{
					StringBuilder script = new StringBuilder();
					string call = "";
					string callEnd = "";
					foreach (string key in A.y())
					{
						script.AppendFormat("<mirorel:set attr=\"{0}\" value=\"{1}\"/>\r\n", System.Security.SecurityElement.Escape(key), System.Security.SecurityElement.Escape(A[key]));
					}
					// Unlike BuildScript, the call wrapper is not inlined here; it is passed
					// separately to state.F.j as call and callEnd.
					foreach (Control control in Controls)
					{
						if (control is LiteralControl)
						{
							script.Append(((LiteralControl) control).Text);
						}
						else if (control is nFY)
						{
							script.Append(((nFY) control).BuildScript());
						}
						else if (control is nFB)
						{
							// The StringWriter wraps the same StringBuilder, so the button's
							// rewritten markup is appended straight into the script text.
							StringWriter stringWriter = new StringWriter(script);
							HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
							control.RenderControl(htmlWriter);
						}
						else
						{
							deferredControls.Add(control);
						}
					}
					cxp.L(cxn, nFg.y().Re());
					state.F = new nkB((string) null);
					if (state.W != null && state.W != "")
					{
						call = "<mirorel:call op=\"" + state.W;
						if (state.Y > 0 && pageSize > 0)
						{
							call = string.Concat(call, "\" page=\"", state.Y, "\" pagesize=\"", pageSize);
						}
						call = call + "\">\r\n";
						callEnd = callEnd + "<mirorel:push/></mirorel:call>\r\n";
					}
					// The executing file path is passed both lowercased and in its original case.
					string filePath = Context.Server.MapPath(Context.Request.CurrentExecutionFilePath).ToLower();
					state.F.j(filePath, Context.Server.MapPath(Context.Request.CurrentExecutionFilePath), script.ToString(), call, callEnd);
					state.F.Ro(((Zv) cxn).O());
				}
				catch (Exception ex)
				{
					try
					{
						// The message is HTML-encoded and written to Q as a red paragraph, then
						// the stack trace and debug text are logged. Failures during this
						// reporting are swallowed so that rendering can continue.
						byte[] message = Su.hd(string.Concat("<p><font color=red>", System.Web.HttpUtility.HtmlEncode(ex.Message), "</font></p>"));
						Q.Write(message, 0, message.Length);
						cxp.L().g(ex.StackTrace, ex);
						string debug = ((Zv) cxn).O().C();
						cxp.L().m("debug1", debug);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
			}
		}

		public void kx(IScriptItem e)
		{
			// Runs once per script item through IItemCallback: it raises event b, then renders
			// every deferred control into state.j.
			if (itemProcessed is object)
			{
				itemProcessed(this, e);
			}
			foreach (Control control in deferredControls)
			{
				control.RenderControl(state.j);
			}
		}

		public delegate void HL(object p0, IScriptItem p1);

		public event nFY.Hs a
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				commandHandlers = (Hs) Delegate.Combine(commandHandlers, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				commandHandlers = (Hs) Delegate.Remove(commandHandlers, value);
			}
		}

		public delegate void Hs(object p0, nFa p1);
	}

	public class nFa : System.EventArgs
	{
		private string commandName;
		private EdY.SharedText argument = new EdY.SharedText();
		public nFa(string name, string value)
		{
			commandName = name;
			// The argument is kept in a SharedText and read back through W.
			argument.F = value;
		}

		public string o
		{
			get
			{
				return commandName;
			}
		}

		public string W
		{
			get
			{
				object stored = this.argument.F;
				return (string) stored;
			}
		}
	}

	public class nFQ : System.Web.UI.ControlBuilder
	{
		public override Type GetChildControlType(string tagName, IDictionary attribs)
		{
			// Lowercasing makes the tag match case-insensitive, so "ASP:LinkButton" also becomes
			// an nFB.
			tagName = tagName.ToLower();
			if (tagName == "asp:linkbutton")
			{
				return typeof(nFB);
			}
			else
			{
				return base.GetChildControlType(tagName, attribs);
			}
		}
	}

	public class nFB : System.Web.UI.WebControls.LinkButton
	{
		//This class is used to uniquely identify the linkbutton so the click can be handled
		public override void RenderControl(HtmlTextWriter writer)
		{
			StringBuilder builder = new StringBuilder();
			TextWriter stringWriter = new StringWriter(builder);
			HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
			base.RenderControl(htmlWriter);
			// The postback reference targets Parent with "CommandName::CommandArgument", and the
			// Regex replaces every href in the rendered markup. Example: CommandName "del" and
			// argument "42" post back "del::42". A "::" inside CommandName moves the split point.
			string href = string.Format("href=\"javascript:{0}\"", Page.GetPostBackEventReference(Parent, CommandName + "::" + CommandArgument));
			string html = Regex.Replace(builder.ToString(), "href=\"[^\"]*\"", href);
			writer.Write(html);
		}
	}

	public class nFO : System.Web.IHttpModule
	{
		public void Dispose()
		{
		}

		/// <summary>
		/// Init attaches no handlers, so registering this module changes no request processing.
		/// </summary>
		public void Init(System.Web.HttpApplication application)
		{
		}

		internal sealed class i
		{
			internal npZ M;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct J
		{
			internal EHO N;
			internal bool u;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct P
		{
			internal bool J;
			internal bool i;
			internal int cxr;
			internal int C;
			internal bool H;
			internal bool t;
			internal byte[] E;
			internal byte[] g;
			internal byte[] l;
		}
	}
}
