/*
 * Carries out one side of an elliptic-curve key agreement on a chosen curve. D or m first creates
 * the peer key record and sets its curve, mapping TLS curve numbers to internal ids through T. so
 * then splits the peer's encoded point into coordinates. r (reached via sn) generates a local key
 * pair on that same curve, or S installs one. Mj encodes the local public coordinates, and MG
 * combines the local private part with the peer key into the shared secret.
 */
using System.IO;

namespace kwo170n 
{ 
    internal sealed class Rwi : RwC
    {


		/// <summary>
		/// Encodes the local public key from its two stored coordinates, so a local key must
		/// already exist through r or S.
		/// </summary>
		public override byte[] Mj() { var encoded = EZO.u(false, localKey.t, localKey.M); return (byte[])encoded; }
		public override byte[] Mb() { var encoded = Mj(); return (encoded as byte[]); }
		public override void sq(Asn1Codec.BigNumber message) { }
		public override void sG(Asn1Codec.BigNumber message) { }
		public override void Ms() { }
		public override void sn(int mode) { r(); }
		/// <summary>
		/// Refuses to derive the secret unless both keys carry the same curve id.
		/// </summary>
		public override byte[] MG()
        {
			if (localKey == null) 
				throw new System.Security.Cryptography.CryptographicException("Private key is missing. Should not happen.");
			if (this.localKey.K != peerKey.K) throw new System.Security.Cryptography.CryptographicException("Not on the same curve. Should not happen.");
			var secret = EZO.P(localKey.j, peerKey, false); 
			return secret as byte[];
		}
		public override byte[] Md() { var secret = MG(); return (byte[])secret; }




		/// <summary>
		/// Reads peerKey.K, so D or m must run before this. The generator needs D(false) and the
		/// curve from Fh set before Go creates the key pair.
		/// </summary>
		public void r()
        {
            var generator = (EZO)EZd.yo("ecdh");
			generator.D(false);
            (generator as EZO).Fh(this.peerKey.K); // named curve
			localKey = ((EZO)generator).Go(true);
		}
		public void S(EcKeyParameters key)
        {
			localKey = key;
        }
        /// <summary>
        /// Treats the point as one leading byte followed by two equal-length coordinates. For
        /// example, 65 bytes gives (65-1)/2 = 32 bytes each for x and y.
        /// </summary>
        public override void so(byte[] point)
        {
			int coordinateLength;
			byte[] xCoordinate, yCoordinate;

			coordinateLength = (point.Length - 1) / 2;
			xCoordinate = new byte[coordinateLength];
			yCoordinate = new byte[coordinateLength];
			EZO.B(point, ref xCoordinate, ref yCoordinate);
			K(xCoordinate, yCoordinate);
			
		}
        /// <summary>
        /// Writes into peerKey, which only D creates. L records the coordinate length, or 0 when x
        /// is null.
        /// </summary>
        public void K(byte[] x, byte[] y)
        {
			peerKey.t = x;
			peerKey.M = y;
			this.L = x == null ? 0 : x.Length;
			return;
        }
        public void D(int curve)
        {
			
			if (peerKey == null) peerKey = new EcKeyParameters();
			peerKey.K = curve;
			return;
        }

        /// <summary>
        /// Converts a TLS curve number to the internal id. With remember set, it also keeps the TLS
        /// number in d.
        /// </summary>
        public void m(int tlsCurve, bool remember)
        {
			int curve = T(tlsCurve);
            D(curve);
			if (remember) this.d = tlsCurve;
		}

        public int D()
        {			
			int tlsCurve = v(peerKey.K);									
			return tlsCurve;
		}
        /// <summary>
        /// Inverse of T. For example, internal id 23 maps to TLS 5, which T maps back to 23. Any
        /// unlisted id throws.
        /// </summary>
        public static int v(int curve)
        {
            switch (curve)
            {
                case 19: return 1;
                case 20: return 2;
                case 21: return 3;
                case 22: return 4;
                case 23: return 5;
                case 24: return 6;
                case 25: return 7;
                case 26: return 8;
                case 27: return 9;
                case 28: return 10;
                case 29: return 11;
                case 30: return 12;
                case 31: return 13;
                case 32: return 14;

                case 7: return 15;
                case 8: return 16;
                case 9: return 17;
                case 10: return 18;
                case 11: return 19;
                case 12: return 20;
                case 13: return 21;
                case 14: return 22;
                case 0: return 23;
                case 1: return 24;
                case 2: return 25;
                case 80: return 65281;

                default:
                    throw new CodedException("Unknown ECC curve id.");
            }

        }
        /// <summary>
        /// TLS 65281 and 65282 both map to internal 80, but v maps 80 back only to 65281.
        /// </summary>
        public static int T(int tlsCurve)
        {
            switch (tlsCurve)
            {
                case 1: return 19;
                case 2: return 20;
                case 3: return 21;
                case 4: return 22;
                case 5: return 23;
                case 6: return 24;
                case 7: return 25;
                case 8: return 26;
                case 9: return 27;
                case 10: return 28;
                case 11: return 29;
                case 12: return 30;
                case 13: return 31;
                case 14: return 32;
                case 15: return 7;
                case 16: return 8;
                case 17: return 9;
                case 18: return 10;
                case 19: return 11;
                case 20: return 12;
                case 21: return 13;
                case 22: return 14;
                case 23: return 0;
                case 24: return 1;
                case 25: return 2;
                case 65281: return 80;
                case 65282: return 80;

                default:
                    throw new CodedException("Unknown TLS ECC curve id.");
            }
        }
        private EcKeyParameters localKey = null;
        private EcKeyParameters peerKey = null;

		

        /// <summary>
        /// State machine that starts in state 7. There it tests ((high ^ low) - 50) ^ counter
        /// against zero: a zero result goes to state 5, which writes value and counts it. Any other
        /// result goes through 8 to 3, which only counts. After either branch, the next state is
        /// the difference of two table entries. State 1 returns, 6 does nothing, and unknown states
        /// reset the counter.
        /// </summary>
        internal static void j<TStream>(TStream stream, byte value, short low, int high) where TStream : Stream
        {
            byte[] table = execmodel.SourcePath.Q;
            int counter = 0;
            int state = 7;
            while (true)
            {
                switch (state)
                {
                    case 1:
                        return;
                    case 2:
                    case 7:
                        state = (((high ^ low) - 50) ^ counter) == 0 ? 5 : 8;
                        continue;
                    case 8:
                        state = 3;
                        continue;
                    case 4:
                    case 5:
                        stream.WriteByte(value);
                        counter++;
                        break;
                    case 3:
                        counter++;
                        break;
                    case 6:
                        break;
                    default:
                        counter = 0;
                        state = 7;
                        continue;
                }
                state = table[133] - table[3];
            }
        }
	}
}
