/*
 * Implements IEntrySink with empty virtual write methods, so a sink subclass overrides only the
 * entry kinds it handles and any other write silently discards its arguments.
 */
namespace Asn1Codec {
public abstract class LogSinkBase : IEntrySink
{
  public virtual void WriteNamedEntry(string name, int index, string text)
  { }
  public virtual void WriteEntryCount(int count)
  {}
  public virtual void WriteEntryTag(int tag, string text)
  {}
  public virtual void WriteEntryPair(string key, string value)
  { }
  public virtual void WriteEntryRange(int start, string text, int end)
  { }
  public virtual void WriteEntryValue(int index, string value)
  {}
  /// <summary>
  /// Like the other methods here, this ignores its arguments entirely, including null or empty
  /// arrays.
  /// </summary>
  public virtual void WriteEntryBinary(byte[] data, string name, string type, string format, bool[] flags)
  {}
  public virtual void WriteEntryText(string text)
  {}
  public virtual void WriteEntryNumber(int number)
  {}
  public virtual void WriteEntryBlock(int index, long offset, int length, byte[] data, bool last)
  {}
}
}
