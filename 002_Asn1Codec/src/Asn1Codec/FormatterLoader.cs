using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using MelmeTro;
namespace Asn1Codec
{
		// class: FormatterLoader
		//
		// Description: Resolves operations, formatters, item formatters, feed
		//				formatters, compiled scripts and functions by name.
		//
		internal sealed class FormatterLoader
		{
			// const: OperationKind
			public const int OperationKind = 1;
			
			// const: FormatterKind
			public const int FormatterKind = 2;
			
			// const: ItemFormatterKind
			public const int ItemFormatterKind = 3;
			
			// const: FeedFormatterKind
			public const int FeedFormatterKind = 4;

			// const: ScriptKind
			public const int ScriptKind = 5;
			
			/// <summary>
			/// Type names tried by findType are these prefixes plus the requested name, so each
			/// must end with a dot.
			/// </summary>
			public const string FormatterNamespacePrefix = "MelmeTro.Formatters.";
			public const string FeedFormatterPrefix = "MelmeTro.FeedFormatters.";
			public const string ItemFormatterPrefix = "MelmeTro.ItemFormatters.";
			
			/// <summary>
			/// Shared by every loader instance in the process; guarded by cacheLock because
			/// requests can resolve functions concurrently.
			/// </summary>
			private static Hashtable functionCache = new Hashtable();
			private static object cacheLock = new object();
			private string loaderName;
			private PushElement.SourceHolder sourceHolder = new PushElement.SourceHolder();
			
			public FormatterLoader()
			{
			}

			/// <summary>
			/// The flag argument is accepted but not stored.
			/// </summary>
			public FormatterLoader(string name, bool flag, DiagnosticLogger logger)
			{
				loaderName = name;
				sourceHolder.source = logger;
			}

			// function: GetOperation
			//
			// Description: Finds the operation with the given name.
			//
			// Parameters:
			//		name:		The name of the operation to find.
			//		context:	The request context
			//
			// Return: The operation that was requested.
			//
			public MIRORELOperation GetOperation(string name, RequestContext context)
			{
				// findType returns an instance, not a type, so each call yields a new object.
				object operationType = findType(name, OperationKind, context);
				if (operationType == null)
				{
					throw new MIRORELException("mirorel:load_operation", "The operation '" + name + "' could not be found.");
				}
				
				return (MIRORELOperation)operationType;
			}

			// function: GetFormatter
			//
			// Description: Finds the formatter with the given name.
			//
			// Parameters:
			//		name:		The name of the formatter to find.
			//		context:	The request context
			//
			// Return: The formatter that was requested.
			//
			public MIRORELFormatter GetFormatter(string name, RequestContext context)
			{
				object formatter = findType(name, FormatterKind, context);
				if (formatter == null)
				{
					throw new MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
				}
				
				return (MIRORELFormatter)formatter;
			}

			// function: GetItemFormatter
			//
			// Description: Finds the item formatter with the given name.
			//
			// Parameters:
			//		name:		The name of the item formatter to find.
			//		context:	The request context
			//
			// Return: The item formatter that was requested.
			//
			public MIRORELItemFormatter GetItemFormatter(string name, RequestContext context)
			{
				object formatter = findType(name, ItemFormatterKind, context);
				if (formatter == null)
				{
					throw new MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
				}
				
				return (MIRORELItemFormatter)formatter;
			}

			// function: GetFeedFormatter
			//
			// Description: Finds the feed formatter with the given name.
			//
			// Parameters:
			//		name:		The name of the feed formatter to find.
			//		context:	The request context
			//
			// Return: The feed formatter that was requested.
			//
			public MIRORELFeedFormatter GetFeedFormatter(string name, RequestContext context)
			{
				object formatter = findType(name, FeedFormatterKind, context);
				if (formatter == null)
				{
					throw new MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
				}
				
				return (MIRORELFeedFormatter)formatter;
			}
			
			// function: GetCompiledScript
			//
			// Description: Finds the compiled script with the given type name.
			//
			// Parameters:
			//		name:		The type name of the compiled script.
			//		context:	The request context
			//
			// Return: The compiled script that was requested.
			//
			public IMirorelPage GetCompiledScript(string name, RequestContext context)
			{
				// Compiled scripts are resolved only by the exact name given, with none of the
				// namespace fallbacks findType tries.
				object scriptType = context.GetWriter().ResolveType(name, ScriptKind);
				if (!(scriptType is TypeBinding) || ((scriptType as TypeBinding).clrType == null))
				{
					throw new MIRORELException("mirorel:load_compiled_script", "The compiled script type '" + name + "' could not be found.");
				}
				
				return (IMirorelPage)safeType(scriptType as TypeBinding, ScriptKind);
			}

			// function: GetFunction
			//
			// Description: Finds a function of the given type and caches it.
			//
			// Parameters:
			//		typeName:		The namespace-qualified name of the class containing the function
			//		functionName:	The name of the function
			//		argTypes:		The array of argument types of the function
			//		context:		The request context
			//
			// Return: A MethodInfo object that represents the function.
			//
			public MethodInfo GetFunction(string typeName, string functionName, string[] argTypes, RequestContext context)
			{
				// The key holds the argument count and the argument types, so overloads with the
				// same name and arity get separate cache entries.
				// Example: "A.B.f:2:int,string".
				string key = typeName + "." + functionName + ":" + ((argTypes == null) ? 0 : argTypes.Length) + ":" + ((argTypes == null) ? "" : string.Join(",", argTypes));

				// The lock is released before resolving, so two threads missing the same key may
				// both resolve it; the later write simply overwrites an equivalent entry.
				Monitor.Enter(cacheLock);
				try 
				{
					if (functionCache.ContainsKey(key))
					{
						return (MethodInfo)functionCache[key];
					}
				} 
				finally 
				{
					Monitor.Exit(cacheLock);
				}

				// Functions are resolved with OperationKind as the expected kind.
				object type = context.GetWriter().ResolveType(typeName, OperationKind);
				if (!(type is TypeBinding) || ((type as TypeBinding).clrType == null))
				{
					throw new MIRORELException("mirorel:load_function", "The function type '" + typeName + "' could not be found.");
				}
				
				MethodInfo method = (type as TypeBinding).FindMethod(functionName, argTypes);
				if (method == null)
				{
					throw new MIRORELException("mirorel:load_function", "The function '" + functionName + "' could not be found.");
				}
				
				// Only successful lookups are cached; a failed lookup throws and is retried on the
				// next call.
				Monitor.Enter(cacheLock);
				try 
				{
					functionCache[key] = method;
				} 
				finally 
				{
					Monitor.Exit(cacheLock);
				}
				
				return method;
			}

			// function: findType
			//
			// Description: Internal function to get an instance of the named type,
			//				trying the known namespaces in turn.
			//
			// Parameters:
			//		name:		The name of the type being queried.
			//		viewType:	The kind of type to expect.
			//		context:	The request context
			//
			// Return: An instance of the requested type, or null.
			//
			private object findType(string name, int viewType, RequestContext context)
			{
				ProxySettings lib = context.GetWriter();
				// Falls back to the raw name when it cannot be converted to an operation name.
				string typeName = Utilities2.ToOperationName(name);
				if (typeName == null) typeName = name;
				
				// Lookups run from most to least specific: the plain name, then the "MelmeTro."
				// prefix, then the kind-specific namespaces. The first instance of the expected
				// kind wins.
				TypeBinding binding = lib.ResolveType(typeName, viewType);
				object result = safeType(binding, viewType);

				if (result == null)
				{
					binding = lib.ResolveType("MelmeTro." + typeName, viewType);
					result = safeType(binding, viewType);

					if (result == null)
					{
						// Repeats the first lookup with the same arguments.
						binding = lib.ResolveType(typeName, viewType);
						result = safeType(binding, viewType);

						// Only the three formatter kinds go on to the formatter namespaces;
						// operations stop here and return null.
						if ((result == null) && ((viewType == FormatterKind) || (viewType == ItemFormatterKind) || (viewType == FeedFormatterKind))) 
						{
							result = safeType(lib.ResolveType(FormatterNamespacePrefix + typeName, viewType), viewType);
							
							if (result == null) {
								result = safeType(lib.ResolveType(FormatterNamespacePrefix + typeName.ToLowerInvariant(), viewType), viewType);
							}
							
							if (result == null) 
							{
								result = safeType(lib.ResolveType(FormatterNamespacePrefix + name.ToLowerInvariant(), viewType), viewType);
							}
							
							// Item formatters try the item formatter namespace only after the
							// general formatter namespace has failed.
							if ((result == null) && (viewType == ItemFormatterKind)) 
							{
								result = safeType(lib.ResolveType(ItemFormatterPrefix + typeName, viewType), viewType);
								
								if (result == null) {
									result = safeType(lib.ResolveType(ItemFormatterPrefix + typeName.ToLowerInvariant(), viewType), viewType);
								}
								
								if (result == null) 
								{
									result = safeType(lib.ResolveType(ItemFormatterPrefix + name.ToLowerInvariant(), viewType), viewType);
								}
							} 
							else 
							if ((result == null) && (viewType == FeedFormatterKind))
							{
								result = safeType(lib.ResolveType(FeedFormatterPrefix + typeName, viewType), viewType);
								if (result == null) {
									// Also tries lower-case forms of both the converted name and
									// the raw name.
									result = safeType(lib.ResolveType(FeedFormatterPrefix + typeName.ToLowerInvariant(), viewType), viewType);
								}
								
								if (result == null) {
									result = safeType(lib.ResolveType(FeedFormatterPrefix + name.ToLowerInvariant(), viewType), viewType);
								}
							}
						}
					}
				}
				
				// Null when no candidate exists or none is of the requested kind; the public
				// getters turn null into an MIRORELException.
				return result;
			}
			
			// function: safeType
			//
			// Description: Internal function that creates an instance of the given type
			//				and returns it only if it is of the kind indicated by viewType.
			//
			private object safeType(TypeBinding desc, int viewType) 
			{
				object result;
				if (desc == null) {
					result = null;
				} else {
					object type = null;
					// Instantiates with the parameterless constructor; a type without one makes
					// Activator throw rather than return null.
					if (desc.clrType != null) type = Activator.CreateInstance(desc.clrType);
					// A type that resolves but is of another kind is discarded, so findType moves
					// on to the next candidate name.
					if ((type != null) && (getViewType(type) == viewType)) 
					{
						result = type;
					} 
					else 
					{
						result = null;
					}
				}
				
				return result;
			}
			
			// function: getViewType
			//
			// Description: Identifies the kind of the given object.
			//
			private int getViewType(object expType) 
			{
				int result;
				// Checks run in this order, so an object implementing several of these interfaces
				// reports the first match.
				if (expType is MIRORELOperation) 
				{
					result = OperationKind;
				} 
				else 
				if (expType is MIRORELFormatter) 
				{
					result = FormatterKind;
				} 
				else 
				if (expType is MIRORELFeedFormatter) 
				{
					result = FeedFormatterKind;
				} 
				else 
				if (expType is MIRORELItemFormatter) 
				{
					result = ItemFormatterKind;
				} 
				else 
				if (expType is IMirorelPage) 
				{
					result = ScriptKind;
				} 
				else 
				{
					result = -1;
				}
				
				return result;
			}
		}
}
