/*
 * Takes a fixed 2-byte header, then reports it as finished with SetCount(0).
 */
namespace Ciphers
{
	internal sealed partial class IdleFilter : StreamBuffer
	{
		public IdleFilter()
		{
			SetCount(2);
		}

		public override void CipherBuffer(byte[] buffer, int offset, int count)
		{
			SetCount(0);
		}


	}
}
