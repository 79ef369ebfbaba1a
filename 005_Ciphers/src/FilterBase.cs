namespace Ciphers {

    /// <summary>
    /// Picks the names of a directory listing.
    /// </summary>
    internal interface FilterBase {
        bool Matches(Asn1Codec.FileItem parent, string name);
    }
}
