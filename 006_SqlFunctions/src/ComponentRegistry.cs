/*
 * Scans assemblies for public, non-abstract, non-interface types assignable to five base types,
 * and files them into per-kind name indexes so a type can later be found by name and kind.
 * RegisterAssembly caches one ConnectorTypeFinder per lowercased assembly full name under
 * syncRoot, and on a repeat call it returns the cached finder without rescanning. Each matched
 * type is also reported to that finder with its kind number. The numbers 1 to 5 tie together the
 * index constructors, the AddType calls and LookupByKind, and each index guards its entries with
 * its own lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SqlFunctions {
internal sealed class ComponentRegistry {
	private Hashtable assemblies = new Hashtable();
	private object syncRoot = new object();

	/// <summary>
	/// Kind numbers must stay in step with RegisterAssembly and LookupByKind: 1 Definition, 2
	/// RssFormatterBase, 3 IOutputHandler, 4 ContentProvider, 5 Handler.
	/// </summary>
	private RegistryIndex definitions = new RegistryIndex(1);
	private RegistryIndex rssFormatters = new RegistryIndex(2);
	private RegistryIndex outputHandlers = new RegistryIndex(3);
	private RegistryIndex contentProviders = new RegistryIndex(4);
	private RegistryIndex handlers = new RegistryIndex(5);

	private ErrorLogger logger = null;

	public ComponentRegistry(ErrorLogger logger) {
		this.logger = logger;
		}

	public ConnectorTypeFinder RegisterAssembly(Assembly assembly) {
		ConnectorTypeFinder finder;
		// The cache check and the insert share one lock, so two calls for the same assembly create
		// only one finder; the scan below runs outside the lock.
		lock (syncRoot) {
			finder = (ConnectorTypeFinder) this.assemblies[assembly.FullName.ToLower()];
			bool cached = finder != null;
			if (cached) {
				return finder;
				}
			finder = new ConnectorTypeFinder(assembly);
			this.assemblies[assembly.FullName.ToLower()] = finder;
		}
		Type definitionType = typeof(Definition);
		Type rssFormatterType = typeof(RssFormatterBase);
		Type outputHandlerType = typeof(IOutputHandler);
		Type contentProviderType = typeof(ContentProvider);
		Type handlerType = typeof(Handler);
		Type[] types = new Type[0];
		try {
			types = assembly.GetTypes();
		} catch (ReflectionTypeLoadException ex) {
			types = ex.Types;
		}
		foreach (Type type in types) {
			bool skip = type == null;
			if (skip) {
				continue;
			}
			skip = !type.IsPublic || type.IsAbstract || type.IsInterface;
			if (skip) {
				continue;
			}
			BoundType bound = new BoundType();
			bound.ClrType = type;
			// A type can match several kinds and is then indexed and reported once per kind.
			bool matches = definitionType.IsAssignableFrom(bound.ClrType);
			if (matches) {
				this.AddToIndex(bound, definitions);
				finder.AddType(bound.ClrType, 1);
			}

			matches = rssFormatterType.IsAssignableFrom(bound.ClrType);
			if (matches) {
				this.AddToIndex(bound, rssFormatters);
				finder.AddType(bound.ClrType, 2);
			}

			matches = outputHandlerType.IsAssignableFrom(bound.ClrType);
			if (matches) {
				this.AddToIndex(bound, outputHandlers);
				finder.AddType(bound.ClrType, 3);
			}

			matches = contentProviderType.IsAssignableFrom(bound.ClrType);
			if (matches) {
				this.AddToIndex(bound, contentProviders);
				finder.AddType(bound.ClrType, 4);
			}

			matches = handlerType.IsAssignableFrom(bound.ClrType);
			if (matches) {
				this.AddToIndex(bound, handlers);
				finder.AddType(bound.ClrType, 5);
			}
		}

		return finder;
	}

	/// <summary>
	/// The name is normalized through AssemblyName so it lines up with the lowercased key from
	/// RegisterAssembly; an unregistered assembly gives null.
	/// </summary>
	public ConnectorTypeFinder FindAssemblyByName(string name) {
		AssemblyName assemblyName = new AssemblyName(name);
		ConnectorTypeFinder finder = null;
		lock (syncRoot) {
			finder = (ConnectorTypeFinder) this.assemblies[assemblyName.FullName.ToLower()];
		}

		return finder;
	}

	/// <summary>
	/// Returns the first type registered under the name for that kind, or null for an unknown name
	/// or a kind outside 1 to 5.
	/// </summary>
	public BoundType LookupByKind(string name, int kind) {
		switch (kind) {
			case 1:
				return FindFirst(name, definitions);
			case 2:
				return FindFirst(name, rssFormatters);
			case 3:
				return FindFirst(name, outputHandlers);
			case 4:
				return FindFirst(name, contentProviders);
			case 5:
				return FindFirst(name, handlers);
			}
		return null;
	}

	private BoundType FindFirst(string name, RegistryIndex index) {
		IList<BoundType> entries;
		lock (index.GetSyncRoot()) {
			entries = index.FindEntries(name);
			bool empty = entries == null || entries.Count == 0;
			if (empty) {
				return null;
			}
			return entries[0];
		}
	}

	/// <summary>
	/// Any exception from AddEntry is swallowed, so one failing type is left out without stopping
	/// the scan.
	/// </summary>
	private void AddToIndex(BoundType type, RegistryIndex index) {
		lock (index.GetSyncRoot()) {
			try {
				index.AddEntry(type);
			} catch {
				}
		}
	}

	private sealed class RegistryIndex {
		private int kind;
		public object GetSyncRoot() {
			return lockObject;
		}

		private Hashtable entries = new Hashtable();
		private object lockObject = new object();
		public RegistryIndex(int kind) {
			this.kind = kind;
		}

		/// <summary>
		/// Registers a type under the full CLR name and a normalized namespace.name. When
		/// SourceName and SourceValue are set, it is also registered under the ChangeExtension name
		/// and its normalized form. Keys are compared case-sensitively, and a repeated key adds to
		/// its list in insertion order.
		/// </summary>
		public void AddEntry(BoundType type) {
			string fullName, typeNamespace, normalizedName, sourceName;
			bool present = type.ClrType != null;
			if (present) {
				fullName = type.ClrType.FullName;
				typeNamespace = type.ClrType.Namespace;
				Add(fullName, type);
				normalizedName = StringHelpers2.NormalizeFormatterName(typeNamespace + "." + type.ClrType.Name, this.kind);
				Add(normalizedName, type);
				}
			present = type.SourceName != null && type.SourceValue != null;
			if (present) {
				sourceName = StringHelpers2.ChangeExtension(type.SourceValue, type.SourceName);
				Add(sourceName, type);
				normalizedName = StringHelpers2.NormalizeFormatterName(sourceName, this.kind);
				Add(normalizedName, type);
				}
			}

		public IList<BoundType> FindEntries(string name) {
			IList<BoundType> found = Lookup(name);
			return found;
			}

		private void Add(string name, BoundType type) {
			IList<BoundType> list = Lookup(name);
			bool missing = list == null;
			if (missing) {
				list = new List<BoundType>();
				this.entries[name] = list;
				}
			list.Add(type);
			}

		private IList<BoundType> Lookup(string name) {
			IList<BoundType> found = (IList<BoundType>) this.entries[name];
			return found;
			}
		}
	}
}
