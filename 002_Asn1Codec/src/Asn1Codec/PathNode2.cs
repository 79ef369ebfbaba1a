/*
 * Builds a tree of named nodes and resolves slash-separated paths against it. Children form a
 * doubly linked list: the inherited Encoder field holds the first child, lastChild the last, each
 * child's nextSibling box and previousSibling field the links, and the inherited PaddingLength
 * counts them. Each node's XmlName may be shared with other nodes until EnsureOwnData copies it on
 * first write. SelectNode splits a path on '/' and ResolvePath consumes one token per level,
 * recursing into the matched child, with optional bracket qualifiers for position, attribute or
 * last().
 */
using System;

namespace Asn1Codec
{
		internal sealed partial class PathNode2 : ProtocolBase
		{
			private PathNode2 parent;
			private PathNode2 previousSibling;
			private PathNode2 lastChild;
			internal ObjectStack2 attributes;
			internal ObjectStack2 conditions;
			internal ObjectStack2 nodeList;
			internal TextBuilder textBuffer;
			internal int depth;
			internal int index;
			internal int ordinal;
			internal int cachedValue;
			internal int flags;
			/// <summary>
			/// Set to true once nodeBase belongs to this node alone, and false while it may be
			/// shared with whoever passed it in.
			/// </summary>
			private bool m_expand;
			private XmlName nodeBase;
			internal object tag;
			internal XmlParser owner;
			/// <summary>
			/// The forward link sits in a box so Clone can give a copy its own box; a shared box
			/// would let relinking the copy change the original's next pointer too.
			/// </summary>
			internal sealed class Holder
			{
				internal PathNode2 Value;
			}

			private Holder nextSibling;

			public PathNode2()
			{
        nextSibling = new Holder();
        nodeList = new ObjectStack2();
        textBuffer = new TextBuilder(16);
        tag = null;
        owner = null;
        attributes = new ObjectStack2();
        conditions = new ObjectStack2();
				nodeBase = new XmlName();
				m_expand = true;
			}
	
			public PathNode2(PathNode2 parent, string type, string name, string qname, string uri, ObjectStack2 conditions, ObjectStack2 attributes, int depth, int ordinal, XmlParser owner, int flags)
			{
        nextSibling = new Holder();
        nodeList = new ObjectStack2();
        textBuffer = new TextBuilder(16);
        tag = null;
        this.owner = null;
				this.parent = parent;

				nodeBase = new XmlName(qname, uri, type, name);
				m_expand = true;

        this.conditions = conditions;

        this.attributes = attributes;
        this.depth = depth;
        this.ordinal = ordinal;
        this.owner = owner;
  				this.flags = flags;
			}
    
			/// <summary>
			/// Keeps the given XmlName without copying it, so m_expand starts false and the first
			/// setter call copies it through EnsureOwnData.
			/// </summary>
			internal PathNode2(PathNode2 parent, XmlName newnode, ObjectStack2 conditions, ObjectStack2 attributes, int depth, int ordinal, XmlParser owner, int flags)
			{
        nextSibling = new Holder();
        nodeList = new ObjectStack2();
        textBuffer = new TextBuilder(16);
        tag = null;
        this.owner = null;
				this.parent = parent;

				nodeBase = newnode;
				m_expand = false;
        this.conditions = conditions;
 
        this.attributes = attributes;
        this.depth = depth;
        this.ordinal = ordinal;
        this.flags = flags;
        this.owner = owner;
			}

			/// <summary>
			/// Walks the forward links from the first child, so it finds only direct children, not
			/// deeper descendants.
			/// </summary>
			public bool ContainsNode(PathNode2 metadataNode)
			{
				PathNode2 node = Encoder;
				while(node != null)
				{
					if(node == metadataNode)
						return(true);
					else
						node = node.nextSibling.Value;
				}
				return(false);
			}

			public string GetDotNetVersionLabel()
			{
				return nodeBase.QualifiedName;
			}

			public string GetText()
			{
        return nodeBase.NamespaceUri;
			}

			public void SetText(string value)
			{
				EnsureOwnData().NamespaceUri = value;
			}

			public string GetNamespaceUri()
			{
				return nodeBase.Prefix;
			}

			public void SetNamespace(string value)
			{
				EnsureOwnData().SetName(value);
			}

      public string GetPrefix()
      {
          return nodeBase.BuildPath();
      }

			public string GetNamespaceValue()
			{
        return nodeBase.LocalName;
			}

			public void SetLocalName(string name)
			{
				EnsureOwnData().SetLocalName(name);
			}

			/// <summary>
			/// Builds the path by recursing to the root, so a root named a with child b gives /a/b.
			/// </summary>
			public string GetPath()
			{
				string parentPath = "";
				if(parent != null)
				{
					parentPath = parent.GetPath();
				}
				return(parentPath + "/" + GetDotNetVersionLabel());
			}

      public int GetFrameworkName()
			{
        return PaddingLength;
			}

			public PathNode2 GetFirstChild()
			{
        return Encoder;
			}

			public PathNode2 GetLastChild()
			{
        return lastChild;
			}

			public PathNode2 GetNextSibling()
			{
        return nextSibling.Value; 
			}

			public PathNode2 GetPreviousSibling()
			{
                return previousSibling;
			}

			public PathNode2 GetParent()
			{
				return(parent);
			}

			public void SetParent(PathNode2 parent)
			{
				this.parent = parent;
			}

			/// <summary>
			/// Copy-on-write step: every setter goes through here so that a name shared with
			/// another node is copied before it is changed.
			/// </summary>
			internal XmlName EnsureOwnData()
			{
          if(nodeBase == null || !m_expand)
          {
            nodeBase = new XmlName(nodeBase);
            m_expand = true;
          }
		   	   return(nodeBase);
			}

			public void SetData(string type, string name, string qname)
			{
				nodeBase = new XmlName(type,name,qname);
				m_expand = true;
			}

			public int GetChildTotal()
			{	
        return PaddingLength;
			}

			/// <summary>
			/// Collects only the direct children, in forward order, with the list sized to the
			/// child count.
			/// </summary>
			public ObjectStack2 GetDescendants()
			{
        ObjectStack2 arrayList = new ObjectStack2(PaddingLength);
        PathNode2 node = Encoder;
        while(node != null)
        {
          arrayList.Add(node);
          node = node.nextSibling.Value;
        }
				return(arrayList);
			}

			public int GetSiblingCount(string name)
			{
			  return parent == null ? 0 : parent.PaddingLength;
			}

			/// <summary>
			/// Matches an attribute whose prefix or value equals attName and returns its value; if
			/// none matches, the search moves up to the parent, and at the root it gives an empty
			/// string.
			/// </summary>
			public string FindAttributeValue(string attName)
			{
				for(int ix=0;ix<attributes.GetCount();ix++)
				{
					NameValueAttribute attribute = (NameValueAttribute) attributes.ReadAt(ix);
					if((attribute.GetProductLabel() == attName) || attribute.GetValue() == attName)
					{
						return (attribute.GetValue());
					}
				}

				string attVal;
				attVal = (parent == null) ? "" : (parent.FindAttributeValue(attName));
				return(attVal);
			}

			public PathNode2 SelectNode(string name)
			{
				return Select(new Tokenizer(name,"/"));
			}

			public PathNode2 Select(Tokenizer strPath)
			{
				return ResolvePath(strPath, false);
			}

			/// <summary>
			/// Consumes one token per call. When matchSelf is true the token is tested against this
			/// node rather than its children, and this node becomes the result; remaining tokens
			/// are then resolved from the result's children.
			/// </summary>
			public PathNode2 ResolvePath(Tokenizer strPath, bool matchSelf)
			{
				PathNode2 retNode = null;
				string sNodeName = strPath.ReadToken();
				if(sNodeName == ".")
				{
					retNode = this;
				}
				else if(sNodeName == "..")
				{
					retNode = parent;
				}
				else
				{
					int nIndex1, nIndex2;
					nIndex1 = nIndex2 = 0;
					string sType = "";
					// A token such as item[2] splits into the name item and the qualifier 2
					// between the brackets.
					if((nIndex1 = sNodeName.IndexOf('[')) > -1)
					{
						nIndex2 = sNodeName.IndexOf(']', nIndex1);
						sType = ByteConverter.Substring(sNodeName, nIndex1+1, nIndex2).Trim();
						sNodeName = ByteConverter.Substring(sNodeName, 0, nIndex1).Trim();
					}
					// A prefix as in ns:item is resolved through FindAttributeValue up the parent
					// chain. If it yields an empty string the path fails, and otherwise the name
					// becomes that value joined to item with a single slash.
					if((nIndex1 = sNodeName.IndexOf(':')) != -1)
					{
						string sNamespace;
						sNamespace = FindAttributeValue(ByteConverter.Substring(sNodeName, 0, nIndex1).Trim());
						if (sNamespace.Length == 0)
						{
							return(null);
						}
						if (!sNamespace.EndsWith("/", StringComparison.Ordinal))
						{
							sNamespace = sNamespace + "/";
						}
            sNodeName = sNamespace + ByteConverter.SubstringFrom(sNodeName, nIndex1+1).Trim();
					}
					if(sNodeName.Length>0 && matchSelf && !(MatchesName(sNodeName)))
					{
						return(null);
					}
					if(sType.Length > 0 && Encoder != null)
					{
						// An empty qualifier counts as numeric, parses to 0 and fails the range
						// check below.
						if(IsNumeric(sType))
						{
							int position = ParseIndex(sType);
							// Positions are 1-based and bounded by the total child count, not by
							// the number of children with this name.
							if(position < 1 || position > PaddingLength)
							{
								return(null);
							}
							if(!matchSelf)
							{
								// Each child with the wanted name lowers position by one. For
								// item[2] the walk stops on the second item child, and if fewer
								// match it ends at null.
								retNode = Encoder;
								while(retNode != null)
								{
									if(retNode.MatchesName(sNodeName))
										position--;
									if(position == 0)
										break;
									retNode = retNode.nextSibling.Value;
								}
							}
							else if(position != 1)
							{
								return(null);
							}
						}
						else if(sType.StartsWith("@", StringComparison.Ordinal))
						{
							// For @id='x' the name is id and the value is x once the matching
							// quotes are stripped from both ends; for @id alone the value stays
							// empty, so only a condition with an empty value matches.
							string[] sAttribute = new string[2] {"", ""};
							if((nIndex1 = sType.IndexOf('=', 1)) > 1)
							{
								sAttribute[0] = ByteConverter.Substring(sType, 1, nIndex1).Trim();
								nIndex1++;
								nIndex2 = sType.Length - 1;
								char cQuote = sType[nIndex2];
								if(cQuote == '"' || cQuote == '\'')
								{
									while(sType[nIndex1] == cQuote) nIndex1++;
									while(sType[nIndex2] == cQuote) nIndex2--;
								}
								sAttribute[1] = ByteConverter.Substring(sType, nIndex1, nIndex2+1).Trim();
							}
							else
							{
								sAttribute[0] = ByteConverter.SubstringFrom(sType, 1).Trim();
							}
							if(!matchSelf)
							{
								retNode = Encoder;
								while(retNode != null)
								{
									if(retNode.MatchesName(sNodeName) && retNode.MatchesQualifier(sAttribute[0],sAttribute[1]))
									{
										break;
									}
									retNode = retNode.nextSibling.Value;
								}
							}
							else if(!MatchesQualifier(sAttribute[0],sAttribute[1]))
							{
								return(null);
							}
						}
						else if(sType.StartsWith("last()", StringComparison.Ordinal))
						{
							// For last()-1 the offset is 1, so the backward walk from lastChild
							// skips one matching child and returns the next one it finds.
							int offset = 0;
							if((nIndex1 = sType.IndexOf('-')) > -1)
							{
								string sIndex = ByteConverter.SubstringFrom(sType, nIndex1+1).Trim();
								if(IsNumeric(sIndex))
								{
									offset = ParseIndex(sIndex);
								}
								else
									return(null);
							}
							retNode = lastChild;
							while(retNode != null)
							{
								if(retNode.MatchesName(sNodeName))
								{
									if(offset == 0) 
									{
										break;
									}
									offset--;
								}
								retNode = retNode.previousSibling;
							}
						}
						else
						{
							// Any other qualifier makes the path fail.
							return(null);
						}
					}
					else if(!matchSelf)
					{
						// Without a qualifier the first child with a matching name is taken.
						retNode = Encoder;
						while(retNode != null)
						{
							if(retNode.MatchesName(sNodeName))
							{
								break;
							}

							retNode = retNode.nextSibling.Value;
						}
					}
				}
				if(matchSelf)
				{
					retNode = this;
				}
				if(strPath.HasMoreTokens() && retNode != null)
				{
					return(retNode.ResolvePath(strPath, false));
				}
				return(retNode);
			}

			public bool MatchesName(string name)
			{
				// An empty name matches any node, which lets an empty path token select the first
				// child.
				if(name.Length == 0 || name == "") return(true);
        return nodeBase.Matches(name);
			}

      private static bool IsNumeric(string name)
      {
        for(int idx = 0; idx< name.Length;idx++)
          if(!char.IsDigit(name[idx]))
            return(false);
        return (true);
      }
      /// <summary>
      /// Converts each digit through its character code, so "12" gives 1*10+2 = 12; callers check
      /// IsNumeric first.
      /// </summary>
      private static int ParseIndex(string name)
      {
        int val=0;

        for(int ix=0; ix<name.Length; ix++)
          val = val*10+ (((int) name[ix]) - 48);
        return(val);
      }

			/// <summary>
			/// A name such as p:k limits the search to condition entries whose
			/// GetOperatingSystemMajor equals p, then requires key k and value v to match exactly.
			/// </summary>
			public bool MatchesQualifier(string n,string v)
			{
        string prefix = "";
        int colon = n.IndexOf(':');
        if(colon >= 0)
				{
					prefix = ByteConverter.Substring(n, 0, colon);
					n = ByteConverter.SubstringFrom(n, colon + 1);
				}
				for(int ix=0;ix<conditions.GetCount();ix++)
				{
          SettingEntry entry = (SettingEntry) conditions.GetAt(ix);
          if(prefix.Length > 0 && entry.GetOperatingSystemMajor() != prefix)
            continue;
          if(entry.GetKey() == n && entry.GetValue() == v)
          {
            return(true);
          }
				}
				return(false);
			}

			/// <summary>
			/// The parent is set before linking; RemoveChild relies on it to accept the node later.
			/// </summary>
			public void AppendChild(PathNode2 child)
			{
				child.parent = this;
				InsertAfter(lastChild,child);
			}

			private void InsertAfter(PathNode2 position,PathNode2 newNode)
			{
        // A node recorded in nodeList by RemoveChild is not linked again.
        if(nodeList.IndexOf(newNode) != -1)
        {
          return;
        }

				// The count rises before linking, and both paths below always link the node.
				PaddingLength++;

				// With no children or no position the node goes to the front of the list.
				if(Encoder == null || lastChild == null || position == null)
				{
					InsertFirst(newNode);
				}
				else
				{
          PathNode2 nextChild = position.nextSibling.Value;
          position.nextSibling.Value = newNode;
          newNode.previousSibling = position;
          newNode.nextSibling.Value = nextChild;
          if(nextChild == null)
          {
            lastChild = newNode;
          }
          else
          {
            nextChild.previousSibling = newNode;
          }
				}
			}

			private void InsertFirst(PathNode2 newNode)
			{
				if(Encoder == null)
				{
          lastChild = newNode;
          Encoder = newNode;
          newNode.nextSibling.Value = null;
          newNode.previousSibling = null;
				}
				else
				{
          newNode.nextSibling.Value = Encoder;
          newNode.previousSibling = null;
          Encoder.previousSibling = newNode;
          Encoder = newNode;
				}			
			}

			public void RemoveByPath(string child)
			{
        PathNode2 node = SelectNode(child);
        if(node != null)
        {
          RemoveChild(node);
        }
			}

			public void RemoveChild(PathNode2 child)
			{
			  // Only nodes whose parent is this node are handled; others are ignored.
			  if(child.parent != this)
                {
                    return;
                }

				// A node that claims this parent but is not in the list is recorded in nodeList
				// instead of being unlinked.
				if(!ContainsNode(child))
				{
          nodeList.Add(child);
					return;
				}
				PaddingLength--;
				PathNode2 prevChild = child.previousSibling;
				PathNode2 nextChild = child.nextSibling.Value;
        // Removing the first child moves the head to the next one, and removing the last child
        // moves lastChild back, so an only child leaves both empty.
        if (prevChild == null)
        {
          Encoder = nextChild;
        }
        else
        {
          prevChild.nextSibling.Value = nextChild;
        }
        if (nextChild == null)
        {
          lastChild = prevChild;
        }
				else
				{
					nextChild.previousSibling = prevChild;
				}
			}

			public void RemoveAt(int childIndex)
			{
        PathNode2 node = GetChildAt(childIndex);
        if(node != null)
        {
          RemoveChild(node);
        }
			}
    
			public PathNode2 FindChild(string name)
			{
        for (PathNode2 node = Encoder; node != null; node = node.nextSibling.Value)
        {
          if (node.MatchesName(name))
            return node;
        }
        return null;
			}

			public PathNode2 GetChildAt(int position)
			{
        PathNode2 node = Encoder;
        // Positions count from 0; a position past the end gives null.
        while(position-- > 0 && node != null)
        {
          node = node.nextSibling.Value;
        }
        return node;
			}

			public void InsertAt(PathNode2 newNode, int position)
			{
				newNode.parent = this;
				// Position 0, or a position past the end, gives null here, so the node is inserted
				// at the front; otherwise it goes after the child at position - 1.
				PathNode2 curNode = position > 0 ? GetChildAt(position - 1) : null;
                InsertAfter(curNode, newNode);
			}

			public void InsertChildAt(PathNode2 newNode, int position)
			{
				InsertAt(newNode, position);
			}

			public string GetBufferedText()
			{
        return textBuffer.ToString();
			}

			public void SetBufferedText(string contextString)
			{
        // Replaces the buffered text rather than appending to it.
        textBuffer.SetLength(0);
        textBuffer.Append(contextString);
			}

			public override object Clone()
			{
				// The copy shares its parent, links, lists and name with the original; only the
				// forward-link box is new, so the copy starts with the same next sibling.
				PathNode2 copy = (PathNode2)MemberwiseClone();
				copy.nextSibling = new Holder();
				copy.nextSibling.Value = nextSibling.Value;
				return copy;
			}
    }
  }
