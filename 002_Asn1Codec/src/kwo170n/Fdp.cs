namespace kwo170n
{
	/// <summary>
	/// The calls FwH and FdT share.
	/// </summary>
	internal interface Fdp
	{
		void B();

		RSS C();

		RSS H();

		bool O();

		bool S();

		void YI(int ab, string ac);

		void YR(string ab, string ac, string ae);

		void a();

		void nW(string ab, string ac);

		void u();

		ObjectVector w();
	}
}
