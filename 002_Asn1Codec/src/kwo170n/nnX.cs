/*
 * Writes a feed as JSON to the response in pieces. Iq sets the download file name and opens an
 * items array, lq writes each item as an object of attribute names and escaped values, and Io
 * closes the array; lG writes an error object into the same stream. Each piece is collected in the
 * buffer K and sent by P. The addparen option, read in both Iq and Io from the same request
 * context, adds a matching "(" and ")" around the whole document. nnM reuses a, P and the buffer.
 */
namespace kwo170n
{
using System;
using System.Collections;
using System.Globalization;

internal class nnX : iZ, iu
{
  public const string R = "application/json;charset=utf-8";
  /// <summary>
  /// Set by the ex_non_rss option in Iq; while true, attributes whose CO.bR info has h equal to
  /// "rss" are left out.
  /// </summary>
  private bool excludeNonRss;
  protected internal EF K;
  /// <summary>
  /// Text written before each item object: empty for the first item, then ",\n".
  /// </summary>
  private EdY.SharedText separator;
  /// <summary>
  /// T and o are filled and read by nnM.
  /// </summary>
  internal nnS T;
  internal p o;

  private void WriteAttributes(IFeedElement item)
  {
    p names = (p) item.xp(null, false);
    if (names.R() > 0)
      RaF.I<ArrayList>(names, 230, 132);
    bool wroteAny = false;
    for (int index = 0; index < names.R(); ++index)
    {
      string name = (string) names.e(index);
      CM info = CO.bR(name);
      // Names for which CO.bR returns null are always skipped; with the option set, the rss ones
      // are skipped too.
      if (info != null && (info.h == null || info.h != "rss" || !this.excludeNonRss))
      {
        if (wroteAny)
          this.K.l(",");
        wroteAny = true;
        this.K.l("\"" + this.a(name) + "\":");
        // Exactly one value is written as a JSON string; any other count, including zero, is
        // written as an array of strings.
        p values = (p) item.xU(name, true);
        if (values.R() == 1)
        {
          this.K.l("\"" + this.a((string) values.e(0)) + "\"");
        }
        else
        {
          this.K.l("[");
          for (int index1 = 0; index1 < values.R(); ++index1)
          {
            if (index1 > 0)
              this.K.l(",");
            this.K.l("\"" + this.a((string) values.e(index1)) + "\"");
          }
          this.K.l("]");
        }
      }
    }
  }

  public virtual void lq(nnH response, IFeedElement item)
  {
    this.K.l(this.separator.F + "{");
    this.WriteAttributes(item);
    this.K.l("}");
    // From the second item on, each object is preceded by a comma and a newline.
    this.separator.F = ",\n";
    this.P(response);
  }

  public virtual void Io(nnH response)
  {
    if (CO.K("addparen", response.cty))
      this.K.l("]})");
    else
      this.K.l("]}");
    this.P(response);
  }

  protected internal void P(nnH response)
  {
    try
    {
      // The bytes are written and R is called only when the response has a cub; j(0) on the buffer
      // runs whenever no exception came first. Any failure is rethrown as a ua that includes
      // vk.L's text for the original error.
      byte[] bytes = (byte[]) Su.hT(this.K.ToString());
      if (response.cub != null)
      {
        response.cub.c(bytes);
        response.cub.R();
      }
      this.K.j(0);
    }
    catch (Exception ex)
    {
      throw new ua("mirorel:json_repsonse", "Unable to write JSON to the response." + "The write failed because of the following error." + vk.L(ex));
    }
  }

  public virtual void lG(nnH response, ua error)
  {
    // Uses the current separator, so an error after items is comma-separated from them; unlike lq,
    // it leaves the separator unchanged.
    this.K.l(this.separator.F + "{");
    EF output1 = this.K;
    string[] strArray = new string[5];
    strArray[0] = "\"";
    strArray[1] = this.a("mirorel:ecode");
    strArray[2] = "\":\"";
    strArray[3] = this.a(error.O());
    strArray[4] = "\",";
    output1.l(string.Concat(strArray));
    EF output2 = this.K;
    strArray = new string[5];
    strArray[0] = "\"";
    strArray[1] = this.a("mirorel:emessage");
    strArray[2] = "\":\"";
    strArray[3] = this.a(error.K());
    strArray[4] = "\"";
    output2.l(string.Concat(strArray));
    // The edetails member is added only when CO.m returns false for the details text.
    if (!CO.m(error.H()))
    {
      EF output3 = this.K;
      strArray = new string[5];
      strArray[0] = ",\"";
      strArray[1] = this.a("mirorel:edetails");
      strArray[2] = "\":\"";
      strArray[3] = this.a(error.H());
      strArray[4] = "\"";
      output3.l(string.Concat(strArray));
    }
    this.K.l("}");
    this.P(response);
  }

  protected internal string a(string text)
  {
    // Null and empty text both give an empty string.
    if (text == null || text.Length <= 0)
      return "";
    char current = '\0';
    EF builder = new EF();
    for (int index = 0; index < text.Length; ++index)
    {
      char previous = current;
      current = text[index];
      switch (current)
      {
        case '"':
        case '\\':
          builder.l('\\').l(current);
          break;
        case '/':
          // Only a '/' directly after '<' is escaped, so "</" comes out as "<\/" while other
          // slashes stay plain.
          if (previous == '<')
            builder.l('\\');
          builder.l(current);
          break;
        case '\b':
          builder.l("\\b");
          break;
        case '\t':
          builder.l("\\t");
          break;
        case '\n':
          builder.l("\\n");
          break;
        case '\f':
          builder.l("\\f");
          break;
        case '\r':
          builder.l("\\r");
          break;
        default:
          if (current < ' ' || current >= 128 && current < 160 || current >= 8192 && current < 8448)
          {
            string hex = "000" + CO.bA(Su.R((int) current, 4));
            builder.l("\\u" + Ek.n(hex, hex.Length - 4));
            break;
          }
          builder.l(current);
          break;
      }
    }
    return builder.ToString();
  }

  public virtual void Iq(nnH response)
  {
    if (CO.K("ex_non_rss", response.cty))
      this.excludeNonRss = true;
    // Without an rss:title on the feed the download name is melmetro.json; a title of "News" gives
    // News.json.
    string fileName = "melmetro.json";
    IFeedElement feed = response.X();
    string title = feed.S("rss:title");
    if (title != null)
      fileName = title + ".json";
    // The header is set only when yx("") returns an object.
    if (response.yx("") != null)
      response.yx("").xo("Content-Disposition", "attachment; filename=" + fileName);
    if (CO.K("addparen", response.cty))
      this.K.l("({\"items\":[");
    else
      this.K.l("{\"items\":[");
  }

  public nnX()
  {
    this.separator = new EdY.SharedText();
    this.excludeNonRss = false;
    string empty = "";
    this.separator.F = empty;
    this.K = new EF();
  }

  internal static bool t<T0, T1>(T1 text, NumberStyles styles, T0 provider, ref float result, char check, short key) where T0 : IFormatProvider where T1 : class
  {
    // Returns float.TryParse's result for text cast to string, with styles and provider passed
    // through.
    return float.TryParse((string) (object) text, styles, provider, out result);
  }
}
}
