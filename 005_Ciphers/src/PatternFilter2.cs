namespace Ciphers {

  // Accepts directories whose name matches the pattern.
  internal sealed partial class PatternFilter2 : FilterBase {
    private string pattern = "*";

    public PatternFilter2() {
    }

    public PatternFilter2(string pattern) {
      this.pattern = pattern;
    }

    public bool Matches(FileEntry entry, string name) {
      FileEntry candidate = new FileEntry(entry.PathOrDefault(), name);
      // Only directories can match; the name must match the pattern after normalization, and the
      // default "*" applies when no pattern is given.
      return candidate.IsDirectory() && StringUtil.AreEqualNormalized(name, this.pattern);
    }

  }
}
