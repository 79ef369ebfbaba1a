using System;
using System.Globalization;
using System.Security;
using System.Text;
using MelmeTro;

namespace Ciphers
{
	/// <summary>
	/// The base of the OData response writers (service document, metadata, Atom and JSON feeds): the
	/// protocol version the request asks for, the response text, the content type and the error body.
	/// </summary>
	internal abstract class ResponseWriterBase : IFeedHandler, IMetadataHandler
	{
		public StreamWrapper OutputStream = null;
		protected internal double ServiceVersion = VersionFour;
		protected internal string VersionHeader = "";
		protected internal TextBuilder OutputWriter = new TextBuilder();
		protected internal TextBuilder EntryBuffer = new TextBuilder();
		/// <summary>Set once the start of the response is written.</summary>
		protected internal bool IsCommitted = false;
		protected internal bool IsBatch = false;
		/// <summary>An error of the server's own (status 500) rather than of the request (400).</summary>
		protected internal bool IsServerFault = false;
		protected internal string ContainerName = "MelmeTroDB";
		protected internal string ElementName = "";
		/// <summary>The operation whose output the response lists.</summary>
		protected internal OperationInfo Projection = null;

		public static double VersionOne = 1;
		public static double VersionTwo = 2;
		public static double VersionThree = 3;
		public static double VersionFour = 4;

		// The schema type names: Edm-prefixed before OData 4, plain from 4 on.
		protected internal static string EdmString = "Edm.String";
		protected internal static string EdmDateTime = "Edm.DateTime";
		protected internal static string EdmInt32 = "Edm.Int32";
		protected internal static string EdmBoolean = "Edm.Boolean";
		protected internal static string EdmDouble = "Edm.Double";
		protected internal static string EdmDecimal = "Edm.Decimal";
		protected internal static string EdmBinary = "Edm.Binary";
		protected internal static string EdmGuid = "Edm.Guid";
		protected internal static string StringTypeName = "String";
		protected internal static string DateTimeOffsetTypeName = "DateTimeOffset";
		protected internal static string DateTypeName = "Date";
		protected internal static string Int32TypeName = "Int32";
		protected internal static string BooleanTypeName = "Boolean";
		protected internal static string DoubleTypeName = "Double";
		protected internal static string DecimalTypeName = "Decimal";
		protected internal static string BinaryTypeName = "Binary";
		protected internal static string GuidTypeName = "Guid";

		protected internal const int BadRequestStatus = 400;

		protected internal static string Indent = "  ";
		protected internal static string DoubleIndent = Indent + Indent;
		protected internal static string TripleIndent = DoubleIndent + Indent;
		protected internal static string QuadrupleIndent = TripleIndent + Indent;
		protected internal static string QuintupleIndent = QuadrupleIndent + Indent;

		public abstract void EndResponse(FeedContext context);

		public abstract void WriteEntry(FeedContext context, AnnotationSource item);

		protected internal virtual bool IsJsonFormat()
		{
			return false;
		}

		/// <summary>
		/// Reads the protocol version, sets the content type and version headers, and takes the
		/// title and container name from the input.
		/// </summary>
		public virtual void WriteHeaders(FeedContext context)
		{
			ResolveVersion(context);
			AnnotationSource headers = context.GetItemByName("");
			if (headers != null)
			{
				headers.SetAttribute("Content-Type", GetContentType(context));
				if (string.IsNullOrEmpty(VersionHeader) || VersionHeader == "4.0")
					headers.SetAttribute("OData-Version", VersionHeader + ";");
				else
					headers.SetAttribute("DataServiceVersion", VersionHeader + ";");
			}
			AnnotationSource input = context.GetCurrentRow();
			if (input != null)
			{
				ElementName = input.GetAttributeValue("odata:title");
				string container = input.GetAttributeValue("odata:container");
				if (!string.IsNullOrEmpty(container))
					ContainerName = container;
			}
		}

		/// <summary>
		/// Sets the error status of the web response (500 for a fault of the server, else 400) where
		/// none is set yet, then writes the error body.
		/// </summary>
		public void HandleError(FeedContext context, MIRORELException error)
		{
			WebHostSession host = ConfigurationStore.GetCurrent();
			if (host != null)
			{
				try
				{
					if (host.GetResponse().GetStatusCode() < BadRequestStatus)
						host.GetResponse().SetStatusCode(IsServerFault ? 500 : BadRequestStatus);
				}
				catch (Exception)
				{
					// Headers already sent: the status stays as it is.
				}
			}
			WriteErrorBody(context, error);
		}

		protected internal virtual string GetContentType(FeedContext context)
		{
			return IsJsonFormat() ? "application/json;charset=utf-8" : "application/atom+xml;charset=utf-8";
		}

		protected internal string GetMetadataNamespaceUri()
		{
			return ServiceVersion <= VersionThree ? "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" : "http://docs.oasis-open.org/odata/ns/metadata";
		}

		protected internal string GetDataNamespaceUri()
		{
			return ServiceVersion <= VersionThree ? "http://schemas.microsoft.com/ado/2007/08/dataservices" : "http://docs.oasis-open.org/odata/ns/data";
		}

		protected internal string GetImportKind()
		{
			return ServiceVersion <= VersionThree ? "FunctionImport" : "ActionImport";
		}

		/// <summary>Writes the response text to the response stream and empties it.</summary>
		protected internal virtual void FlushResponse(FeedContext context)
		{
			try
			{
				StreamWrapper stream = OutputStream;
				if (stream == null)
					stream = context.GetBaseStream();
				if (stream != null)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(OutputWriter.ToString());
					if (bytes.Length > 0)
						stream.Write(bytes);
					stream.Flush();
				}
				OutputWriter.SetLength(0);
			}
			catch (Exception ex)
			{
				throw new MIRORELException("mirorel:ds_response", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + ex.Message);
			}
		}

		/// <summary>The OData error document, in JSON or XML as the writer writes.</summary>
		protected internal virtual void WriteErrorBody(FeedContext context, MIRORELException error)
		{
			try
			{
				if (IsJsonFormat())
				{
					OutputWriter.AppendString("{\r\n");
					OutputWriter.AppendString(ServiceVersion == VersionThree ? "\"odata.error\": {\r\n" : "\"error\": {\r\n");
					WriteStringProperty("code", error.GetCode());
					OutputWriter.AppendString(", ");
					if (ServiceVersion >= VersionFour)
					{
						WriteStringProperty("message", error.GetMessage());
					}
					else
					{
						OutputWriter.AppendString("\"message\": {\r\n");
						WriteStringProperty("lang", "en-US");
						OutputWriter.AppendString(", ");
						WriteStringProperty("value", error.GetMessage());
						OutputWriter.AppendString("\r\n}");
					}
					OutputWriter.AppendString("\r\n}");
					OutputWriter.AppendString("\r\n}");
				}
				else
				{
					AnnotationSource headers = context.GetItemByName("");
					if (headers != null)
						headers.SetAttribute("Content-Type", "application/xml");
					OutputWriter.AppendString("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
					OutputWriter.AppendString("<error xmlns=\"" + GetMetadataNamespaceUri() + "\">\r\n");
					OutputWriter.AppendString("<code>").AppendString(SecurityElement.Escape(error.GetCode())).AppendString("</code>\r\n");
					OutputWriter.AppendString("<message");
					if (ServiceVersion <= VersionThree)
						OutputWriter.AppendString(" xml:lang=\"en-US\"");
					OutputWriter.AppendString(">").AppendString(SecurityElement.Escape(error.GetMessage())).AppendString("</message>\r\n");
					OutputWriter.AppendString("</error>");
				}
				FlushResponse(context);
			}
			catch (Exception)
			{
				// The response is already broken: the error can't be written to it.
			}
		}

		private void WriteStringProperty(string name, string value)
		{
			OutputWriter.AppendString("\"").AppendString(name).AppendString("\": ");
			if (value == null)
			{
				OutputWriter.AppendString("null");
				return;
			}
			StringBuilder text = new StringBuilder("\"");
			foreach (char c in value)
			{
				if (c == '"' || c == '\\')
					text.Append('\\').Append(c);
				else if (c < ' ')
					text.Append("\\u").Append(((int)c).ToString("x4"));
				else
					text.Append(c);
			}
			OutputWriter.AppendString(text.Append('"').ToString());
		}

		/// <summary>
		/// The version the request asks for: odata:defaultversion of the input, then the request's
		/// OData-MaxVersion, MaxDataServiceVersion, OData-Version or DataServiceVersion header.
		/// </summary>
		public void ResolveVersion(FeedContext context)
		{
			AnnotationSource input = context.GetCurrentRow();
			string defaultVersion = input == null ? null : input.ResolveFirstValue("odata:defaultversion", true);
			if (!string.IsNullOrEmpty(defaultVersion))
				ServiceVersion = ParseVersion(defaultVersion, VersionFour);
			AnnotationSource headers = context.GetItemByName("");
			if (headers != null)
			{
				string[] names = { "OData-MaxVersion", "MaxDataServiceVersion", "OData-Version", "DataServiceVersion" };
				foreach (string name in names)
				{
					string value = headers.GetAttributeValue(name);
					if (!string.IsNullOrEmpty(value))
					{
						ServiceVersion = ParseVersion(value, ServiceVersion);
						break;
					}
				}
			}
			if (ServiceVersion >= VersionFour)
				VersionHeader = "4.0";
			else if (ServiceVersion >= VersionThree)
				VersionHeader = "3.0";
			else if (ServiceVersion >= VersionTwo)
				VersionHeader = "2.0";
			else
				VersionHeader = "1.0";
		}

		/// <summary>An operation whose output columns include "*" lists every property.</summary>
		public static bool HasAllProperties(OperationInfo operation)
		{
			if (operation == null || operation.Attributes == null)
				return false;
			for (int index = 0; index < operation.Attributes.GetCount(); index++)
			{
				BuildOptions attribute = (BuildOptions)operation.Attributes.Get(index);
				if (attribute.Separator == "*")
					return true;
			}
			return false;
		}

		private static double ParseVersion(string text, double defaultVersion)
		{
			if (text == "1.0;NetFx" || text == "2.0;NetFx" || text == "3.0;NetFx" || text == "3.0;")
				return 3;
			if (text == "2.0;")
				return 2;
			double version;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out version) ? version : defaultVersion;
		}

		void IFeedHandler.SetResponseHeaders(FeedContext context)
		{
			WriteHeaders(context);
		}

		void IFeedHandler.WriteError(FeedContext context, MIRORELException exception)
		{
			HandleError(context, exception);
		}

		void IFeedHandler.CompleteWriting(FeedContext context)
		{
			EndResponse(context);
		}

		void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
		{
			WriteEntry(context, item);
		}

		/// <summary>
		/// Writes an OData comma and space between JSON properties.
		/// </summary>
		protected internal void WriteSeparator()
		{
			OutputWriter.AppendString(", ");
		}
	}
}
