/*
 * Declares an empty serializable class with no members or behaviour.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class EmptyFormatterBase
	{
	}
}
