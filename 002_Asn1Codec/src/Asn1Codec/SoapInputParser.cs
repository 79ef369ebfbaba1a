/*
 * Reads the body of a SOAP request into the request context's "_input" item. ReadSoapInput resets
 * that item, marks it with "@soap" and has Parse feed the body text to an XmlParser without
 * building a DOM. The nested SoapPacketHandler receives the parser callbacks. It collects text in
 * a buffer and, on each named-element callback, stores that text as a numbered attribute under the
 * element's name, and for a qualified name under its local name too. Parse failures surface as
 * MIRORELException.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Management;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class SoapInputParser : ResponseWriter3
	{
		/// <summary>
		/// The interface's Parse entry is the way in; the private Parse below is a different
		/// overload that takes the body text.
		/// </summary>
		FeedElement ResponseWriter3.Parse(RequestContext c, HttpRequestWrapper d) { return this.ReadSoapInput(c, d); }
		// ==============================================================================
		private string FormatError(Exception error)
		{
			// The full ToString output of the exception, including its stack trace, becomes the
			// message of the thrown MIRORELException.
			return ("Failure parsing SOAP: " + error.ToString());
		}

		// ==============================================================================
		private void Parse(string soap, FeedElement input)
		{
			try
			{
                // The handler writes straight into the given item, so attributes set by earlier
                // callbacks remain even if parsing fails later.
                SoapPacketHandler handler = new SoapPacketHandler(input);
                XmlParser parser = new XmlParser(handler, new object());
                parser.SetBuildDomFlag(false);
                parser.AppendName(soap);
            }
            catch (Exception ex)
			{
				// Any exception from building or running the parser, including I/O errors, is
				// rethrown with code mirorel:parse_soap_packet.
				throw new MIRORELException( "mirorel:parse_soap_packet", FormatError(ex) );
			}

		}

		// ==============================================================================
		public FeedElement ReadSoapInput ( RequestContext context, HttpRequestWrapper request )
		{
			// The context's "_input" item is filled on each call. ClearAttr("*") runs before the
			// "@soap" marker and the parsed values are added.
			object input = context.GetOrAddItem("_input") ;
			(input as FeedElement).ClearAttr("*");
			(input as FeedElement).SetAttr("@soap", "@soap");

		    try
		    {
		        Parse(request.ReadBodyText(), input as FeedElement);
		    }
		    catch (IOException ex)
		    {
		        // Only an IOException from reading the body reaches here, since Parse wraps its
		        // own failures; it becomes mirorel:soap_input_check.
		        throw new MIRORELException("mirorel:soap_input_check", FormatError(ex));
		    }

		    // The returned item is the context's "_input" item itself.
		    return ((FeedElement) input);
		}

        /// <summary>
        /// Maps parser callbacks through the explicit interface members. IItemSink.OnStartElement
        /// appends to the text buffer, ReadInfoElement stores the buffer under the element name,
        /// and OnStartAttribute resets the buffer. Every other callback reaches an empty method.
        /// </summary>
        private sealed class SoapPacketHandler : IItemSink
        {
            void IItemSink.OnStartElement(string text) { this.AppendText(text); }
            void IItemSink.OnEndElement(string uri) { this.OnCharacters(uri); }
            void IItemSink.ReadInfoElement(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.OnStartElement(namespaceUri, name, qualifiedName, isEmpty); }
            void IItemSink.OnText(string text) { this.OnEntity(text); }
            void IItemSink.OnIndexedValue(int code, string message) { this.OnWarning(code, message); }
            void IItemSink.OnArrayValue(string name, string[] values) { this.OnDocType(name, values); }
            void IItemSink.OnComment(string text) { this.OnComment(text); }
            void IItemSink.OnProcessingInstruction(string text) { this.OnEvdeFen(text); }
            void IItemSink.OnDocType(string text) { this.OnProcessingInstruction(text); }
            void IItemSink.OnNamespaceDeclaration(string prefix, string uri) { this.OnNamespace(prefix, uri); }
            void IItemSink.OnStartAttribute(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.OnEmptyElement(namespaceUri, name, qualifiedName, isEmpty); }
            void IItemSink.OnEndAttribute(string name, string value) { this.OnAttribute(name, value); }

            private FeedElement item;
            /// <summary>
            /// Shared by all callbacks of one parse; it holds the text appended since the last
            /// store or reset.
            /// </summary>
            private TextBuilder text = new TextBuilder(16);

            public SoapPacketHandler(FeedElement target)
            {
                item = target;
            }

            public void AppendText(string value)
            {
                text.Append(value);
            }

            public void OnComment(string value)
            {
            }

            //-------------------------------------------------------------------
            public void OnStartElement(string prefix, string name, string uri, bool empty)
            {
                // Callbacks with an empty name are ignored and leave the buffered text in place,
                // so that text is stored with the next named element.
                if (!Utilities2.IsEmpty(name))
                {
                    try
                    {
                        // The key index is one above item.B(name). For example, if item.B("City")
                        // gives 0, the text "Oslo" is stored as City#1, and a later City element
                        // whose count gives 1 lands on City#2 instead of overwriting it.
                        int count = item.B(name);

                        // store the collected text under the next free index
                        string key = (name + '#' + (count + 1));
                        item.SetAttr(key, text.ToString());

                        // check if the name is qualified
                        int colon = name.IndexOf(':');
                        if (colon != -1)
                        {
                            // For "m:City" the text is also stored under "City", with its own
                            // index taken from item.B("City"), so readers can use either form.
                            name = name.Substring(colon + 1);

                            // store it under the local name too
                            count = item.B(name);
                            key = (name + '#' + (count + 1));
                            item.SetAttr(key, text.ToString());
                        }
                        // The buffer is reset only after a successful store. An exception above is
                        // swallowed and leaves the text to join the next element's.
                        text.SetLength(0);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            public void OnCharacters(string value)
            {

            }

            public void OnWarning(int code, string value)
            {

            }

            public void OnDocType(string name, string[] values)
            {
                
            }

            public void OnEntity(string name)
            {
                
            }

            public void OnEvdeFen(string value)
            {

            }

            public void OnProcessingInstruction(string value)
            {

            }

            public void OnAttribute(string name, string value)
            {

            }

            /// <summary>
            /// Reached through IItemSink.OnStartAttribute; dropping the buffer here keeps text seen
            /// before that callback out of the next stored value.
            /// </summary>
            public void OnEmptyElement(string prefix, string name, string uri, bool empty)
            {
                // reset the buffer
                text.SetLength(0);
            }

            public void OnNamespace(string prefix, string uri)
            {
            }
        }

        internal sealed class CultureCache
        {
            internal System.Globalization.CultureInfo Culture;

            internal CultureCache()
            {
            }
        }
    }
}
