/*
 * Resolves script type names through three sources in turn: aliased imports, then every imported
 * library by full name, then a fallback resolver. AddImport looks libraries up in the catalog and
 * records alias entries. ResolveType splits off the text before the first dot as an alias and
 * consults the sources in that order.
 */
using System.Collections;

#nullable disable
namespace Asn1Codec;

internal sealed class ImportResolver : ProxySettings
{
  private EvdeFen.Sql.AddColumnAction.CatalogHolder state = new EvdeFen.Sql.AddColumnAction.CatalogHolder();
  /// <summary>
  /// Libraries in import order; FindInLibraries returns the first one that knows the name.
  /// </summary>
  private ObjectStack2 libraries;
  private ProxySettings fallback;
  private ObjectStack2 imports;

  public ImportResolver(ProxySettings c, CatalogPath d)
  {
    this.imports = new ObjectStack2();
    this.libraries = new ObjectStack2();
    this.fallback = c;
    this.state.Catalog = d;
  }

  public void AddImport(string c, string d, string e)
  {
    object library = this.state.Catalog.ResolveAssembly(c);
    if (!(library is CatalogPath))
      throw new MelmeTro.MIRORELException("mirorel:import", MessageFormatter.Concat<string, string, string>("Could not find the library '", c, "'.", 'ȍ', 545));
    // The library is added before the prefix check, so a library imported without a prefix still
    // takes part in the full-name search.
    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.libraries, (object) (CatalogPath) library, 557, 'Ȼ');
    if (e == null)
      e = "";
    // Without a prefix no alias entry is made; the alias defaults to "", so an unaliased import
    // matches names that contain no dot.
    if (Utilities2.IsEmpty(d))
      return;
    this.imports.Add((object) new ImportResolver.ImportEntry(e, d, (CatalogPath) library));
  }

  private TypeBinding FindInLibraries(string c, int d)
  {
    for (int index = 0; index < this.libraries.GetCount(); ++index)
    {
      TypeBinding binding = ((CatalogPath) this.libraries.ReadAt(index)).GetTypeInfo(c, d);
      if (binding != null)
        return binding;
    }
    return (TypeBinding) null;
  }

  public TypeBinding ResolveType(string c, int d)
  {
    object result = (object) null;
    string prefix = "";
    string name = c;
    // "ns.Foo" splits into prefix "ns" and name "Foo"; with no dot, or a dot at index 0, the
    // prefix stays "" and only imports with an empty alias are tried.
    int num = ResponseState.FindCharIndex<string>(c, '.', 'Ȉ', 'ȴ');
    if (num > 0)
    {
      prefix = ByteConverter.Substring(c, 0, num);
      name = ByteConverter.SubstringFrom(c, num + 1);
    }
    if (prefix != null)
      result = (object) this.FindInImports(prefix, name, d);
    if (!(result is TypeBinding))
      result = (object) this.FindInLibraries(c, d);
    if (result == null)
      result = (object) this.fallback.ResolveType(c, d);
    return result as TypeBinding;
  }

  private TypeBinding FindInImports(string c, string d, int e)
  {
    // Scans newest first, so a later import with the same alias shadows an earlier one; alias "x"
    // with prefix "com.lib" turns "x.Foo" into a lookup of "com.lib.Foo".
    for (int index = this.imports.GetCount() - 1; index >= 0; --index)
    {
      ImportResolver.ImportEntry entry = (ImportResolver.ImportEntry) this.imports.ReadAt(index);
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(entry.alias, c, 773, 888))
      {
        object binding = (object) entry.library.GetTypeInfo(MessageFormatter.Concat<string, string, string>(entry.prefix, ".", d, 's', 95), e);
        if (binding is TypeBinding)
          return (TypeBinding) binding;
      }
    }
    return (TypeBinding) null;
  }

  internal sealed class ImportEntry
  {
    public CatalogPath library;
    public string prefix;
    public string alias;

    public ImportEntry(string c, string d, CatalogPath e)
    {
      this.alias = c;
      this.prefix = d;
      this.library = e;
    }
  }

  internal sealed class ExpressionHolder
  {
    internal EvdeFen.Sql.SqlExpression[] expressions = (EvdeFen.Sql.SqlExpression[]) null;
  }
}
