namespace Ciphers {

  // Accepts entries with an extension whose name matches the pattern.
  internal sealed partial class ConfigPatternFilter : FilterBase {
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

    public bool Matches(FileEntry entry, string name) {
      FileEntry candidate = new FileEntry(entry.PathOrDefault(), name);
      // An entry must have an extension before its name is tested against the pattern, so names
      // without an extension never match, even with the default "*".
      return candidate.HasExtension() && StringUtil.AreEqualNormalized(name, pattern.Text);
    }
  }
}
