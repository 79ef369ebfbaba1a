/*
 * Filters the node callbacks of XmlDocumentWriter by matching open elements against a list of
 * namespace-aware resolvers. On each start element a KeyIndex holding the element's payload and
 * attributes is pushed onto elementState.Extras. Every NamespaceResolver in nodes is then updated
 * with that element and its parent. The first resolver that matches records its raw path in
 * matchedPath and marks the element active. IsSuppressed decides from namespaceMode and
 * matchedPath whether DispatchNode runs for a node, and the stack entry is popped on the matching
 * end element.
 */
using System.Collections;

namespace Asn1Codec
{
	internal class NamespaceXmlWriter : XmlDocumentWriter
	{
		/// <summary>
		/// Holds the raw path of the matching resolver; while its S() is positive no further
		/// element can become active (see MatchElement).
		/// </summary>
		private ByteBuffer2 matchedPath = null;

		/// <summary>
		/// Read by IsSuppressed: mode 0 passes nodes only while a match is recorded, mode 1 only
		/// outside a match, mode 2 passes all; Reset restores 0.
		/// </summary>
		private int namespaceMode = 0;

		/// <summary>
		/// Extras is the open-element stack, with the outermost element at index 0 and the
		/// innermost last.
		/// </summary>
		private DocumentProperties.ExtraState elementState = null;

		internal bool hasPendingNamespace;

		internal int depthCount;

		internal int nodeDepth;

		internal FormVariableList currentPrefix;

		internal FormVariableList currentNamespace;

		internal ByteBuffer2 prefixNames;

		internal ByteBuffer2 uriNames;

		internal bool isNamespaceOpen;

		internal bool isRootWritten;

		internal KeyInfoHandler lastNode;

		internal NamespaceList defaultNamespace;

		internal ExtensionChecks namespaceTable;

		internal bool hasDeclaration;

		internal ByteBuffer2 bufferText;

		internal bool isAttributeOpen;

		internal SignatureBuilder schemaInfo;

		internal ByteSource writerHelper;

		internal bool isEmptyElement;

		internal bool isWrittenFlag;

		internal FormVariableList pendingNamespace;

		public NamespaceXmlWriter(object fg, object qhj) : base(fg, qhj)
		{
			elementState = new DocumentProperties.ExtraState();
			elementState.Extras = new NamespaceList();
			nodes = new NamespaceList();
			matchedPath = new ByteBuffer2();
			try
			{
				Reset();
			}
			catch (PgpException ee)
			{
			}
		}

		/// <summary>
		/// Joins the raw paths of the resolvers in list order, putting a comma before a path once
		/// dqk's S() is positive, giving the comma-separated shape AddNamespaces accepts.
		/// </summary>
		public string GetOverwrite()
		{
			dqk.K();
			for (int i = 0; i < nodes.ItemCount(); i++)
			{
				NamespaceResolver resolver = (NamespaceResolver)nodes.GetItemAt(i);
				if (dqk.S() > 0)
				{
					dqk.O(",");
				}
				dqk.O(resolver.GetRawPath());
			}
			return dqk.Q() as string;
		}

		public string GetNamespaceText()
		{
			return matchedPath.Q() as string;
		}

		public int GetNamespaceMode()
		{
			int o = namespaceMode;
			return o;
		}

		/// <summary>
		/// Replaces the resolver list: the text is split by W on commas, nodes is cleared, and one
		/// resolved NamespaceResolver per piece is appended in input order.
		/// </summary>
		public void AddNamespaces(string fv)
		{
			FormVariableList qbA = new FormVariableList();
			W(fv, ",", qbA);
			HashWriter.ClearArrayList<ArrayList>(nodes, 350, 317);
			for (int i = 0; i < qbA.r(); i++)
			{
				NamespaceResolver resolver = new NamespaceResolver();
				resolver.Resolve(qbA.a(i));
				DavLockEntry.AddAndGetIndex<ArrayList, object>(nodes, resolver, 'a', 113);
			}
		}

		public void SetNamespaceMode(int qnq)
		{
			namespaceMode = qnq;
		}

		public int GetElementCount()
		{
			return elementState.Extras.ItemCount();
		}

		public string AppendValueText(string fv)
		{
			dqk.K();
			if (elementState.Extras.ItemCount() > 0)
			{
				KeyIndex element = PeekElement();
				element.TryLookupAlt(fv, dqk);
			}
			return dqk.Q() as string;
		}

		/// <summary>
		/// Walks the stack from the innermost element (qvn true) or from its parent (qvn false)
		/// toward the root and stops at the first element whose TryFindValue succeeds, so inner
		/// elements shadow outer ones; with no hit it returns what dqk holds after K().
		/// </summary>
		public string FindPrefix(string fv, bool qvn)
		{
			dqk.K();
			for (int num = (qvn ? (elementState.Extras.ItemCount() - 1) : (elementState.Extras.ItemCount() - 2)); num >= 0; num--)
			{
				KeyIndex element = (KeyIndex)elementState.Extras.GetItemAt(num);
				if (element.TryFindValue(fv, dqk))
				{
					return dqk.Q() as string;
				}
			}
			return dqk.Q() as string;
		}

		public string FindPrefixAt(string fv, int qvn)
		{
			dqk.K();
			for (int num = qvn; num >= 0; num--)
			{
				KeyIndex element = (KeyIndex)elementState.Extras.GetItemAt(num);
				if (element.TryFindValue(fv, dqk))
				{
					return dqk.Q() as string;
				}
			}
			return dqk.Q() as string;
		}

		/// <summary>
		/// Copies keys from every ancestor of the current element, nearest parent first and root
		/// last; the current element is skipped.
		/// </summary>
		public void ApplyNamespaces(FormVariableList bpd)
		{
			for (int num = elementState.Extras.ItemCount() - 2; num >= 0; num--)
			{
				KeyIndex element = (KeyIndex)elementState.Extras.GetItemAt(num);
				element.CopyKeys(bpd, true);
			}
		}

		public KeyIndex PeekElement()
		{
			return (elementState.Extras.ItemCount() == 0) ? null : ((KeyIndex)elementState.Extras.GetLast());
		}

		public KeyIndex GetElementAt(int qnq)
		{
			return (elementState.Extras.ItemCount() == 0) ? null : ((KeyIndex)elementState.Extras.GetItemAt(qnq));
		}

		public bool CheckNamespace(string fv, string fv2, string fv3)
		{
			ByteBuffer2 prefix = new ByteBuffer2();
			ByteBuffer2 uri = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			a(fv, name, uri);
			if (name.S() > 0)
			{
				prefix.i("");
				prefix.O(name.Q());
			}
			else
			{
				prefix.i("");
			}
			return uri.jj(fv2) && jj(FindPrefix(prefix.Q(), true), fv3);
		}

		public override void Reset()
		{
			base.Reset();
			namespaceMode = 0;
		}

		/// <summary>
		/// Fills parallel lists from cwb: bpd gets "prefix:localName", or only localName when the
		/// prefix is empty, and bpd2 gets the value at the same index.
		/// </summary>
		private void CollectAttributes(FormVariableList bpd, FormVariableList bpd2)
		{
			int num = cwb.ItemCount();
			for (int i = 0; i < num; i++)
			{
				ByteBuffer2 qbX = new ByteBuffer2();
				QualifiedName qualifiedName = (QualifiedName)cwb.GetItemAt(i);
				string prefix = qualifiedName.GetPrefix();
				string localName = qualifiedName.GetLocalName();
				string value = qualifiedName.GetValue();
				qbX.i(prefix);
				if (qbX.S() > 0)
				{
					qbX.O(":");
				}
				qbX.O(localName);
				bpd.j(qbX.Q());
				bpd2.j(value);
			}
		}

		private void LoadElement(KeyIndex qca, string fv)
		{
			FormVariableList qbA = new FormVariableList();
			FormVariableList qbA2 = new FormVariableList();
			qca.SetPayload(fv);
			CollectAttributes(qbA, qbA2);
			for (int i = 0; i < qbA.r(); i++)
			{
				string name = qbA.a(i);
				string value = qbA2.a(i);
				// Attributes accepted by jF against "xmlns" become entries, all others alternates.
				if (jF(name, "xmlns"))
				{
					qca.AddEntry(name, value);
				}
				else
				{
					qca.AddAlternate(name, value);
				}
			}
		}

		/// <summary>
		/// Every resolver is updated with the parent (null at the root) before any match check, so
		/// resolvers keep following the path even inside an already matched subtree.
		/// </summary>
		private bool MatchElement(KeyIndex qca)
		{
			for (int i = 0; i < nodes.ItemCount(); i++)
			{
				KeyIndex parent = ((elementState.Extras.ItemCount() < 2) ? null : ((KeyIndex)elementState.Extras.GetItemAt(elementState.Extras.ItemCount() - 2)));
				NamespaceResolver resolver = (NamespaceResolver)nodes.GetItemAt(i);
				resolver.Update(parent, qca);
			}
			if (matchedPath.S() > 0)
			{
				return false;
			}
			for (int i = 0; i < nodes.ItemCount(); i++)
			{
				NamespaceResolver resolver = (NamespaceResolver)nodes.GetItemAt(i);
				if (resolver.Matches(qca))
				{
					matchedPath.i(resolver.GetRawPath());
					return true;
				}
			}
			return false;
		}

		private bool IsSuppressed()
		{
			if (nodes.ItemCount() > 0)
			{
				switch (namespaceMode)
				{
				case 2:
					return false;
				case 1:
					return matchedPath.S() > 0;
				case 0:
					return matchedPath.S() == 0;
				}
			}
			return false;
		}

		/// <summary>
		/// Kind 1 pushes and matches before the suppression check, and kind 2 dispatches before
		/// matchedPath is handled and the entry popped, so a matched element's own start and end
		/// tags fall inside the match: in mode 0 both are written, in mode 1 both are dropped.
		/// </summary>
		protected internal override void WriteNode(int ew, string fv, string fv2, string fv3, string fv4)
		{
			if (ew == 1)
			{
				KeyIndex entry = new KeyIndex();
				DavLockEntry.AddAndGetIndex<ArrayList, object>(elementState.Extras, entry, '}', 109);
				KeyIndex element = PeekElement();
				LoadElement(element, fv3);
				if (MatchElement(element))
				{
					element.SetIsActive(true);
				}
				if (!IsSuppressed())
				{
					DispatchNode(ew, fv, fv2, fv3, fv4);
				}
			}
			else if (ew == 2)
			{
				if (!IsSuppressed())
				{
					DispatchNode(ew, fv, fv2, fv3, fv4);
				}
				KeyIndex element = PeekElement();
				if (element.GetIsActive())
				{
					matchedPath.K();
				}
				elementState.Extras.RemoveAtIndex(elementState.Extras.ItemCount() - 1);
			}
			else if (!IsSuppressed())
			{
				DispatchNode(ew, fv, fv2, fv3, fv4);
			}
		}
	}
}
