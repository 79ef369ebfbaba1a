namespace Asn1Codec
{
	/// <summary>
	/// The progress listener the gzip archive component (ArchiveProcessor) takes as its owner: the
	/// archive callbacks of ZipFileOptions, nothing more.
	/// </summary>
	internal interface ProcessorOwner : ZipFileOptions
	{
	}
}
