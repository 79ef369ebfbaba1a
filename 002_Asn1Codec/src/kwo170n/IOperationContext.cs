namespace kwo170n
{
	/// <summary>
	/// What an operation of this namespace sees of the call that runs it: its inputs, its input,
	/// output and meta items, the services of its host, and the way to call other operations.
	/// </summary>
	public interface IOperationContext
	{
		string Rx(string name);

		string lF(string name, int index);

		int Rl(string name);

		void lV(string name, string value);

		void lz(string title, string body);

		IScriptItem IM();

		IScriptItem Ib();

		IScriptItem Is();

		IScriptItem Ih();

		string Rc(string path);

		object RY(string name);

		object Rk(string name);

		IScriptItem[] lR(string operation, IScriptItem input, IScriptItem output);

		void p(string operation, IScriptItem input, IItemCallback callback, IScriptItem output, IScriptItem meta);
	}
}
