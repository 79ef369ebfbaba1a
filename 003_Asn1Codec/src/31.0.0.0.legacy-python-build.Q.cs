/*
 * Holds the secret part of a key packet and moves it between three forms: the raw bytes in
 * base.reservedBuffer, the separate value buffers (d, p, q, the coefficient, and x in
 * trailingBuffer), and platform parameter structs. OnFinish and WriteBody read and write the usage
 * byte, symmetric algorithm id and S2K specifier that come before the raw bytes. Decrypt turns the
 * raw bytes into value buffers, and Encrypt turns value buffers back into raw bytes; each is
 * checked by a trailing 2-byte checksum or a 20-byte hash. Version 3 packets take separate paths,
 * for public-key algorithm 1 only, that encrypt each value on its own. Setters call base.Start
 * after changing a value, and getters call base.Process before reading one.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
   /// <summary>
   /// Adds secret-key state on top of PublicKeyPacket; GetKeyParameters decrypts on demand, so a
   /// packet can stay encrypted until its private values are needed.
   /// </summary>
   internal class SecretKeyPacket : PublicKeyPacket
   {
      /// <summary>
      /// Fourth RSA value, printed as u by ToString; Decrypt fills it from the fourth value in the
      /// plaintext, and SetPublicKeyParameters computes it from p and q.
      /// </summary>
      private ByteBuffer2 coefficient;

      /// <summary>
      /// Shared Segment: Hash holds the S2K specifier, Cipher holds d, Start holds the usage byte
      /// (0, 254, 255 or a symmetric algorithm id) and Size holds the symmetric algorithm id.
      /// </summary>
      private KeyDeriver.Segment state;

      public SecretKeyPacket()
      {
         S2kSpecifier specifier = new S2kSpecifier();
         this.state.Hash = specifier;
         base.reservedBuffer = new ByteBuffer2();
         ByteBuffer2 dBuffer = new ByteBuffer2();
         this.state.Cipher = dBuffer;
         this.coefficient = new ByteBuffer2();
         this.trailingBuffer = new ByteBuffer2();
         // reservedBuffer starts empty, so WriteBody throws 113 until Encrypt or OnFinish fills
         // it.
         base.SetTag(5);
         // Default usage 254 makes Encrypt derive the key through the S2K specifier and append a
         // 20-byte hash instead of a 2-byte checksum.
         int usage = 254;
         this.state.Start = usage;
         int algorithm = 3;
         this.state.Size = algorithm;
         // reservedCount stays 0 until WriteBody or OnFinish records where the secret fields
         // begin.
         this.reservedCount = 0;
      }

      /// <summary>
      /// Returns the usage byte in state.Start, not a prime; Encrypt, Decrypt and ToString branch
      /// on it (0, 254, 255 or other).
      /// </summary>
      public int GetPrimeP()
      {
         base.Process();
         int result = this.state.Start;
         return result;
      }

      /// <summary>
      /// base.Start is skipped when the value is unchanged.
      /// </summary>
      public void SetS2kUsage(int usage)
      {
         bool flag = this.state.Start == usage;
         if (!flag)
         {
            this.state.Start = usage;
            base.Start();
         }
      }

      /// <summary>
      /// Returns the symmetric algorithm id from state.Size; base.GetAlgorithm is the separate
      /// public-key algorithm id that the switches below test.
      /// </summary>
      public int GetAlgorithm()
      {
         base.Process();
         int algorithm = this.state.Size;
         return algorithm;
      }

      /// <summary>
      /// Sets the symmetric algorithm id in state.Size and calls base.Start only when it changes.
      /// </summary>
      public void SetVersion(int algorithm)
      {
         bool flag = this.state.Size == algorithm;
         if (!flag)
         {
            this.state.Size = algorithm;
            base.Start();
         }
      }

      /// <summary>
      /// Returns the S2K specifier in state.Hash; Encrypt and Decrypt call its DeriveKey when usage
      /// is 254 or 255.
      /// </summary>
      public S2kSpecifier GetTag2()
      {
         base.Process();
         S2kSpecifier specifier = this.state.Hash;
         return specifier;
      }

      public byte[] GetDValue()
      {
         base.Process();
         byte[] value = this.state.Cipher.j();
         return value;
      }

      /// <summary>
      /// Length of d; HasKeyMaterial and ToString treat 0 as not yet decrypted.
      /// </summary>
      public int GetDLength()
      {
         base.Process();
         int result = this.state.Cipher.S();
         return result;
      }

      public void SetDValue(byte[] data, int length)
      {
         this.state.Cipher.X(data, length);
         base.Start();
      }

      public byte[] GetSubkeyBytes()
      {
         base.Process();
         byte[] value = this.coefficient.j();
         return value;
      }

      /// <summary>
      /// Returns the coefficient's length; Encrypt, EncryptVersion3 and ToString pair it with
      /// GetSubkeyBytes.
      /// </summary>
      public int Process()
      {
         base.Process();
         int result = this.coefficient.S();
         return result;
      }

      public void SetSubkeyData(byte[] data, int length)
      {
         this.coefficient.X(data, length);
         base.Start();
      }

      /// <summary>
      /// Returns trailingBuffer, the single private value x used for public-key algorithms 16 and
      /// 17.
      /// </summary>
      public byte[] GetDnTag()
      {
         base.Process();
         byte[] value = this.trailingBuffer.j();
         return value;
      }

      /// <summary>
      /// Length of trailingBuffer (x), used by HasKeyMaterial, Encrypt and ToString.
      /// </summary>
      public int GetSignatureLength()
      {
         base.Process();
         int result = this.trailingBuffer.S();
         return result;
      }

      /// <summary>
      /// Stores x for public-key algorithms 16 and 17.
      /// </summary>
      public void SetSignatureData(byte[] data, int length)
      {
         this.trailingBuffer.X(data, length);
         base.Start();
      }

      /// <summary>
      /// Returns reservedCount, the body offset where the secret fields start, as recorded by
      /// WriteBody or OnFinish.
      /// </summary>
      public override int GetHeaderLength()
      {
         base.GetDnTag();
         base.Process();
         int result = this.reservedCount;
         return result;
      }

      public bool HasKeyMaterial()
      {
         // && binds tighter than ||, so this is true when d and the coefficient are both
         // non-empty, or when x is non-empty; e.g. d of 128 bytes, an empty coefficient and an
         // empty x give false.
         bool flag = this.GetDLength() > 0 && this.Process() > 0 || this.GetSignatureLength() > 0;
         return flag;
      }

      /// <summary>
      /// Merges the public parameters with the private values and decrypts first with passphrase
      /// when none are loaded; an unknown public-key algorithm throws 109.
      /// </summary>
      public object GetKeyParameters(string passphrase)
      {
         object parameters = this.GetPublicKeyParameters();
         bool flag = !this.HasKeyMaterial();
         if (flag)
         {
            this.Decrypt(passphrase);
         }
         this.CheckVersion(this.GetCritical());
         int algorithm = base.GetAlgorithm();
         object result;
         switch (algorithm)
         {
            default:
            {
               ByteBuffer2 message = new ByteBuffer2();
               message.i("Unsupport public-key algorithms: ");
               message.O(CryptoHelper.qE(base.GetAlgorithm()));
               throw new PgpException(109, message.Q());
            }
            case 1:
            case 2:
            case 3:
            {
               // Only D, P and Q are set on the RSA struct; the coefficient is not copied.
               RSAParameters rsaParameters = (RSAParameters)parameters;
               rsaParameters.D = this.GetDValue();
               rsaParameters.P = base.GetPrimeP();
               rsaParameters.Q = this.GetSubgroupQ();
               result = rsaParameters;
               break;
            }
            case 16:
            {
               ElGamalParameters elGamalParameters = (ElGamalParameters)parameters;
               elGamalParameters.PrivateKey = this.GetDnTag();
               result = elGamalParameters;
               break;
            }
            case 17:
            {
               DSAParameters dsaParameters = (DSAParameters)parameters;
               dsaParameters.X = this.GetDnTag();
               result = dsaParameters;
               break;
            }
         }
         return result;
      }

      /// <summary>
      /// Stores the private values from an RSAParameters, DSAParameters or ElGamalParameters after
      /// the base class takes the public part, then records the id 1, 17 or 16 that this class's
      /// switches test; other types throw 109.
      /// </summary>
      public override void SetPublicKeyParameters(object parameters)
      {
         base.SetPublicKeyParameters(parameters);
         bool flag = parameters is RSAParameters;
         if (flag)
         {
            RSAParameters rsaParameters = (RSAParameters)parameters;
            this.SetDValue(rsaParameters.D, rsaParameters.D.Length);
            this.SetPrimeP(rsaParameters.P, rsaParameters.P.Length);
            this.SetSubgroupQ(rsaParameters.Q, rsaParameters.Q.Length);
            ByteBuffer2 coefficientBuffer = new ByteBuffer2();
            // The coefficient is not read from the struct: it is computed from P and Q with
            // BigNumber2.u and converted with CryptoHelper.l.
            coefficientBuffer.u(CryptoHelper.l(new BigNumber2(1, base.GetPrimeP()).u(new BigNumber2(1, this.GetSubgroupQ()))));
            this.SetSubkeyData(coefficientBuffer.j(), coefficientBuffer.S());
            this.SetAlgorithm(1);
         }
         else
         {
            flag = (parameters is DSAParameters);
            if (flag)
            {
               DSAParameters dsaParameters = (DSAParameters)parameters;
               this.SetSignatureData(dsaParameters.X, dsaParameters.X.Length);
               this.SetAlgorithm(17);
            }
            else
            {
               flag = (parameters is ElGamalParameters);
               if (flag)
               {
                  ElGamalParameters elGamalParameters = (ElGamalParameters)parameters;
                  this.SetSignatureData(elGamalParameters.PrivateKey, elGamalParameters.PrivateKey.Length);
                  this.SetAlgorithm(16);
               }
               else
               {
                  ByteBuffer2 message = new ByteBuffer2();
                  message.i("Unsupport public-key algorithms: ");
                  // The message shows base.GetAlgorithm as it was before this call, because no id
                  // is set for an unrecognised type.
                  message.O(CryptoHelper.qE(base.GetAlgorithm()));
                  throw new PgpException(109, message.Q());
               }
            }
         }
      }

      /// <summary>
      /// Rebuilds the raw secret bytes in reservedBuffer from the loaded private values; throws 508
      /// when none are loaded, and wraps any failure in the body in error 123.
      /// </summary>
      public void Encrypt(string passphrase)
      {
         this.CheckVersion(this.GetCritical());
         bool flag = !this.HasKeyMaterial();
         if (flag)
         {
            throw new PgpException(508, "Have not decrypted, should not happen!");
         }
         // A passphrase that CryptoHelper.qr flags is rejected only when usage is not 0, since
         // usage 0 stores the values without encryption.
         flag = (CryptoHelper.qr(passphrase) && this.GetPrimeP() != 0);
         if (flag)
         {
            throw new PgpException(122, CryptoHelper.qW(122));
         }
         // Version 3 uses its own layout in which each value is encrypted separately.
         flag = (this.GetCritical() == 3);
         if (flag)
         {
            this.EncryptVersion3(passphrase);
         }
         else
         {
            ByteBuffer2 plain = new ByteBuffer2();
            try
            {
               int algorithm = base.GetAlgorithm();
               switch (algorithm)
               {
                  default:
                  {
                     ByteBuffer2 message = new ByteBuffer2();
                     message.i("Unsupport public-key algorithms: ");
                     message.O(CryptoHelper.qE(base.GetAlgorithm()));
                     throw new PgpException(109, message.Q());
                  }
                  case 1:
                  case 2:
                  case 3:
                     // Values go in d, p, q, coefficient order, the order in which Decrypt hands
                     // buffers to reader.WriteMpi.
                     Packet.WriteMpiBytes(plain, this.GetDValue(), this.GetDLength());
                     Packet.WriteMpiBytes(plain, base.GetPrimeP(), this.GetPrimePLength());
                     Packet.WriteMpiBytes(plain, this.GetSubgroupQ(), this.GetSubgroupQLength());
                     Packet.WriteMpiBytes(plain, this.GetSubkeyBytes(), this.Process());
                     break;
                  case 16:
                  case 17:
                     Packet.WriteMpiBytes(plain, this.GetDnTag(), this.GetSignatureLength());
                     break;
               }
               // The check value is appended before encryption, so Decrypt finds it at the end of
               // the decrypted text: a 20-byte hash for usage 254, otherwise the 2-byte Dc
               // checksum.
               flag = (this.GetPrimeP() == 254);
               if (flag)
               {
                  HashAlgorithm hash = CryptoHelper.V(2) as HashAlgorithm;
                  CryptoHelper.Do(hash, plain.j(), plain.S());
                  CryptoHelper.N(hash, plain);
               }
               else
               {
                  CryptoHelper.Dc(plain.j(), plain.S(), plain);
               }
               flag = (this.GetPrimeP() != 0);
               if (flag)
               {
                  SymmetricAlgorithm cipher = CryptoHelper.S(this.GetAlgorithm()) as SymmetricAlgorithm;
                  ByteBuffer2 key = new ByteBuffer2();
                  // Usages 254 and 255 derive the key through the S2K specifier, using
                  // CryptoHelper.qt for the cipher; any other non-zero usage hashes the passphrase
                  // bytes with CryptoHelper.V(1).
                  flag = (this.GetPrimeP() == 254 || this.GetPrimeP() == 255);
                  if (flag)
                  {
                     this.GetTag2().DeriveKey(key, passphrase, CryptoHelper.qt(this.GetAlgorithm()));
                  }
                  else
                  {
                     ByteBuffer2 passphraseBytes = new ByteBuffer2();
                     CryptoHelper.j(passphraseBytes, passphrase);
                     HashAlgorithm keyHash = CryptoHelper.V(1) as HashAlgorithm;
                     CryptoHelper.Do(keyHash, passphraseBytes.j(), passphraseBytes.S());
                     CryptoHelper.N(keyHash, key);
                  }
                  CryptoHelper.P(cipher, CipherMode.CFB);
                  CryptoHelper.K(cipher, PaddingMode.None);
                  ByteBuffer2 iv = new ByteBuffer2();
                  // The IV is O(cipher)/8 bytes, e.g. 16 when O returns 128, and is placed before
                  // the ciphertext because Decrypt reads it from there.
                  CryptoHelper.a(iv, CryptoHelper.O(cipher) / 8);
                  ICryptoTransform encryptor = (ICryptoTransform)CryptoTransformFactory.a<SymmetricAlgorithm>(cipher, key.j(), iv.j(), 861, 856);
                  ByteBuffer2 encrypted = new ByteBuffer2();
                  encrypted.u(encryptor.TransformFinalBlock(plain.j(), 0, plain.S()));
                  // plain is cleared and refilled with the IV followed by the ciphertext, so the
                  // same buffer feeds reservedBuffer below whether or not encryption ran.
                  plain.K();
                  plain.f(iv.j(), iv.S());
                  plain.f(encrypted.j(), encrypted.S());
               }
               base.reservedBuffer.X(plain.j(), plain.S());
               base.Start();
            }
            catch (Exception ex)
            {
               throw new PgpException(ex, 123, CryptoHelper.qW(123));
            }
         }
      }

      /// <summary>
      /// Turns reservedBuffer into the separate value buffers; empty data throws 508, and any
      /// failure in the body, including a failed check, becomes error 122.
      /// </summary>
      public void Decrypt(string passphrase)
      {
         this.CheckVersion(this.GetCritical());
         bool flag = base.reservedBuffer.S() <= 0;
         if (flag)
         {
            throw new PgpException(508, "No secret key data, should not happen!");
         }
         flag = (CryptoHelper.qr(passphrase) && this.GetPrimeP() != 0);
         if (flag)
         {
            throw new PgpException(122, CryptoHelper.qW(122));
         }
         flag = (this.GetCritical() == 3);
         if (flag)
         {
            this.DecryptVersion3(passphrase);
         }
         else
         {
            ByteBuffer2 checksum = new ByteBuffer2();
            ByteBuffer2 plain = new ByteBuffer2();
            try
            {
               // Usage 0: the last 2 bytes are the checksum and everything before them is the
               // unencrypted value data.
               flag = (this.GetPrimeP() == 0);
               if (flag)
               {
                  plain.X(base.reservedBuffer.j(), base.reservedBuffer.S() - 2);
                  checksum.X(base.reservedBuffer.jM(base.reservedBuffer.S() - 2), 2);
               }
               else
               {
                  SymmetricAlgorithm cipher = CryptoHelper.S(this.GetAlgorithm()) as SymmetricAlgorithm;
                  ByteBuffer2 key = new ByteBuffer2();
                  flag = (this.GetPrimeP() == 254 || this.GetPrimeP() == 255);
                  if (flag)
                  {
                     this.GetTag2().DeriveKey(key, passphrase, CryptoHelper.qt(this.GetAlgorithm()));
                  }
                  else
                  {
                     ByteBuffer2 passphraseBytes = new ByteBuffer2();
                     CryptoHelper.j(passphraseBytes, passphrase);
                     HashAlgorithm keyHash = CryptoHelper.V(1) as HashAlgorithm;
                     CryptoHelper.Do(keyHash, passphraseBytes.j(), passphraseBytes.S());
                     CryptoHelper.N(keyHash, key);
                  }
                  CryptoHelper.P(cipher, CipherMode.CFB);
                  CryptoHelper.K(cipher, PaddingMode.None);
                  // The first O(cipher)/8 bytes are the IV and the rest is ciphertext; e.g. with a
                  // 16-byte IV and 100 raw bytes, 84 bytes are decrypted.
                  ICryptoTransform decryptor = (ICryptoTransform)MemoryBufferStream.CreateDecryptorTransform<SymmetricAlgorithm>(cipher, key.j(), TextCodec3.CopySegment(base.reservedBuffer.j(), 0, CryptoHelper.O(cipher) / 8), 406, 475);
                  plain.u(decryptor.TransformFinalBlock(base.reservedBuffer.j(), CryptoHelper.O(cipher) / 8, base.reservedBuffer.S() - CryptoHelper.O(cipher) / 8));
                  // Usage 254 ends the plaintext with a 20-byte hash and other usages with 2
                  // bytes; e.g. 84 decrypted bytes with usage 254 leave 64 bytes of values once jE
                  // trims the tail.
                  checksum.X(plain.jM(plain.S() - ((this.GetPrimeP() == 254) ? 20 : 2)), (this.GetPrimeP() == 254) ? 20 : 2);
                  plain.jE(plain.S() - checksum.S());
               }
               // The check length chooses the method: 2 bytes are compared with Dc's output, and
               // 20 bytes with the CryptoHelper.V(2) hash; a mismatch throws 122, the same code as
               // a rejected passphrase.
               flag = (checksum.S() == 2);
               if (flag)
               {
                  ByteBuffer2 expected = new ByteBuffer2();
                  CryptoHelper.Dc(plain.j(), plain.S(), expected);
                  flag = !checksum.u(expected.j(), expected.S());
                  if (flag)
                  {
                     throw new PgpException(122, CryptoHelper.qW(122));
                  }
               }
               else
               {
                  HashAlgorithm hash = CryptoHelper.V(2) as HashAlgorithm;
                  CryptoHelper.Do(hash, plain.j(), plain.S());
                  ByteBuffer2 expected = new ByteBuffer2();
                  CryptoHelper.N(hash, expected);
                  flag = !expected.u(checksum.j(), checksum.S());
                  if (flag)
                  {
                     throw new PgpException(122, CryptoHelper.qW(122));
                  }
               }
               Packet reader = new Packet();
               reader.Append(plain.j(), plain.S());
               int algorithm = base.GetAlgorithm();
               switch (algorithm)
               {
                  default:
                  {
                     ByteBuffer2 message = new ByteBuffer2();
                     message.i("Unsupport public-key algorithms: ");
                     message.O(CryptoHelper.qE(base.GetAlgorithm()));
                     throw new PgpException(109, message.Q());
                  }
                  case 1:
                  case 2:
                  case 3:
                     // Target buffers are cleared before reader.WriteMpi fills them, in the same
                     // d, p, q, coefficient order that Encrypt writes.
                     this.state.Cipher.K();
                     base.primeP.K();
                     this.subgroupQ.K();
                     this.coefficient.K();
                     reader.WriteMpi(this.state.Cipher);
                     reader.WriteMpi(base.primeP);
                     reader.WriteMpi(this.subgroupQ);
                     reader.WriteMpi(this.coefficient);
                     break;
                  case 16:
                  case 17:
                     this.trailingBuffer.K();
                     reader.WriteMpi(this.trailingBuffer);
                     break;
               }
            }
            catch (Exception ex)
            {
               throw new PgpException(ex, 122, CryptoHelper.qW(122));
            }
         }
      }

      /// <summary>
      /// Version 3 layout: the IV, then four values each with its own header and separately
      /// encrypted body, then a 2-byte checksum; only public-key algorithm 1 is accepted.
      /// </summary>
      private void DecryptVersion3(string passphrase)
      {
         bool flag = base.GetAlgorithm() != 1;
         if (flag)
         {
            throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
         }
         try
         {
            SymmetricAlgorithm cipher = CryptoHelper.S(this.GetAlgorithm()) as SymmetricAlgorithm;
            ByteBuffer2 iv = new ByteBuffer2();
            ByteBuffer2 body = new ByteBuffer2();
            ByteBuffer2 checksum = new ByteBuffer2();
            // Splits reservedBuffer into the IV (O(cipher)/8 bytes), the body and the final 2
            // checksum bytes; e.g. 310 raw bytes with an 8-byte IV give 8 + 300 + 2.
            iv.X(base.reservedBuffer.j(), CryptoHelper.O(cipher) / 8);
            body.X(base.reservedBuffer.jM(iv.S()), base.reservedBuffer.S() - iv.S() - 2);
            checksum.X(base.reservedBuffer.jM(iv.S() + body.S()), 2);
            Packet reader = new Packet();
            reader.Append(body.j(), body.S());
            ByteBuffer2 dValue = new ByteBuffer2();
            ByteBuffer2 primeValue = new ByteBuffer2();
            ByteBuffer2 qValue = new ByteBuffer2();
            ByteBuffer2 uValue = new ByteBuffer2();
            ByteBuffer2 decrypted = new ByteBuffer2();
            reader.WriteMpiValue(dValue, false);
            reader.WriteMpiValue(primeValue, false);
            reader.WriteMpiValue(qValue, false);
            reader.WriteMpiValue(uValue, false);
            ByteBuffer2 key = new ByteBuffer2();
            ByteBuffer2 passphraseBytes = new ByteBuffer2();
            CryptoHelper.j(passphraseBytes, passphrase);
            // The key here always comes from the CryptoHelper.V(1) passphrase hash, never from the
            // S2K specifier.
            HashAlgorithm hash = CryptoHelper.V(1) as HashAlgorithm;
            CryptoHelper.Do(hash, passphraseBytes.j(), passphraseBytes.S());
            CryptoHelper.N(hash, key);
            CryptoHelper.P(cipher, CipherMode.CFB);
            CryptoHelper.K(cipher, PaddingMode.None);
            CryptoHelper.DI(cipher, key.j(), key.S());
            CryptoHelper.DF(cipher, iv.j(), iv.S());
            ICryptoTransform decryptor = (ICryptoTransform)XmlNamespaceScope.CreateDecryptorFor<SymmetricAlgorithm>(cipher, 888, 768);
            decrypted.K();
            decrypted.u(decryptor.TransformFinalBlock(dValue.j(), 0, dValue.S()));
            // Before d is replaced by its plaintext, the last IV-sized block of its ciphertext
            // becomes the IV for p, matching the chaining in EncryptVersion3; swapping these two
            // steps would chain from plaintext instead. q and u follow the same pattern.
            CryptoHelper.DF(cipher, dValue.jM(dValue.S() - iv.S()), iv.S());
            dValue.jX(decrypted);
            decryptor = (ICryptoTransform)XmlNamespaceScope.CreateDecryptorFor<SymmetricAlgorithm>(cipher, 454, 446);
            decrypted.K();
            decrypted.u(decryptor.TransformFinalBlock(primeValue.j(), 0, primeValue.S()));
            CryptoHelper.DF(cipher, primeValue.jM(primeValue.S() - iv.S()), iv.S());
            primeValue.jX(decrypted);
            decryptor = (ICryptoTransform)XmlNamespaceScope.CreateDecryptorFor<SymmetricAlgorithm>(cipher, 649, 753);
            decrypted.K();
            decrypted.u(decryptor.TransformFinalBlock(qValue.j(), 0, qValue.S()));
            CryptoHelper.DF(cipher, qValue.jM(qValue.S() - iv.S()), iv.S());
            qValue.jX(decrypted);
            decryptor = (ICryptoTransform)XmlNamespaceScope.CreateDecryptorFor<SymmetricAlgorithm>(cipher, 618, 530);
            decrypted.K();
            decrypted.u(decryptor.TransformFinalBlock(uValue.j(), 0, uValue.S()));
            uValue.jX(decrypted);
            // The checksum is compared against the decrypted values rewritten with WriteMpiBytes,
            // which is what EncryptVersion3 computes over plain.
            body.K();
            Packet.WriteMpiBytes(body, dValue.j(), dValue.S());
            Packet.WriteMpiBytes(body, primeValue.j(), primeValue.S());
            Packet.WriteMpiBytes(body, qValue.j(), qValue.S());
            Packet.WriteMpiBytes(body, uValue.j(), uValue.S());
            ByteBuffer2 expected = new ByteBuffer2();
            CryptoHelper.Dc(body.j(), body.S(), expected);
            bool flag2 = !checksum.u(expected.j(), expected.S());
            if (flag2)
            {
               // On a mismatch, decryption still goes on when d's length is not a multiple of 8
               // and IsRsaKeyValid accepts d; p, q and u are then cleared and only d is kept.
               // Otherwise 122 is thrown.
               flag2 = (dValue.S() % 8 == 0 || !this.IsRsaKeyValid(dValue.j()));
               if (!flag2)
               {
                  primeValue.K();
                  qValue.K();
                  uValue.K();
               }
               else
               {
                  throw new PgpException(122, CryptoHelper.qW(122));
               }
            }
            // Results are copied into the packet's buffers only after all checks pass, so a thrown
            // error leaves the earlier values in place.
            base.primeP.jX(primeValue);
            this.subgroupQ.jX(qValue);
            this.coefficient.jX(uValue);
            this.state.Cipher.jX(dValue);
         }
         catch (Exception ex)
         {
            throw new PgpException(ex, 122, CryptoHelper.qW(122));
         }
      }

      /// <summary>
      /// Imports d with the exponent from Reset and the modulus from MarkIdle, encrypts a fixed
      /// sample and decrypts it, and returns true only if the round trip gives back the sample;
      /// CryptographicException yields false, and other exceptions propagate.
      /// </summary>
      private bool IsRsaKeyValid(byte[] dValue)
      {
         bool result;
         try
         {
            RSA rsa = (RSA)CryptoBridge.CreateAsymmetricAlgorithm("RSA");
            RSAParameters parameters = default(RSAParameters);
            parameters.D = dValue;
            parameters.Exponent = this.Reset();
            parameters.Modulus = this.MarkIdle();
            BufferedStreamWriter.ImportKey<RSA>(rsa, parameters, 55, '\u0001');
            ByteBuffer2 sample = new ByteBuffer2();
            sample.i("Hello Kitty");
            object encrypted;
            object decrypted;
            bool flag = rsa is RSACryptoServiceProvider;
            if (flag)
            {
               encrypted = WebSocketConnection.I<RSACryptoServiceProvider>((RSACryptoServiceProvider)rsa, sample.j(), false, 'ǿ', 469);
               decrypted = WebSocketConnection.I<RSACryptoServiceProvider>((RSACryptoServiceProvider)rsa, (byte[])encrypted, false, 'β', 921);
            }
            else
            {
               encrypted = FtpSession.DecryptRsaValue<RSA>(rsa, sample.j(), 106, 21);
               decrypted = FtpSession.DecryptRsaValue<RSA>(rsa, encrypted as byte[], 249, 135);
            }
            result = sample.jk((byte[])decrypted);
         }
         catch (CryptographicException)
         {
            result = false;
         }
         return result;
      }

      /// <summary>
      /// Writes the version 3 layout that DecryptVersion3 reads, using the passphrase hash as key
      /// and an IV filled by CryptoHelper.a.
      /// </summary>
      private void EncryptVersion3(string passphrase)
      {
         bool flag = base.GetAlgorithm() != 1;
         if (flag)
         {
            throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
         }
         // Setting usage to the symmetric algorithm id makes WriteBody emit one algorithm byte,
         // which OnFinish copies back into both Start and Size, so a reparse finds the same
         // algorithm.
         this.SetS2kUsage(this.GetAlgorithm());
         try
         {
            ByteBuffer2 key = new ByteBuffer2();
            ByteBuffer2 passphraseBytes = new ByteBuffer2();
            CryptoHelper.j(passphraseBytes, passphrase);
            HashAlgorithm hash = CryptoHelper.V(1) as HashAlgorithm;
            CryptoHelper.Do(hash, passphraseBytes.j(), passphraseBytes.S());
            CryptoHelper.N(hash, key);
            ByteBuffer2 iv = new ByteBuffer2();
            SymmetricAlgorithm cipher = CryptoHelper.S(this.GetAlgorithm()) as SymmetricAlgorithm;
            CryptoHelper.a(iv, CryptoHelper.O(cipher) / 8);
            CryptoHelper.P(cipher, CipherMode.CFB);
            CryptoHelper.K(cipher, PaddingMode.None);
            CryptoHelper.DI(cipher, key.j(), key.S());
            CryptoHelper.DF(cipher, iv.j(), iv.S());
            ByteBuffer2 encryptedD = new ByteBuffer2();
            ICryptoTransform encryptor = (ICryptoTransform)ArchiveSession.CreateCryptoTransform<SymmetricAlgorithm>(cipher, 1010, 956);
            encryptedD.u(encryptor.TransformFinalBlock(this.GetDValue(), 0, this.GetDLength()));
            // The last IV-sized block of each ciphertext becomes the IV for the next value; u is
            // last, so no IV is taken from it.
            CryptoHelper.DF(cipher, encryptedD.jM(encryptedD.S() - iv.S()), iv.S());
            ByteBuffer2 encryptedP = new ByteBuffer2();
            encryptor = (ICryptoTransform)ArchiveSession.CreateCryptoTransform<SymmetricAlgorithm>(cipher, 689, 767);
            encryptedP.u(encryptor.TransformFinalBlock(base.GetPrimeP(), 0, this.GetPrimePLength()));
            CryptoHelper.DF(cipher, encryptedP.jM(encryptedP.S() - iv.S()), iv.S());
            ByteBuffer2 encryptedQ = new ByteBuffer2();
            encryptor = (ICryptoTransform)ArchiveSession.CreateCryptoTransform<SymmetricAlgorithm>(cipher, 629, 571);
            encryptedQ.u(encryptor.TransformFinalBlock(this.GetSubgroupQ(), 0, this.GetSubgroupQLength()));
            CryptoHelper.DF(cipher, encryptedQ.jM(encryptedQ.S() - iv.S()), iv.S());
            ByteBuffer2 encryptedU = new ByteBuffer2();
            encryptor = (ICryptoTransform)ArchiveSession.CreateCryptoTransform<SymmetricAlgorithm>(cipher, 351, 273);
            encryptedU.u(encryptor.TransformFinalBlock(this.GetSubkeyBytes(), 0, this.Process()));
            // reservedBuffer is rebuilt as the IV, then for each value its WriteMpiBitCount header
            // followed by its ciphertext; the headers are written unencrypted.
            base.reservedBuffer.K();
            base.reservedBuffer.f(iv.j(), iv.S());
            Packet.WriteMpiBitCount(base.reservedBuffer, this.GetDValue(), this.GetDLength());
            base.reservedBuffer.f(encryptedD.j(), encryptedD.S());
            Packet.WriteMpiBitCount(base.reservedBuffer, base.GetPrimeP(), this.GetPrimePLength());
            base.reservedBuffer.f(encryptedP.j(), encryptedP.S());
            Packet.WriteMpiBitCount(base.reservedBuffer, this.GetSubgroupQ(), this.GetSubgroupQLength());
            base.reservedBuffer.f(encryptedQ.j(), encryptedQ.S());
            Packet.WriteMpiBitCount(base.reservedBuffer, this.GetSubkeyBytes(), this.Process());
            base.reservedBuffer.f(encryptedU.j(), encryptedU.S());
            ByteBuffer2 plain = new ByteBuffer2();
            Packet.WriteMpiBytes(plain, this.GetDValue(), this.GetDLength());
            Packet.WriteMpiBytes(plain, base.GetPrimeP(), this.GetPrimePLength());
            Packet.WriteMpiBytes(plain, this.GetSubgroupQ(), this.GetSubgroupQLength());
            Packet.WriteMpiBytes(plain, this.GetSubkeyBytes(), this.Process());
            // The 2-byte checksum covers the unencrypted values with their headers and is appended
            // last, where DecryptVersion3 expects it.
            CryptoHelper.Dc(plain.j(), plain.S(), base.reservedBuffer);
            base.Start();
         }
         catch (Exception ex)
         {
            throw new PgpException(ex, 123, CryptoHelper.qW(123));
         }
      }

      /// <summary>
      /// Accepts only versions 3 and 4; anything else throws 108 with the version in the message.
      /// </summary>
      private void CheckVersion(int version)
      {
         bool flag = version != 3 && version != 4;
         if (flag)
         {
            ByteBuffer2 message = new ByteBuffer2();
            message.i("Do not support version ");
            message.S(version);
            message.O(" secret key or secret-subkey packet");
            throw new PgpException(108, message.Q());
         }
      }

      /// <summary>
      /// Writes the public body, then the usage-dependent fields, then the raw secret bytes; throws
      /// 113 when reservedBuffer is empty, so a newly built packet needs Encrypt first.
      /// </summary>
      protected internal override void WriteBody(ByteBuffer2 output)
      {
         base.WriteBody(output);
         // Records where the secret fields begin, which GetHeaderLength returns.
         this.reservedCount = output.S();
         bool flag = this.state.Start == 0;
         if (flag)
         {
            Packet.WriteNumber(output, this.state.Start, 1);
         }
         else
         {
            flag = (this.state.Start == 254 || this.state.Start == 255);
            if (flag)
            {
               Packet.WriteNumber(output, this.state.Start, 1);
               Packet.WriteNumber(output, this.state.Size, 1);
               Packet.EmitSubpacket(output, this.state.Hash);
            }
            else
            {
               // Other usages write only state.Size; OnFinish reads that byte into Start and
               // copies it to Size.
               Packet.WriteNumber(output, this.state.Size, 1);
            }
         }
         flag = (base.reservedBuffer.S() <= 0);
         if (flag)
         {
            throw new PgpException(113, CryptoHelper.qW(113));
         }
         output.f(base.reservedBuffer.j(), base.reservedBuffer.S());
      }

      /// <summary>
      /// Mirrors WriteBody: after the public fields it reads the usage byte and, depending on it,
      /// the algorithm id and S2K specifier, then copies the rest into reservedBuffer.
      /// </summary>
      protected internal override void OnFinish()
      {
         base.OnFinish();
         this.reservedCount = this.GetOffset();
         this.state.Start = this.ReadNumber(1);
         bool flag = this.state.Start == 0;
         if (flag)
         {
            // Usage 0 means no encryption, so the algorithm id is set to 0.
            this.state.Size = 0;
         }
         else
         {
            flag = (this.state.Start == 254 || this.state.Start == 255);
            if (flag)
            {
               this.state.Size = this.ReadNumber(1);
               this.WriteSubpacket(this.state.Hash);
            }
            else
            {
               // Any other usage byte is itself the symmetric algorithm id.
               this.state.Size = this.state.Start;
            }
         }
         // reservedBuffer is cleared first and then filled by CopyTo.
         base.reservedBuffer.K();
         this.CopyTo(base.reservedBuffer, -1);
      }

      /// <summary>
      /// Adds the secret-key fields to Output after base.ToString and returns Output's text; the
      /// return value of base.ToString is not used.
      /// </summary>
      public override string ToString()
      {
         base.ToString();
         this.Output.O("\r\n\tS2K Usage: ");
         this.Output.S(this.GetPrimeP());
         this.Output.O("\r\n\tSecret-Key Encryption: ");
         bool flag = this.GetPrimeP() == 0;
         if (flag)
         {
            this.Output.O("Unencrypted");
         }
         else
         {
            flag = (this.GetPrimeP() == 254 || this.GetPrimeP() == 255);
            if (flag)
            {
               this.Output.O("\r\n\t\tSymmetric Alg: ");
               this.Output.O(CryptoHelper.qA(this.GetAlgorithm()));
               this.Output.O("\r\n\t\tS2K: ");
               this.Output.O(PrimaryChannel.ConvertToString<object>(this.state.Hash, 94, '\u0015'));
            }
            else
            {
               this.Output.O("\r\n\t\tSymmetric Alg: ");
               this.Output.O(CryptoHelper.qA(this.GetAlgorithm()));
            }
         }
         // With neither d nor x loaded, only the encrypted byte count is shown; otherwise the
         // loaded values are printed for the public-key algorithm.
         flag = (this.GetDLength() <= 0 && this.GetSignatureLength() <= 0);
         if (flag)
         {
            this.Output.O("\r\n\t[Encrypted Data] len: ");
            this.Output.S(base.reservedBuffer.S());
         }
         else
         {
            int algorithm = base.GetAlgorithm();
            switch (algorithm)
            {
               default:
                  this.Output.O("\r\n\tUnsupported public-key algorithm!!!");
                  break;
               case 1:
               case 2:
               case 3:
                  this.Output.O("\r\n\td: ");
                  CryptoHelper.Dk(this.GetDValue(), this.GetDLength(), this.Output);
                  this.Output.O("\r\n\tp: ");
                  CryptoHelper.Dk(base.GetPrimeP(), this.GetPrimePLength(), this.Output);
                  this.Output.O("\r\n\tq: ");
                  CryptoHelper.Dk(this.GetSubgroupQ(), this.GetSubgroupQLength(), this.Output);
                  this.Output.O("\r\n\tu: ");
                  CryptoHelper.Dk(this.GetSubkeyBytes(), this.Process(), this.Output);
                  break;
               case 16:
               case 17:
                  this.Output.O("\r\n\tx: ");
                  CryptoHelper.Dk(this.GetDnTag(), this.GetSignatureLength(), this.Output);
                  break;
            }
         }
         object result = this.Output.Q();
         return result as string;
      }
   }
}
