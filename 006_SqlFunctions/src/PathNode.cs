/*
 * Represents one node of a parsed tree and resolves path expressions against it. Children form a
 * doubly linked list bounded by firstChild and lastChild, with a running childCount and a link
 * back to the parent. Navigate walks one-based slash-style steps and Select walks zero-based
 * bracket segments. Both recurse into the found node while more path remains, and both record a
 * predicate's index on the node they pick so that path strings can be rebuilt later.
 */
using System;
using System.Net.Sockets;
namespace SqlFunctions {
 sealed class PathNode : CloneableBase {
  private PathNode parent;
  private PathNode previous;
  private PathNode next;
  private PathNode firstChild;
  private PathNode lastChild;
  internal int position;
  internal int cursor;
  internal int originalPosition;
  internal SpecWriter builder = new SpecWriter();
  private int childCount = 0;
  private string name = "";
  private int index = 0;
  private int level = 0;
  public PathNode() { }
  public PathNode(PathNode owner, int start) : this(owner, "", start) { }
  public PathNode(PathNode owner, string nodeName, int start) {
   name = nodeName;
   parent = owner;
   position = start;
   originalPosition = start;
  }
  public int GetLevel() {
   return level;
  }
  public void SetLevel(int value) {
   level = value;
  }
  public string GetName() {
   return name;
  }
  public void SetName(string value) {
   name = value;
  }
  /// <summary>
  /// Unnamed nodes are shown by their recorded index, so GetSlashPath gives /json/store/[0] for an
  /// unnamed child at index 0.
  /// </summary>
  private string GetSlashSegment() {
   if (name.Length > 0) {
    return name;
   }
   return "[" + index + "]";
  }
  public string GetPath(bool json) {
   return json ? GetJsonPath() : GetSlashPath();
  }
  public string GetSlashPath() {
   string prefix = "";
   if (parent != null) {
    prefix = parent.GetSlashPath();
   }
   return prefix + "/" + GetSlashSegment();
  }
  /// <summary>
  /// A node named json becomes the $ root, so the same chain gives $['store'][0] from GetJsonPath.
  /// </summary>
  private string GetJsonSegment() {
   if (name.Length > 0) {
    if (name.Equals("json")) {
     return "$";
    }
    return "['" + name + "']";
   }
   return "[" + index + "]";
  }
  public string GetJsonPath() {
   string prefix = "";
   if (parent != null) {
    prefix = parent.GetJsonPath();
   }
   return prefix + GetJsonSegment();
  }
  public PathNode GetParent() {
   return parent;
  }
  /// <summary>
  /// Returns detached copies with no parent, carrying only name, position and value, so changes to
  /// them do not reach this tree.
  /// </summary>
  public NodeList GetChildren() {
   NodeList children = new NodeList(childCount);
   for (PathNode child = firstChild; child != null; child = child.next) {
    PathNode copy = new PathNode((PathNode)null, child.name, child.position);
    copy.SetValue(child.GetValue());
    children.Add((object)copy);
   }
   return children;
  }
  /// <summary>
  /// Handles ., .., plain names, name[n] and name[last()-k]. With matchSelf set, a numeric
  /// predicate may only be 1, and the node itself is returned when its name matches.
  /// </summary>
  public PathNode Navigate(PathStep step, bool matchSelf, bool zeroBased) {
   PathNode found = null;
   string segment = step.W();
   if (segment.Equals(".")) {
    found = this;
   } else if (segment.Equals("..")) {
    found = parent;
   } else {
    int open = 0;
    int close = 0;
    string predicate = "";
    if ((open = segment.IndexOf('[')) > -1) {
     close = segment.IndexOf(']', open);
     predicate = ByteUtils.B(segment, open + 1, close).Trim();
     segment = ByteUtils.B(segment, 0, open).Trim();
    }
    if (predicate.Length > 0 && firstChild != null) {
     if (IsNumber(predicate)) {
      int remaining = ParseNumber(predicate);
      // zeroBased shifts the predicate to the one-based count used below. The bound is checked
      // against all children, not just those with the matching name.
      if (zeroBased) {
       remaining++;
      }
      if (!(remaining >= 1 && remaining <= childCount)) {
       return null;
      }
      if (!matchSelf) {
       found = firstChild;
       // Counts down on each name match. For children a, b, a and the step a[2], the counter goes
       // 2, 1, 1, 0 and stops at the third child, whose index becomes 2.
       while (found != null) {
        if (found.MatchesName(segment)) {
         remaining--;
        }
        if (remaining == 0) {
         break;
        }
        found = found.next;
       }
       if (found != null) {
        found.index = ParseNumber(predicate);
       }
      } else if (remaining != 1) {
       return null;
      }
     } else if (predicate.StartsWith("last()")) {
      int offset = 0;
      int dash;
      if ((dash = predicate.IndexOf('-')) > -1) {
       string number = ByteUtils.V(predicate, dash + 1).Trim();
       if (IsNumber(number)) {
        offset = ParseNumber(number);
       } else {
        return null;
       }
      }
      // Walks back from the last child, skipping offset matches. For children a, a, a and
      // a[last()-1], it stops at the middle child and records index 3 - 1 = 2. An empty number
      // after the dash counts as 0.
      found = lastChild;
      int lastIndex = found.parent.childCount - offset;
      while (found != null) {
       if (found.MatchesName(segment)) {
        if (offset == 0) {
         break;
        }
        offset--;
       }
       found = found.previous;
      }
      if (found != null) {
       found.index = lastIndex;
      }
     } else {
      return null;
     }
    } else if (!matchSelf) {
     found = firstChild;
     while (found != null) {
      if (found.MatchesName(segment)) {
       break;
      }
      found = found.next;
     }
    }
   }
   if (matchSelf && MatchesName(segment)) {
    found = this;
   }
   // When step.S() is true, the same step is applied again from the found node with matchSelf off.
   if (step.S() && found != null) {
    return found.Navigate(step, false, zeroBased);
   }
   return found;
  }
  /// <summary>
  /// Zero-based counterpart of Navigate: @ and $ return this node, .. returns null, and a numeric
  /// predicate must lie between 0 and childCount - 1.
  /// </summary>
  public PathNode Select(XPathSegments segments) {
   PathNode found = null;
   string segment = segments.NextSegment();
   if (segment.Equals("@") || segment.Equals("$")) {
    found = this;
   } else {
    if (segment.Equals("..")) {
     return null;
    }
    int open = 0;
    int close = 0;
    string predicate = "";
    if ((open = segment.IndexOf("[")) > -1) {
     close = segment.IndexOf("]", open);
     predicate = ByteUtils.B(segment, open + 1, close).Trim();
     segment = ByteUtils.B(segment, 0, open).Trim();
    }
    if (predicate.Length > 0 && firstChild != null) {
     if (IsNumber(predicate)) {
      int remaining = ParseNumber(predicate);
      if (!(remaining >= 0 && remaining < childCount)) {
       return null;
      }
      found = firstChild;
      // The counter has to fall below zero. For children a, b, a, the segment a[1] runs 1, 0, 0,
      // -1 and picks the third child.
      while (found != null) {
       if (found.MatchesName(segment)) {
        remaining--;
       }
       if (remaining < 0) {
        break;
       }
       found = found.next;
      }
      if (found != null) {
       found.index = ParseNumber(predicate);
      }
     } else if (predicate.StartsWith("last()")) {
      int offset = 0;
      int dash;
      if ((dash = predicate.IndexOf("-")) > -1) {
       string number = ByteUtils.V(predicate, dash + 1).Trim();
       if (IsNumber(number)) {
        offset = ParseNumber(number);
       } else {
        return null;
       }
      }
      found = lastChild;
      // Same backward walk as in Navigate, but the recorded index is zero-based.
      int lastIndex = found.parent.childCount - offset - 1;
      while (found != null) {
       if (found.MatchesName(segment)) {
        if (offset == 0) {
         break;
        }
        offset--;
       }
       found = found.previous;
      }
      if (found != null) {
       found.index = lastIndex;
      }
     } else {
      return null;
     }
    } else {
     found = firstChild;
     while (found != null) {
      if (found.MatchesName(segment)) {
       break;
      }
      found = found.next;
     }
    }
   }
   if (segments.HasMore() && found != null) {
    return found.Select(segments);
   }
   return found;
  }
  public bool MatchesName(string pattern) {
   if (pattern.Length == 0 || pattern.Equals("*")) {
    return true;
   }
   return ByteUtils.S(name, pattern);
  }
  /// <summary>
  /// An empty string counts as a number, and ParseNumber returns 0 for it.
  /// </summary>
  private static bool IsNumber(string text) {
   for (int position = 0; position < text.Length; position++) {
    if (!char.IsDigit(text[position])) {
     return false;
    }
   }
   return true;
  }
  private static int ParseNumber(string text) {
   int result = 0;
   for (int position = 0; position < text.Length; position++) {
    result = result * 10 + (text[position] - '0');
   }
   return result;
  }
  public void AddChild(PathNode child) {
   child.parent = this;
   InsertAfter(lastChild, child);
  }
  /// <summary>
  /// Falls back to InsertFirst when the list is empty or no anchor is given. Otherwise it splices
  /// the node in after the anchor and moves lastChild when the anchor was the last child.
  /// </summary>
  private void InsertAfter(PathNode anchor, PathNode node) {
   childCount++;
   if (firstChild != null && lastChild != null && anchor != null) {
    PathNode following = anchor.next;
    anchor.next = node;
    node.previous = anchor;
    node.next = following;
    if (following == null) {
     lastChild = node;
    }
   } else {
    InsertFirst(node);
   }
  }
  private void InsertFirst(PathNode node) {
   if (firstChild == null) {
    firstChild = lastChild = node;
    node.next = null;
    node.previous = null;
   } else {
    node.next = firstChild;
    firstChild.previous = node;
    firstChild = node;
   }
  }
  public string GetValue() {
   return builder.P();
  }
  public void SetValue(string value) {
   builder.q(0);
   builder.wb(value);
  }
  /// <summary>
  /// MemberwiseClone makes a shallow copy, so the clone shares its parent, sibling and child links
  /// and the same builder.
  /// </summary>
  public override object Clone() {
   return MemberwiseClone();
  }
 }
}
