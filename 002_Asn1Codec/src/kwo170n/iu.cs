namespace kwo170n
{
	/// <summary>
	/// Callback of a script run: its start, each row, its end and an error.
	/// </summary>
	internal interface iu
	{
		void Iq(nnH context);

		void lq(nnH context, IFeedElement row);

		void Io(nnH context);

		void lG(nnH context, ua error);
	}
}
