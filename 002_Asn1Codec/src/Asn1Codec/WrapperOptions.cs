namespace Asn1Codec {
/// <summary>
/// The listener base of ObjectWrapper (the SMTP component): every event is a virtual no-op, so a
/// subclass overrides only the events it handles.
/// </summary>
public abstract class WrapperOptions : IRecordReader
{
  public virtual void ReadNamedValue(string connectionEvent, int statusCode, string description) {}
  public virtual void ReadCount(int connectionEvent) {}
  public virtual void ReadTagText(int errorCode, string description) {}
  public virtual void ReadText(string action) {}
  public virtual void ReadKeyText(int headerType, string headerContents) {}
  public virtual void ReadBinaryRecord(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {}
  public virtual void ReadLabel(string message) {}
  public virtual void ReadNumber(int status) {}
  public virtual void ReadLargeNumber(int index, long discardSize, int returnCode) {}
}
}
