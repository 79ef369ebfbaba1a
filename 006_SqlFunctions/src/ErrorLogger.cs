/*
 * Turns error reports into log entries. Log builds a text from an optional message and the
 * exception's details. Write then normalizes the script path and packs script, type, message and a
 * timestamp into an AttributeItem. It raises that item on the event queue when one was given, and
 * it also writes the message to System.Diagnostics.Trace with the type as category.
 */
namespace SqlFunctions
{
    using System;

    internal sealed class ErrorLogger
    {
        /// <summary>
        /// May be null; Write then only traces the message and raises nothing.
        /// </summary>
        private EventQueue queue = null;
        public static string LogCategory = ServiceManager.ProviderName;

        internal ErrorLogger(EventQueue queue)
        {
            this.queue = queue;
        }

        public void LogError(string message, Exception exception)
        {
            this.Log("", message, exception);
        }

        public void Log(string script, string message, Exception exception)
        {
            string text = "";
            if (message != null)
            {
                text = text + message + " \n";
            }
            // A ScriptErrorCopy stops the whole entry, including any message text, so nothing is
            // queued or traced for it.
            if (exception is ScriptErrorCopy)
            {
                return;
            }
            else
                if (exception is LocatedMirorelException)
                {
                    var located = (LocatedMirorelException) exception;
                    text = text + located.GetCategory() + ": " + located.GetMessage() + " \n" + located.GetFullMessage();
                }
                else
                    if (exception is NamedException)
                    {
                        var named = (NamedException) exception;
                        text = text + named.GetCategory() + ": " + named.GetMessage();
                    }
                    else
                    {
                        // An exception of any other type is passed to ErrorFormatter.k, and its
                        // result is appended after the message.
                        text = text + ErrorFormatter.k(exception);
                    }
            this.Write(script, "error", text);
        }

        public void Write(string script, string type, string message)
        {
            // A null or empty message produces no entry at all, so nothing is queued or traced.
            if (message != null && message.Length > 0)
            {
                script = StringHelpers2.ToRelativePath(script);
                script = script.Replace("\\", "/");
                // For example, after ToRelativePath, "dir\a.xml" becomes "dir/a.xml" and then
                // "~/dir/a.xml", and "/dir/a.xml" becomes "~/dir/a.xml"; a path already starting
                // with "~" is kept as it is.
                if (script.StartsWith("/"))
                    script = "~" + script;
                if (!script.StartsWith("~"))
                    script = "~/" + script;
                var entry = new AttributeItem();
                entry.ReplaceAttr("script", script);
                entry.ReplaceAttr("type", type);
                entry.ReplaceAttr("message", message);
                entry.ReplaceAttr("timestamp", ErrorLogger.Timestamp());
                if (this.queue != null)
                {
                    this.queue.Raise(EngineHost.appVersion, entry, null);
                }
                System.Diagnostics.Trace.WriteLine(message, type);
            }
        }

        public static string Timestamp()
        {
            string value = new DateValue().Format("yyyy-MM-dd'T'HH:mm:ss.fff");
            return value;
        }
    }
}
