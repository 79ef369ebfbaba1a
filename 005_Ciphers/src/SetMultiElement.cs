/*
 * Parses a block of "key = value" lines and applies each one as a SetElement on the same item,
 * with the same namespace. The text comes from the node's GetSortedNames and is split again each
 * time it is executed or compiled. Execution applies the pairs in order, and compilation writes
 * the node expression followed by each pair's code.
 */
using MelmeTro;

namespace Ciphers
{
	internal sealed class SetMultiElement : Directive
	{
		private string _ns;

		private HashKeyHelper.KeyEntry _set;

		public SetMultiElement(FeedNode qm)
		{
			_set.Options = qm;
			string itemValue = null;
			// This text becomes _set.Value, the set code that GetKeyValuePairs parses.
			string body = _set.Options.GetSortedNames();
			string ns = null;
			for (ListEnumerator enumerator = _set.Options.entries.CreateEnumerator(); enumerator.HasNext();)
			{
				NamedValue attribute = (NamedValue)enumerator.Next();
				string text = attribute.GetLocalName();
				object obj = attribute.GetContent();
				if (ObjectStack.AreStringsEqual(text, "item", 118, 8))
				{
					itemValue = obj as string;
				}
				else if (ObjectStack.AreStringsEqual(text, "ns", 45, 83))
				{
					ns = (string)obj;
				}
				else
				{
					// Only item and ns are accepted.
					throw new LocatedMirorelException("mirorel:setm", "Unknown attribute \"" + text + "\".", _set.Options);
				}
			}
			Initialize(itemValue, body, ns);
		}

		private void Initialize(string item, string attr, string ns)
		{
			_set.Name = item;
			_set.Value = attr;
			_ns = ns;
		}

		public void Generate(FeedContext test)
		{
			test.NotifyListener();
			test.SetDepth(_set.Options.kind);
			ApplyAll(this, test);
		}

		/// <summary>
		/// A parse error thrown by GetKeyValuePairs escapes unwrapped, since it happens before the
		/// try. A MIRORELException from any pair is rethrown with the whole set code, and pairs
		/// applied before it keep their effect.
		/// </summary>
		public static void ApplyAll(SetMultiElement set, FeedContext test)
		{
			ObjectList keyValuePairs = GetKeyValuePairs(set);
			try
			{
				for (int i = 0; i < keyValuePairs.GetCount(); i++)
				{
					SetElement.ApplySet((SetElement)keyValuePairs.Get(i), test);
				}
			}
			catch (MIRORELException e)
			{
				throw new LocatedMirorelException("mirorel:setm", "Failed to execute set code: \"" + set._set.Value + "\". Error: " + ExpressionEvaluator.GetMessage(e), set._set.Options);
			}
		}

		/// <summary>
		/// Each non-empty line needs an '=' after its first character, so "=x" or "abc" throws, and
		/// key and value are trimmed. For example, `name = "Bob"` gives key "name" and value "Bob".
		/// </summary>
		private static ObjectList GetKeyValuePairs(SetMultiElement set)
		{
			ObjectList obj = new ObjectList();
			string separator = "\n";
			string[] lines = ExpressionEvaluator.Split(set._set.Value, separator);
			if (lines != null)
			{
				for (int i = 0; i < lines.Length; i++)
				{
					string line = lines[i];
					if (ExpressionEvaluator.IsNullOrEmpty(line))
					{
						continue;
					}
					int num = line.IndexOf('=');
					if (num <= 0)
					{
						throw new LocatedMirorelException("mirorel:setm", "Invalid set code: \"" + line + "\".", set._set.Options);
					}
					string key = ByteConverter.Substring(line, 0, num).Trim();
					string value = ByteConverter.SubstringFromIndex(line, num + 1).Trim();
					if (value.StartsWith("'''"))
					{
						value = ByteConverter.SubstringFromIndex(value, 3);
						// A value opened with ''' absorbs the following untrimmed lines until one
						// ends with '''. So `a = '''x` followed by `y'''` gives "x\ny". Without a
						// closing mark, the rest of the block is absorbed and kept without the
						// opening quotes.
						while (!value.EndsWith("'''") && i < lines.Length - 1)
						{
							value = value + separator + lines[++i];
						}
						if (value.EndsWith("'''"))
						{
							value = ByteConverter.Substring(value, 0, value.Length - 3);
						}
					}
					else if (value.StartsWith("\""))
					{
						// Only the surrounding double quotes are removed, and inner characters are
						// not unescaped.
						value = ByteConverter.SubstringFromIndex(value, 1);
						if (value.EndsWith("\""))
						{
							value = ByteConverter.Substring(value, 0, value.Length - 1);
						}
					}
					// The value is never null here, so each generated SetElement compiles through
					// the literal-value branch with a null Source.
					obj.Add(new SetElement(set._set.Name, key, value, set._ns, null));
				}
			}
			return obj;
		}

		public void WriteCode(CodeBuilder output)
		{
			// The node expression is written once, and each pair then writes its own call.
			output.WriteExpression(_set.Options).NewLine();
			ObjectList keyValuePairs = GetKeyValuePairs(this);
			for (int i = 0; i < keyValuePairs.GetCount(); i++)
			{
				((SetElement)keyValuePairs.Get(i)).WriteCode(output);
			}
		}
		void Directive.Execute(FeedContext context)
		{
			Generate(context);
		}

		void Directive.Compile(CodeBuilder builder)
		{
			WriteCode(builder);
		}
	}
}
