/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
namespace SqlFunctions
{
  using System.CodeDom;
  using System.Runtime.CompilerServices;

  using EvdeFen.Sql;

  internal class PostgreSqlDefaults
  {
    public PostgreSqlDefaults()
    {
    }
  }
}
