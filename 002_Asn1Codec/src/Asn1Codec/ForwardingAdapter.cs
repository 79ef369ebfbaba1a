/*
 * Subclasses DataProviderConnection, handing an optional listener straight to its base
 * constructor.
 */
using MelmeTro;

namespace Asn1Codec {
  public class ForwardingAdapter : DataProviderConnection {
    /// <summary>
    /// Chains to the other constructor with a null listener.
    /// </summary>
    public ForwardingAdapter() : this(null) { }

    public ForwardingAdapter(IEventListener3 f) : base(f) {}
  }
}
