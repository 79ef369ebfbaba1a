/*
 * Builds one JSON node tree incrementally from open, close and property events, then renders it. A
 * current-node pointer moves down when AddValue or AddArray opens a child and moves back up on
 * EndObject or EndArray. Closing the root sets the complete flag instead of moving. Every method
 * except the two opening ones needs a node to exist, so AddValue or AddArray must be called first.
 */
using System;

namespace SqlFunctions
{
	internal sealed class JsonScope
	{
		public JsonScope(string name, bool pretty)
		{
			this.name = name;
			this.pretty = pretty;
		}

		public string GetName()
		{
			string result = this.name;
			return result;
		}

		public bool IsComplete()
		{
			bool result = this.complete;
			return result;
		}

		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			this.current.Write("", builder, this.pretty);
			// An empty container, rendered as "[]" or "{}", yields an empty string instead.
			bool hasContent = !builder.ToString().Equals("[]") && !builder.ToString().Equals("{}");
			string result;
			if (hasContent)
			{
				result = builder.ToString();
			}
			else
			{
				result = "";
			}
			return result;
		}

		public void Finish()
		{
			this.current.ClearChildren();
		}

		public void AddValue(string nodeName)
		{
			// The first call creates a root node of JsonConstants.TypeArray and marks the scope
			// incomplete. Later calls nest a new node under the current one and move into it.
			bool first = this.current == null;
			if (first)
			{
				this.current = new JsonNodeTree(JsonConstants.TypeArray);
				this.scopeType = JsonScope.ObjectScope;
				this.complete = false;
			}
			else
			{
				JsonNodeTree node = new JsonNodeTree(JsonConstants.TypeArray);
				node.SetParent(this.current);
				this.current.AddChild(node);
				this.current = node;
			}
			this.current.SetName(nodeName);
		}

		public void EndObject()
		{
			bool hasParent = this.current.GetParent() != null;
			if (hasParent)
			{
				this.current = this.current.GetParent();
			}
			else
			{
				this.complete = true;
			}
		}

		public void AddArray(string nodeName)
		{
			bool first = this.current == null;
			if (first)
			{
				this.current = new JsonNodeTree(JsonConstants.TypeObject);
				this.scopeType = JsonScope.ArrayScope;
				this.complete = false;
			}
			else
			{
				// A node opened directly under a TypeArray root switches the scope type to
				// ValueScope.
				bool atRoot = this.current.GetParent() == null && this.current.GetNodeType() == JsonConstants.TypeArray;
				if (atRoot)
				{
					this.scopeType = JsonScope.ValueScope;
				}
				JsonNodeTree node = new JsonNodeTree(JsonConstants.TypeObject);
				node.SetParent(this.current);
				this.current.AddChild(node);
				this.current = node;
			}
			this.current.SetName(nodeName);
		}

		public void EndArray()
		{
			bool hasParent = this.current.GetParent() != null;
			if (hasParent)
			{
				this.current = this.current.GetParent();
			}
			else
			{
				this.complete = true;
			}
		}

		public void AddProperty(string propertyName, string value)
		{
			// Properties become leaf children of the current node and do not move the pointer.
			JsonNodeTree node = new JsonNodeTree(JsonConstants.TypeNull, propertyName, value);
			this.current.AddChild(node);
		}

		private string name = "";

		private int scopeType = JsonScope.ObjectScope;

		private JsonNodeTree current = null;

		/// <summary>
		/// Starts true and becomes false only when a root node is created.
		/// </summary>
		private bool complete = true;

		private bool pretty = true;

		public static int ArrayScope = 0;

		public static int ObjectScope = 1;

		public static int ValueScope = 2;
	}
}
