/*
 * Sends an HTTP request built from this object's properties and exposes the response through the
 * base-class getters. PrepareRequest takes one of two routes. It can replay a recorded exchange
 * from a test file through ValidateTestFile. Otherwise it configures a ForwardingHandle, sends the
 * request, and copies the response body, headers and decoded text into Body, FormData and
 * RequestData. The IFieldSink WriteField methods record status, cookies, redirect handling, header
 * text and certificate data, and forward each call to an optional inner connection. Multipart
 * bodies use the boundary delimiter kept in FileContent, and SetTitle must add file parts to
 * Payload before an upload is prepared.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.IO;
using MelmeTro;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Configuration.Internal;
using MelmeTro.Formatters;

namespace Asn1Codec
{
	public class CSV : HttpRequestBase , CallbackBase , IFieldSink
	{
		public const int ModeZero = 0;
		public const int ModeOne = 1;
		public const int ModeFive = 5;
		public const int ModeThree = 3;
		public const int ModeFour = 4;
		public const int ModeTwo = 2;
		public const int ModeAlternate = 1;
		public const int ModeDefault = 0;
		public const int ModeSecond = 2;
		/// <summary>
		/// Sent as the user-agent value in PrepareRequest through GetServerHeader, and replaceable
		/// with SetServerHeader.
		/// </summary>
		protected internal string ServerHeader = "EvdeFen Data Provider Engine - www.provider.example - Accepts: " + "gzip";
		
		/// <summary>
		/// Status code of the most recent response, set by WriteFieldTag, WriteFieldEntry and
		/// WriteFieldValue; it stays 0 until one of them runs.
		/// </summary>
		private int statusCode = 0;
		
		/// <summary>
		/// HTTP version for the status line; WriteFieldEntry replaces it, and it defaults to 1.1.
		/// </summary>
		private string responseVersion = "1.1";
		
		/// <summary>
		/// Optional observer set by SetInnerConnection; when it is non-null, every WriteField
		/// callback is passed on to it, and replayed test bodies are written to it in chunks.
		/// </summary>
		private CallbackBase innerConnection = null;
		
		/// <summary>
		/// Holds the status text used in the status line and the list of header text lines appended
		/// by WriteFieldText.
		/// </summary>
		private datetime2fromparts.ParseState responseState;
		
		/// <summary>
		/// Static, so one counter is shared by every instance: it selects which record of a
		/// multi-record test file the next replay uses, and ResetRequestCount starts again from the
		/// first record.
		/// </summary>
		private static int requestCount = 0;
		
		/// <summary>
		/// The three constructors differ only in the base constructor they call; each starts with
		/// no raw body, an empty header list and empty status text.
		/// </summary>
		public CSV()
		{
			RawBody = null;
			responseState.State = new ObjectStack2();
			responseState.Text = "";
		}
		
		public CSV(MelmeTro.MIRORELContext context) : base(context)
		{
			RawBody = null;
			responseState.State = new ObjectStack2();
			responseState.Text = "";
		}
		
		public CSV(string url, MelmeTro.MIRORELContext context) : base(url, context)
		{
			RawBody = null;
			responseState.State = new ObjectStack2();
			responseState.Text = "";
		}
		
		/// <summary>
		/// The tick count makes the boundary differ between calls. FileContent holds the encoded
		/// delimiter line ("--" plus the boundary) that separates multipart parts. Callers check
		/// Boundary before calling, so an existing boundary is kept.
		/// </summary>
		private void CreateBoundary()
		{
			Boundary = "####MelmeTro.IHttpService." + DateTime.Now.Ticks.ToString() + ".MelmeTro.IHttpService####";
			FileContent = StringUtil.FO("--" + Boundary, Charset);
		}
		
		public static void ResetRequestCount()
		{
			requestCount = 0;
		}
		
		// Replays a recorded exchange from a test file instead of sending the request,
		// validating the submitted request against the expected one.
		public void ValidateTestFile()
		{
			// The whole test file arrives as one string input; its line ending is detected below,
			// trying CRLF first and then a bare LF.
			string testFile = StringUtil.Q(RequestContext.GetInput("__httptestfile"));
			
			string newLine = "\r\n";
			
			if (!(testFile.IndexOf("\r\n") > -1))
			{
				if (testFile.IndexOf("\n") > -1)
				{
					newLine = "\n";
				}
				else
				{
					// With no line break at all, the record header below is not parsed, so all
					// line ranges stay -1 and the replay returns an empty response.
					newLine = "";
				}
			}
			
			// Defaults used when the header line omits the matching setting: XML request
			// comparison, case-sensitive names, and -1 for "range not given".
			string validateType = "xml";
			
			int headersStart = -1;
			
			int headersEnd = -1;
			
			int requestStart = -1;
			
			int requestEnd = -1;
			
			int responseStart = -1;
			
			int responseEnd = -1;
			
			bool caseSensitive = true;
			
			// Line ranges in the header are 1-based positions in this array; for example
			// RequestLines=3,5 selects lines[2] to lines[4].
			string[] lines = StringUtil.FA(testFile, newLine);
			
			if (newLine.Length > 0)
			{
				int lineIndex = 0;
				
				int step = 0;
				
				// Walks a chain of record headers. Each header line holds '|'-separated settings,
				// and NextData gives the 1-based line of the next header. The walk stops at the
				// record whose position equals requestCount, or at a record without NextData,
				// whose ranges are then used.
				while (true)
				{
					if (!(lineIndex < lines.Length))
					{
						throw new LocalizedException("The working line: " + lineIndex.ToString() + " is greater than file lines.");
					}
					
					int nextData = -1;
					
					string[] settings = StringUtil.Fx(lines[lineIndex], '|');
					
					for (int i = 0; i < settings.Length; i++)
					{
						// Keys are matched case-insensitively by lower-casing, but values keep
						// their case; the Substring offsets equal the key lengths, for example 13
						// for "requestlines=".
						settings[i] = settings[i].Trim();
						
						if (settings[i].ToLower().IndexOf("requestlines=") == 0)
						{
							settings[i] = settings[i].Substring(13);
							
							// A range needs a comma after at least one character;
							// "RequestLines=,5" or a value with no comma leaves the range unset.
							if (settings[i].IndexOf(",") > 0 && settings[i].IndexOf(",") < settings[i].Length)
							{
								requestStart = StringUtil.Re(settings[i].Substring(0, settings[i].IndexOf(",")));
								requestEnd = StringUtil.Re(settings[i].Substring(settings[i].IndexOf(",") + 1));
							}
						}
						else if (settings[i].ToLower().IndexOf("responselines=") == 0)
						{
							settings[i] = settings[i].Substring(14);
							
							if (settings[i].IndexOf(",") > 0 && settings[i].IndexOf(",") < settings[i].Length)
							{
								responseStart = StringUtil.Re(settings[i].Substring(0, settings[i].IndexOf(",")));
								responseEnd = StringUtil.Re(settings[i].Substring(settings[i].IndexOf(",") + 1));
							}
						}
						else if (settings[i].ToLower().IndexOf("responseheaders=") == 0)
						{
							settings[i] = settings[i].Substring(16);
							
							if (settings[i].IndexOf(",") > 0 && settings[i].IndexOf(",") < settings[i].Length)
							{
								headersStart = StringUtil.Re(settings[i].Substring(0, settings[i].IndexOf(",")));
								headersEnd = StringUtil.Re(settings[i].Substring(settings[i].IndexOf(",") + 1));
							}
						}
						else if (settings[i].ToLower().IndexOf("validaterequest=") == 0)
						{
							// The value is lower-cased only when compared below, so "XML", "Json"
							// and "TEXT" are all accepted.
							validateType = settings[i].Substring(16);
						}
						else if (settings[i].ToLower().Equals("caseinsensitive"))
						{
							caseSensitive = false;
						}
						else if (settings[i].ToLower().IndexOf("nextdata=") == 0)
						{
							nextData = StringUtil.Re(settings[i].Substring(9));
						}
						else if (settings[i].ToLower().IndexOf("validateurl=") == 0)
						{
							// URL and method checks run on every record header the walk passes,
							// not only on the selected one, and they throw at once on a mismatch.
							string expectedUrl = settings[i].Substring(12);
							
							if (!string.Equals(expectedUrl, Url))
							{
								throw new LocalizedException("The submitted url does not match the expected url.\r\nSubmitted " + Url + ".\r\nExpected " + expectedUrl);
							}
						}
						else if (settings[i].ToLower().IndexOf("validatehttpmethod=") == 0)
						{
							string expectedMethod = settings[i].Substring(19);
							
							if (!ByteConverter.EqualsOrdinalIgnoreCase(expectedMethod, Method))
							{
								throw new LocalizedException("The submitted method does not match the expected method. Submitted " + Method + ". Expected " + expectedMethod + ".");
							}
						}
					}
					
					if (nextData == -1)
					{
						break;
					}
					
					// Example: when requestCount is 1, record 0 is skipped, and record 1 (found at
					// its NextData line) is used and advances requestCount to 2. A final record
					// with no NextData breaks earlier without advancing, so later calls keep
					// landing on it.
					if (step == requestCount)
					{
						requestCount = requestCount + 1;
						break;
					}
					
					step = step + 1;
					// NextData is 1-based, so NextData=10 resumes at lines[9].
					lineIndex = nextData - 1;
				}
			}
			
			string requestText = "";
			
			string responseText = "";
			
			bool validateRequest = false;
			
			if (requestEnd > -1 || requestStart > -1)
			{
				validateRequest = true;
				
				// Valid only when start is at least 1, end is not before start, and end does not
				// pass the file's last line; otherwise the test file is reported as malformed.
				if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)
				{
					for (int i = requestStart - 1; i < requestEnd; i++)
					{
						// Request lines are rejoined with CRLF, whatever line ending the file
						// used, so the request text compared later always uses CRLF.
						requestText = requestText + lines[i] + "\r\n";
					}
				}
				else
				{
					throw new LocalizedException("There is a problem with the test. Please make sure the RequestLines are set properly.");
				}
			}
			
			if (headersEnd > -1 || headersStart > -1)
			{
				if (headersEnd > headersStart - 1 && headersStart - 1 > -1 && headersEnd <= lines.Length)
				{
					for (int i = headersStart - 1; i < headersEnd; i++)
					{
						string line = lines[i];
						
						try
						{
							// Each header line must contain ": "; any failure while splitting it
							// is reported as a malformed ResponseHeaders range.
							string name = ByteConverter.Substring(line, 0, line.IndexOf(": "));
							
							string value = ByteConverter.SubstringFrom(line, line.IndexOf(": ") + 2);
							
							// Names are stored lower-cased, the same form GetLicense reads
							// "content-type" from.
							FormData.Put(name.ToLower(), value);
						}
						catch (Exception)
						{
							throw new LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
						}
					}
				}
				else
				{
					throw new LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
				}
			}
			
			if (responseEnd > -1 || responseStart > -1)
			{
				if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length)
				{
					for (int i = responseStart - 1; i < responseEnd; i++)
					{
						responseText = responseText + lines[i] + "\r\n";
					}
				}
				else
				{
					throw new LocalizedException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
				}
			}
			
			if (validateRequest)
			{
				// A request range in the test file means the component must have produced post
				// data in LocalFile; if it did not, the replay fails.
				if (StringUtil.aR(LocalFile))
				{
					throw new LocalizedException("Component failed to submit postdata when postdata was expected.");
				}
				
				if (validateType.ToLower().Equals("xml"))
				{
					ConnectionOptions6 actual = new ConnectionOptions6();
					
					ConnectionOptions6 expected = new ConnectionOptions6();
					
					actual.hl("ResolveXPathOnSet=false");
					
					expected.hl("ResolveXPathOnSet=false");
					
					actual.hi(LocalFile);
					
					expected.hi(requestText);
					
					actual.J("/[1]");
					
					expected.J("/[1]");
					
					// Both documents are compared from their root element downward, with the
					// expected text as the reference.
					CompareXml(actual, expected, caseSensitive);
				}
				else if (validateType.ToLower().Equals("json"))
				{
					JsonDocumentWriter actual = new JsonDocumentWriter();
					
					JsonDocumentWriter expected = new JsonDocumentWriter();
					
					actual.WriteDocument(LocalFile);
					
					expected.WriteDocument(requestText);
					
					actual.SetRootName("/");
					
					expected.SetRootName("/");
					
					CompareJson(actual, expected, caseSensitive);
				}
				else if (validateType.ToLower().Equals("text"))
				{
					// Plain-text comparison ignores only leading and trailing whitespace and is
					// always case-sensitive, whatever the caseinsensitive setting says.
					if (!(requestText.Trim().Equals(LocalFile.Trim())))
					{
						throw new LocalizedException("The submitted request text does not match the expected request text.");
					}
				}
				else
				{
					throw new LocalizedException("Unable to validate a request of type " + validateType + ". Only XML, JSON, and TEXT are currently supported.");
				}
			}
			
			// The recorded response becomes the decoded text, and its converted bytes become Body,
			// just as after a live request.
			RequestData = responseText;
			
			Body = StringUtil.cJ(responseText);
			
			if (innerConnection != null)
			{
				int start = 0;
				
				// Splits Body into chunks of at most 1024 bytes for the inner connection; for
				// example, 2500 bytes go out as 1024, 1024 and 452. The fixed arguments 1 and 10
				// are passed unchanged with each chunk.
				for (int end = 0; end < Body.Length; )
				{
					start = end;
					
					end = end + ((end + 1024 < Body.Length) ? 1024 : Body.Length - end);
					
					byte[] chunk = new byte[end - start];
					
					for (int i = 0; i < chunk.Length; i++)
					{
						chunk[i] = Body[start + i];
					}
					
					innerConnection.WriteFieldBlock(1, end - start, 10, chunk);
				}
			}
		}
		
		/// <summary>
		/// Checks run in the order the error messages name: element name, prefix, child count,
		/// attribute count, then each attribute's name, prefix and value, then the element value,
		/// then each child in turn. The first difference throws. Each condition demands exact
		/// equality when caseSensitive is true and lower-cased equality when it is false. Attribute
		/// values are always compared exactly.
		/// </summary>
		private void CompareXml(ConnectionOptions6 actual, ConnectionOptions6 expected, bool caseSensitive)
		{
			if (!((caseSensitive || expected.T().ToLower().Equals(actual.T().ToLower())) && (!caseSensitive || expected.T().Equals(actual.T()))))
			{
				throw new LocalizedException("Element names do not match. Expected " + expected.T() + " but found " + actual.T());
			}
			
			if (!((caseSensitive || expected.yU().ToLower().Equals(actual.yU().ToLower())) && (!caseSensitive || expected.yU().Equals(actual.yU()))))
			{
				throw new LocalizedException("Prefixes do not match. For element " + expected.T() + " expected prefix " + expected.yU() + " but found " + actual.yU());
			}
			
			if (expected.F() != actual.F())
			{
				throw new LocalizedException("Children count does not match for element " + expected.T() + ".");
			}
			
			if (expected.S() != actual.S())
			{
				throw new LocalizedException("Attribute count does not match for element " + expected.T() + ".");
			}
			
			for (int i = 0; i < expected.S(); i++)
			{
				if (!((!caseSensitive || expected.T(i).Equals(actual.T(i))) && (caseSensitive || expected.T(i).ToLower().Equals(actual.T(i).ToLower()))))
				{
					throw new LocalizedException("Attributes do not match for element " + expected.T() + ". Expected attribute named " + expected.T(i) + " but instead found " + actual.T(i) + ".");
				}
				
				if (!((!caseSensitive || expected.F(i).Equals(actual.F(i))) && (caseSensitive || expected.F(i).ToLower().Equals(actual.F(i).ToLower()))))
				{
					throw new LocalizedException("Attribute prefixes do not match for element " + expected.T() + " attribute " + expected.T(i) + ". Expected prefix " + expected.F(i) + " but instead found " + actual.F(i) + ".");
				}
				
				if (!(expected.w(i).Equals(actual.w(i))))
				{
					throw new LocalizedException("Attribute values do not match for element " + expected.T() + " attribute " + expected.T(i) + ". Expected value " + expected.w(i) + " but instead found " + actual.w(i) + ".");
				}
			}
			
			// An expected element value of "*" accepts any actual value.
			if (!(expected.yg().Equals("*") || expected.yg().Equals(actual.yg())))
			{
				throw new LocalizedException("Element values do not match. Expected element " + expected.T() + " to have value " + expected.yg() + ", but instead found " + actual.yg() + ".");
			}
			
			// Children are addressed by 1-based position under the current path; for example, the
			// second child of "/[1]" is "/[1]/[2]". Both cursors are moved back to the parent
			// after each recursion so the next sibling resolves from the right place.
			for (int i = 0; i < expected.F(); i++)
			{
				string path = expected.yx();
				
				expected.J(path + "/[" + (i + 1).ToString() + "]");
				
				actual.J(path + "/[" + (i + 1).ToString() + "]");
				
				CompareXml(actual, expected, caseSensitive);
				
				expected.J(path);
				
				actual.J(path);
			}
		}
		
		/// <summary>
		/// Same depth-first comparison as CompareXml, but only the name, child count and value are
		/// compared, and values must match exactly.
		/// </summary>
		private void CompareJson(JsonDocumentWriter actual, JsonDocumentWriter expected, bool caseSensitive)
		{
			if (!((caseSensitive || expected.GetCurrentName().ToLower().Equals(actual.GetCurrentName().ToLower())) && (!caseSensitive || expected.GetCurrentName().Equals(actual.GetCurrentName()))))
			{
				throw new LocalizedException("Element names do not match. Expected " + expected.GetCurrentName() + " but found " + actual.GetCurrentName());
			}
			
			if (expected.CountItems() != actual.CountItems())
			{
				throw new LocalizedException("Children count does not match for element " + expected.GetCurrentName() + ".");
			}
			
			if (!(expected.GetQualifiedName().Equals(actual.GetQualifiedName())))
			{
				throw new LocalizedException("Element values do not match. Expected element " + expected.GetCurrentName() + " to have value " + expected.GetQualifiedName() + ", but instead found " + actual.GetQualifiedName() + ".");
			}
			
			for (int i = 0; i < expected.CountItems(); i++)
			{
				string path = expected.GetRootName();
				
				expected.SetRootName(path + "/[" + (i + 1).ToString() + "]");
				
				actual.SetRootName(path + "/[" + (i + 1).ToString() + "]");
				
				CompareJson(actual, expected, caseSensitive);
				
				expected.SetRootName(path);
				
				actual.SetRootName(path);
			}
		}
		
		protected internal override void PrepareRequest()
		{
			// A value in the __httptestfile input switches to replay; no network client is created
			// on that path.
			if (!StringUtil.aR(RequestContext.GetInput("__httptestfile")))
			{
				ValidateTestFile();
			}
			else
			{
				ForwardingHandle client = new ForwardingHandle(this);
				
				client.GG("OutBufferSize=0x10100");
				client.GG("InBufferSize=0x10100");
				client.GG("SynchronizeEvents=false");
				client.GG("SSLIncludeCertChain=True");
				
				bool usePlatformHttp = StringUtil.rg(RequestContext.GetInput("UsePlatformHTTP"), false);
				
				if (usePlatformHttp)
				{
					client.GG("UsePlatformHTTPClient=true");
				}
				
				if (UseManagedSecurityApi)
				{
					client.GG("UseManagedSecurityAPI=true");
				}
				
				// Client setup follows the property order below; the response maps are reset
				// before sending, so data from an earlier call on this instance does not remain.
				client.P(true);
				
				client.GG("UserAgent=" + GetServerHeader());
				
				if (!StringUtil.aR(RecordFile))
				{
					client.GG("RecordToFile=\"" + RecordFile + "\"");
				}
				
				if (!StringUtil.aR(UserAgent))
				{
					client.GG("Authorization=\"" + UserAgent + "\"");
				}
				
				if (InternalConfigs != null && InternalConfigs.Length > 0)
				{
					for (int i = 0; i < InternalConfigs.Length; i++)
					{
						client.GG(InternalConfigs[i]);
					}
				}
				
				RequestData = null;
				
				Cookies = new ObjectHashtable();
				
				FormData = new ObjectHashtable();
				
				client.Xz(Url);
				
				// Each recognised scheme name maps to a fixed integer; an unrecognised name passes
				// nothing, and the client keeps its own setting.
				if (!StringUtil.aR(AuthScheme))
				{
					if (ByteConverter.EqualsOrdinalIgnoreCase(AuthScheme, "basic"))
					{
						client.w(0);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(AuthScheme, "digest"))
					{
						client.w(1);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(AuthScheme, "none"))
					{
						client.w(3);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(AuthScheme, "ntlm"))
					{
						client.w(4);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(AuthScheme, "negotiate"))
					{
						client.w(5);
					}
				}
				
				if (!StringUtil.aR(KerberosSpn))
				{
					client.GG("KerberosSPN=\"" + KerberosSpn + "\"");
				}
				
				if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "post"))
				{
					// A POST with EncType querystring is turned into a GET carrying the form
					// values in the URL. Because Method becomes "get" here, the dispatch further
					// down takes the GET path.
					if (!StringUtil.aR(EncType) && ByteConverter.EqualsOrdinalIgnoreCase(EncType, "querystring"))
					{
						Method = "get";
						
						client.Xz(Url + "?" + BuildQueryString(PostValues));
					}
				}
				
				client.GG("HTTPVersion=" + HttpVersion);
				
				if (CustomMethod != null)
				{
					Stream source = null;
					
					try
					{
						// Any failure while opening the stream is rethrown with only its message
						// kept.
						source = StringUtil.h(RequestContext, CustomMethod);
					}
					catch (Exception ex)
					{
						throw new LocalizedException(ex.Message);
					}
					
					client.GT(source);
				}
				
				if (FollowRedirects)
				{
					client.JP(1);
				}
				else
				{
					client.JP(0);
				}
				
				if (QueryParams != null && QueryParams.GetCount() > 0)
				{
					ArrayListEnumerator keys = (ArrayListEnumerator) QueryParams.GetKeyList();
					
					while (keys.HasNext())
					{
						string key = (string) keys.Next();
						
						client.r(key, (string) QueryParams.Get(key));
					}
				}
				
				// Headers are joined as "Name: value" lines separated by CRLF, and the final CRLF
				// is cut off. An empty value is written as two quote characters; for example {A:1,
				// B:""} gives "A: 1\r\nB: \"\"".
				if (Headers != null && Headers.GetCount() > 0)
				{
					TextBuilder headerText = new TextBuilder();
					
					ArrayListEnumerator keys = (ArrayListEnumerator) Headers.GetKeyList();
					
					while (keys.HasNext())
					{
						string name = (string) keys.Next();
						
						string value = Headers.Get(name) as string;
						
						headerText.Append(name);
						
						headerText.Append(": ");
						
						if (StringUtil.aR(value))
						{
							headerText.Append("\"\"");
						}
						else
						{
							headerText.Append(value);
						}
						
						headerText.Append("\r\n");
					}
					
					client.Jy(headerText.ToString().Substring(0, headerText.Length - 2));
				}
				
				if (!StringUtil.aR(IfModifiedSince))
				{
					client.Jo(IfModifiedSince);
				}
				
				client.Xi(Timeout);
				
				if (!StringUtil.aR(Referer))
				{
					client.ua(Referer);
				}
				
				if (!StringUtil.aR(User))
				{
					client.GX(User);
				}
				
				if (!StringUtil.aR(Password))
				{
					client.JS(Password);
				}
				
				// An automatic proxy setting excludes the manual proxy block below, which runs
				// only when ProxyAuto is not "true".
				if (string.Equals(ProxyAuto, "true"))
				{
					client.GG("RaiseProxyReadErrors=false");
					client.uJ(true);
				}
				
				if (!StringUtil.aR(ProxyServer) && !string.Equals(ProxyAuto, "true"))
				{
					client.o(ProxyServer, ProxyPort);
					
					// The proxy scheme list adds "proprietary" (2) to the names used for server
					// authentication; unmatched names leave the setting untouched.
					string proxyAuthScheme = GetFootnote();
					
					if (!StringUtil.aR(proxyAuthScheme))
					{
						if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "basic"))
						{
							client.JE(0);
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "digest"))
						{
							client.JE(1);
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "proprietary"))
						{
							client.JE(2);
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "none"))
						{
							client.JE(3);
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "ntlm"))
						{
							client.JE(4);
						}
						else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "negotiate"))
						{
							client.JE(5);
						}
					}
					
					if (!StringUtil.aR(ProxyUser))
					{
						client.uo(ProxyUser);
					}
					
					if (!StringUtil.aR(ProxyPassword))
					{
						client.uQ(ProxyPassword);
					}
					
					string proxyAuthorization = GetIdentifier();
					
					if (!StringUtil.aR(proxyAuthorization))
					{
						client.GG("ProxyAuthorization=" + proxyAuthorization);
					}
					
					string proxySsl = GetMarker();
					
					if (ByteConverter.EqualsOrdinalIgnoreCase(proxySsl, "auto"))
					{
						client.uT(0);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(proxySsl, "always"))
					{
						client.uT(1);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(proxySsl, "never"))
					{
						client.uT(2);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(proxySsl, "tunnel"))
					{
						client.uT(3);
					}
				}
				
				// The firewall settings apply only when a host is returned, and the firewall
				// password goes with the user only when a user is present.
				string firewallHost = GetLabel();
				
				if (!StringUtil.aR(firewallHost))
				{
					client.kH();
					
					client.JG(GetLabel());
					
					client.JQ(GetCount());
					
					string firewallUser = GetTail();
					
					if (!StringUtil.aR(firewallUser))
					{
						client.Jb(firewallUser);
						
						client.JD(GetHead());
					}
					
					string firewallType = GetBody();
					
					if (ByteConverter.EqualsOrdinalIgnoreCase(firewallType, "none"))
					{
						client.Jk(0);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(firewallType, "tunnel"))
					{
						client.Jk(1);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(firewallType, "socks4"))
					{
						client.Jk(2);
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(firewallType, "socks5"))
					{
						client.Jk(3);
					}
				}
				
				// The default body is LocalFile encoded with Charset; the PATCH and PUT branches
				// send it unchanged.
				byte[] postData = StringUtil.FO(LocalFile, Charset);
				
				if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "patch"))
				{
					client.JT("PATCH");
					
					client.a(ContentType);
					
					client.JC(postData);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "put"))
				{
					client.JT("PUT");
					
					client.a(ContentType);
					
					client.JC(postData);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "post"))
				{
					client.a(ContentType);
					
					if (ByteConverter.EqualsOrdinalIgnoreCase(EncType, "querystring"))
					{
						client.Xz(Url + "?" + BuildQueryString(PostValues));
						
						client.JT("GET");
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(EncType, "multipartformdata"))
					{
						if (StringUtil.aR(Boundary))
						{
							CreateBoundary();
						}
						
						client.JT("POST");
						
						client.a("multipart/form-data; boundary=\"" + Boundary + "\"");
						
						// The multipart body is a LF, the boundary delimiter, another LF, then the
						// form fields. For example, with a 40-byte FileContent the first part is
						// 42 bytes before the fields are appended.
						postData = new byte[] { 10 };
						
						int offset = postData.Length;
						
						postData = ResizeBytes(postData, postData.Length + FileContent.Length + 1);
						
						CopyBytes(FileContent, postData, offset);
						
						postData[postData.Length - 1] = 10;
						
						byte[] formBytes = StringUtil.FO(BuildMultipartBody(PostValues), Charset);
						
						offset = postData.Length;
						
						postData = ResizeBytes(postData, postData.Length + formBytes.Length);
						
						CopyBytes(formBytes, postData, offset);
						
						client.JC(postData);
					}
					else
					{
						client.JT("POST");
						
						// With no LocalFile content, the form values are sent URL-encoded, and
						// that content type is set only when none was set earlier.
						if (postData == null || postData.Length == 0)
						{
							postData = StringUtil.FO(BuildQueryString(PostValues), Charset);
						}
						
						string contentType = client.kO();
						
						if (StringUtil.aR(contentType))
						{
							client.a("application/x-www-form-urlencoded");
						}
						
						client.JC(postData);
					}
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "get"))
				{
					client.JT("GET");
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "delete"))
				{
					client.JT("DELETE");
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "upload"))
				{
					if (StringUtil.aR(Boundary))
					{
						CreateBoundary();
					}
					
					client.JT("POST");
					
					client.a("multipart/form-data; boundary=\"" + Boundary + "\"");
					
					// The upload body starts with the delimiter line, then the form fields if
					// ResponseBuffer is non-empty, then the file parts SetTitle has added to
					// Payload.
					byte[] uploadData = new byte[0];
					
					uploadData = ResizeBytes(uploadData, FileContent.Length + 1);
					
					CopyBytes(FileContent, uploadData, 0);
					
					uploadData[FileContent.Length] = 10;
					
					if (ResponseBuffer != null && ResponseBuffer.Length > 0)
					{
						int offset = uploadData.Length;
						
						byte[] formBytes = StringUtil.FO(BuildMultipartBody(PostValues), Charset);
						
						uploadData = ResizeBytes(uploadData, uploadData.Length + formBytes.Length);
						
						CopyBytes(formBytes, uploadData, offset);
					}
					
					if (Payload != null && Payload.Length > 0)
					{
						int offset = uploadData.Length;
						
						uploadData = ResizeBytes(uploadData, uploadData.Length + Payload.Length);
						
						CopyBytes(Payload, uploadData, offset);
					}
					
					client.JC(uploadData);
				}
				
				try
				{
					client.Xl(0L);
					
					if (!StringUtil.aR(LogFile))
					{
						LogChannel.Find(LogFile).LogFormat(2, "[Request] {0} {1}", new string[] { Method.ToUpper(), client.LI() });
					}
					
					// The HTTP call is chosen from Method: get, head and put have their own calls,
					// and every other method, including post, patch, delete and upload, uses the
					// last one.
					if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "get"))
					{
						client.GQ(client.LI());
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "head"))
					{
						client.Gb(client.LI());
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(Method, "put"))
					{
						client.Gh(client.LI());
					}
					else
					{
						client.GP(client.LI());
					}
					
					Body = client.LM();
					
					string[] headerLines = StringUtil.FA(client.LD(), "\r\n");
					
					for (int i = 0; i < headerLines.Length; i++)
					{
						string headerLine = headerLines[i];
						
						// Lines without ": ", such as the status line, are skipped. Set-Cookie
						// lines are left out of FormData because WriteFieldRecord collects
						// cookies.
						if (headerLine.IndexOf(": ") > -1)
						{
							string value = ByteConverter.SubstringFrom(headerLine, headerLine.IndexOf(": ") + 2);
							
							string name = ByteConverter.Substring(headerLine, 0, headerLine.IndexOf(": "));
							
							if (!ByteConverter.EqualsOrdinalIgnoreCase(name, "Set-Cookie"))
							{
								FormData.Put(name.ToLower(), value);
							}
						}
					}
					
					// The response's own charset is tried first; if decoding with it throws, or
					// none is given, the Charset property is used instead.
					string charset = ExtractCharset(GetLicense());
					
					if (!StringUtil.aR(charset))
					{
						try
						{
							RequestData = StringUtil.Fz(Body, charset);
						}
						catch (Exception)
						{
							RequestData = StringUtil.Fz(Body, Charset);
						}
					}
					else
					{
						RequestData = StringUtil.Fz(Body, Charset);
					}
				}
				catch (Exception ex)
				{
					// On failure, whatever body bytes were received are still decoded before the
					// error is rethrown, so the text stays readable afterwards.
					RequestData = StringUtil.Fz(client.LM(), Charset);
					
					throw new LocalizedException(ex);
				}
				finally
				{
					if (!StringUtil.aR(LogFile))
					{
						LogChannel.Find(LogFile).LogFormat(2, "[Response] {0}", new string[] { client.LG() });
						
						TextBuilder log = new TextBuilder();
						
						if (!StringUtil.aR(ConnectionId))
						{
							log.Append("\t[Connection: ").Append(ConnectionId).Append("]\t");
						}
						
						log.Append("[Request]\r\n[HTTP Headers]\r\n");
						
						log.Append("HTTP Auth Scheme: ").Append(client.GetAuthSchemeIndex());
						
						log.Append("\r\nUser: ").Append(client.Lu());
						
						log.Append("\r\nPassword: ").Append(StringUtil.gR(client.kb(), ".", "*")).Append("\r\n");
						
						// Index 4 is the value the ntlm branch passes above; the note says
						// credentials came from the cache when no user and password were given,
						// and a 401 status adds a second line.
						if (client.GetAuthSchemeIndex() == 4 && StringUtil.aR(client.Lu()) && StringUtil.aR(client.kb()))
						{
							log.Append("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
							
							if (statusCode == 401)
							{
								log.Append("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
							}
						}
						
						log.Append(client.GG("SentHeaders"));
						
						// Raw request and response bytes are logged only when EnableLogging is on
						// or Verbosity is at least 4.
						if (EnableLogging || Verbosity >= 4)
						{
							byte[] sent = client.kz() as byte[];
							
							if (sent != null)
							{
								log.Append(StringUtil.cH(sent));
							}
						}
						
						log.Append("\r\n");
						
						LogChannel.Find(LogFile).Log(3, log.ToString());
						
						log.Length = 0;
						
						if (!StringUtil.aR(ConnectionId))
						{
							log.Append("\t[Connection: " + ConnectionId + "]\t");
						}
						
						log.Append("[Response]\r\n[HTTP Headers]\r\n").Append(client.LG()).Append("\r\n").Append(client.LD());
						
						if (EnableLogging || Verbosity >= 4)
						{
							byte[] received = client.LM();
							
							if (received != null)
							{
								log.Append(StringUtil.cH(received));
							}
						}
						
						LogChannel.Find(LogFile).Log(3, log.ToString());
					}
					
					// Disposed in finally, so each PrepareRequest call uses a fresh client,
					// whether or not the request succeeded.
					client.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Returns the value of the first parameter starting with "charset" that splits into
		/// exactly two parts at "="; for example "text/html; charset=utf-8" gives "utf-8". Null,
		/// empty or charset-free input gives "".
		/// </summary>
		public string ExtractCharset(string contentType)
		{
			string charset = "";
			
			if (!(contentType == null || contentType.Equals("")))
			{
				string[] parts = ByteConverter.SplitOnSeparator(contentType, ";");
				
				for (int i = 0; i < parts.Length; i++)
				{
					string part = parts[i].Trim();
					
					if (part.ToLower().IndexOf("charset") == 0)
					{
						string[] pair = ByteConverter.SplitOnSeparator(part, "=");
						
						if (pair.Length == 2)
						{
							charset = pair[1].Trim();
							
							break;
						}
					}
				}
			}
			
			return charset;
		}
		
		// Returns the HTTP status line
		public override string GetSubject()
		{
			// Builds "HTTP/<version> <code> <text>", for example "HTTP/1.1 200 OK", from the
			// fields the WriteField callbacks fill; before any response it reads "HTTP/1.1 0 ".
			TextBuilder statusLine = new TextBuilder();
			
			statusLine.Append("HTTP/");
			
			statusLine.Append(responseVersion);
			
			statusLine.Append(" ");
			
			statusLine.Append(statusCode);
			
			statusLine.Append(" ");
			
			statusLine.Append(responseState.Text);
			
			return statusLine.ToString();
		}
		
		// Returns the HTTP status line
		public override string GetPublisher()
		{
			// Produces exactly the same text as GetSubject.
			TextBuilder statusLine = new TextBuilder();
			
			statusLine.Append("HTTP/");
			
			statusLine.Append(responseVersion);
			
			statusLine.Append(" ");
			
			statusLine.Append(statusCode);
			
			statusLine.Append(" ");
			
			statusLine.Append(responseState.Text);
			
			return statusLine.ToString();
		}
		
		public override int GetVersion()
		{
			return statusCode;
		}
		
		public override string GetLicense()
		{
			// Reads the lower-cased key that both the live and the replay paths use when storing
			// response headers; it gives null when no such header arrived.
			return FormData.Get("content-type") as string;
		}
		
		public override string GetCopyright()
		{
			return RequestData;
		}
		
		public override byte[] GetThumbnailBytes()
		{
			return Body;
		}
		
		public override Stream OpenThumbnailStream()
		{
			// Re-encodes the decoded text with Charset, so the stream's bytes can differ from Body
			// when the response used another charset; with no text it returns null.
			if (RequestData != null)
			{
				return new MemoryStream(StringUtil.FO(RequestData, Charset));
			}
			
			return null;
		}
		
		public ObjectStack2 GetHeaderList()
		{
			// Lines collected by WriteFieldText, in the order they arrived.
			return responseState.State;
		}
		
		public byte[] GetBodyBytes()
		{
			// RawBody is set by WriteFieldBinary to the encoded server certificate, so this
			// returns certificate bytes, or null before any certificate event.
			return RawBody;
		}
		
		/// <summary>
		/// Each field becomes a Content-Disposition header followed by a blank line, the value, a
		/// LF, the delimiter line and another LF. Lines are separated by bare LF here.
		/// </summary>
		private string BuildMultipartBody(ObjectHashtable values)
		{
			TextBuilder body = new TextBuilder();
			
			ArrayListEnumerator keys = values.GetKeyList();
			
			while (keys.HasNext())
			{
				string name = (string) keys.Next();
				
				string header = "Content-Disposition: form-data; name=\"" + name + "\"\n\n";
				
				if (StringUtil.aR(Boundary))
				{
					CreateBoundary();
				}
				
				body.Append(header);
				
				body.Append(StringUtil.aa((string) values.Get(name)));
				
				body.Append('\n');
				
				body.Append(StringUtil.Fz(FileContent, Charset));
				
				body.Append('\n');
			}
			
			return body.ToString();
		}
		
		/// <summary>
		/// Appends one file part to Payload: the header with name and file name, the file bytes,
		/// then LF, the delimiter and LF. Payload must already be a non-null array. A file that
		/// cannot be read adds an empty part, because the error is swallowed.
		/// </summary>
		public override void SetTitle(string name, string fileName)
		{
			string header = "Content-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\nContent-Type: application/octet-stream\n\n";
			
			int offset = Payload.Length;
			
			if (StringUtil.aR(Boundary))
			{
				CreateBoundary();
			}
			
			byte[] headerBytes = StringUtil.FO(header, Charset);
			
			Payload = ResizeBytes(Payload, Payload.Length + headerBytes.Length);
			
			CopyBytes(headerBytes, Payload, offset);
			
			byte[] fileBytes = new byte[0];
			
			try
			{
				fileBytes = StringUtil.d(RequestContext, fileName);
			}
			catch (Exception)
			{
			}
			
			offset = Payload.Length;
			
			Payload = ResizeBytes(Payload, Payload.Length + fileBytes.Length);
			
			CopyBytes(fileBytes, Payload, offset);
			
			offset = Payload.Length;
			
			// The closing block is two bytes longer than the delimiter. For example, with Payload
			// at 100 bytes and a 40-byte delimiter, byte 100 becomes LF, bytes 101 to 140 hold the
			// delimiter, and byte 141 becomes LF.
			Payload = ResizeBytes(Payload, Payload.Length + FileContent.Length + 2);
			
			Payload[offset] = 10;
			
			CopyBytes(FileContent, Payload, offset + 1);
			
			Payload[FileContent.Length + offset + 1] = 10;
		}
		
		/// <summary>
		/// The inner connection is notified before the status code and text are replaced.
		/// </summary>
		public void WriteFieldTag(int code, string description)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldTag(code, description);
			}
			
			statusCode = code;
			
			responseState.Text = description;
		}
		
		public void WriteFieldNamed(string name, int code, string value)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldNamed(name, code, value);
			}
		}
		
		public void WriteFieldKey(int code, string value)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldKey(code, value);
			}
		}
		
		public void WriteFieldCount(int count)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldCount(count);
			}
		}
		
		public void WriteFieldValue(int code, string description)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldValue(code, description);
			}
			
			// The status code and text are updated only when StringUtil.S() is false; the inner
			// connection is notified in either case.
			if (!StringUtil.S())
			{
				statusCode = code;
				
				responseState.Text = description;
			}
		}
		
		public void WriteFieldPair(string name, string value)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldPair(name, value);
			}
		}
		
		public void WriteFieldFlags(string location, bool[] accept)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldFlags(location, accept);
			}
			
			// When redirects are followed, the redirect is accepted and the header and cookie maps
			// are emptied, so only what later responses add remains.
			if (FollowRedirects)
			{
				accept[0] = true;
				
				FormData.Clear();
				
				Cookies.Clear();
			}
		}
		
		public void WriteFieldRecord(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldRecord(name, value, expires, domain, path, secure);
			}
			
			// Builds a Set-Cookie style string from the value and the optional attributes; for
			// example "v" with path "/" and secure gives "v; path=/; secure".
			string cookie = value;
			
			if (!StringUtil.aR(expires))
			{
				cookie = cookie + "; expires=" + expires;
			}
			
			if (!StringUtil.aR(domain))
			{
				cookie = cookie + "; domain=" + domain;
			}
			
			if (!StringUtil.aR(path))
			{
				cookie = cookie + "; path=" + path;
			}
			
			if (secure)
			{
				cookie = cookie + "; secure";
			}
			
			// The first cookie with a name is stored as a string; a repeat turns the entry into an
			// ObjectStack2 holding the old and new strings, and later repeats are appended to it.
			if (Cookies.ContainsKey(name))
			{
				if (Cookies.Get(name) is ObjectStack2)
				{
					((ObjectStack2) Cookies.Get(name)).Add(cookie);
				}
				else
				{
					ObjectStack2 values = new ObjectStack2();
					
					values.Add((string) Cookies.Get(name));
					
					values.Add(cookie);
					
					Cookies.RemoveAndReturn(name);
					
					Cookies.Put(name, values);
				}
			}
			else
			{
				Cookies.Put(name, cookie);
			}
		}
		
		public void WriteFieldEntry(string version, int code, string description)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldEntry(version, code, description);
			}
			
			responseVersion = version;
			
			statusCode = code;
			
			responseState.Text = description;
		}
		
		public void WriteFieldNumber(int value)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldNumber(value);
			}
		}
		
		public void WriteFieldBlock(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldBlock(direction, bytesTransferred, percentDone, text);
			}
		}
		
		public void WriteFieldText(string text)
		{
			if (innerConnection != null)
			{
				innerConnection.WriteFieldText(text);
			}
			
			responseState.State.Add(text);
		}
		
		public void WriteFieldBinary(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			try
			{
				// The validator's result replaces the incoming accept flag, and any exception
				// rejects the certificate; the inner connection then sees the decision already
				// made.
				accept[0] = SslCertificateValidator.ValidateCertificate(RequestContext, certEncoded, accept[0]);
			}
			catch (Exception)
			{
				accept[0] = false;
			}
			
			if (innerConnection != null)
			{
				innerConnection.WriteFieldBinary(certEncoded, certSubject, certIssuer, status, accept);
			}
			
			// The certificate bytes, issuer and subject are kept in RawBody, ResponseEncoding and
			// Accept.
			RawBody = certEncoded;
			
			ResponseEncoding = certIssuer;
			
			Accept = certSubject;
		}
		
		/// <summary>
		/// Returns a new array of the given length, copying as many leading bytes as fit; a longer
		/// length pads with zeros, and a shorter one truncates.
		/// </summary>
		public byte[] ResizeBytes(byte[] source, int length)
		{
			byte[] result = new byte[length];
			
			int count = length < source.Length ? length : source.Length;
			
			for (int i = 0; i < count; i++)
			{
				result[i] = source[i];
			}
			
			return result;
		}
		
		/// <summary>
		/// Copies only what fits after offset; for example, a 5-byte source into a 10-byte target
		/// at offset 8 copies 2 bytes.
		/// </summary>
		public void CopyBytes(byte[] source, byte[] target, int offset)
		{
			int count = target.Length - offset;
			
			count = count < source.Length ? count : source.Length;
			
			for (int i = 0; i < count; i++)
			{
				target[offset + i] = source[i];
			}
		}
		
		public string GetServerHeader()
		{
			return ServerHeader;
		}
		
		public void SetServerHeader(string value)
		{
			ServerHeader = value;
		}
		
		public void SetInnerConnection(CallbackBase connection)
		{
			innerConnection = connection;
		}
		
		public void WriteFieldMarked(int code, string name, string value)
		{
		}
	}
}
