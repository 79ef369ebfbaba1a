using MelmeTro;

namespace Asn1Codec {
  public class ForwardingAdapter : KeyStoreWrapper {
    /// <summary>
    /// Parameterless form chains to the handler overload with a null handler.
    /// </summary>
    public ForwardingAdapter() : this(null) { }

    public ForwardingAdapter(OAuthHandlerBase f) : base(f) {}
  }
}
