/*
 * Decrypts EncryptedData cipher text with a given symmetric key. a() picks one of three cipher
 * objects from the algorithm: RuB when f() is true, RuC when the algorithm matches ct, and Fkk
 * otherwise. It also sets the IV length and resets the parsing state. L() feeds decoded chunks to
 * Process(false), and v() ends the run with Process(true). Process first collects IvLength bytes
 * as the IV and then decrypts the rest. Output goes to the handler's pY, or into context.gcu when
 * there is no handler, where X() returns it. E() is a separate stream-to-stream path.
 */
namespace kwo170n
{
  /// <summary>
  /// Provides functionality for decrypting according to a specific algorithm and a
  /// specific symmetric key.
  /// This class does not provide support for EncryptedKey.  It provides support only
  /// for EncryptedData.
  /// </summary>
  internal sealed class FkC : FkM
  {
    private const int StateReadingIV = 0;
    private const int StateDecrypting = 1;
    private FkL handler;
    private RuB Stream;
    /// <summary>
    /// Gathers the leading IV bytes across chunks until IvLength bytes are held.
    /// </summary>
    private FpS Symm;
    private REB.x context;

    /// <summary>
    /// Initializes the decryptor using the given algorithm and symmetric key.
    /// </summary>
    public void a(FkL handler, FpS key, string algorithm)
    {
      this.handler = handler;
      this.context.gcu.D();
      if (handler != null)
        this.Vh(handler.y());
      this.Algorithm.m(algorithm);
      this.Symm.X();
      this.DecryptedText.D();
      this.VF("Starting to decrypt data.");
      this.VF("Algorithm: " + algorithm + ".");
      // The next data handed in is read as IV bytes again.
      this.State = 0;
      if (this.f())
      {
        this.Stream = new RuB(null, new object());
        // A match with ca gives a 192-bit key and a match with cx gives 256 bits. Any other
        // algorithm for which f() is true keeps 128; for example, an algorithm equal to cx gives
        // keySize 256 with a 16-byte IV.
        int keySize = 128;
        if (this.wj(this.Algorithm.i(), ca))
          keySize = 192;
        if (this.wj(this.Algorithm.i(), cx))
          keySize = 256;
        this.Stream.u(keySize);
        this.Stream.H(key.u());
        this.IvLength = 16;
        // For algorithms that satisfy P(), the IV is 12 bytes and RuB receives further settings
        // through HY, HO and J.
        if (!this.P())
          return;
        this.IvLength = 12;
        this.Stream.HY(true);
        this.Stream.HO(128);
        this.Stream.J(6);
      }
      else
      {
        if (FkS.wi(this.Algorithm.i(), ct))
        {
          this.context.K = (RuC) new RuC(null, new object());
          this.context.K.H(key.u());
          this.IvLength = 8;
        }
        else
        {
          this.Cipher = new Fkk(null, new object());
          this.Cipher.H(key.u());
          this.IvLength = 8;
        }
      }
    }

    /// <summary>
    /// Decodes the given base64 cipher text and decrypts it.
    /// </summary>
    public void L(string text)
    {
      RdS decoder = (RdS) new Rpi(null, A);
      ((Rpi) decoder).X(TextByteUtil.HP(text));
      ((Rpi) decoder).vp(1);
      ((Rpi) decoder).g();
      // Decoded bytes go into InputBuffer; because Process accepts any amount, one cipher value
      // may arrive split over several text events.
      this.InputBuffer.O(((Rpi) decoder).u());
      this.Process(false);
    }

    /// <summary>
    /// Reads exactly IvLength bytes of IV from input, or throws if fewer are available. The chosen
    /// cipher object then runs from input to output with dZ(). InputBuffer and State are not used
    /// here.
    /// </summary>
    public void E(StreamWrapperBase input, StreamWrapperBase output)
    {
      object iv = (object) new byte[this.IvLength];
      if (input.jR((byte[]) iv) != ((byte[]) iv).Length)
        throw new CodedException("Can not read IV");
      if (this.f())
      {
        this.Stream.K((byte[]) iv);
        this.Stream.Hi(input);
        this.Stream.HD(output);
        this.Stream.dZ();
      }
      else if (FkS.wi(this.Algorithm.i(), ct))
      {
        this.context.K.K(iv as byte[]);
        this.context.K.Hi(input);
        this.context.K.HD(output);
        this.context.K.dZ();
      }
      else
      {
        this.Cipher.K(iv as byte[]);
        this.Cipher.Hi(input);
        this.Cipher.HD(output);
        this.Cipher.dZ();
      }
    }

    public void v()
    {
      this.Process(true);
      this.VF("Decrypting finished.");
      this.VV("Decrypt result: " + this.DecryptedText.i());
    }

    /// <summary>
    /// Holds output only when a() was given a null handler.
    /// </summary>
    public string X()
    {
      return (string) this.context.gcu.i();
    }

    private void Process(bool isFinal)
    {
      int count = this.InputBuffer.K();
      object data = (object) new FpS();
      ((FpS) data).L(this.InputBuffer.u(), count);
      // The bytes just copied into data are removed from InputBuffer, so no chunk is processed
      // twice.
      this.wR(this.InputBuffer, count);
      switch (this.State)
      {
        case 0:
          // Takes only as many bytes as the IV still lacks. With IvLength 16, a first chunk of 10
          // bytes puts 10 into Symm and nothing is decrypted. A next chunk of 20 takes min(20, 6)
          // = 6, which completes the IV, switches to state 1 and decrypts the remaining 14 bytes.
          int num = ((FpS) data).K() > this.IvLength - this.Symm.K() ? this.IvLength - this.Symm.K() : ((FpS) data).K();
          if (num > 0)
          {
            this.Symm.P((data as FpS).u(), num);
            this.wR((data as FpS), num);
          }
          if (this.Symm.K() != this.IvLength)
            break;
          this.SetIV(this.Symm.u());
          this.State = 1;
          // Falls through so that the bytes left in the same chunk are decrypted at once.
          goto case 1;
        case 1:
          this.Decrypt(((FpS) data).u(), isFinal);
          break;
      }
    }

    private void SetIV(byte[] iv)
    {
      if (this.f())
        this.Stream.K(iv);
      else if (FkS.wi(this.Algorithm.i(), ct))
        this.context.K.K(iv);
      else
        this.Cipher.K(iv);
    }

    private void Decrypt(byte[] data, bool isFinal)
    {
      object result = (object) null;
      if (this.f())
      {
        result = (object) this.Stream.u(data, isFinal);
      }
      else
      {
        if (FkS.wi(this.Algorithm.i(), ct))
          result = (object) this.context.K.u(data, isFinal);
        else
          result = (object) this.Cipher.u(data, isFinal);
      }
      // An empty cipher result produces no log entry and no call to the handler.
      if (((byte[]) result).Length <= 0)
        return;
      this.LogDecrypted((byte[]) result);
      if (this.handler != null)
        this.handler.pY(0, TextByteUtil.Hi((byte[]) result));
      else
        this.context.gcu.S(TextByteUtil.Hi((byte[]) result));
    }

    private void LogDecrypted(byte[] data)
    {
      // The plain text is collected for logging only when y().FM() returns 3.
      if (this.y() == null || this.y().FM() != 3)
        return;
      this.DecryptedText.S(TextByteUtil.Hi(data));
    }
  }
}
