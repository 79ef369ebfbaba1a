namespace kwo170n
{
	/// <summary>
	/// The calls the script items nkB and nEn share.
	/// </summary>
	internal interface nkQ
	{
		nEC Rl();

		void Ro(nnH b);
	}
}
