namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; FYT is the adapter with empty bodies.
    /// </summary>
    internal interface FYp
    {
        void YV(string sendAddress, int fromAddress, string favoriteAddress);
        void lAk(int code);
        void Gx(int method, string meta);
        void Ge(int method, string meta);
        void xx(byte[] byteEntry, string entryName, string entryType, string entryInformationPacket, bool[] errorKeyChars);
        void lAt(string meta);
        void lAU(int code);
        void Yz(int code, long workType, int workName);
    }
}
