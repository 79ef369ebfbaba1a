/*
 * Walks a loaded document through a path-navigating reader and turns what it finds into callbacks.
 * N resets the reader, loads the text and parses it. The root element must be named "opml"; after
 * that, each child of head goes to L as a name and value, and then every outline under body goes
 * to Q in pre-order with its nesting depth. The reader's current position is shared state: each
 * step down with XX is matched by XX("..") so that later lookups stay relative to the right
 * element.
 */
using System;

namespace kwo170n {
/// <summary>
/// Reads an Outline Processor Markup Language (OPML) document and reports
/// its head entries and outlines to a handler.
/// </summary>
internal sealed class RjE : RdS {
  /// <summary>
  /// Error codes carried in CodedException: 800 for a missing root, 801 for a missing required field.
  /// </summary>
  public const int x = 800;
  public const int y = 801;

  private RYQ reader = null;

  private Rji handler = null;

  /// <summary>
  /// Any other target type leaves handler null, and L and Q then drop every event without failing.
  /// </summary>
  public RjE(object target, object context) : base(context) {
    if (target is Rji) {
      handler = (Rji)target;
    }

    reader = new RYQ(null, context);
  }

  public override void GV(bool disposing) {
    if (reader != null) {
      reader.Dispose();
    }
    base.GV(disposing);
  }

  /// <summary>
  /// Reset comes first so that a reader used for an earlier document starts clean before the new
  /// text is loaded.
  /// </summary>
  public void N(string document) {
    Reset();

    reader.DK(true);
    reader.DH(document);

    ParseDocument();
  }

  public string u(string name) {
    return reader.Dy(name);
  }

  public void f() {
    Reset();
  }

  private void Reset() {
    reader.Fe();
    reader.DK(true);
    reader.Du(true);
  }

  private void ParseDocument() {
    // Navigation starts at "/" so that IsElement checks the top element's name.
    reader.XX("/");

    if (!IsElement("opml")) {
      throw new CodedException(800, "Missing OPML root element.");
    }

    if (reader.Xy("head")) {
      reader.XX("head");

      // All head entries are reported before any outline, because body is only visited afterwards.
      ObjectVector a = reader.bJ();
      for (int i = 0; i < a.v(); i++) {
        RaF b = (RaF)a.r(i);
        L(b.J(), b.FJ());
      }

      reader.XX("..");
    }

    if (reader.Xy("body")) {
      reader.XX("body");

      // Children are visited by 1-based position paths such as "[1]" and "[2]". A child that is
      // not an outline is skipped, but the loop still steps back with "..".
      for (int i = 1; i <= reader.bJ().v(); i++) {
        reader.XX(StringConcatProxy.K<object, object, object>("[", (object)i, "]", 'ͷ', 807));
        if (IsElement("outline")) {
          ParseOutline(0);
        }

        reader.XX("..");
      }

      reader.XX("..");
    }
  }

  private void ParseOutline(int level) {
    // Eight attribute names are captured and default to "". Every other attribute name is
    // collected in a, comma separated: for example, attributes text, foo and bar give text plus
    // otherAttributes "foo,bar".
    Riw a = new Riw();

    String text = "";
    String type = "";
    String title = "";
    String url = "";
    String xmlUrl = "";
    String htmlUrl = "";
    String created = "";
    String description = "";

    for (int i = 0; i < reader.elementAttributes.v(); i++) {
      Rak at = (Rak)reader.elementAttributes.i(i);
      if (StringEqualsProxy.Q<string, string>(at.y(), "text", 264, ComponentCore.s)) {
        text = at.C();
      } else if (StringEqualsProxy.Q<string, string>(at.y(), "type", 166, 156)) {
        type = at.C();
      } else if (StringEqualsProxy.Q<string, string>(at.y(), "title", 832, 890)) {
        title = at.C();
      } else if (StringEqualsProxy.Q<string, string>(at.y(), "url", 783, 821)) {
        url = at.C();
      } else if (StringEqualsProxy.Q<string, string>(at.y(), "xmlUrl", 477, 487)) {
        xmlUrl = at.C();
      } else if (StringEqualsProxy.Q<string, string>(at.y(), "htmlUrl", 202, 240)) {
        htmlUrl = at.C();
      } else if (StringEqualsProxy.Q<string, string>(at.y(), "created", 853, 879)) {
        created = at.C();
      } else if (StringEqualsProxy.Q<string, string>(at.y(), "description", 223, 229)) {
        description = at.C();
      } else {
        if (a.k_ > 0) {
          a.Fz(",");
        }
        a.Fz(at.y());
      }
    }

    // The outline is reported before its children, so a handler sees parents first. Level is 0 for
    // direct children of body and grows by one per nesting.
    Q(level, text, type, title, url, xmlUrl, htmlUrl, created, description, a.B());

    // Same child walk as the body loop, one level deeper. Returning with ".." after each child
    // leaves the reader on this outline.
    for (int i = 1; i <= reader.bJ().v(); i++) {
      reader.XX(StringConcatProxy.K<object, object, object>("[", (object)i, "]", '\u0379', 809));
      if (IsElement("outline")) {
        ParseOutline(level + 1);
      }

      reader.XX("..");
    }
  }

  private string ReadField(string name, bool required) {
    if (reader.Xy(name)) {
      reader.XX(name);
      string c = reader.UE();
      reader.XX("..");
      return c;
    }

    if (required) {
      throw new CodedException(y, RvB.J<string, string, string>("Missing required field \"", name, "\".", 'ͤ', 850));
    }

    return "";
  }

  private bool IsElement(string name) {
    return StringEqualsProxy.Q<string, string>(reader.pw(), name, 371, 329);
  }

  protected internal void L(string name, string value) {
    if (handler != null) {
      handler.YV(name, value);
    }
  }

  protected internal void Q(int level, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string otherAttributes) {
    if (handler != null) {
      handler.c(level, text, type, title, url, xmlUrl, htmlUrl, created, description, otherAttributes);
    }
  }
}
}
