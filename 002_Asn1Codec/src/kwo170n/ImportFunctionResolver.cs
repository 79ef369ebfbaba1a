/*
 * Resolves function names in three stages: namespace imports matched by the name's prefix, then
 * every imported library by the full name, then the parent resolver. Import fills both lists from
 * the registry, so it must run before any lookup that relies on it.
 */
using System;
using System.Collections;

namespace kwo170n
{
  internal sealed class ImportFunctionResolver : FunctionResolver
  {
    private ArrayList m_imports;
    private ArrayList m_libraries;
    private FunctionResolver m_parent;
    private FunctionLibrary m_registry;
    public ImportFunctionResolver(FunctionResolver parent, FunctionLibrary registry)
    {
      m_imports = new ArrayList();
      m_libraries = new ArrayList();
      m_parent = parent;
      m_registry = registry;
    }
    /// <summary>
    /// A library found in the registry is always searched by full name. It is bound to its
    /// namespace under the alias only when ns is non-empty. A null alias becomes "", which matches
    /// unprefixed names.
    /// </summary>
    public void Import(string libraryName, string ns, string alias)
    {
      FunctionLibrary library = m_registry.FindLibrary(libraryName);
      if (library == null)
        throw new ImportException("mirorel:import", String.Concat("Could not find the library '", libraryName, "'."));
      m_libraries.Add(library);
      if (alias == null)
        alias = "";
      if (!String.IsNullOrEmpty(ns))
        m_imports.Add(new ImportEntry(alias, ns, library));
    }
    private FunctionBinding FindInLibraries(string name, int argCount)
    {
      for (int idx = 0; idx < m_libraries.Count; idx++)
      {
        FunctionLibrary library = (FunctionLibrary)m_libraries[idx];
        FunctionBinding binding = library.Resolve(name, argCount);
        if (binding != null)
          return binding;
      }
      return null;
    }
    public FunctionBinding Resolve(string name, int argCount)
    {
      FunctionBinding binding = null;
      string prefix = "";
      string localName = name;
      // Only a dot after the first character splits the name: "m.sum" gives prefix "m" and local
      // "sum", while "sum" or ".sum" keep prefix "" and the whole name.
      int dotPos = name.IndexOf('.');
      if (dotPos > 0)
      {
        prefix = name.Substring(0, dotPos);
        localName = name.Substring(dotPos + 1);
      }
      binding = FindInImports(prefix, localName, argCount);
      if (binding == null)
        binding = FindInLibraries(name, argCount);
      if (binding == null)
        binding = m_parent.Resolve(name, argCount);
      return binding;
    }
    private FunctionBinding FindInImports(string alias, string localName, int argCount)
    {
      // Walks imports from newest to oldest, so a later import with the same alias wins; alias "m"
      // with namespace "math" turns local "sum" into "math.sum".
      for (int idx = m_imports.Count - 1; idx >= 0; idx--)
      {
        ImportEntry entry = (ImportEntry)m_imports[idx];
        if (entry.Alias == alias)
        {
          string fullName = String.Concat(entry.Namespace, ".", localName);
          FunctionBinding binding = entry.Library.Resolve(fullName, argCount);
          if (binding != null)
            return binding;
        }
      }
      return null;
    }
    internal sealed class ImportEntry
    {
      public FunctionLibrary Library;
      public string Namespace;
      public string Alias;
      public ImportEntry(string alias, string ns, FunctionLibrary library)
      {
        Alias = alias;
        Namespace = ns;
        Library = library;
      }
    }
  }
}
