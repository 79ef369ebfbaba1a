/*
 * Exception for mirorel:break that carries the element node where it was raised.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.SqlServer.Server;

namespace SqlFunctions
{
	internal sealed class BreakException : LocatedMirorelException
	{
		public BreakException(XmlElementNode node) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", node)
		{
		}
	}
}
