using MelmeTro;

namespace Ciphers
{
	/// <summary>
	/// Resolves types through aliased imports, then any imported library, then the request's own
	/// library (the roles of Asn1Codec.ImportResolver and ReflectionResolver).
	/// </summary>
	internal sealed class LibraryResolver : ResolverBase
	{
		private readonly Library catalog;
		private readonly ObjectList libraries = new ObjectList();
		private readonly ObjectList imports = new ObjectList();

		public LibraryResolver(Library catalog)
		{
			this.catalog = catalog;
		}

		/// <summary>
		/// A library that can't be found is an error. Without a namespace the library is only
		/// searched by full name; with one it is also searched under its alias.
		/// </summary>
		public void Import(string library, string ns, string alias)
		{
			Library found = catalog.LoadAssembly(library);
			if (found == null)
			{
				throw new MIRORELException("mirorel:import", "Could not find the library '" + library + "'.");
			}
			libraries.Add(found);
			if (alias == null)
			{
				alias = "";
			}
			if (string.IsNullOrEmpty(ns))
			{
				return;
			}
			imports.Add(new ImportEntry(alias, ns, found));
		}

		/// <summary>
		/// Only the first dot splits alias from name: "x.A.B" gives alias "x" and name "A.B".
		/// Imports are searched newest first, libraries in the order they were imported.
		/// </summary>
		public ResolvedMethod ResolveType(string name, int kind)
		{
			ResolvedMethod result = null;
			int dot = name.IndexOf('.');
			if (dot > 0)
			{
				result = FindInImports(name.Substring(0, dot), name.Substring(dot + 1), kind);
			}
			else
			{
				result = FindInImports("", name, kind);
			}
			if (result == null)
			{
				for (int index = 0; index < libraries.GetCount() && result == null; index++)
				{
					result = ((Library)libraries.Get(index)).FindType(name, kind);
				}
			}
			if (result == null)
			{
				result = catalog.FindType(name, kind);
			}
			return result;
		}

		private ResolvedMethod FindInImports(string alias, string name, int kind)
		{
			for (int index = imports.GetCount() - 1; index >= 0; index--)
			{
				ImportEntry entry = (ImportEntry)imports.Get(index);
				if (entry.alias == alias)
				{
					ResolvedMethod found = entry.library.FindType(entry.prefix + "." + name, kind);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		internal sealed class ImportEntry
		{
			public Library library;
			public string prefix;
			public string alias;

			public ImportEntry(string alias, string prefix, Library library)
			{
				this.alias = alias;
				this.prefix = prefix;
				this.library = library;
			}

			/// <summary>The detail text of an error.</summary>
			internal static string GetErrorText<T0>(T0 error, int key1, int key2) where T0 : MIRORELException
			{
				return error.GetDetails();
			}
		}
	}
}
