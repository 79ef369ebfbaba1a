using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Represents the read-to-write transform implementation that rewrites the column aliases
	/// of the result to fit the maximum column name length.
	/// 
	/// @exclude
	/// </summary>
	internal sealed class ColumnAliasTransform : ITransformListener {
		private int maxLength;
		private bool removeVowels;
		
		/// <summary>
		/// Create a new ColumnAliasTransform with provided maximum name length and vowel option.
		/// </summary>
		/// <param name="length"> the maximum column name length </param>
		/// <param name="vowels"> whether vowels are removed from the column names </param>
		public ColumnAliasTransform(int length, bool vowels) {
			maxLength = length;
			removeVowels = vowels;
		}

		public void OnTransforming(EvdeFen.Sql.TransformEventArgs args) {
			if (maxLength <= 0 && !removeVowels) {
				args.TransformedColumns = args.Columns;	
				return;
			}
			
			int len = args.Columns.Length;
			args.TransformedColumns = new EvdeFen.Sql.ColumnInfo[len];
			TypedHashtable<string, string> aliasMap = new TypedHashtable<string, string>();
			EvdeFen.Sql.SqlTable stable = new EvdeFen.Sql.SqlTable("");
			for (int i = 0; i < len; i++) {
				EvdeFen.Sql.ColumnInfo ci = args.Columns[i];
				string alias = (ci.GetColumnAlias() == null) ? ci.GetColumnName() : ci.GetColumnAlias();
				string na = ColumnAliasRewriter.GenerateColumnName(aliasMap, stable, alias, maxLength, removeVowels);

				args.TransformedColumns[i] = new EvdeFen.Sql.ColumnInfo(ci.GetOrdinal(), ci.GetId(), ci.GetCatalogName(),
					ci.GetSchemaName(), ci.GetTableName(), ci.GetTableAlias(), ci.GetColumnName(),
					na, ci.GetDataType(), ci.GetColumnSize(), ci.GetPrecision(), ci.GetScale(),
					ci.GetDataTypeName(), ci.GetIsDbGenerated(), ci.GetIsOwnedByDB(), ci.GetIsHidden(),
					ci.GetIsNullable(), ci.GetIsReadonly(), ci.GetIsKey(), ci.GetIsAutoIncrement(),
					ci.GetDescription(), ci.GetReference(), ci.GetExtraInfo());
				aliasMap.Replace(stable.GetFullName() + "[" + Utilities.ToLowerInvariant(na) + "]", na);
			}
		}
		
		public void OnTransformed(EvdeFen.Sql.TransformEventArgs args) {
		}
	}
}
