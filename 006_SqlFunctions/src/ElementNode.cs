/*
 * Builds a tree of elements whose children form a doubly linked sibling chain under each parent,
 * and walks it with simple path expressions. ResolvePath consumes one PathStep segment per level,
 * handling ".", "..", prefixes resolved through FindNamespaceUri, and predicates such as [n],
 * [@name=value] and [last()-k], then recurses into the node it found. AppendChild keeps
 * firstChild, lastChild and childCount in step and drops the cached child list, which GetChildList
 * rebuilds on demand.
 */
using System;
using System.IO.Compression;
using SqlFunctions;

namespace SqlFunctions
{
  internal sealed class ElementNode : CloneableBase 
  {
    /// <summary>
    /// Set by the constructor or by AppendChild; a null parent ends the upward walks in GetFullPath
    /// and FindNamespaceUri.
    /// </summary>
    private ElementNode parent;
  
    /// <summary>
    /// previous and next link siblings under one parent; firstChild and lastChild are the ends of
    /// this node's own child chain, both null while it has no children.
    /// </summary>
    private ElementNode previous;
  
    private ElementNode next;
  
    private ElementNode firstChild;
  
    private ElementNode lastChild;
  
    /// <summary>
    /// FindNamespaceUri reads every entry of this list as a NamespaceDeclaration2.
    /// </summary>
    internal NodeList attributes;
  
    /// <summary>
    /// HasAttribute reads the entries of this list as AttributeNode.
    /// </summary>
    internal NodeList childNodes;
  
    /// <summary>
    /// Snapshot of the child chain built by GetChildList; every insertion sets it to null so the
    /// next call rebuilds it.
    /// </summary>
    internal NodeList childCache;
  
    internal String textContent;
  
    internal Int32 startIndex;
  
    internal Int32 level;
  
    internal Int32 endIndex;
  
    internal Int32 ordinal;
  
    /// <summary>
    /// Raised once per insertion in InsertAfter; ResolvePath uses it as the upper bound for numeric
    /// predicates.
    /// </summary>
    private Int32 childCount;
  
    private Boolean isRoot;
  
    private QualifiedName qualifiedName;
  
    /// <summary>
    /// Builds a root: no parent, empty lists and name, isRoot set.
    /// </summary>
    public ElementNode ()
    {
      this.attributes = new NodeList ();
      this.childNodes = new NodeList ();
      this.qualifiedName = new QualifiedName ();
      this.isRoot = true;
      this.textContent = "";
    }
  
    internal ElementNode (ElementNode parent, QualifiedName name, NodeList childNodes, NodeList attributes, Int32 startIndex, Int32 endIndex)
    {
      this.parent = parent;
      this.qualifiedName = name;
      this.isRoot = false;
      this.childNodes = childNodes;
      this.attributes = attributes;
      this.startIndex = startIndex;
      this.endIndex = endIndex;
      this.textContent = "";
    }
  
    public String GetPath ()
    {
      String result;
  
      result = this.qualifiedName.path;
      return result;
    }
  
    public String GetBaseUri ()
    {
      String result;
  
      result = this.qualifiedName.baseUri;
      return result;
    }
  
    public String Describe ()
    {
      String result;
  
      result = this.qualifiedName.namePrefix;
      return result;
    }
  
    /// <summary>
    /// Recurses to the top first, so the result lists ancestors from the root down, each
    /// contributing "/" followed by its own path, including the root's own contribution.
    /// </summary>
    public String GetFullPath ()
    {
      String result;
      String parentPath;
  
      parentPath = "";
      if (! (this.parent == null)) {
        parentPath = this.parent.GetFullPath ();
      }
      result = parentPath + "/" + this.GetPath ();
      return result;
    }
  
    public ElementNode GetParent ()
    {
      ElementNode result;
  
      result = this.parent;
      return result;
    }
  
    /// <summary>
    /// Returns the number of children counted by insertions.
    /// </summary>
    public Int32 GetRuntimeTag ()
    {
      Int32 result;
  
      result = this.childCount;
      return result;
    }
  
    public NodeList GetChildList ()
    {
      ElementNode child;
      NodeList result;
  
      // Built once from the sibling chain with capacity childCount and then reused until an
      // insertion clears it; every caller gets the same list object until then.
      if (this.childCache == null) {
        this.childCache = new NodeList (this.childCount);
        child = this.firstChild;
        while (child != null) {
          this.childCache.Add (child);
          child = child.next;
        }
      }
      result = this.childCache;
      return result;
    }
  
    public String FindNamespaceUri (String prefix)
    {
      Int32 index;
      NamespaceDeclaration2 declaration;
  
      index = 0;
      while (index < this.attributes.GetCount ()) {
        declaration = (NamespaceDeclaration2) this.attributes.GetItem (index);
        // A declaration matches when either its declared prefix or its uri equals the argument;
        // the first match in list order wins.
        if (declaration.GetDeclaredPrefix ().Equals (prefix) || declaration.GetUri ().Equals (prefix)) {
          return declaration.GetUri ();
        }
        index++;
      }
      // When nothing matches here, the parent is asked; past the root the empty string comes back,
      // which ResolvePath treats as an unresolved prefix.
      return this.parent != null ? this.parent.FindNamespaceUri (prefix) : "";
    }
  
    /// <summary>
    /// Resolves the current segment of step relative to this node, then advances step and recurses
    /// into the result with matchSelf false, so only the first segment can be tested against this
    /// node itself. With matchSelf true the node must pass the name and predicate checks, and the
    /// method returns this node or null. Any null ends the walk and is returned.
    /// </summary>
    public ElementNode ResolvePath (PathStep step, Boolean matchSelf)
    {
      ElementNode found = null;
      String name = step.GetCurrent ();
      Int32 start;
      Int32 end;
      String predicate;
      String uri;
      String attributeName;
      String attributeValue;
      Char quote;
      String offsetText;
  
      if (name.Equals (".")) {
        found = this;
      }
      else if (name.Equals ("..")) {
        found = this.parent;
      }
      else {
        start = 0;
        end = 0;
        predicate = "";
        // Splits "item[2]" into name "item" and predicate "2"; the predicate is the trimmed text
        // between the first '[' and the next ']'.
        if ((start = name.IndexOf ("[")) > -1) {
          end = name.IndexOf ("]", start);
          predicate = ByteUtils.Substring (name, start + 1, end).Trim ();
          name = ByteUtils.Substring (name, 0, start).Trim ();
        }
        // The prefix is replaced by its namespace uri plus a slash, so "p:item" with p bound to
        // "urn:x" becomes "urn:x/item", the same shape QualifiedName.BuildUri produces; an unbound
        // prefix ends resolution with null.
        if ((start = name.IndexOf (":")) != -1) {
          uri = this.FindNamespaceUri (ByteUtils.Substring (name, 0, start).Trim ());
          if (uri.Length == 0) {
            return null;
          }
          if (!uri.EndsWith ("/")) {
            uri += "/";
          }
          name = uri + ByteUtils.SubstringFrom (name, start + 1).Trim ();
        }
        // When testing this node itself, a non-empty name that this node does not match fails at
        // once.
        if (! (!matchSelf || name.Length <= 0 || this.MatchesNodeName (name))) {
          return null;
        }
        // Predicates are evaluated only when this node has children; otherwise found stays null
        // unless matchSelf later sets it to this node.
        if (predicate.Length > 0 && this.firstChild != null) {
          if (IsDigits (predicate)) {
            start = ParseDigits (predicate);
            // Positions are 1-based and may not exceed the total child count, counted over
            // children of every name.
            if (start < 1 || start > this.childCount) {
              return null;
            }
            if (! matchSelf) {
              if (name.Length == 0) {
                // With no name, [n] picks the nth child of any name from the cached list.
                found = (ElementNode) this.GetChildList ().GetItem (start - 1);
              }
              else {
                // Counts down over children matching the name: for "item[2]" over children a,
                // item, b, item the count reaches zero at the fourth child; when too few match,
                // the walk runs off the end and found is null.
                found = this.firstChild;
                while (found != null) {
                  if (found.MatchesNodeName (name)) {
                    start--;
                  }
                  if (start == 0) {
                    break;
                  }
                  found = found.next;
                }
              }
            }
            else if (start != 1) {
              return null;
            }
          }
          else {
            if (predicate.StartsWith ("@")) {
              attributeName = "";
              attributeValue = "";
              // Splits "@id=value" at the first '=' after the '@'; an '=' directly after '@' is
              // not taken as a separator, so the else branch keeps the whole remainder as the
              // name.
              if ((start = predicate.IndexOf ("=", 1)) > 1) {
                attributeName = ByteUtils.Substring (predicate, 1, start).Trim ();
                start = start + 1;
                end = predicate.Length - 1;
                // The last character decides the quote, and runs of it are skipped at both ends:
                // for @id="x" start moves from 4 to 5 and end from 6 to 5, leaving x.
                quote = predicate [end];
                if (quote == '"' || quote == '\'') {
                  while (start < end && predicate [start] == quote) {
                    start++;
                  }
                }
                quote = predicate [end];
                if (quote == '"' || quote == '\'') {
                  while (end >= start && predicate [end] == quote) {
                    end--;
                  }
                }
                attributeValue = ByteUtils.Substring (predicate, start, end + 1).Trim ();
              }
              else {
                // With no '=', only a name is given and attributeValue stays empty.
                attributeName = ByteUtils.SubstringFrom (predicate, 1).Trim ();
              }
              if (! matchSelf) {
                // The first child passing both the name test and HasAttribute wins; found is null
                // when none does.
                found = this.firstChild;
                while (found != null) {
                  if (found.MatchesNodeName (name) && found.HasAttribute (attributeName, attributeValue)) {
                    break;
                  }
                  found = found.next;
                }
              }
              else if (! this.HasAttribute (attributeName, attributeValue)) {
                return null;
              }
            }
            else if (predicate.StartsWith ("last()")) {
              end = 0;
              // An optional "-k" counts back from the last matching child: last() gives the last
              // one, last()-1 the one before it. An empty offset as in "last()-" passes IsDigits
              // and parses as 0, while any other non-digit offset yields null.
              if ((start = predicate.IndexOf ("-")) > -1) {
                offsetText = ByteUtils.SubstringFrom (predicate, start + 1).Trim ();
                if (IsDigits (offsetText)) {
                  end = ParseDigits (offsetText);
                }
                else {
                  return null;
                }
              }
              // Walks backwards from lastChild; an offset larger than the number of matches leaves
              // found null.
              found = this.lastChild;
              while (found != null) {
                if (found.MatchesNodeName (name)) {
                  if (end == 0) {
                    break;
                  }
                  end--;
                }
                found = found.previous;
              }
            }
            else {
              // Any other predicate form yields null.
              return null;
            }
          }
        }
        else {
          // With no predicate, the first child matching the name is chosen; an empty name or "*"
          // selects the first child.
          if (! matchSelf) {
            found = this.firstChild;
            while (found != null) {
              if (found.MatchesNodeName (name)) {
                break;
              }
              found = found.next;
            }
          }
        }
      }
      // Once the checks above have passed, matchSelf always yields this node.
      if (matchSelf) {
        found = this;
      }
      // MoveNext runs before the null test, so the step has advanced even when found is null.
      if (step.MoveNext () && found != null) {
        return found.ResolvePath (step, false);
      }
      return found;
    }
  
    public Boolean MatchesNodeName (String nodeName)
    {
      Boolean matches;
  
      // An empty name or "*" matches every node; other names go to QualifiedName.MatchesName.
      if (nodeName.Length == 0 || nodeName.Equals ("*")) {
        matches = true;
      }
      else {
        matches = this.qualifiedName.MatchesName (nodeName);
      }
      return matches;
    }
  
    /// <summary>
    /// An empty string also passes, since no character fails the test.
    /// </summary>
    private static Boolean IsDigits (String text)
    {
      Int32 index;
  
      index = 0;
      while (index < text.Length) {
        if (! Char.IsDigit (text [index])) {
          return false;
        }
        index++;
      }
      return true;
    }
  
    private static Int32 ParseDigits (String text)
    {
      Int32 result;
      Int32 index;
      Int32 number;
  
      number = 0;
      index = 0;
      while (index < text.Length) {
        // 48 is the character code of '0', so "42" gives 4 and then 4 * 10 + 2 = 42; callers check
        // the text with IsDigits first.
        number = number * 10 + text [index] - 48;
        index++;
      }
      result = number;
      return result;
    }
  
    /// <summary>
    /// Splits an optional "prefix:" off the name; when a prefix is given, only entries with that
    /// same prefix are considered. An entry matches when its name equals the remaining name and its
    /// GetNamespaceUri text equals attributeValue.
    /// </summary>
    public Boolean HasAttribute (String attributeName, String attributeValue)
    {
      String prefix;
      Int32 colon;
      Int32 index;
      AttributeNode attribute;
  
      prefix = "";
      if ((colon = attributeName.IndexOf (":")) >= 0) {
        prefix = ByteUtils.Substring (attributeName, 0, colon);
        attributeName = ByteUtils.SubstringFrom (attributeName, colon + 1);
      }
      index = 0;
      while (index < this.childNodes.GetCount ()) {
        attribute = (AttributeNode) this.childNodes.ItemAt (index);
        if (prefix.Length <= 0 || attribute.GetPrefix ().Equals (prefix)) {
          if (attribute.GetName ().Equals (attributeName) && attribute.GetNamespaceUri ().Equals (attributeValue)) {
            return true;
          }
        }
        index++;
      }
      return false;
    }
  
    /// <summary>
    /// The parent is set first, then the child goes after the current last child; on an empty list
    /// InsertAfter falls back to InsertFirst.
    /// </summary>
    public void AppendChild (ElementNode child)
    {
      child.parent = this;
      this.InsertAfter (this.lastChild, child);
    }
  
    private void InsertAfter (ElementNode anchor, ElementNode child)
    {
      // The count is raised before either branch, so it covers both the append and the InsertFirst
      // path.
      childCount++;
      ElementNode following;
  
      // An empty list or a null anchor sends the child to the front.
      if (! (this.firstChild != null && this.lastChild != null && anchor != null)) {
        this.InsertFirst (child);
      }
      else {
        following = anchor.next;
        anchor.next = child;
        child.previous = anchor;
        child.next = following;
        // lastChild moves to the new node only when the anchor was the last child.
        if (following == null) {
          this.lastChild = child;
        }
        this.childCache = null;
      }
    }
  
    private void InsertFirst (ElementNode child)
    {
      ElementNode first = this.firstChild;
      // In an empty list the child becomes both ends; otherwise it is linked in front of the
      // current first child.
      if (first == null) {
        this.firstChild = this.lastChild = child;
        child.next = child.previous = null;
      }
      else {
        child.next = this.firstChild;
        this.firstChild.previous = child;
        this.firstChild = child;
      }
      this.childCache = null;
    }
  
    public ElementNode FindChild (String nodeName)
    {
      ElementNode child = this.firstChild;
  
      while (child != null) {
        if (child.MatchesNodeName (nodeName)) {
          return child;
        }
        child = child.next;
      }
      return null;
    }
  
    /// <summary>
    /// Follows next links index times; a negative index returns the first child, and an index at or
    /// past the count returns null.
    /// </summary>
    public ElementNode GetChildAt (Int32 index)
    {
      ElementNode child = this.firstChild;
      ElementNode result;
  
      while (index-- > 0 && child != null) {
        child = child.next;
      }
      result = child;
      return result;
    }
  
    public String GetText ()
    {
      String result;
  
      result = this.textContent.ToString ();
      return result;
    }
  
    public void SetText (String text)
    {
      this.textContent = text;
    }
  
    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares parent, sibling and child links and the same
    /// NodeList objects with this node.
    /// </summary>
    public override Object Clone ()
    {
      Object copy;
  
      copy = this.MemberwiseClone ();
      return copy;
    }
  }
}
