using System;
using MelmeTro;

namespace Asn1Codec
{
	public class TokenizerException : MIRORELException
	{
		public TokenizerException(string p0, string p1) : base(p0, p1)
		{
		}

		/// <summary>
		/// Takes the message and inner value from p1 through MelmeTro helpers.
		/// </summary>
		public TokenizerException(string p0, Exception p1) : base(p0, OperationDispatcher.GetExceptionMessage<Exception>(p1, 'S', 124), MelmeTro.Formatters.AbsFormatter.Unpack<Exception>(p1, 241, 220))
		{
		}
	}
}
