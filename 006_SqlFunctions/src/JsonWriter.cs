/*
 * Keeps a stack of JsonScope objects, one per pushed name, and passes each JSON event to every
 * open scope. A scope pushed later therefore records only the events that follow its push. depth
 * indexes the top scope and is -1 when the stack is empty. IsRoot, GetCurrentName and ToJson read
 * the top scope, so at least one scope must have been pushed.
 */
namespace SqlFunctions
{
	internal class JsonWriter
	{
		public JsonWriter()
		{
			this.scopes = new TypedList<JsonScope>();
			this.depth = -1;
		}

		public bool IsEmpty()
		{
			bool empty = this.depth < 0;
			return empty;
		}

		public int GetCount()
		{
			int count = this.depth + 1;
			return count;
		}

		public void PushScope(string name)
		{
			this.scopes.Add(new JsonScope(name, this.pretty));
			this.depth++;
		}

		public void PopScope()
		{
			// The top scope's current node loses its children before the scope is removed.
			this.scopes.PeekAt(this.depth).Finish();
			this.scopes.TakeAt(this.depth);
			this.depth--;
		}

		public bool IsRoot()
		{
			bool complete = this.scopes.PeekAt(this.depth).IsComplete();
			return complete;
		}

		public string GetCurrentName()
		{
			string name = this.scopes.PeekAt(this.depth).GetName();
			return name;
		}

		public string ToJson()
		{
			string json = this.scopes.PeekAt(this.depth).ToString();
			return json;
		}

		public void WriteStringToAll(string name)
		{
			for (int index = 0; index <= this.depth; index++)
			{
				this.scopes.PeekAt(index).AddValue(name);
			}
		}

		public void EndAllObjects()
		{
			for (int index = 0; index <= this.depth; index++)
			{
				this.scopes.PeekAt(index).EndObject();
			}
		}

		public void AddArrayItemToAll(string name)
		{
			for (int index = 0; index <= this.depth; index++)
			{
				this.scopes.PeekAt(index).AddArray(name);
			}
		}

		public void EndAllArrays()
		{
			for (int index = 0; index <= this.depth; index++)
			{
				this.scopes.PeekAt(index).EndArray();
			}
		}

		public void AddPairToAll(string name, string value)
		{
			for (int index = 0; index <= this.depth; index++)
			{
				this.scopes.PeekAt(index).AddProperty(name, value);
			}
		}

		private TypedList<JsonScope> scopes;

		private int depth = -1;

		private bool pretty = true;
	}
}
