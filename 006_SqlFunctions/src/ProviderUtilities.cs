/*
 * Declares an internal class that has only an empty public constructor.
 */
namespace SqlFunctions
{
internal class ProviderUtilities
{
public ProviderUtilities()
{
}
}
}
