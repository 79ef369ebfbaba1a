namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Group callbacks that do not inherit IGroupBase, so they repeat its record and block shapes: the
    /// SSH gateway's events that the self-host (ByteLookupTablesB) takes. 003 named it IGroupSink, the
    /// name of another 002 interface.
    /// </summary>
    internal interface IGatewayEventSink
    {
        void OnError(int code, string message);
        void OnArray(int code, string[] values);
        void OnBlock(byte[] data, string name, string value, string type, string encoding, string extra, bool[] cancel);
        void OnText(string text);
        void OnRecord(string name, string value, string type, string[] values, bool flag);
        /// <summary>
        /// The seven integers are passed through; cancel[0] stops.
        /// </summary>
        void OnRange(string name, int value1, int value2, int value3, int value4, int value5, int value6, int value7, bool[] cancel);
        void OnCode(int code, string text);
        /// <summary>
        /// code comes between the name and the value.
        /// </summary>
        void OnNamedValue(string name, int code, string value);
        void OnMessage(int code, string message);
    }
}
