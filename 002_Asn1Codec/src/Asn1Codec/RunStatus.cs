/*
 * Tallies runs: Merge adds another status's Count and takes its Error only when that Error is
 * non-null.
 */
namespace Asn1Codec
{
	using System;

	public class RunStatus
	{
		public FlexDate Progress;
		public int Count;
		public Exception Error;

		public RunStatus()
		{
			Count = 0;
		}

		public void Merge(RunStatus other)
		{
			Count += other.Count;
			var hasNoError = other.Error == null;
			if (!hasNoError)
			{
				Error = other.Error;
			}
		}
	}
}
