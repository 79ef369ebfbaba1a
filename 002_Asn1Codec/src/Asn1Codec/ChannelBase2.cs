/*
 * Declares a public six-callback contract whose parameter lists match IMessageListener's six
 * members one for one in type and order. OnDetail, OnRecord and OnUpdate share name, type, value
 * and length fields, and OnUpdate adds issuer, subject, algorithm and a validity flag.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface ChannelBase2
  {
    void OnStatus (int id, string data);
    void OnDetail(string name, string type, string value, string issuer, string subject, string algorithm, int code, int length);
    void OnRecord(string name, string type, string value, bool valid, string text, int length);
    void OnBatch(string name, string value, string[] entries);
    void OnUpdate(string name, string type, string value, int code, int length, string issuer, string subject,
        string algorithm, bool valid);
    void OnClosed(string name);
  }
}
