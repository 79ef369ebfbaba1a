namespace Ciphers {

  // Accepts directories whose name matches the pattern.
  internal sealed partial class PatternFilter2 : Asn1Codec.FilenameFilter {
    private string pattern = "*";

    public PatternFilter2() {
    }

    public PatternFilter2(string pattern) {
      this.pattern = pattern;
    }

    public bool Accepts(Asn1Codec.FileItem entry, string name) {
      Asn1Codec.FileItem candidate = new Asn1Codec.FileItem(entry.GetPathOrDefault(), name);
      // Only directories can match; the name must match the pattern after normalization, and the
      // default "*" applies when no pattern is given.
      return candidate.IsDirectory() && StringUtil.AreEqualNormalized(name, this.pattern);
    }

  }
}
