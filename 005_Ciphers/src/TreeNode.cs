/*
 * Models a named tree whose nodes keep their children in a doubly linked list, and resolves
 * slash-separated and JSON-style paths against it. Each node uses the inherited Input as its
 * parent and Output as its last child, with links holding the first child, the previous sibling
 * and the child count, and nextSibling the forward link. AppendChild, InsertAt and RemoveChild
 * keep these links in step. FindByPath and FindByQuery consume one segment per level, recurse into
 * the matched child, and record the chosen position in arrayIndex when a predicate picks the
 * match. BuildPath and GetJsonPath later print that position for unnamed nodes.
 */
using System;
using System.Collections;
using MelmeTro.FeedOps;

namespace Ciphers
{
	internal sealed partial class TreeNode : CommandBase
	{
		/// <summary>
		/// Forward link in the parent's child list; null on the last child.
		/// </summary>
		private TreeNode nextSibling;

		internal TextBuilder TextBuffer;

		internal int Depth;

		internal int Position;

		internal int Ordinal;

		/// <summary>
		/// Printed in built paths for unnamed nodes. It is written only when an indexed or last()
		/// lookup selects this node, so it reflects the latest such lookup and is 0 otherwise.
		/// </summary>
		private int arrayIndex = 0;

		/// <summary>
		/// Holds the child count, the first child, the previous sibling and the value behind
		/// GetIndex; the last child is kept separately in Output.
		/// </summary>
		private ArchiveEntry.NodeLinks links;

		public TreeNode()
		{
			TextBuffer = new TextBuilder();
			links.ChildCount = 0;
			Prompt = "";
			arrayIndex = 0;
			links.Index = 0;
		}

		public TreeNode(TreeNode parent, int depth)
			: this(parent, "", depth)
		{}

		/// <summary>
		/// Stores the parent in Input but does not add this node to the parent's child list;
		/// AppendChild or InsertAt does that. Ordinal starts equal to depth.
		/// </summary>
		public TreeNode(TreeNode parent, string name, int depth)
		{
			TextBuffer = new TextBuilder();
			links.ChildCount = 0;
			Prompt = "";
			arrayIndex = 0;
			links.Index = 0;
			Prompt = name;
			Input = parent;
			Depth = depth;
			Ordinal = depth;
		}

		public int GetIndex()
		{
			int num = links.Index;
			return num;
		}

		/// <summary>
		/// The value is only stored; inserting or removing children does not update it.
		/// </summary>
		public void SetIndex(int index)
		{
			links.Index = index;
		}

		public string GetName()
		{
			string text = Prompt;
			return text;
		}

		public void SetName(string name)
		{
			Prompt = name;
		}

		/// <summary>
		/// Named nodes contribute their name; unnamed ones contribute a bracketed index taken from
		/// arrayIndex, such as "[3]".
		/// </summary>
		private string GetPathSegment()
		{
			object segment;
			if (AtomFeedWriter3.GetStringLength<string>(Prompt, 'ƽ', 449) > 0)
			{
				segment = Prompt;
			}
			else
			{
				segment = FeedSource.ConcatParts<object, object, object>("[", arrayIndex, "]", 'π', 914);
			}
			string result = segment as string;
			return result;
		}

		public string GetPath(bool json)
		{
			string result = json ? GetJsonPath() : BuildPath();
			return result;
		}

		/// <summary>
		/// Recurses up to the root, joining the parent path, "/" and this node's segment. A root
		/// therefore starts from an empty parent path, and root "a" with child "b" gives "/a/b".
		/// </summary>
		public string BuildPath()
		{
			object parentPath = "";
			if (Input != null)
			{
				parentPath = Input.BuildPath();
			}
			object path = Pbkdf2.JoinStrings<string, string, string>(parentPath as string, "/", GetPathSegment(), 'ň', 'ŀ');
			string result = path as string;
			return result;
		}

		/// <summary>
		/// A node named "json" becomes the "$" root marker, other named nodes become a quoted
		/// bracket member, and unnamed nodes become their bracketed arrayIndex.
		/// </summary>
		private string GetJsonSegment()
		{
			object segment;
			if (AtomFeedWriter3.GetStringLength<string>(Prompt, 'ź', 262) > 0)
			{
				if (ObjectStack.AreStringsEqual<string, string>(Prompt, "json", 126, 0))
				{
					segment = "$";
				}
				else
				{
					segment = Pbkdf2.JoinStrings<string, string, string>("['", Prompt, "']", 'Ɉ', 'ɀ');
				}
			}
			else
			{
				segment = string.Concat("[", arrayIndex, "]");
			}
			string result = segment as string;
			return result;
		}

		/// <summary>
		/// Segments are appended with no separator, so a root "json" with child "a" and an unnamed
		/// grandchild at arrayIndex 0 gives "$['a'][0]".
		/// </summary>
		public string GetJsonPath()
		{
			object parentPath = "";
			if (Input != null)
			{
				parentPath = Input.GetJsonPath();
			}
			object path = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(parentPath as string, GetJsonSegment(), 273, 362);
			string result = path as string;
			return result;
		}

		public int GetChildCount()
		{
			int num = links.ChildCount;
			return num;
		}

		public TreeNode GetFirstChild()
		{
			TreeNode result = links.FirstChild as TreeNode;
			return result;
		}

		/// <summary>
		/// Output doubles as the last-child pointer; InsertAfter, AddFirst and RemoveChild keep it
		/// current.
		/// </summary>
		public TreeNode GetLastChild()
		{
			TreeNode result = Output as TreeNode;
			return result;
		}

		public TreeNode GetNextSibling()
		{
			TreeNode result = nextSibling as TreeNode;
			return result;
		}

		public TreeNode GetPreviousSibling()
		{
			TreeNode result = links.Previous as TreeNode;
			return result;
		}

		public TreeNode GetParent()
		{
			TreeNode result = Input as TreeNode;
			return result;
		}

		public int GetSize()
		{
			return links.ChildCount;
		}

		/// <summary>
		/// Copies only the direct children. Each copy keeps its name, depth and text but has no
		/// parent, no siblings and no children of its own. The list is created with the current
		/// child count as its size.
		/// </summary>
		public ObjectList CloneTree()
		{
			ObjectList list = new ObjectList(links.ChildCount);
			for (TreeNode node = links.FirstChild as TreeNode; node != null; node = node.nextSibling)
			{
				TreeNode item = new TreeNode(null, node.Prompt, node.Depth);
				item.SetBufferedText(node.GetBufferedText());
				FinallyElement.AppendItem<object, ArrayList>(list, item, 443, 'Ǿ');
			}
			ObjectList result = list as ObjectList;
			return result;
		}

		/// <summary>
		/// The name argument is not used. The result is the parent's total child count, which
		/// includes this node, or 0 for a node without a parent.
		/// </summary>
		public int GetSiblingCount(string name)
		{
			int result;
			if (Input != null)
			{
				result = Input.links.ChildCount;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public TreeNode SelectNode(string path)
		{
			TreeNode result = SelectByPath(new PathSegments(path, "/"));
			return result;
		}

		public TreeNode SelectByPath(PathSegments path)
		{
			TreeNode result = FindByPath(path, false, false);
			return result;
		}

		public TreeNode SelectByPathOptional(PathSegments path, bool matchSelf)
		{
			TreeNode result = FindByPath(path, matchSelf, false);
			return result;
		}

		/// <summary>
		/// Reads one segment per call: "." keeps this node, ".." moves to the parent, and a segment
		/// like "item[2]" splits into name "item" and predicate "2". When matchSelf is set and this
		/// node's own name matches, this node replaces any child result. Any remaining segments are
		/// resolved from the result with matchSelf off.
		/// </summary>
		public TreeNode FindByPath(PathSegments path, bool matchSelf, bool oneBased)
		{
			TreeNode result = null;
			string text = path.Next();
			if (ObjectStack.AreStringsEqual<string, string>(text, ".", 999, 921))
			{
				result = this;
			}
			else if (ObjectStack.AreStringsEqual<string, string>(text, "..", 998, 920))
			{
				result = Input as TreeNode;
			}
			else
			{
				int num = 0;
				int num2 = 0;
				string text2 = "";
				if ((num = DotIndexFinder.FindChar<string>(text, '[', 705, 679)) > -1)
				{
					num2 = TextUtilities.IndexOfChar<string>(text, ']', num, 150, 186);
					text2 = ValidateTag.TrimText<string>(ByteConverter.Substring(text, num + 1, num2), 632, 'ț');
					text = ValidateTag.TrimText<string>(ByteConverter.Substring(text, 0, num), 763, 'ʘ');
				}
				// The predicate is used only when it is non-empty and there are children;
				// otherwise the lookup is a plain name search, which is skipped under matchSelf.
				if (AtomFeedWriter3.GetStringLength<string>(text2, '˓', 687) > 0 && links.FirstChild != null)
				{
					if (IsNumeric(text2))
					{
						num = ParseNumber(text2);
						// oneBased shifts the count by one, so "[1]" selects the second match.
						if (oneBased)
						{
							num++;
						}
						// The range check uses the total child count, not the number of name
						// matches. With five children but only two named "item", "item[3]" passes
						// here and the loop then ends with null.
						if (num < 1 || num > links.ChildCount)
						{
							return null;
						}
						// Counts down on each child matching the name, so "item[2]" returns the
						// second "item" child.
						if (!matchSelf)
						{
							for (result = links.FirstChild as TreeNode; result != null; result = result.nextSibling)
							{
								if (result.MatchesName(text))
								{
									num--;
								}
								if (num == 0)
								{
									break;
								}
							}
							if (result != null)
							{
								result.arrayIndex = ParseNumber(text2);
							}
						}
						else if (num != 1)
						{
							// With matchSelf only index 1 passes; whether this node is the result
							// is settled later by its own name.
							return null;
						}
					}
					else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(text2, "last()", 605, 556))
					{
						// "last()-N" counts back N matches from the end. With five children all
						// named "item", "item[last()-1]" skips the last child and returns the
						// fourth.
						num2 = 0;
						if ((num = DotIndexFinder.FindChar<string>(text2, '-', 142, 232)) > -1)
						{
							string text3 = ValidateTag.TrimText<string>(ByteConverter.SubstringFromIndex(text2, num + 1), 414, 'ǽ');
							if (!IsNumeric(text3))
							{
								return null;
							}
							num2 = ParseNumber(text3);
						}
						result = Output as TreeNode;
						// The recorded arrayIndex is the child count minus the offset, 5 - 1 = 4
						// above, regardless of how many children carry the name.
						int num3 = result.Input.links.ChildCount - num2;
						for (; result != null; result = result.links.Previous as TreeNode)
						{
							if (result.MatchesName(text))
							{
								if (num2 == 0)
								{
									break;
								}
								num2--;
							}
						}
						if (result != null)
						{
							result.arrayIndex = num3;
						}
					}
					else
					{
						// Any other predicate form makes the lookup fail.
						return null;
					}
				}
				else if (!matchSelf)
				{
					for (result = links.FirstChild as TreeNode; result != null; result = result.nextSibling)
					{
						if (result.MatchesName(text))
						{
							break;
						}
					}
				}
			}
			if (matchSelf && MatchesName(text))
			{
				result = this;
			}
			if (path.HasNext() && result != null)
			{
				return result.FindByPath(path, false, oneBased);
			}
			return result;
		}

		/// <summary>
		/// Zero-based variant of FindByPath for JSON-style queries, with no matchSelf option. "@"
		/// or "$" keeps this node and ".." fails the lookup. "[n]" selects the (n+1)th child with
		/// the name, so "[0]" is the first.
		/// </summary>
		public TreeNode FindByQuery(PathCursor query)
		{
			TreeNode result = null;
			string text = query.Next() as string;
			if (ObjectStack.AreStringsEqual<string, string>(text, "@", 936, 982) || ObjectStack.AreStringsEqual<string, string>(text, "$", 436, 458))
			{
				result = this;
			}
			else
			{
				if (ObjectStack.AreStringsEqual<string, string>(text, "..", 216, 166))
				{
					return null;
				}
				int num = 0;
				int num2 = 0;
				string text2 = "";
				if ((num = CatchKeyword.CompareText<string, string>(text, "[", 484, 464)) > -1)
				{
					num2 = SignedDataSequence.FindIndex<string, string>(text, "]", num, 'ɋ', 621);
					text2 = ValidateTag.TrimText<string>(ByteConverter.Substring(text, num + 1, num2), 170, 'É');
					text = ValidateTag.TrimText<string>(ByteConverter.Substring(text, 0, num), 816, '͓');
				}
				if (AtomFeedWriter3.GetStringLength<string>(text2, '$', 88) > 0 && links.FirstChild != null)
				{
					if (IsNumeric(text2))
					{
						num = ParseNumber(text2);
						// Valid indexes run from 0 to the child count minus 1.
						if (num < 0 || num >= links.ChildCount)
						{
							return null;
						}
						for (result = links.FirstChild as TreeNode; result != null; result = result.nextSibling)
						{
							if (result.MatchesName(text))
							{
								num--;
							}
							// The loop stops once the counter drops below zero, after the (n+1)th
							// name match. For "[1]" the counter goes 1 to 0 on the first match and
							// to -1 on the second.
							if (num < 0)
							{
								break;
							}
						}
						if (result != null)
						{
							result.arrayIndex = ParseNumber(text2);
						}
					}
					else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(text2, "last()", 455, 438))
					{
						num2 = 0;
						if ((num = CatchKeyword.CompareText<string, string>(text2, "-", 727, 739)) > -1)
						{
							string text3 = ValidateTag.TrimText<string>(ByteConverter.SubstringFromIndex(text2, num + 1), 56, '[');
							if (!IsNumeric(text3))
							{
								return null;
							}
							num2 = ParseNumber(text3);
						}
						result = Output as TreeNode;
						// As in FindByPath, the recorded position is the child count minus the
						// offset.
						int num3 = result.Input.links.ChildCount - num2;
						for (; result != null; result = result.links.Previous as TreeNode)
						{
							if (result.MatchesName(text))
							{
								if (num2 == 0)
								{
									break;
								}
								num2--;
							}
						}
						if (result != null)
						{
							result.arrayIndex = num3;
						}
					}
					else
					{
						return null;
					}
				}
				else
				{
					for (result = links.FirstChild as TreeNode; result != null; result = result.nextSibling)
					{
						if (result.MatchesName(text))
						{
							break;
						}
					}
				}
			}
			if (query.HasNext() && result != null)
			{
				return result.FindByQuery(query);
			}
			return result;
		}

		/// <summary>
		/// An empty name or "*" matches any node; other names are compared case-insensitively with
		/// the node name.
		/// </summary>
		public bool MatchesName(string name)
		{
			bool result;
			if (AtomFeedWriter3.GetStringLength<string>(name, 'ŵ', 265) == 0 || ObjectStack.AreStringsEqual<string, string>(name, "*", 1019, 901))
			{
				result = true;
			}
			else
			{
				result = ByteConverter.EqualsIgnoreCase(Prompt, name);
			}
			return result;
		}

		/// <summary>
		/// Returns false at the first non-digit character; a value with no characters passes.
		/// </summary>
		private static bool IsNumeric(string value)
		{
			for (int i = 0; i < AtomFeedWriter3.GetStringLength<string>(value, 'ƶ', 458); i++)
			{
				if (!ExtensionCollection.IsDigitChar(KeyParser.GetCharAt<string>(value, i, 561, 'ȷ'), 642, 733))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Builds the value digit by digit from character codes: "42" gives 0*10+4 = 4, then 4*10+2
		/// = 42. Callers check IsNumeric first.
		/// </summary>
		private static int ParseNumber(string value)
		{
			int num = 0;
			for (int i = 0; i < AtomFeedWriter3.GetStringLength<string>(value, '\u008F', 243); i++)
			{
				num = num * 10 + (KeyParser.GetCharAt<string>(value, i, 379, 'Ž') - 48);
			}
			return num;
		}

		/// <summary>
		/// Passing the current last child as the anchor appends at the end; with no children,
		/// InsertAfter falls back to AddFirst.
		/// </summary>
		public void AppendChild(TreeNode child)
		{
			child.Input = this;
			InsertAfter(Output as TreeNode, child);
		}

		private void InsertAfter(TreeNode after, TreeNode child)
		{
			TreeNode node = this;
			// The count is raised before linking, on both the append path and the prepend path.
			int num = node.links.ChildCount + 1;
			node.links.ChildCount = num;
			// A missing anchor or an empty list sends the child to the front.
			if (links.FirstChild == null || Output == null || after == null)
			{
				AddFirst(child);
				return;
			}
			TreeNode next = after.nextSibling;
			after.nextSibling = child;
			child.links.Previous = after;
			child.nextSibling = next;
			// The child becomes the new last child only when it was inserted after the old last
			// child.
			if (next == null)
			{
				Output = child;
			}
		}

		/// <summary>
		/// On an empty list the child becomes both first and last; otherwise it is prepended and
		/// the last child is unchanged.
		/// </summary>
		private void AddFirst(TreeNode child)
		{
			if (links.FirstChild == null)
			{
				Output = child;
				links.FirstChild = child;
				child.nextSibling = null;
				child.links.Previous = null;
			}
			else
			{
				child.nextSibling = links.FirstChild as TreeNode;
				child.links.Previous = null;
				TreeNode first = links.FirstChild as TreeNode;
				first.links.Previous = child;
				links.FirstChild = child;
			}
		}

		/// <summary>
		/// The path is resolved from this node. Removal happens only when the found node is a
		/// direct child, since RemoveChild checks the parent link.
		/// </summary>
		public void RemovePath(string path)
		{
			TreeNode node = SelectNode(path);
			if (node != null)
			{
				RemoveChild(node);
			}
		}

		public void RemoveChild(TreeNode child)
		{
			// Only acts on nodes whose parent link is this node, as AppendChild and InsertAt
			// set it.
			if ((object)child.Input != (object)this)
			{
				return;
			}
			TreeNode node = this;
			int num = node.links.ChildCount - 1;
			node.links.ChildCount = num;
			// Bridges the neighbours; the removed node keeps its own parent and sibling links.
			TreeNode previous = child.links.Previous as TreeNode;
			TreeNode next = child.nextSibling;
			if (previous == null)
			{
				links.FirstChild = next;
			}
			else
			{
				previous.nextSibling = next;
			}
			// Removing the last child moves Output back to its predecessor, or to null when the
			// list empties.
			if (next == null)
			{
				Output = previous;
				return;
			}
			next.links.Previous = previous;
		}

		public void RemoveAtIndex(int index)
		{
			TreeNode node = GetChildAt(index);
			if (node != null)
			{
				RemoveChild(node);
			}
		}

		public TreeNode FindChildByName(string name)
		{
			for (TreeNode node = links.FirstChild as TreeNode; node != null; node = node.nextSibling)
			{
				if (node.MatchesName(name))
				{
					return node;
				}
			}
			TreeNode result = null;
			return result;
		}

		/// <summary>
		/// Steps index times along sibling links. An index of 0 or below gives the first child, 2
		/// gives the third, and an index at or past the count gives null.
		/// </summary>
		public TreeNode GetChildAt(int index)
		{
			TreeNode node;
			for (node = links.FirstChild as TreeNode; index-- > 0 && node != null; node = node.nextSibling)
			{
			}
			TreeNode result = node;
			return result;
		}

		/// <summary>
		/// The child goes after the node at index - 1, so index 0 prepends. An index past the end
		/// yields no anchor, and InsertAfter then puts the child at the front.
		/// </summary>
		public void InsertAt(TreeNode child, int index)
		{
			child.Input = this;
			TreeNode after = index > 0 ? GetChildAt(index - 1) : null;
			InsertAfter(after, child);
		}

		public void AddAt(TreeNode child, int index)
		{
			InsertAt(child, index);
		}

		public string GetBufferedText()
		{
			string text = (string)MIRORELItemSorter.ConvertToString<object>(TextBuffer, 910, 913);
			return text;
		}

		/// <summary>
		/// Clears the buffer before appending, so the text replaces the previous contents instead
		/// of extending them.
		/// </summary>
		public void SetBufferedText(string text)
		{
			TextBuffer.SetLength(0);
			TextBuffer.AppendString(text);
		}

		/// <summary>
		/// MemberwiseClone copies fields shallowly, so the copy refers to the same parent, sibling
		/// and last-child nodes as the original.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
