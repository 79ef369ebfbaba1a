using MelmeTro;
using CodeBuilder = Asn1Codec.CodeBuilder;
using Directive = Asn1Codec.ElementBase;
using OperationInfo = Asn1Codec.OperationInfo;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
	/// <summary>
	/// The mirorel:script keyword: the root keyword of every script (the role of 002's KeywordBase).
	/// A script read from source runs the keywords under its node; a nested script block
	/// (method="get", "post", ...) runs them only when the request's HTTP method is one of the
	/// block's methods. The info and cache keywords directly under it describe and cache the script.
	/// </summary>
	internal sealed class ODataSessionInfo : Directive
	{
		private readonly FeedNode element;
		private string method;
		private string language;
		private string directory;
		private string path;

		public ODataSessionInfo(FeedNode node)
		{
			element = node;
			ListEnumerator attributes = node.entries.CreateEnumerator();
			while (attributes.HasNext())
			{
				NamedValue attribute = (NamedValue)attributes.Next();
				string name = attribute.GetLocalName();
				if (ByteConverter.EqualsIgnoreCase(name, "method"))
				{
					method = attribute.GetContent();
				}
				else if (ByteConverter.EqualsIgnoreCase(name, "language"))
				{
					language = attribute.GetContent();
				}
			}
		}

		/// <summary>Runs the keywords under the script node when the request's method is accepted.</summary>
		public void vr(FeedContext context)
		{
			if (!AcceptsMethod(context))
			{
				return;
			}
			context.NotifyListener();
			context.SetDepth(element.kind);
			ListEnumerator children = ((ObjectList)element.GetChildren()).CreateEnumerator();
			while (children.HasNext())
			{
				FeedNode child = (FeedNode)children.Next();
				Directive directive = (Directive)child.tag;
				if (directive != null)
				{
					directive.Execute(context);
				}
			}
		}

		void Directive.Execute(FeedContext context)
		{
			vr(context);
		}

		/// <summary>A nested script block compiles to its keywords under the method check.</summary>
		void Directive.Compile(CodeBuilder builder)
		{
			if (!(builder is DefaultCodeBuilder))
			{
				builder.ThrowUnsupported("mirorel:script");
				return;
			}
			DefaultCodeBuilder code = (DefaultCodeBuilder)builder;
			code.WriteComment("mirorel:script").NewLine();
			code.Write("if (");
			code.WriteConstructorCall("MIRORELScriptKeyWord", new object[] { method, language }).WriteFormat(".acceptsMethod({0})) ", new string[] { code.GetContextName() }).Write("{").NewLine().Indent();
			ListEnumerator children = ((ObjectList)element.GetChildren()).CreateEnumerator();
			while (children.HasNext())
			{
				FeedNode child = (FeedNode)children.Next();
				Directive directive = (Directive)child.tag;
				if (directive != null)
				{
					directive.Compile(builder);
				}
			}
			code.Outdent().Write("}").NewLine();
		}

		/// <summary>
		/// True when the block names no method, or "*", or the request's method is in its
		/// comma-separated list.
		/// </summary>
		private bool AcceptsMethod(FeedContext context)
		{
			if (method == null || method.Trim() == "*")
			{
				return true;
			}
			string requestMethod = new FormatTemplate("[_request.server:REQUEST_METHOD | def('GET')]", (FeedNode)null).Render(context);
			foreach (string name in method.Split(','))
			{
				if (ByteConverter.EqualsIgnoreCase(name.Trim(), requestMethod))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Directory of the script, which relative includes and calls resolve against.</summary>
		public string GetScriptPath()
		{
			return directory;
		}

		/// <summary>Full path of the script file.</summary>
		public string GetScriptName()
		{
			return path;
		}

		public void SetDirectory(string value)
		{
			directory = value;
		}

		public void SetPath(string value)
		{
			path = value;
		}

		/// <summary>The info of the mirorel:info keyword directly under the script node, if there is one.</summary>
		public OperationInfo GetOperation()
		{
			ListEnumerator children = ((ObjectList)element.GetChildren()).CreateEnumerator();
			while (children.HasNext())
			{
				InfoElement info = ((FeedNode)children.Next()).tag as InfoElement;
				if (info != null)
				{
					return info.GetResult();
				}
			}
			return null;
		}

		public object GetOperationInfo()
		{
			return GetOperation();
		}

		public object Y()
		{
			return GetOperation();
		}

		/// <summary>The mirorel:cache keyword directly under the script node, if there is one.</summary>
		public CacheKeywordHandler GetCacheDirective()
		{
			ListEnumerator children = ((ObjectList)element.GetChildren()).CreateEnumerator();
			while (children.HasNext())
			{
				CacheKeywordHandler cache = ((FeedNode)children.Next()).tag as CacheKeywordHandler;
				if (cache != null)
				{
					return cache;
				}
			}
			return null;
		}
	}
}
