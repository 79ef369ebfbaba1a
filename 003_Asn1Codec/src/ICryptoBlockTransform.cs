/*
 * Extends ICryptoTransform and IDisposable with a call that returns a tag as bytes and a call that
 * takes a tag in.
 */
namespace Asn1Codec
{
    using System;
    using System.Runtime.CompilerServices;

    internal interface ICryptoBlockTransform : System.Security.Cryptography.ICryptoTransform, IDisposable
    {
        byte[] GetTag();
        void RejectTag(byte[] tag);
    }
}
