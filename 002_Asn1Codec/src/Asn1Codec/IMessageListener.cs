/*
 * Declares a public six-callback contract whose parameter lists match ChannelBase2's six members
 * one for one in type and order. OnTokenParsed and OnVerificationResult carry issuer, subject and
 * algorithm strings with int code and length values.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IMessageListener
  {
    void OnLogMessage (int level, string message);
    void OnSignatureStarted(string name, string value, string data, bool valid, string text, int code);
    void OnHeadersReady(string name, string value, string[] headers);
    void OnTokenParsed(string name, string value, string data, string issuer, string subject, string algorithm, int code, int length);
    void OnTokenError(string message);
    void OnVerificationResult(string name, string value, string data, int code, int length, string issuer, string subject,
        string algorithm, bool valid);
  }
}
