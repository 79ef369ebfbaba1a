/*
 * Carries the ElGamal components P, G, Y and the optional private X as byte arrays between
 * ImportParameters and ExportParameters.
 */
using System;
using System.IO;

namespace kwo170n {
	internal sealed class ElGamalParameters {
		public byte[] P = null;
		public byte[] G = null;
		public byte[] Y = null;
		public byte[] X = null;
		internal sealed class ByteHolder {
			internal byte[] Data;
		}
		
		public ElGamalParameters() {}
		/// <summary>
		/// Calls EndWrite only when keyB XOR keyA equals 55.
		/// </summary>
		internal static void EndWrite<T0, T1>(T1 stream, T0 result, short keyA, short keyB) where T0: IAsyncResult where T1: Stream {
			if(((keyB ^ keyA) - 55) == 0)
				stream.EndWrite(result);
		}
	}
}
