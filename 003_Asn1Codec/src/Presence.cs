/*
 * Holds one contact's presence: address, availability, status, language, priority and nickname,
 * optionally tied to a connection. When tied, SetAvailability pushes this object to the connection
 * through PushRosterItem, while SetStatus only stores its value. Equality compares Jid objects
 * through HeaderField.AreObjectsEqual.
 */
using System;

namespace Asn1Codec {
  /// <summary>
  ///  This type defines the Presence Structure.
  /// </summary>
  internal sealed class Presence : ConnectionBase {
    internal Jid Jid = null;
    internal string Language = "";
    internal string Status = "";
    internal int Priority = 0;
    internal string Availability = "";
    internal string Nickname = "";
    internal int Show = 0;
    internal string DefaultStatus = "Available.";
    internal XmppConnection Session = null;

    public Presence(string pAvailability, string pJid, string pStatus, string pLanguage, int pPriority) {
      Availability = pAvailability;
      // The address text is parsed at once, with no default domain or resource.
      Jid = new Jid(pJid);
      Status = pStatus;
      Language = pLanguage;
      Priority = pPriority;
    }

    /// <summary>
    /// Jid stays null here and must be assigned before GetJidText is called.
    /// </summary>
    public Presence(XmppConnection pXClient) {
      Availability = "";
      Jid = null;
      Status = "";
      Language = "";
      Priority = 0;
      Session = pXClient;
    }

    public Presence() : this((XmppConnection)null) {}

    public override bool Equals(Object obj) {
      if (obj is Presence) {
        return HeaderField.AreObjectsEqual<object, object>(Jid, ((Presence)(obj)).Jid, 808, 867);
      }
      else if (obj is Jid) {
        return HeaderField.AreObjectsEqual<object, object>(Jid, obj, 299, 352);
      }
      else {
        return false;
      }
    }

    /// <summary>
    /// Hashes by the Jid object, so that it follows Equals.
    /// </summary>
    public override int GetHashCode() {
      int h = (Jid == null) ? 0 : Jid.GetHashCode();
      return h;
    }

    public string GetNickname() {
      return Nickname;
    }

    public string GetAvailability() {
      return Availability;
    }

    public string GetJidText() {
      return (Jid.FullJid);
    }

    public string GetStatus() {
      return Status;
    }

    public string GetLanguage() {
      return Language;
    }

    public int GetPriority() {
      return Priority;
    }

    public void SetAvailability(string pAvailability) {
      Availability = pAvailability;
      if (Session != null) {
        // Runs after the field is updated, so the connection receives the new availability.
        Session.PushRosterItem(this);
      }
    }

    public void SetStatus(string pStatus) {
      Status = pStatus;
    }

    public override object Clone() {
      // Shallow copy: the clone shares the same Jid and connection objects.
      return MemberwiseClone();
    }
  }
}
