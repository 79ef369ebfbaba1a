namespace Asn1Codec
{
  internal sealed partial class CacheLoadCommand
  {
    /// <summary>
    /// TelnetClient's state: Position is its option negotiation state, Source the bytes of the
    /// sequence being read, Target the channel its events go to (may be null).
    /// </summary>
    internal sealed class LoadState
    {
      internal int Position;
      internal ByteBuilder Source;
      internal ChannelBase Target;

      internal LoadState()
      {
      }
    }
  }
}
