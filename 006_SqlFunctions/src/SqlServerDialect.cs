/*
 * Extends the Dialect base with SQL Server handling for ALTER TABLE column actions, column
 * definitions and primary-key constraints. BuildAlterAction and ParseAlterAction cover add, alter
 * and drop of a single column, and BuildColumnDefinition and ParseColumnDefinition serve the add
 * case. Everything else falls back to the base dialect, and all identifier output shares the
 * static rebuildOptions.
 */
using System;
using System.Net.Sockets;
using System.Management;
using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;
using System.Xml.Serialization;
using EvdeFen.Sql.FEC;
using EvdeFen.Sql.Adapters.InMemory;

namespace SqlFunctions {
internal class SqlServerDialect : EvdeFen.Sql.Dialect {

   /// <summary>
   /// Only AlterTableAction values with an add, alter or drop option are built here. Other actions
   /// and options go to the base implementation.
   /// </summary>
   public override string BuildAlterAction(AlterAction action) {
      if (action is AlterTableAction) {
         AlterTableAction atAction = (AlterTableAction)action;
         SqlCollection<SqlColumnDefinition> columndefs = atAction.GetColumnDefinitions();

         if (atAction.GetAlterOption() == SqlAlterOptions.ADD_COLUMN) {
            // Each of the three forms accepts exactly one column definition. Zero or several raise
            // a NamedException naming this dialect.
            if (columndefs.Size() != 1) {
               throw new NamedException("SqlServerDialect", "Add column action must have one column definition.");
            }
            TextBuilder buff = new TextBuilder();
            buff.TO(" ADD");
            // The add form reuses BuildColumnDefinition, so nullability and uniqueness are emitted
            // along with the name and type.
            buff.TO(BuildColumnDefinition(columndefs.Get(0)));
            return buff.ToString();

         } else if (atAction.GetAlterOption() == SqlAlterOptions.ALTER_COLUMN) {
            if (columndefs.Size() != 1) {
               throw new NamedException("SqlServerDialect", "Alter column action must have one column definition.");
            }
            TextBuilder buff = new TextBuilder();
            buff.TO(" ALTER COLUMN");
            SqlColumnDefinition coldef = columndefs.Get(0);
            buff.TO(" ").TO(rebuildOptions.QuoteIdentifierWithDot(BracketWrapper.h(coldef.ColumnName, rebuildOptions)));
            // The alter form writes only the column name and the type text built from type, size
            // and scale. Nullability and uniqueness are not emitted.
            buff.TO(" ").TO(DataTypeParser.R(coldef.DataType, coldef.ColumnSize, coldef.Scale));
            return buff.ToString();

         } else if (atAction.GetAlterOption() == SqlAlterOptions.DROP_COLUMN) {
            if (columndefs.Size() != 1) {
               throw new NamedException("SqlServerDialect", "Drop column action must have one column definition.");
            }
            TextBuilder buff = new TextBuilder();
            buff.TO(" DROP COLUMN");
            SqlColumnDefinition coldef = columndefs.Get(0);
            buff.TO(" ").TO(rebuildOptions.QuoteIdentifierWithDot(BracketWrapper.h(coldef.ColumnName, rebuildOptions)));
            return buff.ToString();
         }
      }

      return base.BuildAlterAction(action);
   }

   public override AlterAction ParseAlterAction(SqlTokenizer tokenizer) {
      // The token is only looked at, not consumed, so when none of the three keywords matches, the
      // base parser still sees the stream from the start of the action.
      SqlToken token = tokenizer.LookaheadToken2();

      if (token.Equals("ADD")) {
         // ADD is consumed directly, with no COLUMN keyword expected, and one column definition is
         // parsed from the tokens that follow.
         tokenizer.NextToken();

         SqlCollection<SqlColumnDefinition> coldefs = new SqlCollection<SqlColumnDefinition>();
         coldefs.Add(ParseColumnDefinition(tokenizer));

         AlterTableAction action = new AddColumnAction(coldefs, false, false);
         return action;
      } else if (token.Equals("ALTER")) {
         SqlCollection<SqlColumnDefinition> coldefs = new SqlCollection<SqlColumnDefinition>();
         tokenizer.NextToken();
         // ALTER and DROP must be followed by the COLUMN keyword, and the next token is taken as
         // the column name.
         tokenizer.EnsureNextToken("COLUMN");
         SqlToken colnameToken = tokenizer.NextToken();
         SqlColumnDefinition coldef = new SqlColumnDefinition();
         coldef.ColumnName = DataTypeParser.J(colnameToken, this);
         NamedValues dmi = DataTypeParser.W(tokenizer, null);
         coldef.DataType = dmi.GetName();
         // The first type argument becomes the size and a second one the scale.
         if (dmi.GetValues().Length > 0) {
            coldef.ColumnSize = dmi.GetValues()[0];
         }
         if (dmi.GetValues().Length > 1) {
            coldef.Scale = dmi.GetValues()[1];
         }
         coldefs.Add(coldef);

         AlterTableAction action = new AlterColumnAction(coldefs);
         return action;
      } else if (token.Equals("DROP")) {
         SqlCollection<SqlColumnDefinition> coldefs = new SqlCollection<SqlColumnDefinition>();
         tokenizer.NextToken();
         tokenizer.EnsureNextToken("COLUMN");
         SqlToken colnameToken = tokenizer.NextToken();
         SqlColumnDefinition coldef = new SqlColumnDefinition();
         coldef.ColumnName = DataTypeParser.J(colnameToken, this);
         coldefs.Add(coldef);

         AlterTableAction action = new DropColumnAction(coldefs, false);
         return action;
      }

      return base.ParseAlterAction(tokenizer);
   }

   public override string BuildColumnDefinition(SqlColumnDefinition coldef) {
      TextBuilder buff = new TextBuilder();
      buff.TO(" ").TO(DataTypeParser.n(coldef.ColumnName, rebuildOptions));
      buff.TO(" ").TO(DataTypeParser.R(coldef.DataType, coldef.ColumnSize, coldef.Scale));
      // Constraints are added only for non-nullable or unique columns. A nullable, non-unique
      // column yields just the name and type.
      if (!coldef.IsNullable) {
         buff.TO(" NOT NULL");
      }
      if (coldef.IsUnique) {
         buff.TO(" UNIQUE");
      }
      return buff.ToString();
   }

   public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer) {
      SqlColumnDefinition coldef = DataTypeParser.u(tokenizer, null, this);
      return coldef;
   }

   public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> coldefs) {
      TextBuilder buff = new TextBuilder();
      // Key columns are gathered in collection order with comma separators. Only when at least one
      // was found is this dialect's PRIMARY KEY form returned; otherwise the base dialect builds
      // the constraint.
      foreach (SqlColumnDefinition def in coldefs) {
         if (def.IsKey) {
            if (buff.W() > 0) {
               buff.TO(", ");
            }
            buff.TO(DataTypeParser.n(def.ColumnName, rebuildOptions));
         }
      }
      if (buff.W() > 0) {
         buff.J(0, " PRIMARY KEY(");
         buff.TO(")");
         return buff.ToString();
      }

      return base.BuildTableConstraint(coldefs);
   }

   /// <summary>
   /// Shared by every SqlServerDialect instance for quoting and naming identifiers.
   /// </summary>
   private static RebuildOptions rebuildOptions = RebuildOptions.SQL;
}

}
