/*
 * Builds log entries for scripts and posts them through an event dispatcher. Exception logging
 * turns the exception into text and hands it to WriteEntry with the type "error", while plain
 * messages go straight to WriteEntry. WriteEntry normalises the script path and packs script,
 * type, message and timestamp into one FeedElement, which it posts as a log operation.
 */
using System;

#nullable disable
namespace Asn1Codec;

internal sealed partial class DiagnosticLogger
{
  public static string BuildName = MelmeTro.MIRORELEngine.BUILD_NAME;
  /// <summary>
  /// When null, WriteEntry still builds the entry but posts nothing, so logging quietly does
  /// nothing.
  /// </summary>
  private EventDispatcher dispatcher = (EventDispatcher) null;

  internal DiagnosticLogger(EventDispatcher c) => this.dispatcher = c;

  /// <summary>
  /// The script path is empty here, and c becomes the context line placed before the exception
  /// text.
  /// </summary>
  public void LogException(string c, Exception d) => this.LogErrorWithContext("", c, d);

  public void LogErrorWithContext(string c, string d, Exception e)
  {
    string message = "";
    if (d != null)
      message = MessageFormatter.Concat<string, string, string>(message, d, " \n", 'č', 289);
    // Wrapped exceptions are dropped entirely, and nothing is written for them, not even the
    // context.
    if (e is MelmeTroWrappedException)
      return;
    // Source syntax errors get the error code, message and a second code on a new line; this check
    // must stay before the general MIRORELException branch.
    if (e is SourceSyntaxException)
    {
      SourceSyntaxException sourceException = (SourceSyntaxException) e;
      message = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[6]
      {
        message,
        QuotedPrintableDecoder.GetErrorCode<MelmeTro.MIRORELException>(sourceException, 'Ϯ', 953),
        ": ",
        IdentifierFormatter.GetExceptionMessage<MelmeTro.MIRORELException>(sourceException, 'ĳ', 309),
        " \n",
        QuotedPrintableDecoder.GetErrorCode<MelmeTro.MIRORELException>(sourceException, 'Ē', 330)
      }, 416, 445);
    }
    else if (e is MelmeTro.MIRORELException)
    {
      MelmeTro.MIRORELException mirorelException = (MelmeTro.MIRORELException) e;
      message = message + QuotedPrintableDecoder.GetErrorCode<MelmeTro.MIRORELException>(mirorelException, 'ɱ', 550) + ": " + IdentifierFormatter.GetExceptionMessage<MelmeTro.MIRORELException>(mirorelException, '\u0321', 807);
    }
    else
    {
      // Any other exception falls back to the generic exception text.
      message = message + MimeCodecException.GetExceptionText(e);
    }
    this.WriteEntry(c, "error", message);
  }

  public void LogMessage(string c, string d) => this.WriteEntry("", c, d);

  public void WriteEntry(string c, string d, string e)
  {
    // Entries with a null or empty message are never written.
    if (e == null || ValueHelper.MeasureStringLength<string>(e, 203, 222) <= 0)
      return;
    string str = Utilities2.ResolveFullPath(c);
    // Backslashes become forward slashes, and the path is then forced to start with "~": "/lib/a"
    // and "lib/a" both become "~/lib/a", while "~/lib/a" is kept.
    string script = ItemCollector2.ReplaceText<string, string, string>(str, "\\", "/", 961, 905);
    if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(script, "/", 852, 892))
      script = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("~", script, 222, 'ç');
    if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(script, "~", 283, 307))
      script = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("~/", script, 574, 'ȇ');
    FeedElement node = new FeedElement();
    node.SetAttributeValue("script", script);
    node.SetAttributeValue("type", d);
    node.SetAttributeValue("message", e);
    node.SetAttributeValue("timestamp", GetTimestamp());
    if (this.dispatcher == null)
      return;
    this.dispatcher.Post(MirorelRequestHandler.LogOperation, node, null);
  }

  public static string GetTimestamp()
  {
    // Formats as year-month-day, 'T', then time with milliseconds; a non-string result yields
    // null.
    object timestamp = (object) new DateTimeValue().FormatWith("yyyy-MM-dd'T'HH:mm:ss.fff");
    return timestamp as string;
  }
}
