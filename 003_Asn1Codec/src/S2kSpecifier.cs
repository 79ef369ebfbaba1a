/*
 * Holds a string-to-key specifier: a type byte, a hash algorithm code, an 8-byte salt and a
 * one-byte coded count, all kept in a Pkcs12Store.ParseState. Read parses these fields from a byte
 * array, and Write emits them in the same order under the same type tests, so Write output can be
 * fed back to Read. DeriveKey builds key bytes from a passphrase using the stored type, hash, salt
 * and count. ToString describes the same fields.
 */
using System;

namespace Asn1Codec {
    internal sealed class S2kSpecifier : ConnectionBase {
        /// <summary>
        /// These type codes are compared against state.Position with less-than tests, so type 2 or
        /// any type above 3 still takes the salt branches.
        /// </summary>
        private const int SimpleS2k = 0;
        private const int SaltedS2k = 1;
        private const int IteratedSaltedS2k = 3;

        private int hashAlgorithm;

        internal static int[] HashSizes;

        /// <summary>
        /// Position holds the type, Primary the salt and Count the coded count byte; Secondary is a
        /// scratch text buffer that each ToString call reuses.
        /// </summary>
        private Pkcs12Store.ParseState state;

        public S2kSpecifier ():
                base() {
            this.state = new Pkcs12Store.ParseState();
            Asn1Codec.ByteBuffer2 salt = new Asn1Codec.ByteBuffer2();
            this.state.Primary = salt;
            Asn1Codec.ByteBuffer2 text = new Asn1Codec.ByteBuffer2();
            this.state.Secondary = text;

            int type = 3; this.state.Position = type;
            this.hashAlgorithm = 2;
            // Coded count 96 decodes to (16 + 0) << (6 + 6) = 65536 bytes of hashing.
            int count = 96; this.state.Count = count;
            this.state.Primary.K();
            Asn1Codec.CryptoHelper4.a(this.state.Primary, 8);
        }

        /// <summary>
        /// Offset must point at the type byte. Returns the bytes taken: 2 for simple, 10 for salted
        /// and 11 for iterated and salted.
        /// </summary>
        public int Read(byte[] data, int offset) {
            if(null == data || offset < 0 || data.Length <= offset)
                throw(new Asn1Codec.OpmlException(105, Asn1Codec.CryptoHelper4.qW(105)));
            int count = 1;
            this.state.Position = data[offset++] & 0xff;
            // Position is masked to 0..255, so it is never below SimpleS2k and the hash byte is
            // always read.
            if(!(this.state.Position < S2kSpecifier.SimpleS2k)) {
                if(data.Length <= offset)
                    throw(new Asn1Codec.OpmlException(105, Asn1Codec.CryptoHelper4.qW(105)));
                ++count;
                this.hashAlgorithm = data[offset++] & 0xff;
            } //if
            if(!(this.state.Position < S2kSpecifier.SaltedS2k)) {
                if(data.Length - offset < 8)
                    throw(new Asn1Codec.OpmlException(105, Asn1Codec.CryptoHelper4.qW(105)));
                count += 8;
                this.state.Primary.X(Asn1Codec.PemEncodingHelper.CopySegment(data, offset, 8), 8);
                offset += 8;
            } //if
            if(S2kSpecifier.IteratedSaltedS2k == this.state.Position) {
                if(data.Length <= offset)
                    throw(new Asn1Codec.OpmlException(105, Asn1Codec.CryptoHelper4.qW(105)));
                ++count;
                // The count byte is included in the returned total.
                int iterations = data[offset] & 0xff;
                this.state.Count = iterations;
            } //if
            return(count);
        } //Read

        public void Write(ByteBuffer2 output) {
            output.b((byte)(this.state.Position & 0xff));
            if(!(this.state.Position < S2kSpecifier.SimpleS2k))
                output.b((byte)(this.hashAlgorithm & 0xff));
            if(!(this.state.Position < S2kSpecifier.SaltedS2k))
                output.f(this.state.Primary.j(), this.state.Primary.S());
            if(S2kSpecifier.IteratedSaltedS2k == this.state.Position)
                output.b((byte)(this.state.Count & 0xff));
        } //Write

        /// <summary>
        /// Takes (keyBits + 7) / 8 bytes of digest, so 128 bits gives 16 bytes; with 0 bits the
        /// loop never runs.
        /// </summary>
        public void DeriveKey(Asn1Codec.ByteBuffer2 output, string passphrase, int keyBits) {
            Asn1Codec.ByteBuffer2 input = new Asn1Codec.ByteBuffer2();
            if(!(this.state.Position < S2kSpecifier.SaltedS2k))
                input.jX(this.state.Primary);
            Asn1Codec.CryptoHelper4.j(input, passphrase);
            Asn1Codec.ByteBuffer2 digest = new Asn1Codec.ByteBuffer2();
            // Each pass gets a fresh hash from V and passes preload zero bytes to Dx ahead of the
            // input, so successive passes differ. The loop repeats until digest.S() * 8 reaches
            // keyBits.
            for(int preload = 0; digest.S() * 8 < keyBits; ++preload) {
                Object hash = Asn1Codec.CryptoHelper4.V(this.hashAlgorithm);
                byte[] zeros = new byte[preload];
                Asn1Codec.CryptoHelper4.Dx((System.Security.Cryptography.HashAlgorithm)hash, zeros, preload);
                Asn1Codec.CryptoHelper4.Dx((System.Security.Cryptography.HashAlgorithm)hash, input.j(), input.S());
                if(S2kSpecifier.IteratedSaltedS2k == this.state.Position) {
                    // This is the total number of bytes to hash, and the first copy of the input
                    // already counts toward it. With count 96 and a 20-byte input, 65516 bytes
                    // remain, fed as 3275 full copies and a final 16-byte slice.
                    int remaining = (16 + (this.state.Count & 15)) <<
                        ((this.state.Count >> 4) + 6);
                    for(remaining -= input.S(); remaining > 0;
                            remaining -= (input.S() > remaining) ? remaining : input.S())
                        Asn1Codec.CryptoHelper4.Y((System.Security.Cryptography.HashAlgorithm)hash, input.j(), 0,
                            (input.S() > remaining) ? remaining : input.S());
                }
                Asn1Codec.CryptoHelper4.Do(hash as System.Security.Cryptography.HashAlgorithm, Asn1Codec.Defaults.EmptyBytes, 0);
                Asn1Codec.CryptoHelper4.N(hash as System.Security.Cryptography.HashAlgorithm, digest);
            }
            output.f(digest.j(), (keyBits + 7) / 8);
        }

        public override string ToString() {
            this.state.Secondary.K();
            this.state.Secondary.i("Type: ");
            // Unlisted types such as 2 return early, with no hash, salt or count shown.
            if(S2kSpecifier.SimpleS2k == this.state.Position)
                this.state.Secondary.O("Simple S2K");
            else if(S2kSpecifier.SaltedS2k == this.state.Position)
                this.state.Secondary.O("Salted S2K");
            else if(S2kSpecifier.IteratedSaltedS2k == this.state.Position)
                this.state.Secondary.O("Iterated and Salted S2K");
            else return "Unknown S2K!!!";
            if(!(this.state.Position < S2kSpecifier.SimpleS2k)) {
                this.state.Secondary.O(", Hash: ");
                this.state.Secondary.O(Asn1Codec.CryptoHelper4.qc(this.hashAlgorithm));
            }
            if(!(this.state.Position < S2kSpecifier.SaltedS2k)) {
                this.state.Secondary.O(", Salt: ");
                Asn1Codec.CryptoHelper4.Dk(this.state.Primary.j(), this.state.Primary.S(), this.state.Secondary);
            }
            if(S2kSpecifier.IteratedSaltedS2k == this.state.Position) {
                this.state.Secondary.O(", Count: ");
                this.state.Secondary.S(this.state.Count);
                this.state.Secondary.O(", real is: ");
                // Prints the decoded byte count; for example, a coded count of 96 prints 65536.
                this.state.Secondary.S((16 + (this.state.Count & 15)) <<
                    ((this.state.Count >> 4) + 6));
            }
            return this.state.Secondary.Q();
        } //ToString
    } //S2kSpecifier
} //Asn1Codec
