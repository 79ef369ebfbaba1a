namespace Asn1Codec
{
    internal partial class UpdateCommandBase
    {
        /// <summary>The event receiver of the public cipher component SymmetricCipher5.</summary>
        internal sealed class StateHolder
        {
            internal CipherNotifierBase State;
        }
    }
}
