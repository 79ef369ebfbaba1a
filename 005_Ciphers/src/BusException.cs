/*
 * Defines an exception that hands its base class a message plus either a given detail or text and
 * a stack trace taken from another exception.
 */
using MelmeTro;
using System;

namespace Ciphers
{
	internal class BusException : MIRORELException
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ErrorDetails
		{
			internal string Source;
			internal string Target;
			internal string Message;
			internal string Hint;
			internal int Code;
			internal string Path;
			internal string Tag;
		}

		public BusException(string message, string detail)
		:base(message, detail)
		{
		}

		/// <summary>
		/// Both detail and stack trace come from ex through helper calls.
		/// </summary>
		public BusException(string message, Exception ex)
		:base(message, Cipher64Algorithm.GetExceptionMessage<Exception>(ex, 'y', 45), Sha384.GetStackTrace<Exception>(ex, 'ƀ', 'ƃ'))
		{
		}
	}
}
