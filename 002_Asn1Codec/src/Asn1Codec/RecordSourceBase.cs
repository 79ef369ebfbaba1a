/*
 * Declares a public twelve-callback contract. CommitRow and SeekRow share one parameter list of
 * table, key, value and a last flag. The rest report text, messages, errors, parameters, start,
 * finish and cancel names, and key-value pairs.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface RecordSourceBase
  {
    void AppendText(string text);
    void OnInfoMessage(string message);
    void CommitRow(string table, string key, string value, bool last);
    void OnWarning(string message);
    void OnError(int code, string message);
    void OnParameters(string name, string[] values);
    void OnStart(string name);
    void OnFinish(string name);
    void OnCancel(string name);
    void AppendValue(string name, string value);
    void SeekRow(string table, string key, string value, bool last);
    void OnKeyValue(string key, string value);
  }
}
