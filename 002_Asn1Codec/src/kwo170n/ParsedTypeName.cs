/*
 * Holds a type name and its parenthesized parameters as produced by nTB.ej; UG returns the name
 * and Ud the parameters.
 */
using System;

namespace kwo170n
{
	internal sealed class ParsedTypeName
	{
		private string typeName;

		private string[] typeParameters;

		public ParsedTypeName(string name,string[] parameters)
		{
			typeName = name;
			typeParameters = parameters;
		}

		public string UG()
		{
			return typeName;
		}

		public string[] Ud()
		{
			return typeParameters;
		}

		internal static int i(ref DateTime value,char keyA,short keyB)
		{
			return value.Millisecond;
		}
	}
}
