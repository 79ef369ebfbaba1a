namespace kwo170n
{
	/// <summary>
	/// A SQL function: its name, result type and argument bounds, and the call itself.
	/// </summary>
	public interface nvO
	{
		string tv();

		int tx();

		bool tR();

		int tn();

		int tX();

		bool tI();

		object kF(object[] args);
	}
}
