using System;

namespace Ciphers
{
	/// <summary>
	/// The error a worker ran into (x), kept for the thread that waits on it to throw or give back.
	/// </summary>
	internal sealed class ErrorHolder
	{
		internal Exception x;
	}
}
