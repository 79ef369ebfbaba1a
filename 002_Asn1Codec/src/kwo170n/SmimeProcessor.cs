/*
 * Builds and unpacks S/MIME messages for an owning component. Encrypt, Sign and SignAndEncrypt
 * turn an input stream into pkcs7-mime or multipart/signed output, and Decrypt, Verify and
 * DecryptAndVerify run the reverse path. Every operation reads its whole input into memory with
 * ReadAll, prepends or splits MIME header text, and hands the bytes to routines on ECk. Settings
 * and certificates are read from the owning FdT object, and results go back to it through fz, fE
 * and jgt. The combined operations chain the single ones through in-memory streams, temporarily
 * changing the component's jge setting.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace kwo170n
{
    internal sealed class SmimeProcessor
    {
      /// <summary>
      /// Backing delegate that Verify reads directly, placing it in the verify parameters when a
      /// signer store is present.
      /// </summary>
      private ECk.LZ callback;
      private event ECk.LZ Callback
      {
        // Lock-free add: if another thread replaced callback between the read and the
        // CompareExchange, the loop re-reads and retries, so concurrent subscriptions are not
        // lost.
        add
        {
          ECk.LZ current;
          ECk.LZ previous = this.callback;
          do
          {
            current = previous;
            previous = Interlocked.CompareExchange<ECk.LZ>(ref this.callback, (ECk.LZ)Delegate.Combine(current, value), previous);
          }
          while (previous != current);
        }
        // Same retry loop as add, built on Delegate.Remove.
        remove
        {
          ECk.LZ current;
          ECk.LZ previous = this.callback;
          do
          {
            current = previous;
            previous = Interlocked.CompareExchange<ECk.LZ>(ref this.callback, (ECk.LZ)Delegate.Remove(current, value), previous);
          }
          while (previous != current);
        }
      }
      private FdT component;
      public SmimeProcessor(FdT owner)
      {
        this.component = null;
        this.component = owner;
      }
      protected internal void Begin()
      {
      }
      /// <summary>
      /// Drains the stream in 64 KiB chunks until jR returns zero or less and returns everything as
      /// one array. An IOException is rethrown wrapped in CodedException.
      /// </summary>
      public static byte[] ReadAll(StreamWrapperBase input)
      {
        ByteArrayBuilder buffer = new ByteArrayBuilder();
        int count;
        byte[] chunk = new byte[65536];
        try
        {
          while ((count = input.jR(chunk)) > 0)
          {
            buffer.B(chunk, 0, count);
          }
        }
        catch (IOException ex)
        {
          throw new CodedException(ex);
        }
        return buffer.D();
      }
      protected internal void End()
      {
      }
      /// <summary>
      /// The plaintext placed in the envelope is the header block, then ComponentCore.U, then the
      /// body. The caller's headers are cloned, so adding the defaults never changes the caller's
      /// list.
      /// </summary>
      public void Encrypt(StreamWrapperBase input, StreamWrapperBase output, ObjectVector headers, ObjectVector outputHeaders)
      {
        // Fails with 199 before any input is read if the first recipient entry has no certificate
        // bytes.
        this.RequireEncryptionCertificate();
        ObjectVector contentHeaders = headers.Clone() as ObjectVector;
        bool noHeaders = contentHeaders.v() == 0;
        // With no headers at all, the content is labelled as Latin-1 plain text with 8bit transfer
        // encoding.
        if (noHeaders)
        {
          contentHeaders.Add(new RLj("Content-Type", "text/plain; charset=\"iso-8859-1\""));
          contentHeaders.Add(new RLj("Content-Transfer-Encoding", "8bit"));
        }
        byte[] content = new ByteArrayBuilder().m(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(this.component.fu(contentHeaders))).m(ComponentCore.U).m(SmimeProcessor.ReadAll(input)).D();
        byte[] encrypted = this.EncryptContent(content);
        // fz receives the plaintext, not the encrypted bytes.
        this.component.fz(content);
        this.component.jgt = this.component.fu(contentHeaders);
        // outputHeaders is emptied and refilled, discarding whatever the caller put there. The
        // base64 transfer-encoding header is added only when jgb is set, and the same flag chooses
        // TextByteUtil.v output below.
        outputHeaders.Clear();
        outputHeaders.Add(new RLj("Mime-Version", "1.0"));
        outputHeaders.Add(new RLj("Content-Type", "application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\""));
        bool base64Header = this.component.jgb;
        if (base64Header)
        {
          outputHeaders.Add(new RLj("Content-Transfer-Encoding", "base64"));
        }
        outputHeaders.Add(new RLj("Content-Disposition", "attachment; filename=\"smime.p7m\""));
        bool base64Output = this.component.jgb;
        if (base64Output)
        {
          output.jY(TextByteUtil.v(encrypted, 0, encrypted.Length));
        }
        else
        {
          output.jY(encrypted);
        }
      }
      /// <summary>
      /// Reuses the component's jgz message, clearing its parts and adding two empty ones. Part 0
      /// carries the content headers and body; part 1 carries the signature in the detached layout.
      /// </summary>
      public void Sign(StreamWrapperBase input, StreamWrapperBase output, ObjectVector headers, ObjectVector outputHeaders)
      {
        // Throws 222 when the signing certificate handle from jha is zero.
        this.RequireSigningCertificate();
        RdS message = this.component.jgz;
        (message as RpB).QM(5);
        (message as RpB).K("");
        (message as RpB).uQ().Clear();
        ((message as RpB).uQ() as IList).Add(new RLk());
        ((message as RpB).uQ() as IList).Add(new RLk());
        ObjectVector contentHeaders = headers.Clone() as ObjectVector;
        bool noHeaders = contentHeaders.v() == 0;
        // Empty headers give part 0 a text/plain Latin-1 type with Q(0); otherwise part 0 gets
        // Q(3) and the component's ty() text.
        if (noHeaders)
        {
          (message as RpB).pL(0).Q(0);
          (message as RpB).pL(0).jU("text/plain");
          (message as RpB).pL(0).E("charset=\"iso-8859-1\"");
        }
        else
        {
          (message as RpB).pL(0).Q(3);
          (message as RpB).pL(0).O(this.component.ty());
        }
        this.component.jgt = (message as RpB).pL(0).i();
        // jge selects the detached multipart/signed layout; otherwise the header text and body are
        // signed together as one opaque block.
        bool detached = this.component.jge;
        byte[] signedContent;
        if (detached)
        {
          (message as RpB).QF("boundary");
          string micalg = "";
          // The micalg parameter follows component.F: the SHA-256 OID, for example, gives ";
          // micalg=sha-256". Any OID other than the six listed here leaves it empty, so the
          // Content-Type carries no micalg.
          bool isSha1 = string.Equals(this.component.F, "1.3.14.3.2.26");
          if (isSha1)
          {
            micalg = "; micalg=sha1";
          }
          else
          {
            bool isMd5 = string.Equals(this.component.F, "1.2.840.113549.2.5");
            if (isMd5)
            {
              micalg = "; micalg=md5";
            }
            else
            {
              bool isSha256 = string.Equals(this.component.F, "2.16.840.1.101.3.4.2.1");
              if (isSha256)
              {
                micalg = "; micalg=sha-256";
              }
              else
              {
                bool isSha384 = string.Equals(this.component.F, "2.16.840.1.101.3.4.2.2");
                if (isSha384)
                {
                  micalg = "; micalg=sha-384";
                }
                else
                {
                  bool isSha512 = string.Equals(this.component.F, "2.16.840.1.101.3.4.2.3");
                  if (isSha512)
                  {
                    micalg = "; micalg=sha-512";
                  }
                  else
                  {
                    bool isSha224 = string.Equals(this.component.F, "2.16.840.1.101.3.4.2.4");
                    if (isSha224)
                    {
                      micalg = "; micalg=sha-224";
                    }
                  }
                }
              }
            }
          }
          (message as RpB).a("multipart/signed; protocol=\"application/pkcs7-signature\"" + micalg);
          (message as RpB).pL(0).ma(SmimeProcessor.ReadAll(input));
          (message as RpB).pL(1).ma(ComponentCore.gfr);
          // jgc picks Q(4) for part 1 and also decides later whether the signature is written raw
          // or through TextByteUtil.v.
          bool binarySignature = this.component.jgc;
          if (binarySignature)
          {
            (message as RpB).pL(1).Q(4);
          }
          else
          {
            (message as RpB).pL(1).Q(2);
          }
          (message as RpB).pL(1).jU("application/pkcs7-signature");
          (message as RpB).pL(1).E("name=\"smime.p7s\"");
          (message as RpB).pL(1).B("attachment; filename=\"smime.p7s\"");
          (message as RpB).QM(4);
          // The signed bytes are cut from the serialized message. start is Z's offset plus the
          // boundary length plus 2, and end is O's offset of the next boundary minus 4. For
          // example, offsets 40 and 300 with an 8-character boundary give 50 and 296, which trims
          // the line break after the opening boundary line and the CRLF and two hyphens before the
          // next one.
          ByteArrayBuilder buffer = new ByteArrayBuilder();
          buffer.J((message as RpB).ux());
          byte[] boundary = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin((message as RpB).uY());
          int start = buffer.Z(boundary) + (message as RpB).uY().Length + 2;
          int end = buffer.O(boundary, start) - 2 - 2;
          signedContent = buffer.f(start, end);
        }
        else
        {
          // Opaque layout: the signed bytes are part 0's header text, ComponentCore.U and the
          // body.
          signedContent = new ByteArrayBuilder().m(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin((message as RpB).pL(0).i())).m(ComponentCore.U).m(SmimeProcessor.ReadAll(input)).D();
        }
        // fz receives exactly the bytes that get signed.
        this.component.fz(signedContent);
        byte[] digest = null;
        // digest takes component.l only when the number in d agrees with the OID in F (1 SHA-1, 2
        // MD5, 3 SHA-224, 4 SHA-256, 5 SHA-384, 6 SHA-512). For example, d of 4 with the SHA-1 OID
        // leaves digest null.
        bool useSha1Digest = this.component.d == 1 && string.Equals(this.component.F, "1.3.14.3.2.26");
        if (useSha1Digest)
        {
          digest = this.component.l;
        }
        else
        {
          bool useMd5Digest = this.component.d == 2 && string.Equals(this.component.F, "1.2.840.113549.2.5");
          if (useMd5Digest)
          {
            digest = this.component.l;
          }
          else
          {
            bool useSha256Digest = this.component.d == 4 && string.Equals(this.component.F, "2.16.840.1.101.3.4.2.1");
            if (useSha256Digest)
            {
              digest = this.component.l;
            }
            else
            {
              bool useSha384Digest = this.component.d == 5 && string.Equals(this.component.F, "2.16.840.1.101.3.4.2.2");
              if (useSha384Digest)
              {
                digest = this.component.l;
              }
              else
              {
                bool useSha512Digest = this.component.d == 6 && string.Equals(this.component.F, "2.16.840.1.101.3.4.2.3");
                if (useSha512Digest)
                {
                  digest = this.component.l;
                }
                else
                {
                  bool useSha224Digest = this.component.d == 3 && string.Equals(this.component.F, "2.16.840.1.101.3.4.2.4");
                  if (useSha224Digest)
                  {
                    digest = this.component.l;
                  }
                }
              }
            }
          }
        }
        // jge is passed to ECk.Q as well as choosing the layout written below.
        byte[] signature = ECk.Q(signedContent, digest, this.component.jha.AP(), this.component.jgf, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(this.component.F), this.component.jge);
        bool writeDetached = this.component.jge;
        if (writeDetached)
        {
          // Detached output reuses the serialized multipart. i is given its length minus the
          // boundary length minus 8 (1000 and 20 give 972), and then the signature and the closing
          // boundary line are appended.
          ByteArrayBuilder result = new ByteArrayBuilder();
          result.J((message as RpB).ux());
          result.i((message as RpB).ux().Length - (message as RpB).uY().Length - 8);
          result.m(this.component.jgc ? signature : TextByteUtil.v(signature, 0, signature.Length));
          result.m(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("\r\n--" + (message as RpB).uY() + "--\r\n"));
          output.jY(result.D());
          this.component.fE((message as RpB).ua());
        }
        else
        {
          // Opaque output gets its own pkcs7-mime signed-data headers, replacing the caller's
          // outputHeaders, with jgb again choosing the base64 header and TextByteUtil.v output.
          outputHeaders.Clear();
          outputHeaders.Add(new RLj("Mime-Version", "1.0"));
          outputHeaders.Add(new RLj("Content-Type", "application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\""));
          bool base64Header = this.component.jgb;
          if (base64Header)
          {
            outputHeaders.Add(new RLj("Content-Transfer-Encoding", "base64"));
          }
          outputHeaders.Add(new RLj("Content-Disposition", "attachment; filename=\"smime.p7m\""));
          bool base64Output = this.component.jgb;
          if (base64Output)
          {
            output.jY(TextByteUtil.v(signature, 0, signature.Length));
          }
          else
          {
            output.jY(signature);
          }
        }
      }
      /// <summary>
      /// Signs into memory with jge forced off, so the inner layer is opaque signed-data. That
      /// result is then encrypted using the headers Sign wrote into signedHeaders.
      /// </summary>
      public void SignAndEncrypt(StreamWrapperBase input, StreamWrapperBase output, ObjectVector headers, ObjectVector outputHeaders)
      {
        bool detached = this.component.jge;
        this.component.jge = false;
        MemoryStream memoryStream = new MemoryStream();
        ObjectVector signedHeaders = new ObjectVector();
        this.Sign(input, (StreamWrapperBase)(Stream)memoryStream, headers, signedHeaders);
        this.component.jge = detached;
        // jgt is set to the header text of the signed-data layer, matching the headers Sign
        // produced for that layer.
        this.component.jgt = "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
        bool base64Header = this.component.jgb;
        if (base64Header)
        {
          this.component.jgt += "Content-Transfer-Encoding: base64\r\n";
        }
        this.component.jgt += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n";
        // Rewinds so that Encrypt's ReadAll starts at the first byte Sign wrote rather than at the
        // end of the stream.
        memoryStream.Position = 0L;
        this.Encrypt((StreamWrapperBase)(Stream)memoryStream, output, signedHeaders, outputHeaders);
      }
      /// <summary>
      /// Requires the signing certificate handle and throws 222 otherwise. The input goes through
      /// DecodeMessageData, is decrypted via the certificate store into memory, and is split into
      /// headers and body by WriteContent.
      /// </summary>
      public void Decrypt(StreamWrapperBase input, StreamWrapperBase output, ObjectVector headers, ObjectVector outputHeaders)
      {
        this.RequireSigningCertificate();
        byte[] content = SmimeProcessor.ReadAll(input);
        MemoryStream memoryStream = new MemoryStream();
        this.DecryptEnvelope(SmimeProcessor.DecodeMessageData(content), memoryStream);
        // fz is given the raw input as read, not the decrypted result.
        this.component.fz(content);
        this.WriteContent(memoryStream.ToArray(), (Stream)output);
      }
      /// <summary>
      /// Handles both layouts. When um() on the parsed message is 1 or less, the input is checked
      /// as one opaque signed blob; otherwise part 0's headers and body are checked against part 1.
      /// Any failed check throws CodedException built from EMa.O() and EMa.v(), and the finally
      /// block releases the provider on every path.
      /// </summary>
      public void Verify(StreamWrapperBase input, StreamWrapperBase output, ObjectVector headers, ObjectVector outputHeaders)
      {
        int length = 0;
        uint flags = 0u;
        object message = this.component.jgz;
        EMT provider = new EMT(this.component.jgu, 4026531840u);
        IntPtr storeHandle = IntPtr.Zero;
        byte[] content = SmimeProcessor.ReadAll(input);
        try
        {
          ECa verifyParameters = default(ECa);
          // x must hold the marshaled size of the structure itself.
          verifyParameters.x = Marshal.SizeOf(verifyParameters);
          verifyParameters.y = 65537;
          verifyParameters.fse = provider.P();
          // With a usable signer store, the callback and the store handle go into the parameters.
          // Otherwise jhb is replaced by a new RSS and neither is supplied.
          bool hasStore = this.HasSignerStore();
          if (hasStore)
          {
            verifyParameters.fsf = this.callback;
            verifyParameters.fsg = this.component.jhb.AP();
          }
          else
          {
            this.component.jhb = new RSS();
            verifyParameters.fsf = null;
            verifyParameters.fsg = IntPtr.Zero;
          }
          // storeHandle is read after that choice, so the finally block sees the handle that was
          // actually passed to ECk.
          storeHandle = this.component.jhb.AP();
          (message as RpB).QM(5);
          (message as RpB).S(content);
          (message as RpB).pi(this.component.ty());
          (message as RpB).QM(2);
          bool failed;
          bool isOpaque = (message as RpB).um() <= 1;
          if (isOpaque)
          {
            content = SmimeProcessor.DecodeIfBase64(content);
            // Two calls: the first sets length through its ref argument, and that value sizes the
            // buffer passed to the second.
            failed = !ECk.K(ref verifyParameters, flags, content, ref length, storeHandle);
            if (failed)
            {
              throw new CodedException(EMa.O(), EMa.v());
            }
            byte[] decoded = new byte[length];
            failed = !ECk.w(ref verifyParameters, flags, content, decoded, length, storeHandle);
            if (failed)
            {
              throw new CodedException(EMa.O(), EMa.v());
            }
            content = new byte[length];
            Array.Copy(decoded, 0, content, 0, length);
            this.component.fz(content);
            this.WriteContent(content, (Stream)output);
          }
          else
          {
            // The bytes checked are part 0's header text, ComponentCore.U, and the body from
            // pS(0); part 1's bytes are the signature.
            byte[] signedContent = new ByteArrayBuilder().J(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin((message as RpB).pL(0).i())).m(ComponentCore.U).m((message as RpB).pS(0)).D();
            length = signedContent.Length;
            byte[] signature = (message as RpB).pL(1).Z() as byte[];
            failed = !ECk.F(ref verifyParameters, flags, signature, signedContent, length, storeHandle);
            if (failed)
            {
              throw new CodedException(EMa.O(), EMa.v());
            }
            content = new byte[length];
            Array.Copy(signedContent, 0, content, 0, length);
            this.component.fz(content);
            this.WriteContent(content, (Stream)output);
          }
          this.component.jhb.HH(storeHandle);
        }
        finally
        {
          provider.S();
          // storeHandle stays zero if an exception occurs before it is assigned, and in that case
          // EMj.i is skipped.
          bool hasHandle = !(storeHandle == IntPtr.Zero);
          if (hasHandle)
          {
            EMj.i(storeHandle);
          }
        }
      }
      /// <summary>
      /// Decrypts into a MemoryStreamWrapper and feeds its Q() bytes, wrapped in RiB, to Verify.
      /// The intermediate header list is passed on as Verify's input headers.
      /// </summary>
      public void DecryptAndVerify(StreamWrapperBase input, StreamWrapperBase output, ObjectVector headers, ObjectVector outputHeaders)
      {
        StreamWrapperBase decrypted = new MemoryStreamWrapper();
        ObjectVector decryptedHeaders = new ObjectVector();
        this.Decrypt(input, decrypted, headers, decryptedHeaders);
        StreamWrapperBase signedInput = new RiB((decrypted as MemoryStreamWrapper).Q());
        this.Verify(signedInput, output, decryptedHeaders, outputHeaders);
      }
      /// <summary>
      /// Turns each jgp entry into a handle for ECk.H. An entry with null or empty bytes leaves
      /// IntPtr.Zero in its slot, so the array keeps one slot per entry.
      /// </summary>
      private byte[] EncryptContent(byte[] content)
      {
        EMT provider = new EMT(this.component.jgu);
        IntPtr[] certificates = new IntPtr[this.component.jgp.v()];
        for (int i = 0; i < this.component.jgp.v(); i++)
        {
          bool hasCertificate = ((RSS)this.component.jgp.i(i)).S() != null && ((RSS)this.component.jgp.i(i)).S().Length > 0;
          if (hasCertificate)
          {
            byte[] certificate = ((RSS)this.component.jgp.i(i)).S();
            ByteArrayBuilder buffer = new ByteArrayBuilder().J(certificate);
            byte[] beginMarker = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-----BEGIN CERTIFICATE-----");
            // PEM input is narrowed to the bytes between the BEGIN and END markers; a BEGIN marker
            // at offset 0, for example, makes the slice start at 27, the marker's length. If
            // either marker is missing, the bytes are used as they are.
            int beginIndex = buffer.Z(beginMarker);
            bool hasBegin = beginIndex != -1;
            if (hasBegin)
            {
              byte[] endMarker = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-----END CERTIFICATE-----");
              int endIndex = buffer.Z(endMarker);
              bool hasEnd = endIndex != -1;
              if (hasEnd)
              {
                certificate = buffer.f(beginIndex + beginMarker.Length, endIndex);
              }
            }
            // Bytes with no value above 127 are taken as base64 text and decoded before EMj.y.
            bool isText = !SmimeProcessor.IsBinary(certificate);
            if (isText)
            {
              certificate = SmimeProcessor.DecodeBase64(certificate);
            }
            certificates[i] = EMj.y(65537, certificate, certificate.Length);
            bool failed = certificates[i] == IntPtr.Zero;
            if (failed)
            {
              int error = EMa.O();
              // The error number is printed in lowercase hex under code 10280, e.g. 255 becomes "
              // Error ff.".
              throw new CodedException(10280, " Error " + error.ToString("x") + ".");
            }
          }
          else
          {
            certificates[i] = IntPtr.Zero;
          }
        }
        byte[] result = ECk.H(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(this.component.jgs), content, certificates, this.component.b, provider);
        return result;
      }
      /// <summary>
      /// Sets up a store from jha's Q, J and P values and reports a zero handle from u() as 271.
      /// The handle and the data go to ECk.v and the returned bytes are written out; Fl runs in
      /// finally whether or not ECk.v throws.
      /// </summary>
      private void DecryptEnvelope(byte[] data, Stream output)
      {
        RiR store = new RiR();
        store.ch(this.component.jha.Q(), this.component.jha.J(), this.component.jha.P());
        IntPtr storeHandle = store.u();
        bool notOpened = storeHandle == IntPtr.Zero;
        if (notOpened)
        {
          throw new CodedException(271, "Error opening certificate store.");
        }
        try
        {
          byte[] decrypted = ECk.v(data, storeHandle);
          output.Write(decrypted, 0, decrypted.Length);
        }
        finally
        {
          store.Fl();
        }
      }
      /// <summary>
      /// Returns the context handle as given; encodingType, signerId and store are not consulted.
      /// </summary>
      private IntPtr GetSignerCertificate(IntPtr context, uint encodingType, IntPtr signerId, IntPtr store)
      {
        IntPtr result = context;
        return result;
      }
      /// <summary>
      /// Returns true as soon as one byte exceeds 127; empty or pure 7-bit input, such as PEM text,
      /// gives false.
      /// </summary>
      internal static bool IsBinary(byte[] data)
      {
        for (int i = 0; i < data.Length; i++)
        {
          bool isHighByte = data[i] > 127;
          if (isHighByte)
          {
            return true;
          }
        }
        return false;
      }
      /// <summary>
      /// Samples at most the first 5000 bytes. Each must be in 43..122 or be a space, CR, LF or
      /// tab, a range that covers the base64 alphabet and padding. DER input fails quickly: 0x30
      /// passes, but a following 0x82 (130) returns the data unchanged. If every sampled byte
      /// passes, the whole array is decoded.
      /// </summary>
      internal static byte[] DecodeIfBase64(byte[] data)
      {
        int limit = 5000;
        bool isShort = data.Length < 5000;
        if (isShort)
        {
          limit = data.Length;
        }
        for (int i = 0; i < limit; i++)
        {
          bool isTextByte = (data[i] >= 43 || data[i] == 32 || data[i] == 13 || data[i] == 10 || data[i] == 9) && data[i] <= 122;
          if (!isTextByte)
          {
            return data;
          }
        }
        return SmimeProcessor.DecodeBase64(data);
      }
      /// <summary>
      /// Same Rpi setup as EncodeBase64, except that the input goes in through X, vu is given 1 and
      /// the result comes from u.
      /// </summary>
      internal static byte[] DecodeBase64(byte[] data)
      {
        Rpi decoder = new Rpi(null, new object());
        decoder.X(data);
        decoder.vp(1);
        decoder.vu(1);
        object result = decoder.u();
        return result as byte[];
      }
      internal static byte[] EncodeBase64(byte[] data, int offset, int count)
      {
        Rpi encoder = new Rpi(null, new object());
        encoder.r(data, offset, count);
        encoder.vp(1);
        encoder.vu(2);
        object result = encoder.P();
        return (byte[])result;
      }
      private void RequireSigningCertificate()
      {
        bool missing = this.component.jha.AP() == IntPtr.Zero;
        if (missing)
        {
          throw new CodedException(222, "The digital id could not be found.");
        }
      }
      private void RequireEncryptionCertificate()
      {
        bool missing = ((RSS)this.component.jgp.i(0)).S() == null;
        if (missing)
        {
          throw new CodedException(199, "The encryption certificate(s) could not be found.");
        }
      }
      /// <summary>
      /// A null jhb and a zero handle both count as no signer store.
      /// </summary>
      private bool HasSignerStore()
      {
        bool result = this.component.jhb != null && !(this.component.jhb.AP() == IntPtr.Zero);
        return result;
      }
      /// <summary>
      /// Splits the bytes at ComponentCore.gfu: bodyStart is four past gfu's offset, and the header
      /// text given to fE stops two bytes before that. For example, an offset of 120 gives
      /// bodyStart 124 and headers from 0 to 122. A found offset yields at least 4, so hasHeaders
      /// is false only when gfu is absent, and then the whole array is written as the body.
      /// </summary>
      private void WriteContent(byte[] data, Stream output)
      {
        ByteArrayBuilder buffer = new ByteArrayBuilder();
        buffer.J(data);
        int bodyStart = buffer.Z(ComponentCore.gfu);
        bodyStart = ((bodyStart == -1) ? 0 : (bodyStart + 4));
        bool hasHeaders = bodyStart >= 2;
        if (hasHeaders)
        {
          this.component.fE(Asn1Codec.PemEncodingHelper.DecodeAsciiText(buffer.f(0, bodyStart - 2)));
        }
        byte[] body = buffer.Tc(bodyStart) as byte[];
        output.Write(body, 0, body.Length);
      }
      /// <summary>
      /// Applies the same 5000-byte text test as DecodeIfBase64, but sends a failing sample to
      /// TextByteUtil.J and a fully text-like one to TextByteUtil.u.
      /// </summary>
      internal static byte[] DecodeMessageData(byte[] data)
      {
        int limit = 5000;
        bool isShort = data.Length < 5000;
        if (isShort)
        {
          limit = data.Length;
        }
        for (int i = 0; i < limit; i++)
        {
          bool isTextByte = (data[i] >= 43 || data[i] == 32 || data[i] == 13 || data[i] == 10 || data[i] == 9) && data[i] <= 122;
          if (!isTextByte)
          {
            object result = TextByteUtil.J(data);
            return (byte[])result;
          }
        }
        object decoded = TextByteUtil.u(data);
        return (byte[])decoded;
      }
    }
}
