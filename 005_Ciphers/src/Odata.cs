/*
 * Holds several small helpers. Cookie builds a cookie from a header string that HeaderParameter
 * splits into parameters. HeaderField holds one name/value pair, and HeaderTable keeps an indexed
 * list of them, pre-filled with the HTTP/2 HPACK static header entries and searchable by name
 * alone or by name and value. Node and HuffmanDecoder form a binary trie, built once from
 * CodeTable in the decoder's constructor and then walked from the root for each Decode call. The
 * remaining static generic methods each forward to a single Socket, ControlCollection, Page,
 * String or WaitHandle call.
 */
using System;
using Certificate = Asn1Codec.Certificate;

namespace Ciphers
{
  internal sealed partial class Cookie : CommandBase
  { 
    private string cookieValue, path;
    private bool secure;
    /// <summary>
    /// The cookie name lives in this context's Text rather than in a string field, so GetName,
    /// SetName, Equals, GetHashCode and ToString all go through it.
    /// </summary>
    private HtmlResponseWriter.TagContext nameContext = new HtmlResponseWriter.TagContext();
    /// <summary>
    /// Returns null when the header yields no parameters. Otherwise the first parameter supplies
    /// the name and value, and later parameters are searched for the attributes.
    /// </summary>
    public static Cookie Parse(string header) {
			object parameters = HeaderParameter.ParseSingle(header);
			HeaderParameter first;
			// Only the element at position 0 becomes the name/value pair; an empty list leaves
			// first null and sends Parse down the null branch.
			first = ((ObjectList)parameters).GetCount() > 0 ? (HeaderParameter) (parameters as ObjectList).ItemAt(0) : null;
			Cookie cookie;
			if (first != null) {
			System.Collections.IEnumerable name = first.GetName();
			System.IComparable<string> value = first.GetValue();
			// Expires, domain and path are looked up by parameter name across the whole list, so
			// their order in the header does not matter.
			System.ICloneable expires = HeaderParameter.FindValue(parameters as ObjectList, "expires");
			System.IComparable domain = HeaderParameter.FindValue(parameters as ObjectList, "domain"), cookiePath = HeaderParameter.FindValue(parameters as ObjectList, "path");
			// Secure is a bare flag: only its presence is checked, never a value.
			bool isSecure = HeaderParameter.ContainsName((ObjectList)parameters, "secure");
			// Parsed cookies pass false for isDefault, while the two shorter constructors pass
			// true, so GetDotNetFrameworkLabel tells the two kinds apart.
			cookie = new Cookie((object)name as string, (object)value as string, (object)expires as string, (object)domain as string, (object)cookiePath as string, isSecure, false);
			} else {
			cookie = null;
			}
			return cookie as Cookie;
    }
    /// <summary>
    /// Every text field starts as an empty string rather than null, so the getters return "" until
    /// set.
    /// </summary>
    public Cookie() : this("", "", "", "", "", false, true) { }
    public Cookie(string name, string value) : this(name, value, "", "", "", false, true) { }
    /// <summary>
    /// Stores each argument as given, with no validation; expires goes to h, domain to ayr and
    /// isDefault to ays.
    /// </summary>
    public Cookie(string name, string value, string expires, string domain, string path, bool secure, bool isDefault) {
    Cookie self = this;
    System.IEquatable<string> nameText = name;
    self.nameContext.Text = (object)nameText as string;
    cookieValue = value; this.h = expires; ayr = domain; this.path = path; this.secure = secure; ays = isDefault;
    }
    public string GetName() { object name = nameContext.Text; return name as string; }
    /// <summary>
    /// Despite the name, this returns the cookie's value as set by the constructor or SetValue.
    /// </summary>
    public string GetDotNetVersionString() {
		System.IConvertible text = cookieValue;
		return (string)(object)text;
    }
    public string GetExpires() { object expires = this.h; return expires as string; }
    public string GetDomain() { System.ICloneable domain = ayr; return (object)domain as string; }
    public string GetPath() { object text = this.path; return text as string; }
    public bool GetSecure() { bool flag = secure; return flag; }
    public void SetName(string name) { // setter
		Cookie self = this;
		System.IConvertible text = name;
		self.nameContext.Text = (object)text as string;
    }
    public void SetValue(string value) { // setter
    cookieValue = value;
    }
    /// <summary>
    /// Returns the isDefault flag given to the constructor.
    /// </summary>
    public bool GetDotNetFrameworkLabel() { bool flag = ays; return flag;
    }
    /// <summary>
    /// Equality has three branches, chosen by the runtime type of other: string, Cookie, or
    /// anything else, which falls back to base.Equals.
    /// </summary>
    public override bool Equals(object other) {
    object result;
    if (!(other is string)) {
      // Two cookies match on name, domain and path only, so "sid=1" and "sid=2" with the same
      // domain and path compare equal; value, expiry and secure are ignored.
      result = !(other is Cookie) ? (object)base.Equals(other) : ObjectStack.AreStringsEqual<string, string>(nameContext.Text, (string)(other as Cookie).nameContext.Text, 593, 559) && ObjectStack.AreStringsEqual<string, string>(ayr, ((Cookie)other).ayr, 788, 874) && ObjectStack.AreStringsEqual<string, string>(path, ((Cookie)other).path, 809, 855);
    } else
      result = AesKeyDeriver.ObjectsEqual<object, object>(nameContext.Text, other, '\x15', 17);
    return (bool)result;
    }

    /// <summary>
    /// Hashes only the name, so cookies that match in the Cookie branch of Equals, and therefore
    /// share a name, also share a hash; a null name hashes to 0.
    /// </summary>
    public override int GetHashCode() { int hash = nameContext.Text == null ? 0 : nameContext.Text.GetHashCode(); return hash;
    }

    public override string ToString() {
    // Combines name, "=" and value through Pbkdf2.JoinStrings; expires, domain, path and secure
    // are left out of the text.
    object text = Pbkdf2.JoinStrings<string, string, string>(nameContext.Text, "=", cookieValue, '\u02D5', '\u02DD');
    return text as string;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so any reference-typed field is shared between the
    /// original and the copy.
    /// </summary>
    public override object Clone() { object copy = this.MemberwiseClone();
    return copy;
    } 
  } 
  internal sealed class ValuePair : Asn1Codec.ObjectPair
  {
    public ValuePair(object first, object second) : base(first, second) { }
  } internal sealed class HeaderField
  {
	  private RssPushKeyword.AttributePair field = new RssPushKeyword.AttributePair();
	  /// <summary>
	  /// The empty-string assignments are overwritten straight away by the arguments, so the stored
	  /// key and value are exactly name and value.
	  /// </summary>
	  public HeaderField(string name, string value) {
		  System.IConvertible emptyName = "";
		  field.Key = (object)emptyName as string;
		  System.Collections.IEnumerable emptyValue = "";
		  field.Value = (string)(object)emptyValue;
		  System.ICloneable nameText = name;
		  field.Key = (object)nameText as string;
		  System.IComparable valueText = value;
		  field.Value = (object)valueText as string;
	  }
	  public string GetName() { System.IConvertible name = field.Key; return (object)name as string; }
	  public void SetName(string name) { HeaderField self = this; System.Collections.Generic.IEnumerable<char> text = name; self.field.Key = (string)(object)text; }
	  public string GetValue() { System.Collections.IEnumerable value = field.Value; return (object)value as string; }
	  public void SetValue(string value) { HeaderField self = this; System.ICloneable text = value; self.field.Value = (object)text as string; }
  }
  internal sealed class HeaderTable
  {
    /// <summary>
    /// Holds the ObjectList of HeaderField entries; a HeaderField's position in this list is its
    /// index for GetEntry, FindIndex and FindNameIndex.
    /// </summary>
    private Sha384Hash.Holder entries = new Sha384Hash.Holder();
    /// <summary>
    /// The list must exist before Populate runs, because Populate appends to entries.Context.
    /// </summary>
    internal HeaderTable() {
    object list = new ObjectList();
    entries.Context = (ObjectList)list;
    Populate();
    }
    public void Populate() {
    ArrayListHelper.f<System.Collections.ArrayList>(entries.Context, 913, 922);
    // Position 0 holds an empty placeholder, so the named entries start at index 1 and both
    // searches begin there.
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("", ""), 255, '\u00BA');
    // Index 1. The entries that follow take consecutive indexes in this exact order, so moving a
    // line changes the index of every entry after it.
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":authority", ""), 121, '<');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":method", "GET"), 210, '\x97');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":method", "POST"), 471, '\u0192');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":path", "/"), 605, 'Ș');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":path", "/index.html"), 751, 'ʪ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":scheme", "http"), 607, 'Ț');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":scheme", "https"), 397, '\u01C8');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":status", "200"), 319, '\u017A');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":status", "204"), 180, 'ñ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":status", "206"), 534, 'ɓ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":status", "304"), 332, 'ĉ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":status", "400"), 625, 'ȴ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":status", "404"), 489, 'Ƭ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(":status", "500"), 331, 'Ď');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("accept-charset", ""), 659, '˖');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("accept-encoding", "gzip, deflate"), 685, '˨');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("accept-language", ""), 40, 'm');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("accept-ranges", ""), 720, 'ʕ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("accept", ""), 614, 'ȣ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("access-control-allow-origin", ""), 840, '\u030D');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("age", ""), 213, '\x90');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("allow", ""), 954, 'Ͽ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("authorization", ""), 71, '\x02');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("cache-control", ""), 661, 'ː');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("content-disposition", ""), 60, 'y');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("content-encoding", ""), 810, '\u036F');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("content-language", ""), 41, 'l');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("content-length", ""), 567, 'ɲ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("content-location", ""), 397, '\u01C8');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("content-range", ""), 92, '\x19');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("content-type", ""), 181, '\u00F0');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("cookie", ""), 95, '\x1a');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("date", ""), 987, '\u039E');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("etag", ""), 815, '\u036A');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("expect", ""), 462, 'Ƌ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("expires", ""), 521, 'Ɍ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("from", ""), 736, 'ʥ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("host", ""), 792, '\u035D');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("if-match", ""), 158, 'Û');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("if-modified-since", ""), 88, '\x1d');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("if-none-match", ""), 929, 'Ϥ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("if-range", ""), 40, 'm');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("if-unmodified-since", ""), 591, 'Ȋ');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("last-modified", ""), 56, '}');
    FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField("link", ""), 710, 'ʃ');
    // Index 46; from here the entries are appended directly with Add.
    entries.Context.Add((object)new HeaderField("location", ""));
    entries.Context.Add((object)new HeaderField("max-forwards", ""));
    entries.Context.Add((object)new HeaderField("proxy-authenticate", ""));
    entries.Context.Add((object)new HeaderField("proxy-authorization", ""));
    entries.Context.Add((object)new HeaderField("range", ""));
    entries.Context.Add((object)new HeaderField("referer", ""));
    entries.Context.Add((object)new HeaderField("refresh", ""));
    entries.Context.Add((object)new HeaderField("retry-after", ""));
    entries.Context.Add((object)new HeaderField("server", ""));
    entries.Context.Add((object)new HeaderField("set-cookie", ""));
    entries.Context.Add((object)new HeaderField("strict-transport-security", ""));
    entries.Context.Add((object)new HeaderField("transfer-encoding", ""));
    entries.Context.Add((object)new HeaderField("user-agent", ""));
    entries.Context.Add((object)new HeaderField("vary", ""));
    entries.Context.Add((object)new HeaderField("via", ""));
    // Index 61, the last pre-filled entry; anything added through Add comes after it.
    entries.Context.Add((object)new HeaderField("www-authenticate", ""));
    }

    /// <summary>
    /// Casts the stored element back to HeaderField; index 0 returns the empty placeholder.
    /// </summary>
    public HeaderField GetEntry(int index) { object entry = (HeaderField) entries.Context.Get(index); return entry as HeaderField;
    }

    /// <summary>
    /// Appends at the end, so after Populate the first added entry gets index 62.
    /// </summary>
    public void Add(string name, string value) { FinallyElement.AppendItem<object, System.Collections.ArrayList>(entries.Context, new HeaderField(name, value), 421, 'Ǡ');
    }

    /// <summary>
    /// Returns the first index at or above 1 whose name and value both match field, or -1. For
    /// example, (":method", "POST") gives 3 and (":method", "PUT") gives -1.
    /// </summary>
    public int FindIndex(HeaderField field) {
    int index = 1;
    int found = -1;
    for (; index < entries.Context.GetCount(); index++) {
    // differs is true if either the name or the value fails to match; only an exact match on both
    // stops the loop.
    bool differs = !ObjectStack.AreStringsEqual<string, string>(((HeaderField)entries.Context.Get(index)).GetName(), field.GetName(), 252, 130) || !ObjectStack.AreStringsEqual<string, string>(((HeaderField)entries.Context.Get(index)).GetValue(), field.GetValue(), 549, 603);
      if (!differs) { found = index; break; }
    }
    return found;
    }

    /// <summary>
    /// Returns the first index whose name matches, ignoring values. ":status" gives 8, the "200"
    /// entry, even though 9 to 14 share that name; added entries are found only if no earlier entry
    /// has that name.
    /// </summary>
    public int FindNameIndex(string name) {
    int found = -1;
    int index = 1;
    for ( ; index < entries.Context.GetCount(); ++index) 
    if (ObjectStack.AreStringsEqual<string, string>(((HeaderField)entries.Context.Get(index)).GetName(), name, 254, 128)) { found = index; return found; }
    return found;
    }

    /// <summary>
    /// Completes an asynchronous receive and returns the byte count that Socket.EndReceive reports;
    /// socket failures surface as exceptions from that call.
    /// </summary>
    internal static int FinishReceive<T0,T1>(T1 socket, T0 asyncResult, char key1, char key2) where T0 : System.IAsyncResult where T1 : System.Net.Sockets.Socket { return socket.EndReceive((System.IAsyncResult)asyncResult); }

    /// <summary>
    /// Appends control to the end of the collection.
    /// </summary>
    internal static void AddControl<T0,T1>(T1 controls, T0 control, int key1, char key2) where T0 : System.Web.UI.Control where T1 : System.Web.UI.ControlCollection { controls.Add((System.Web.UI.Control)control); }
  } internal sealed class Node
  {
    /// <summary>
    /// Child followed for a 0 bit; null until AddCode creates it.
    /// </summary>
    public Node Zero;
    /// <summary>
    /// Child followed for a 1 bit.
    /// </summary>
    public Node One;
    /// <summary>
    /// Set when AddCode creates the node; null only for the root.
    /// </summary>
    public Node Parent;
    /// <summary>
    /// Meaningful only on the node where a code ends, which AddCode sets after walking all of that
    /// code's bits.
    /// </summary>
    public char Symbol;

    internal Node(Node parent, Node zero, Node one) {
    this.Zero = zero; One = one; Parent = parent;
    }

    /// <summary>
    /// Returns the postback script reference that the page builds for control, with argument cast
    /// to string.
    /// </summary>
    internal static string GetPostBackReference<T0,T1,T2>(T2 page, T0 control, T1 argument, short key1, int key2) where T0 : System.Web.UI.Control where T1 : class where T2 : System.Web.UI.Page {
      System.IConvertible reference = null;
      reference = page.GetPostBackEventReference((System.Web.UI.Control)control, (string)(object)argument);
      return (object)reference as string;
    }

    /// <summary>
    /// Keeps the characters before startIndex, so "header" with 3 gives "hea"; String.Remove throws
    /// if startIndex is negative or greater than the length.
    /// </summary>
    internal static string RemoveFrom<T0>(T0 text, int startIndex, short key1, char key2) where T0 : class {
      System.IEquatable<string> result = ((string)(object)text).Remove(startIndex);
      return (string)(object)result;
    }
  } 
	internal sealed partial class HuffmanDecoder
	{
    /// <summary>
    /// Shared starting point for both building and decoding; it carries no symbol.
    /// </summary>
    private Node root;
    /// <summary>
    /// The tree is complete once construction returns, so Decode can be called straight away.
    /// </summary>
    internal HuffmanDecoder() {
      root = new Node(null, null, null);
      this.BuildTree();
    }

    /// <summary>
    /// Inserts every CodeTable entry in index order; CodeTable.GetCode(i) and CodeTable.GetChar(i)
    /// must describe the same pair.
    /// </summary>
    private void BuildTree() {
      int index = 0;
      while (index < CodeTable.CodeCount()) {
        AddCode(CodeTable.GetCode(index), CodeTable.GetChar(index));
        ++index;
      }
    }

    /// <summary>
    /// Walks from the root one bit at a time, creating any missing child, then tags the final node
    /// with symbol. Codes that share a prefix share the nodes along it. If one code is a prefix of
    /// another, its node gains children and Decode will not treat it as a leaf.
    /// </summary>
    private void AddCode(byte[] bits, char symbol) {
      object current = root;
      int position = 0;
      for (; position < bits.Length; ) {
        // Only a byte equal to 1 takes the One branch; every other byte value is treated as a 0
        // bit.
        bool isOne = bits[position] == 1;
        if (!isOne) {
          isOne = (current as Node).Zero == null;
          if (isOne) {
            ((Node)current).Zero = new Node((Node)current, (Node)null, (Node)null);
          }
          current = ((Node)current).Zero;
        } else {
          isOne = (current as Node).One == null;
          if (isOne) {
            (current as Node).One = new Node((Node)current, (Node)null, (Node)null);
          }
          current = ((Node)current).One;
        }
        ++position;
      }
      ((Node)current).Symbol = symbol;
    }

    /// <summary>
    /// Treats the whole array as a single code. If the walk ends on a node with no children, it
    /// appends that node's symbol and returns true; if it ends partway along a longer code, nothing
    /// is appended and it returns false. For example, with a code {0,1}, bits {0,1} append its
    /// symbol while {0} returns false.
    /// </summary>
    public bool Decode(byte[] bits, TextBuilder output) {
      object current = root;
      int position = 0;
      for (; position < bits.Length; ) {
        // A bit with no matching child sets current to null, and the next access throws
        // NullReferenceException, so every bit sequence passed in must follow existing branches.
        current = bits[position] == 1 ? ((Node)current).One : ((Node)current).Zero;
        ++position;
      }
      bool decoded;
      // Only a childless node counts as decoded. An empty array stops at the root, which has
      // children whenever CodeTable has codes, so it returns false.
      if (((Node)current).Zero == null && ((Node)current).One == null) {
        output.AppendChar((current as Node).Symbol);
        decoded = true;
      } else {
        decoded = false;
      }
      return decoded;
    }

    /// <summary>
    /// Blocks for up to timeout milliseconds and returns false if the handle was not signaled in
    /// time; -1 waits without limit.
    /// </summary>
    internal static bool AwaitHandle<T0>(T0 handle, int timeout, short key1, int key2) where T0 : System.Threading.WaitHandle { return handle.WaitOne(timeout); }
  }
}
