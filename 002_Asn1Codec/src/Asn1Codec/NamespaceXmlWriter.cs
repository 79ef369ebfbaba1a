/*
 * Filters and tracks XML parser events by keeping a stack of open elements, each holding its xmlns
 * attributes apart from its other attributes. Prefixes resolve by walking that stack from the
 * innermost element outward. A list of path selectors is tested on each start element, and the
 * first one that matches is remembered until its element closes. Mode then decides whether events
 * inside that matched subtree are dispatched to the base writer, so PushNamespaces and SetMode
 * should be called before parsing starts.
 */
namespace Asn1Codec
{
	using System.Collections;
	internal partial class NamespaceXmlWriter : XmlOutputWriter
	{
		internal int ElementCount;

		internal bool IsClosed3;

		internal bool HasContent2;

		internal bool IsEmpty;

		internal int Depth2;

		internal EntryList PrefixStack;

		internal StringList NamespaceBuffer;

		internal StringList PrefixBuffer;

		internal ByteBuffer3 Buffer3;

		internal bool IsNamespaced;

		internal bool IsPending;

		internal bool IsDeclared;

		internal ByteBuffer4 Writer2;

		internal SignatureGenerator Sink;

		/// <summary>
		/// Stack of NameMatchSet entries, one per open element, with the innermost (current)
		/// element last; pushed on event kind 1 and popped on kind 2.
		/// </summary>
		private EntryList elements = new EntryList();

		/// <summary>
		/// PathResolver selectors built by PushNamespaces; when empty, ShouldSkip never filters
		/// anything.
		/// </summary>
		private EntryList paths = new EntryList();

		/// <summary>
		/// Text of the selector whose element is open now; empty means no match is active, and
		/// nested matches are not started while it is set.
		/// </summary>
		private ByteBuffer3 matchedPath = new ByteBuffer3();

		public NamespaceXmlWriter() : this(null, new object())
		{
		}
		/// <summary>
		/// A failure in ResetDocument during construction is swallowed, leaving Mode at whatever
		/// the base constructor's own ResetDocument call set.
		/// </summary>
		public NamespaceXmlWriter(object owner, object context) : base(owner, context)
		{
			try
			{
				this.ResetDocument();
			}
			catch (OpmlException)
			{
			}
		}
		/// <summary>
		/// Rebuilds the selector list as one comma-joined string, the counterpart of
		/// PushNamespaces; a comma is added only once the buffer already holds text.
		/// </summary>
		public string JoinNames()
		{
			OutputBuffer.l();
			for (int index = 0; index < paths.GetCount(); index++)
			{
				PathResolver path = (PathResolver)paths.PeekItem(index);
				if (OutputBuffer.Q() > 0)
				{
					OutputBuffer.l(",");
				}
				OutputBuffer.l(path.GetPathText());
			}
			return OutputBuffer.o();
		}
		public string GetCurrentName2()
		{
			return matchedPath.o();
		}
		public int IsReady()
		{
			return base.Mode;
		}
		/// <summary>
		/// Replaces every selector: the comma-separated names are read into a list, the old
		/// selectors are cleared, and each name is parsed into its own PathResolver.
		/// </summary>
		public void PushNamespaces(string names)
		{
			StringList list = new StringList();
			ReadNodesFromXml(names, ",", list);
			TableInfoCollection.ClearList<ArrayList>(paths, 596, 627);
			for (int index = 0; index < list.v(); index++)
			{
				PathResolver path = new PathResolver();
				path.ParsePath(list.J(index));
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(paths, path, 644, '\u0292');
			}
		}
		public void SetMode(int mode)
		{
			base.Mode = mode;
		}
		public int GetPosition()
		{
			return elements.GetCount();
		}
		/// <summary>
		/// Only the current element's non-xmlns attributes are searched; with no open element,
		/// nothing is matched.
		/// </summary>
		public string IsKeyWrapUri(string name)
		{
			OutputBuffer.l();
			if (elements.GetCount() > 0)
			{
				NameMatchSet element = GetWriter();
				element.TryMatchSecondary(name, OutputBuffer);
			}
			return OutputBuffer.o();
		}
		/// <summary>
		/// With includeCurrent false, the search starts one level below the top, so a declaration
		/// on the current element is ignored; the innermost declaration wins, and an empty stack
		/// skips the loop.
		/// </summary>
		public string FindPrefix(string prefix, bool includeCurrent)
		{
			OutputBuffer.l();
			int start = includeCurrent ? elements.GetCount() - 1 : elements.GetCount() - 2;
			for (int index = start; index >= 0; index--)
			{
				NameMatchSet element = (NameMatchSet)elements.PeekItem(index);
				if (element.TryMatchPrimary(prefix, OutputBuffer))
				{
					return OutputBuffer.o();
				}
			}
			return OutputBuffer.o();
		}
		public string FindNamespaceAt(string prefix, int start)
		{
			OutputBuffer.l();
			for (int index = start; index >= 0; index--)
			{
				NameMatchSet element = (NameMatchSet)elements.PeekItem(index);
				if (element.TryMatchPrimary(prefix, OutputBuffer))
				{
					return OutputBuffer.o();
				}
			}
			return OutputBuffer.o();
		}
		/// <summary>
		/// Gathers xmlns values from every ancestor, from the parent down to the root, excluding
		/// the current element.
		/// </summary>
		public void ApplyNamespaces(StringList list)
		{
			for (int index = elements.GetCount() - 2; index >= 0; index--)
			{
				NameMatchSet element = (NameMatchSet)elements.PeekItem(index);
				element.CopyValuesTo(list, true);
			}
		}
		public NameMatchSet GetWriter()
		{
			if (elements.GetCount() == 0)
			{
				return null;
			}
			return (NameMatchSet)elements.GetLastItem();
		}
		public NameMatchSet PeekElement(int index)
		{
			if (elements.GetCount() == 0)
			{
				return null;
			}
			return (NameMatchSet)elements.PeekItem(index);
		}
		/// <summary>
		/// Splits name into prefix and local part, resolves the prefix against the stack including
		/// the current element, and requires both the local-name match and the namespace check to
		/// hold.
		/// </summary>
		public bool IsNamespaceDeclared(string name, string localName, string namespaceUri)
		{
			ByteBuffer3 prefixName = new ByteBuffer3();
			ByteBuffer3 local = new ByteBuffer3();
			ByteBuffer3 prefix = new ByteBuffer3();
			SplitPrefixedName(name, prefix, local);
			if (prefix.Q() > 0)
			{
				prefixName.x("");
				prefixName.l(prefix.o());
			}
			else
			{
				prefixName.x("");
			}
			return local.c(localName) && this.ContainsText(FindPrefix(prefixName.o(), true), namespaceUri);
		}
		public override void ResetDocument()
		{
			base.ResetDocument();
			base.Mode = 0;
		}
		/// <summary>
		/// Builds qualified attribute names: prefix "xs" with key "element" gives "xs:element",
		/// while an empty prefix gives just "element".
		/// </summary>
		private void CollectAttributes(StringList names, StringList values)
		{
			int count = ((XmlParser)this).attributeList.GetCount();
			for (int index = 0; index < count; index++)
			{
				ByteBuffer3 name = new ByteBuffer3();
				SettingEntry attribute = (SettingEntry)((XmlParser)this).attributeList.GetAt(index);
				string prefix = attribute.GetOperatingSystemMajor();
				string localName = attribute.GetKey();
				string value = attribute.GetValue();
				name.x(prefix);
				if (name.Q() > 0)
				{
					name.l(":");
				}
				name.l(localName);
				names.P(name.o());
				values.P(value);
			}
		}
		/// <summary>
		/// Attribute names accepted by the "xmlns" pattern become primary (namespace) entries that
		/// FindPrefix searches; all others become secondary entries used by IsKeyWrapUri.
		/// </summary>
		private void InitElement(NameMatchSet element, string text)
		{
			StringList names = new StringList();
			StringList values = new StringList();
			element.SetText(text);
			this.CollectAttributes(names, values);
			for (int index = 0; index < names.v(); index++)
			{
				string name = names.J(index);
				string value = values.J(index);
				if (MatchesPattern(name, "xmlns"))
				{
					element.AddPrimary(name, value);
				}
				else
				{
					element.AddSecondary(name, value);
				}
			}
		}
		/// <summary>
		/// Each selector first sees the new element together with its parent, so selectors keep
		/// their state even during an active match. Only when no match is active is the first
		/// matching selector recorded, and true marks the element as the one that started the
		/// match.
		/// </summary>
		private bool MatchPaths(NameMatchSet element)
		{
			for (int index = 0; index < paths.GetCount(); index++)
			{
				NameMatchSet parent = elements.GetCount() < 2 ? null : (NameMatchSet)elements.PeekItem(elements.GetCount() - 2);
				PathResolver path = (PathResolver)paths.PeekItem(index);
				path.UpdateNode(parent, element);
			}
			if (matchedPath.Q() > 0)
			{
				return false;
			}
			for (int index = 0; index < paths.GetCount(); index++)
			{
				PathResolver path = (PathResolver)paths.PeekItem(index);
				if (path.MatchNode(element))
				{
					matchedPath.x(path.GetPathText());
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Mode 2 passes everything, mode 1 drops events inside a matched subtree, and mode 0 (the
		/// ResetDocument default) drops events outside one.
		/// </summary>
		private bool ShouldSkip()
		{
			if (paths.GetCount() > 0)
			{
				switch (base.Mode)
				{
				case 2:
					return false;
				case 1:
					return matchedPath.Q() > 0;
				case 0:
					return matchedPath.Q() == 0;
				}
			}
			return false;
		}
		/// <summary>
		/// Start events push and classify the element before the skip check, so a matching start
		/// tag already counts as inside its match.
		/// </summary>
		protected internal override void WriteEvent(int kind, string position, string name, string text, string value)
		{
			if (kind == 1)
			{
				NameMatchSet added = new NameMatchSet();
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(elements, added, 338, '\u0144');
				NameMatchSet element = GetWriter();
				this.InitElement(element, text);
				if (this.MatchPaths(element))
				{
					element.SetIgnoreCase(true);
				}
				if (!ShouldSkip())
				{
					DispatchEvent(kind, position, name, text, value);
				}
			}
			else if (kind == 2)
			{
				// The end event is dispatched before the match is cleared, so in mode 0 the
				// matched element's closing tag is kept and in mode 1 it is dropped, mirroring its
				// start tag.
				if (!ShouldSkip())
				{
					DispatchEvent(kind, position, name, text, value);
				}
				NameMatchSet element = GetWriter();
				// Only the element that started the match carries the flag, so closing nested
				// elements leaves the match active.
				if (element.GetIgnoreCase())
				{
					matchedPath.l();
				}
				elements.RemoveAtIndex(elements.GetCount() - 1);
			}
			else
			{
				if (!ShouldSkip())
				{
					DispatchEvent(kind, position, name, text, value);
				}
			}
		}
		internal sealed class CallbackState
		{
			internal object state;
			internal System.Net.IPAddress address;
			internal int index;
			internal int length;
			internal int offset;
			internal bool completed;
			internal System.AsyncCallback callback;
			internal System.Threading.WaitCallback workCallback;
			internal CallbackState()
			{
			}
		}
	}
}
