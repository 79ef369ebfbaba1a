/*
 * Exception with code mirorel:item, raised for an item that cannot be modified.
 */
using MelmeTro;

namespace Ciphers
{
	internal sealed class ItemReadOnlyException : MIRORELException
	{
		internal ItemReadOnlyException()
		  : base("mirorel:item", "This item cannot be modified.")
		{
		}
	}
}
