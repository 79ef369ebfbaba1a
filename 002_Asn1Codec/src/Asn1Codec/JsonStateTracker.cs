using System.Text;

namespace Asn1Codec {
	/// <summary>
	/// Tracks the JSON writer's position and state in a document, so that the writer
	/// knows which type of document element it may write next.
	/// </summary>
	internal sealed partial class JsonStateTracker {
		
		#region Fields

		/// <summary>
		/// StringBuilder used as a temp string holder
		/// </summary>
		private StringBuilder builder;

		/// <summary>
		/// Specifies the state of the writer when no scope is open
		/// </summary>
		private int defaultState;

		/// <summary>
		/// Holds the stack of open scopes and the current scope
		/// </summary>
		private ProgressNotifier.ProviderBinding binding;

		#endregion

		#region Methods

		/// <summary>
		/// Opens a new object or array scope in the document
		/// </summary>
		public void PushScope(int type) {
			// Any other type is ignored, so only objects and arrays become scopes.
			if (type == 0 || type == 1) {
				this.binding.provider.Add(new WriterScope(type));
				this.binding.callback = (WriterScope) this.binding.provider.PeekItem(this.binding.provider.GetCount() - 1);
			}
		}

		/// <summary>
		/// Closes the current scope in the document
		/// </summary>
		public void PopScope() {
			if (this.binding.provider.GetCount() > 0) {
				this.binding.provider.RemoveAtIndex(this.binding.provider.GetCount() - 1);
				// Closing the outermost scope marks the document complete (state 4) so nothing
				// more can be written.
				this.binding.callback = (this.binding.provider.GetCount() > 0) ? (WriterScope) this.binding.provider.PeekItem(this.binding.provider.GetCount() - 1) : null;
				if (this.binding.callback == null) {
					this.defaultState = 4;
				}
			}
		}

		public void IncrementCount() {
			this.binding.callback.ItemCount++;
		}

		/// <summary>
		/// Valid only while a scope is open; with none open this dereferences null.
		/// </summary>
		public int GetCount() {
			return this.binding.callback.ItemCount;
		}

		public bool HasScope() {
			return (this.binding.callback != null);
		}

		public void Reset() {
			this.binding.provider.Clear();
			this.binding.callback = null;
			this.defaultState = 0;
		}

		public int GetState() {
			int num;
			if (this.binding.callback != null) {
				num = this.binding.callback.ExpectedState;
			} else {
				num = this.defaultState;
			}
			return num;
		}

		public void SetState(int value) {
			if (this.binding.callback != null) {
				this.binding.callback.ExpectedState = value;
				return;
			}
			this.defaultState = value;
		}

		/// <summary>
		/// Normalizes a number, removing leading zeros
		/// </summary>
		public string FormatNumber(string value) {
			this.builder.Length = 0;
			ByteBuffer3 buffer = new ByteBuffer3();
			buffer.x(value);
			buffer.i();
			string result;
			if (buffer.Q() == 0) {
				result = buffer.o();
			} else {
				bool negative = false;
				bool onlyZeros = true;
				int i = 0;
				while (i < buffer.Q() && onlyZeros) {
					char c = buffer.hx(i);
					if (c == '-') {
						negative = true;
					} else if (c != '0') {
						onlyZeros = false;
						if (c == '.' || c == 'e' || c == 'E') {
							i--;
						}
						if (i < 0) {
							i = 0;
						}
						break;
					}
					i++;
				}
				if (onlyZeros) {
					this.builder.Append("0");
					result = this.builder.ToString();
				} else {
					if (negative) {
						this.builder.Append('-');
					}
					this.builder.Append(buffer.o().Substring(i));
					result = this.builder.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Escapes the characters of a string value for JSON output
		/// </summary>
		public string EscapeString(string value) {
			this.builder.Length = 0;
			string text = "0123456789ABCDEF";
			for (int i = 0; i < value.Length; i++) {
				char c = value[i];
				if (c == '"' || c == '\\' || c == '/') {
					this.builder.Append('\\');
				}
				if (c == '\b') {
					this.builder.Append("\\b");
				} else if (c == '\f') {
					this.builder.Append("\\f");
				} else if (c == '\n') {
					this.builder.Append("\\n");
				} else if (c == '\r') {
					this.builder.Append("\\r");
				} else if (c == '\t') {
					this.builder.Append("\\t");
				} else if (c < ' ' || (c > '~' && c < 255)) {
					this.builder.Append("\\u00");
					this.builder.Append(text[(c & 255) >> 4]);
					this.builder.Append(text[c & 15]);
				} else {
					this.builder.Append(c);
				}
			}
			return this.builder.ToString();
		}

		public JsonStateTracker() {
			this.binding = new ProgressNotifier.ProviderBinding();
			this.binding.provider = new EntryList();
			this.builder = new StringBuilder();
			this.binding.callback = null;
			this.defaultState = 0;
		}

		#endregion
	}
}
