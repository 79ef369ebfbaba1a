namespace MelmeTro.FileOps
{
    public partial class ListDir
    {
        /// <summary>The state of one FTP data-channel transfer (Asn1Codec.LocalFileTransfer): its session, the bytes
        /// counted, the local stream sent and the text left over from the last listing read.</summary>
        internal struct EntryRecord
        {
            internal Asn1Codec.FtpSession owner;
            internal long size;
            internal Asn1Codec.StreamAdapter info;
            internal string path;
        }
    }
}
