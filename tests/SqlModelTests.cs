using EvdeFen.Sql;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The SQL model: what the parser reads a statement into, and a statement it can't read.</summary>
  public class SqlModelTests
  {
    [Fact]
    public void SelectWithWhereAndOrderByIsReadIntoTheModel()
    {
      SqlParser parser = SqlParser.Parse("SELECT c.Name AS n, COUNT(*) FROM dbo.Customers c JOIN Orders o ON o.CustomerId = c.Id WHERE c.Country = 'NL' AND o.Total >= @min ORDER BY n DESC LIMIT 10");

      Assert.Null(parser.GetFailedParseException());
      Assert.Equal(StatementType.SELECT, parser.GetStatementType());
      SqlSelectStatement select = Assert.IsType<SqlSelectStatement>(parser.GetSelect());

      SqlGeneralColumn name = Assert.IsType<SqlGeneralColumn>(select.GetColumns().Get(0));
      Assert.Equal("Name", name.GetColumnName());
      Assert.Equal("n", name.GetAlias());
      Assert.Equal("c", name.GetTableName());
      SqlFormulaColumn count = Assert.IsType<SqlFormulaColumn>(select.GetColumns().Get(1));
      Assert.Equal("COUNT", count.GetColumnName());
      Assert.False(count.IsScalarFunction());

      Assert.Equal("Customers", select.GetTableName());
      Assert.Equal("dbo", select.GetTable().GetSchema());
      Assert.True(select.IsJoinQuery());
      Assert.Equal(JoinType.INNER, select.GetJoins().Get(0).GetJoinType());
      Assert.Equal("Orders", ((SqlTable) select.GetResolvedTable("o")).GetName());

      SqlCondition where = Assert.IsType<SqlCondition>(select.GetCriteria());
      Assert.Equal(SqlLogicalOperator.And, where.GetLogicOp());
      SqlCriteria country = Assert.IsType<SqlCriteria>(where.GetLeft());
      Assert.Equal(ComparisonType.EQUAL, country.GetOperator());
      Assert.Equal("NL", ((SqlValueExpression) country.GetRight()).Evaluate().GetValueAsString(null));
      SqlCriteria total = Assert.IsType<SqlCriteria>(where.GetRight());
      Assert.Equal(ComparisonType.BIGGER_EQUAL, total.GetOperator());
      Assert.True(total.IsRightParameter());
      Assert.Equal("@min", select.GetParameterList().Get(0).GetParameterName());

      SqlOrderSpec order = select.GetOrderBy().Get(0);
      Assert.Equal(SortOrder.Desc, order.GetOrder());
      Assert.Equal("n", order.GetResolvedColumnName());
      Assert.Equal(10, select.GetLimit());
    }

    [Fact]
    public void CommasSeparateTheTablesOfFrom()
    {
      SqlSelectStatement select = (SqlSelectStatement) new SqlParser("SELECT * FROM a, b LEFT OUTER JOIN c ON c.x = b.x WHERE a.id = b.id").GetSelect();

      Assert.Equal(2, select.GetTables().Size());
      Assert.Equal("b", select.GetTables().Get(1).GetName());
      SqlJoin join = select.GetTables().Get(1).GetJoin();
      Assert.Equal(JoinType.LEFT, join.GetJoinType());
      Assert.True(join.HasOuter());
      Assert.Equal("c", select.GetResolvedTable("c").GetName());
      Assert.True(select.IsAsteriskQuery());
    }

    [Fact]
    public void JoinTableNamesListEachJoinedTable()
    {
      var builder = new Asn1Codec.SqlTextBuilder();
      Assert.Equal("b,c", builder.BuildJoinTableNames(SqlParser.Parse("SELECT * FROM a JOIN b ON b.x = a.x JOIN c ON c.x = b.x").GetStatement()));
      Assert.Equal("false", builder.BuildJoinTableNames(SqlParser.Parse("SELECT * FROM a").GetStatement()));
    }

    [Fact]
    public void ConditionOfLiteralsIsEvaluatedByTheSqlRules()
    {
      SqlParser parser = SqlParser.Parse("SELECT * FROM t WHERE NOT (2 + 3 * 4 BETWEEN 10 AND 13) OR NULL = NULL OR 'abc' LIKE 'a_c'");

      SqlConditionNode where = parser.GetSelect().GetCriteria();
      Assert.True(where.IsEvaluatable());
      // 14 is outside 10..13, NULL = NULL is not true, 'abc' matches 'a_c'.
      Assert.True(where.Evaluate().GetValueAsBool(false));
      Assert.False(((SqlCondition) ((SqlCondition) where).GetLeft()).GetRight().Evaluate().GetValueAsBool(true));
    }

    [Fact]
    public void TextThatIsNoStatementKeepsTheErrorAndNoStatement()
    {
      SqlParser parser = SqlParser.Parse("SELECT Name FROM WHERE Id = 1");

      Assert.Null(parser.GetStatement());
      Assert.Equal(StatementType.UNPARSED, parser.GetStatementType());
      Assert.Contains("A name expected", parser.GetFailedParseException().Message);
      Assert.Equal("SELECT Name FROM WHERE Id = 1", parser.GetOriginal());
    }

    [Fact]
    public void SelectIntoNamesTheNewTable()
    {
      SqlParser parser = SqlParser.Parse("SELECT * INTO tmp_copy FROM src WHERE 1=0");

      SqlSelectIntoStatement into = parser.GetSelectInto();
      Assert.Equal("tmp_copy", into.GetSelectIntoTable().GetName());
      Assert.Null(into.GetSelectIntoDatabase());
      Assert.Equal("src", into.GetTableName());
      Assert.Equal("SELECT * INTO tmp_copy FROM src WHERE 1 = 0", into.ToSql());
      Assert.Null(SqlParser.Parse("SELECT * FROM src").GetSelectInto());
    }

    [Fact]
    public void ServerVariableIsAColumnNotAParameter()
    {
      SqlParser parser = SqlParser.Parse("SELECT @@IDENTITY AS id");

      Assert.Null(parser.GetFailedParseException());
      SqlColumn column = parser.GetSelect().GetColumns().Get(0);
      Assert.Equal("@@IDENTITY", column.GetColumnName());
      Assert.Equal("id", column.GetAlias());
      Assert.Equal(0, parser.GetSelect().GetParameterList().Size());
      Assert.Equal("SELECT @@IDENTITY AS id", parser.GetStatement().ToSql());
    }

    [Fact]
    public void UnterminatedStringIsAParseErrorNotAThrow()
    {
      SqlParser parser = SqlParser.Parse("SELECT * FROM t WHERE a = 'open");

      Assert.NotNull(parser.GetFailedParseException());
      Assert.Null(parser.GetSelect());
    }

    [Fact]
    public void ModifierRewritesTheColumnsItVisits()
    {
      SqlParser parser = SqlParser.Parse("UPDATE t SET a = 1, b = ? WHERE id = 2");
      Assert.True(new RenameColumns().Modify(parser));

      SqlUpdateStatement update = parser.GetUpdate();
      Assert.Equal(new[] { "A", "B" }, update.GetColumnNames());
      Assert.Equal("ID", ((SqlColumn) ((SqlCriteria) update.GetCriteria()).GetLeft()).GetColumnName());
      Assert.True(update.GetColumns().Get(1).IsValueParameter());
    }

    [Fact]
    public void CacheModifierGivesClashingShortColumnNamesASuffixWithNoLengthLimit()
    {
      // Without vowels Rate and Rte both shorten to Rt; the default ColumnNameMaxSize is -1, no limit.
      var config = new Asn1Codec.CacheConfig();
      config.ColumnNameIncludesVowels = false;
      SqlParser parser = SqlParser.Parse("SELECT Rate, Rte FROM t");
      new Asn1Codec.CacheSqlModifier(null, parser.GetStatement(), false, "", config, false).Modify(parser);
      Assert.Equal(new[] { "Rt", "R0" }, new[] { parser.GetSelect().GetColumns().Get(0).GetColumnName(), parser.GetSelect().GetColumns().Get(1).GetColumnName() });
    }

    [Fact]
    public void AsteriskExpanderExpandsAWildcardInsideANestedJoin()
    {
      var columns = new Asn1Codec.TypedHashtable<string, Asn1Codec.ColumnInfoCollection>();
      foreach (string table in new[] { "t1", "t2" })
      {
        var info = new Asn1Codec.ColumnInfoCollection();
        info.Add(new ColumnInfo("id", 16, 10));
        columns.Put(table, info);
      }
      SqlParser parser = Asn1Codec.AsteriskExpander.ExpandParser(SqlParser.Parse("SELECT * FROM (t1 AS a JOIN (SELECT * FROM t2) AS s ON a.id = s.id)"), columns, null);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetStatement(parser.GetStatement());
      Assert.Equal("SELECT [a].[id], [s].[id] FROM ([t1] AS [a] INNER JOIN (SELECT [t2].[id] FROM [t2]) AS [s] ON [a].[id] = [s].[id])", builder.Build());
    }

    [Fact]
    public void CreateTableReadsTypesAndTheKeyConstraint()
    {
      SqlParser parser = SqlParser.Parse("CREATE TABLE IF NOT EXISTS people (id INT NOT NULL, name NVARCHAR(50), price DECIMAL(10, 2) DEFAULT 0, PRIMARY KEY (id))");

      SqlCreateTableStatement create = parser.GetCreateTable();
      Assert.Equal(StatementType.CREATE, parser.GetStatementType());
      Assert.True(create.GetCreateIfNotExists());
      SqlColumnDefinition id = create.GetColumnDefinitions().Get(0);
      Assert.True(id.IsKey);
      Assert.Equal("integer", id.GetDataTypeAsMIRORELType());
      SqlColumnDefinition price = create.GetColumnDefinitions().Get(2);
      Assert.Equal("10", price.ColumnSize);
      Assert.Equal("2", price.Scale);
      Assert.Equal("decimal", price.GetDataTypeAsMIRORELType());
      Assert.Equal("string", create.GetColumnDefinitions().Get(1).GetDataTypeAsMIRORELType());
      Assert.Equal("CREATE TABLE IF NOT EXISTS people (id INT NOT NULL, name NVARCHAR(50), price DECIMAL(10,2) DEFAULT 0, PRIMARY KEY (id))", create.ToSql());
    }

    [Fact]
    public void AlterTableReadsItsAction()
    {
      SqlAlterTableStatement drop = SqlParser.Parse("ALTER TABLE people DROP COLUMN IF EXISTS age, city").GetAlterTable();
      DropColumnAction action = Assert.IsType<DropColumnAction>(drop.GetAlterTableAction());
      Assert.True(action.HasIfExists());
      Assert.Equal("city", action.GetColumnDefinitions().Get(1).ColumnName);

      SqlParser rename = SqlParser.Parse("ALTER TABLE people RENAME COLUMN name TO full_name");
      Assert.Equal(StatementType.ALTERTABLE, rename.GetStatementType());
      ReNameColumnAction renamed = Assert.IsType<ReNameColumnAction>(rename.GetAlterTable().GetAlterTableAction());
      Assert.Equal("full_name", renamed.GetNameToColumn().GetColumnName());
      Assert.Equal("ALTER TABLE people RENAME COLUMN name TO full_name", rename.GetStatement().ToSql());
    }

    [Fact]
    public void ProcedureCallNamesItsArguments()
    {
      SqlParser parser = SqlParser.Parse("EXEC dbo.GetOrders @customer = 'ALFKI', 5");

      Assert.True(parser.IsStoredProcedure());
      SqlExecStatement exec = parser.GetExec();
      Assert.Equal("GetOrders", exec.GetTableName());
      Assert.Equal(new[] { "@customer", "2" }, exec.GetColumnNames());
      Assert.Equal("ALFKI", exec.GetColumns().Get(0).EvaluateValue().GetValueAsString(null));
      Assert.Null(parser.GetCallable());

      SqlParser call = SqlParser.Parse("{CALL GetOrders(?, 5)}");
      Assert.Null(call.GetExec());
      Assert.Equal("GetOrders", call.GetCallable().GetTableName());
      Assert.True(call.GetCallable().GetColumns().Get(0).IsValueParameter());
      Assert.Equal("{CALL GetOrders(?, 5)}", call.GetStatement().ToSql());
    }

    [Fact]
    public void BuilderWritesTheStatementForTheDatabase()
    {
      SqlParser parser = SqlParser.Parse("SELECT o.[Order Id], SUM(o.Total) FROM Sales.Orders AS o WHERE o.Region IN ('N', 'S') AND o.Day >= :from GROUP BY o.[Order Id] ORDER BY 2 DESC");
      SqlBuilder builder = SqlBuilder.CreateBuilder("MySQL");
      builder.SetStatement(parser.GetStatement());

      Assert.Equal("SELECT `o`.`Order Id`, SUM(`o`.`Total`) FROM `Sales`.`Orders` AS `o` WHERE (`o`.`Region` IN ('N', 'S') AND `o`.`Day` >= @from) GROUP BY `o`.`Order Id` ORDER BY 2 DESC", builder.Build());
      SqlBuilder limited = SqlBuilder.CreateBuilder();
      limited.SetStatement(SqlParser.Parse("SELECT a FROM t WHERE b = @b LIMIT 5").GetStatement());
      Assert.Equal("SELECT [a] FROM [t] WHERE [b] = @b", limited.Build());
      RebuildOptions options = RebuildOptions.SQL.Clone();
      options.SetUseLimit(true);
      limited.SetBuildOptions(options);
      Assert.EndsWith(" LIMIT 5", limited.Build());
      Assert.False(RebuildOptions.SQL.GetUseLimit());

      // Written back the standard way, the text reads into the same statement.
      Assert.Equal(parser.GetStatement().ToSql(), SqlParser.Parse(parser.GetStatement().ToSql()).GetStatement().ToSql());
    }

    [Fact]
    public void UpsertFromAQueryNamesItsColumnsAndKeepsTheQuery()
    {
      SqlParser parser = SqlParser.Parse("UPSERT INTO archive (id, total) SELECT id, total FROM orders WHERE total > ?");

      Assert.Equal(StatementType.UPSERT, parser.GetStatementType());
      SqlUpsertStatement upsert = parser.GetUpsert();
      Assert.Equal(new[] { "id", "total" }, upsert.GetColumnNames());
      Assert.Equal("orders", upsert.GetSelect().GetTableName());
      Assert.Equal(1, upsert.GetParameterList().Size());
      Assert.Null(parser.GetInsert());
    }

    [Fact]
    public void CacheStatementReadsItsOptionsAndQuery()
    {
      SqlCacheStatement truncate = SqlParser.Parse("CACHE WITH TRUNCATE SELECT * FROM [dbo].[Orders]").GetCache();
      Assert.True(truncate.IsTruncate());
      Assert.False(truncate.IsSchemaOnly());
      Assert.Equal("Orders", truncate.GetTableName());
      Assert.IsType<SqlSelectStatement>(truncate.GetCacheStatement());

      SqlCacheStatement schema = SqlParser.Parse("CACHE SCHEMA ONLY SELECT * FROM [Orders]").GetCache();
      Assert.True(schema.IsSchemaOnly());
      Assert.False(schema.IsTruncate());
    }

    private sealed class RenameColumns : SqlModifier
    {
      protected override SqlColumn Visit(SqlColumn c)
      {
        if (c is SqlGeneralColumn)
        {
          return new SqlGeneralColumn(c.GetTable(), c.GetColumnName().ToUpperInvariant(), c.GetValueExpr());
        }
        return base.Visit(c);
      }
    }

    [Fact]
    public void SqlFunctionsEvaluateTheirArguments()
    {
      Assert.Equal(2.5, (double) new EvdeFen.Functions.ABS().Evaluate(new object[] { "-2.5" }));
      Assert.Equal(System.Math.PI / 2, (double) new EvdeFen.Functions.ASIN().Evaluate(new object[] { 1 }), 6);
      Assert.Equal(System.Math.PI, (double) new EvdeFen.Functions.ACOS().Evaluate(new object[] { -1 }), 6);
      Assert.Null(new EvdeFen.Functions.ACOS().Evaluate(new object[] { 1.5 }));
      Assert.Equal(1, new EvdeFen.Functions.CONTAINS().Evaluate(new object[] { "melmetro", "tro" }));
      Assert.Equal(0, new EvdeFen.Functions.CONTAINS().Evaluate(new object[] { "melmetro", "x" }));
      Assert.Equal(2, new EvdeFen.Functions.WEEK().Evaluate(new object[] { new Asn1Codec.FlexDate(2026, 1, 4) }));
      Assert.Equal("a;b" + System.Environment.NewLine, new EvdeFen.Functions.XML_EXTRACT().Evaluate(new object[] { "<r><i>a</i><i>b</i></r>", "i", ";" }));
      Assert.Equal("7", new EvdeFen.Functions.EXPR().Evaluate(new object[] { "1+2*3" }));
    }

    [Fact]
    public void ExprTakesAMinusAfterAnOpeningParenthesisAsASign()
    {
      Assert.Equal("3", new EvdeFen.Functions.EXPR().Evaluate(new object[] { "(-2)+5" }));
    }

    [Fact]
    public void MinimizedCriteriaKeepAFalseConditionOfAnAnd()
    {
      SqlStatement query = SqlParser.Parse("SELECT * FROM t WHERE a = 1 AND 1 = 2").GetStatement();
      SqlSelectStatement select = (SqlSelectStatement) Asn1Codec.SqlQueryRewriter.NormalizeOrThrow(NormalizationOption.BuildNormalizationOption(new[] { "MinimizeCriteria" }), query);

      SqlCriteria where = Assert.IsType<SqlCriteria>(select.GetCriteria());
      Assert.Equal(ComparisonType.FALSE, where.GetOperator());
    }

    [Fact]
    public void DistinctWithAnAggregateKeepsWhereAndHavingOnTheInnerQueryOnly()
    {
      SqlStatement query = SqlParser.Parse("SELECT DISTINCT a, COUNT(b) AS n FROM t WHERE c = 1 GROUP BY a HAVING COUNT(b) > 1 LIMIT 5 OFFSET 2").GetStatement();
      SqlSelectStatement outer = (SqlSelectStatement) Asn1Codec.SqlQueryRewriter.NormalizeOrThrow(NormalizationOption.BuildNormalizationOption(new[] { "Distinct" }), query);

      SqlSelectStatement inner = (SqlSelectStatement) outer.GetTable().GetQuery();
      Assert.NotNull(inner.GetCriteria());
      Assert.NotNull(inner.GetHavingClause());
      Assert.Null(inner.GetOffsetExpr());
      Assert.NotNull(outer.GetOffsetExpr());
      // The outer query reads only a and n: b is not in the derived table.
      Assert.Null(outer.GetCriteria());
      Assert.Null(outer.GetHavingClause());
    }

    [Fact]
    public void CompositeTransformRunsTheRowStepOfEachTransform()
    {
      // A cache query with a top joins its own transform and the column transformer this way.
      var both = new Asn1Codec.CompositeTransform(new MarkRow(), new MarkRow());
      var args = new TransformEventArgs(null, new ColumnInfo[0]);
      args.Row = new TransformRow(new object[] { "a" });
      both.TransformRow(args);
      Assert.Equal("a!!", args.Row.Values[0]);
    }

    private sealed class MarkRow : Asn1Codec.ConnectionSettings2
    {
      public void TransformColumns(TransformEventArgs e) { }
      public void TransformRow(TransformEventArgs e) { e.Row.Values[0] = e.Row.Values[0] + "!"; }
    }

    [Fact]
    public void TransformedResultSetSkipsALongRunOfDroppedRows()
    {
      // The transform drops every row but the last; a small stack shows a call per dropped row.
      System.Exception error = null;
      System.Threading.Thread run = new System.Threading.Thread(() =>
      {
        try
        {
          IResultSet rows = new Asn1Codec.TransformedResultSet(new DropAllButLast(), null, new CountingRows(100000));
          Assert.True(rows.Next());
          Assert.Equal(100000, rows.GetValue(0));
          Assert.False(rows.Next());
          rows = new SqlFunctions.TransformedResultSet(new DropAllButLast(), null, new CountingRows(100000));
          Assert.True(rows.Next());
          Assert.Equal(100000, rows.GetValue(0));
          Assert.False(rows.Next());
        }
        catch (System.Exception e)
        {
          error = e;
        }
      }, 256 * 1024);
      run.Start();
      run.Join();
      Assert.Null(error);
    }

    private sealed class DropAllButLast : Asn1Codec.ConnectionSettings2, SqlFunctions.ITransformListener
    {
      public void TransformColumns(TransformEventArgs e) { }
      public void TransformRow(TransformEventArgs e) { e.TransformedRows = (int) e.Row.Values[0] < 100000 ? new TransformRow[0] : null; }
      public void OnTransforming(TransformEventArgs e) { }
      public void OnTransformed(TransformEventArgs e) { TransformRow(e); }
    }

    private sealed class CountingRows : IResultSet
    {
      private readonly int count;
      private int row;
      public CountingRows(int count) { this.count = count; }
      public bool Next() { return ++row <= count; }
      public bool Previous() { return false; }
      public bool Absolute(int row) { return false; }
      public void Close() { }
      public ColumnInfo[] GetMetadata() { return new[] { new ColumnInfo("n", 11, 10) }; }
      public int GetColumnCount() { return 1; }
      public object GetValue(int column) { return row; }
      public object GetValue(int column, int field) { return row; }
      public int GetRowsAffected() { return 0; }
      public void AddNextPageWatcher(INextPageWatcher watcher) { }
    }
  }
}
