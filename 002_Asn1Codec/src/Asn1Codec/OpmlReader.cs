using System.Collections;
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Reads an OPML file and reports each head field and outline to the listener. A listener that
	/// is not an IPairSink is ignored, so nothing is reported.
	/// </summary>
	internal sealed partial class OpmlReader : ScriptSession
	{
		public const int MissingRootCode = 800;
		public const int MissingFieldCode = 801;

		private XmlParser _opmlArticlePl = null;

		private IPairSink _listener = null;

		/// <summary>
		/// The listener is optional; if it is missing, the Emit methods do nothing.
		/// </summary>
		public OpmlReader(object listener, object owner) : base(owner)
		{
			if (listener is IPairSink)
				_listener = (IPairSink)listener;

			// We'll be parsing an OPML (Outline Processor Markup Language) file.
			_opmlArticlePl = new XmlParser(null, owner);
		}

		public override void ReleaseResources(bool disposing)
		{
			if (_opmlArticlePl != null)
				_opmlArticlePl.Dispose();

			base.ReleaseResources(disposing);
		}

		public void ParseOpml(string opmlArticleUri)
		{
			//Restart the OPML parser
			this.ResetParser();
			// The DOM must be built, because ParseDocument moves through nodes by XPath steps.
			this._opmlArticlePl.SetBuildDomFlag(true);

			// Loads a XML document that is containing the article in OPML format.
			this._opmlArticlePl.ParseNumber(opmlArticleUri);

			// Parse and callback the caller..
			this.ParseDocument();
		}

		public string GetAttribute(string msel)
		{
			return this._opmlArticlePl.GetAttributeText(msel);
		}

		public void Reset()
		{
			this.ResetParser();
		}

		private void ResetParser()
		{
			// CLEAN HOUSE, and initialize
			this._opmlArticlePl.ResetDocument();

			this._opmlArticlePl.SetBuildDomFlag(true);
			this._opmlArticlePl.SetContentCapture(true);
		}

		private void ParseDocument()
		{
			// OPML => root element.
			this._opmlArticlePl.CheckXPath("/");
			/* 
			   OPML articles have the following structure: 

			   <opml version="1.0">
				   <head>
					   <title>mySubscriptions.opml</title>
				   </head>
				   <body>
					   <outline text="CNET News.com" description="Tech news and business reports by CNET News.com." 
						   type="rss" version="RSS2" htmlUrl="http://news.com.com/" xmlUrl="http://news.com.com/2547-1_3-0-20.xml"/>
					   <outline text="washingtonpost.com - Politics" title="washingtonpost.com - Politics" description="Politics" 
						   type="rss" htmlUrl="http://www.washingtonpost.com/wp-dyn/politics?nav=rss_politics" 
						   xmlUrl="http://www.washingtonpost.com/wp-srv/politics/politicsheadlines.xml"/>
				   </body>
			   </opml>
			*/

			// opml => root element.
			if (!this.IsElement("opml"))
				throw new OpmlException(OpmlReader.MissingRootCode, "Missing OPML root element.");

			// We proceed with the header and the body
			if (this._opmlArticlePl.HasXPathNode("head"))
			{
				// move to head
				this._opmlArticlePl.CheckXPath("head");

				// call event processor for the header data
				ArrayList headerNodes = this._opmlArticlePl.GetChildNodes();

								for (int i = 0; i < headerNodes.Count; i++)
				{
					PathNode2 elementNode = (PathNode2)headerNodes[i];

					// get header metadata ..
					this.EmitHeadField(elementNode.GetDotNetVersionLabel(), elementNode.GetBufferedText());
				}

				// exit header
				this._opmlArticlePl.CheckXPath("..");
			}

			if (this._opmlArticlePl.HasXPathNode("body"))
			{
				// move to the body element
				this._opmlArticlePl.CheckXPath("body");

				// XPath positions start at 1, and each "[n]" step is undone by "..", so the cursor
				// is back on body before the next sibling.
				for (int outlineNum = 1; outlineNum <= this._opmlArticlePl.GetChildNodes().GetCount(); outlineNum++)
				{
					this._opmlArticlePl.CheckXPath("[" + (outlineNum) + "]");

					if (this.IsElement("outline"))
						this.ParseOutline(0);

					this._opmlArticlePl.CheckXPath("..");
				}
				// exit body
				this._opmlArticlePl.CheckXPath("..");
			}//:~:body

		}

		/// <summary>
		/// rb is the nesting depth: 0 for outlines directly under body, one more for each nested
		/// level.
		/// </summary>
		private void ParseOutline(int rb)
		{
			// Body elements can contain recursive outline items and also are defined as:
			/*
				 <!ELEMENT outline (outline*)>
				 <!ATTLIST outline 
						 text              EVDEFEN #REQUIRED
						 title             EVDEFEN #IMPLIED
						 description       EVDEFEN #IMPLIED
						 type              EVDEFEN #IMPLIED
						 version           EVDEFEN #IMPLIED
						 category          EVDEFEN #IMPLIED
						 htmlUrl           EVDEFEN #IMPLIED
						 xmlUrl            EVDEFEN #IMPLIED
				 >
			*/

			TextBuilder2 tempStreamer = new TextBuilder2();

			// out = "<text>"      => string
			// out = "<type>"      => I.e, RSS & ATOM
			// out = "<title>"     => string
			// out = "<url>"       => URI
			// out = "<xmlUrl>"    => URI
			// out = "<htmlUrl>"   => URI
			// out = "<created>"   => date
			// out = "<desc>"      => description
			// out = "<attributes>"=> names of all other attributes
			string text = "";
			string type = "";
			string title = "";
			string url = "";
			string xmlUrl = "";
			string htmlUrl = "";
			string created = "";
			string desc = "";

			// Known attributes are copied into fields; every other attribute name is collected
			// into a comma-separated list.
			for (int i = 0; i < this._opmlArticlePl.GetCurrentNodes().GetCount(); i++)
			{
				SettingEntry attribute = (SettingEntry)this._opmlArticlePl.GetCurrentNodes().GetAt(i);

				if (attribute.GetKey() == "text")
					text = attribute.GetValue();
				else if (attribute.GetKey() == "type")
					type = attribute.GetValue();
				else if (attribute.GetKey() == "title")
					title = attribute.GetValue();
				else if (attribute.GetKey() == "url")
					url = attribute.GetValue();
				else if (attribute.GetKey() == "xmlUrl")
					xmlUrl = attribute.GetValue();
				else if (attribute.GetKey() == "htmlUrl")
					htmlUrl = attribute.GetValue();
				else if (attribute.GetKey() == "created")
					created = attribute.GetValue();
				else if (attribute.GetKey() == "description")
					desc = attribute.GetValue();
				else
				{
					if (tempStreamer.Length > 0)
						tempStreamer.Append(",");
					tempStreamer.Append(attribute.GetKey());
				}
			}

			/*
			 * Call event processor for the current outline element, so that
			 * we might be able to process the metadata in the outline.
			 */
			this.EmitOutline(rb, text, type, title, url, xmlUrl, htmlUrl, created, desc, tempStreamer.ToText());

			/*
			 * Parse outline children
			 */
			for (int outlineNum = 1; outlineNum <= this._opmlArticlePl.GetChildNodes().GetCount(); outlineNum++)
			{
				this._opmlArticlePl.CheckXPath("[" + (outlineNum) + "]");

				if (this.IsElement("outline"))
					ParseOutline(rb + 1);

				this._opmlArticlePl.CheckXPath("..");
			}

		}

		/// <summary>
		/// With ac set, a missing field throws code 801; otherwise an empty string is returned.
		/// </summary>
		private string ReadField(string msel, bool ac)
		{
			if (this._opmlArticlePl.HasXPathNode(msel))
			{
				this._opmlArticlePl.CheckXPath(msel);
				string value = this._opmlArticlePl.GetNodeContent();
				this._opmlArticlePl.CheckXPath("..");
				return value;
			}
			else
			{
				if (ac)
					throw new OpmlException(OpmlReader.MissingFieldCode, "Missing required field \"" + msel + "\".");
				else
					return "";
			}

		}

		private bool IsElement(string element)
		{
			return this._opmlArticlePl.GetNodeValueText() == element;
		}

		protected internal void EmitHeadField(string mI, string jY)
		{
			if (this._listener != null)
				this._listener.WritePairText(mI, jY);
		}

		protected internal void EmitOutline(int rb, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string desc, string attributes)
		{
			if (this._listener != null)
				this._listener.WritePairRecord(rb, text, type, title, url, xmlUrl, htmlUrl, created, desc, attributes);
		}
	}
}
