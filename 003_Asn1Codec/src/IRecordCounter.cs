/*
 * Extends IFileSink with log, error and status callbacks and id-tagged begin, progress and end.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRecordCounter : IFileSink
    {
        void OnLog(string source, int level, string message);
        void OnError(int code, string message);
        void OnStatus(int code, string message);
        void OnBegin(int id);
        void OnProgress(int id, long position, int percent);
        void OnEnd(int id);
    }
}
