namespace Ciphers {

    /// <summary>
    /// The field an elliptic curve is defined over.
    /// </summary>
    internal interface FiniteFieldBase {
        int GetBitLength();
    }
}
