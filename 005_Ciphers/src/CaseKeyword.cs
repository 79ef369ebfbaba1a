/*
 * Models one case branch inside a select element: the constructor checks the parent, reads the
 * value and match attributes and stores the match mode in state.Offset (0 exact, 1 glob, 2 regex).
 * Test renders the value template against a context and compares a candidate string by that mode.
 * A regex is built once when its template has no formatters, otherwise on each Test. Emit runs the
 * child directives at run time, and EmitMatch writes an if block that builds a case object, calls
 * matches and can set a flag variable; compiling the case alone throws.
 */
using MelmeTro;
using System.Text.RegularExpressions;

namespace Ciphers
{
	internal sealed class CaseKeyword : Directive
	{
		private AesCipher.PendingOperation state;
		private Regex regex;

		public CaseKeyword(FeedNode b)
		{
			state.Owner = b;
			state.Offset = 0;
			StatementParser.CreateStatement(state.Owner.GetParent());
			// A case is valid only directly under a mirorel:select parent; any other parent aborts
			// construction with a located error.
			if (!ObjectStack.AreStringsEqual<string, string>(state.Owner.GetParent().Name(), "mirorel:select", 107, 21)) {
				throw new LocatedMirorelException("mirorel:case", Pbkdf2.JoinStrings<string, string, string>("mirorel:case cannot be within ", state.Owner.GetParent().Name(), ".", 'ȣ', 'ȫ'), state.Owner);
			}

			// Attributes are read in order, so a repeated value or match attribute overwrites the
			// earlier one; any other attribute name throws.
			ListEnumerator entries = state.Owner.entries.CreateEnumerator();
			while (entries.HasNext()) {
				NamedValue entry = (NamedValue)entries.Next();
				string name = entry.GetLocalName();
				string value = entry.GetContent();
				if (ObjectStack.AreStringsEqual<string, string>(name, "value", 809, 855)) {
					state.Handle = new FormatTemplate(value, state.Owner);
				} else if (ObjectStack.AreStringsEqual<string, string>(name, "match", 235, 149)) {
					if (ObjectStack.AreStringsEqual<string, string>(value, "exact", 995, 925)) {
						state.Offset = 0;
					} else if (ObjectStack.AreStringsEqual<string, string>(value, "glob", 1004, 914)) {
						state.Offset = 1;
					} else if (ObjectStack.AreStringsEqual<string, string>(value, "regex", 295, 345)) {
						state.Offset = 2;
					} else {
						throw new LocatedMirorelException("mirorel:case", "The attribute match can only take the values exact, glob and regex.", state.Owner);
					}
				} else {
					throw new LocatedMirorelException("mirorel:case", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute ", name, ".", ';', 'Ͷ'), state.Owner);
				}
			}
			if (state.Handle == null) {
				throw new LocatedMirorelException("mirorel:case", "Attribute value must be specified.", state.Owner);
			}
			// Runs after the attribute loop so the final match mode and template are known.
			CompileRegex();
		}

		private void CompileRegex()
		{
			// Only a regex-mode template without formatters can be rendered up front, which is why
			// a null context is passed; other templates wait for Test.
			if (state.Offset == 2 && !state.Handle.HasFormatters()) {
				try {
					regex = new Regex(state.Handle.Render((FeedContext)null));
				}
				catch (MIRORELException ex) {
					throw new LocatedMirorelException("mirorel:case", UshortKeyEncryptor.ReadErrorMessage<MIRORELException>(ex, 991, 974), state.Owner);
				}
			}
		}

		/// <summary>
		/// Child nodes whose tag holds no directive are skipped.
		/// </summary>
		public void Emit(FeedContext b)
		{
			b.NotifyListener();
			b.SetDepth(state.Owner.kind);
			ListEnumerator children = ((ObjectList)state.Owner.GetChildren()).CreateEnumerator();
			while (children.HasNext()) {
				FeedNode child = (FeedNode)children.Next();
				Directive directive = (Directive)child.tag;
				if (directive != null) {
					directive.Execute(b);
				}
			}
		}

		void Directive.Execute(FeedContext b)
		{
			Emit(b);
		}

		/// <summary>
		/// b is the candidate string, e the context used to render the template; the mode picks
		/// exact equality, wildcard matching or a regex match.
		/// </summary>
		public bool Test(string b, FeedContext e)
		{
			bool result;
			switch (state.Offset) {
				case 0:
					result = ObjectStack.AreStringsEqual<string, string>(b, state.Handle.Render(e), 546, 604);
					break;
				case 1:
					result = WildcardMatcher.MatchPattern(b, state.Handle.Render(e));
					break;
				case 2:
					// A template with formatters can give a new pattern for each context, so it is
					// recompiled each call; a missing regex is built on first use.
					if (state.Handle.HasFormatters() || regex == null) {
						regex = new Regex(state.Handle.Render(e));
					}
					Match match = FinallyElement.MatchPattern<Regex, string>(regex, b, 'ș', 573) as Match;
					result = ImportDirective.IsSuccessfulMatch<Group>(match, 'Σ', 985);
					break;
				// A mode outside 0 to 2, which the second constructor allows, never matches.
				default:
					result = false;
					break;
			}
			return result;
		}

		public void EmitKeyword(CodeBuilder b)
		{
			if (b is DefaultCodeBuilder) {
				EmitStandalone((DefaultCodeBuilder)b);
				return;
			}
			b.ThrowUnsupported("mirorel:case");
		}

		void Directive.Compile(CodeBuilder b)
		{
			EmitKeyword(b);
		}

		public void EmitMatch(CodeBuilder b, string e, string g)
		{
			if (b is DefaultCodeBuilder) {
				EmitCase((DefaultCodeBuilder)b, e, g);
			} else {
				b.ThrowUnsupported("mirorel:case");
			}
		}

		/// <summary>
		/// Takes the mode number and raw template text with no owner node; null text leaves the
		/// template unset.
		/// </summary>
		public CaseKeyword(int b, string e)
		{
			state.Offset = b;
			if (e != null) {
				state.Handle = new FormatTemplate(e, (FeedNode)null);
			}
			CompileRegex();
		}

		private void EmitStandalone(DefaultCodeBuilder b)
		{
			throw new MIRORELException("mirorel:compile", "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
		}

		/// <summary>
		/// e is the expression text passed to matches, g an optional flag variable; with g =
		/// "found" the block ends with "found = true".
		/// </summary>
		private void EmitCase(DefaultCodeBuilder b, string e, string g)
		{
			b.WriteComment("mirorel:case").NewLine();
			b.Write("if (");
			object[] array = new object[2];
			array[0] = state.Offset;
			array[1] = state.Handle;
			b.WriteConstructorCall("MIRORELCaseKeyWord", array).WriteFormat(".matches({0}, {1})) ", new string[]{
				e,
				b.GetContextName()
			}).Write("{").NewLine().Indent();
			ListEnumerator children = ((ObjectList)state.Owner.GetChildren()).CreateEnumerator();
			while (children.HasNext()) {
				FeedNode child = (FeedNode)children.Next();
				Directive directive = (Directive)child.tag;
				if (directive != null) {
					directive.Compile(b);
				}
			}
			if (g != null) {
				b.WriteFormat("{0} = true", new string[]{ g }).EndStatement();
			}
			b.Outdent().Write("}").NewLine();
		}
	}
}
