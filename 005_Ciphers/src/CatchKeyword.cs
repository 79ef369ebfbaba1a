/*
 * Implements a catch block for call, try, render and script parents. SetException hands in the
 * exception; Emit asks TryPopulateError whether its error text equals the rendered code template
 * (default "*"). On a match it fills a reused error item with message, code and details, links it
 * to the current row and pushes it as the current row, runs the children and pops it again in
 * Cleanup. IsHandled reports the outcome of the last Emit. EmitTo writes code with the same shape,
 * guarded by a shared caught flag.
 */
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class CatchKeyword : Directive
	{
		private FeedNode node;
		private string itemName;
		private MIRORELException exception;
		private const string ErrorItemPrefix = "_error";
		private FeedReader.ParseFrame frame;

		public CatchKeyword(FeedNode b)
		{
			frame.HasValue = false;
			itemName = null;
			node = b;
			frame.HasValue = false;
			StatementParser.CreateStatement(node.GetParent());
			// The parent id must be one of call, try, render or script, otherwise construction
			// fails.
			if (!ObjectStack.AreStringsEqual<string, string>(node.GetParent().GetId(), "call", 54, 72) && !ObjectStack.AreStringsEqual<string, string>(node.GetParent().GetId(), "try", 35, 93) && !ObjectStack.AreStringsEqual<string, string>(node.GetParent().GetId(), "render", 945, 975) && !ObjectStack.AreStringsEqual<string, string>(node.GetParent().GetId(), "script", 155, 229)) {
				throw new LocatedMirorelException("mirorel:catch", Pbkdf2.JoinStrings<string, string, string>("mirorel:catch is not allowed as a child of ", node.GetParent().Name(), ".", 'ɘ', 'ɐ'), node);
			}
			// The code template defaults to "*" and a code attribute replaces it; any other
			// attribute throws.
			frame.Node = new FormatTemplate("*", node);
			ListEnumerator entries = node.entries.CreateEnumerator();
			while (entries.HasNext()) {
				NamedValue entry = (NamedValue)entries.Next();
				string name = entry.GetLocalName();
				string value = entry.GetContent();
				if (ObjectStack.AreStringsEqual<string, string>(name, "code", 248, 134)) {
					frame.Node = new FormatTemplate(value, node);
				} else {
					throw new LocatedMirorelException("mirorel:catch", "Unknown attribute " + name + ".", node);
				}
			}
		}

		/// <summary>
		/// True only after an Emit whose exception matched; SetException resets it to false.
		/// </summary>
		public bool IsHandled()
		{
			return frame.HasValue;
		}

		public void Emit(FeedContext b)
		{
			b.NotifyListener();
			b.SetDepth(node.kind);
			// With no exception set nothing runs and the handled flag keeps its previous value.
			if (exception != null) {
				frame.HasValue = TryPopulateError(this, exception, b);
				if (frame.HasValue) {
					try {
						ListEnumerator children = ((ObjectList)node.GetChildren()).CreateEnumerator();
						while (children.HasNext()) {
							FeedNode child = (FeedNode)children.Next();
							Directive directive = (Directive)child.tag;
							if (directive != null) {
								directive.Execute(b);
							}
						}
					}
					finally {
						// The finally pops the pushed error row even when a child directive
						// throws.
						Cleanup(this, b);
					}
				}
			}
		}

		void Directive.Execute(FeedContext b)
		{
			Emit(b);
		}

		public static bool TryPopulateError(CatchKeyword b, MIRORELException e, FeedContext g)
		{
			if (e == null) {
				return false;
			}
			// Templates with formatters are rendered again for every call; a plain template is
			// rendered once and kept in frame.Text.
			if (b.frame.Node.HasFormatters() || b.frame.Text == null) {
				b.frame.Text = b.frame.Node.Render(g);
			}
			if (StringUtil.AreEqualNormalized(LibraryResolver.ImportEntry.GetErrorText<MIRORELException>(e, 'ģ', 336), b.frame.Text)) {
				string message = UshortKeyEncryptor.ReadErrorMessage<MIRORELException>(e, 763, 746);
				object row = g.GetCurrentRow();
				// The error item is created on first match with a unique "_error"-prefixed name
				// and reused on later matches.
				if (b.frame.Parent == null || b.itemName == null) {
					b.itemName = g.GenerateUniqueName(ErrorItemPrefix);
					b.frame.Parent = (AnnotationSource)g.GetOrCreateItem(b.itemName);
				}
				// The same message is stored under both _description and _message.
				b.frame.Parent.SetValue("_description", message);
				b.frame.Parent.SetValue("_message", message);
				b.frame.Parent.SetValue("_code", LibraryResolver.ImportEntry.GetErrorText<MIRORELException>(e, 'Ù', 170));
				b.frame.Parent.SetValue("_details", LibraryResolver.ImportEntry.GetErrorText<MIRORELException>(e, '\u0007', 115));
				// Linking to the previous row and then pushing makes the error item the current
				// row for the children.
				b.frame.Parent.LinkTo((AnnotationSource)row);
				g.PushRow(b.frame.Parent);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Assumes TryPopulateError returned true, so a row was pushed and frame.Parent exists.
		/// </summary>
		public static void Cleanup(CatchKeyword b, FeedContext e)
		{
			e.PopRow();
			b.frame.Parent.SetOwner(null);
			b.frame.Parent.Reset();
		}

		public void SetException(MIRORELException b)
		{
			frame.HasValue = false;
			exception = b;
		}

		/// <summary>
		/// Without a node; null code text leaves the code template unset.
		/// </summary>
		public CatchKeyword(string b)
		{
			frame.HasValue = false;
			itemName = null;
			if (b != null) {
				frame.Node = new FormatTemplate(b, (FeedNode)null);
			}
		}

		public void EmitTo(CodeBuilder b)
		{
			if (b is DefaultCodeBuilder) {
				this.EmitCode((DefaultCodeBuilder)b);
			} else {
				b.ThrowUnsupported("mirorel:catch");
			}
		}

		void Directive.Compile(CodeBuilder b)
		{
			EmitTo(b);
		}

		private void EmitCode(DefaultCodeBuilder b)
		{
			if (node != null) {
				b.WriteExpression(node).NewLine();
			}
			string handler = b.DeclareVariable("MIRORELCatchKeyWord", new object[]{ frame.Node });
			b.EndStatement();
			// The generated condition skips this handler once the caught variable is set, and the
			// body sets it, so a later catch sharing that variable does not run after a match.
			b.WriteFormat(Pbkdf2.JoinStrings<string, string, string>("if (!", b.GetVariable("caughtEx"), " && MIRORELCatchKeyWord.Exec({0}, {1}, {2})) ", 'Ƀ', 'ɋ'), new string[]{
				handler,
				b.GetVariable("exr"),
				b.GetContextName()
			}).Write("{").NewLine().Indent();
			b.Write(b.GetVariable("caughtEx")).Write(" = true").EndStatement();
			b.Write("try {").NewLine().Indent();
			ListEnumerator children = ((ObjectList)node.GetChildren()).CreateEnumerator();
			while (children.HasNext()) {
				FeedNode child = (FeedNode)children.Next();
				Directive directive = (Directive)child.tag;
				if (directive != null) {
					directive.Compile(b);
				}
			}
			// Generated finally calls Cleanup to pop the error row, matching the runtime path.
			b.Outdent().Write("} finally {").NewLine().Indent();
			b.WriteFormat("MIRORELCatchKeyWord.Cleanup({0}, {1})", new string[]{
				handler,
				b.GetContextName()
			}).EndStatement();
			b.Outdent().Write("}").NewLine();
			// The first brace closes the generated try/finally, the second the enclosing if.
			b.Outdent().Write("}").NewLine();
		}

	}
}
