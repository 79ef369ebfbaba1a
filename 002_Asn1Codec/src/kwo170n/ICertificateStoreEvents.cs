namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; CertificateStoreEvents is the adapter with empty bodies.
    /// </summary>
    internal interface ICertificateStoreEvents
    {
        void le(byte[] byteEntry, string entryName, string entryInformationPacket, string entryType, int entryRows, int tableCount);
        void xA(byte[] byteEntry, string entryName, string entryType, string entryN, bool entryChecked);
        void GA(int method, string meta);
        void eY(string name, int code, string message, int status);
        void lAY(string message);
    }
}
