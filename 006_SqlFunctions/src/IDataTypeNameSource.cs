namespace SqlFunctions {
  /// <summary>
  /// A result set that reports the provider's own type name of a column (StatementMetaData reads
  /// it in place of the type derived from the CLR type).
  /// </summary>
  public interface IDataTypeNameSource {
    string GetDataTypeName(int index);
  }
}
