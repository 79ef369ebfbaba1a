/*
 * Parses and renders PostgreSQL ALTER TABLE sub-clauses (add column, change column type, drop
 * column, rename table, rename column) and applies PostgreSQL identifier case rules, overriding
 * Dialect hooks and handing anything else to the base class. ParseAlterAction reads tokens into
 * AddColumnAction, AlterColumnAction, DropColumnAction, ReNameTableAction or ReNameColumnAction
 * objects, and BuildAlterAction writes those same objects back as SQL fragments. Column
 * definitions pass through ParseColumnDefinition and BuildColumnDefinition. Two static fields are
 * shared by every instance: the PostgreSQL rebuild options used when writing identifiers and
 * definitions, and a list of type names handed to data type parsing.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class PostgreSqlDialect : Dialect
    {
        /// <summary>
        /// Follows PostgreSQL case folding: a quoted token keeps its exact text, so "MyCol" stays
        /// MyCol, while an unquoted MyCol becomes mycol.
        /// </summary>
        public override string ParseIdentifierName(SqlToken stk)
        {
            String name;
            if (stk.WasQuoted)
            {
                name = stk.Value;
            }
            else
            {
                name = Utilities.ToLowerInvariant(stk.Value);
            }
            return name;
        }

        /// <summary>
        /// Each fragment returned here starts with a space and has no trailing space. Only
        /// AlterTableAction objects with one of the five handled options are rendered here; every
        /// other action or option falls through to the base implementation.
        /// </summary>
        public override String BuildAlterAction(AlterAction action)
        {
            if ((action is AlterTableAction))
            {
                AlterTableAction tableAction = (AlterTableAction)action;
                SqlCollection<SqlColumnDefinition> columns = tableAction.GetColumnDefinitions();
                SqlAlterOptions alterOption = tableAction.GetAlterOption();
                if (alterOption == SqlAlterOptions.ADD_COLUMN)
                {
                    // ADD, ALTER and DROP each require exactly one column definition; zero or
                    // several raise a NamedException rather than being rendered.
                    if (columns.Size() != 1)
                    {
                        throw new NamedException("PostgreSqlDialect", "Add column action must have one column definition.");
                    }
                    TextBuilder buf = new TextBuilder();
                    buf.TO(" ADD COLUMN");
                    buf.TO(BuildColumnDefinition(columns.Get(0)));
                    return buf.ToString();
                }
                if (alterOption == SqlAlterOptions.ALTER_COLUMN)
                {
                    if (columns.Size() != 1)
                    {
                        throw new NamedException("PostgreSqlDialect", "Drop column action must have one column definition.");
                    }
                    TextBuilder buf = new TextBuilder();
                    buf.TO(" ALTER COLUMN");
                    SqlColumnDefinition col = columns.Get(0);
                    // Every identifier written in this method is normalized and then quoted with
                    // the PostgreSQL rebuild options before being appended.
                    buf.TO(" ").TO(_dialect.QuoteIdentifierWithDot(Asn1Codec.IdentifierQuoter.Normalize(col.ColumnName, _dialect)));
                    buf.TO(" SET DATA TYPE ").TO(col.DataType);
                    // Only one size is carried, so the type is written as name(size), or as the
                    // bare name when ColumnSize is null or empty.
                    if (!Utilities.IsNullOrEmpty(col.ColumnSize))
                    {
                        buf.TO("(").TO(col.ColumnSize).TO(")");
                    }
                    return buf.ToString();
                }
                if (alterOption == SqlAlterOptions.DROP_COLUMN)
                {
                    if (columns.Size() != 1)
                    {
                        throw new NamedException("PostgreSqlDialect", "Drop column action must have one column definition.");
                    }
                    TextBuilder buf = new TextBuilder();
                    buf.TO(" DROP COLUMN");
                    // DROP_COLUMN is expected to arrive as a DropColumnAction, which is what
                    // ParseAlterAction creates; the cast throws otherwise.
                    if (((DropColumnAction)tableAction).HasIfExists()) {
                        buf.TO(" IF EXISTS");
                    }
                    SqlColumnDefinition col = columns.Get(0);
                    buf.TO(" ").TO(_dialect.QuoteIdentifierWithDot(Asn1Codec.IdentifierQuoter.Normalize(col.ColumnName, _dialect)));
                    return buf.ToString();
                }
                if (alterOption == SqlAlterOptions.RENAME_TABLE)
                {
                    // Only the target name is written; the table being renamed is not part of this
                    // fragment.
                    ReNameTableAction rt = (ReNameTableAction)tableAction;
                    TextBuilder buf = new TextBuilder();
                    buf.TO(" RENAME TO");
                    buf.TO(" ").TO(_dialect.QuoteIdentifierWithDot(Asn1Codec.IdentifierQuoter.Normalize(rt.GetNameToTable().GetName(), _dialect)));
                    return buf.ToString();
                }
                if (alterOption == SqlAlterOptions.RENAME_COLUMN)
                {
                    ReNameColumnAction rc = (ReNameColumnAction)tableAction;
                    TextBuilder buf = new TextBuilder();
                    buf.TO(" RENAME COLUMN");
                    buf.TO(" ").TO(_dialect.QuoteIdentifierWithDot(Asn1Codec.IdentifierQuoter.Normalize(rc.GetSrcColumn().GetColumnName(), _dialect)));
                    buf.TO(" TO ").TO(_dialect.QuoteIdentifierWithDot(Asn1Codec.IdentifierQuoter.Normalize(rc.GetNameToColumn().GetColumnName(), _dialect)));
                    return buf.ToString();
                }
            }
            return base.BuildAlterAction(action);
        }

        public override AlterAction ParseAlterAction(SqlTokenizer toker)
        {
            // The leading keyword selects the branch; anything other than ADD, ALTER, DROP or
            // RENAME is passed to the base parser.
            SqlToken head = toker.LookaheadToken2();
            if (head.Equals("ADD"))
            {
                SqlCollection<SqlColumnDefinition> columns = new SqlCollection<SqlColumnDefinition>();
                toker.NextToken();
                head = toker.LookaheadToken2();
                // The COLUMN keyword is optional, so both ADD COLUMN c int and ADD c int are
                // accepted.
                if (head.Equals("COLUMN"))
                {
                    toker.NextToken();
                }
                columns.Add(ParseColumnDefinition(toker));
                return new AddColumnAction(columns, false, false);
            }
            if (head.Equals("ALTER"))
            {
                toker.NextToken();
                // After ALTER, the optional COLUMN is skipped and the next token is taken as the
                // column name.
                head = toker.NextToken();
                if (head.Equals("COLUMN"))
                {
                    head = toker.NextToken();
                }
                SqlCollection<SqlColumnDefinition> columns = new SqlCollection<SqlColumnDefinition>();
                SqlColumnDefinition column = new SqlColumnDefinition();
                column.ColumnName = Asn1Codec.DataTypeHelper.GetIdentifierName(head, this);
                head = toker.LookaheadToken2();
                // SET must be followed by DATA; a bare SET, as in SET DEFAULT, yields null.
                // Without SET, TYPE may follow the column name directly.
                if (head.Equals("SET"))
                {
                    toker.NextToken();
                    head = toker.LookaheadToken2();
                    if (head.Equals("DATA"))
                    {
                        toker.NextToken();
                        head = toker.LookaheadToken2();
                    }
                    else
                    {
                        return null;
                    }
                }
                if (head.Equals("TYPE"))
                {
                    toker.NextToken();
                    Asn1Codec.ParsedDataType type1 = Asn1Codec.DataTypeHelper.ParseDataType(toker, _deprecatedColumnTypes);
                    column.DataType = type1.GetDataType();
                    // Only the first size is kept: numeric(10,2) stores numeric with ColumnSize
                    // 10, and BuildAlterAction later writes numeric(10).
                    if (type1.GetSizes().Length >= 1)
                    {
                        column.ColumnSize = type1.GetSizes()[0];
                    }
                    columns.Add(column);
                    return new AlterColumnAction(columns);
                }
                // Any ALTER form that does not reach TYPE produces no action.
                return null;
            }
            if (head.Equals("DROP"))
            {
                toker.NextToken();
                head = toker.NextToken();
                if (head.Equals("COLUMN"))
                {
                    head = toker.NextToken();
                }
                bool ifExists = false;
                // IF must be followed by EXISTS, which EnsureNextToken enforces; the column name
                // is the token after EXISTS.
                if (head.Equals("IF"))
                {
                    toker.EnsureNextToken("EXISTS");
                    head = toker.NextToken();
                    ifExists = true;
                }
                SqlCollection<SqlColumnDefinition> columns = new SqlCollection<SqlColumnDefinition>();
                SqlColumnDefinition column = new SqlColumnDefinition();
                column.ColumnName = Asn1Codec.DataTypeHelper.GetIdentifierName(head, this);
                columns.Add(column);
                return new DropColumnAction(columns, ifExists);
            }
            if (head.Equals("RENAME"))
            {
                toker.NextToken();
                head = toker.LookaheadToken2();
                // RENAME TO name renames the table; any other RENAME is read as a column rename.
                if (head.Equals("TO"))
                {
                    toker.NextToken();
                    head = toker.NextToken();
                    String newName = Asn1Codec.DataTypeHelper.GetIdentifierName(head, this);
                    return new ReNameTableAction(new SqlTable(newName));
                }
                {
                    String catalog = null;
                    String schema = null;
                    String table = null;
                    String column = null;
                    String newColumnName = null;
                    toker.NextToken();
                    head = toker.LookaheadToken2();
                    if (head.Equals("COLUMN"))
                    {
                        toker.NextToken();
                    }
                    String[] identifierNames = Asn1Codec.IntParser.ParseQualifiedName(toker, this);
                    // A qualified name of 1 to 3 parts maps from the right: c is a column, t.c a
                    // table and column, s.t.c a schema, table and column. The catalog stays null
                    // here.
                    if (identifierNames.Length == 3)
                    {
                        schema = identifierNames[0];
                        table = identifierNames[1];
                        column = identifierNames[2];
                    }
                    else
                    {
                        if (identifierNames.Length == 2)
                        {
                            table = identifierNames[0];
                            column = identifierNames[1];
                        }
                        else
                        {
                            if (identifierNames.Length == 1)
                            {
                                column = identifierNames[0];
                            }
                            else
                            {
                                // Any other part count, including zero, is rejected with the parts
                                // joined by commas in the message.
                                throw new NamedException("PostgreSQLDialect", "Invalid column name : " + Utilities.JoinStrings(",", identifierNames));
                            }
                        }
                    }
                    // The new name must follow a mandatory TO keyword and is stored as an
                    // unqualified column.
                    toker.EnsureNextToken("TO");
                    head = toker.NextToken();
                    newColumnName = Asn1Codec.DataTypeHelper.GetIdentifierName(head, this);
                    return new ReNameColumnAction(new SqlGeneralColumn(new SqlTable(catalog, schema, table), column), new SqlGeneralColumn(newColumnName));
                }
            }
            return base.ParseAlterAction(toker);
        }

        /// <summary>
        /// The ADD COLUMN branch of BuildAlterAction appends this result right after " ADD COLUMN",
        /// with the PostgreSQL rebuild options passed along.
        /// </summary>
        public override string BuildColumnDefinition(SqlColumnDefinition column)
        {
            String stmt = DataTypeParser.f(column, _dialect);
            return stmt;
        }

        /// <summary>
        /// The ADD branch of ParseAlterAction calls this once the optional COLUMN keyword is
        /// consumed, passing the PostgreSQL type name list.
        /// </summary>
        public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer toker)
        {
            SqlColumnDefinition def = Asn1Codec.DataTypeHelper.h(toker, _deprecatedColumnTypes, this);
            return def;
        }

        /// <summary>
        /// Shared by every instance and used wherever identifiers or column definitions are
        /// written.
        /// </summary>
        static private RebuildOptions _dialect = RebuildOptions.PostgreSQL;

        /// <summary>
        /// PostgreSQL built-in type names, including aliases such as int4 for integer and
        /// multi-word names such as double precision, passed to data type parsing in
        /// ParseAlterAction and ParseColumnDefinition.
        /// </summary>
        static private String[] _deprecatedColumnTypes = new String[]{ "bigint", "int8", "bigserial", "serial8", "bit", "bit varying", "varbit", "boolean", "bool", "box", "bytea", "character varying", "varchar", "character", "char", "cidr", "circle", "date", "double precision", "float8", "inet", "integer", "int", "int4", "interval", "line", "lseg", "macaddr", "money", "numeric", "decimal", "path", "point", "polygon", "real", "float4", "smallint", "int2", "serial", "serial4", "text", "time", "timetz", "timestamp", "timestamptz", "tsquery", "tsvector", "txid_snapshot", "uuid", "xml" };
    }
}
