namespace Asn1Codec
{
  /// <summary>
  /// How the scripted data access runs a script (DataAccessBase.ExecuteCore): as a query, a
  /// direct call, an update, the disconnect script, or for its info item only.
  /// </summary>
  public enum LookupMode
  {
    Data = 1,
    Descriptive,
    Disconnect,
    ExecuteDirect,
    ExecuteQuery,
    ExecuteUpdate,
    Info,
    Metadata,
    Query,
    // The names the scripted data access uses.
    b = ExecuteUpdate,
    E = ExecuteDirect,
    F = Disconnect,
    r = ExecuteQuery,
    x = Info
  }
}
