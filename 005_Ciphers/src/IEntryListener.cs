namespace Ciphers
{
	/// <summary>
	/// An archive listener that is also told the entry count and names (as 002's
	/// IArchiveCallback2 extends ZipFileOptions).
	/// </summary>
	internal interface IEntryListener : IRecordWriter
	{
		void i(int count, string[] names);
	}
}
