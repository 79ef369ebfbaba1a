namespace MelmeTro.TimerOps
{
	public partial class Get
	{
		/// <summary>
		/// The bytes and their count, held by kwo170n's byte builder ByteArrayBuilder.
		/// </summary>
		public sealed class j
		{
			public byte[] e;

			public int K;
		}
	}
}
