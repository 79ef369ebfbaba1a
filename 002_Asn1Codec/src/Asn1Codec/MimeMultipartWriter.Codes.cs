namespace Asn1Codec
{
    /// <summary>The error codes of the MIME writer.</summary>
    sealed partial class MimeMultipartWriter
    {
        public const int GeneralError = 3;
        public const int ReadFileError = 4;
        public const int WriteFileError = 5;
        public const int StreamError = 6;
        public const int InvalidPartIndex = 280;
        public const int UnknownMimeVersion = 281;
        public const int MissingBoundary = 282;
        public const int InvalidEncoding = 283;
        public const int Busy = 284;
        public const int OpenFileError = 286;
        public const int PartIndexOutOfRange = 287;
        public const int TempFileError = 289;
        public const int SeekRequired = 290;
    }
}
