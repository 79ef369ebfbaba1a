/*
 * Produces a WSDL document that describes the service as one document/literal SOAP operation.
 * GetServiceName derives the base name from the current request, and BuildWsdl writes in order the
 * schema types, a request and a response message, the port type, the binding and the service. All
 * of these are tied together by names built from that one base name. The schema lists the
 * operation's input columns in the request element. It describes the response as a sequence of
 * Item elements: a generic name-and-values list when any output column is "*", or one element per
 * output column otherwise. When request.P("*") has more than one entry, columns for which
 * request.B gives zero are left out.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Security.Cryptography;
using System.Management;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class WsdlBuilder
	{
		internal const string RequestMessageName = "soapReq" ;
		internal const string ResponseMessageName = "soapResp" ;
		internal const string SoapHttpTransport = "http://schemas.xmlsoap.org/soap/http";
		internal const string SoapBindingNamespace = "http://schemas.xmlsoap.org/wsdl/soap/";
		internal const string TargetNamespacePrefix = "tns";
		internal const string WsdlNamespace = "http://schemas.xmlsoap.org/wsdl/" ;
		internal const string XmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";
		internal const string MirorelNamespace = "http://www.melmetro.com/ns?BeldeVio/v2/anonymous/";

		/// <summary>
		/// Returns the base name for the operation, response and WSDL parts. When ContextHolder.J()
		/// is null or any step throws, the result is "MIRORELCall".
		/// </summary>
		internal static string GetServiceName ()
		{
			// use the current request to get the service name, without its extension
			if (ContextHolder.J() != null)
			{
				HttpRequestWrapper request = ContextHolder.J().GetRequest();
				try
				{
					UriInfo uri = new UriInfo(request.GetUrlPath());
					// The file-name part is cut at the first dot, so "orders.aspx" becomes
					// "orders". A name with no dot, or one whose first dot is its first character,
					// is returned whole.
					string name = Utilities2.GetFileNameOnly(uri.GetHost()) ;
					int dot = name.IndexOf('.');
					if (dot > 0)
					{
						name = name.Substring(0, dot);
					}

					return name ;
				}
				catch ( Exception )
				{
				}
			}

			return ( "MIRORELCall" ) ;
		}

		//==========================================================
		/// <summary>
		/// Combine the two internal tables to give out the schema
		/// </summary>
		public string BuildWsdl(OperationInfo operation, FeedElement request)
		{
			// The SOAP address written by WriteService is this URL with "?@soap=" appended.
			string appUrl = GetAppUrl ();
			string targetNamespace = MirorelNamespace ;
			// With base name "orders", the parts become ordersResponse, ordersPortType,
			// ordersBinding, ordersService and ordersPort.
			string operationName = GetServiceName() ;
			string responseName = operationName + "Response";
			TextBuilder output = new TextBuilder();

			// header the xsd.
			output.Append("<definitions name='MelmeTro' ")
				.Append("targetNamespace='").Append(targetNamespace).Append("' ")
				.Append("xmlns:tns='").Append(targetNamespace).Append("' ")
				.Append("xmlns:soap='").Append(SoapBindingNamespace).Append("' ")
				.Append("xmlns='").Append(WsdlNamespace).Append("'>\r\n") ;

			output.Append("<types>\r\n") ;
			// The messages below point at the request and response elements this schema declares.
			WriteSchema(output, operationName, responseName, operation.inputs, operation.outputs, request);
			output.Append("</types>\r\n") ;

			// now define 2 messages.
			WriteMessage ( output, WsdlBuilder.RequestMessageName, "tns:" + operationName);
			// Each message carries a single part named parameters that refers to an element, the
			// document/literal wrapped form.
			WriteMessage ( output, WsdlBuilder.ResponseMessageName, "tns:" + responseName);

			// ok, now define the port type, referencing the messages
			WritePortType(output, operationName, WsdlBuilder.RequestMessageName, WsdlBuilder.ResponseMessageName);

			// ok, now define the binding
            WriteBinding(output, operationName);

			// and the service, SOAP address
			WriteService(output, operationName, operation.title, appUrl + "?@soap=");

			// return it
			output.Append("</definitions>");

			return (output.ToString());
		}

		// ==============================================================================
		private string GetAppUrl ()
		{
			return Utilities2.GetAppUrl();
		}

		// ==============================================================================
		private bool HasSelectedColumns(FeedElement request)
		{
			// True only when request.P("*") has more than one entry; WriteSchema then leaves out
			// columns the request does not carry.
			return (request.P("*").GetCount() > 1);
		}

		// ==============================================================================
		// binding allows us to deal with the SOAP call itself. Such as SOAP encoding?
		private void WriteBinding(TextBuilder output, string name)
		{
			// Binding and operation use document style and literal bodies over the SOAP HTTP
			// transport. soapAction is the mirorel namespace plus '#' and the name.
			output.Append("<binding name='").Append(name).Append("Binding' ")
				.Append("type='").Append("tns").Append(':').Append(name).Append("PortType'>\r\n")
				.Append("<soap:binding transport='").Append(WsdlBuilder.SoapHttpTransport).Append("'/>\r\n")
				.Append("<operation name='").Append(name).Append("'>\r\n")
				.Append("<soap:operation style='document' soapAction='").Append(WsdlBuilder.MirorelNamespace).Append('#').Append(name).Append("'/>\r\n")
				.Append("<input>").Append("<soap:body use='literal'/>")
				.Append("</input>\r\n")
				.Append("<output>").Append("<soap:body use='literal'/>")
				.Append("</output>\r\n")
				.Append("</operation>\r\n")
				.Append("</binding>\r\n");
		}

		// ==============================================================================
		private void WriteMessage(TextBuilder output, string name, string element)
		{
			output.Append("<message name='").Append(name).Append("'>\r\n");
			output.Append("<part name='parameters' element='").Append(element).Append("'/>\r\n");
			output.Append("</message>\r\n");
		}

		// ==============================================================================
		private void WritePortType(TextBuilder output, string name, string inputMessage, string outputMessage)
		{
			// The port type name, name plus "PortType", matches the type reference WriteBinding
			// writes.
			output.Append("<portType name='").Append(name).Append("PortType'>\r\n");

			output.Append("<operation name='").Append(name).Append("'>\r\n");
			output.Append("<input message='").Append("tns").Append(':').Append(inputMessage).Append("'/>\r\n");
			output.Append("<output message='").Append("tns").Append(':').Append(outputMessage).Append("'/>\r\n");
			output.Append("</operation>\r\n");

			output.Append("</portType>\r\n");
		}

		// ==============================================================================
		private void WriteSchema(TextBuilder output, string operationName, string responseName, ObjectStack2 inputs, ObjectStack2 outputs, FeedElement request)
		{
			bool selected = HasSelectedColumns(request);

			output.Append("<schema targetNamespace='").Append(WsdlBuilder.MirorelNamespace).Append("' ")
				.Append("xmlns='").Append(XmlSchemaNamespace).Append("' ")
				.Append("elementFormDefault='qualified'>\r\n") ;

			// first see if any attributes need to be sent
			bool allAttributes = false;
			int index = 0 ;
			// Any output column with Separator "*" switches the response item to the generic
			// layout, wherever it sits in the list.
			while(index < outputs.GetCount())
			{
				CompileOptions column = (CompileOptions)outputs.ReadAt (index) ;
				if (column.Separator == "*")
				{
					allAttributes = true ;
				}
				index ++ ;
			}

			// now define the item
			if (allAttributes)
			{
				// These two types describe the Attr, Name and Value elements that
				// SoapResponseWriter writes in its generic layout.
				output.Append("<complexType name='MIRORELAttr'>\r\n")
					.Append("<sequence>\r\n")
					.Append("<element name='Name' type='string' />\r\n")
					.Append("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n")
					.Append("</sequence>\r\n")
					.Append("</complexType>\r\n");

				output.Append("<complexType name='MIRORELItem'>\r\n")
					.Append("<sequence>\r\n")
					.Append("<element name='Attr' type='tns:MIRORELAttr' minOccurs='0' maxOccurs='unbounded' />\r\n")
					.Append("</sequence>\r\n")
					.Append("</complexType>\r\n");
			}
			else
			{
				// Typed item named responseName plus "Item", holding one optional element per kept
				// output column.
				output.Append("<complexType name='")
					.Append(responseName)
					.Append("Item'>\r\n")
					.Append("<sequence>\r\n");

				int i = 0 ;
				while(i < outputs.GetCount())
				{
					// do only chosen fields
					CompileOptions column = (CompileOptions)outputs.ReadAt(i) ;
					string columnName = column.Separator;
					
					int count = 0;
					try
					{
						// A lookup error counts as zero, so under selection such a column is left
						// out.
						count = request.B(columnName);
					}
					catch (Exception)
					{
					}
				
					if (selected && count == 0)
					{
						// skip. these columns were not chosen
					}
					else
					{
						// A column whose name has '#' after its first character loses its last
						// character and may repeat, so "tag#" becomes element tag with maxOccurs
						// unbounded.
						object maxOccurs = "1" ;

						// drop the trailing '#'
						if (columnName.IndexOf('#') > 0)
						{
							columnName = columnName.Substring(0, columnName.Length - 1);
							maxOccurs = "unbounded" ;
						}

						// Every element is optional (minOccurs 0) and typed by GetTypeName.
						output.Append("<element name='")
							.Append(columnName)
							.Append("' type='")
							.Append(GetTypeName(column))
							.Append("' minOccurs='0' maxOccurs='")
							.Append((string)maxOccurs)
							.Append("' />\r\n") ;
					}

					i ++ ;
				}
			

				output.Append("</sequence>\r\n")
					.Append("</complexType>\r\n");
			}

			// now define the request element
			output.Append("<element name='").Append(operationName).Append("'>\r\n")
				.Append("<complexType><sequence>\r\n") ;
			// The request element is named after the operation and lists the input columns, using
			// the same selection and '#' rules as the output columns.
			int inputIndex = 0 ;
			while(inputIndex < inputs.GetCount())
			{
				// do only columns that are chosen
				CompileOptions column = (CompileOptions)inputs.ReadAt (inputIndex);
				string columnName = column.Separator;
					
				int count = 0;
				try
				{
					count = request.B(columnName);
				}
				catch (Exception)
				{
				}

				if (selected && count == 0)
				{
					// skip. these columns were not chosen
                }
				else
				{
					object maxOccurs = "1" ;

					if (columnName.IndexOf('#') > 0)
					{
						columnName = columnName.Substring(0, columnName.Length - 1);
						maxOccurs = "unbounded" ;
					}

					output.Append("<element name='")
						.Append(columnName)
						.Append("' type='")
						.Append(GetTypeName(column))
						.Append("' minOccurs='0' maxOccurs='")
						.Append((string)maxOccurs)
						.Append("' />\r\n") ;
				}

				inputIndex ++ ;
			}
			output.Append("</sequence></complexType>\r\n")
				.Append("</element>\r\n") ;
            
			// now define the response type
			output.Append("<complexType name='")
				.Append(responseName)
				.Append("'><sequence>\r\n") ;
			// The response type is an unbounded list of Item elements, typed to match whichever
			// item layout was declared above.
			if (allAttributes)
			{
				output.Append("<element name='Item' type='tns:MIRORELItem' minOccurs='0' maxOccurs='unbounded'/>") ;
			}
			else
			{
				output.Append("<element name='Item' type='tns:"+responseName+"Item' minOccurs='0' maxOccurs='unbounded'/>") ;
			}
			output.Append("</sequence></complexType>\r\n") ;


			// now define the response element
			output.Append("<element name='")
				.Append(responseName)
				.Append("' type='tns:")
				.Append(responseName)
				.Append("' />\r\n") ;

			output.Append("</schema>\r\n") ;

		}

		// ==============================================================================
		private void WriteService(TextBuilder output, string name, string documentation, string location)
		{
			// The port refers to the binding, name plus "Binding", and its soap:address is the
			// location BuildWsdl passes in.
			output.Append("<service name='").Append(name).Append("Service'>\r\n")
				.Append("<documentation>").Append(documentation).Append("</documentation>\r\n")
				.Append("<port name='").Append(name).Append("Port' binding='").Append("tns").Append(':').Append(name).Append("Binding'>\r\n")
				.Append("<soap:address location='").Append(location).Append("'/>\r\n")
				.Append("</port>\r\n")
				.Append("</service>\r\n");
		}

		// ==============================================================================
		private string GetTypeName(CompileOptions column)
		{
			// A non-empty Filter on the column is used as the schema type name as it stands;
			// otherwise the type is string.
			object typeName = "string";

			if (!Utilities2.IsEmpty(column.Filter))
			{
				typeName = column.Filter;
			}

			return (typeName as string) ;
		}
    }
}
