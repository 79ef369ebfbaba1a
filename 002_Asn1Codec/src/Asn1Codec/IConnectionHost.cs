namespace Asn1Codec {
    /// <summary>
    /// nint is native-sized, so timeout and limit values have a different width in 32-bit and
    /// 64-bit processes.
    /// </summary>
    internal interface IConnectionHost {
        void OpenConnection(string p0, int p1, int p2, int p3, CertificateHolder p4, TableInfo2 p5, EntryList p6, string p7, int p8, string p9);
        void SetHandler(CertificateManager p0);
        void SetServer(string p0);
        TableInfo2 GetCredential(string p0, byte[] p1);
        TableInfo2 GetCredentialText(string p0, string p1);
        byte[] GetBytesFor(string p0);
        CertificateHolder[] GetTables(string p0);
        nint GetTimeout();
        int GetPoolSize();
        string GetSetting(string p0, string p1);
        bool HasSetting(string p0);
        string GetSettingText(string p0);
        IKeyProvider GetSession(string p0, string p1);
        string GetSessionText(string p0, byte[] p1);
        IPublicKey GetSessionBytes(string p0, byte[] p1);
        void Execute(string p0, string p1, string p2, int p3);
        void ExecuteBytes(byte[] p0, string p1, string p2, int p3);
        /// <summary>
        /// Takes the same parameters as OpenConnection. They differ only in name.
        /// </summary>
        void OpenConnectionWithTimeout(string p0, int p1, int p2, int p3, CertificateHolder p4, TableInfo2 p5, EntryList p6, string p7, int p8, string p9);
        void SendBytes(int p0, byte[] p1, string p2);
        void Disconnect();
        void SetLimit(nint p0);
        string ExecuteLong(byte[] p0, long p1, int p2, int p3, string p4);
    }
}
