using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography.X509Certificates;
using Ciphers;
using FeedSession = Asn1Codec.MirorelRequestHandler;
using FeedContext = Asn1Codec.RequestContext;

namespace MelmeTro
{
	// MIRORELPanel
	//    Added property - string Input (query string format)
	//    Added property - string Feed 
	[ControlBuilder(typeof(MIRORELControlBuilder))]
	public class MIRORELPanel : System.Web.UI.WebControls.Panel, IPostBackEventHandler, MIRORELCallback
	{
		// Clients can receive callback events of this type
		public delegate void OnFireItemHandler(object sender, MIRORELItem item);
		[System.ComponentModel.Description("Fired on each item processed by the panel.")]
		public event OnFireItemHandler OnFireItem;

		private PanelOutputStream os;

		//the feed to call
		private string m_sFeed = "";

		// the feed is paged and this is the page
		private int m_iPage = -1;

		// the feed is paged and this is the size of each page
		private int m_iPageSize = -1;

		private bool m_bReadRequestParams = false;

		//the script parser and the child panels
		private Asn1Codec.ScriptDocument httpPost = null;
		private ArrayList childPanels = new ArrayList();
		private HtmlTextWriter _childTextWriter = null;

		//the input values
		internal Asn1Codec.ObjectHashtable inputValues = new Asn1Codec.ObjectHashtable();

		//the context
		internal MIRORELContext context = null;

		//the state of the engine for this context
		internal FeedContext engineState = null;

		//the mirorel engine
		internal FeedSession engine;

		public MIRORELPanel()
		{
			// The output stream is created before the context check, so RenderControl still has
			// something to render in the designer, where there is no context.
			os = new PanelOutputStream();

			//if we're in editor we'll have no context
			if (Context == null)
				return;

			// The engine is cached per request path, so each page gets its own FeedSession held in
			// application state for the life of the application.
			string contextKey = Context.Request.Path;

			object FilesPath = Context.Server.MapPath("~/bin");

			// The lookup and the store happen under one lock, so concurrent requests for the same
			// path end up sharing a single engine.
			lock ("v2")
			{
				// fetch the MIROREL Runner from the application space
				string context_id = "MelmeTro.MIRORELEngine" + contextKey;
				engine = (FeedSession) Context.Application[context_id];

				if (engine == null)
				{
						engine = new FeedSession(contextKey, FilesPath as string);
						Context.Application[context_id] = engine;
				}
			}

		    // Feed results are written into os through this context and only reach the page when
		    // RenderControl copies os to the writer.
		    context = engine.CreateContext(new Asn1Codec.FeedRequestHandler(this), null, new Asn1Codec.OutputStream(os));
			engineState = ((Asn1Codec.OperationContext) context).GetSource();
			this.PreRender += new EventHandler(Panel_PreRender);
		}

		// Input - get/set for the input property
		[System.ComponentModel.Description("Querystring formatted input for MelmeTro Panel")]
		[System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue("")]
		public string Input 
		{
			get 
			{
				// The key includes ClientID so the value belongs to this panel and survives
				// postbacks in view state.
				object obj = ViewState[this.ClientID + "_Input"];
				return (obj == null) ? null : (string) obj;		
			}
			set 
			{
				ViewState[this.ClientID + "_Input"] = value;
			}
		}
			
		// Feed - get/set for the feed property
		[System.ComponentModel.Description("Optional operation (feed) to call."), 
		 System.ComponentModel.DefaultValue(""), 
		 System.ComponentModel.Browsable(true)]
		public string Feed 
		{
			get 
			{
				return m_sFeed; 
			}
			set
			{
				m_sFeed = value;
			}
		}
	

		[System.ComponentModel.DefaultValue(-1), System.ComponentModel.Description("The desired page of the result."), 
		System.ComponentModel.Browsable(true)]
		public int Page
		{
			get { return m_iPage; }
			set { m_iPage = value; }
		}

		[System.ComponentModel.DefaultValue(-1), System.ComponentModel.Browsable(true), 
		System.ComponentModel.Description("The desired page size, -1 indicates all results.")]
		public int PageSize
		{
			get { return m_iPageSize; }
			// Anything below 1 is stored as -1, meaning all results. For example, 0 becomes -1.
			set { if (value < 1) value = -1; m_iPageSize = value; }
		}

		[System.ComponentModel.DefaultValue(false), System.ComponentModel.Browsable(true), 
		System.ComponentModel.Description("Enables or disables reading the request. The form variables override the query string.")]
		public bool ReadRequestParams
		{
			get{ return m_bReadRequestParams; }
			set{ m_bReadRequestParams = value; }
		}
		bool m_bProcBeforeRender = false;
		[System.ComponentModel.DefaultValue(false), System.ComponentModel.Browsable(true), System.ComponentModel.Description("Enables processing the Panel before Render - useful in scenarios where the MIRORELScript needs to change response headers.")]
		public bool ProcessBeforeRender
		{
			set { m_bProcBeforeRender = value; }
			get { return m_bProcBeforeRender; }
		}

		public void SetInput(string attr, string value) 
		{
			//just set this in the hash
			inputValues.Add(attr, value);
		}	

		// mergeParent
		//   - merges in all child inputs
		//   - merges in all child calls
		private string mergeParent()
		{
			string output = "";
			string endCall = "";

			//set any params as "set" statements
			foreach(string key in inputValues.GetKeys()) 
			{
				// Keys and values are attribute-encoded so that quotes in them cannot end the
				// attribute in the generated script.
				output = output + "<mirorel:set attr=\"" + HttpUtility.HtmlAttributeEncode(key) + "\" value=\"" + HttpUtility.HtmlAttributeEncode((string)inputValues[key]) + "\"/>\r\n";
			}

			//now set the beginning call
			if (m_sFeed != null && !m_sFeed.Equals(""))
			{	
				output = output + "<mirorel:call op=\"" + m_sFeed + "\"";

				//if set page
				if (m_iPage > 0 && m_iPageSize > 0)
				{
					// page size
					output = output + " page=\"" + m_iPage + "\" pagesize=\"" + m_iPageSize + "\""; 								
				}

				output += ">\r\n";
				// With no feed, endCall stays empty and the children are merged in without a
				// surrounding call.
				endCall = "<mirorel:push/></mirorel:call>\r\n";
			}

			//then walk through the children
			foreach(object control in Controls)
			{
				if (control is LiteralControl)
				{
					output += ((LiteralControl) control).Text;
				}
				//if it is a panel we need to get it's stream
				else if (control is MIRORELPanel)
				{
					output = output + ((MIRORELPanel) control).mergeParent();
				}
			}

			//then push and close the "call"
			output = output + endCall;

			//return
			return output;
		}
		
		// RenderControl - 
		public override void RenderControl(HtmlTextWriter writer)
		{
			//unless the panel was processed before render, execute the query now
			if (!m_bProcBeforeRender)
				ProcessRender();
			
			os.RenderOutput(writer);
		}
		
		private void Panel_PreRender(object sender, EventArgs e) 
		{
			// Running before render lets the script change response headers before any output is
			// written.
			if (m_bProcBeforeRender)
				ProcessRender();
		
		}
		private void ProcessRender() 
		{
			//Batch controls have no notion of rendering.  So we need do our query execution
			// when the panel is rendered.  This is because we want it to execut after it's own page
			// load event so we can set the params and what not and ready for us to set it.

			//get our parameters from the input 
			if (Input != null)
			{
				// Pairs are split on '&', then on '='. Only the text before the second '=' is kept
				// as the value, so "a=1=2" sets a to "1" and "b" alone sets b to an empty value.
				// No URL decoding is applied.
				string[] pairs = Input.Split('&');
				for (int i=0;i<pairs.Length;i++)
				{
					string[] keys = pairs[i].Split('=');
					this.SetInput(keys[0], keys.Length > 1 ? keys[1] : "");
				}
			}


			//if there is no context dont do anything
			if (this.Context == null)
				return;

			try
			{
				//merge all child controls into one structure
				StringBuilder sb = new StringBuilder();
				string beginFeedCall = "";
				string endFeedCall = ""; 
				foreach(string key in inputValues.GetKeys()) 
				{
					sb.AppendFormat("<mirorel:set attr=\"{0}\" value=\"{1}\"/>\r\n", HttpUtility.HtmlAttributeEncode(key), HttpUtility.HtmlAttributeEncode((string)inputValues[key]));
				}

				//then walk through the children
				foreach(object control in Controls)
				{
					if (control is LiteralControl)
					{
						sb.Append(((LiteralControl) control).Text);
					}
					//if it is a panel we need to get it's stream
					else if (control is MIRORELPanel)
					{
						sb.Append(((MIRORELPanel) control).mergeParent());
					}
					else if (control is MIRORELLinkButton)
					{
						// The link button renders into the same builder, so its rewritten markup
						// becomes part of the script text.
						StringWriter tw = new StringWriter(sb);
						HtmlTextWriter hw = new HtmlTextWriter(tw);
						((Control) control).RenderControl(hw);
					}
					else
					{
						// Controls of any other type are kept aside and rendered again for each
						// item in FireItem.
						childPanels.Add(control);
					}
				}

				//applied the merged controls to the context
				engine.ProcessResponse(context, Asn1Codec.ContextHolder.GetCurrent().GetRequest());

				//build a new script parser
				httpPost = new Asn1Codec.ScriptDocument((string)null);

				//set the beginning call"
				if (m_sFeed != null && !m_sFeed.Equals(""))
				{	
					beginFeedCall = "<mirorel:call op=\"" + m_sFeed + "\"";

					//if set page
					if (m_iPage > 0 && m_iPageSize > 0)
					{
						// page size
						beginFeedCall = beginFeedCall + " page=\"" + m_iPage + "\" pagesize=\"" + m_iPageSize + "\""; 								
					}

					beginFeedCall += ">\r\n";
					endFeedCall = endFeedCall + "<mirorel:push/></mirorel:call>\r\n";	
				}			

				// Lowercasing makes differently cased paths to the same file share one script key.
				string scriptKey = Context.Server.MapPath(Context.Request.FilePath).ToLower();
				httpPost.Parse(scriptKey,
					     Context.Server.MapPath(Context.Request.FilePath),
					     sb.ToString(), beginFeedCall, endFeedCall);
				httpPost.ExecMIROREL(((Asn1Codec.OperationContext) context).GetSource());
			}
			catch (Exception ex)
			{
				// Failures while reporting the error are swallowed, so an error in logging cannot
				// stop the page from rendering.
				try
				{
					// The message is HTML-encoded before it is written inline into the page
					// output.
					byte[] message = EncodingUtilities.EncodeUtf8("<p><font color=red>" + HttpUtility.HtmlEncode(ex.Message) + "</font></p>");
					os.Write(message, 0, message.Length);
					engine.GetRequestSink().LogException(ex.StackTrace, ex);
					string items = ((Asn1Codec.OperationContext) context).GetSource().DescribeItems();
					engine.GetRequestSink().LogMessage("debug1", items);
				}
				catch (Exception)
				{
				}
			}
		}
	
		public void FireItem(MelmeTro.MIRORELItem item) 
		{
			if (OnFireItem != null)
				OnFireItem(this, item);

			foreach(Control control in childPanels)
			{
				// we just push the control onto the writer to get
				// the HTML into the output stream
				StringWriter tw = new StringWriter();
				control.RenderControl(new HtmlTextWriter(tw));
				byte[] html = EncodingUtilities.EncodeUtf8(tw.ToString());
				os.Write(html, 0, html.Length);
			}
		}

		public event OnCommandHandler OnCommand;
		public delegate void OnCommandHandler(object sender, MIRORELPanelEventArgs e);
		protected virtual void Command(MIRORELPanelEventArgs e)
		{
			if (OnCommand != null)
				OnCommand(this, e);
		}

		public virtual void RaisePostBackEvent(string eventArgument)
		{
			string CommandName = null;
			string CommandArgument  = null;

			// Only the first "::" separates name from argument, so "a::b::c" gives name "a" and
			// argument "b::c". Without "::" both stay null and the event still fires.
			int i = eventArgument.IndexOf("::");
			if (i > -1) 
			{
				CommandName     = eventArgument.Substring(0, i);
				i              += 2;
				CommandArgument = eventArgument.Substring(i, eventArgument.Length - i);
			} 

			MIRORELPanelEventArgs e = new MIRORELPanelEventArgs(CommandName, CommandArgument);

			Command(e);
		}	

		internal static Exception GetInnerException<T>(T exception, short unusedA, char unusedB) where T : Exception
		{
			return exception.InnerException;
		}
	
	}

	public partial class MIRORELPanelEventArgs : System.EventArgs
	{
		public MIRORELPanelEventArgs(string CommandName, string CommandValue)
		{
			_CommandName = CommandName;
			_CommandValue = CommandValue;
		}

		public string CommandName
		{
			get {return _CommandName;}
		}

		public string CommandValue
		{
			get {return _CommandValue;}
		}
		
		string _CommandName = null;
		string _CommandValue = null;

		internal static byte[] GetRawData<T>(T certificate, short unusedA, int unusedB) where T : X509Certificate2
		{
			return certificate.RawData;
		}
	}
	
	public class MIRORELControlBuilder : ControlBuilder
	{
		public override Type GetChildControlType(string tagName, System.Collections.IDictionary attribs) 
		{
			// Lowercasing makes the tag match case-insensitive, so any casing of asp:LinkButton is
			// built as an MIRORELLinkButton.
			tagName = tagName.ToLower();
			if (tagName == "asp:linkbutton")
			{
				return typeof(MIRORELLinkButton);
			}

			return base.GetChildControlType (tagName, attribs);
		}
	}

	public class MIRORELLinkButton : System.Web.UI.WebControls.LinkButton
	{
		public override void RenderControl(HtmlTextWriter writer)
		{
			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			HtmlTextWriter hw = new HtmlTextWriter(sw);

			//render it first
			base.RenderControl(hw);

			//replace the output
			string output = Regex.Replace(sb.ToString(), "href=\"[^\"]*\"", String.Format("href=\"javascript:{0}\"", Page.GetPostBackEventReference(this.Parent, CommandName +"::"+ CommandArgument)));
			writer.Write(output);
		}

		internal static void FlushAndClose<T>(T writer, short unusedA, int unusedB) where T : TextWriter
		{
			writer.Flush();
			writer.Close();
		}
	}

}
