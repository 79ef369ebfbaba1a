/*
 * Declares a public seven-callback contract. OnBatchStart matches ChannelBase2.OnBatch, and
 * OnFrame matches IEncryptionListener.NotifyStoreArray and IPgpEventSink.OnBytesProcessed in
 * parameter types.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface IArchiveListener
  {
    void OnMessage(int code, string message);
    void OnBatchStart(string name, string value, string[] entries);
    void OnFrame(long offset, int index, int count, bool[] flags);
    void OnPair(string name, string value);
    void OnTagged(string name, string tag, string value);
    void OnCompleted(string name);
    void OnCode(string name, int code);
  }
}
