namespace Ciphers {
/// <summary>
/// A CountSegment with no extra behaviour, built empty or around a given value buffer.
/// </summary>
internal sealed class SocketConnectionState : CountSegment {
  /// <summary>
  ///  Creates a new instance with an empty value buffer.
  /// </summary>
  public SocketConnectionState() { }

  /// <summary>
  ///  Creates a new instance with the specified value buffer.
  /// </summary>
  public SocketConnectionState(byte[] g) : base(g) {}
}
}
