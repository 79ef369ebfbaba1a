using System;

namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; CryptographyProviderEvents is the adapter with empty bodies.
    /// </summary>
    internal interface ICryptographyProviderEvents
    {
        void oM(Int32 lMessageType, System.String TableName);
        void oF(Int64 lMessageType, Int32 lSentBytes);
    }
}
