namespace Asn1Codec
{
  /// <summary>
  /// The progress listener the bzip2 archive component (ArchiveCompressor) keeps: the archive
  /// callbacks of ZipFileOptions, nothing more.
  /// </summary>
  internal interface WriterHostAlt : ZipFileOptions
  {
  }
}
