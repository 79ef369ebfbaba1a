/*
 * Holds up to nine values: identifier, owner, category, description, path, a long dnTag, version,
 * location and source. A constructor sets them once, and getters read them back.
 */
namespace Asn1Codec {
  /// <summary>
  /// A record of text values with a numeric tag.
  /// </summary>
  internal sealed class LogEntry : ConnectionBase {
    private string category;
    private string description;
    private string version;
    private string location;
    private string source;
    private IssuerFingerprintPacket.RecordState state = new IssuerFingerprintPacket.RecordState();

		/// <summary>
		/// The six-argument form leaves version, location and source empty rather than null.
		/// </summary>
		public LogEntry(string identifier, string owner, string category, string description, string path, long dnTag) {
      // Identifier, owner and dnTag go into the state record and path into the base-class Marker
      // property; the other texts are fields of this class.
      state.O = identifier;
      state.F = owner;
      this.category = category;
      this.description = description;
      Marker = path;
      state.j = dnTag;

      version = "";
      location = "";
      source = "";
    }

    public LogEntry(string identifier, string owner, string category, string description, string path, long dnTag, string version, string location, string source) {
      state.O = identifier;
      state.F = owner;
      this.category = category;
      this.description = description;
      Marker = path;
      state.j = dnTag;
      this.version = version;
      this.location = location;
      this.source = source;
    }

    /// <summary>
    /// A default entry has every text empty and dnTag set to zero.
    /// </summary>
    public LogEntry() {
      state.O = "";
      state.F = "";
      category = "";
      description = "";
      Marker = "";
      state.j = 0L;
      version = "";
      location = "";
      source = "";
    }

    public string GetIdentifier() {
      string text = state.O;
      return text;
    }

    public string GetOwner() {
      string text = state.F;
      return text;
    }

    public string GetCategory() {
      string text = category;
      return text;
    }

    public string GetDescription() {
      string text = description;
      return text;
    }

    /// <summary>
    /// The cast holds as long as Marker still holds the string a constructor stored.
    /// </summary>
    public string GetPath() {
      string text = (string)Marker;
      return text;
    }

    public long GetDnTag() {
      long tag = state.j;
      return tag;
    }

    public string GetNetVersion() {
      string text = version;
      return text;
    }

    public string GetLocation() {
      string text = location;
      return text;
    }

    public string GetSource() {
      string text = source;
      return text;
    }

		public override object Clone() {
			object o = MemberwiseClone();
			return o;
		}

    /// <summary>
    /// Carries a single ByteBuffer3 reference in context and has no behaviour of its own.
    /// </summary>
    internal sealed class LogEntryContext {
      internal ByteBuffer3 context;

      internal LogEntryContext() {
      }
    }
  }
}
