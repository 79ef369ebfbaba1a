/*
 * Splits an address string into node, domain and resource, then rebuilds the bare and full forms
 * from them. The constructors call Parse, which first clears every field through Reset. The extra
 * constructor arguments supply the domain or the resource only when the raw string has no @ or /.
 * Equality and hashing look at BareJid alone and ignore letter case, so addresses that differ only
 * in resource or case are equal.
 */
using System;

namespace Asn1Codec {
  /// <summary>
  ///  This type defines the Jid Structure.
  /// </summary>

  internal sealed class Jid {
    internal string BareJid = "";
    internal string FullJid = "";
    internal string Node = "";
    internal string Domain = "";
    internal string Resource = "";

    internal Jid(string rawJid1): this(rawJid1, "", "") {}
    internal Jid(string rawJid1, string localname1): this(rawJid1, localname1, "") {}
    internal Jid(string rawJid1, string localname1, string resource1) {
      Parse(rawJid1, localname1, resource1);
    }

    public void Reset() {
      string tempLocalname; tempLocalname = ""; string tempResource; tempResource = ""; string tempDomainKeyword; tempDomainKeyword = ""; string tempDomainKeywordPart; tempDomainKeywordPart = ""; string tempResourcePart; tempResourcePart = "";
      FullJid = tempResourcePart; Resource = tempDomainKeywordPart; Domain = tempDomainKeyword; BareJid = tempResource; Node = tempLocalname;
    }

    public void Parse(string rawJid1, string localname1, string resource1) {
      Reset();
      int idx = rawJid1.IndexOf("/");
      if (idx >= 0) {
        Resource = rawJid1.Substring(idx+1);
        Node = rawJid1.Substring(0, idx);
      }
      else {
        Resource = resource1;
        Node = rawJid1;
      }

      idx = Node.IndexOf("@");
      if (idx >= 0) {
        Domain = Node.Substring(idx+1);
        Node = Node.Substring(0, idx);
      }
      else {
        Domain = localname1;
      }
      // An empty part is dropped together with its separator: node empty and domain b give b, not
      // @b.
      if (Node.CompareTo("") == 0) {
        BareJid = Domain;
      }
      else if (Domain.CompareTo("") == 0) {
        BareJid = Node;
      }
      else {
        BareJid = Node + "@" + Domain;
      }
      if (Resource.CompareTo("") == 0) {
        this.FullJid = BareJid;
      }
      else {
        this.FullJid = BareJid + "/" + Resource;
      }
    }

    /// <summary>
    /// Uses the same rules as Parse but on the current fields, so it reflects direct edits to Node
    /// or Domain that BareJid does not.
    /// </summary>
    public string ComputeBare() {
      string tDomainJid;
      if (Node.CompareTo("") == 0) {
        tDomainJid = Domain;
      }
      else if (Domain.CompareTo("") == 0) {
        tDomainJid = Node;
      }
      else {
        tDomainJid = Node + "@" + Domain;
      }
      return tDomainJid;
    }

    public string ComputeFull() {
      string tFullJid = ComputeBare();
      if (Resource.CompareTo("") != 0) {
        tFullJid = tFullJid + "/" + Resource;
      }
      return tFullJid;
    }

    public override bool Equals(Object obj) {
      // A Jid or a string is compared with BareJid; any other object, null included, is unequal.
      if (obj is Jid) {
        return PemEncodingHelper.EqualsIgnoreCase(BareJid, ((Jid)(obj)).BareJid);
      }
      else if (obj is System.String) {
        return PemEncodingHelper.EqualsIgnoreCase(BareJid, (String)(obj));
      }
      else {
        return false;
      }
    }

    public override int GetHashCode() {
      // Lowercases before hashing so that addresses equal except for case get the same hash.
      int h = BareJid == null ? 0 : BareJid.ToLowerInvariant().GetHashCode();
      return h;
    }
  }
}
