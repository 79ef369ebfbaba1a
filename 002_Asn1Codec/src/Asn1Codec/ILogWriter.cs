/*
 * Declares an internal logging contract with five forms: an object with four strings, a name-value
 * pair, a level with a message, bare text, and a level with a code, a message and details.
 */
using MelmeTro;

namespace Asn1Codec
{
    internal interface ILogWriter
    {
        void LogObject(object source, string name, string type, string operation, string details);

        void LogPair(string name, string value);

        void LogMessage(int level, string message);

        void LogText(string text);

        void LogEntry(int level, int code, string message, string details);
  }
}
