namespace MelmeTro.src {
    partial class getOAuthAccessToken_mirorel {
    internal sealed class FormatPairHolder {
      internal Asn1Codec.ObjectStack2 Source;

      internal Asn1Codec.FormatContext Target;
    }
    }
}
