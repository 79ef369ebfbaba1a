using kwo170n;
using System;
using System.Collections;

namespace mirorel.data
{
	/// <summary>
	/// Turns elements and their values into position vectors.  Every distinct XPath gets
	/// a namespace key, and a value added for that XPath is stored at the key's index
	/// in the position vector of the current element.
	/// </summary>
	class XmlPositionWriter
	{

		#region Class Members

		protected internal static int DefaultMode = 0;
		protected internal static int DelimitedMode = 1;

		private char separator;					//separator character used in namespace keys
		private string delimiter;				//delimiter used to join repeated values in delimited mode

		private XmlPositionNode current;		//current element/node
		private nn<string, int> xpathKeys;		//xpath to namespace index
		private T<int> repeatIndices;			//namespace indices of the current repeat element
		private nn<string, string> caseAdjusted;	//namespace key to the xpath it was added with

		internal T<int> pendingPositions;		//positions that were set without a value
		internal bool hasPendingPositions;

		private EgB.v state;

		#endregion

		#region Constructors

		/**
		* construct a position writer.
		*/
		public XmlPositionWriter()
		{
			state = new EgB.v();
			state.h = DefaultMode;
			separator = '.';
			delimiter = ",";
			state.b = true;
			state.F = false;
			pendingPositions = new T<int>();
			hasPendingPositions = false;
			state.m = new nk();
			//init root element
			current = new XmlPositionNode();
			state.N = new T<p>();
			xpathKeys = new nn<string, int>();
			state.u = new nn<string, T<int>>();
			repeatIndices = new T<int>();
			caseAdjusted = new nn<string, string>();
		}  //end constructor

		#endregion

		#region Public Methods

		public void SetMode(int mode) { state.h = mode; }

		public void SetLowerCase(bool lowerCase) { state.b = lowerCase; }

		public void SetSeparator(char value) { separator = value; }

		public void SetDelimiter(string value) { delimiter = value; }

		public void SetCaseAdjust(bool caseAdjust) { state.F = caseAdjust; }

		public char GetSeparator() { return separator; }

		public string GetCurrentName() { return current.GetName(); }

		public nk GetNamespaces() { return state.m as nk; }

		public nn<string, string> GetCaseAdjusted() { return caseAdjusted; }

		public bool HasPositions() { return state.N.x() > 0; }

		/** removes and returns the first finished position vector
		*/
		public p NextPositions()
		{
			p positions = state.N.x(0);
			state.N.m(0);
			return positions;
		}

		public bool HasParent() { return current.GetParent() != null; }

		private bool HasParent(XmlPositionNode node) { return node.GetParent() != null; }

		/**
		* Adds a child element to the current element and makes it the current element.
		* Re-entering the element that is already current does nothing.
		*/
		public void StartElement(string name)
		{
			// An element name seen before reuses its repeat index list; if it is already the
			// current element the call stops here, so a repeated start of the same element adds no
			// child.
			if (OrdinalKeyList.b<object, System.Collections.Hashtable>(state.u, name, 666, 'ʞ'))
			{
				repeatIndices = state.u.e(name);
				if (StringEqualsProxy.Q<string, string>(current.GetName(), name, 410, 416))
					return;
			}
			else
			{
				repeatIndices = new T<int>();
				state.u.t(name, repeatIndices);
			}

			XmlPositionNode node = new XmlPositionNode();
			node.SetName(name);
			// The child starts from the parent's position vector, so values added above it are
			// inherited by each repeat.
			node.SetPositions(current.GetPositions());
			node.SetParent(current);
			current.AddChild(node);
			current = node;
		}

		public void EndElement()
		{
			EndElement(current.GetName());
		}

		/**
		* Closes the current element and moves back to its parent.  When the root is reached
		* the tree is merged into the finished position vectors.
		*/
		public void EndElement(string name)
		{
			if (HasParent())
			{
				p positions = new p();
				positions.x(current.GetPositions());

				//clear the repeated values so the next repeat starts empty
				T<int> repeat = state.u.e(name);
				if (repeat != null)
				{
					foreach (int position in repeat)
					{
						if (position >= positions.R())
							break;
						positions.E(null, position);
					}
				}

				current = current.GetParent();
				// The parent takes over the child's vector, so values from the closed element stay
				// visible to the later siblings.
				current.SetPositions(positions);

				// Once back at the root, the whole tree is flattened into the finished vectors and
				// the repeat list is reset.
				if (!HasParent())
				{
					Merge(current);
					repeatIndices = new T<int>();
				}
				else
					repeatIndices = state.u.e(current.GetName());
			}
		}

		public void Add(string xpath, string value) { Add(xpath, (string)null, value); }

		public void Add(string xpath, string name, string value) { Add(xpath, (string)null, name, value); }

		/**
		* Adds a value for the specified xpath at the current element.
		* @param xpath the xpath of the value.
		* @param prefix prefix for the namespace key.
		* @param name the namespace key, derived from the xpath when empty.
		* @param value the value to add.
		*/
		public void Add(string xpath, string prefix, string name, string value)
		{
			int key = -1;

			// A key is created only on the first value for an xpath; later values reuse the stored
			// index.
			if (!OrdinalKeyList.b<object, System.Collections.Hashtable>(xpathKeys, xpath, 991, 'ϛ'))
			{
				//if no name specified derive it from the xpath
				if (StringTools.jd(name))
					name = GetKeyName(xpath);

				if (!StringTools.jd(prefix))
					name = TwoPartConcatProxy.B<string, string>(prefix, name, '\r', 29);

				if (state.b)
					name = Http2ConnectionState.T<string>(name, 639, 'ɘ');

				//make the key unique by prefixing it with the current element
				if (OrdinalKeyList.b<object, System.Collections.Hashtable>(state.m, name, 446, 'ƺ'))
				{
					// On a name clash the key is prefixed with the last step of the current
					// element name, then the separator is appended until the key is unused.
					name = StringConcatProxy.K<object, object, object>(ToKey(RjB.m<string>(GetCurrentName(), CharIndexOfProxy.o<string>(GetCurrentName(), '/', 274, 295) + 1, 831, 780), separator), separator, name, 'ρ', 913);

					if (state.b)
						name = Http2ConnectionState.T<string>(name, 579, 'ɤ');

					while (OrdinalKeyList.b<object, System.Collections.Hashtable>(state.m, name, 820, '̰'))
						name = ConcatProxy.K<object, object>(name, separator, 'Ǽ', 'ƃ');
				}

				//register the namespace with its index
				key = state.m.x();
				xpathKeys.t(xpath, key);
				state.m.R(state.b ? Http2ConnectionState.T<string>(name, 62, '\u0019') : name, key);

				// The new key is recorded as repeated for the current element so EndElement clears
				// it and MergePositions copies it.
				ListAddProxy.R<object, System.Collections.ArrayList>(repeatIndices, key, 911, 1004);

				//remember the xpath a key was added with
				if (state.F)
					caseAdjusted.t(state.b ? name.ToLower() : name, xpath);
			}
			else
				key = xpathKeys.e(xpath);

			SetValue(current, key, value);
		}

		/**
		* Puts the value at the key into the position vectors of the node's leaf elements.
		* @param node Node to add the value to
		* @param key the namespace index
		* @param value the value.
		*/
		private void SetValue(XmlPositionNode node, int key, string value)
		{
			int count = node.GetChildren().x();

			// Values are written into the leaf vectors only, so every branch below the current
			// element gets the value.
			if (count > 0)
			{
				for (int index = 0; index < count; index++)
					SetValue(node.GetChildren().x(index), key, value);
			}
			else
			{
				SetPosition(node.GetPositions(), key, value);

				//at the root the value also goes into the finished position vectors
				if (!HasParent())
				{
					// At the root there is no later merge, so the already finished vectors also
					// receive the value.
					for (int index = 0; index < state.N.x(); index++)
						SetPosition(state.N.x(index), key, value);
				}
			}
		}

		private void SetPosition(p positions, int key, string value)
		{
			// The vector grows on demand; adding key 5 to a vector of length 2 grows it to length
			// 6.
			if (key >= positions.R())
				positions.A(key + 1);

			object existing = positions.c(key);

			if (existing == null)
			{
				int pending = hasPendingPositions ? ListIndexOfProxy.w<object, System.Collections.ArrayList>(pendingPositions, key, 1015, 'ι') : -1;

				// A position left null by an earlier null value is filled as a multi value whose
				// first entry stands for that null.
				if (pending >= 0)
				{
					//fill a position that was set without a value
					if (state.h == DelimitedMode)
						positions.E(RvB.J<string, string, string>("[null]", delimiter, value, 'ʋ', 701), key);
					else
					{
						p values = new p();
						ListAddProxy.R<object, System.Collections.ArrayList>(values, null, 443, 472);
						ListAddProxy.R<object, System.Collections.ArrayList>(values, value, 1009, 914);
						positions.E(values, key);
					}

					pendingPositions.k(pending);

					if (pendingPositions.x() == 0)
						hasPendingPositions = false;
				}
				else
				{
					positions.E(value, key);

					// A null value is remembered as pending so the next value at that key keeps a
					// null before it.
					if (value == null)
					{
						ListAddProxy.R<object, System.Collections.ArrayList>(pendingPositions, key, 225, 130);
						hasPendingPositions = true;
					}
				}
			}
			else if (existing is p)
				ListAddProxy.R<object, System.Collections.ArrayList>((p)existing, value, 973, 942);
			else
			{
				//a second value turns the position into a multi value
				if (state.h == DelimitedMode)
				{
					if (value == null)
						value = "[null]";
					positions.E(RvB.J<string, string, string>((string)existing, delimiter, value, 'Ϋ', 925), key);
				}
				else
				{
					p values = new p();
					values.Add((string)existing);
					values.Add(value);
					positions.E(values, key);
				}
			}
		}

		/**
		* Merges the position vectors of the tree into the finished position vectors.
		* @param node Node to merge
		*/
		private void Merge(XmlPositionNode node)
		{
			Merge(node, state.N, null);
		}

		private void Merge(XmlPositionNode node, T<p> results, T<p> previous)
		{
			int count = node.GetChildren().x();

			if (count > 0)
			{
				//children are grouped by name, each group merged with the group before it
				if (node.IsGrouped())
				{
					T<p> group = new T<p>();
					string name = node.GetChildren().x(0).GetName();

					for (int index = 0; index < count; index++)
					{
						XmlPositionNode child = node.GetChildren().x(index);

						// A change of child name starts a new group, and the group just finished
						// becomes the base that the new group's leaves are merged with.
						if (!StringEqualsProxy.Q<string, string>(name, child.GetName(), 893, 839))
						{
							previous = group;
							group = new T<p>();
							name = child.GetName();
						}

						Merge(child, group, previous);
					}

					int groupCount = group.x();

					for (int index = 0; index < groupCount; index++)
						ListAddProxy.R<object, System.Collections.ArrayList>(results, group.x(index), 719, 684);

					// Only the last group is copied to the results, because each earlier group has
					// already been merged into the one after it.
					RXH.a<System.Collections.ArrayList>(group, 444, 448);
				}
				else
				{
					for (int index = 0; index < count; index++)
						Merge(node.GetChildren().x(index), results, previous);
				}
			}
			else
			{
				//a leaf is merged with every position vector of the previous group
				if (previous != null)
				{
					int previousCount = previous.x();

					for (int index = 0; index < previousCount; index++)
						ListAddProxy.R<object, System.Collections.ArrayList>(results, MergePositions(previous.x(index), node.GetPositions(), node.GetName()), 53, 86);
				}
				else
					results.Add(node.GetPositions());
			}

			// Links are dropped after merging so the tree can be released.
			node.Free();
		}

		/**
		* Copies a position vector and takes the repeated values of the xpath from the
		* node's position vector.
		* @param basePositions position vector to copy.
		* @param nodePositions position vector of the node.
		* @param xpath xpath of the node.
		* @return the merged position vector.
		*/
		private p MergePositions(p basePositions, p nodePositions, string xpath)
		{
			p merged = new p();
			merged.x(basePositions);
			T<int> repeat = state.u.e(xpath);

			// Only the repeated indices are taken from the node; every other position keeps the
			// base value.
			foreach (int index in repeat)
			{
				if (index >= merged.R())
					merged.A(index + 1);
				merged.E(nodePositions.c(index), index);
			}

			return merged;
		}

		/**
		* clear all the elements and namespaces.
		*/
		public void Clear()
		{
			state.m = new nk();

			RXH.a<System.Collections.ArrayList>(state.N, 184, 196);

			FLS.K<System.Collections.Hashtable>(xpathKeys, 143, 248);

			FLS.K<System.Collections.Hashtable>(state.u, 610, 533);

			RXH.a<System.Collections.ArrayList>(repeatIndices, 877, 785);

			pendingPositions = new T<int>();
			hasPendingPositions = false;

			current.Free();

			current = new XmlPositionNode();
		}

		/**
		* Derives the namespace key from the part of the xpath below the current element.
		* @param xpath
		* @return the namespace key.
		*/
		private string GetKeyName(string xpath)
		{
			string path = "/";

			if (HasParent())
			{
				int currentEnd = CharIndexOfProxy.o<string>(current.GetName(), '/', 547, 534);
				int last = CharIndexOfProxy.o<string>(xpath, '/', 344, 365);

				// A path is derived only when the xpath reaches below the current element and does
				// not end in '/'; otherwise the key comes from "/".
				if (last > currentEnd && last != aR.h<string>(xpath, 'ʑ', '˴') - 1)
				{
					path = Ek.n(xpath, currentEnd + 1);
					path = Ek.n(path, StringIndexOfProxy.V<string>(path, '/', 'ǅ', 392) + 1);
				}
			}

			return ToKey(path, separator);
		}

		/**
		* Converts a path into a key: path separators and index brackets become the separator
		* character, escaped separators are kept.
		*/
		public static string ToKey(string path, char separatorChar)
		{
			// The key can never be longer than the path, since each character adds at most one key
			// character.
			char[] key = new char[aR.h<string>(path, 'E', ' ')];
			int length = 0;

			for (int index = 0; index < aR.h<string>(path, 'Α', 'ϴ'); index++)
			{
				char ch = RBg.m<string>(path, index, 'ʉ', 'ʅ');

				// A separator preceded by a backslash replaces that backslash and is kept as it is
				// rather than becoming the separator character.
				if (ch == '/' || ch == '\\')
				{
					if (length != 0 && key[length - 1] == '\\')
					{
						length--;
						key[length] = ch;
						length++;
					}
					else
					{
						key[length] = ch == '\\' ? '\\' : separatorChar;
						length++;
					}
				}
				else if (ch == '[')
				{
					key[length] = separatorChar;
					length++;
				}
				else if (ch != ']')
				{
					key[length] = ch;
					length++;
				}
			}

			return new string(key, 0, length);
		}

		#endregion

	}

}
