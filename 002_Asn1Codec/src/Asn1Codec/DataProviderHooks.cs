/*
 * Declares an abstract partial class of virtual hooks that subclasses may override; every hook
 * here has an empty body, so calling one that is not overridden does nothing. Two static helpers
 * act only when a bitwise check on their own arguments passes: one reads a certificate's version,
 * and the other sets a data adapter's update batch size. Neither helper uses instance state.
 */
namespace Asn1Codec {
using System;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

public abstract partial class DataProviderHooks : ProviderHookBase
{
  /// <summary>
  /// Empty by design, so a subclass overrides only the hooks it needs and callers can invoke any
  /// hook unconditionally.
  /// </summary>
  public virtual void ResetSessionState(string session) {}

  public virtual void ClearCachedPlan(string plan) {}

  public virtual void SetIsolationLevel(int level, string name) {}

  public virtual void BeginSchemaScan(string schema, int depth, string filter) {}

  public virtual void EndSchemaScan(int count, string schema) {}

  public virtual void ValidateKeyMaterial(string key, string algorithm, string format, bool strict) {}

  public virtual void RemoveStoredPassword(string user) {}

  public virtual void SetTimeoutSeconds(int seconds) {}

  public virtual void SetProviderOption(int option, string value) {}

  public virtual void ApplyFilterList(string table, string[] filters) {}

  public virtual void ApplyAliasMapping(string alias, string target) {}

  public virtual void ClearTempTables(string prefix) {}

  public virtual void MergeRecordSet(int count, string source, string target) {}

  public virtual void ReleaseHandle(string handle) {}

  public virtual void LockResource(string resource) {}

  public virtual void ToggleFlagMask(string name, bool[] flags) {}

  public virtual void ConfigureRemoteEndpoint(string host, string port, string user, string password, string path, bool secure) {}

  public virtual void RenameObject(string oldName, string newName) {}

  public virtual void StoreEncryptedBlob(byte[] data, string name, string algorithm, string format, bool[] flags) {}

  public virtual void DropIndexByName(string index) {}

  public virtual void GrantAccessRole(string user, string role, string scope, bool inherit) {}

  public virtual void FormatDateText(string value, string format) {}

  public virtual void SelectOutputMode(int mode) {}

  public virtual void ReplaceConnectionToken(string token, int position, string value) {}

  public virtual void WriteChunkedBuffer(int index, long offset, int length, byte[] buffer) {}

  /// <summary>
  /// Returns certificate.Version only when fallback XOR the marker's character code equals the
  /// fixed constant; otherwise it returns fallback unchanged without reading certificate.
  /// </summary>
  internal static int GetCertificateVersion<T0>(T0 certificate, char marker, int fallback) where T0 : X509Certificate2
  {
    if (((fallback ^ marker) - 114) == 0)
      return certificate.Version;
    return fallback;
  }

  /// <summary>
  /// Sets UpdateBatchSize only when code XOR key equals the fixed constant; otherwise the adapter
  /// is left as it was, and the void return gives the caller no sign that the value was skipped.
  /// </summary>
  internal static void ApplyBatchSize<T0>(T0 adapter, int batchSize, short code, int key) where T0 : DbDataAdapter
  {
    if (((code ^ key) - 48) == 0)
      adapter.UpdateBatchSize = batchSize;
  }
}
}
