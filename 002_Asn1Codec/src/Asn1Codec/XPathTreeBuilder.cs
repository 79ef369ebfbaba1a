/*
 * Builds a tree of JsonElement nodes from slash-separated, XPath-like paths and renders it as
 * text. Each insert walks the path one segment at a time, starting from the top-level list,
 * reusing a node whose name matches, creating the ones that are missing, and using an "[n]"
 * predicate to pick or add the nth repeat. When a repeat appears, a single value is turned into an
 * array. Flags set before inserting decide whether values are escaped and whether repeated groups
 * are gathered under "Row" elements. ToString serializes every top-level element.
 */
using System;
using System.Collections;

namespace Asn1Codec
{
	public partial class XPathTreeBuilder
	{
		private XPathTreeBuilderHolders.XPathTreeState tree;
		/// <summary>
		/// Only read by EscapeValue, so changing it affects later inserts, not values already
		/// stored.
		/// </summary>
		protected internal bool EscapeValues = false;
		/// <summary>
		/// Switches InsertPath to its Row-grouping branch for every segment below the top level,
		/// and lets a new top-level node pick its kind by looking at the next segment.
		/// </summary>
		protected internal bool CreateRows = false;
		/// <summary>
		/// Passed to each top-level element's WriteTo in ToString.
		/// </summary>
		protected internal bool IncludeAttributes = true;

		public XPathTreeBuilder()
		{
			this.tree.Y = new ObjectStack2();
		}

		/// <summary>
		/// Pairs f[i] with h[i] as path and value. Nothing is added at all when the two stacks
		/// differ in length.
		/// </summary>
		public XPathTreeBuilder(ObjectStack2 f, ObjectStack2 h)
		{
			this.tree.Y = new ObjectStack2();
			if (f.GetCount() == h.GetCount())
			{
				for (int i = 0; i < f.GetCount(); i++)
				{
					// An exception from one pair is caught here, so the remaining pairs are still
					// added.
					try
					{
						this.AddPathWithValue(StringUtil.rj((string)f.ReadAt(i), ""), StringUtil.rj((string)h.ReadAt(i), ""));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public void SetEscapeValues(bool f)
		{
			this.EscapeValues = f;
		}

		public void SetCreateRows(bool f)
		{
			this.CreateRows = f;
		}

		public void SetIncludeAttributes(bool f)
		{
			this.IncludeAttributes = f;
		}

		/// <summary>
		/// Adds the path with an empty value and the Boolean kind.
		/// </summary>
		public void AddPath(string path)
		{
			this.AddPathTyped(path, "", JsonElement.Boolean);
		}

		public void AddPathWithValue(string path, string value)
		{
			this.AddPathTyped(path, value, JsonElement.Boolean);
		}

		public void AddPathTyped(string path, string value, int kind)
		{
			this.InsertPath(path, value, kind, true);
		}

		/// <summary>
		/// f is the path, j the value, k the JsonElement kind, and l chooses, for a new array leaf
		/// outside Row mode, whether the value becomes an unnamed child or the node's own value.
		/// The walk position is cleared in the finally block, so each call starts again at the
		/// top-level list.
		/// </summary>
		public void InsertPath(string f, string j, int k, bool l)
		{
			try
			{
				string[] array = StringUtil.gf(f, false, '/');
				string value = j;
				// A value for which StringUtil.aR is true skips both transforms.
				if (!StringUtil.aR(value))
				{
					if (k == JsonElement.Boolean)
					{
						value = this.EscapeValue(j);
					}
					else if (k == JsonElement.Object)
					{
						value = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value, 520, 'ɪ');
					}
				}
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					// Empty segments, such as those from a leading or doubled '/', are skipped.
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(text, "", 894, 771))
					{
						continue;
					}
					bool last = i == array.Length - 1;
					string name = this.StripPredicate(text);
					int index = 0;
					// index stays 0 unless the segment carries a bracket predicate.
					if (ResponseState.FindCharIndex<string>(text, '[', 'j', 'V') > 0)
					{
						index = this.ParseIndex(text);
					}
					// At the top level, the list of top-level elements is searched by name instead
					// of a parent's children.
					if (this.tree.B == null)
					{
						IEnumerator enumerator = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(this.tree.Y, 'ĺ', 317);
						try
						{
							while (enumerator.MoveNext())
							{
								JsonElement element = (JsonElement)enumerator.Current;
								if (MelmeTro.unauth_rst.StringsEqual<string, string>(element.GetName(), name, 253, 128))
								{
									this.tree.B = element;
									break;
								}
							}
						}
						finally
						{
							IDisposable disposable = enumerator as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
						if (this.tree.B == null)
						{
							this.tree.B = new JsonElement(name, "");
							if (last)
							{
								if (k == JsonElement.Array && value != null)
								{
									JsonElement item = new JsonElement("", value);
									this.tree.B.AddChild(item);
								}
								else
								{
									this.tree.B.SetRawValue(value);
								}
								this.tree.B.SetKind(k);
							}
							else if (this.CreateRows && k <= JsonElement.Boolean)
							{
								if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.StripPredicate(array[i + 1]), "Row", 74, 55))
								{
									this.tree.B.SetKind(JsonElement.Array);
								}
								else
								{
									this.tree.B.SetKind(JsonElement.Object);
								}
							}
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.tree.Y, this.tree.B, 984, 'ώ');
						}
						else if (k == JsonElement.Array && index > 0)
						{
							JsonElement item = new JsonElement("", value);
							if (this.tree.B.GetChildren().GetCount() > 0 && MelmeTro.unauth_rst.StringsEqual<string, string>(this.tree.B.GetChild(0).GetName(), "Row", 157, 224))
							{
								JsonElement row = new JsonElement("Row", "", JsonElement.Array);
								row.AddChild(item);
								this.tree.B.AddChild(row);
							}
							else
							{
								this.tree.B.AddChild(item);
							}
						}
						else if (last && k > JsonElement.Boolean)
						{
							this.tree.B.SetKind(k);
						}
						continue;
					}

					bool found = false;
					int count = -1;
					int matchIndex = -1;
					// count becomes the zero-based occurrence number of the last matching child
					// seen, and the loop stops once it reaches index. With children [b, c, b] and
					// "b[1]", the first b gives count 0 and the second gives count 1 at matchIndex
					// 2. For array leaves, count jumps to the matched child's child count minus
					// one.
					for (int m = 0; count < index && m < this.tree.B.GetChildren().GetCount(); m++)
					{
						if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.tree.B.GetChild(m).GetName(), name, 902, 1019))
						{
							found = true;
							matchIndex = m;
							if (last && ((k == JsonElement.Array && !MelmeTro.unauth_rst.StringsEqual<string, string>(name, "Row", 893, 768)) || (this.CreateRows && this.tree.B.GetChild(m).GetKind() == JsonElement.Array)))
							{
								count = this.tree.B.GetChild(m).GetChildren().GetCount() - 1;
							}
							else
							{
								count++;
							}
						}
					}

					if (this.CreateRows)
					{
						if (!found)
						{
							JsonElement created = new JsonElement(name, last ? value : "", k);
							if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.tree.B.GetName(), "Row", 311, 330))
							{
								this.tree.B.SetKind(JsonElement.Object);
							}
							this.tree.B.AddChild(created);
							this.tree.B = created;
						}
						else if (count == index)
						{
							this.tree.B = this.tree.B.GetChild(matchIndex);
							if (last)
							{
								this.tree.B.SetRawValue(value);
							}
						}
						else if (matchIndex >= 0 && matchIndex < this.tree.B.GetChildren().GetCount())
						{
							JsonElement existing = this.tree.B.GetChild(matchIndex);
							if (last)
							{
								// A plain value is turned into an array: its old value moves into
								// an unnamed child and the node becomes an Array.
								if (existing.GetChildren().GetCount() == 0 && existing.GetKind() != JsonElement.Array)
								{
									JsonElement wrapped = new JsonElement("", existing.GetRawValue(), existing.GetKind());
									existing.SetRawValue("");
									existing.SetKind(JsonElement.Array);
									existing.AddChild(wrapped);
								}
								if (existing.GetChildren().GetCount() == 0 || !MelmeTro.unauth_rst.StringsEqual<string, string>(existing.GetChild(0).GetName(), "Row", 705, 700))
								{
									existing.AddChild(new JsonElement("", value, k));
								}
							}
							else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "Row", 550, 603))
							{
								JsonElement row = new JsonElement("Row", "", k < JsonElement.Object ? JsonElement.Object : k);
								this.tree.B.AddChild(row);
								this.tree.B = row;
							}
							else if (!MelmeTro.unauth_rst.StringsEqual<string, string>(existing.GetChild(0).GetName(), "Row", 506, 391))
							{
								// The node's current children are moved into a first Row, and a
								// second, empty Row is opened for the new entries.
								JsonElement row = new JsonElement("Row", JsonElement.Object, new ObjectStack2((ICollection)existing.GetChildren()));
								existing.ClearChildren();
								existing.SetKind(JsonElement.Array);
								existing.AddChild(row);
								row = new JsonElement("Row", "", JsonElement.Object);
								existing.AddChild(row);
								this.tree.B = row;
							}
							else if (index == existing.GetChildren().GetCount())
							{
								JsonElement row = new JsonElement("Row", "", JsonElement.Array);
								existing.AddChild(row);
								this.tree.B = row;
							}
							else
							{
								// Any other index continues into the most recent Row.
								this.tree.B = existing.GetChild(existing.GetChildren().GetCount() - 1);
							}
						}
						else
						{
							throw new MelmeTro.MIRORELException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
						}
					}
					else if (!found)
					{
						JsonElement created;
						// The parent becomes an Object because it now holds a named array.
						if (last && k == JsonElement.Array && value != null)
						{
							this.tree.B.SetKind(JsonElement.Object);
							if (l || StringUtil.aR(value))
							{
								created = new JsonElement(name, "", k);
								JsonElement item = new JsonElement("", value);
								created.AddChild(item);
							}
							else
							{
								created = new JsonElement(name, value, k);
							}
						}
						else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "Row", 262, 379))
						{
							// Before a Row is added, every sibling that is not a Row is turned
							// into a Row Array that holds a copy of it, so all children of the
							// parent are Rows.
							for (int m = 0; m < this.tree.B.GetChildren().GetCount(); m++)
							{
								if (!MelmeTro.unauth_rst.StringsEqual<string, string>(this.tree.B.GetChild(m).GetName(), "Row", 485, 408))
								{
									JsonElement child = this.tree.B.GetChild(m);
									JsonElement copy = new JsonElement(child.GetName(), child.GetRawValue(), child.GetKind());
									child.SetName("Row");
									child.SetRawValue("");
									child.SetKind(JsonElement.Array);
									child.AddChild(copy);
								}
							}
							if (this.tree.B.GetKind() == JsonElement.Object)
							{
								this.tree.B.SetKind(JsonElement.Array);
							}
							// The kind is raised to at least Object, since a Row holds fields.
							created = new JsonElement(name, last ? value : "", k < JsonElement.Object ? JsonElement.Object : k);
						}
						else if (!last)
						{
							if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.tree.B.GetName(), "Row", 564, 585))
							{
								this.tree.B.SetKind(JsonElement.Object);
							}
							created = new JsonElement(name, "", JsonElement.Object);
						}
						else
						{
							if (k == JsonElement.Array)
							{
								this.tree.B.SetKind(JsonElement.Object);
							}
							created = new JsonElement(name, value, k);
						}
						this.tree.B.AddChild(created);
						this.tree.B = created;
					}
					else if (count == index)
					{
						this.tree.B = this.tree.B.GetChild(matchIndex);
						if (last)
						{
							this.tree.B.SetRawValue(value);
						}
					}
					else if (count == index - 1)
					{
						JsonElement existing = this.tree.B.GetChild(matchIndex);
						if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "Row", 449, 444))
						{
							JsonElement row = new JsonElement("Row", "", k < JsonElement.Object ? JsonElement.Object : k);
							if (last)
							{
								row.AddChild(new JsonElement("", value, k));
							}
							this.tree.B.AddChild(row);
							this.tree.B = row;
						}
						else if (last && k == JsonElement.Array)
						{
							JsonElement item = this.tree.B.GetChild(matchIndex);
							if (item.GetChildren().GetCount() > 0 && MelmeTro.unauth_rst.StringsEqual<string, string>(item.GetChild(0).GetName(), "Row", 613, 536))
							{
								item = new JsonElement("Row", "", JsonElement.Array);
								item.AddChild(new JsonElement("", value));
							}
							else
							{
								item = new JsonElement("", value);
							}
							this.tree.B.GetChild(matchIndex).AddChild(item);
						}
						else if (last && existing.GetChildren().GetCount() == 0 && existing.GetKind() != JsonElement.Array)
						{
							JsonElement wrapped = new JsonElement("", existing.GetRawValue(), existing.GetKind());
							existing.SetRawValue("");
							existing.SetKind(JsonElement.Array);
							existing.AddChild(wrapped);
							existing.AddChild(new JsonElement("", value, k));
						}
						else
						{
							JsonElement created = new JsonElement(name, value, k);
							this.tree.B.AddChild(created);
							this.tree.B = created;
						}
					}
					else if (last)
					{
						this.tree.B = this.tree.B.GetChild(matchIndex);
						this.tree.B.SetKind(k);
					}
					else
					{
						throw new MelmeTro.MIRORELException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
					}
				}
			}
			catch (MelmeTro.MIRORELException ex)
			{
				// Any path error is rethrown as a LocalizedException carrying the original
				// details.
				throw new LocalizedException("Error adding XPath: " + ex.GetDetails());
			}
			finally
			{
				this.tree.B = null;
			}
		}

		/// <summary>
		/// Returns the integer between '[' and ']'. A missing bracket gives "0"; any text that
		/// cannot be parsed throws, so predicates other than indexes are rejected.
		/// </summary>
		private int ParseIndex(string f)
		{
			int start = ResponseState.FindCharIndex<string>(f, '[', '¹', '\u0085');
			int end = ResponseState.FindCharIndex<string>(f, ']', '\u0013', '/');
			string text = "0";
			if (start >= 0 && end >= 0)
			{
				text = ByteConverter.Substring(f, start + 1, end);
			}
			int result;
			try
			{
				result = StringUtil.Re(text);
			}
			catch (Exception)
			{
				throw new MelmeTro.MIRORELException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + f);
			}
			return result;
		}

		/// <summary>
		/// null passes through unchanged, and the value is changed only when EscapeValues is set.
		/// </summary>
		private string EscapeValue(string f)
		{
			if (f == null)
			{
				return f;
			}
			if (this.EscapeValues)
			{
				return StringUtil.ae(f);
			}
			return f;
		}

		/// <summary>
		/// Returns the segment text before the first '[', so "item[2]" gives "item".
		/// </summary>
		private string StripPredicate(string f)
		{
			int num = ResponseState.FindCharIndex<string>(f, '[', '̲', '̎');
			if (num >= 0)
			{
				return ByteConverter.Substring(f, 0, num);
			}
			return f;
		}

		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < this.tree.Y.GetCount(); i++)
			{
				((JsonElement)this.tree.Y.ReadAt(i)).WriteTo("", builder, this.IncludeAttributes);
			}
			// If the output is exactly an empty array or an empty object, an empty string is
			// returned instead.
			bool flag = !MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(builder, 'ķ', 276), "[]", 364, 273) && !MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(builder, '˗', 756), "{}", 660, 745);
			if (!flag)
			{
				return "";
			}
			return builder.ToString();
		}
	}
}
