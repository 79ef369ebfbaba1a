namespace Asn1Codec
{
    /// <summary>What an OpcPackage holds of its open package: the archive, its relationships and content types, the current part's data, the write buffer and the owner's event sink.</summary>
    internal sealed class PackageState
    {
        internal ZipArchiveWriter Archive;
        internal EntryList Relationships;
        internal EntryList ContentTypes;
        internal byte[] PartData;
        internal StreamBuffer OutputBuffer;
        internal IDocumentEventSink Handler;
        internal bool NormalizePartNames;
    }
}
