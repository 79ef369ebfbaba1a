/*
 * Extends IFileSink with the same six callbacks as IRecordCounter: log, error, status, and
 * id-tagged begin, progress and end.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRecordReader : IFileSink
    {
        void OnLog(string source, int level, string message);
        void OnError(int code, string message);
        void OnStatus(int code, string message);
        void OnBegin(int id);
        void OnProgress(int id, long position, int percent);
        void OnEnd(int id);
    }
}
