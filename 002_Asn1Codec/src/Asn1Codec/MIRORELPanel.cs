using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;

namespace Asn1Codec
{
	/// <summary>
	/// MelmeTro Panel.
	/// </summary>
	/// <remarks><para>This is the main control for a panel on a page. The
	/// <see cref="QueryString"/> is a query string-formatted collection of
	/// name/value pairs that are passed to the script as attributes. To call an
	/// optional operation use <see cref="Operation"/>, optionally with
	/// <see cref="Page"/> and <see cref="PageSize"/>. Use the
	/// <see cref="ItemProcessed"/> event to handle each item in the result.</para>
	/// </remarks>
	/// <seealso cref="ItemHandler"/>
#pragma warning disable 0618
	[ControlBuilderAttribute(typeof(RssControlBuilder))]
#pragma warning restore 0618
	public class RssPanel : System.Web.UI.WebControls.Panel, IPostBackEventHandler, MelmeTro.MIRORELCallback
	{

		/// <summary>
		/// A delegate that is fired on each MIROREL item returned in a Panel query.
		/// </summary>
		public delegate void ItemHandler(object sender, MelmeTro.MIRORELItem e);
		/// <summary>
		/// A delegate that handles the post back events of a Panel.
		/// </summary>
		public delegate void PostBackHandler(object sender, RssPanelEventArgs e);

		/// <summary>
		/// An event that is fired on each MIROREL item returned in a Panel query.  
		/// </summary>
		[System.ComponentModel.Description("Fired on each item processed by the" +
			" panel.")]
		public event ItemHandler ItemProcessed;

		private string op;
		private int page;
		private int pageSize;
		private ScriptDocument sess;
		private HtmlTextWriter output;
		/// <summary>
		/// 	The attributes sent to the script as inputs.
		/// </summary>
		internal ObjectHashtable attributes;
		internal MelmeTro.MIRORELContext mirorelContext;
		internal RequestContext engineHandle;
		internal MirorelRequestHandler engine;

		/// <summary>
		/// Output buffer for the panel: Prerender and error handling write into it, and
		/// RenderControl copies it to the page writer.
		/// </summary>
		private ResponseStream inputs;
		private bool proxyEnabled;
		private bool realTime;
		/// <summary>
		/// Child controls that are neither literals, nested panels nor link buttons; FireItem
		/// renders them once per result item.
		/// </summary>
		private System.Collections.ArrayList realTimes;

		/// <summary>
		/// Required constructor, invoked by the VS builder.
		/// </summary>
		public RssPanel()
		{
			string applicationPath;
			string binPath;
			this.inputs = new ResponseStream();
			this.proxyEnabled = false;
			this.realTime = false;
			this.op = "";
			// -1 means unset; both page and page size must be positive before paging attributes
			// are added to the call.
			this.page = -1; 
			this.pageSize = -1;
			this.sess = null;
			realTimes = new System.Collections.ArrayList();
			output = null;
			attributes = new ObjectHashtable();
			mirorelContext = null;
			engineHandle = null;
			// At design time there is no HttpContext, so the engine and context are not created
			// and Prerender later returns before executing.
			if (Context == null)
				return;
			applicationPath = Context.Request.ApplicationPath;
			binPath = Context.Server.MapPath("~/bin");
			// Locks on an interned string literal, so every panel in the process serializes here
			// while looking up or creating the one engine per application path.
			lock ("v2")
			{
				// The engine is cached in Application state under a key that includes the
				// application path, so each virtual application gets its own engine.
				engine = (MirorelRequestHandler)Context.Application["MelmeTro.MIRORELEngine" +
					applicationPath];
				if (engine == null)
				{
					engine = new MirorelRequestHandler(applicationPath, binPath);
					Context.Application["MelmeTro.MIRORELEngine" + applicationPath] = engine;
				}	
			}
			// The context writes script output into this.inputs, and the FeedRequestHandler wraps
			// this panel as the callback.
			mirorelContext = engine.CreateContext(new FeedRequestHandler(this), null, this.inputs);
			engineHandle = ((OperationContext)mirorelContext).GetSource();
			// Add Prerender event.
			PreRender += new EventHandler(Prerender);
		}

		/// <summary>
		/// 	Gets, Sets the input string for a Panel.
		/// </summary>
		/// <value>
		/// 	Name/value pairs separated by '&amp;' that are passed to the script
		/// as attributes.
		/// </value>
		[System.ComponentModel.Description("Querystring formatted input for MelmeTro" +
			" Panel")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		public string QueryString
		{
			get
			{
				// Stored in ViewState keyed by ClientID, so the value survives postbacks, unlike
				// Operation, Page and PageSize, which are plain fields.
				object o = this.ViewState[this.ClientID + 
					"_Input"];
				return (string)o;
			}
			set{this.ViewState[this.ClientID + "_Input"] = 
				value;}
		}

		/// <summary>
		/// 	Gets, Sets the optional operation to call on queries.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Optional operation (feed) to call.")]
		public string Operation
		{
			get
			{
				string o = this.op;
				return o;
			}
			set{this.op = value;}
		}

		/// <summary>
		/// 	Gets, Sets the desired 'Page' of a result.
		/// </summary>
		/// <value>
		/// 	The desired page of the result.
		/// </value>
		[System.ComponentModel.DefaultValue(-1)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The desired page of the result.")]
		public new int Page
		{
			get{int o = this.page; return o;}
			set{this.page = value;}
		}

		/// <summary>
		/// 	Gets, Sets the desired 'Page Size' of a 'Page' of a result.
		/// </summary>
		/// <remarks>
		/// 	Values below 1 are stored as -1, which indicates all results.
		/// </remarks>
		[System.ComponentModel.Description("The desired page size, -1 indicates all" +
			" results.")]
		[System.ComponentModel.DefaultValue(-1)]
		[System.ComponentModel.Browsable(true)]
		public int PageSize
		{
			get{int o = this.pageSize; return o;}
			// Zero or negative sizes collapse to -1; for example, setting 0 reads back as -1.
			set{if (value < 1)
					value = -1; this.pageSize= value;}
		}

		/// <summary>
		/// 	Gets, Sets the flag that governs reading the HTTP
		/// Request (form variables override query string variables).
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Enables or disables reading the request" + 
			". The form variables override the query string.")]
		public bool ReadRequest
		{
			get{bool o = this.proxyEnabled; return o;}
			set{proxyEnabled = value;}
		}

		/// <summary>
		/// 	Gets, Sets whether the Panel is processed before Render.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Enables processing the Panel before Render" +
			" - useful in scenarios where the MIRORELScript needs to change response headers.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool ProcessBeforeRender
		{
			get{bool o = this.realTime; return o;}
			set{realTime = value;}
		}

		/// <summary>
		/// Sets an attribute that is passed to the script.
		/// </summary>
		public void SetAttribute(string sKey, string sValue)
		{
			this.attributes[sKey] = sValue;
		}

		/// <summary>
		/// Builds the script of a nested panel.
		/// </summary>
		/// <returns></returns>
		private string ToSocketScript()
		{
			// Returns the inline script for a nested panel: its attributes, an optional call
			// wrapper, and its children's literal text, recursively.
			string strCall = "";
			string strPush = ""; 
			string strScript = "";
			IEnumerator e = this.attributes.GetKeys().GetEnumerator(); 
			while (e.MoveNext())
			{
				string s = (string)e.Current;
				// Attribute names and values are concatenated into the markup as they are, with no
				// escaping.
				strCall = strCall + "<mirorel:set attr=\"" + s + "\" value=\"" +
					this.attributes[s] + "\"/>\r\n";
			}
			if (this.op != null && this.op != "")
			{
				strPush = "<mirorel:call op=\"" + this.op;
				// Paging applies only when both values are positive; for example, page 2 with size
				// 10 adds page="2" pagesize="10".
				if (this.page > 0 && this.pageSize > 0)
				{
					strPush = strPush + "\" page=\"" + this.page + 
						"\" pagesize=\"" + this.pageSize;
				}
				strPush = strPush + "\">\r\n";
				// This closing text is appended after the children so their markup sits inside the
				// call element.
				strScript = "<mirorel:push/></mirorel:call>\r\n";
			}
			strCall = strCall + strPush;
			IEnumerator htmle = this.Controls.GetEnumerator();
			while (htmle.MoveNext())
			{
				Control ctrl = (Control)htmle.Current;
				if (ctrl is System.Web.UI.LiteralControl)
					strCall += ((System.Web.UI.LiteralControl)ctrl).Text;
				else if (ctrl is RssPanel)
					// Its another nested panel.
					strCall += ((RssPanel)ctrl).ToSocketScript();
			}
			strCall += strScript;
			return strCall;
		}
		/// <summary>
		/// Processes the Panel unless it was processed before Render and writes
		/// the output.
		/// </summary>
		public override void RenderControl(HtmlTextWriter writer)
		{
			// When ProcessBeforeRender is set the work already ran on PreRender, so only the
			// buffered output is written here.
			if (!this.realTime)
			{
				this.Prerender();
			}  
			this.inputs.l(writer);
		}


		/// <summary>
		/// Processes the Panel on PreRender when processing before Render is enabled.
		/// </summary>
		private void Prerender(object sender, EventArgs e)   
		{
			if (this.realTime)
			{
				this.Prerender();
			}
		}

		/// <summary>
		/// Builds and executes the script of the Panel.
		/// </summary>
		private void Prerender() 
		{
			// Runs on every call; because attributes is a hashtable, a repeated key overwrites an
			// earlier value.
			if (this.QueryString != null)
			{
				// Parse input and add it:
				string[] pairs = this.QueryString.Split('&');
				for (int pairNumber = 0; pairNumber < pairs.Length; pairNumber++)
				{
					// Namevalue is a namevalue pair:
					string[] currentPair = pairs[pairNumber].Split('=');
					// A pair without '=' makes currentPair shorter than two elements and is skipped.
					if (currentPair.Length < 2)
						continue;
					SetAttribute(currentPair[0], currentPair[1]);
				}
			}
			// Parsing above still happens without a context; execution needs Request and Server.
			if (this.Context == null)
				return;
			try
			{
				StringBuilder namevalues = new StringBuilder();
				string strCall = ""; 
				string strScript = "";
				foreach (string s in this.attributes.GetKeys())
				{
					namevalues.AppendFormat("<mirorel:set attr=\"{0}\" value=\"{1}\"/>\r\n", s, 
						this.attributes[s]);
				}
				IEnumerator htmle = this.Controls.GetEnumerator();
				while (htmle.MoveNext())
				{
					Control ctrl = (Control)htmle.Current;
					if (ctrl is System.Web.UI.LiteralControl)
						namevalues.Append(((System.Web.UI.LiteralControl)ctrl).Text);
					else if (ctrl is RssPanel)
					{
						// Nested panels are folded into this script rather than executed
						// separately.
						namevalues.Append(((RssPanel)ctrl).ToSocketScript()); 
					}
					else if (ctrl is RssLinkButton)
					{
						// Link buttons render straight into the script text so their rewritten
						// postback hrefs appear in the output.
						StringWriter resultWriter = new StringWriter(namevalues);
						HtmlTextWriter htmlClient = new HtmlTextWriter(resultWriter);
						ctrl.RenderControl(htmlClient); 
					}
					else
					{
						// Keep track of controls so they are rendered on each item
						realTimes.Add(ctrl);
					}
				}
				engine.ProcessResponse(this.mirorelContext, ContextHolder.J().yf());
				// A new ScriptDocument is created for each execution, replacing any earlier one.
				sess = new ScriptDocument((string)null);
				if (this.op != null && this.op != "")
				{
					strCall = "<mirorel:call op=\"" + this.op;
					if (this.page > 0 && this.pageSize > 0)
					{
						strCall = string.Concat(strCall, "\" page=\"", this.page, "\" pagesize=\"", this.pageSize);
					}
					strCall = strCall + "\">\r\n";
					strScript = strScript + "<mirorel:push/></mirorel:call>\r\n";
				}
				// The page's physical path supplies the script's name and location for parsing.
				string pagePath = this.Context.Server.MapPath(this.Context.Request.FilePath);
				this.sess.Parse(System.IO.Path.GetFileName(pagePath), pagePath, 
					namevalues.ToString(), strCall, strScript);
				this.sess.ExecMIROREL(((OperationContext)this.mirorelContext).GetSource());
			}
			catch(Exception e)
			{
				// Errors are written into the page output as red text and then logged; any failure
				// while reporting is swallowed, so rendering always continues.
				try
				{
					byte[] abyte0 = PemEncodingHelper.EncodeDefault(
						"<p><font color=red>" + e.Message + "</font></p>");
					this.inputs.Write(abyte0, 0, abyte0.Length);
					engine.GetRequestSink().x(e.StackTrace, e);
					string debugInfo = ((OperationContext)this.mirorelContext).GetSource().BuildReport();
					engine.GetRequestSink().Y("debug1", debugInfo);
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// Raises <see cref="ItemProcessed"/> for an item and renders the tracked
		/// controls.
		/// </summary>
		public void FireItem(MelmeTro.MIRORELItem e)
		{
			// The event is raised before the tracked controls render for the item.
			if (ItemProcessed != null)
				ItemProcessed(this, e);
			IEnumerator htmle = realTimes.GetEnumerator();
			while (htmle.MoveNext())
			{
				Control ctrl = (Control)htmle.Current;
				// Each tracked control is rendered to text and appended to the panel's output buffer.
				StringWriter itemWriter = new StringWriter();
				ctrl.RenderControl(new HtmlTextWriter(itemWriter));
				byte[] itemBytes = PemEncodingHelper.EncodeDefault(itemWriter.ToString());
				this.inputs.Write(itemBytes, 0, itemBytes.Length);
			}
		}

		private PostBackHandler cRaisePostBackEvent;
		/// <summary>
		/// An event that is fired when the Panel receives a post back.
		/// </summary>
		public event PostBackHandler PostBack
		{
			// Synchronized accessors lock on the instance while the handler list is combined or
			// removed.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				cRaisePostBackEvent = (PostBackHandler)System.Delegate.Combine(cRaisePostBackEvent, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				cRaisePostBackEvent = (PostBackHandler)System.Delegate.Remove(cRaisePostBackEvent, value);
			}
		}

		/// <summary>
		/// Invoke the postback event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnPostBack(RssPanelEventArgs e)
		{
			if (this.cRaisePostBackEvent != null)
				this.cRaisePostBackEvent(this, e);
		}

		/// <summary>
		/// Splits the event argument at "::" into an operation and a feed and
		/// raises <see cref="PostBack"/>.
		/// </summary>
		/// <param name="d"></param>
		public virtual void RaisePostBackEvent(string d) 
		{ 
			string curOp = null;
			string curFeed = null;
			// With no "::" present, both operation and feed stay null; for example, "op::feed"
			// yields "op" and "feed", and "a::b::c" yields "a" and "b::c".
			int i = d.IndexOf("::");
			if (i > -1)
			{
				curOp = d.Substring(0, i);
				i += 2;
				curFeed = d.Substring(i, (d.Length - i));
			}
			RssPanelEventArgs e = new RssPanelEventArgs(curOp, curFeed);
			this.OnPostBack(e);
		}
	}

	/// <summary>
	/// <para>The <b>RssPanelEventArgs</b> class carries the operation and feed
	/// of a post back to an <see cref="RssPanel"/>.</para>
	/// </summary>
	public class RssPanelEventArgs : EventArgs
	{

		string _Operation;
		string _Feed;
		/// <summary>
		/// Constructor - not generally used.
		/// </summary>
		/// <param name="op">An operation.</param>
		/// <param name="feedName">A feed.</param>
		public RssPanelEventArgs(string op, string feedName)
		{
			this._Operation = op;
			this._Feed = feedName;
		}
		/// <summary>
		/// Retrieves the operation.
		/// </summary>
		/// <value>
		/// 	The op.
		/// </value>
		public string Target
		{
			get
			{
				object o = this._Operation;
				return (string)o;
			}
		}
		/// <summary>
		/// Retrieves the feed.
		/// </summary>
		/// <value>
		/// 	The feed.
		/// </value>
		public string Argument
		{
			get
			{
				object o = this._Feed;
				return (string)o;
			}
		}

		internal sealed class FeedItemData
		{
			internal string Name;
			internal string Url;
			internal string Text;
			internal string Author;
			internal string Description;
			internal string Date;
			internal string Category;
			internal int Count;
			internal bool Enabled;
		}
	}

	public class RssControlBuilder : System.Web.UI.ControlBuilder
	{
		public override System.Type GetChildControlType(System.String tagName, IDictionary attributes)
		{
			// Lower-casing makes the match case-insensitive, so every asp:LinkButton inside the
			// panel is built as an RssLinkButton.
			tagName = tagName.ToLower();
			if (tagName == "asp:linkbutton")
				return typeof(RssLinkButton);
			return base.GetChildControlType(tagName, attributes);
		}
	}

	/// <summary>
	/// <seealso cref="RssPanel"/> uses this object to raise its post back
	/// events.
	/// </summary>
	/// <remarks>
	/// <para>The link posts back to its parent panel with the argument
	/// 'CommandName::CommandArgument', which the panel raises as operation
	/// and feed.</para>
	/// </remarks>
	public class RssLinkButton : System.Web.UI.WebControls.LinkButton
	{
		public override void RenderControl(HtmlTextWriter output)
		{
			StringBuilder newStr = new StringBuilder();
			StringWriter stringWriter = new StringWriter(newStr);
			HtmlTextWriter htmlOut = new HtmlTextWriter(stringWriter);
			base.RenderControl(htmlOut);
			// Replace
			string strReplace = "href=\"javascript:" + this.Page.GetPostBackEventReference(this.Parent, this.CommandName + "::" + 
				this.CommandArgument) + "" + "\"";
			// Replaces every href attribute in the rendered markup, its closing quote included.
			string s = Regex.Replace(newStr.ToString(), "href=\"[^\"]*\"", strReplace);
			output.Write(s);
		}
	}

}
