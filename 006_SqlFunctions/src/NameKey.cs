using System;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  /// <summary>
  /// Equality compares names, and the hash is name-based. Two equal keys land in the same
  /// hash bucket.
  /// </summary>
  internal class NameKey {
    private string name;
    public override int GetHashCode() {
      return name == null ? 0 : name.GetHashCode();
    }
    public override bool Equals(object other) {
      // The cast throws for a non-NameKey argument. A null argument throws too.
      if ((((NameKey) other).GetName().Equals(name))) {
        return true;
      }
      else {
        return false;
      }
    }
    public string GetName() {
      return name;
    }
    private static DateValue defaultDate = new DateValue();
  }
}
