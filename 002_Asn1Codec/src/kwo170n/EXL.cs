namespace kwo170n
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class EXL : EXv
	{
		internal static int e = 0;
		/// <summary>
		/// With e at 0, K is 4 and j is 4 plus EBM.k.
		/// </summary>
		internal static int K = EXL.e + 0x0004;
		internal static int j = EXL.K + EBM.k;
		protected override int I
		{
			get
			{
				return EXL.j;
			}
		}
	}
}
