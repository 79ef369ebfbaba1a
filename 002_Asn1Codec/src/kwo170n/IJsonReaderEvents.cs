namespace kwo170n
{
	/// <summary>
	/// Receives the events Rpk raises: errors and the texts of the parts it reads.
	/// </summary>
	internal interface IJsonReaderEvents
	{
		void Ij(int code, string message);

		void nG(string text);

		void nd(string text);

		void nj(string text);

		void nb(string text);

		void ns(string text);
	}
}
