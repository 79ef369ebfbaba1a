/*
 * Builds a new NamedException from the category, message and full message of another.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.SqlServer.Server;

namespace SqlFunctions
{
	internal sealed class ScriptErrorCopy : NamedException
	{
		internal ScriptErrorCopy(NamedException source) : base(source.GetCategory(), source.GetMessage(), source.GetFullMessage())
		{
		}
	}
}
