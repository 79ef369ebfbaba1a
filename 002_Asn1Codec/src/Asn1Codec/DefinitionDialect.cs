/*
 * Turns a column definition object into the SQL text that declares the column, and parses that
 * text back from tokens. The parser reads the name, then the data type, then an optional PRIMARY
 * KEY and an optional NOT NULL, in that order.
 */
using MelmeTro;

namespace Asn1Codec
{
	public class DefinitionDialect : EvdeFen.Sql.Dialect
	{
		/// <summary>
		/// Static, so one instance is shared by all dialect objects; only BuildColumnDefinition
		/// reads it, when quoting the column name.
		/// </summary>
		private static EvdeFen.Sql.RebuildOptions rebuildOptions = new EvdeFen.Sql.RebuildOptions("\"{0}\"", "@{0}", true, false, true, false, false);
		public override string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition c)
		{
			TextBuilder sql = new TextBuilder();
			sql.Append(" ").Append(rebuildOptions.QuoteIdentifierWithDot(IdentifierQuoter.N(c.ColumnName, rebuildOptions)));
			sql.Append(" ").Append(DataTypeHelper.l(c.DataType, c.ColumnSize, c.Scale));

			if (c.IsKey)
				sql.Append(" PRIMARY KEY");

			// Key columns always get NOT NULL, even when IsNullable is true. For example, IsKey
			// true and IsNullable true yields " PRIMARY KEY NOT NULL".
			if (!c.IsNullable || c.IsKey)
				sql.Append(" NOT NULL");

			// An empty AutoIncrement adds nothing; any other text is appended verbatim after a
			// space.
			if ("" != c.AutoIncrement)
				sql.Append(" ").Append(c.AutoIncrement);

			return sql.ToString();
		}

		public override EvdeFen.Sql.SqlColumnDefinition ParseColumnDefinition(EvdeFen.Sql.SqlTokenizer c)
		{
			EvdeFen.Sql.SqlToken objToken = c.NextToken();
			EvdeFen.Sql.SqlColumnDefinition coldef = new EvdeFen.Sql.SqlColumnDefinition();
			coldef.ColumnName = ParseIdentifierName(objToken);
			ParsedDataType datatype = DataTypeHelper.l(c, (string[])null);
			coldef.DataType = datatype.J();
			// The first size argument becomes ColumnSize and the second becomes Scale; with no
			// arguments, both keep their defaults.
			if (datatype.P().Length >= 1)
				coldef.ColumnSize = datatype.P()[0];
			if (datatype.P().Length >= 2)
				coldef.Scale = datatype.P()[1];
			// This peeks without consuming the token. PRIMARY is tested before NOT, so "NOT NULL
			// PRIMARY KEY" leaves PRIMARY KEY unread, and no auto-increment text is parsed.
			objToken = c.LookaheadToken2();
			if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(objToken, "PRIMARY", 439, 456))
			{
				c.NextToken();
				c.EnsureNextToken("KEY");
				coldef.IsKey = true;
			}
			objToken = c.LookaheadToken2();
			if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(objToken, "NOT", 961, 958))
			{
				c.NextToken();
				c.EnsureNextToken("NULL");
				coldef.IsNullable = false;
			}
			return coldef;
		}
	}
}
