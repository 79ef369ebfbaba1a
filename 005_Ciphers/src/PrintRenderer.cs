/*
 * Carries the text of a print directive and, when executed, renders it either literally or as a
 * template evaluated against the feed context. The resulting bytes are written to the context's
 * source stream, and to the content stream too when `printToFeed` is set. It is built either from
 * a feed node, whose attributes are checked, or from text and two flags. When compiled it emits
 * code that rebuilds an equivalent renderer, splitting long text into chunks.
 */
namespace Ciphers
{
	using System;

	using MelmeTro;
	using MelmeTro.FeedOps;

	internal sealed class PrintRenderer : Directive
	{
		/// <summary>
		/// 0x8000 is 32768 characters: text up to this length is emitted as one literal, and longer
		/// text is emitted in pieces of this size.
		/// </summary>
		private const int ChunkSize = 0x8000;

		internal bool isLiteral;
		private FeedNode node;
		internal bool printToFeed;

		/// <summary>
		/// `Identifier` accumulates the directive text; `Payload` holds the template parsed from it
		/// on first render.
		/// </summary>
		private SignerInfosSetEncoder.SetEntry state;

		public PrintRenderer(FeedNode source)
		{
			this.state.Identifier = new TextBuilder();
			this.isLiteral = false;
			printToFeed = false;

			this.node = source;

			// The node's `nameIndex` value starts the text; `Append` adds more later.
			this.state.Identifier.AppendString(node.nameIndex);

			var entries = node.entries.CreateEnumerator();
			while (entries.HasNext())
			{
				var attribute = (NamedValue)entries.Next();

				var name = attribute.GetLocalName() as string;

				var value = attribute.GetContent() as string;

				// A `printtofeed` or `literal` attribute counts only when its value passes the
				// check against "true". Any other attribute, and either of these two with another
				// value, reaches the throw.
				if (ByteConverter.EqualsIgnoreCase(name, "printtofeed") && ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 167, 189), "true", 960, 958))
				{
					printToFeed = true;
				}
				else if (ByteConverter.EqualsIgnoreCase(name, "literal") && ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(value, 953, 931), "true", 806, 856))
				{
					this.isLiteral = true;
				}
				else
					throw new LocatedMirorelException("mirorel:print", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute \"", name, "\".", '˙', 'ˑ'), this.node);
			}
		}

		internal void Append(string text)
		{
			this.state.Identifier.AppendString(text);
		}

		public void Write(FeedContext context)
		{
			// The listener is notified and the depth is set from the node before anything is
			// rendered.
			context.NotifyListener();
			context.SetDepth(this.node.kind);
			WriteTo(this, context);
		}

		public static void WriteTo(PrintRenderer renderer, FeedContext context)
		{
			try
			{
				var data = RenderBytes(renderer, context, MIRORELEngine.outputPlatformEncodedStrings);
				// A null render result writes nothing to either stream.
				if (data == null)
					return;

				// The source stream is written only when it is a `StreamWrapper`; the content
				// stream receives the same bytes only for `printToFeed`.
				var source = context.GetSourceStream() as StreamWrapper;
				if (source != null)
				{
					source.Write(data);
				}

				if (renderer.printToFeed)
				{
					if (context.Content != null)
					{
						context.Content.Write(data);
					}
				}
			}
			catch (Exception err)
			{
				// Every failure, including encoding and stream errors, is rethrown with the
				// directive's node attached.
				throw new LocatedMirorelException("mirorel:print", CodecException.GetMessage(err), renderer.node);
			}
		}

		internal static byte[] RenderBytes(PrintRenderer renderer, FeedContext context, bool platformEncoded)
		{
			byte[] bytes = null;
			var text = RenderString(renderer, context);

			if (text != null)
			{
				// The flag selects UTF-8 or the helper's own charset encoding.
				if (platformEncoded)
					bytes = EncodingUtilities.EncodeUtf8(text);
				else
					bytes = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(text);
			}

			return bytes;
		}

		public string GetText()
		{
			var text = MIRORELItemSorter.ConvertToString<object>(state.Identifier, 707, 732);
			return text;
		}

		internal static string RenderString(PrintRenderer renderer, FeedContext context)
		{
			string text = "";

			if( renderer.isLiteral ) {
				text = MIRORELItemSorter.ConvertToString<object>(renderer.state.Identifier, 206, 209);
			} else {
				// The template is parsed once and cached, so text appended after the first render
				// does not change later renders.
				if( renderer.state.Payload == null )
					renderer.state.Payload = new FormatTemplate(MIRORELItemSorter.ConvertToString<object>(renderer.state.Identifier, 158, 129), renderer.node, false);
				text = renderer.state.Payload.Render(context);
			}

			return text;
		}

		/// <summary>
		/// Unlike the node constructor, no attributes are checked here, and no node is set.
		/// </summary>
		public PrintRenderer(string text, bool toFeed, bool literal)
		{
			this.state.Identifier = new TextBuilder();

			this.isLiteral = false;
			printToFeed = false;

			this.state.Identifier.AppendString(text);

			this.printToFeed = toFeed;
			this.isLiteral = literal;
		}

		public void Emit(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				EmitCode((DefaultCodeBuilder)builder);
			}
			else
			{
				// Only `DefaultCodeBuilder` can compile this directive; other builders are asked
				// to report it as unsupported.
				builder.ThrowUnsupported("mirorel:print");
			}
		}

		private void EmitCode(DefaultCodeBuilder builder)
		{
			builder.WriteComment(MIRORELItemSorter.ConvertToString<object>(this.state.Identifier, 610, 637)).NewLine();

			// Text of 70000 characters exceeds the limit, so chunks start at offsets 0, 32768 and
			// 65536, and the last one is cut by `Minimum` to 4464 characters.
			if (this.state.Identifier.Length <= ChunkSize)
			{
				builder.Write("MIRORELPrintKeyWord.Exec(");
				builder.WriteConstructorCall("MIRORELPrintKeyWord", new object[] { MIRORELItemSorter.ConvertToString<object>(this.state.Identifier, 612, 635), this.printToFeed, this.isLiteral }).Write(", ");
				builder.WriteContext().Write(")").EndStatement();
			}
			else
			{
				var buffer = new CipherInitializer();
				// A fresh variable name is taken from the builder so that several chunked prints
				// in one output do not collide.
				buffer.Suffix = builder.NextVariableIndex("buffer");
				builder.Write("String ").Write(buffer.Suffix).Write(" = \"\"").EndStatement();

				for (var offset = 0; offset < this.state.Identifier.Length; offset += ChunkSize)
				{
					builder.Write(buffer.Suffix).Write(" += ").WriteStringLiteral(ByteConverter.SubstringRange(this.state.Identifier, offset, SpecialFolderEntry.Minimum(this.state.Identifier.Length, offset + ChunkSize, 855, 832))).EndStatement();
				}

				builder.Write("MIRORELPrintKeyWord.Exec(");
				builder.WriteConstructorCall("MIRORELPrintKeyWord", new object[] { buffer, this.printToFeed, this.isLiteral }).Write(", ");
				builder.WriteContext().Write(")").EndStatement();
			}
		}

		internal static bool IsAuthenticated<T0>(T0 identity, int seed, int salt) where T0 : System.Security.Principal.WindowsIdentity
		{
			return identity.IsAuthenticated;
		}
		/// <summary>
		/// Execution and compilation go through `Write` and `Emit`.
		/// </summary>
		void Directive.Execute(FeedContext context)
		{
			Write(context);
		}

		void Directive.Compile(CodeBuilder builder)
		{
			Emit(builder);
		}
	}
}
