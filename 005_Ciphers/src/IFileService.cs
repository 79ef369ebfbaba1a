namespace Ciphers
{
	/// <summary>
	/// The file operations beyond MIRORELFileService that the file operations call
	/// (the role of 002's FileService).
	/// </summary>
	internal interface IFileService : MelmeTro.MIRORELFileService
	{
		void CopyFile(string source, string destination, string mode);
		void CopyAcross(string source, string destination, string mode);
		void SetFileTime(string path, string mode);
		void ChangeOwner(string path, string mode);
		CertificateRecord[] ListItems(string path, string pattern, string kind);
		bool CanAccess(string path, string mode);
		string GetProperty(string path, string mode);
		string ReadAllText(string path);
	}
}
