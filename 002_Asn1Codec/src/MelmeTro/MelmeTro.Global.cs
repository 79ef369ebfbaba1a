/*
 * ASP.NET application hooks that bridge the web application's lifecycle into MIRORELEngine events.
 * Application_Start reads the RequestLog app setting, creates a request logger kept in a static
 * field, and raises the web start event. Application_End raises the end event and frees the
 * logger, and unhandled errors are passed to the log event as an item. Each hook builds its own
 * engine from the location of the calling assembly. BeginRequest writes every request's headers
 * and body to the logger when one exists.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;
using Asn1Codec;

namespace MelmeTro
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// The same verbosity is passed when the logger is created and with every Info call.
        /// </summary>
        private const int LOG_VERBOSITY = 5;

        /// <summary>
        /// The engine gets two directories: the one holding the calling assembly, taken from its
        /// code-base URI path after unescaping, and that directory's parent. A new engine is built
        /// on every call.
        /// </summary>
        private static MIRORELEngine GetEngine()
        {
            string assmbl = MelmeTro.OdataOps.DeleteTable.GetAssemblyCodeBase<System.Reflection.Assembly>(JsonDocumentWriter.GetCallerAssembly(621, 525), 986, 990);
            var uri = new UriBuilder(assmbl);
            string path = MelmeTro.src.publish_mirorel.UnescapeData<string>(EvdeFen.Functions.SOUNDEX.ReadUriPath<System.UriBuilder>(uri, 758, 736), '˚', 730);
            DirectoryInfo info = new DirectoryInfo(EvdeFen.Sql.ReNameTableAction.GetDirectoryName<string>(path, 567, 628));
            DirectoryInfo parent = info.Parent;
            MIRORELEngine engine = new MIRORELEngine(parent.FullName, info.FullName);

            return engine;
        }

        private static void CallEvent(string eventName, Hashtable args)
        {
            CallEvent(GetEngine(), eventName, args, false);
        }

        private static void CallEvent(MIRORELEngine mirorelEngine, string eventName, Hashtable args)
        {
            CallEvent(mirorelEngine, eventName, args, false);
        }

        /// <summary>
        /// Each key of args becomes an attribute of a fresh item. Values are cast to string, so a
        /// non-string value throws InvalidCastException while null casts without error. isAsyncCall
        /// chooses CallAsync over Call on the engine's context.
        /// </summary>
        private static void CallEvent(MIRORELEngine mirorelEngine, string eventName, Hashtable args, bool isAsyncCall)
        {
            MIRORELItem item = mirorelEngine.CreateItem();

            if (args != null)
            {
                foreach (string key in args.Keys)
                {
                    item.SetAttr(key, (string)MelmeTro.DbOps.EndTransaction.GetHashtableValue<object, Hashtable>(args, key, 140, 193));
                }
            }

            if (isAsyncCall)
                mirorelEngine.GetContext().CallAsync(eventName, item);
            else
                mirorelEngine.GetContext().Call(eventName, item);
        }

        /// <summary>
        /// Does nothing unless Application_Start created a logger, and writes Authorization and
        /// Cookie values as "***". The whole body is copied in 10240-byte chunks, then the input
        /// stream is rewound so the request handler can still read it; an empty body is logged as
        /// "(Empty body)". Any failure here is logged by its message and swallowed, so logging
        /// never fails the request.
        /// </summary>
        protected void Application_BeginRequest(Object sender, EventArgs e)
        {

            if (_requestLogger == null)
                return;

            try
            {
                StringBuilder builder = new StringBuilder();

                builder
                    .Append("Request from: ").Append(Request.UserHostAddress).Append("\r\n")
                    .Append(Request.HttpMethod).Append(' ').Append(Request.Url).Append("\r\n");

                NameValueCollection headers = Request.Headers;
                int i = 0;
                while (i < headers.Count)
                {
                    string headerName = headers.GetKey(i);
                    string headerValue = headers[i];
                    if (string.Equals(headerName, "Authorization", StringComparison.OrdinalIgnoreCase) || string.Equals(headerName, "Cookie", StringComparison.OrdinalIgnoreCase))
                    {
                        headerValue = "***";
                    }
                    builder.Append(headerName).Append(": ").Append(headerValue).Append("\r\n");
                    i++;
                }
                builder.Append("\r\n");

                ByteBuffer3 imstream = new ByteBuffer3();
                byte[] barr = new byte[10240];
                int bytesRead;
                while ((bytesRead = Request.InputStream.Read(barr, 0, 10240)) > 0)
                {
                    imstream.AppendBytes(barr, bytesRead);
                }
                Request.InputStream.Seek(0, SeekOrigin.Begin);
                builder.Append(imstream.GetLength() > 0 ? StringUtil.cH(imstream.ToBytes()) : "(Empty body)");
                builder.Append("\r\n");

                _requestLogger.Info(LOG_VERBOSITY, builder.ToString());
            }
            catch (Exception ex)
            {
                if (_requestLogger != null)
                    _requestLogger.Info(LOG_VERBOSITY, "LOG Request Error:" + ex.Message);
            }
        }

        /// <summary>
        /// A response whose status is 418 reaches the client as 401; every other status code is
        /// left as it is.
        /// </summary>
        protected void Application_EndRequest(Object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            if (application.Context.Response.StatusCode == 418)
            {
                application.Context.Response.StatusCode = 401;
            }
        }

        /// <summary>
        /// The start event runs through CallAsync when the process is not user-interactive, as in a
        /// service process, and synchronously otherwise.
        /// </summary>
        protected void Application_Start(Object sender, EventArgs e)
        {
            MIRORELEngine mirorelEngine = GetEngine();

            string s = RsaReaderKey.LookupValue<string, NameValueCollection>(ArchiveCompressor.ReadAppSettings('ʝ', 648), "RequestLog", 172, 'ä');

            if (!string.IsNullOrEmpty(s))
                _requestLogger = Logger.GetLogger(s, LOG_VERBOSITY, null);

            CallEvent(mirorelEngine, MirorelRequestHandler.WebStartOperation, null, !Environment.UserInteractive);
        }

        /// <summary>
        /// The end event runs synchronously on a newly built engine, and only afterwards is the
        /// logger freed by its category.
        /// </summary>
        protected void Application_End(Object sender, EventArgs e)
        {
            CallEvent(MirorelRequestHandler.WebEndOperation, null);

            if (_requestLogger != null)
                Logger.FreeLogger(_requestLogger.GetCategory());
        }

        /// <summary>
        /// Hands the last server error to the log event as an item with script, type, message and
        /// timestamp attributes, without waiting for the event to finish. When there is no last
        /// error, nothing is done.
        /// </summary>
        protected void Application_Error(Object sender, EventArgs e)
        {
            Exception exc = Context.Server.GetLastError();
            if (exc != null)
            {
                MIRORELEngine mirorelEngine = GetEngine();

                MIRORELItem mirorelItem = mirorelEngine.CreateItem();
                mirorelItem.SetAttr("script", "Global");
                mirorelItem.SetAttr("type", "error");
                mirorelItem.SetAttr("message", OperationDispatcher.GetExceptionMessage<Exception>(exc, 'ϲ', 989));
                mirorelItem.SetAttr("timestamp", DiagnosticLogger.GetTimestamp());
                mirorelEngine.GetContext().CallAsync(MirorelRequestHandler.LogOperation, mirorelItem);
            }
        }

        protected void Session_Start(Object sender, EventArgs e)
        {

        }

        protected void Session_End(Object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Static, so every HttpApplication instance shares the logger set in Application_Start;
        /// null leaves request logging off.
        /// </summary>
        private static Logger _requestLogger = null;
    }
}
