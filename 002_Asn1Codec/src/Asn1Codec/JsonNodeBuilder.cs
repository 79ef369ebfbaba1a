/*
 * Records a nested tree of JsonItem nodes through a cursor kept in entry.info. BeginNode and
 * PushNode add an array or object child under the cursor and move into it, EndNode and PopNode
 * move back to its parent, and AddProperty adds a name/value leaf to the cursor node. The first
 * Begin or Push creates the root and sets the kind, and ToString renders from wherever the cursor
 * stands.
 */
namespace Asn1Codec {
  internal sealed class JsonNodeBuilder {
    /// <summary>
    /// Kind codes kept in entry.index and returned by GetKind.
    /// </summary>
    public static int ObjectKind = 0;
    public static int ArrayKind = 1;
    public static int ValueKind = 2;
    private bool isOpen;
    private MelmeTro.src.exportApiDocuments_mirorel.FileEntry entry;
    /// <summary>
    /// Starts with no root, kind ArrayKind and isOpen true; only the last name and isSubfolder
    /// assignments take effect.
    /// </summary>
    public JsonNodeBuilder(string name, bool isSubfolder) {
      this.entry = new MelmeTro.src.exportApiDocuments_mirorel.FileEntry();
      var created = "";
      this.entry.name = created;
      int kind = ArrayKind;
      this.entry.index = kind;
      this.entry.info = null;
      this.isOpen = true;
      this.entry.isSubfolder = true;
      this.entry.name = name;
      this.entry.isSubfolder = isSubfolder;
    }
    public int GetKind() {
      return this.entry.index;
    }
    public string GetName() {
      return this.entry.name;
    }
    public bool IsOpen() {
      return this.isOpen;
    }
    public override string ToString() {
      var text = new TextBuilder();
      this.entry.info.WriteTo("", text, this.entry.isSubfolder);
      // An empty root array or object renders as an empty string instead of "[]" or "{}".
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(text, 'ʱ', 658), "[]", 502, 395) || MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(text, '¯', 140), "{}", 722, 687)) {
        return "";
      } else {
        return text.ToString();
      }

    }

    /// <summary>
    /// Requires a begun node, since the cursor is dereferenced; only the cursor node's own children
    /// are cleared.
    /// </summary>
    public void Close() {
      JsonItem item = this.entry.info;
      item.ClearChildren();
    }
    public void BeginNode(string name) {
      if (this.entry.info == null) {
        this.entry.info = new JsonItem(JsonKinds.NodeArray);
        this.entry.index = ArrayKind;
        // isOpen becomes false once a root exists and true again when EndNode or PopNode runs at
        // the root, where the cursor stays put so the whole tree stays renderable.
        this.isOpen = false;
      } else {
        var node = new JsonItem(JsonKinds.NodeArray);
        node.SetAttachedNode(this.entry.info);
        this.entry.info.AddChild(node);
        this.entry.info = node;
      }
      this.entry.info.SetNodeName(name);
    }
    public void EndNode() {
      if (this.entry.info.GetAttachedNode() != null)  {
        var parent = this.entry.info.GetAttachedNode();
        this.entry.info = parent;
      } else {
        this.isOpen = true;
      }
    }
    public void PushNode(string name) {
      if (this.entry.info == null) {
        this.entry.info = new JsonItem(JsonKinds.NodeObject);
        this.entry.index = JsonNodeBuilder.ObjectKind;
        this.isOpen = false;
      } else {
        // An object pushed straight under a root array switches the kind to ValueKind, e.g.
        // BeginNode("a") then PushNode("b") makes GetKind() return 2.
        if (this.entry.info.GetAttachedNode() == null && this.entry.info.GetNodeType() == JsonKinds.NodeArray) {
          this.entry.index = JsonNodeBuilder.ValueKind;
        }

        var node = new JsonItem(JsonKinds.NodeObject);
        node.SetAttachedNode(this.entry.info);
        this.entry.info.AddChild(node);
        this.entry.info = node;
      }
      this.entry.info.SetNodeName(name);
    }
    public void PopNode() {
      if (this.entry.info.GetAttachedNode() != null) {
        var parent = this.entry.info.GetAttachedNode();
        this.entry.info = parent;
      } else {
        this.isOpen = true;
      }
    }
    public void AddProperty(string name, string value) {
      var property = new JsonItem(JsonKinds.NodeNone, name, value);
      this.entry.info.AddChild(property);
    }
  }
}
