namespace kwo170n
{
	/// <summary>
	/// The transform FvM, FvB and FLa share.
	/// </summary>
	internal interface Fva
	{
		int Yk(byte[] b, int c, int j);
	}
}
