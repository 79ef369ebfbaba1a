/*
 * Connection providers for several databases, each answering type-name lookups, quoting, parameter
 * conversion and statement building. BuildStatement takes a parsed statement and renders it with
 * the provider's dialect and rebuild options. The PostgreSQL version appends LIMIT and OFFSET
 * itself. Resolve returns a new object of the same class, so every subclass overrides it to keep
 * its own type. Dialect objects are static and shared by all instances of a provider.
 */
using System;
using System.Data;
using MelmeTro;
using execmodel;

namespace Asn1Codec
{
	internal class PostgresDialect : ConnectionProvider
	{
		/// <summary>
		/// GetProviderName returns this short name, while the constructor registers a type name
		/// followed by an assembly name.
		/// </summary>
		public const string NpgsqlProviderName = "Npgsql";

		/// <summary>
		/// RedshiftDialect does not override GetDialect, so it shares this same object.
		/// </summary>
		private static EvdeFen.Sql.Dialect dialect = new DefaultDialect();

		public PostgresDialect()
		{
			SetProviderName("Npgsql.NpgsqlConnection,Npgsql");
		}

		public override string GetProviderName()
		{
			return NpgsqlProviderName;
		}

		public override EvdeFen.Sql.Dialect GetDialect()
		{
			return dialect;
		}

		public override string GetParameterFormat()
		{
			return "@{0}";
		}

		public override string GetConnectionPrefix()
		{
			return "date";
		}
		public override string GetDefaultCollation()
		{
			return "timestamp";
		}

		public override string GetIdentifierQuote()
		{
			return "time";
		}
		public override string GetSchemaName()
		{
			return "float";
		}
		protected internal override int GetMaxDecimalPrecision()
		{
			return 31;
		}
		public override string GetCatalogName()
		{
			return "bigint";
		}
		public override string GetCatalogPrefix()
		{
			return "integer";
		}
		public override string GetConnectionTypeName()
		{
			return "smallint";
		}
		public override string GetProviderClassName()
		{
			return "boolean";
		}
		public override string GetSchemaQuery()
		{
			return "text";
		}
		public override string FormatParameter(bool c, int d)
		{
			// The flag c is ignored; d = 50 gives "varchar(50)".
			return "varchar(" + d + ")";
		}
		public override string GetAutoIncrementClause()
		{
			return " SERIAL Primary Key";
		}
		public override string GetQuoteFormat()
		{
			return "\"{0}\"";
		}
		/// <summary>
		/// Both names are inserted as given, with no quoting, producing "ALTER TABLE c RENAME TO
		/// d".
		/// </summary>
		public override string BuildQualifiedName(string c, string d)
		{
			TextBuilder b = new TextBuilder();
			b.Append("ALTER TABLE ");
			b.Append(c);
			b.Append(" RENAME TO ");
			b.Append(d);
			return b.ToString();
		}
		protected internal override ConnectionProvider Resolve()
		{
			return new PostgresDialect();
		}
		public override object ConvertParameterValue(object c, System.Data.DbType d)
		{
			// A null value returns null before any conversion.
			if (c == null)
			{
				return null;
			}
			// A non-bool value bound as Boolean is replaced by the result of comparing it with 1.
			// Bool values and all other types go to the base conversion.
			if (d == System.Data.DbType.Boolean && !(c is bool))
			{
				return MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(c, 1, 944, 975);
			}
			return base.ConvertParameterValue(c, d);
		}

		public override string BuildStatement(EvdeFen.Sql.SqlParser c)
		{
			EvdeFen.Sql.SqlQueryStatement objQueryStatement = c.GetSelect();
			EvdeFen.Sql.RebuildOptions buildOptions = GetRebuildOptions();
			EvdeFen.Sql.SqlBuilder objBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder(GetDialect());
			objBuilder.SetBuildOptions(buildOptions);

			if (objQueryStatement != null)
			{
				// LIMIT and OFFSET are appended only when positive. For example, limit 10 and
				// offset 0 gives "<sql> LIMIT 10 ". Statements without a select part skip this.
				if (objQueryStatement.GetLimit() > 0 || objQueryStatement.GetOffset() > 0)
				{
					TextBuilder sql = new TextBuilder();
					sql.Append(objBuilder.Build(c.GetStatement()));
					if (objQueryStatement.GetLimit() > 0)
					{
						sql.Append(" LIMIT ").Append((object)objQueryStatement.GetLimit()).Append(" ");
					}
					if (objQueryStatement.GetOffset() > 0)
					{
						sql.Append(" OFFSET ").Append((object)objQueryStatement.GetOffset()).Append(" ");
					}
					return sql.ToString();
				}
			}
			return objBuilder.Build(c.GetStatement());
		}
		public override bool SupportsBatching()
		{
			return false;
		}
		public override bool SupportsIdentity()
		{
			return false;
		}
		public override bool SupportsDescribe()
		{
			return false;
		}
		/// <summary>
		/// c is the target table and d the source. The entries of k index into f to choose the
		/// conflict columns, and every column in f is set from excluded. For example, f = [a, b]
		/// and k = [0] gives ON CONFLICT (a) DO UPDATE SET a=excluded.a,b=excluded.b, with each
		/// name passed through GetQuotedName.
		/// </summary>
		public override string BuildIndexStatement(string c, string d, TypedList<string> f, int[] k)
		{
			TextBuilder g = new TextBuilder();
			TextBuilder h = new TextBuilder();

			for (int i = 0; i < k.Length; i++)
			{
				if (g.Length > 0) g.Append(",");
				g.Append(GetQuotedName(f.Get(k[i])));
			}

			for (int j = 0; j < f.GetCount(); j++)
			{
				string column = f.Get(j);
				if (h.Length > 0) h.Append(",");
				h.Append(GetQuotedName(column)).Append("=excluded.").Append(GetQuotedName(column));
			}

			return string.Concat(new object[] { 
		"INSERT INTO ", c, 
		" SELECT * FROM ", d, 
		" ON CONFLICT (", g, 
		") DO UPDATE SET ", h.ToString() });
		}
		public override string GetIdentityQuery()
		{
			return "9.5.0";
		}
		/// <summary>
		/// Embedded double quotes are doubled, then the value is wrapped by GetQuoteFormat, so a"b
		/// becomes "a""b".
		/// </summary>
		public override string QuoteValue(string c)
		{
			if (!string.IsNullOrEmpty(c) && c.IndexOf('"') != -1)
			{
				c = c.Replace("\"", "\"\"");
			}
			return string.Format(GetQuoteFormat(), c);
		}
	}


	/// <summary>
	/// Inherits all PostgreSQL behaviour and overrides only the provider name and Resolve.
	/// </summary>
	internal sealed class RedshiftDialect : PostgresDialect
	{
		public override string GetProviderName()
		{
			return "Npgsql";
		}
		protected internal override ConnectionProvider Resolve()
		{
			return new RedshiftDialect();
		}
		public const string RedshiftProviderName = "redshift";
		public const string BaseProviderName = "Npgsql";
	}


	internal sealed partial class MySqlDialect2 : MySqlDialect
	{
		/// <summary>
		/// This subclass reports an empty provider name.
		/// </summary>
		public override string GetProviderName()
		{
			return "";
		}
		public override string FormatParameter(bool c, int d)
		{
			return "varchar(" + d + ")";
		}
		public override string GetQuoteFormat()
		{
			return "\"{0}\"";
		}
		public override string BuildQualifiedName(string c, string d)
		{
			return BuildRenameSql(c, d, GetRebuildOptions());
		}
		/// <summary>
		/// Names are written verbatim, as "RENAME TABLE c TO d".
		/// </summary>
		internal static string BuildRenameSql(string c, string d, EvdeFen.Sql.RebuildOptions f)
		{
			TextBuilder g = new TextBuilder();
			g.Append("RENAME TABLE ");
			g.Append(c);
			g.Append(" TO ");
			g.Append(d);
			return g.ToString();
		}
		protected internal override ConnectionProvider Resolve()
		{
			return new MySqlDialect2();
		}
	}

	/// <summary>
	/// Db2 provider with its own shared static dialect. Its statement building adds no LIMIT or
	/// OFFSET handling.
	/// </summary>
	internal sealed class Db2Dialect2 : ConnectionProvider
	{
		public const string Db2ProviderName = "IBM.Data.DB2";

		private static EvdeFen.Sql.Dialect dialect = new Db2Dialect();

		public override EvdeFen.Sql.Dialect GetDialect()
		{
			return dialect;
		}

		public override string GetCatalogName()
		{
			return "DOUBLE";
		}
		public override string GetDefaultCollation()
		{
			return "DATETIME";
		}

		public override string GetDecimalTypeName(int c, int d)
		{
			return base.GetDecimalTypeName(c, d);
		}
		protected internal override int GetMaxDecimalPrecision()
		{
			return 31;
		}
		public override string GetSchemaName()
		{
			return "DOUBLE";
		}
		public override string GetCatalogPrefix()
		{
			return "INT";
		}
		public override string GetConnectionTypeName()
		{
			return "SMALLINT";
		}
		public override string GetProviderClassName()
		{
			return "BIT";
		}
		public override string GetSchemaQuery()
		{
			return "CLOB";
		}
		public override string FormatParameter(bool c, int d)
		{
			return "VARCHAR(" + d + ")";

		}
		public override string GetIdentifierQuote()
		{
			return "DATETIME";
		}
		public override string GetProviderName()
		{
			return Db2ProviderName;
		}
		public override string GetQuoteFormat()
		{
			return "\"{0}\"";
		}
		protected internal override ConnectionProvider Resolve()
		{
			return new Db2Dialect2();
		}
		public override object ConvertParameterValue(object c, System.Data.DbType d)
		{
			// Values pass through unchanged, null included, whatever the DbType.
			return c;
		}
		public override bool SupportsBatching()
		{
			return true;
		}
		public override bool SupportsIdentity()
		{
			return false;
		}
		public override bool SupportsDescribe()
		{
			return false;
		}
		public override string BuildQualifiedName(string c, string d)
		{
			// Renaming is not offered here; every call throws.
			throw SqlErrors.CreateException(404);
		}
		public override string BuildStatement(EvdeFen.Sql.SqlParser c)
		{
			EvdeFen.Sql.SqlBuilder objBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder(GetDialect());
			objBuilder.SetBuildOptions(GetRebuildOptions());
			return objBuilder.Build(c.GetStatement());
		}
	}


	/// <summary>
	/// The provider name is whatever string the constructor received, stored in the inherited
	/// tableName field.
	/// </summary>
	internal sealed class NamedSqlProvider : SqliteDialect
	{
		public NamedSqlProvider(string c)
		{
			tableName = c;
		}
		public override string GetProviderName()
		{
			return tableName;
		}
	}
}
