using MelmeTro;

namespace Ciphers
{
	internal sealed class AccessDeniedException : LocatedMirorelException
	{
		public AccessDeniedException()
		  : base("mirorel:auth", "Access denied.", null)
		{

		}

		internal sealed class StreamHolder
		{
			internal System.IO.Stream Data;

			internal StreamHolder()
			{
			}
		}
	}
}
