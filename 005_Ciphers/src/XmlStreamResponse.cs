/*
 * Writes feed output and parses info elements. ResponseWriter sends either a byte payload or an
 * "ERROR:" message to the context's Content stream and then finishes it, turning I/O failures into
 * mirorel:write_response errors. Its interface members forward to the public methods, and only
 * CompleteWriting produces output. InfoElement reads a node's attributes in its constructor,
 * rebuilds them as mirorel:info text and loads that into an OperationInfo. Executing the element
 * only notifies and sets depth, and compiling it emits the node and a comment.
 */
using System;
using System.IO;
using System.Net.Sockets;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class ResponseWriter : IFeedHandler, IMetadataHandler
	{
		public void Initialize(FeedContext context, AnnotationSource source)
		{
		}

		/// <summary>
		/// Writes only when Content exists and Payload is a byte array, then calls Finish, so a
		/// stream is finished only after something was written.
		/// </summary>
		public void WriteBytes(FeedContext context)
		{
			object data = context.OutputOptions.Payload;
			SystemException error;
			try
			{
				// A true flag means skip: a string Payload or a null Content yields no output and
				// no error.
				bool flag = context.Content == null || !(data is byte[]);
				if (!flag)
				{
					context.Content.Write(data as byte[]);
					context.Content.Finish();
				}
			}
			catch (IOException e)
			{
				error = e;
				// Only I/O failures are wrapped, as mirorel:write_response; any other exception from
				// the stream reaches the caller unchanged.
				throw new MIRORELException("mirorel:write_response", MelmeTro.BeldeVio.ListFeeds.ConcatStrings("The MelmeTro Engine failed to write to the response because of the following error. ", CodecException.GetMessage(error as IOException), 123, 0));
			}
		}

		/// <summary>
		/// Encodes "ERROR:" plus the exception message as UTF-8 and writes it, skipping the write
		/// when Content or e is null; IOException is wrapped the same way as in WriteBytes.
		/// </summary>
		public void WriteError(FeedContext context, MIRORELException e)
		{
			object error;
			try
			{
				bool flag = context.Content == null || (object)e == null;
				if (!flag)
				{
					context.Content.Write(EncodingUtilities.EncodeUtf8(MelmeTro.BeldeVio.ListFeeds.ConcatStrings("ERROR:", CodecException.GetMessage(e), 285, 358)));
					context.Content.Finish();
				}
			}
			catch (IOException ioError)
			{
				error = ioError;
				throw new MIRORELException("mirorel:write_response", MelmeTro.BeldeVio.ListFeeds.ConcatStrings("The MelmeTro Engine failed to write to the response because of the following error. ", CodecException.GetMessage(error as IOException), 450, 441));
			}
		}

		public void Close(FeedContext context)
		{
		}

		/// <summary>
		/// Routes to Initialize, whose body is empty, so metadata entries produce no output.
		/// </summary>
		void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
		{
			Initialize(context, item);
		}

		/// <summary>
		/// Routes to Close, which is empty, so no response headers are set here.
		/// </summary>
		void IFeedHandler.SetResponseHeaders(FeedContext context)
		{
			Close(context);
		}

		/// <summary>
		/// This is the only interface path that writes the payload.
		/// </summary>
		void IFeedHandler.CompleteWriting(FeedContext context)
		{
			WriteBytes(context);
		}
	}

	internal sealed class InfoElement : Directive
	{
		private FeedNode node;

		private OperationInfo info = null;

		/// <summary>
		/// All parsing happens here, and its failures surface as LocatedMirorelException tied to
		/// this node.
		/// </summary>
		public InfoElement(FeedNode element)
		{
			node = element;
			// Every setting defaults to empty except treatAs, which defaults to "list"; validate
			// stays -1 while the attribute is absent, which later keeps it out of the rebuilt
			// text.
			System.Collections.IEnumerable description = "";
			ICloneable keywords = "";
			System.IConvertible title = "";
			System.Collections.IEnumerable treatAs = "list";
			IComparable<string> url = "";
			System.Collections.IEnumerable properties = "";
			int validate = -1;
			System.Collections.Generic.IEnumerable<char> compileOptions = "";
			IEquatable<string> connection = "";
			IEquatable<string> restrictUser = "";
			System.Collections.IEnumerable restrictRole = "";
			KeyValueMap<string, string> otherAttributes = new KeyValueMap<string, string>();
			StatementParser.CreateStatement(node.GetParent());
			ListEnumerator enumerator = node.entries.CreateEnumerator();
			while (enumerator.HasNext())
			{
				RO attribute = (NamedValue)enumerator.Next();
				string text = (string)(attribute as NamedValue).GetLocalName();
				IComparable value = (attribute as NamedValue).GetContent();
				// desc, title and url are tested on the raw name, while the later names pass
				// through TransformValue first; a name matching an earlier branch never reaches a
				// later one.
				if (ZipEntryMetadata.EvaluateStringCondition(text, "desc", 19, 98))
				{
					description = (value as string);
				}
				else if (ZipEntryMetadata.EvaluateStringCondition(text, "title", 887, 774))
				{
					title = (string)value;
				}
				else if (ZipEntryMetadata.EvaluateStringCondition(text, "url", 260, 373))
				{
					url = (string)value;
				}
				else if (ObjectStack.AreStringsEqual(CsvWriter.TransformValue(text, 545, 571), "treatas", 54, 72))
				{
					treatAs = (value as string);
				}
				else if (ObjectStack.AreStringsEqual(CsvWriter.TransformValue(text, 835, 857), "keywords", 232, 150))
				{
					keywords = (string)value;
				}
				else if (ZipEntryMetadata.EvaluateStringCondition(CsvWriter.TransformValue(text, 975, 981), "prop", 419, 466))
				{
					properties = (value as string);
				}
				else if (ObjectStack.AreStringsEqual(CsvWriter.TransformValue(text, 661, 655), "validate", 208, 174))
				{
					// The result is 1 only when the transformed value equals "true"; "yes", for
					// example, gives 0 and is later written as validate="false".
					validate = (ObjectStack.AreStringsEqual(CsvWriter.TransformValue((string)value, 48, 42), "true", 750, 656) ? 1 : 0);
				}
				else if (ObjectStack.AreStringsEqual(CsvWriter.TransformValue(text, 888, 866), "compileoptions", 600, 550))
				{
					compileOptions = (string)value;
				}
				else if (ObjectStack.AreStringsEqual(CsvWriter.TransformValue(text, 353, 379), "connection", 698, 708))
				{
					connection = (value as string);
				}
				else if (ObjectStack.AreStringsEqual(CsvWriter.TransformValue(text, 233, 243), "restrictuser", 702, 704))
				{
					restrictUser = (string)value;
				}
				else if (ObjectStack.AreStringsEqual(CsvWriter.TransformValue(text, 612, 638), "restrictrole", 737, 671))
				{
					restrictRole = (value as string);
				}
				else
				{
					// A name matching no branch is accepted only with the prefix "other" and is
					// stored under "other:" plus the name; anything else throws.
					if (!ObjectStack.AreStringsEqual((attribute as NamedValue).GetPrefix(), "other", 397, 499))
					{
						throw new LocatedMirorelException("mirorel:info", Pbkdf2.JoinStrings("Attribute ", text, " is not recognized by Info keyword.", '˪', 'ˢ'), node);
					}
					otherAttributes.I(MelmeTro.BeldeVio.ListFeeds.ConcatStrings("other:", text as string, 884, 783), (string)value);
				}
			}
			// The collected settings are turned back into mirorel:info element text so that
			// OperationInfo parses them the same way it parses stored info.
			try
			{
				TextBuilder builder = new TextBuilder();
				// Each value goes through EscapeXml so that quotes or angle brackets inside it
				// stay within the attribute.
				builder.AppendString("<mirorel:info description=\"").AppendString(StringUtil.EscapeXml((string)description));
				builder.AppendString("\" keywords=\"").AppendString(StringUtil.EscapeXml(keywords as string));
				builder.AppendString("\" title=\"").AppendString(StringUtil.EscapeXml(title as string));
				builder.AppendString("\" treatas=\"").AppendString(StringUtil.EscapeXml(treatAs as string));
				builder.AppendString("\" url=\"").AppendString(StringUtil.EscapeXml((string)url));
				builder.AppendString("\" properties=\"").AppendString(StringUtil.EscapeXml((string)properties));
				builder.AppendString("\" compileoptions=\"").AppendString(StringUtil.EscapeXml((string)compileOptions));
				builder.AppendString("\" connection=\"").AppendString(StringUtil.EscapeXml((string)connection));
				builder.AppendString("\" restrictuser=\"").AppendString(StringUtil.EscapeXml(restrictUser as string));
				builder.AppendString("\" restrictrole=\"").AppendString(StringUtil.EscapeXml((string)restrictRole));
				ListEnumerator keys = otherAttributes.M();
				while (keys.HasNext())
				{
					string key = (string)keys.Next();
					// Keys already carry the "other:" prefix, so they are written as prefixed
					// attributes after the fixed ones.
					builder.AppendString("\" ").AppendString(key).AppendString("=\"").AppendString(StringUtil.EscapeXml(otherAttributes.I(key)));
				}
				// Closes the last attribute's quote; validate is appended only when it was given.
				builder.AppendString("\" ");
				if (validate != -1)
				{
					builder.AppendString("validate=\"").AppendString((validate == 1) ? "true" : "false").AppendString("\" ");
				}
				builder.AppendString(">");
				ObjectList children = (ObjectList)node.GetChildren();
				enumerator = children.CreateEnumerator();
				while (enumerator.HasNext())
				{
					FeedNode child = (FeedNode)enumerator.Next();
					// Only children tagged with a PrintRenderer contribute body text; isLiteral is
					// set before rendering, and other children are skipped.
					if (child.tag is PrintRenderer)
					{
						PrintRenderer renderer = (PrintRenderer)child.tag;
						renderer.isLiteral = true;
						builder.AppendString(PrintRenderer.RenderString(renderer, null));
					}
				}
				builder.AppendString("</mirorel:info>");
				// The OperationInfo is named from the file name of node.context.bfn and then
				// filled from the rebuilt text.
				info = new OperationInfo(StringUtil.GetFileName(node.context.bfn));
				info.LoadFromText(builder.ToString());
			}
			catch (MIRORELException ex)
			{
				// Keeps the message but reports it against this node.
				throw new LocatedMirorelException("mirorel:info", ex.GetMessage(), node);
			}
		}

		/// <summary>
		/// Running the element does no info work, only notifying the listener and setting the depth
		/// from the node's kind.
		/// </summary>
		public void WriteInfo(FeedContext context)
		{
			context.NotifyListener();
			context.SetDepth(node.kind);
		}

		/// <summary>
		/// Returns the OperationInfo built in the constructor unless SetResult has replaced it.
		/// </summary>
		public OperationInfo GetResult()
		{
			return info;
		}

		public void SetResult(OperationInfo result)
		{
			info = result;
		}

		/// <summary>
		/// Only DefaultCodeBuilder is handled; any other builder gets ThrowUnsupported for
		/// mirorel:info.
		/// </summary>
		public void Visit(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				EmitInfo((DefaultCodeBuilder)builder);
				return;
			}
			builder.ThrowUnsupported("mirorel:info");
		}

		private void EmitInfo(DefaultCodeBuilder builder)
		{
			// The node is written only when present, while the comment line is always emitted.
			if (node != null)
			{
				builder.WriteExpression(node).NewLine();
			}
			builder.WriteComment("There is nothing to be done when Info Executes").NewLine();
		}
		/// <summary>
		/// Execute and Compile forward to WriteInfo and Visit.
		/// </summary>
		void Directive.Execute(FeedContext context)
		{
			WriteInfo(context);
		}

		void Directive.Compile(CodeBuilder builder)
		{
			Visit(builder);
		}
	}
}
