/*
 * Resolves type names against imported libraries, falling back to another resolver. AddImport
 * registers each library and, when a prefix is given, an alias entry; ResolveType then tries alias
 * entries newest first with the prefix-qualified name, then every library in the order added with
 * the full name, and finally the fallback chain. The first non-null result wins.
 */
namespace SqlFunctions {
    using System;

    internal sealed class LibraryResolver : FilterChain {
        private ObjectList libraries;

        private EngineSettings settings;

        private FilterChain fallback;

        private ObjectList imports;

        public LibraryResolver(FilterChain fallback, EngineSettings settings) {
            imports = new ObjectList();
            libraries = new ObjectList();
            this.fallback = fallback;
            this.settings = settings;
        }

        /// <summary>
        ///   <para>Adds an imported library, optionally under an alias.</para>
        /// </summary>
        public void AddImport(string library, string prefix, string alias) {
            // An unknown library is an error at import time, before anything is recorded.
            EngineSettings found = settings.GetLibrary(library);
            if (found == null) {
                throw new NamedException(
                      "mirorel:import",
                      "Could not find the library '" + library + "'.");
            }
            libraries.Add(found);
            if (alias == null) {
                alias = "";
            }
            // Without a prefix the library is still searched by full name, but no alias entry is
            // made for it.
            if (!StringHelpers2.IsNullOrEmpty(prefix)) {
                imports.Add(new LibraryResolver.ImportEntry(alias, prefix, found));
            }
        }

        private BoundType ResolveFromLibraries(string name, int context) {
            for (int index = 0; index < libraries.GetCount(); index++) {
                EngineSettings library = (EngineSettings)libraries.PeekAt(index);
                BoundType found = library.LookupType(name, context);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        ///   <para>Resolves a type by name.</para>
        /// </summary>
        public BoundType ResolveType(string name, int context) {
            BoundType result = null;
            string alias = "";
            string localName = name;
            // Only the first dot splits the name: "x.y.Foo" gives alias "x" and local name
            // "y.Foo". With no dot, or a leading dot, the alias stays empty, so entries imported
            // with a null or empty alias are tried for those names.
            int dot = name.IndexOf('.');
            if (dot > 0) {
                alias = StringUtil.Substring(name, 0, dot);
                localName = StringUtil.Substring(name, dot + 1);
            }
            if (alias != null) {
                result = ResolveFromImports(alias, localName, context);
            }
            if (result == null) {
                // The libraries are searched with the original, unsplit name.
                result = ResolveFromLibraries(name, context);
            }
            if (result == null) {
                result = fallback.ResolveType(name, context);
            }
            return result;
        }

        private BoundType ResolveFromImports(string alias, string localName, int context) {
            // Walking backwards lets a later import of the same alias shadow an earlier one; for
            // alias "x" and prefix "ns", local name "Foo" is looked up as "ns.Foo".
            for (int index = imports.GetCount() - 1; index >= 0; index--) {
                LibraryResolver.ImportEntry entry = (LibraryResolver.ImportEntry)imports.PeekAt(index);
                if (entry.Alias.Equals(alias)) {
                    string qualifiedName = entry.Prefix + "." + localName;
                    BoundType found = entry.Library.LookupType(qualifiedName, context);
                    if (found != null) {
                        return found;
                    }
                }
            }
            return null;
        }

        internal sealed class ImportEntry {
            public EngineSettings Library;

            public string Prefix;

            public string Alias;

            public ImportEntry(string alias, string prefix, EngineSettings library) {
                Alias = alias;
                Prefix = prefix;
                Library = library;
            }
        }
    }
}
