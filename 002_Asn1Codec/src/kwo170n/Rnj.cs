/*
 * Produces a 36-byte digest that joins two hash results: RnT's and that of the HashAlgorithm in
 * holder.t, which Initialize obtains by passing "SHA1" to EnR.Q. HashCore forwards each input
 * chunk to both. HashFinal completes both with empty input and writes the first result followed by
 * the second into HashValue. Within this class only Initialize assigns md5 and holder.t, so it has
 * to run before HashCore. The static generic e returns an RSA key's parameters from a
 * switch-driven loop.
 */
namespace kwo170n {
    using System;
    using System.Security.Cryptography;
    
    
    #pragma warning disable 1591

    internal sealed class Rnj : System.Security.Cryptography.HashAlgorithm {
        
        private System.Security.Cryptography.HashAlgorithm md5;
        
        private MelmeTro.AppOps.UpdateAllowedIP.j holder;

        public Rnj() {
            // 288 bits is 36 bytes, the size HashFinal allocates for the joined result.
            this.HashSizeValue = 288;
            try {
                RSn.x<System.Security.Cryptography.HashAlgorithm>(this, 938, 990);
            }
            catch (System.Exception ex) {
            }
        }
        
        protected override void HashCore(byte[] array, int offset, int count) {
            bool isNull = (array == null);
            if (isNull) {
                throw new System.ArgumentNullException("data");
            }
            ETd.W<System.Security.Cryptography.HashAlgorithm>(this.md5, array, offset, count, array, offset, 'ǌ', 457);
            // The output buffer is the input itself at the same offset, so any copy TransformBlock
            // makes writes the same bytes back and the array is left unchanged.
            this.holder.t.TransformBlock(array, offset, count, array, offset);
        }
        
        protected override byte[] HashFinal() {
            byte[] empty = new byte[0];
            RYO.l<System.Security.Cryptography.HashAlgorithm>(this.md5, empty, 0, empty.Length, '\u000B', 13);
            RYO.l<System.Security.Cryptography.HashAlgorithm>(this.holder.t, empty, 0, empty.Length, 'ɔ', 594);
            object md5Hash = EZd.yP(this.md5);
            object sha1Hash = EZd.yP(this.holder.t);
            // HashSizeValue / 8 gives 36. The first result fills from index 0 and the second
            // starts right after it; for a 16-byte first result, the second begins at index 16
            // with 20 bytes of room.
            int size = (this.HashSizeValue / 8);
            this.HashValue = new byte[size];
            nFj.x<System.Array, System.Array>((md5Hash as byte[]), 0, this.HashValue, 0, (md5Hash as byte[]).Length, 91, 11);
            System.Array.Copy(((System.Array)(((byte[])sha1Hash))), 0, this.HashValue, (int)((md5Hash as byte[]).Length), ((byte[])(sha1Hash)).Length);
            return this.HashValue;
        }
        
        public override void Initialize() {
            this.md5 = new RnT();
            this.holder.t = (System.Security.Cryptography.HashAlgorithm)EnR.Q<string>("SHA1", 915, 940);
        }
        
        /// <summary>
        /// Loops over a switch on step until case 5 returns, which is the only exit. Case 10 is the
        /// only place ExportParameters is called, and case 2 resets parameters to default. Most
        /// next-step values come from entries of the arrays read above, together with seed and
        /// marker. Those values therefore decide the path and whether the exported parameters are
        /// the ones returned.
        /// </summary>
        internal static RSAParameters e<T0>(T0 rsa, bool includePrivateParameters, int seed, char marker) where T0 : RSA {
            RSAParameters parameters = default(RSAParameters);
            int limit = 0;
            int offset = 0;
            int counter = 0;
            byte[] first = ETd.gW.DI;
            byte[] second = MelmeTro.AppOps.GetUsers.DH;
            char[] third = nBY.o;
            char[] fourth = Rgd.DG;
            byte[] fifth = execmodel.SourcePath.Q;
            int step = 8;
            for (; ; ) {
                switch (step) {
                    case 0:
                        step = ((((marker ^ seed) - 50) ^ counter) == 0) ? (second[2] - 208) : (first[137] - 51);
                        break;
                    case 1:
                        // limit and offset are either both 0 or set to 2024 and 34, so (limit / 4)
                        // - offset is 0 or 472 and never above 506. This test therefore always
                        // picks fifth[161] - 137.
                        step = (506 < ((limit / 4) - offset)) ? 0 : (fifth[161] - 137);
                        break;
                    case 2:
                        parameters = default(RSAParameters);
                        step = (third[62] - 40088);
                        break;
                    case 3:
                        counter = (counter + 1);
                        limit = 2024;
                        offset = 34;
                        step = (506 < ((limit / 4) - offset)) ? 0 : (fifth[161] - 137);
                        break;
                    case 4:
                        limit = 2024;
                        offset = 34;
                        step = (506 < ((limit / 4) - offset)) ? 0 : (fifth[161] - 137);
                        break;
                    case 5:
                        return parameters;
                    case 8:
                        counter = 0;
                        step = 0;
                        break;
                    case 9:
                        // third[232] - third[232] is always 0, so this case always moves on to
                        // case 0.
                        step = (third[232] - third[232]);
                        break;
                    case 10:
                        parameters = rsa.ExportParameters(includePrivateParameters);
                        step = (fourth[290] - 54008);
                        break;
                    default:
                        step = 8;
                        break;
                }
            }
        }
        
        internal sealed class K {
            
            internal string e;
            
            internal bool gbg;
            
            internal string j;
            
            internal EF u;
            
            internal K() {
            }
        }
    }
}
