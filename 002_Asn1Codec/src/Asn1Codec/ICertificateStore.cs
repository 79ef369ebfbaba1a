/*
 * Declares an internal certificate store contract. Setup runs through ConfigureStore, CreateStore,
 * Load and SetHandle. Lookups keyed by subject return ArchiveEntry values, Certificate arrays and
 * key objects, and export methods return strings. Writes, removal and Reset complete it.
 */
using System;
using System.Data.Common;
using System.IO.Compression;
using System.Security;

namespace Asn1Codec
{
  internal interface ICertificateStore
  {
    /// <summary>
    /// ConfigureStore and CreateStore take the same ten parameters in the same order: store naming
    /// and types, key type and length, a Certificate, an ArchiveEntry, an ObjectStack2, a password,
    /// int flags and a provider string.
    /// </summary>
    void ConfigureStore(string storeName, int storeType, int keyType, int keyLength,
        Certificate certificate, ArchiveEntry entry, ObjectStack2 items, string password, int flags, string provider);

    void SaveEntries(CertificateStore3 store);

    void RemoveCertificate(string subject);

    /// <summary>
    /// Both lookups return an ArchiveEntry; this one takes a subject plus raw bytes, and
    /// GetCertificate takes a subject plus a password.
    /// </summary>
    ArchiveEntry GetCertificateByData(string subject, byte[] data);

    ArchiveEntry GetCertificate(string subject, string password);

    byte[] ReadPayload(string name);

    Certificate[] GetCertificateChain(string subject);

    /// <summary>
    /// The handle is an IntPtr, a pointer-sized value; SetHandle is the matching setter.
    /// </summary>
    IntPtr GetHandle();

    int GetKeyType();

    string ExportPrivateKey(string subject, string password);

    bool HasPrivateKey(string subject);

    string GetPassphraseHint(string subject);

    PrivateKeyBase GetPrivateKey(string subject, string password);

    string ExportPublicKey(string subject, byte[] data);

    IPublicKey2 GetPublicKeyEntry(string subject, byte[] data);

    void WriteRecord(string name, string subject, string value, int flags);

    void WriteBytes(byte[] data, string subject, string password, int flags);

    void CreateStore(string storeName, int storeType, int keyType, int keyLength,
        Certificate certificate, ArchiveEntry entry, ObjectStack2 items, string password, int flags, string provider);

    /// <summary>
    /// Takes the store type as an int, the raw bytes and a password, unlike CreateStore's longer
    /// parameter list.
    /// </summary>
    void Load(int storeType, byte[] data, string password);

    void Reset();

    void SetHandle(IntPtr handle);

    /// <summary>
    /// Reads from data at a long offset for an int length, with flags and a password, and returns a
    /// string.
    /// </summary>
    string ReadBlock(byte[] data, long offset, int length, int flags, string password);
  }
}
