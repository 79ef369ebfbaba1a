/*
 * Exception with code mirorel:auth for denied access, carrying no node location.
 */
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class AccessDeniedException : LocatedMirorelException
	{
		public AccessDeniedException()
		  : base("mirorel:auth", "Access denied.", null)
		{

		}

	}
}
