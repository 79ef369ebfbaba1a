using System;

namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; Fji is the adapter with empty bodies.
    /// </summary>
    internal interface FjC
    {
        void oM(Int32 lMessageType, System.String TableName);
        void oF(Int64 lMessageType, Int32 lSentBytes);
    }
}
