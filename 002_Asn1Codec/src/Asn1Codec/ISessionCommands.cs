/*
 * Declares a public contract of twenty-five commands. Every member returns void, so within this
 * contract only array parameters can carry values back to the caller, because an implementation's
 * writes to array elements stay visible after the call.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface ISessionCommands
  {
    void ResetSessionState(string name);
    void ClearCachedPlan(string name);
    void SetIsolationLevel(int level, string name);
    void BeginSchemaScan(string name, int code, string description);
    void EndSchemaScan(int code, string description);
    void ValidateKeyMaterial(string name, string value, string type, bool strict);
    void RemoveStoredPassword(string name);
    void SetTimeoutSeconds(int seconds);
    void SetProviderOption(int option, string value);
    void ApplyFilterList(string name, string[] filters);
    void ApplyAliasMapping(string name, string alias);
    void ClearTempTables(string name);
    void MergeRecordSet(int code, string name, string value);
    void ReleaseHandle(string name);
    void LockResource(string name);
    /// <summary>
    /// flags is a bool array shared with the caller, so an implementation can change its elements
    /// in place.
    /// </summary>
    void ToggleFlagMask(string name, bool[] flags);
    /// <summary>
    /// Parameter types match ConnectionBase.OnSetCookie: five strings, then a bool.
    /// </summary>
    void ConfigureRemoteEndpoint(string name, string host, string user, string domain, string path, bool secure);
    void RenameObject(string name, string newName);
    /// <summary>
    /// Parameter types match AlertSinkBase.Authorize, including the trailing bool array.
    /// </summary>
    void StoreEncryptedBlob(byte[] data, string subject, string issuer, string status, bool[] flags);
    void DropIndexByName(string name);
    void GrantAccessRole(string name, string role, string user, bool grant);
    void FormatDateText(string format, string value);
    void SelectOutputMode(int mode);
    void ReplaceConnectionToken(string name, int code, string value);
    /// <summary>
    /// Parameter types match ConnectionWrapperBase.NotifyBlock: an int, a long, an int, then the
    /// bytes.
    /// </summary>
    void WriteChunkedBuffer(int direction, long offset, int length, byte[] data);
  }
}
