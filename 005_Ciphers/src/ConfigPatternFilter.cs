namespace Ciphers {

  // Accepts entries with an extension whose name matches the pattern.
  internal sealed partial class ConfigPatternFilter : Asn1Codec.FilenameFilter {
    private HtmlResponseWriter.TagContext pattern;

    public ConfigPatternFilter() {
      pattern = new HtmlResponseWriter.TagContext();
      pattern.Text = "*";
    }

    public ConfigPatternFilter(string value) {
      pattern = new HtmlResponseWriter.TagContext();
      pattern.Text = "*";
      pattern.Text = value;
    }

    public bool Accepts(Asn1Codec.FileItem entry, string name) {
      Asn1Codec.FileItem candidate = new Asn1Codec.FileItem(entry.GetPathOrDefault(), name);
      // An entry must have an extension before its name is tested against the pattern, so names
      // without an extension never match, even with the default "*".
      return candidate.IsValidPath() && StringUtil.AreEqualNormalized(name, pattern.Text);
    }
  }
}
