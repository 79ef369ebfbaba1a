/*
 * Serializes feed records into a JSON response shaped as {"items":[...]}, optionally wrapped in
 * parentheses, and streams each piece to the request as soon as it is produced. SetResponseHeaders
 * opens the document and reads the "ex_non_rss" and "addparen" options. WriteEntry and WriteError
 * each append one object, and CompleteWriting closes the array and the object, so callers must use
 * that order. Text builds up in a shared buffer that Flush writes out and clears after each of
 * these calls. Escape turns every name and value into JSON string content.
 */
using System;
using MelmeTro;

namespace Asn1Codec {
  internal class JsonResponseWriter : ResponseBase, IResponseWriter {

    public const string ContentType = "application/json;charset=utf-8";

    /// <summary>
    /// Text written before each entry object: empty for the first entry and ",\n" after that, which
    /// puts commas between array elements.
    /// </summary>
    private string prefix;
    /// <summary>
    /// Pending output, which Flush empties after each successful write; the derived JSONP writer
    /// appends to it directly.
    /// </summary>
    protected internal TextBuilder output;
    /// <summary>
    /// When the "ex_non_rss" option enables it, WriteProperties leaves out properties whose
    /// endpoint target equals "rss".
    /// </summary>
    private execmodel.Debug.AssertState nonRssFilter;

    /// <summary>
    /// Not read in this class; JsonpResponseWriter fills it with the operation description it uses
    /// to pick columns.
    /// </summary>
    internal OperationInfo metadata;

    /// <summary>
    /// Maps a column name to its type text; JsonpResponseWriter fills it and reads it.
    /// </summary>
    internal ObjectHashtable typeMap;
    /// <summary>
    /// Row-separator flag for JsonpResponseWriter, true until that writer outputs its first row.
    /// </summary>
    internal bool isFirst;

    /// <summary>
    /// Writes the record's properties as comma-separated "name":value pairs without the surrounding
    /// braces. A property with exactly one value becomes a string and any other count becomes an
    /// array, so zero values give [].
    /// </summary>
    private void WriteProperties(FeedElement node)
    {
      var names = node.nH(null, false);
      if (names.GetCount() > 0)
      {
        MelmeTro.Formatters.sysdatetime.M<System.Collections.ArrayList>(names, '̋', 782);
      }
      var written = false;
      for (var index = 0; index < names.GetCount(); index++)
      {
        var name = (string)names.GetAt(index);
        // Names that yield no endpoint are skipped and produce no output.
        var endpoint = Utilities2.ParseEndpoint(name);
        if (endpoint == null || (endpoint.Target != null && MelmeTro.unauth_rst.StringsEqual<string, string>(endpoint.Target, "rss", 221, 160) && nonRssFilter.IsEnabled))
        {
          continue;
        }
        // Tracked apart from the loop index because a skipped name must not leave a stray comma.
        if (written)
        {
          output.Append(",");
        }
        written = true;
        output.Append(string.Format("\"{0}\":", this.Escape(name)));
        var values = node.nE(name, true);
        if (values.GetCount() == 1)
        {
          output.Append(string.Format("\"{0}\"", this.Escape((string)values.GetAt(0))));
          continue;
        }
        output.Append("[");
        for (var valueIndex = 0; valueIndex < values.GetCount(); valueIndex++)
        {
          if (valueIndex != 0)
          {
            output.Append(",");
          }
          output.Append(string.Format("\"{0}\"", this.Escape((string)values.GetAt(valueIndex))));
        }
        output.Append("]");
      }
    }

    /// <summary>
    /// Each call emits one object and flushes it at once, so entries reach the response one at a
    /// time.
    /// </summary>
    public virtual void WriteEntry(RequestContext request, FeedElement record)
    {
      this.output.Append(string.Format("{0}{{", this.prefix));
      this.WriteProperties(record);
      this.output.Append("}");
      this.prefix = ",\n";
      this.Flush(request);
    }

    /// <summary>
    /// Must match the opening written by SetResponseHeaders: with "addparen" the text ends "]})",
    /// otherwise "]}".
    /// </summary>
    public virtual void CompleteWriting(RequestContext request)
    {
      if (Utilities2.ContainsLine("addparen", request.output))
      {
        this.output.Append("]})");
      }
      else
      {
        this.output.Append("]}");
      }
      this.Flush(request);
    }

    /// <summary>
    /// Converts the buffer to text, encodes it and hands it to the request's source when there is
    /// one. The buffer is cleared even without a source, so that text is dropped. A failure is
    /// rethrown as a MIRORELException carrying the original error text, and the buffer is not
    /// cleared.
    /// </summary>
    protected internal void Flush(RequestContext request)
    {
      try
      {
        var data = PemEncodingHelper.EncodeWithSpecialCharset(ValueHelper2.ConvertToString<object>(this.output, '˻', 728));
        if (request.source != null)
        {
          request.source.u(data);
          request.source.X();
        }
        this.output.SetLength(0);
      }
      catch (Exception ex)
      {
        throw new MelmeTro.MIRORELException("mirorel:json_repsonse", string.Format("Unable to write JSON to the response.The write failed because of the following error.{0}", MimeCodecException.GetExceptionText(ex)));
      }
    }

    /// <summary>
    /// Emits an error object with mirorel:ecode and mirorel:emessage, and adds mirorel:edetails
    /// only when the details are non-empty. It uses the current prefix but does not change it.
    /// </summary>
    public virtual void WriteError(RequestContext request, MIRORELException error)
    {
      this.output.Append(string.Format("{0}{{", this.prefix));
      this.output.Append(string.Format("\"{0}\":\"{1}\",", this.Escape("mirorel:ecode"), this.Escape(ExceptionText.e<MIRORELException>(error, '\n', 93))));
      this.output.Append(string.Format("\"{0}\":\"{1}\"", this.Escape("mirorel:emessage"), this.Escape(IdentifierFormatter.GetExceptionMessage<MIRORELException>(error, 'Ǹ', 510))));
      if (!Utilities2.IsEmpty(error.GetDetails()))
      {
        this.output.Append(string.Format(",\"{0}\":\"{1}\"", this.Escape("mirorel:edetails"), this.Escape(error.GetDetails())));
      }
      this.output.Append("}");
      this.Flush(request);
    }

    /// <summary>
    /// Builds JSON string content one character at a time; null or empty input returns an empty
    /// string.
    /// </summary>
    protected internal string Escape(string text)
    {
      if (text == null || ValueHelper.MeasureStringLength<string>(text, 284, 265) <= 0)
      {
        return "";
      }
      // Keeps the previous character so the '/' case can look back one step.
      var current = '\0';
      var builder = new TextBuilder();
      for (var index = 0; index < text.Length; index++)
      {
        var previous = current;
        current = ColumnVisitor.ReadCharAt<string>(text, index, 'ƌ', 'ǣ');
        switch (current)
        {
          case '"':
          case '\\':
            builder.Append('\\').Append(current);
            continue;
          case '/':
            // Turns "</" into "<\/".
            if (previous == '<')
            {
              builder.Append('\\');
            }
            builder.Append(current);
            continue;
          case '\b':
            builder.Append("\\b");
            continue;
          case '\f':
            builder.Append("\\f");
            continue;
          case '\n':
            builder.Append("\\n");
            continue;
          case '\r':
            builder.Append("\\r");
            continue;
          case '\t':
            builder.Append("\\t");
            continue;
          default:
            if (current < ' ' || (current >= '\u0080' && current < '\u00a0') || (current >= '\u2000' && current < '\u2100'))
            {
              var hex = string.Format("000{0}", Utilities2.HashToHex(PemEncodingHelper.IntToBytesBigEndian((int)current, 4)));
              builder.Append(string.Format("\\u{0}", ByteConverter.SubstringFrom(hex, ValueHelper.MeasureStringLength<string>(hex, 656, 645) - 4)));
            }
            else
            {
              builder.Append(current);
            }
            continue;
        }
      }
      return builder.ToString();
    }

    /// <summary>
    /// Opens the document, so it must run before any entry or error is written. The download file
    /// name is the feed's rss:title plus ".json", or "melmetro.json" when there is no title.
    /// </summary>
    public virtual void SetResponseHeaders(RequestContext request)
    {
      if (Utilities2.ContainsLine("ex_non_rss", request.output))
      {
        this.nonRssFilter.IsEnabled = true;
      }

      var fileName = "melmetro.json";
      var item = request.GetCurrentItem();
      string title = item.Y("rss:title");

      if (title != null)
      {
        fileName = title + ".json";
      }

      if (request.FindItem("") != null)
      {
        request.FindItem("").AG("Content-Disposition", string.Format("attachment; filename={0}", fileName));
      }

      if (Utilities2.ContainsLine("addparen", request.output))
      {
        this.output.Append("({\"items\":[");
      }
      else
      {
        this.output.Append("{\"items\":[");
      }
    }

    public JsonResponseWriter()
    {
      this.nonRssFilter = new execmodel.Debug.AssertState();
      this.nonRssFilter.IsEnabled = false;
      this.prefix = "";
      this.output = new TextBuilder();
    }
  }
}
