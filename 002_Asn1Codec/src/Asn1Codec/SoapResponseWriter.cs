/*
 * Buffers result records and writes them out as one SOAP envelope. WriteEntry queues each record
 * and WriteError keeps the error; nothing is sent until CompleteWriting runs. CompleteWriting
 * opens the envelope and body, writes either a response element named after the service with one
 * Item per record or a soap:Fault, closes the envelope and sends the buffer. SetResponseHeaders
 * chooses the OperationInfo whose outputs decide each item's layout, so it has to run before
 * CompleteWriting writes any item. The element shapes follow the schema WsdlBuilder produces.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Security.Cryptography;
using System.Management;
using MelmeTro;
using MelmeTro.help.odata;

namespace Asn1Codec
{
	internal sealed class SoapResponseWriter : ResponseBase, IResponseWriter
	{
		internal const string SoapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/" ;

		/// <summary>
		/// Records queued by WriteEntry, written in the order they arrived.
		/// </summary>
		private ObjectStack2 items ;
		/// <summary>
		/// The whole response text is built here and is only encoded and sent at the end.
		/// </summary>
		private TextBuilder buffer ;
		private ObjectHashtable prefixes ;
		/// <summary>
		/// Request item read by SetResponseHeaders for "_opname". The constructor leaves it null,
		/// and it is filled from the context when still null.
		/// </summary>
		public FeedElement request ;

		/// <summary>
		/// Holds the pending error and the OperationInfo source, both null at first. A non-null
		/// Error turns the whole response into a fault.
		/// </summary>
		private SoapResponseWriterHolders.ErrorContext state ;

		public SoapResponseWriter()
		{
			state = new SoapResponseWriterHolders.ErrorContext();
			items = new ObjectStack2();
			buffer = new TextBuilder();
			object record = new XmlNamespaceDeclaration();
			state.Record = record as XmlNamespaceDeclaration;
			prefixes = new ObjectHashtable();
			object source = null;
			state.Source = source as OperationInfo;
			request = null;
		}

		private void WriteStartElement ( string name )
		{
			// Opens an element that declares the mirorel prefix on itself, so content written
			// inside can use that prefix.
			buffer.Append('<').Append(name).Append(" xmlns:mirorel='").Append("http://www.melmetro.com/ns?BeldeVio/v2/anonymous/").Append("'>") ;
		}

		private void WriteEnvelopeStart ( RequestContext context )
		{
			buffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			buffer.Append("<soap:Envelope xmlns:soap='").Append(SoapResponseWriter.SoapEnvelopeNamespace).Append("'>").Append("<soap:Body>") ;
		}

		private void WriteEndElement ( string name )
		{
			buffer.Append("</").Append(name).Append(">") ;
		}

		private void WriteEnvelopeEnd ()
		{
			buffer.Append("</soap:Body></soap:Envelope>") ;
		}

		public void WriteEntry(RequestContext context, FeedElement record)
		{
			object item;

			item = FeedElement.a(record, false) ;

			// add it to the internal buffer
			items.Add(item as FeedElement);
		}

		public void CompleteWriting(RequestContext context)
		{
			// wrap it into the envelope, the write is done at the end
			WriteEnvelopeStart(context);

			// write the responses
			if (state.Error == null)
			{
				// The element name follows the service name: a request for "orders.aspx" gives
				// ordersResponse, matching the response element WsdlBuilder declares.
				object responseName = WsdlBuilder.GetServiceName() + "Response" ;

				WriteStartElement((string) responseName);

				int index = 0 ;
				while(index < items.GetCount())
				{
					object item = (FeedElement)items.ReadAt (index) ;
					WriteItem ( item as FeedElement ) ;
					index ++ ;
				}

				WriteEndElement((string)responseName);
			}
			else
			{
				WriteFault() ;
			}

			WriteEnvelopeEnd();

			// send it out, as xml
			SendResponse(context);
		}

		// ==============================================================================
		private void SendResponse(RequestContext context)
		{
			try
			{
				// The buffer is encoded in full and written only if context.source exists;
				// otherwise the built text is dropped without an error.
				byte[] data = PemEncodingHelper.EncodeWithSpecialCharset(buffer.ToString());
				if (context.source != null)
				{
					context.source.u(data) ;
					context.source.X() ;
				}
			}
			catch (Exception ex)
			{
				// Any failure while encoding or writing becomes mirorel:soap_repsonse, with the
				// inner exception's text appended.
				throw new MIRORELException ( "mirorel:soap_repsonse", "Unable to write SOAP to the response.The write failed because of the following error." + MimeCodecException.GetExceptionText(ex) );
			}
		}

		// ==============================================================================
		public void WriteError(RequestContext context, MIRORELException error)
		{
			// Only the latest error is kept; it is used when CompleteWriting runs.
			state.Error = error ;
		}

		// ==============================================================================
		private void WriteItem(FeedElement item)
		{
			buffer.Append("<Item>") ;

			// Names of all the item's attributes; the generic layout below writes them in this
			// order.
			ObjectStack2 names = item.P("*") ;
			if (names.GetCount() > 0)
			{
				MelmeTro.Formatters.sysdatetime.M<ArrayList>(names, 'ô', 241);
			}

			// output the attributes
			if ( state.Source.outputs == null || (state.Source.outputs.GetCount() == 1 && ((CompileOptions)state.Source.outputs.ReadAt(0)).Separator == "*") )
			{
				// Generic layout, used when the operation has no outputs or exactly one whose
				// Separator is "*". Every attribute becomes an Attr holding a Name and one Value
				// per value, the shape WsdlBuilder declares as MIRORELAttr.
				int index = 0 ;
				while(index < names.GetCount())
				{
					buffer.Append("<Attr>").Append("<Name");
					object name = names.ReadAt (index) ;
					int colon = (name as string).IndexOf(':');
					// A prefixed name such as "dc:creator" declares its prefix on the Name
					// element, with the URI from item.GetUnsetValue("dc") or a fixed default when
					// that is null. A colon at position 0 is not treated as a prefix.
					if (colon > 0)
					{
						object prefix = (name as string).Substring(0, colon);
						object uri = item.GetUnsetValue(prefix as string);
						if (uri as string == null)
						{
							uri = "http://backend.userland.com/rss2" ;
						}

						buffer.Append(" xmlns:").Append(prefix as string).Append("='").Append(uri as string).Append("'");
					}

					buffer.Append(">").Append(name as string).Append("</Name>");

					int position = 1 ;
					// Values are read from position 1 up to and including item.B(name), and each
					// is XML-escaped before it is appended.
					while(position <= item.B(name as string))
					{
						object value = Utilities2.XmlEscape(item.w(name as string,position)) ;
						buffer.Append("<Value>").Append(value as string).Append("</Value>");
						position++ ;
					}

					buffer.Append("</Attr>");

					index ++ ;
				}
			}
			else
			{
				// Column layout: for each output column in order, one element per value, named by
				// the alias in Footer or else by Separator.
				int index = 0 ;
				while(index < state.Source.outputs.GetCount())
				{
					CompileOptions column = (CompileOptions)state.Source.outputs.ReadAt (index) ;
					object name = column.Footer ;

					// use the alias if there is one
					if (!((name is string) && ((name as string).Length != 0)))
					{
						name = column.Separator ;
					}

					// A trailing '#' is dropped, so a column "tag#" with two values yields two tag
					// elements.
					if ((name as string).EndsWith("#", StringComparison.Ordinal))
					{
						name = (name as string).Substring(0, (name as string).Length - 1);
					}

					int position = 1 ;
					while(position <= item.B(MelmeTro.includes.infoModal_rst.GetPathPart(name as string, 683, 668)))
					{
						object value = Utilities2.XmlEscape(item.w(MelmeTro.includes.infoModal_rst.GetPathPart(name as string, 240, 199), position)) ;
						buffer.Append("<").Append(name as string).Append(">").Append(value as string).Append("</").Append(name as string).Append(">");
						position++ ;
					}

					index ++ ;
				}
			}

			buffer.Append ("</Item>") ;
		}

		private void WriteFault()
		{
			// soap:Server is the default fault code; only a match of one of the two
			// ExceptionText.e results, as judged by IsSameText, switches it.
			string faultCode = "soap:Server" ;

			// client errors are reported as soap:Client so that the caller can handle them differently
			if (Utilities2.IsSameText("soap:Client", ExceptionText.e(state.Error, 'ɣ', 564)) || Utilities2.IsSameText("Client", ExceptionText.e(state.Error, '͆', 785)))
			{
				faultCode = "soap:Client" ;
			}

			// faultstring gets the error's message text and detail its full ToString output, both
			// XML-escaped.
			buffer.Append("<soap:Fault>")
				.Append("<faultcode>").Append(faultCode).Append("</faultcode>")
				.Append("<faultstring>").Append(Utilities2.XmlEscape(MimeCodecException.GetExceptionText(state.Error))).Append("</faultstring>")
				.Append("<detail>").Append(Utilities2.XmlEscape(state.Error.ToString())).Append("</detail>")
				.Append("</soap:Fault>");
		}

		// ==============================================================================
		// finds the operation the response is written for
		public void SetResponseHeaders(RequestContext context)
		{
			// get the request item
			if (request == null)
			{
				// A request item set before this call is kept; only a null one is replaced by the
				// context's current item.
				request = context.GetCurrentItem();
			}

			// an operation set up by the request handler is used as it is
			if (context.output.V.E() > 0)
			{
				// The KeywordBase from context.output.V.o() supplies the operation through
				// GetInfo; a null keyword leaves state.Source unchanged.
				KeywordBase keyword = (KeywordBase) context.output.V.o();
				if (keyword != null)
				{
					object operation = keyword.GetInfo();
					state.Source = operation as OperationInfo ;
				}
			}
			else
			{
				// The request's "_opname" attribute names the operation, looked up in
				// context.output.Operations. With no name, state.Source stays as it was.
				object operationName = request.nt("_opname", false);

				if (operationName as string != null )
				{
					// the operation named in the SOAP packet
                    OperationInfo operation = (OperationInfo) context.output.Operations.Get((string)operationName);
					state.Source = operation;
				}

			}
		}
	}
}
