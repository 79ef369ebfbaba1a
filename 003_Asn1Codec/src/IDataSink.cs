/*
 * Extends IFileSink with callbacks for progress, debug output, data parts with a last flag,
 * warnings, error codes and completion.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IDataSink : IFileSink
    {
        void OnProgress(int percent, string message);
        void OnDebugInfo(string source, int level, string message);
        void ReceiveData(byte[] data, bool isLast);
        void OnWarning(int code, string message);
        void OnErrorCode(int code, string message);
        void OnComplete();
    }
}
