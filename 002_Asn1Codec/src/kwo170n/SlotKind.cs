/*
 * Enum code sets and one native header struct: SlotKind, StoreKind, CredentialKind, RecordCode,
 * InfoClass and AccessLevel list sparse or consecutive codes, and KeychainStatus names status
 * results.
 */
using System;
using System.ComponentModel;

namespace kwo170n
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum SlotKind
  {
    Slot1 = 1,
    Slot2 = 2,
    Slot3 = 3,
    Slot4 = 4,
  }

  /// <summary>
  /// Success is 0 and every other member is negative, so a result below zero marks a failure among
  /// these names; values without a member still cast to this type.
  /// </summary>
  internal enum KeychainStatus
  {
    Success = 0,
    Unimplemented = -4,
    Param = -50,
    Allocate = -108,
    NotAvailable = -25291,
    ReadOnly = -25292,
    AuthFailed = -25293,
    NoSuchKeychain = -25294,
    InvalidKeychain = -25295,
    DuplicateKeychain = -25296,
    DuplicateItem = -25299,
    ItemNotFound = -25300,
    InteractionNotAllowed = -25308,
    Decode = -26275,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum StoreKind
  {
    Kind0 = 0,
    Kind1 = 1,
    Kind2 = 2,
    Kind11 = 11,
    Kind13 = 13,
    Kind14 = 14,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum CredentialKind
  {
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
    Kind4 = 4,
    Kind5 = 5,
    Kind6 = 6,
    Kind7 = 7,
  }

  /// <summary>
  /// Four bytes then an IntPtr: in a 64-bit process 4 padding bytes align Data, giving 16 bytes; in
  /// a 32-bit process the total is 8.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct NativeHeader
  {
    public byte Major;
    public byte Minor;
    public byte Kind;
    public byte Flags;
    public IntPtr Data;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RecordCode
  {
    Code1 = 1,
    Code6 = 6,
    Code9 = 9,
    Code15 = 15,
    Code23 = 23,
    Code24 = 24,
    Code28 = 28,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum InfoClass
  {
    Class1 = 1,
    Class2 = 2,
    Class3 = 3,
    Class4 = 4,
    Class5 = 5,
    Class8 = 8,
    Class14 = 14,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum AccessLevel
  {
    Level0 = 0,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5,
    /// <summary>
    /// Level16 follows Level5, so 6 through 15 have no name.
    /// </summary>
    Level16 = 16,
  }
}
