/*
 * Builds a tree of JsonItem nodes from slash-separated paths with bracketed numeric indices, where
 * each path carries a leaf value, and serializes the tree through ToString. AddXPathNode splits a
 * path into segments and walks or creates nodes from named roots downward. It uses the current
 * field as a cursor that is reset to null after every call. Indexed segments go to
 * AddIndexedNodes, which pads arrays with null fillers. With Strict set, a value that looks like
 * JSON is parsed, and WriteJsonNodes calls AddXPathNode again for each leaf. Flush empties all
 * roots so the builder can be reused.
 */
using System;
using MelmeTro.help.odata;

namespace Asn1Codec
{
	public class PathBuilder
	{
		/// <summary>
		/// Holds the builder that ToString reuses; Flush resets its length and its text.
		/// </summary>
		private MailMessage.MessageContext context = new MailMessage.MessageContext();

		/// <summary>
		/// Top-level nodes in insertion order. A path's first segment is matched by name against
		/// these and the first match is reused, so several paths can share one root.
		/// </summary>
		private ObjectStack2 roots;
		/// <summary>
		/// Cursor for the node reached so far within one AddXPathNode call. It must be null when a
		/// call starts so the first segment is looked up among roots, which is why it is cleared
		/// after the loop and again in the finally block.
		/// </summary>
		private JsonItem current;

		/// <summary>
		/// When set, paths get two further rewrites on their Row segments before they are split.
		/// </summary>
		protected internal bool RowMode = false;
		/// <summary>
		/// Passed to WriteTo by ToString.
		/// </summary>
		protected internal bool KeepEmpty = true;
		/// <summary>
		/// When set, an untyped value whose normalized text begins with '[' or '{' is parsed as
		/// JSON and expanded into nodes instead of being stored as one value.
		/// </summary>
		protected internal bool Strict = false;
		/// <summary>
		/// When set, a JSON value first clears the existing subtree at its path, and a leaf path
		/// may replace a node that already has children.
		/// </summary>
		protected internal bool Sequential = false;

		protected internal TextBuilder Buffer;

		protected internal TypedStack<int> Indices;
		struct PathSegments
		{
			internal string[] Names;
			internal bool[] Flags;
			internal int[] Indices;
		}

		#region public accessors

		public PathBuilder()
		{
			context.Builder = new TextBuilder();
			context.Text = "";
			Buffer = new TextBuilder(1024);

			Indices = new TypedStack<int>();

			roots = new ObjectStack2();

			KeepEmpty = true; RowMode = false; Strict = false; Sequential = false;
		}

		/// <summary>
		/// Adds each pair in order. If the two stacks differ in count nothing is added, and a pair
		/// whose addition throws is skipped while later pairs still go in.
		/// </summary>
		public PathBuilder(ObjectStack2 xpaths, ObjectStack2 values)
		{
			context.Builder = new TextBuilder();
			context.Text = "";
			Buffer = new TextBuilder(1024);

			Indices = new TypedStack<int>();

			roots = new ObjectStack2();

			KeepEmpty = true; RowMode = false; Strict = false; Sequential = false;


			if (xpaths.GetCount() != values.GetCount()) return;

			for (int i = 0; i < xpaths.GetCount(); i++)
			{

				try
				{
					AddXPathValue(StringUtil.rj((string)xpaths.ReadAt(i), ""), StringUtil.rj((string)values.ReadAt(i), ""));
				}
				catch (Exception)
				{
				}
			}
		}


		public void SetKeepEmpty(bool bexpandEVDEFEN)
		{
			KeepEmpty = bexpandEVDEFEN;
		}

		public void SetStrict(bool bstandAloneZeroObjectEmptyArrayNodes)
		{
			Strict = bstandAloneZeroObjectEmptyArrayNodes;
		}

		public void SetSequential(bool tblwo)
		{
			Sequential = tblwo;
		}

		public void SetRowMode(bool bisExpression)
		{
			RowMode = bisExpression;
		}

		/// <summary>
		/// Adds the path with an empty value, so the last segment becomes an empty leaf unless it
		/// already has children.
		/// </summary>
		public void AddXPath(string s)
		{
			AddXPathValue(s, "");
		}

		public void AddXPathValue(string xpath, string value)
		{
			AddXPathNode(xpath, value, JsonNodeBase<JsonItem>.ValueNone);
		}

		/// <summary>
		/// Maps a kind code from JsonWriter3 to a value kind. WriteJsonNodes calls this only for
		/// codes other than 0 and 1, which it treats as containers; any unlisted code becomes
		/// ValueNone.
		/// </summary>
		int MapValueKind(int kind)
		{
			switch (kind)
			{
				case 3:
					return JsonNodeBase<JsonItem>.ValueNumber;
				case 4:
					return JsonNodeBase<JsonItem>.ValueBoolean;
				case 5:
					return JsonNodeBase<JsonItem>.ValueNull;
				case 2:
					return JsonNodeBase<JsonItem>.ValueText;
				default:
					return JsonNodeBase<JsonItem>.ValueNone;
			}
		}

		public void AddXPathNode(string xpath, string value, int type)
		{
			try
			{
				// JSON expansion is tried only for untyped values, so calls that pass a value kind
				// take the plain path below.
				if (Strict && type == JsonNodeBase<JsonItem>.ValueNone)
				{
					string trimmed = IfHelpPage.NormalizeValue(value, 49, 'S');
					if (!string.IsNullOrEmpty(trimmed) && (trimmed[0] == '[' || trimmed[0] == '{'))
					{
						if (Sequential) ClearPath(xpath);

						JsonWriter3 writer = new JsonWriter3();
						writer.LookupNamespace("StringProcessingOptions=1");

						writer.SetName(value);
						writer.EndDocument();
						// Parsed items are written under the given path, starting from the
						// writer's root scope "$".
						WriteJsonNodes(writer, "$", xpath);
						return;
					}
				}

				xpath = JsonItemReader.ConvertPathKey(xpath);

				if (RowMode)
				{
					xpath = StringUtil.gh(xpath, "/Row[", "[");
					xpath = StringUtil.gh(xpath, "/Row", "[0]");
				}

				string[] segments = StringUtil.x(xpath, false, '/', true);
				for (int q = 0; q < segments.Length; q++)
				{
					string segment = segments[q];
					// Empty segments are skipped, so a leading or doubled separator adds no level.
					if (segment == "") continue;

					if (segment.IndexOf('/') >= 0)
						segment = segment.Replace("/", "\\/");

					// isLast counts raw segments, so a trailing empty segment leaves no segment
					// marked last and the value is not stored.
					bool isLast = q == segments.Length - 1;


					string name = StripPredicate(segment);

					int[] indices = new int[] { -1 };
					// A bracket at position 0 is not parsed as an index, and such a segment strips
					// to an empty name.
					if (segment.IndexOf('[') > 0)
					{
						indices = ParseIndices(segment);
					}

					// Example: in "a/b[2]/c", a is an object, b is an array with index 2, and c,
					// being last, is a leaf holding the value.
					int nodeType = JsonNodeBase<JsonItem>.NodeObject;
					if (indices[0] >= 0)
						nodeType = JsonNodeBase<JsonItem>.NodeArray;
					else if (isLast)
						nodeType = JsonNodeBase<JsonItem>.NodeNone;

					string nodeValue = "";
					// Only the last segment carries the value; for JSON-looking text the
					// normalized form is stored rather than the raw string.
					if (isLast)
					{
						string trimmed = IfHelpPage.NormalizeValue(value, 567, 'ɕ');
						if (!StringUtil.aR(value) &&
							trimmed.Length > 0 && (trimmed[0] == '[' || trimmed[0] == '{'))
						{
							nodeValue = trimmed;
						}
						else
							nodeValue = value;
					}

					// The first non-empty segment resolves against roots, reusing a root with the
					// same name or adding a new one.
					if (current == null)
					{

						int cc;
						for (cc = 0; cc < roots.GetCount(); cc++)
						{
							if (((JsonItem)roots.ReadAt(cc)).GetNodeName() == name)
							{
								current = (JsonItem)roots.ReadAt(cc);
								break;
							}
						}

						if (current == null)
						{
							current = new JsonItem(nodeType, name, "");

							roots.Add(current);
						}

						if (indices[0] >= 0)
						{
							AddIndexedNodes(indices, isLast, nodeType, nodeValue, type);
						}
						else if (isLast)
						{
							// A leaf value does not overwrite a root that already has children.
							if (current.GetChildren().GetCount() == 0)
							{
								current.SetNodeType(nodeType);
								current.SetRawValue(nodeValue);
							}
						}
						else
							current.SetNodeType(JsonNodeBase<JsonItem>.NodeObject);
					}
					else
					{
						// Children are matched by name and the first match wins.
						bool found = false;
						int j = -1;
						for (int daa = 0; daa < current.GetChildren().GetCount(); daa++)
						{
							if (current.GetChild(daa).GetNodeName() == name)
							{
								found = true;
								j = daa;
								break;
							}

						}
						if (!found)
						{
							if (nodeType == JsonNodeBase<JsonItem>.NodeArray)
							{
								// A new array child gets its elements from AddIndexedNodes, which
								// pads the earlier positions.
								JsonNodeBase<JsonItem> child = new JsonItem(JsonNodeBase<JsonItem>.NodeArray, name, "");
								current.AddChild(child as JsonItem);
								current = (JsonItem)child;

								AddIndexedNodes(indices, isLast, nodeType, nodeValue, type);
							}
							else
							{
								JsonNodeBase<JsonItem> child = new JsonItem(nodeType, name, isLast ? nodeValue : "", isLast ? type : JsonNodeBase<JsonItem>.ValueNone);
								current.AddChild(child as JsonItem);
								current = (JsonItem)child;
							}
						}
						else
						{

							if (indices[0] >= 0)
							{
								current = current.GetChild(j);
								AddIndexedNodes(indices, isLast, nodeType, nodeValue, type);
							}
							else
							{
								current = current.GetChild(j);

								if (isLast)
								{
									// An existing node with children keeps them unless Sequential
									// is set; in that case they are dropped and the node becomes
									// the leaf.
									if (current.GetChildren().GetCount() == 0)
									{
										current.SetNodeType(nodeType);
										current.SetRawValue(nodeValue);
									}
									else
									{
										if (Sequential)
										{
											current.ClearChildren();
											current.SetNodeType(nodeType);
											current.SetRawValue(nodeValue);
										}
									}
								}
							}
						}
					}
				}

				current = null;
			}
			catch (MelmeTro.MIRORELException ex)
			{
				// Index parse failures from ParseIndices surface here as a LocalizedException
				// carrying the error's details.
				throw new LocalizedException("Error adding XPath: " + ex.GetDetails());
			}
			finally
			{
				current = null;
			}
		}

		/// <summary>
		/// Drops every root with its children and resets the serializer state, so a fresh set of
		/// paths can be added.
		/// </summary>
		public void Flush()
		{
			for (int po = 0; po < roots.GetCount(); po++)
			{
				JsonNodeBase<JsonItem> pp = (JsonItem)roots.ReadAt(po);
				(pp as JsonItem).ClearChildren();
			}
			roots.Clear();

			current = null;

			context.Text = null;
			context.Builder.SetLength(0);
		}

		/// <summary>
		/// Walks the same segments as AddXPathNode without creating anything and returns quietly at
		/// the first missing name or out-of-range index. It then removes the children of the node
		/// the last segment reaches. Indices on the first segment are not followed.
		/// </summary>
		private void ClearPath(string xpath)
		{
			xpath = JsonItemReader.ConvertPathKey(xpath);

			if (RowMode)
			{
				xpath = StringUtil.gh(xpath, "/Row[", "[");
				xpath = StringUtil.gh(xpath, "/Row", "[0]");
			}

			string[] segments = StringUtil.x(xpath, false, '/', true);
			JsonItem node = null;
			for (int l = 0; l < segments.Length; l++)
			{
				string segment = segments[l];
				if (segment == "") continue;

				if (segment.IndexOf('/') >= 0)
					segment = segment.Replace("/", "\\/");

				bool isLast = l == segments.Length - 1;

				string name = StripPredicate(segment);

				int[] indices = new int[] { -1 };
				if (segment.IndexOf('[') > 0)
				{
					indices = ParseIndices(segment);
				}

				if (node == null)
				{
					for (int cc = 0; cc < roots.GetCount(); cc++)
					{
						if (((JsonItem)roots.ReadAt(cc)).GetNodeName() == name)
						{
							node = (JsonItem)roots.ReadAt(cc);
							break;
						}
					}

					if (node == null) return;
				}
				else
				{
					bool found = false;
					int j = -1;
					for (int daa = 0; daa < node.GetChildren().GetCount(); daa++)
					{
						if (node.GetChild(daa).GetNodeName() == name)
						{
							found = true;
							j = daa;
							break;
						}
					}
					if (!found) return;

					node = node.GetChild(j);

					if (indices[0] >= 0)
					{
						for (int a = 0; a < indices.Length; a++)
						{
							if (indices[a] >= node.GetChildren().GetCount()) return;
							node = node.GetChild(indices[a]);
						}
					}
				}

				if (isLast)
				{
					node.ClearChildren();
				}
			}
		}

		/// <summary>
		/// Recursively walks the parsed JSON through writer scopes. Kind 1 is treated as an array
		/// whose items are addressed as scope.[p] and appended as xpath[p]. Kind 0 is treated as an
		/// object whose members are addressed as scope.name and appended as xpath/name. Container
		/// items recurse, and other items become leaves through AddXPathNode with the kind from
		/// MapValueKind.
		/// </summary>
		private void WriteJsonNodes(JsonWriter3 writer, string path, string xpath)
		{
			string scope = path;
			writer.SetRootName(scope);
			int count = writer.CountItems();
			for (int p = 0; p < count; p++)
			{
				if (writer.GetDepth() == 1)
				{
					scope = scope + ".[" + p + "]";
					writer.SetRootName(scope);
					if (writer.GetDepth() == 1 || writer.GetDepth() == 0)
					{
						WriteJsonNodes(writer, scope, xpath + "[" + p + "]");
					}
					else
					{
						AddXPathNode(xpath + "[" + p + "]", writer.GetQualifiedName(), MapValueKind(writer.GetDepth()));
					}
				}
				else if (writer.GetDepth() == 0)
				{
					writer.SetRootName(scope + ".[" + p + "]");
					scope = scope + "." + writer.GetCurrentName();
					if (writer.GetDepth() == 1 || writer.GetDepth() == 0)
					{
						WriteJsonNodes(writer, scope, xpath + "/" + writer.GetCurrentName());
					}
					else
					{
						AddXPathNode(xpath + "/" + writer.GetCurrentName(), writer.GetQualifiedName(), MapValueKind(writer.GetDepth()));
					}
				}

				// The scope is restored after each item so the next index is taken relative to
				// this level.
				scope = path;
				writer.SetRootName(scope);
			}
		}

		/// <summary>
		/// Appends unnamed null-valued fillers until the node has count children; with 1 child and
		/// count 3 it adds two, so index 3 is the next append. Nothing is added when it already has
		/// count or more.
		/// </summary>
		private void PadChildren(JsonItem node, int count, int nodeType)
		{
			for (int l = node.GetChildren().GetCount(); l < count; l++)
			{
				JsonNodeBase<JsonItem> filler = new JsonItem(nodeType, "", (string)null, JsonNodeBase<JsonItem>.ValueNull);
				node.AddChild(filler as JsonItem);
			}
		}

		private void AddIndexedNodes(int[] indices, bool isLast, int nodeType, string value, int valueKind)
		{
			JsonNodeBase<JsonItem> node = null;
			// A node that is not yet an array is converted: its leaf value or its children move
			// into one new element at index 0, so the earlier content becomes element [0] instead
			// of being lost.
			if (current.GetNodeType() != JsonNodeBase<JsonItem>.NodeArray)
			{
				if (current.GetNodeType() == JsonNodeBase<JsonItem>.NodeNone)
					node = new JsonItem(JsonNodeBase<JsonItem>.NodeNone, "", current.GetRawValueText(), current.GetValueKind());
				else
					node = new JsonItem(JsonNodeBase<JsonItem>.NodeObject, "", "", JsonNodeBase<JsonItem>.ValueNone, current.GetChildren());

				current.SetNodeType(JsonNodeBase<JsonItem>.NodeArray);
				current.ClearChildren();
				current.AddChild((JsonItem)node);
				node = null;
			}

			// Each index descends one array level, as in a[1][0]. Gaps before the index are filled
			// first, so the index is then either the append position or an existing element.
			for (int q = 0; q < indices.Length; q++)
			{
				node = null;

				if (isLast)
					PadChildren(current, indices[q], q == indices.Length - 1 ? JsonNodeBase<JsonItem>.NodeNone : nodeType);
				else
					PadChildren(current, indices[q], q == indices.Length - 1 ? JsonNodeBase<JsonItem>.NodeObject : nodeType);

				// Example: a[2] = "x" on an empty root pads a with two null fillers and then
				// appends the leaf, giving [null, null, "x"].
				if (indices[q] == current.GetChildren().GetCount())
				{
					if (q == indices.Length - 1)
					{
						if (isLast)
						{
							// A null value with a kind other than ValueNull appends nothing and
							// leaves the cursor on the array.
							if (!(value == null && valueKind != JsonNodeBase<JsonItem>.ValueNull))
								node = new JsonItem(JsonNodeBase<JsonItem>.NodeNone, "", value, valueKind);
						}
						else
							node = new JsonItem(JsonNodeBase<JsonItem>.NodeObject, "", "");
					}
					else
						node = new JsonItem(nodeType, "", "");

					if (node != null)
					{
						current.AddChild((JsonItem)node);
						current = node as JsonItem;
					}
				}
				else
				{
					// An existing element is reshaped to fit its position, but a leaf value does
					// not overwrite an element that already has children.
					current = current.GetChild(indices[q]);
					if (q == indices.Length - 1)
					{
						if (isLast)
						{
							if (current.GetChildren().GetCount() == 0)
							{
								current.SetNodeType(JsonNodeBase<JsonItem>.NodeNone);
								current.SetRawValue(value);
								current.SetValueKind(valueKind);
							}
						}
						else
							current.SetNodeType(JsonNodeBase<JsonItem>.NodeObject);
					}
					else
						current.SetNodeType(JsonNodeBase<JsonItem>.NodeArray);
				}
			}
		}

		public void SetText(string text)
		{
			context.Text = text;
		}

		public void OnOpen(string name)
		{
		}

		public void OnClose(string name)
		{
		}

		public void OnText(string text)
		{
		}

		#endregion

		#region static functions

		/// <summary>
		/// Reads each piece returned by StringUtil.gf as an integer taken after its '['. A segment
		/// without ']' yields {-1}, meaning no index, and any piece that fails to parse throws
		/// MIRORELException.
		/// </summary>
		int[] ParseIndices(string s)
		{
			int[] ah;

			if (s.IndexOf(']') > 0)
			{
				string[] ss = StringUtil.gf(s, true, ']');

				ah = new int[ss.Length];

				for (int i = 0; i < ss.Length; i++)
				{
					try
					{
						int i2 = ss[i].IndexOf('[');
						ah[i] = StringUtil.Re(ss[i].Substring(i2 + 1));
					}
					catch (Exception)
					{
						throw new MelmeTro.MIRORELException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + s);
					}

				}
			}
			else
			{
				ah = new int[] { -1 };
			}

			return ah;
		}

		/// <summary>
		/// Returns the name before the first '['; for example, "b[2][0]" gives "b".
		/// </summary>
		string StripPredicate(string s)
		{
			int jf = s.IndexOf('[');

			return jf >= 0 ? s.Substring(0, jf) : s;
		}
		#endregion

		/// <summary>
		/// Writes every root in order into the shared builder, passing KeepEmpty; an output of
		/// exactly "[]" or "{}" is returned as an empty string.
		/// </summary>
		public override string ToString()
		{
			context.Builder.SetLength(0);

			for (int i = 0; i < roots.GetCount(); i++)
			{
				((JsonItem)roots.ReadAt(i)).WriteTo("", context.Builder, KeepEmpty);
			}

			if (context.Builder.ToString() != "[]" && context.Builder.ToString() != "{}")
				return context.Builder.ToString();
			return "";
		}
	}
}
