namespace kwo170n
{
	/// <summary>
	/// Callback of a script run: its start, each row, its end and an error, as nnM, nEi, nRw, nEp, nEw, nnX, nRE and nkM receive them.
	/// </summary>
	internal interface iZ
	{
		void Iq(nnH context);

		void lq(nnH context, IFeedElement row);

		void Io(nnH context);

		void lG(nnH context, ua error);
	}
}
