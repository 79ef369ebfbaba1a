using System;

#nullable disable
namespace Asn1Codec;

/// <summary>
/// Resolves types first through the optional error info holder, then the formatter registry, then
/// through the catalog.
/// </summary>
internal sealed partial class ReflectionResolver : ProxySettings
{
  private CatalogPath catalog;
  private BatchProcessor.StateHolder holder;

  public ReflectionResolver(CatalogPath c) => this.catalog = c;

  public ReflectionResolver(CatalogPath c, ErrorInfo d)
  {
    this.catalog = c;
    this.holder.Value = d;
  }

  /// <summary>
  /// Imports are ignored by this resolver.
  /// </summary>
  public void AddImport(string c, string d, string e)
  {
  }

  public TypeBinding ResolveType(string c, int d)
  {
    if (this.holder.Value != null)
    {
      // Only a non-null Type result is used; otherwise the catalog lookup decides.
      object type = (object) this.holder.Value.ResolveType(StringUtil.Normalize(c));
      if (type is Type)
        return new TypeBinding()
        {
          clrType = type as Type
        };
    }
    // Then the formatter registry, by the same upper-case full name (MELMETRO.FORMATTERS.HTMLENCODE).
    Type registered = SqlFunctions.FormatterRegistry2.GetFormatterType(StringUtil.Normalize(c));
    if (registered != null)
      return new TypeBinding() { clrType = registered };
    return this.catalog.GetTypeInfo(c, d);
  }
}
