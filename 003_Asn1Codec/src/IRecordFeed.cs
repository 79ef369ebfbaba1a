/*
 * Extends IFileSink with log, error and status callbacks, and items with a path, a directory flag,
 * a long size and a time. It also covers id-tagged begin, data and end.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRecordFeed : IFileSink
    {
        void OnLog(string source, int level, string message);
        void OnItem(string name, string path, bool isDirectory, long size, string time);
        void OnError(int code, string message);
        void OnBegin(int id);
        void OnData(int id, long position, int percent, byte[] data);
        void OnEnd(int id);
        void OnStatus(int code, string message);
    }
}
