/*
 * Declares callbacks for errors and text, plus batches and records with many descriptive strings
 * and int counts and sizes. It also covers entries with a flag and headers with extra values.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IFrameSink
    {
        void OnError(int code, string message);
        void OnBatch(string name, string value, string type, string encoding, string path, string extra, int count, int size);
        void OnEntry(string name, string value, string type, bool flag, string extra, int size);
        void OnHeaders(string name, string value, string[] values);
        void OnRecord(string name, string value, string type, int count, int size, string path, string encoding, string extra, bool flag);
        void OnText(string text);
    }
}
