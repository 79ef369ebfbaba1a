/*
 * Expression errors built on SyntaxException; wrapping an inner exception passes its type name
 * where the token goes.
 */
using System;
using MelmeTro;

namespace kwo170n
{
    class ExpressionException : SyntaxException
    {
		public ExpressionException(string message, string token) : base(message, token)
		{
		}

		public ExpressionException(string message, Exception innerException) : base(message, innerException.GetType().Name, innerException)
		{
		}
    }
}
