namespace kwo170n
{
	/// <summary>
	/// The element and text calls ngH, nnS, nRi, ngB, nkB and SoapHandler share.
	/// </summary>
	internal interface vM
	{
		void l(string uri, string name, string qualifiedName, bool flag);

		void ln(string text);

		void lk(string text);

		void lt(string text);

		void lU(string text);

		void R(int number, string text);
	}
}
