/*
 * Turns each IConnectionEvents callback into a call to a differently named public virtual method
 * with the same arguments in the same order, and those virtual methods do nothing by default. A
 * subclass overrides only the events it cares about. The interface members are implemented
 * explicitly, so callers reach them only through an IConnectionEvents reference, while subclasses
 * work with the renamed methods.
 */
namespace Asn1Codec {
public abstract class MessageHandler3 : IConnectionEvents
{
  /// <summary>
  /// Each explicit member forwards to exactly one virtual. For example, OnConnected goes to
  /// OnStatusMessage and OnError goes to OnWarningMessage, so overriding by the interface's name
  /// will not catch the event.
  /// </summary>
  void IConnectionEvents.OnConnected(int code, string message) { this.OnStatusMessage(code, message); }
  void IConnectionEvents.OnConnectionStatus(string name, int code, string message) { this.OnResultRecorded(name, code, message); }
  void IConnectionEvents.OnDisconnected(int code, string message) { this.OnNoticeMessage(code, message); }
  void IConnectionEvents.OnEndTransfer(int code) { this.OnCodeReceived(code); }
  void IConnectionEvents.OnError(int code, string message) { this.OnWarningMessage(code, message); }
  void IConnectionEvents.OnHeader(string name, string value) { this.OnPairReceived(name, value); }
  void IConnectionEvents.OnLog(int id, string name, string value) { this.OnRecordReceived(id, name, value); }
  void IConnectionEvents.OnRedirect(string name, bool[] flags) { this.OnFlagsReceived(name, flags); }
  void IConnectionEvents.OnSetCookie(string first, string second, string third, string fourth, string fifth, bool flag) { this.OnFullRecordReceived(first, second, third, fourth, fifth, flag); }
  /// <summary>
  /// Arrays such as data and flags are handed on as the same references, not checked for null here.
  /// </summary>
  void IConnectionEvents.OnSSLServerAuthentication(byte[] data, string first, string second, string third, bool[] flags) { this.OnBinaryPayloadReceived(data, first, second, third, flags); }
  void IConnectionEvents.OnSSLStatus(string name) { this.OnNameReceived(name); }
  void IConnectionEvents.OnStartTransfer(int id) { this.OnIdReceived(id); }
  void IConnectionEvents.OnStatus(string name, int id, string value) { this.OnNamedIdReceived(name, id, value); }
  /// <summary>
  /// Offset and length are passed through without being compared to the length of data.
  /// </summary>
  void IConnectionEvents.OnTransfer(int id, long offset, int length, byte[] data) { this.OnBinaryBlockReceived(id, offset, length, data); }
  void IConnectionEvents.OnSignal(int count) { this.OnCountReceived(count); }
  /// <summary>
  /// Every virtual body below is empty, so an event that is not overridden is silently dropped, and
  /// overrides need not call base.
  /// </summary>
  public virtual void OnStatusMessage(int code, string message) {
  }
  public virtual void OnResultRecorded(string name, int code, string message) {
  }
  public virtual void OnNoticeMessage(int code, string message) {
  }
  public virtual void OnCodeReceived(int code) {
  }
  public virtual void OnWarningMessage(int code, string message) {
  }
  public virtual void OnPairReceived(string name, string value) {
  }
  public virtual void OnRecordReceived(int id, string name, string value) {
  }
  public virtual void OnFlagsReceived(string name, bool[] flags) {
  }
  public virtual void OnFullRecordReceived(string first, string second, string third, string fourth, string fifth, bool flag) {
  }
  public virtual void OnBinaryPayloadReceived(byte[] data, string first, string second, string third, bool[] flags) {
  }
  public virtual void OnNameReceived(string name) {
  }
  public virtual void OnIdReceived(int id) {
  }
  public virtual void OnNamedIdReceived(string name, int id, string value) {
  }
  public virtual void OnBinaryBlockReceived(int id, long offset, int length, byte[] data) {
  }
  public virtual void OnCountReceived(int count) {
  }
  /// <summary>
  /// Together with the abstract modifier, this protected constructor means the class is only ever
  /// created through a subclass.
  /// </summary>
  protected MessageHandler3() {
  }
}
}
