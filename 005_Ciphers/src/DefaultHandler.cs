/*
 * Directive for a mirorel:default node, accepted only under a mirorel:select parent. Executing it
 * runs each child directive in list order, and compiling it writes a marker comment and then
 * compiles the same children. It also holds two small helpers, one for an HTTP request's Accept
 * header and one that creates a database command.
 */
using MelmeTro;
using System.Data.Common;
using System.Net;

namespace Ciphers
{
	internal sealed class DefaultHandler : Directive
	{
		private AesKeyDeriver.KeyContext holder = new AesKeyDeriver.KeyContext();

		/// <summary>
		/// CreateStatement is called on the parent before the check; a parent with any other name
		/// throws, located at this node.
		/// </summary>
		public DefaultHandler(FeedNode element)
		{
			holder.Context = element;
			StatementParser.CreateStatement(holder.Context.GetParent());
			if (!ObjectStack.AreStringsEqual<string, string>(holder.Context.GetParent().Name(), "mirorel:select", 758, 648))
			{
				throw new LocatedMirorelException("mirorel:default", "mirorel:default cannot be a child of " + holder.Context.GetParent().Name() + ".", holder.Context);
			}
		}

		public void Process(FeedContext context)
		{
			context.NotifyListener();
			context.SetDepth(holder.Context.kind);
			// Children run in list order; any child whose tag is not a Directive is skipped.
			ObjectList list = (ObjectList)holder.Context.GetChildren();
			ListEnumerator enumerator = (ListEnumerator)list.CreateEnumerator();
			while (enumerator.HasNext())
			{
				FeedNode child = (FeedNode)enumerator.Next();
				Directive directive = child.tag as Directive;
				if (directive != null)
				{
					directive.Execute(context);
				}
			}
		}

		/// <summary>
		/// Only DefaultCodeBuilder is handled; other builders are rejected through
		/// ThrowUnsupported.
		/// </summary>
		public void Emit(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				EmitDefault((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowUnsupported("mirorel:default");
			}
		}

		private void EmitDefault(DefaultCodeBuilder builder)
		{
			builder.WriteComment("mirorel:default").NewLine();
			ObjectList list = (ObjectList)holder.Context.GetChildren();
			ListEnumerator enumerator = (ListEnumerator)list.CreateEnumerator();
			while (enumerator.HasNext())
			{
				FeedNode child = (FeedNode)enumerator.Next();
				Directive directive = child.tag as Directive;
				if (directive != null)
				{
					directive.Compile(builder);
				}
			}
		}

		/// <summary>
		/// Because of the as cast, Accept is set to accept when it is a string and to null
		/// otherwise.
		/// </summary>
		internal static void SetAccept<T0, T1>(T0 request, T1 accept, int seed1, short seed2) where T0 : HttpWebRequest where T1 : class
		{
			request.Accept = accept as string;
		}

		internal static DbCommand CreateDbCommand<T0>(T0 connection, int seed1, short seed2) where T0 : DbConnection
		{
			return connection.CreateCommand();
		}
		void Directive.Execute(FeedContext context)
		{
			Process(context);
		}

		void Directive.Compile(CodeBuilder builder)
		{
			Emit(builder);
		}
	}
}
