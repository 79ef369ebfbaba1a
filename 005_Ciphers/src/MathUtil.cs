/*
 * Holds the four key parts as byte arrays: ElGamalAlgorithm.ExportParameters fills them and
 * ImportParameters reads them, and PrivateValue may be left null on both paths. The three static
 * helpers each return Math.Ceiling of the value.
 */
using System;

namespace Ciphers
{
	internal sealed class MathUtil
    {
        public byte[] Modulus = null;
        public byte[] Generator = null;
        public byte[] PublicValue = null;
        public byte[] PrivateValue = null;


        public MathUtil()
        {
        }

        internal static double RoundUp(double value, short key, int salt)
        {
            return Math.Ceiling(value);
        }
        internal static double Ceiling(double value, int key1, int key2)
        {
            return System.Math.Ceiling(value);
        }

        internal static double P(double value, int key1, int key2)
        {
            return System.Math.Ceiling(value);
        }
    }
}
