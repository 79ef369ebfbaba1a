/*
 * Maps names to types through the request's filter chain and creates instances as operations,
 * formatters, item formatters, feed formatters or compiled scripts. Every Load method except
 * LoadFunction goes through CreateInstance, which builds an object with Activator and keeps it
 * only if GetKind puts it in the requested kind. The Load methods report a type that cannot be
 * found as a named not-found error. LoadFunction returns a method instead and keeps it in a static
 * cache shared by all factory instances.
 */
namespace SqlFunctions
{
	using System;
	using System.Collections;
	using System.Reflection;

	internal sealed class ServiceFactory
	{
		/// <summary>
		/// These kind codes are compared with GetKind's result; the -1 that GetKind returns for
		/// other types matches none of them.
		/// </summary>
		private const int OperationKind = 1;
		private const int FormatterKind = 2;
		private const int ItemFormatterKind = 3;
		private const int FeedFormatterKind = 4;
		private const int CompiledScriptKind = 5;

		/// <summary>
		/// Guards functionCache, which is static and therefore shared across threads and factory
		/// instances.
		/// </summary>
		private static object syncRoot = new object();
		private static Hashtable functionCache = new Hashtable();

		public ServiceFactory()
		{
		}

		public Definition LoadOperation(string name, RequestContext context)
		{
			object instance = this.FindInstance(name, OperationKind, context);
			if (instance == null)
			{
				throw new NamedException("mirorel:load_operation", "The operation '" + name + "' could not be found.");
			}
			return (Definition) instance;
		}

		public RssFormatterBase LoadFormatter(string name, RequestContext context)
		{
			object instance = this.FindInstance(name, FormatterKind, context);
			if (instance == null)
			{
				throw new NamedException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (RssFormatterBase) instance;
		}

		public IOutputHandler LoadItemFormatter(string name, RequestContext context)
		{
			object instance = this.FindInstance(name, ItemFormatterKind, context);
			if (instance == null)
			{
				throw new NamedException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (IOutputHandler) instance;
		}

		public ContentProvider LoadFeedFormatter(string name, RequestContext context)
		{
			object instance = this.FindInstance(name, FeedFormatterKind, context);
			if (instance == null)
			{
				throw new NamedException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (ContentProvider) instance;
		}

		public Handler LoadCompiledScript(string name, RequestContext context)
		{
			// Only the given name is tried, without the fallbacks FindInstance uses. A type that
			// is found but is not a compiled script makes CreateInstance return null, and that
			// null is returned.
			BoundType bound = context.GetFilterChain().rH(name, CompiledScriptKind);
			if (bound == null || bound.ClrType == null)
			{
				throw new NamedException("mirorel:load_compiled_script", "The compiled script type '" + name + "' could not be found.");
			}
			return (Handler) CreateInstance(bound, CompiledScriptKind);
		}

		public MethodInfo LoadFunction(string typeName, string methodName, string[] parameters, RequestContext context)
		{
			// The key is type, method and argument count: Math.Add with two parameters gives
			// Math.Add:2, and null parameters count as 0. Overloads with the same count share one
			// entry, so later calls get whichever one was cached first.
			string key = typeName + "." + methodName + ":" + (parameters == null ? 0 : parameters.Length);
			lock (syncRoot)
			{
				if (functionCache.ContainsKey(key))
				{
					return (MethodInfo) functionCache[key];
				}
			}

			// The lock is not held during lookup, so two callers can resolve the same key at once,
			// and the later store replaces the earlier one.
			BoundType bound = context.GetFilterChain().rH(typeName, OperationKind);
			if (bound == null || bound.ClrType == null)
			{
				throw new NamedException("mirorel:load_function", "The function type '" + typeName + "' could not be found.");
			}

			MethodInfo method = bound.FindMethod(methodName, parameters);
			if (method == null)
			{
				throw new NamedException("mirorel:load_function", "The function '" + methodName + "' could not be found.");
			}

			lock (syncRoot)
			{
				functionCache[key] = method;
			}
			return method;
		}

		private object FindInstance(string name, int kind, RequestContext context)
		{
			BoundType bound = null;
			FilterChain chain = context.GetFilterChain();
			// If ToOpsName gives null, the raw name is used as the type name; the lower-cased
			// fallbacks below try both forms.
			string typeName = StringHelpers2.ToOpsName(name);
			if (typeName == null)
			{
				typeName = name;
			}

			// Lookup order is typeName, then "MelmeTro." + typeName, then typeName again. For
			// formatter kinds it then tries the Formatters namespace with typeName, lowercased
			// typeName and lowercased name, and then ItemFormatters or FeedFormatters by kind. The
			// first instance of the matching kind wins.
			bound = chain.rH(typeName, kind);
			// Each step builds an instance even when its kind is wrong; that object is dropped and
			// the next name is tried.
			object instance = CreateInstance(bound, kind);
			if (instance == null)
			{
				bound = chain.rH("MelmeTro." + typeName, kind);
				instance = CreateInstance(bound, kind);
				if (instance == null)
				{
					bound = chain.rH(typeName, kind);
					instance = CreateInstance(bound, kind);
					// Only the three formatter kinds go on to the formatter namespaces; operations
					// end here.
					if (instance == null && (kind == FormatterKind || kind == ItemFormatterKind || kind == FeedFormatterKind))
					{
						instance = CreateInstance(chain.rH("MelmeTro.Formatters." + typeName, kind), kind);
						if (instance == null)
						{
							instance = CreateInstance(chain.rH("MelmeTro.Formatters." + typeName.ToLowerInvariant(), kind), kind);
						}
						if (instance == null)
						{
							instance = CreateInstance(chain.rH("MelmeTro.Formatters." + name.ToLowerInvariant(), kind), kind);
						}

						// Item and feed formatters then get their own namespaces, while plain
						// formatters have no further step.
						if (instance == null && kind == ItemFormatterKind)
						{
							instance = CreateInstance(chain.rH("MelmeTro.ItemFormatters." + typeName, kind), kind);
							if (instance == null)
							{
								instance = CreateInstance(chain.rH("MelmeTro.ItemFormatters." + typeName.ToLowerInvariant(), kind), kind);
							}
							if (instance == null)
							{
								instance = CreateInstance(chain.rH("MelmeTro.ItemFormatters." + name.ToLowerInvariant(), kind), kind);
							}
						}
						else if (instance == null && kind == FeedFormatterKind)
						{
							instance = CreateInstance(chain.rH("MelmeTro.FeedFormatters." + typeName, kind), kind);
							if (instance == null)
							{
								instance = CreateInstance(chain.rH("MelmeTro.FeedFormatters." + typeName.ToLowerInvariant(), kind), kind);
							}
							if (instance == null)
							{
								instance = CreateInstance(chain.rH("MelmeTro.FeedFormatters." + name.ToLowerInvariant(), kind), kind);
							}
						}
					}
				}
			}
			return instance;
		}

		private object CreateInstance(BoundType bound, int kind)
		{
			if (bound == null)
			{
				return null;
			}

			object instance = null;
			if (bound.ClrType != null)
			{
				// Activator needs a public parameterless constructor; without one it throws
				// instead of returning null, and that exception leaves the Load method.
				instance = Activator.CreateInstance(bound.ClrType);
			}
			if (instance != null && this.GetKind(instance) == kind)
			{
				return instance;
			}
			return null;
		}

		private int GetKind(object instance)
		{
			// The order of these checks decides the kind of a type that matches several of them: a
			// Definition always counts as an operation, and a type that is both ContentProvider
			// and IOutputHandler counts as a feed formatter.
			if (instance is Definition)
			{
				return OperationKind;
			}
			if (instance is RssFormatterBase)
			{
				return FormatterKind;
			}
			if (instance is ContentProvider)
			{
				return FeedFormatterKind;
			}
			if (instance is IOutputHandler)
			{
				return ItemFormatterKind;
			}
			if (instance is Handler)
			{
				return CompiledScriptKind;
			}
			return -1;
		}
	}
}
