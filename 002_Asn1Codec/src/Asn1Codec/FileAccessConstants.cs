/*
 * String constants for item types (file, directory, all, unknown), single-letter access modes such
 * as read, write, read-write, file-only and binary, an empty mode, and the UTF-8 encoding name.
 */
namespace Asn1Codec
{
    internal sealed class FileAccessConstants {
        public const string FileType = "file";
        public const string DirectoryType = "dir";
        public const string AllType = "all";
        public const string UnknownType = "unknown";
        public const string ReadMode = "r";
        public const string WriteMode = "w";
        public const string ReadWriteMode = "+";
        public const string FileOnlyMode = "f";
        public const string BinaryMode = "b";
        public const string EmptyMode = "";
        public const string Utf8Encoding = "utf-8";
    }
}
