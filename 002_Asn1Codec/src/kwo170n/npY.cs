namespace kwo170n {
  /// <summary>
  /// Plain holder for three strings.
  /// </summary>
  internal class npY {
    public string n;
    public string u;
    public string t;
  }
}
