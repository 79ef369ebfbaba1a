namespace kwo170n
{
	/// <summary>
	/// A certificate store: opening stores and finding certificates.
	/// </summary>
	internal interface RYF
	{
		void ch(int storeType, byte[] storeData, string password);

		Raa kA(string certificateName, byte[] certificateData);
	}
}
