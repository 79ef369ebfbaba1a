/*
 * Plain holder for three public string fields, n, u and t.
 */
namespace kwo170n {
  internal class KeyValueToken {
    public string n;
    public string u;
    public string t;
  }
}
