/*
 * Declares callbacks for errors, text rows with a last flag, plain text, and progress with min and
 * max bounds and a cancel array.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRowWriter
    {
        void OnError(int code, string message);
        void OnRow(string text, bool isLast);
        void OnText(string text);
        void OnProgress(long position, int min, int max, bool[] cancel);
    }
}
