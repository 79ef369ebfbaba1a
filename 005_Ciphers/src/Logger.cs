/*
 * Formats messages and exceptions into log entries and queues them under FeedSession's log
 * operation. LogException and D log with an empty script name through LogError. LogError turns the
 * exception into text according to its type and writes it as an "error" entry. WriteEntry drops
 * empty messages and roots the script path with a tilde. It records script, type, message and a
 * timestamp as attributes. Without a queue, entries are built and then discarded.
 */
using System;

namespace Ciphers
{
  internal sealed class Logger
  {
    public static string BuildName = MelmeTro.MIRORELEngine.BUILD_NAME;

    private EventQueue queue = null;

    internal Logger(EventQueue queue)
    {
      this.queue = queue;
    }

    public void LogException(string message, System.Exception ex)
    {
      this.LogError("", message, ex);
    }

    // LogException under the name the cache handlers call it by
    public void D(string message, System.Exception ex)
    {
      this.LogException(message, ex);
    }

    public void LogError(string script, string message, System.Exception ex)
    {
        string text;
        text = "";
        if (message != null)
        {
            // A non-null message comes first, followed by a space and newline, before the
            // exception text.
            text = Pbkdf2.JoinStrings<string, string, string>(text, message, " \n", 'ų', 'Ż');
        }

        // Faults of type MelmeTroFault are never logged.
        if (!(ex is MelmeTroFault))
        {
          // Located MIROREL errors are checked before plain MIROREL errors, so they get the longer
          // form: error text, ": ", message, a newline, and a second error text.
          if (ex is LocatedMirorelException)
          {
            MelmeTro.MIRORELException located;
            located = (LocatedMirorelException)ex;
            text = CommandBase.JoinParts(new string[] { text, LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>(located, '-', 94), ": ", UshortKeyEncryptor.ReadErrorMessage<MelmeTro.MIRORELException>(located, 824, 809), " \n", LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>(located, 'Ć', 370) }, 634, 'ɋ');
          }
          else if (ex is MelmeTro.MIRORELException)
          {
            MelmeTro.MIRORELException mirorelError;
            mirorelError = (MelmeTro.MIRORELException)ex;
            text = text + LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>(mirorelError, 'Ć', 373) + ": " + UshortKeyEncryptor.ReadErrorMessage<MelmeTro.MIRORELException>(mirorelError, 285, 268);
          }
          else
          {
            // Any other exception contributes only its message.
            text = text + CodecException.GetMessage(ex);
          }

          this.WriteEntry(script, "error", text);
        }
    }

    public void LogMessage(string type, string message)
    {
      this.WriteEntry("", type, message);
    }

    /// <summary>
    /// Empty or null messages are dropped. Script paths are normalised to forward slashes and
    /// rooted with a tilde, so "a\\b.mirorel" becomes "~/a/b.mirorel" and "/x" becomes "~/x".
    /// </summary>
    public void WriteEntry(string script, string type, string message)
    {
      if (!(message == null || AtomFeedWriter3.GetStringLength<string>(message, 'ġ', 349) <= 0))
      {
        // The script is resolved to an application path before separators and the tilde root are
        // applied.
        script = StringUtil.ResolveAppPath(script);
        script = FormatPart.ReplaceText<string, string, string>(script, "\\", "/", 211, 165);
        if (ZipEntryMetadata.EvaluateStringCondition<string, string>(script, "/", 262, 375))
        {
          script = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("~", script, 484, 415);
        }
        if (!ZipEntryMetadata.EvaluateStringCondition<string, string>(script, "~", 300, 349))
        {
          script = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("~/", script, 395, 496);
        }
        AnnotationSource entry;
        entry = new AnnotationSource();
        entry.SetAttribute("script", script);
        entry.SetAttribute("type", type);
        entry.SetAttribute("message", message);
        entry.SetAttribute("timestamp", Logger.Timestamp());
        // A logger built with a null queue drops every entry here.
        if (this.queue != null)
        {
          this.queue.Enqueue(FeedSession.logOperation, entry, null);
        }
      }
    }

    public static string Timestamp()
    {
      string str;
      // The pattern gives year-month-day, a literal "T", then hours, minutes, seconds and
      // milliseconds.
      str = new ClockService().Format("yyyy-MM-dd'T'HH:mm:ss.fff");
      return str;
    }
  }
}
