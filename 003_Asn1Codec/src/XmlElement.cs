/*
 * Implements a tree node whose children form a doubly linked list: each node stores prev and next
 * sibling links, and the parent stores first and last child links, all in one RecordSet.Selection.
 * Inserts and removals update these links and childCount, and they clear ChildCache. GetChildNodes
 * rebuilds ChildCache lazily as an indexed list. ResolvePath walks an XPath-like expression one
 * step per call, using '.', '..', prefixed names and [n], [@name=value] and [last()-n] predicates.
 * It recurses from each found node while the expression reader has more steps. Names live in an
 * XmlName that several nodes may share; IsActive marks whether this node owns its copy, and
 * EnsureOwnName copies the name before any write.
 */
using System.Data;
using MelmeTro;
using System.IO;
using System.Data;
using System.Collections;
using MelmeTro;
using nsoftware.core;
using System.Windows.Forms;
using System.Xml;

namespace Asn1Codec {
	/// <summary>
	/// Node.
	/// </summary>
	internal sealed class XmlElement : ConnectionBase {
		// parent node.
		private XmlElement parent;
		// attribute nodes.
		internal EntryList Attributes;
		// namespace declaration nodes.
		internal EntryList NamespaceDeclarations;
		// child node list.
		internal EntryList ChildCache;

		/// <summary>
		/// Starts as "" in every constructor, so GetText never receives null from a constructed
		/// node.
		/// </summary>
		internal string Text; // raw text.
		internal int Ordinal; // attribute node num.
		/// <summary>
		/// Mark and Weight are not read or written by any code in this class.
		/// </summary>
		internal int Mark;
		internal int Rank; // child node num - all.
		internal int Weight;

		// number of child nodes.
		private int childCount;

		// node name.
		private XmlName nodeName;

		/// <summary>
		/// sibling and child links.
		/// </summary>
		private RecordSet.Selection links = new RecordSet.Selection();

		/// <summary>
		/// Owns a fresh XmlName, so IsActive is true and name setters can write to it directly.
		/// </summary>
		public XmlElement() {
			Attributes = new EntryList(); // attribute node object list.
			NamespaceDeclarations = new EntryList(); // namespace declaration object list.
			nodeName = new XmlName();
			links.IsActive = true;
			Text = "";
		}

		/// <summary>
		/// The arguments map onto XmlName in this order: uri becomes RawName, val becomes
		/// LocalName, name becomes Directory and prefix becomes Location. The attr list becomes
		/// NamespaceDeclarations and the child list becomes Attributes.
		/// </summary>
		public XmlElement(XmlElement parent, string name, string prefix, string uri, string val, EntryList attr, EntryList child, int attrnum, int chnum) {
			this.parent = parent; // pointer to parent node.
			nodeName = new XmlName(uri, val, name, prefix);
			links.IsActive = true;
			NamespaceDeclarations = attr; // namespace declaration object list.
			Attributes = child; // attribute node object list.
			Ordinal = attrnum; // attribute node num.
			Rank = chnum; // child node num. all.
			Text = "";
		}

		/// <summary>
		/// The XmlName passed in may be shared with other nodes, so IsActive starts false and the
		/// first name setter call copies it.
		/// </summary>
		internal XmlElement(XmlElement parent, XmlName el, EntryList attr, EntryList child, int attrnum, int chnum) {
			this.parent = parent;
			nodeName = el;
			links.IsActive = false;
			NamespaceDeclarations = attr; // namespace declaration object list.
			Attributes = child; // attribute node object list.
			Ordinal = attrnum; // attribute node num.
			Rank = chnum; // child node num. all.
			Text = "";
		}

		// Element name.
		public string GetLocation()  {return nodeName.Location;}

		// Prefix.
		public string GetOsMajor()  {return nodeName.Directory;}

		// Prefix set.
		public void SetDirectory(string vstrArg)  {EnsureOwnName().Directory = vstrArg;}

		// NamespaceURI.
		public string GetRawName()  {return nodeName.RawName;}

		// NamespaceURI set.
		public void SetRawName(string vstrArg)  {EnsureOwnName().SetRawName(vstrArg);}

		// Element full name.
		public string GetFullPath()  {return nodeName.GetFullPath();}

		// Local name.
		public string GetLocalName()  {return nodeName.LocalName;}

		// Local name set.
		public void SetLocalName(string vstrArg)  {EnsureOwnName().SetLocalName(vstrArg);}

		// path from root.
		public string GetPath() {
			string uri = "";
			if  (parent != null) uri = parent.GetPath();
			// Recurses up through every ancestor, so the path is built from the root's GetLocation
			// down to this node's.
			return MessageBuilder.M<string, string, string>(uri, "/", GetLocation(), 362, 'ċ');
		}

		// child count.
		public int CountChildren()  {return childCount;}

		// gets first child object.
		public XmlElement GetFirstChild()  {
			return (XmlElement)((object)links.Slot3);
		}

		// gets last child object.
		public XmlElement GetNetVersion()  {
			return (XmlElement)((object)links.Slot4);
		}

		// gets next sibling object.
		public XmlElement GetNextSibling()  {
			return (XmlElement)((object)links.Slot2);
		}

		// gets prev sibling object.
		public XmlElement GetPreviousSibling() {
			return (XmlElement)((object)links.Slot1);
		}

		// gets parent object.
		public XmlElement GetParent()  {return (XmlElement)(ConnectionBase)parent;}

		// copy on write.
		internal XmlName EnsureOwnName() {
			// Copies the name when IsActive is false, so no other node sharing the old XmlName
			// sees this node's change.
			if  ((nodeName != null && links.IsActive) == false) {
				nodeName = new XmlName(nodeName);
				links.IsActive = true;
			}
			return nodeName;
		}

		public void SetNames(string vstrArg1, string vstrArg2, string vstrArg3) {
			// Replaces the name with a new owned object; SetRawName inside the XmlName constructor
			// recomputes Location.
			nodeName = new XmlName(vstrArg1, vstrArg2, vstrArg3);
			links.IsActive = true;
		}

		// number of child nodes.
		public int GetChildCount() {
			return childCount;
		}

		// convert linked list to array by pointer.
		public EntryList GetChildNodes() {
			if (ChildCache == null) {
				// The list is sized to childCount and filled by following next-sibling links from
				// the first child. Any insert or unlink sets ChildCache back to null, so the next
				// call rebuilds it.
				ChildCache = new EntryList(childCount); // build on demand. 
				ConnectionBase a = links.Slot3;
				while (a != null) {
					DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(ChildCache, (XmlElement)a, 'ǋ', 475);
					a = ((XmlElement)a).links.Slot2;
				}
			}
			return ChildCache;
		}

		// for XPath

		// child count of the parent.
		public int GetParentChildCount(string vstrArg)  {
			if  (parent != null) return parent.childCount;
			else return 0;
		}

		// attribute value lookup, inherited from ancestors.
		public string GetAttributeValue(string name)  {
			int i=0;
			XmlAttribute attr;
			while (i<Attributes.ItemCount())  {
				attr = (XmlAttribute)Attributes.GetItemAt(i);
				// Matches the name against either of the attribute's two strings and returns the
				// GetOsMajor value. If nothing matches here, the search moves to the parent, and
				// it returns "" at the root.
				if  ((XmlName.AreEqual<string, string>(attr.GetTag(),name,1012,899) == true) || (XmlName.AreEqual<string, string>(attr.GetOsMajor(),name,955,972) == true)) return attr.GetOsMajor();
				i++;
			}
			if  (parent != null) return parent.GetAttributeValue(name);
			else return "";
		}

		// for URI Path.
		public XmlElement SelectElement(string vstrArg)  {return (XmlElement)((object)SelectPath(new LineReader2(vstrArg, "/")));}

		// for XPath.
		public XmlElement SelectPath(LineReader2 vstrArg)  {return (XmlElement)((object)ResolvePath(vstrArg, false));}

		// gets node by Xpath.
		/// null if not found, or error.
		public XmlElement ResolvePath(LineReader2 pstrExpr, bool fstrTokenProc) {
			// With fstrTokenProc false, the method searches this node's children for the current
			// step. With it true, it only checks that this node matches the step, and the result
			// is this node.
			object fnode = null;
			string expr = (string)pstrExpr.P();

			// . current node.
			if (XmlName.AreEqual<string, string>(expr, ".", 935, 976)) fnode = this;
			// .. parent node.
			else if (XmlName.AreEqual<string, string>(expr, "..", 750, 665)) fnode = parent;
			else {
				int lGblTermPos = 0;
				int lLclTermPos = 0;
				string predtxt = "";

				// A bracketed predicate is split off: "item[2]" leaves expr "item" and predtxt
				// "2".
				if ((lGblTermPos = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(expr, "[", 723, '˸')) > -1)	{
					lLclTermPos = ArticleInfo.FindIndex<string, string>(expr, "]", lGblTermPos, '̄', 'ʹ');
					predtxt = nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringRange(expr, lGblTermPos + 1, lLclTermPos), 'ű', 344);
					expr = nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringRange(expr, 0, lGblTermPos), '̍', 804);
				}

				// prefix:name
				if ((lGblTermPos = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(expr, ":", 958, 'Ε')) != -1)	{
					// The prefix before ':' is looked up as an attribute value through the
					// ancestors. An empty result makes the whole lookup return null; otherwise the
					// value, joined with a trailing "/", replaces the prefix so MatchesName can
					// compare against GetFullPath.
					string afname = GetAttributeValue(nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringRange(expr, 0, lGblTermPos), '̟', 822));
					if (StringLengthHelper.J<string>(afname, 515, 544) == 0) return null;
					else if (Poly1305Mac.EndsWithText<string, string>(afname, "/", '̠', '̈') == false) // "/" in name string
						afname = AtomFeed.ConcatValues<string, string>(afname, "/", 700, 645);
					expr = AtomFeed.ConcatValues<string, string>(afname, nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(expr, lGblTermPos + 1), '\u0017', 62), 492, 469);
				}

				if  ((fstrTokenProc == true) && (StringLengthHelper.J<string>(expr, 951, 916) > 0) && (MatchesName(expr) == false)) return null;
				// Predicates are only applied when there is at least one child. With no children,
				// control falls to the plain search below, which finds nothing.
				if (StringLengthHelper.J<string>(predtxt, 156, 191) > 0 && links.Slot3 != null) {
					// position predicate.
					if (IsDigits(predtxt) == true) {
						lGblTermPos = ParseDigits(predtxt);
						// The range check uses childCount, which counts all children, even when
						// only children with a matching name are counted below.
						if ((lGblTermPos < 1) || (lGblTermPos > childCount)) return null;
						if (fstrTokenProc == false) {
							if (StringLengthHelper.J<string>(expr, 687, 652) == 0) fnode = (XmlElement)(GetChildNodes().GetItemAt((int)(lGblTermPos - 1)));
							else {
								// Counts down on each matching child. For "item[2]" the walk stops
								// at the second child named item, and it ends at null if there are
								// fewer matches.
								fnode = links.Slot3;  // first child
								while (fnode != null) {
									if  (((XmlElement)fnode).MatchesName(expr) == true) lGblTermPos -= 1;
									if (lGblTermPos == 0) break;
									fnode = ((XmlElement)fnode).links.Slot2;
								}
							}
						}
						else if (lGblTermPos != 1) return null;
					}
					// attribute predicate, ex:node[@id=144]
					else if (TripleDesHelper.MatchStrings<string, string>(predtxt, "@", 156, 175) == true) {
						string av1 = "",av2 = "";
						// For "@id='5'", av1 is "id". Quotes are trimmed only when the last
						// character is a quote; then matching quote characters are skipped at both
						// ends, leaving av2 "5". Without "=", av1 is the whole name after '@' and
						// av2 stays "".
						if ((lGblTermPos = ArticleInfo.FindIndex<string, string>(predtxt, "=", 1, '̹', '͉')) > 1) {
							av1 = nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringRange(predtxt, 1, lGblTermPos), 'ƌ', 421);
							lGblTermPos++;
							lLclTermPos = StringLengthHelper.J<string>(predtxt, 613, 582) - 1;
							char chr = CryptoHelpers.GetCharAt<string>(predtxt, lLclTermPos, 516, 559);
							if (chr == '"' || chr == '\'') { // trim quotation marks
								while (CryptoHelpers.GetCharAt<string>(predtxt, lGblTermPos, 982, 1021) == chr) lGblTermPos++;
							}
							chr = CryptoHelpers.GetCharAt<string>(predtxt, lLclTermPos, 567, 540);
							if (chr == '"' || chr == '\'') {
								while (CryptoHelpers.GetCharAt<string>(predtxt, lLclTermPos, 809, 770) == chr) lLclTermPos--;
							}
							av2 = nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringRange(predtxt, lGblTermPos, lLclTermPos + 1), 'Û', 242);
						}
						else av1 = nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(predtxt, 1), 'ɴ', 605);
						if (fstrTokenProc == false) {
							fnode = links.Slot3;
							while (fnode != null) {
								if  (((XmlElement)fnode).MatchesName((string)expr) == true
									&& ((XmlElement)fnode).HasNamespaceDeclaration(av1, av2)) break;
								fnode = ((XmlElement)fnode).links.Slot2;
							}
						}
						else if (HasNamespaceDeclaration(av1, av2) == false) return null;
					}
					else if (TripleDesHelper.MatchStrings<string, string>(predtxt, "last()", 208, 227) == true) {
						lLclTermPos = 0;
						// "last()-1" sets the offset to 1; a non-digit offset makes the lookup
						// return null.
						if ((lGblTermPos = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(predtxt, "-", 766, '˕')) > -1) {
							string ost = nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(predtxt, lGblTermPos + 1), 'ȋ', 546);
							if  (IsDigits(ost) == true)  lLclTermPos = ParseDigits(ost);
							else return null;
						}
						// Walks backward from the last child and skips lLclTermPos matching
						// children, so offset 0 gives the last match.
						fnode = links.Slot4;
						while (fnode != null) {
							if  (((XmlElement)fnode).MatchesName(expr) == true) {
								if (lLclTermPos == 0) break;
								lLclTermPos--;
							}
							fnode = ((XmlElement)fnode).links.Slot1;
						}
					}
					else return null;
				}
				else {
					if (fstrTokenProc == false) {
						fnode = links.Slot3;
						while (fnode !=null) {
							if (((XmlElement)fnode).MatchesName((string)expr) == true) break;
							fnode = ((XmlElement)fnode).links.Slot2;
						}
					}
				}
			}
			if (fstrTokenProc == true) fnode = this;
			// When the reader has more steps and a node was found, resolution continues from that
			// node in search mode; a null node stops the walk and returns null.
			if ((pstrExpr.O() == true) && (fnode != null)) return((XmlElement)((object)((XmlElement)fnode).ResolvePath(pstrExpr, false)));
			else return((XmlElement)fnode);
		}

		// match name
		public bool MatchesName(string fstrArg) {
			// An empty step or "*" matches any node, which lets "item[2]"-style predicates apply
			// with no name filter.
			if (StringLengthHelper.J<string>(fstrArg, 992, 963) == 0 || XmlName.AreEqual<string, string>(fstrArg, "*", 26, 109) == true) return true;
			return nodeName.Matches(fstrArg);
		}

		/// support predicates
		// all digits?
		private
		static bool IsDigits(string vstrArg) {
			// An empty string counts as all digits, and ParseDigits then returns 0, which the
			// position check rejects.
			int sl = 0;
			while (sl < StringLengthHelper.J<string>(vstrArg, 339, 368))
				if (CharClassifier.j(CryptoHelpers.GetCharAt<string>(vstrArg, sl, 969, 994), 'ĺ', 333) == false) return false;
				else sl++;
			return true;
		}

		// convert digits to integer.
		private static int ParseDigits(string vstrArg) {
			int s = 0;
			int sl = 0;
			while (sl < StringLengthHelper.J<string>(vstrArg, 257, 290)) {
				// Subtracts '0' (48) from each character: "42" gives 4 and then 4*10+2 = 42. No
				// overflow check is made, so a very long digit run wraps around.
				s = s * 10 + (CryptoHelpers.GetCharAt<string>(vstrArg, sl, 446, 405) - 48);
				sl++;
			}
			return s;
		}

		// namespace declaration name & value match, with optional prefix.
		public bool HasNamespaceDeclaration(string vstrArg1, string vstrArg2) {
			string afx = "";
			// "p:name" splits into the prefix "p" and the name "name". With no ':', the prefix
			// stays "" and any prefix is accepted.
			int gf = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(vstrArg1, ":", 476, 'Ƿ');
			int ab;
			ConnectionBase offs; // pointer
			if (gf >= 0) {
				afx = PemEncodingHelper.SubstringRange(vstrArg1, 0, gf);
				vstrArg1 = PemEncodingHelper.SubstringFrom(vstrArg1, gf + 1);
			}
			ab = 0;
			while (ab < NamespaceDeclarations.ItemCount())   {
				offs = (QualifiedName)NamespaceDeclarations.GetItem((int)ab);
				if (StringLengthHelper.J<string>(afx, 128, 163) <= 0 || XmlName.AreEqual<string, string>(((QualifiedName)offs).GetPrefix(), afx, 359, 272) == true) {
					// Both the local name and the value must be exactly equal for a declaration to
					// count.
					if (XmlName.AreEqual<string, string>(((QualifiedName)offs).GetLocalName(), vstrArg1, 982, 929) == true && XmlName.AreEqual<string, string>(((QualifiedName)offs).GetValue(), vstrArg2, 14, 121) == true)
						return true;
				}
				ab += 1;
			}
			return false;
		}

		// append child node.
		public void AppendChild(XmlElement vnw) {
			vnw.parent = this; // parent update
			// Inserting after the current last child keeps document order. An empty list goes
			// through InsertFirst, which sets both the first and last links.
			InsertAfter(links.Slot4, vnw);
		}

		// insert the new value after offset.
		private void InsertAfter(XmlElement offs, XmlElement vnw) {
			// childCount is incremented here for both branches, including the InsertFirst path,
			// which does not count by itself.
			childCount++;
			object fin;
			// A null offset, or an empty list, sends the new node to the front instead of after a
			// sibling.
			if  (links.Slot3 == null || links.Slot4 == null || offs == null) this.InsertFirst(vnw);
			else {
				fin = offs.links.Slot2;
				offs.links.Slot2 = vnw;
				vnw.links.Slot1 = offs;
				vnw.links.Slot2 = (XmlElement)fin;
				if  (fin == null) links.Slot4 = vnw; // Append mode maintains tail pointer.
			}
			ChildCache = null;
		}

		// insert as first child.
		private void InsertFirst(XmlElement vnw) {
			object vnoi = links.Slot3;
			if  (vnoi == null) {
				// The only child is both first and last, with no sibling links.
				links.Slot4 = links.Slot3 = vnw; // first child.
				vnw.links.Slot2 = vnw.links.Slot1 = null;
			}
			else {
				vnw.links.Slot2 = links.Slot3; // first child.
				// The old first child now points back to the new node, so backward walks from the
				// last child still reach it.
				links.Slot3.links.Slot1 = vnw;
				links.Slot3 = vnw; // first child.
			}
			ChildCache = null;
		}

		// delete the child node matched by path.
		public void RemoveByPath(string fstrArg) {
			ConnectionBase offs = SelectElement(fstrArg); // pointer.
			if ((XmlElement)offs != null) Unlink((XmlElement)offs);
		}

		// deletes child node by pointer argument
		public void Unlink(XmlElement offs) {
			object xl, xn;
			// Nodes whose parent is not this node are ignored, so childCount and the links stay
			// unchanged.
			if  (offs.parent != this) return;
			childCount--;
			xl = offs.links.Slot1;
			xn = offs.links.Slot2;
			// A null prev link means offs was first, so the first-child link moves to its next
			// sibling; the last-child link is fixed the same way below.
			if  (xl == null) links.Slot3 = (XmlElement)xn; // first
			else ((XmlElement)xl).links.Slot2 = (XmlElement)xn;
			if  (xn == null) links.Slot4 = (XmlElement)xl; //last
			else ((XmlElement)xn).links.Slot1 = (XmlElement)xl;
			ChildCache = null;
		}

		// deletes by 0 based index
		public void RemoveAt(int vintArg) {
			ConnectionBase a = GetSiblingAt(vintArg);
			if ((XmlElement)a != null) Unlink((XmlElement)a);
			// The cache is cleared even when the index found no node.
			ChildCache = null;
		}

		// first child matching the name.
		public XmlElement FindFirstChild(string vstrArg) {
			ConnectionBase offs = links.Slot3;
			// search from first child all over the child list
			while (offs != null) {
				if (((XmlElement)offs).MatchesName(vstrArg) == true) return (XmlElement)offs;
				offs = ((XmlElement)offs).links.Slot2;
			}
			return null; // not found
		}

		// 0 based index node.
		public XmlElement GetSiblingAt(int vidx) {
			ConnectionBase offs = links.Slot3;
			// search from first child all over the child list
			while (vidx-- > 0 && offs != null) {
				// An index past the end gives null.
				offs = ((XmlElement)offs).links.Slot2;
			}
			return (XmlElement)offs;
		}

		// insert after the child at 0 based index.
		public void InsertAtIndex(XmlElement vnw, int vidx) {
			ConnectionBase offs = GetSiblingAt(vidx);
			// The new node goes after the child at vidx. An index past the end yields null, and
			// InsertAfter then places the node first.
			InsertAfter((XmlElement)offs, vnw);
		}
		public void InsertNodeAt(XmlElement vnw, int vidx)  {
			InsertAtIndex(vnw, vidx);
		}

		// returns the raw string
		public string GetText() {
			return (string)(PrimaryChannel.ConvertToString<object>(Text, 781, '͆'));
		}

		// set raw text
		public void SetText(string aF) {
			Text = aF;
		}

		// created by memberwise, with links of its own.
		public override object Clone() {
			// The copy shares parent, the attribute lists, ChildCache and the name with the
			// original, but it gets its own Selection holding the same link values. Later link
			// changes on either node do not affect the other's Selection.
			XmlElement copy = (XmlElement)MemberwiseClone();
			copy.links = new RecordSet.Selection();
			copy.links.Slot1 = links.Slot1;
			copy.links.Slot2 = links.Slot2;
			copy.links.Slot3 = links.Slot3;
			copy.links.Slot4 = links.Slot4;
			copy.links.IsActive = links.IsActive;
			return copy;
		}

		internal static string FormatValue<T0>(ref ushort value, T0 format, short key1, int key2) where T0: class {
			// The format argument is cast to string and passed to ushort.ToString; the two key
			// parameters do not affect the result.
			return value.ToString((string)(object)format);
		}
	}
}
