namespace kwo170n
{
	/// <summary>
	/// A SQL dialect: the type names, quoting and capabilities of one database.
	/// </summary>
	internal interface nij
	{
		String ce(bool useUnicode, int size);

		string pG();

		String pR();

		String pU();

		string pY();

		bool pb();

		String pd();

		String pe();

		bool pj();

		String pk();

		String pq();

		bool ps();

		string pt();
	}
}
