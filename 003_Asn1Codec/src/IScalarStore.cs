/*
 * Declares settings and reporting calls: a log level, message reports, a progress position with
 * min and max bounds, and progress and value updates that take cancel arrays. It also covers read
 * and write progress flags, switches for error display and tracking, status writes, and input
 * text.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IScalarStore
    {
        int GetLogLevel();
        void ReportMessage(string message, int code);
        long GetProgressPosition();
        void SetProgressPosition(long value);
        int GetProgressMin();
        void SetProgressMin(int value);
        int GetProgressMax();
        void SetProgressMax(int value);
        void SetProgress(long position, int min, int max, int step, int percent, bool[] cancel);
        void UpdateValue(int value, int percent, bool[] cancel);
        void UpdatePosition(long position, int percent, bool[] cancel);
        bool GetReadFromProgressEvent();
        bool GetWriteToProgressEvent();
        void SetShowErrors(bool value);
        bool GetShowErrors();
        bool GetTrackProgress();
        void SetTrackProgress(bool value);
        void WriteStatus(string status);
        string GetInputText();
        void ProcessText(string text);
    }
}
