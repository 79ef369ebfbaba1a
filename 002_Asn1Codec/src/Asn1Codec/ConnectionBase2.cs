/*
 * Declares a public IBaseSink extension of thirteen change callbacks built from ints, strings, a
 * long, a byte array and a bool array. OnFlagsChanged's array is shared with the caller, so
 * element writes stay visible after the call.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ConnectionBase2 : IBaseSink
  {
    void OnItemChanged(int code, string description);
    void OnItemAdded(string name, int code, string description);
    void OnItemUpdated(int code, string description);
    void OnNameChanged(string name, string value);
    void OnFlagsChanged(string name, bool[] flags);
    /// <summary>
    /// Parameter types match ConnectionBase.OnSetCookie, ReportSink.OnCertificateReceived and
    /// SettingsBase.OnFlaggedEvent: five strings, then a bool.
    /// </summary>
    void OnRecordChanged(string name, string value, string expires, string domain, string path, bool secure);
    void OnCountChanged(int count);
    void OnEntryChanged(string name, int code, string description);
    void OnIndexChanged(int index);
    void OnPayloadChanged(int direction, long count, int percent, byte[] data);
    void OnItemRemoved(int index);
    void OnValueChanged(int code, string value);
    void OnRangeChanged(int level, string message, string type);
  }
}
