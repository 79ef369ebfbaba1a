/*
 * Declares a public fourteen-callback contract of integer, text and byte-array reports. OnFrame
 * has AlertSinkBase.Authorize's parameter types, so its accept array lets an implementation hand a
 * value back.
 */
namespace Asn1Codec
{
  public interface IEventListener
  {
    void OnStatus(int status);
    void OnText(int code, string text);
    void OnLabel(string name, int code, string text);
    void OnChunk(byte[] data);
    void OnNotice(int code, string text);
    void OnCount(int count);
    void OnCode(int code);
    void OnWarning(int code, string text);
    void OnReset();
    void OnFrame(byte[] data, string subject, string issuer, string status, bool[] accept);
    void OnTag(string tag);
    void OnBlock(byte[] data);
    void OnLevel(int level);
    void OnIndex(int index);
  }
}
