/*
 * Converts between DB2 ALTER TABLE and column-definition text and the parse-tree objects. It
 * overrides the base dialect for adding, altering, dropping and renaming a column, and passes
 * every other ALTER form to the base class. The parse methods peek at the next token before
 * consuming it, and the Build methods write the same clauses back out. ADD COLUMN parsing uses
 * ParseColumnDefinition, and building uses BuildColumnDefinition. Output identifiers are quoted
 * through the shared static DB2 rebuild options, and the static list of type names is passed in
 * wherever a data type is read.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Represents a DB2 dialect for creating and transforming SQL grammar.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    internal class Db2Dialect2 : Dialect
    {
        /// <summary>
        /// Constructs a one-part, two-part, or three-part reference to a table or view.
        /// </summary>
        /// <param name="table">The table reference to be processed.</param>
        /// <returns>Generated grammar for the table reference.</returns>
        public override string BuildTableAlias(SqlTable table)
        {
            // Only the alias is emitted here, never the table name itself. A table without an
            // alias gives an empty string, and one with alias t gives a space followed by t quoted
            // for DB2.
            var builder = new TextBuilder();
            if (table.HasAlias())
            {
                // The leading space lets the caller place the alias right after the table name
                // without adding a separator.
                builder.TO(" ");
                builder.TO(rebuildOptions.QuoteIdentifierWithDot(table.GetAlias()));
            }
            string grammar = builder.ToString();
            return grammar;
        }

        /// <summary>
        /// Parses a dialect-specific identifier name and returns the unquoted name.
        /// </summary>
        /// <param name="value">Externally genertated grammar portion containing an identifier name.</param>
        /// <returns>Unquoted identifier name, which may have been passed to the method.</returns>
        public override string ParseIdentifierName(SqlToken value)
        {
            string identifierName;
            // Quoted identifiers keep their exact case, while unquoted ones are folded to upper
            // case. For example, "myCol" in quotes stays myCol, and myCol without quotes becomes
            // MYCOL.
            if (value.WasQuoted)
            {
                identifierName = value.Value;
            }
            else
            {
                // The invariant culture is used so the result of the case folding does not depend
                // on the machine's locale.
                identifierName = Utilities.ToUpperInvariant(value.Value);
            }
            return identifierName;
        }

        /// <summary>
        /// Constructs a dialect-specific portion of the ALTER statement.
        /// </summary>
        /// <param name="alteraction">Models parameters for the ALTER action.</param>
        /// <returns>Generated grammar for the dialect-specific ALTER action portion.</returns>
        public override string BuildAlterAction(AlterAction alteraction)
        {
            string grammar;
            // Only table actions with one of the four column options are built here. Any other
            // option, or any non-table action, is generated by the base dialect.
            if (alteraction is AlterTableAction)
            {
                var altertableaction = (AlterTableAction)alteraction;
                var columnDefinitions = altertableaction.GetColumnDefinitions();
                var option = altertableaction.GetAlterOption();
                // ADD, ALTER and DROP each require exactly one column definition. An empty or
                // larger collection throws a NamedException instead of producing partial text.
                if (option == SqlAlterOptions.ADD_COLUMN)
                {
                    if (columnDefinitions.Size() != 1)
                    {
                        throw new NamedException("DB2Dialect", "Add column action must have one column definition.");
                    }

                    var stringbuilder = new TextBuilder();
                    stringbuilder.TO(" ADD");
                    stringbuilder.TO(BuildColumnDefinition(columnDefinitions.Get(0)));
                    grammar = stringbuilder.ToString();
                }
                else if (option == SqlAlterOptions.ALTER_COLUMN)
                {
                    if (columnDefinitions.Size() != 1)
                    {
                        throw new NamedException("DB2Dialect", "Alter column action must have one column definition.");
                    }

                    var stringbuilder = new TextBuilder();
                    stringbuilder.TO(" ALTER");
                    var columnDefinition = columnDefinitions.Get(0);
                    // For column price with type DECIMAL, size 10 and scale 2, this gives "
                    // ALTER", the quoted column name, then " SET DATA TYPE" and the type text
                    // built from those three values.
                    stringbuilder.TO(" ").TO(rebuildOptions.QuoteIdentifierWithDot(BracketWrapper.h(columnDefinition.ColumnName, rebuildOptions)));
                    // Only the name and type are emitted for ALTER. Key and nullability flags on
                    // the definition are ignored, unlike in BuildColumnDefinition.
                    stringbuilder.TO(" SET DATA TYPE ").TO(DataTypeParser.R(columnDefinition.DataType, columnDefinition.ColumnSize, columnDefinition.Scale));
                    grammar = stringbuilder.ToString();
                }
                else if (option == SqlAlterOptions.DROP_COLUMN)
                {
                    var stringbuilder = new TextBuilder();
                    stringbuilder.TO(" DROP");
                    // The DROP text is only returned after this check passes, so a wrong count
                    // never yields a partial " DROP".
                    if (columnDefinitions.Size() != 1)
                    {
                        throw new NamedException("DB2Dialect", "Drop column action must have one column definition.");
                    }

                    var columnDefinition = columnDefinitions.Get(0);
                    stringbuilder.TO(" ").TO(rebuildOptions.QuoteIdentifierWithDot(BracketWrapper.h(columnDefinition.ColumnName, rebuildOptions)));
                    grammar = stringbuilder.ToString();
                }
                else if (option == SqlAlterOptions.RENAME_COLUMN)
                {
                    // This cast requires that any action carrying the RENAME_COLUMN option is a
                    // ReNameColumnAction. The output is " RENAME COLUMN old TO new" with both
                    // names quoted, and the table part of the source column is not written.
                    var renameColumnAction = (ReNameColumnAction)altertableaction;
                    var stringbuffer = new TextBuilder();
                    stringbuffer.TO(" RENAME COLUMN");
                    stringbuffer.TO(" ").TO(rebuildOptions.QuoteIdentifierWithDot(BracketWrapper.h(renameColumnAction.GetSrcColumn().GetColumnName(), rebuildOptions)));
                    stringbuffer.TO(" TO ").TO(rebuildOptions.QuoteIdentifierWithDot(BracketWrapper.h(renameColumnAction.GetNameToColumn().GetColumnName(), rebuildOptions)));
                    grammar = stringbuffer.ToString();
                }
                else
                {
                    // Table actions with other options, such as constraints, fall through to the
                    // generic grammar.
                    grammar = base.BuildAlterAction(alteraction);
                }
            }
            else
            {
                grammar = base.BuildAlterAction(alteraction);
            }

            return grammar;
        }

        /// <summary>
        /// Parses a dialect-specific ALTER action and returns its class representation for use within the SQL parsing tree.
        /// </summary>
        /// <param name="tokenizer">Tokenizer for the prepared expression.</param>
        /// <returns>An instance of the <c>AlterAction</c> that models the expression.</returns>
        public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
        {
            // The keyword is only peeked at here. Each branch consumes its own tokens, so the base
            // parser receives the stream untouched when no branch matches.
            SqlToken nextToken = tokenizer.LookaheadToken2();
            AlterAction alterAction;
            if (nextToken.Equals("ADD"))
            {
                var columnDefinitions = new SqlCollection<SqlColumnDefinition>();
                SqlColumnDefinition columnDefinition;
                // This consumes ADD, and the rest of the clause must then follow the name, type,
                // PRIMARY KEY, NOT NULL layout read by ParseColumnDefinition.
                tokenizer.NextToken();
                columnDefinition = ParseColumnDefinition(tokenizer);
                columnDefinitions.Add(columnDefinition);
                alterAction = new AddColumnAction(columnDefinitions, false, false);
            }
            else if (nextToken.Equals("ALTER"))
            {
                var columnDefinitions = new SqlCollection<SqlColumnDefinition>();
                SqlColumnDefinition columnDefinition;
                // The position before ALTER is saved so that any ALTER form other than SET DATA
                // TYPE can be rewound and parsed again by the base class from the ALTER keyword.
                int mark = tokenizer.Mark();
                tokenizer.NextToken();
                // The token right after ALTER is taken as the column name.
                nextToken = tokenizer.NextToken();
                columnDefinition = new SqlColumnDefinition();
                columnDefinition.ColumnName = DataTypeParser.J(nextToken, this);
                nextToken = tokenizer.LookaheadToken2();
                // Only ALTER col SET DATA TYPE is handled here; other forms go back to the ALTER
                // keyword and fall back to the base parser.
                if (nextToken.Equals("SET"))
                {
                    tokenizer.NextToken();
                    nextToken = tokenizer.LookaheadToken2();
                    if (nextToken.Equals("DATA"))
                    {
                        tokenizer.NextToken();
                        // After SET DATA, the keyword TYPE is mandatory, and the tokenizer raises
                        // its own error if it is missing.
                        tokenizer.EnsureNextToken("TYPE");
                        // Of the values read with the type, the first becomes the column size and
                        // a second one the scale. For DECIMAL(10,2), that gives size 10 and scale
                        // 2, and for INTEGER with no values neither is set.
                        var variableList = DataTypeParser.W(tokenizer, dataTypeNames);
                        columnDefinition.DataType = variableList.GetName();
                        // The first value is the size and a second one the decimal scale.
                        if (variableList.GetValues().Length >= 1)
                        {
                            columnDefinition.ColumnSize = variableList.GetValues()[0];
                        }
                        if (variableList.GetValues().Length >= 2)
                        {
                            columnDefinition.Scale = variableList.GetValues()[1];
                        }

                        columnDefinitions.Add(columnDefinition);
                        alterAction = new AlterColumnAction(columnDefinitions);
                    }
                    else
                    {
                        // SET followed by something other than DATA is not handled here, so the
                        // stream is rewound to ALTER before delegating.
                        tokenizer.Reset(mark);
                        alterAction = base.ParseAlterAction(tokenizer);
                    }
                }
                else
                {
                    tokenizer.Reset(mark);
                    alterAction = base.ParseAlterAction(tokenizer);
                }
            }
            else if (nextToken.Equals("DROP"))
            {
                var columnDefinitions = new SqlCollection<SqlColumnDefinition>();
                SqlColumnDefinition columnDefinition;
                // This consumes DROP, and the next token is taken directly as the column name to
                // drop.
                tokenizer.NextToken();
                nextToken = tokenizer.NextToken();
                columnDefinition = new SqlColumnDefinition();
                columnDefinition.ColumnName = DataTypeParser.J(nextToken, this);
                columnDefinitions.Add(columnDefinition);
                alterAction = new DropColumnAction(columnDefinitions, false);
            }
            else if (nextToken.Equals("RENAME"))
            {
                // This consumes RENAME. The following COLUMN keyword is optional, so RENAME COLUMN
                // c TO d and RENAME c TO d parse the same way.
                tokenizer.NextToken();
                nextToken = tokenizer.LookaheadToken2();
                if (nextToken.Equals("COLUMN"))
                {
                    tokenizer.NextToken();
                }

                string schemaName = null;
                string catalogName = null;
                string tableName = null;
                string src = null;
                string dst = null;
                var identifierParts = ExpressionChecker.t(tokenizer, this);
                // The number of dotted parts decides their meaning. Three parts such as s.t.c give
                // schema, table and column, two give table and column, and one gives only the
                // column. The catalog is never filled.
                if (identifierParts.Length == 3)
                {
                    schemaName = identifierParts[0];
                    tableName = identifierParts[1];
                    src = identifierParts[2];
                }
                else if (identifierParts.Length == 2)
                {
                    tableName = identifierParts[0];
                    src = identifierParts[1];
                }
                else if (identifierParts.Length == 1)
                {
                    src = identifierParts[0];
                }
                else
                {
                    // Zero parts, or more than three, is rejected with the parts joined by commas
                    // in the message.
                    throw new NamedException("DB2Dialect", "Invalid column name : " + Utilities.JoinStrings(",", identifierParts));
                }

                // TO is required between the old and new names, and the new name is a single token
                // with no table qualifier.
                tokenizer.EnsureNextToken("TO");
                nextToken = tokenizer.NextToken();
                dst = DataTypeParser.J(nextToken, this);
                var renameColumnAction = new ReNameColumnAction(new SqlGeneralColumn(new SqlTable(catalogName, schemaName, tableName), src), new SqlGeneralColumn(dst));
                alterAction = renameColumnAction;
            }
            else
            {
                // Any other keyword is left unconsumed for the base dialect to parse.
                alterAction = base.ParseAlterAction(tokenizer);
            }

            return alterAction;
        }

        /// <summary>
        /// Constructs a dialect-specific portion of a Column Definition expression.
        /// </summary>
        /// <param name="columndefinition">Model parameters for the Column Definition expression.</param>
        /// <returns>Generated grammar for the dialect-specific column definition portion.</returns>
        public override string BuildColumnDefinition(SqlColumnDefinition columndefinition)
        {
            var builder = new TextBuilder();
            // The result starts with a space, so BuildAlterAction can write it straight after "
            // ADD".
            builder.TO(" ").TO(rebuildOptions.QuoteIdentifierWithDot(BracketWrapper.h(columndefinition.ColumnName, rebuildOptions)));
            builder.TO(" ").TO(DataTypeParser.R(columndefinition.DataType, columndefinition.ColumnSize, columndefinition.Scale));
            if (columndefinition.IsKey)
            {
                builder.TO(" PRIMARY KEY");
            }

            // A key column is always written as NOT NULL, even when it is marked nullable. A key
            // column therefore gets " PRIMARY KEY NOT NULL".
            if (!columndefinition.IsNullable || columndefinition.IsKey)
            {
                builder.TO(" NOT NULL");
            }

            string grammar = builder.ToString();
            return grammar;
        }

        /// <summary>
        /// Parses a column definition from a <c>SqlTokenizer</c> object that represents a dialect-specific expression and sets
        /// the column definition from this dialect's grammar.
        /// </summary>
        /// <param name="tokenizer">Tokenizer for the prepared expression.</param>
        /// <returns>An instance of the <c>SqlColumnDefinition</c>.</returns>
        public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
        {
            // The first token is the column name. Unlike the ALTER and DROP branches, it goes
            // through ParseIdentifierName, so an unquoted name is upper-cased here.
            var stoken = tokenizer.NextToken();
            var columnDefinition = new SqlColumnDefinition();
            columnDefinition.ColumnName = ParseIdentifierName(stoken);
            // The size and scale come from the first and second values read with the type, the
            // same way as in the ALTER SET DATA TYPE branch.
            var variableList = DataTypeParser.W(tokenizer, dataTypeNames);
            columnDefinition.DataType = variableList.GetName();
            if (variableList.GetValues().Length >= 1)
            {
                columnDefinition.ColumnSize = variableList.GetValues()[0];
            }

            if (variableList.GetValues().Length >= 2)
            {
                columnDefinition.Scale = variableList.GetValues()[1];
            }

            // PRIMARY KEY and NOT NULL are recognised only in that order. Written as NOT NULL
            // PRIMARY KEY, the PRIMARY KEY tokens are left for the caller.
            stoken = tokenizer.LookaheadToken2();
            if (stoken.Equals("PRIMARY"))
            {
                tokenizer.NextToken();
                tokenizer.EnsureNextToken("KEY");
                columnDefinition.IsKey = true;
            }

            stoken = tokenizer.LookaheadToken2();
            if (stoken.Equals("NOT"))
            {
                tokenizer.NextToken();
                tokenizer.EnsureNextToken("NULL");
                // Only a NOT NULL clause changes nullability. Without one, IsNullable keeps
                // whatever value a new SqlColumnDefinition starts with.
                columnDefinition.IsNullable = false;
            }

            var columndefinition = columnDefinition;
            return columndefinition;
        }

        /// <summary>
        /// This static options object is shared by every instance and used for all identifier
        /// quoting in the output.
        /// </summary>
        private static RebuildOptions rebuildOptions = RebuildOptions.DB2;

        /// <summary>
        /// The list includes multi-word names such as CHARACTER VARYING, and it is passed with the
        /// tokenizer each time a column type is read.
        /// </summary>
        private static string[] dataTypeNames = new[] {"SMALLINT", "INTEGER", "INT", "BIGINT", "DECIMAL", "DEC", "NUMERIC", "NUM", "FLOAT", "REAL", "DOUBLE", "DECFLOAT", "CHARACTER", "CHAR", "VARCHAR", "CHARACTER VARYING", "CHAR VARYING", "CLOB", "CHAR", "GRAPHIC", "VARGRAPHIC", "DBCLOB", "NCHAR", "NATIONAL CHAR", "NATIONAL CHARACTER", "NVARCHAR", "NCHAR VARYING", "CHARACTER", "NCLOB", "BLOB", "DATE", "TIME", "TIMESTAMP", "XML", "DB2SECURITYLABEL"};
    }
}
