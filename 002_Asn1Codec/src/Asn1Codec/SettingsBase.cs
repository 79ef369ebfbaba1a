/*
 * Declares a public IBaseSink extension of fourteen event callbacks. OnFlaggedEvent matches
 * ConnectionBase.OnSetCookie's types, OnLongEvent matches ConnectionWrapperBase.NotifyBlock, and
 * OnFullEvent takes six plain strings.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface SettingsBase : IBaseSink
  {
    void OnWriteEvent(int code, string text);
    void OnReadEvent(string name, int code, string text);
    void OnIndexEvent(int index, string text);
    void OnPairEvent(string name, string value);
    /// <summary>
    /// flags is an array, so an implementation can set elements the caller sees after the call.
    /// </summary>
    void OnFlagsEvent(string name, bool[] flags);
    void OnFlaggedEvent(string name, string value, string expires, string domain, string path, bool secure);
    void OnMixedEvent(string name, int code, string text);
    void OnTripleEvent(int level, string message, string type);
    void OnFullEvent(string first, string second, string third, string fourth, string fifth, string sixth);
    void OnTextEvent(string name, string text);
    void OnIntEvent(int value);
    void OnLongEvent(int direction, long count, int percent, byte[] data);
    void OnCountEvent(int count);
    void OnNamedEvent(int code, string name);
  }
}
