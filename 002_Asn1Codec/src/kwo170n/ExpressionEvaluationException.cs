/*
 * Exception carrying an integer error code that either constructor sets and P can replace later; y
 * returns the current code.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal class ExpressionEvaluationException : Exception
	{
		private int code;

		public ExpressionEvaluationException(int errorCode)
		{
			code = errorCode;
		}

		public ExpressionEvaluationException(int errorCode, string message)
			: base(message)
		{
			code = errorCode;
		}

		public int y()
		{
			return code;
		}

		public void P(int errorCode)
		{
			code = errorCode;
		}

		internal sealed class T
		{
			internal HashAlgorithm dxd;

			internal string B;

			internal byte[] x;

			internal byte[] L;
		}
	}
}
