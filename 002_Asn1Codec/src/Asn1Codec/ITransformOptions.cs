/*
 * Declares an internal options contract. It holds a log level with a report gated on a level, a
 * long byte offset, an int range start and end, and three progress updates ending in a bool array.
 * Validation and strict-mode switches, two progress-event checks and input string members complete
 * it.
 */
namespace Asn1Codec
{
  internal interface ITransformOptions
  {
    int GetLogLevel ();

    void ReportIfAboveLevel (string message, int level);

    long GetByteOffset ();

    void SetByteOffset (long value);

    int GetRangeStart ();

    void SetRangeStart (int value);

    int GetRangeEnd ();

    void SetRangeEnd (int value);

    /// <summary>
    /// cancel is an array, so an implementation can set its element and the caller sees it after
    /// the call; the same holds for the two updates that follow.
    /// </summary>
    void SetRangeProgress(long offset, int start, int end, int count, int total, bool[] cancel);

    void UpdateProgress(int current, int total, bool[] cancel);
    void UpdateByteProgress(long bytes, int percent, bool[] cancel);

    bool IsReadFromProgressEvent ();

    bool IsWriteToProgressEvent ();

    void SetEnableValidation (bool value);

    bool IsEnabledValidation ();

    bool IsStrictMode ();

    void SetStrictMode (bool value);

    void ProcessInputText (string value);

    string GetInputString ();

    void SetInputString (string value);

  }
}
