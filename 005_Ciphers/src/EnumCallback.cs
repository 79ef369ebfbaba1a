using FeedContext = Asn1Codec.RequestContext;
namespace Ciphers {

    /// <summary>
    /// Code run with the script context, in place of a keyword's own block.
    /// </summary>
    internal delegate void EnumCallback(FeedContext context);

    /// <summary>
    /// Handles an error raised in a block; true when it was handled.
    /// </summary>
    internal delegate bool ErrorHandler(MelmeTro.MIRORELException exception, FeedContext context);
}
