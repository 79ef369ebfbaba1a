/*
 * Abstract base for subclasses that map a connection's column and its binding to a stream wrapper.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal abstract class ColumnMapperBase : BinaryHandler
  {
    protected ColumnMapperBase()
    {
    }

    public abstract StreamWrapper MapColumn(CacheDataConnection connection, ColumnInfo column, Binding binding);
  }
}
