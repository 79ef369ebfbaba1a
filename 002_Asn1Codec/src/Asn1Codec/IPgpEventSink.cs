/*
 * Declares a public seven-callback contract. OnBytesProcessed shares IArchiveListener.OnFrame's
 * parameter types, including a bool array the caller sees written. OnErrorReported takes the
 * message before the code.
 */
namespace Asn1Codec
{
  public interface IPgpEventSink
  {
    void OnItemNotified (int id, string data);

    void OnFilesExtracting (string name, string type, string[] files);

    void OnPasswordRequired (string name, string type);

    void OnArchiveSaving (string name, string property, string path);

    void OnErrorReported (string message, int code);

    void OnEntryCompleted (string name);
    void OnBytesProcessed(long bytes, int index, int count, bool[] flags);
  }
}
