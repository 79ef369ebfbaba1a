/*
 * Adapts column-level DDL to a SQL Server syntax on top of BaseSqlDialect. ParseTableChange reads
 * ADD, ALTER COLUMN and DROP COLUMN clauses into table-change nodes, each holding exactly one
 * ColumnDefinition. GetTableChangeSql turns those nodes back into SQL fragments, and
 * GetColumnDefinitionSql and GetPrimaryKeySql render column and primary-key text. Every name is
 * written through the shared NameQuoter, and any node or token these overrides do not handle is
 * passed to the base dialect.
 */
using System;
using System.Collections.Generic;


using MelmeTro.sqlParser;

/// <summary>
/// Only ADD, ALTER and DROP column changes and the column and primary-key rendering are overridden;
/// everything else comes from BaseSqlDialect.
/// </summary>
internal class SqlServerDialect : BaseSqlDialect
{
    /// <summary>
    /// Overridded actions to change column definitions
    /// </summary>
    public override string GetTableChangeSql(IQueryNode node) 
    {
        // Nodes that are not etable_changes, and actions other than the three handled below, fall
        // through to the base implementation at the end of the method.
        if(node is etable_changes)
        {
            etable_changes execute = (etable_changes)node;
            if (execute.GetAction() == TableChangeActions.ADDCOLUMN)
            {
                // Each branch casts the node's columns to an IList and rejects any count other
                // than one, because this dialect writes one column per clause.
                IList<ColumnDefinition> add = (IList<ColumnDefinition>)execute.GetColumns();
                if (add.Count != 1)
                {
                    throw new SQLParseException("SqlServerDialect", "Add column action must have one column definition.");
                }
                // The fragment starts with a space and has no table prefix, so the caller adds the
                // leading ALTER TABLE text. Example: " ADD " followed by the full column
                // definition, such as quoted name, type and NOT NULL.
                string c = " ADD ";
                c += this.GetColumnDefinitionSql(add[0]);
                return c;
            }
            else if (execute.GetAction() == TableChangeActions.ALTERCOLUMN)
            {
                IList<ColumnDefinition> change = (IList<ColumnDefinition>)execute.GetColumns();
                if (change.Count != 1)
                {
                    throw new SQLParseException("SqlServerDialect", "Alter column action must have one column definition.");
                }
                // ALTER COLUMN writes only the quoted, normalized name and the formatted type, so
                // nullability and uniqueness on the definition are not emitted.
                string c = " ALTER COLUMN";
                ColumnDefinition c1 = change[0];
                c += " " + quoter.Quote(NameUtil.Normalize(c1.Name, quoter));
                c += " " + ParseColumnDefinitionUtil.FormatDataType(c1.DataType, c1.TypeLength, c1.Scale);

                return c;
            }
            else if (execute.GetAction() == TableChangeActions.DROPCOLUMN)
            {
                IList<ColumnDefinition> change = (IList<ColumnDefinition>)execute.GetColumns();
                if (change.Count != 1)
                {
                    throw new SQLParseException("SqlServerDialect", "Drop column action must have one column definition.");
                }
                string c = " DROP COLUMN";
                ColumnDefinition c1 = change[0];
                // DROP COLUMN needs only the column's name. The name is normalized against the
                // quoter before it is quoted, just as in the ALTER branch.
                c += " " + quoter.Quote(NameUtil.Normalize(c1.Name, quoter));
                return c;
            }
        }

        return base.GetTableChangeSql(node);
    }

    /// <summary>
    /// Parse an action that adds, alters or drops a column
    /// </summary>
    public override IQueryNode ParseTableChange(ParserContext context) 
    {
        // Peek only looks at the token, so the base parser at the end still sees it unconsumed if
        // none of these keywords match.
        Token token = context.Peek();
        if (token.Matches("ADD"))
        {
            // After the ADD token is consumed, the column definition follows directly, with no
            // COLUMN keyword expected.
            context.Next();
            IList<ColumnDefinition> add = new List<ColumnDefinition>();
            add.Add(this.ParseColumnDefinition(context));
            return new etable_add_columns(add, false, false);
        }
        else if (token.Matches("ALTER"))
        {
            IList<ColumnDefinition> change = new List<ColumnDefinition>();
            // The ALTER token must be consumed before Expect checks for COLUMN; the next token
            // after that is taken as the column name.
            context.Next();
            context.Expect("COLUMN");
            token = context.Next();
            ColumnDefinition c1 = new ColumnDefinition();
            c1.Name = ParseColumnDefinitionUtil.ParseQuotedName(token, this);
            // The type arguments fill the length and scale. Example: VARCHAR(50) sets TypeLength
            // to 50, and DECIMAL(10,2) sets TypeLength to 10 and Scale to 2.
            DataTypeInfo type = ParseColumnDefinitionUtil.ParseDataType(context, null);
            c1.DataType = type.GetDataType();
            // The first type argument is kept as the length and a second argument as the scale.
            if (type.GetArguments().Length >= 1)
            {
                c1.TypeLength = type.GetArguments()[0];
            }
            if (type.GetArguments().Length >= 2)
            {
                c1.Scale = type.GetArguments()[1];
            }
            change.Add(c1);
            return new etable_alter_columns(change);
        }
        else if (token.Matches("DROP"))
        {
            IList<ColumnDefinition> drop = new List<ColumnDefinition>();
            // DROP follows the same order as ALTER: consume DROP, require COLUMN, then read the
            // name. Only the name is stored on the definition.
            context.Next();
            context.Expect("COLUMN");
            token = context.Next();
            ColumnDefinition c1 = new ColumnDefinition();
            c1.Name = ParseColumnDefinitionUtil.ParseQuotedName(token, this);
            drop.Add(c1);
            return new etable_drop_columns(drop, false);
        }

        // If the token is not ADD, ALTER or DROP, the base dialect parses the clause.
        return base.ParseTableChange(context);
    }

    /// <summary>
    /// Return the column defintion
    /// </summary>
    public override string GetColumnDefinitionSql(ColumnDefinition node)
    {
        // Example output: a quoted name, a space and the formatted type, with " NOT NULL" added
        // when Nullable is false and " UNIQUE" added when Unique is true.
        string c = "";

        c = ParseColumnDefinitionUtil.QuoteName(node.Name, quoter);
        c += " " + ParseColumnDefinitionUtil.FormatDataType(node.DataType, node.TypeLength, node.Scale);

        if (!node.Nullable)
        {
            c += " NOT NULL";
        }
        if (node.Unique)
        {
            c += " UNIQUE";
        }

        return c;
    }

    /// <summary>
    /// Parse the column defintion
    /// </summary>
    public override ColumnDefinition ParseColumnDefinition(ParserContext context)
    {
        // Parsing is delegated to ParseColumnDefinitionUtil, which receives this dialect so it can
        // apply the dialect's own rules.
        return ParseColumnDefinitionUtil.Parse(context, null, this);
    }

    /// <summary>
    /// Getting a table primary key defintion
    /// </summary>
    public override string GetPrimaryKeySql(IList<ColumnDefinition> node) 
    {
        // The names of primary-key columns are collected in list order and separated by ", ".
        string c = "";
        foreach (ColumnDefinition e in node)
        {
            if (e.IsPrimaryKey)
            {
                if (c.Length > 0)
                {
                    c += ", ";
                }
                c += ParseColumnDefinitionUtil.QuoteName(e.Name, quoter);
            }
        }
        // Example: primary-key columns a and b give "PRIMARY KEY(a, b)" with each name quoted. If
        // no column is marked as a primary key, the base dialect decides the result.
        if (c.Length > 0)
        {
            string d = "PRIMARY KEY(";
            d += c + ")";
            return d;
        }
        else
        {
            return base.GetPrimaryKeySql(node);
        }
    }

    /// <summary>
    /// Every method in this class uses the same shared NameQuoter.Instance for quoting.
    /// </summary>
    private static NameQuoter quoter = NameQuoter.Instance;
}
