/*
 * Translates column-level ALTER TABLE actions, column definitions and primary-key constraints
 * between SqlColumnDefinition objects and SQL Server text, and defers every other case to the base
 * Dialect. The Build methods turn parsed actions back into SQL fragments and quote names through
 * one shared static RebuildOptions. The Parse methods read tokens from a SqlTokenizer into
 * single-column action objects. Add, alter and drop each carry exactly one column, so
 * BuildAlterAction rejects any other count.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
  public class SqlServerDialect : Dialect
  {
    /// <summary>
    /// Shared by every instance and passed to each identifier-quoting and name-formatting call, so
    /// all SQL built here uses the same quoting rules.
    /// </summary>
    private static RebuildOptions rebuildOptions = RebuildOptions.SQL;

    /// <summary>
    /// Only AlterTableAction values with ADD_COLUMN, ALTER_COLUMN or DROP_COLUMN are handled here;
    /// any other action or option falls through to the base implementation. Each result starts with
    /// a space, for example " DROP COLUMN x" with x quoted, so it can be appended straight after
    /// the table name.
    /// </summary>
    public override string BuildAlterAction(AlterAction action)
    {
      AlterTableAction tableAction = action as AlterTableAction;
      if (tableAction != null)
      {
        SqlCollection<SqlColumnDefinition> columns = tableAction.GetColumnDefinitions();
        if (tableAction.GetAlterOption() == SqlAlterOptions.ADD_COLUMN)
        {
          // A collection with zero columns or several columns throws instead of emitting a partial
          // statement.
          if (columns.Size() != 1)
            throw new MIRORELException("SqlServerDialect", "Add column action must have one column definition.");
          TextBuilder sb = new TextBuilder();
          sb.Append(" ADD ");
          sb.Append(BuildColumnDefinition(columns.Get(0)));
          return sb.ToString();
        }
        if (tableAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN)
        {
          if (columns.Size() != 1)
            throw new MIRORELException("SqlServerDialect", "Alter column action must have one column definition.");
          TextBuilder sb = new TextBuilder();
          sb.Append(" ALTER COLUMN");
          SqlColumnDefinition column = columns.Get(0);
          // The name is passed through IdentifierQuoter.N and then QuoteIdentifierWithDot. The
          // type text comes from the stored data type, size and scale, so a column parsed by
          // ParseAlterAction can be rebuilt.
          sb.Append(" ").Append(rebuildOptions.QuoteIdentifierWithDot(IdentifierQuoter.N(column.ColumnName, rebuildOptions)));
          sb.Append(" ").Append(DataTypeHelper.l(column.DataType, column.ColumnSize, column.Scale));
          return sb.ToString();
        }
        if (tableAction.GetAlterOption() == SqlAlterOptions.DROP_COLUMN)
        {
          if (columns.Size() != 1)
            throw new MIRORELException("SqlServerDialect", "Drop column action must have one column definition.");
          TextBuilder sb = new TextBuilder();
          sb.Append(" DROP COLUMN");
          SqlColumnDefinition column = columns.Get(0);
          sb.Append(" ").Append(rebuildOptions.QuoteIdentifierWithDot(IdentifierQuoter.N(column.ColumnName, rebuildOptions)));
          return sb.ToString();
        }
      }
      return base.BuildAlterAction(action);
    }

    public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
    {
      // The token is only peeked. Each branch consumes it itself with NextToken, and the fallback
      // branch leaves it in place so the base parser can read it.
      SqlToken token = tokenizer.LookaheadToken2();
      AlterAction result;
      if (MIRORELDataCollection.ValuesEqual(token, "ADD", 626, 525))
      {
        tokenizer.NextToken();
        SqlCollection<SqlColumnDefinition> columns = new SqlCollection<SqlColumnDefinition>();
        columns.Add(ParseColumnDefinition(tokenizer));
        result = new AddColumnAction(columns, false, false);
      }
      else if (MIRORELDataCollection.ValuesEqual(token, "ALTER", 309, 330))
      {
        SqlCollection<SqlColumnDefinition> columns = new SqlCollection<SqlColumnDefinition>();
        tokenizer.NextToken();
        // After the ALTER keyword, the word COLUMN must come next. The token after it is taken as
        // the column name.
        tokenizer.EnsureNextToken("COLUMN");
        token = tokenizer.NextToken();
        SqlColumnDefinition column = new SqlColumnDefinition();
        column.ColumnName = DataTypeHelper.i(token, this);
        ParsedDataType dataType = DataTypeHelper.l(tokenizer, (string[])null);
        column.DataType = dataType.J();
        // The first size is the length or precision, and the second is the scale.
        if (dataType.P().Length >= 1)
          column.ColumnSize = dataType.P()[0];
        if (dataType.P().Length >= 2)
          column.Scale = dataType.P()[1];
        columns.Add(column);
        result = new AlterColumnAction(columns);
      }
      else if (MIRORELDataCollection.ValuesEqual(token, "DROP", 737, 670))
      {
        SqlCollection<SqlColumnDefinition> columns = new SqlCollection<SqlColumnDefinition>();
        tokenizer.NextToken();
        tokenizer.EnsureNextToken("COLUMN");
        // A DROP COLUMN action records only the column name. Type, size and scale stay at their
        // defaults.
        token = tokenizer.NextToken();
        SqlColumnDefinition column = new SqlColumnDefinition();
        column.ColumnName = DataTypeHelper.i(token, this);
        columns.Add(column);
        result = new DropColumnAction(columns, false);
      }
      else
      {
        result = base.ParseAlterAction(tokenizer);
      }
      return result;
    }

    /// <summary>
    /// Produces name, type, then " NOT NULL" when IsNullable is false and " UNIQUE" when IsUnique
    /// is true, in that order.
    /// </summary>
    public override string BuildColumnDefinition(SqlColumnDefinition column)
    {
      TextBuilder sb = new TextBuilder();
      sb.Append(DataTypeHelper.d(column.ColumnName, rebuildOptions));
      sb.Append(" ").Append(DataTypeHelper.l(column.DataType, column.ColumnSize, column.Scale));
      if (!column.IsNullable)
        sb.Append(" NOT NULL");
      if (column.IsUnique)
        sb.Append(" UNIQUE");
      return sb.ToString();
    }

    public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
    {
      return DataTypeHelper.h(tokenizer, (string[])null, this);
    }

    /// <summary>
    /// Key columns are joined in collection order, and the prefix is inserted at position 0 after
    /// the loop. Keys Id and Code give "PRIMARY KEY(Id, Code)", with each name formatted by
    /// DataTypeHelper.d. With no key columns, the base constraint is used instead.
    /// </summary>
    public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
    {
      TextBuilder sb = new TextBuilder();
      foreach (SqlColumnDefinition column in columns)
      {
        if (column.IsKey)
        {
          if (sb.Length > 0)
            sb.Append(", ");
          sb.Append(DataTypeHelper.d(column.ColumnName, rebuildOptions));
        }
      }
      if (sb.Length > 0)
      {
        sb.InsertString(0, "PRIMARY KEY(");
        sb.Append(")");
        return sb.ToString();
      }
      return base.BuildTableConstraint(columns);
    }
  }
}
