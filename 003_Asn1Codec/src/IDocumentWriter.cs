/*
 * Declares callbacks for coded messages, attributes with extra values, info and warning entries,
 * and named counts. It also covers plain messages and progress with min and max bounds and a
 * cancel array.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IDocumentWriter
    {
        void ReportMessage(int code, string message);
        void OnAttribute(string name, string value, string[] values);
        void OnInfo(string name, string value);
        void OnWarning(string name, string value, string type);
        void OnCount(string name, int count);
        void OnMessage(string message);
        void OnProgress(long position, int min, int max, bool[] cancel);
    }
}
