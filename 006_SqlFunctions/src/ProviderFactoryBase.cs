/*
 * Abstract DbProviderFactory base with only a protected parameterless constructor.
 */
using System.Data.Common;
namespace SqlFunctions
{
public abstract class ProviderFactoryBase : DbProviderFactory
{
protected ProviderFactoryBase() {}
}
}
