using MelmeTro;

namespace Ciphers
{
	internal sealed partial class AccessDeniedException
	{
		internal sealed class StreamHolder
		{
			internal System.IO.Stream Data;

			internal StreamHolder()
			{
			}
		}
	}
}
