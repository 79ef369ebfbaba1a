/*
 * Thrown when an exclusive replication job cannot claim its table.
 */
using System;

namespace Asn1Codec
{
	internal sealed class ReplicationBusyException : Exception
	{
		public ReplicationBusyException(string message) : base(message)
		{
		}
	}
}
