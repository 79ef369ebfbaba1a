/*
 * Exceptions that carry the location in the feed script where they occurred.
 * LocatedMirorelException adds the file name and a relative line to the message, and also keeps
 * them in fields. BreakException2 is thrown by the break statement with a fixed code and message.
 * It also nests the state record used by AtomFeedWriter.
 */
using System;
using System.Reflection;
using nsoftware.Sys.Internal.Public;
using MelmeTro;

namespace Ciphers
{
	internal partial class LocatedMirorelException : MIRORELException
	{
		internal FeedNode Location;
		internal string FileName = "";
		internal int LineNumber = 0;

		private static string FormatLocation(FeedNode node)
		{
			string text = "";
			// The location text stays empty unless node, context and file path are all present.
			if(node != null && node.context != null && node.context.FilePath != null)
			{
				text = string.Concat(new object[] { "\n File: ", StringUtil.GetFileName(node.context.FilePath), "\n Line: ", node.kind - node.context.StartLine });
			}
			return text;
		}

		internal LocatedMirorelException(string code, string message, FeedNode node) : base(code, message, FormatLocation(node))
		{
			if(node != null && node.context != null)
			{
				FileName = StringUtil.GetFileName(node.context.FilePath);
				// The line is relative to the context's start: kind 42 with StartLine 10 gives 32.
				LineNumber = node.kind - node.context.StartLine;
			}
			Location = node;
		}


	}

	internal sealed partial class BreakException2 : LocatedMirorelException
	{
		public BreakException2(FeedNode node) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", node)
		{
		}



		internal sealed class WriterState
		{
			internal AnnotationSource Feed;
			internal XmlNamespaceDeclaration Values;
			internal OperationInfo Operation;
		}
	}
}
