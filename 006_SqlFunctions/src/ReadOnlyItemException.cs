/*
 * Error with category mirorel:item reporting that an item cannot be modified.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.SqlServer.Server;

namespace SqlFunctions
{
	internal sealed class ReadOnlyItemException : NamedException
	{
		internal ReadOnlyItemException() : base("mirorel:item", "This item cannot be modified.")
		{
		}
	}
}
