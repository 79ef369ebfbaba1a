namespace kwo170n
{
	/// <summary>
	/// The operator code EHF, EHR and EHE report.
	/// </summary>
	internal interface EHk
	{
		int oq();
	}
}
