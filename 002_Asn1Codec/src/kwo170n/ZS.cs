namespace kwo170n
{
	/// <summary>
	/// What an operation of this namespace sees of the call that runs it: its inputs, its input,
	/// output and meta items, the services of its host, and the way to call other operations.
	/// </summary>
	public interface ZS
	{
		string Rx(string name);

		string lF(string name, int index);

		int Rl(string name);

		void lV(string name, string value);

		void lz(string title, string body);

		nna IM();

		nna Ib();

		nna Is();

		nna Ih();

		string Rc(string path);

		object RY(string name);

		object Rk(string name);

		nna[] lR(string operation, nna input, nna output);

		void p(string operation, nna input, nRC callback, nna output, nna meta);
	}
}
