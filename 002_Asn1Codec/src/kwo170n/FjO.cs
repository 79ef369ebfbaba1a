using System;

namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; FjX is the adapter with empty bodies.
    /// </summary>
    internal interface FjO
    {
        void os(Int32 lMessageType, System.String TableName);
        void oh(Int64 lMessageType, Int32 lSentBytes);
    }
}
