using System;

namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; Poly1305Events is the adapter with empty bodies.
    /// </summary>
    internal interface IPoly1305Events
    {
        void os(Int32 lMessageType, System.String TableName);
        void oh(Int64 lMessageType, Int32 lSentBytes);
    }
}
