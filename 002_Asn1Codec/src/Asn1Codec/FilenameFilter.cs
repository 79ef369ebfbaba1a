namespace Asn1Codec
{
	/// <summary>Chooses the names a folder listing keeps (FileItem.GetFilteredNames).</summary>
	internal interface FilenameFilter
	{
		bool Accepts(FileItem folder, string name);
	}
}
