/*
 * Encrypts and decrypts with the ElGamal algorithm object held in `algorithm`. Input is read from
 * a caller stream, a file, or the inputData bytes, in that order of preference, and output goes to
 * a caller stream, a file, or memory that ends up in outputData. Encrypt and Decrypt both call
 * OpenStreams before any work and CloseStreams in a finally block. In between, recipientKey (for
 * Encrypt) or key (for Decrypt) is loaded into the algorithm. Ciphertext is two equal-length
 * blocks, each fitted to the key size in bytes and optionally text-encoded. The dx method reads
 * and writes configuration properties by name.
 */
namespace kwo170n {
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Encrypts and decrypts data, files or streams with the ElGamal algorithm.
/// </summary>
internal sealed class ElGamalCrypt : ComponentCore {
  private ElGamalKey key;
  private ElGamalKey recipientKey;
  private StreamWrapperBase inputStream;
  private StreamWrapperBase outputStream;
  private FnX events;
  /// <summary>
  /// closeInputStream and closeOutputStream are decided anew by each OpenStreams call. The
  /// AfterProcessing flags apply only to streams supplied by the caller.
  /// </summary>
  private bool closeOutputStream;
  private bool closeInputStreamAfterProcessing;
  private bool closeInputStream;
  private bool closeOutputStreamAfterProcessing;
  private GrowableByteBuffer inputData;
  private GrowableByteBuffer outputData;
  private GrowableByteBuffer inputFile;
  private GrowableByteBuffer outputFile;
  private RkQ algorithm;
  /// <summary>
  /// The size is in bits. GenerateKey uses it, and LoadKey and LoadRecipientKey overwrite it with
  /// the size of the loaded key.
  /// </summary>
  private int keySize;
  private bool overwrite;
  private bool useEncoding;

  public ElGamalCrypt(object eventSink, object config) : base(config) {
    key = new ElGamalKey();
    recipientKey = new ElGamalKey();
    inputData = new GrowableByteBuffer();
    outputData = new GrowableByteBuffer();
    inputFile = new GrowableByteBuffer();
    outputFile = new GrowableByteBuffer();
    inputStream = null;
    outputStream = null;
    events = null;
    closeInputStream = false;
    closeOutputStream = false;
    closeInputStreamAfterProcessing = true;
    closeOutputStreamAfterProcessing = true;
    if (eventSink is FnX) {
      events = (FnX)eventSink;
    }
    algorithm = (RkQ)Fnp.m("elgamal");
    // ResetState does not touch keySize, so keySize is set afterwards to its default of 1024.
    ResetState();
    keySize = 1024;
  }

  public byte[] GetInputData() {
    return inputData.w();
  }

  public void SetInputData(byte[] value) {
    inputData.SR(value);
  }

  public byte[] GetOutputData() {
    return outputData.w();
  }

  public string GetInputFile() {
    return inputFile.i();
  }

  public void SetInputFile(string value) {
    inputFile.m(value);
  }

  public string GetOutputFile() {
    return outputFile.i();
  }

  public void SetOutputFile(string value) {
    outputFile.m(value);
  }

  public bool GetOverwrite() {
    return overwrite;
  }

  public void SetOverwrite(bool value) {
    overwrite = value;
  }

  public bool GetUseEncoding() {
    return useEncoding;
  }

  public void SetUseEncoding(bool value) {
    useEncoding = value;
  }

  public ElGamalKey GetKey() {
    return key;
  }

  public void SetKey(ElGamalKey value) {
    key = value;
  }

  public ElGamalKey GetRecipientKey() {
    return recipientKey;
  }

  public void SetRecipientKey(ElGamalKey value) {
    recipientKey = value;
  }

  /// <summary>
  /// For each recognised name, the branch returns the value as text when property.a() is true and
  /// otherwise stores a value from property. ExchangeAlgorithm and SignatureAlgorithm only return
  /// fixed strings, and any other name is passed to base.dx.
  /// </summary>
  protected internal override string dx(RTZ property) {
    if (property.y("CloseInputStreamAfterProcessing")) {
      if (property.a()) {
        return ConcatProxy.K<object, object>("", closeInputStreamAfterProcessing, '̌', 'ͳ') as string;
      }
      closeInputStreamAfterProcessing = property.B();
    } else if (property.y("KeySize")) {
      if (property.a()) {
        return ConcatProxy.K<object, object>("", keySize, 'Ì', '³') as string;
      }
      keySize = property.yx();
    } else if (property.y("CloseOutputStreamAfterProcessing")) {
      if (property.a()) {
        return ConcatProxy.K<object, object>("", closeOutputStreamAfterProcessing, 'ȹ', 'Ɇ') as string;
      }
      closeOutputStreamAfterProcessing = property.B();
    } else if (property.y("ExchangeAlgorithm")) {
      if (property.a()) {
        return "";
      }
    } else if (property.y("SignatureAlgorithm")) {
      if (property.a()) {
        return "http://www.w3.org/2000/09/xmldsig#elgamal";
      }
    } else if (property.y("UseFIPSCompliantAPI")) {
      if (property.a()) {
        return base.dx(property);
      }
      // The base is updated and a new algorithm instance is created only when the value differs
      // from ComponentCore.K. Any key loaded into the previous instance is not carried over.
      if (ComponentCore.K != property.B()) {
        base.dx(property);
        algorithm = (RkQ)Fnp.m("elgamal");
      }
    } else {
      return base.dx(property);
    }
    return "";
  }

  /// <summary>
  /// The generated parameters are stored in key, not recipientKey, and keySize must be set before
  /// v() is called. CryptographicException is wrapped in CodedException.
  /// </summary>
  public void GenerateKey() {
    try {
      SetAlgorithmKeySize(keySize);
      algorithm.v();
      object parameters = algorithm.g(true, false);
      key.FromParameters((RkB)parameters);
    } catch (CryptographicException e) {
      throw new CodedException(e);
    }
  }

  public void Decrypt() {
    GrowableByteBuffer input = new GrowableByteBuffer();
    GrowableByteBuffer output = new GrowableByteBuffer();
    int half = 0;
    OpenStreams();
    try {
      try {
        ReadAll(input);
        // With encoding on, the whole input text is decoded first, and the decoded bytes replace
        // input.
        if (useEncoding) {
          Fnp.T(input.i(), output);
          input.g(output.w(), output.O());
          output.D();
        }
        // The ciphertext must split into two equal halves. For example, 256 bytes give two
        // 128-byte parts, while 257 bytes throw code 112.
        if (input.O() % 2 == 1) {
          throw new CodedException(112, "Invalid input message length.");
        }
        half = input.O() / 2;
        byte[][] parts = new byte[2][];
        parts[0] = new byte[half];
        parts[1] = new byte[half];
        RMO.y(input.w(), 0, parts[0], 0, half);
        RMO.y(input.w(), half, parts[1], 0, half);
        // The key is loaded only after the input has been read, so a missing key is reported after
        // the input has been consumed.
        LoadKey();
        output.D(algorithm.GG(parts));
        outputStream.jY(output.w());
      } catch (IOException e) {
        throw new CodedException(104, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(e), 'ȥ', 565));
      } catch (CryptographicException e) {
        throw new CodedException(e);
      }
    } finally {
      CloseStreams();
    }
  }

  public void Encrypt() {
    byte[][] encrypted;
    GrowableByteBuffer buffer = new GrowableByteBuffer();
    int blockSize = 0;
    int padding = 0;
    OpenStreams();
    try {
      try {
        // The recipient key is loaded before reading, so blockSize below reflects that key's size.
        LoadRecipientKey();
        ReadAll(buffer);
        encrypted = algorithm.Gd(buffer.w());
        // For a 1024-bit key, blockSize is 128. A 126-byte part gets 2 zero bytes in front, and a
        // 129-byte part gets Sz(1) with the excess of 1. Both parts are written in order as
        // equal-length blocks.
        blockSize = GetAlgorithmKeySize() / 8;
        for (int i = 0; i < 2; i++) {
          buffer.D();
          padding = blockSize - encrypted[i].Length;
          if (padding > 0) {
            buffer.uu(padding, '\0');
          }
          buffer.u(encrypted[i], encrypted[i].Length);
          if (padding < 0) {
            buffer.Sz(-padding);
          }
          // Each block is encoded on its own before it is written.
          if (useEncoding) {
            GrowableByteBuffer raw = new GrowableByteBuffer();
            raw.g(buffer.w(), buffer.O());
            buffer.D();
            Fnp.X(raw.w(), raw.O(), buffer);
          }
          outputStream.jY(buffer.w());
        }
      } catch (IOException e) {
        throw new CodedException(104, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(e), 'Ƙ', 392));
      } catch (CryptographicException e) {
        throw new CodedException(e);
      }
    } finally {
      CloseStreams();
    }
  }

  public void Reset() {
    ResetState();
  }

  public void SetInputStream(StreamWrapperBase stream) {
    inputStream = stream;
  }

  public void SetOutputStream(StreamWrapperBase stream) {
    outputStream = stream;
  }

  /// <summary>
  /// Streams, close flags and keySize are not affected by a reset.
  /// </summary>
  protected internal void ResetState() {
    algorithm.v();
    key.Clear();
    recipientKey.Clear();
    inputData.D();
    outputData.D();
    inputFile.D();
    outputFile.D();
    overwrite = false;
    useEncoding = false;
  }

  private void LoadKey() {
    // Code 102 is thrown before the algorithm is touched. After a successful load, keySize follows
    // the key.
    if (key.IsEmpty()) {
      throw new CodedException(102, "No Key specified.");
    }
    RkB parameters = new RkB();
    key.ToParameters(parameters);
    try {
      algorithm.Gb(parameters);
    } catch (CryptographicException e) {
      throw new CodedException(e);
    }
    keySize = GetAlgorithmKeySize();
  }

  private void LoadRecipientKey() {
    if (recipientKey.IsEmpty()) {
      throw new CodedException(102, "No RecipientKey specified.");
    }
    RkB parameters = new RkB();
    recipientKey.ToParameters(parameters);
    try {
      algorithm.Gb(parameters);
    } catch (CryptographicException e) {
      throw new CodedException(e);
    }
    keySize = GetAlgorithmKeySize();
  }

  private void OpenStreams() {
    // The overwrite check applies only when the output will be created from outputFile, because a
    // caller output stream takes precedence.
    if (outputStream == null && outputFile.O() > 0 && !overwrite && Fnp.E(outputFile.i())) {
      throw new CodedException(111, "OutputFile already exists and Overwrite is False.");
    }
    closeOutputStream = false;
    closeInputStream = false;
    // Streams created here are always closed afterwards. Caller streams are closed only according
    // to the AfterProcessing settings.
    if (inputStream == null) {
      closeInputStream = true;
      if (inputFile.O() > 0) {
        try {
          inputStream = new RiX(inputFile.i());
        } catch (FileNotFoundException e) {
          throw new CodedException(305, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(e), 'O', 95));
        }
      } else {
        inputStream = new RiB(inputData.w());
      }
    } else {
      closeInputStream = closeInputStreamAfterProcessing;
    }
    if (outputStream == null) {
      closeOutputStream = true;
      if (outputFile.O() > 0) {
        try {
          outputStream = new RiM(outputFile.i());
        } catch (FileNotFoundException e) {
          throw new CodedException(s, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(e), 'ˆ', 726));
        }
      } else {
        outputStream = new MemoryStreamWrapper();
      }
    } else {
      closeOutputStream = closeOutputStreamAfterProcessing;
    }
  }

  /// <summary>
  /// Each closed stream is set to null, so the next operation opens a fresh one. A caller stream
  /// that is not closed stays set and is reused.
  /// </summary>
  private void CloseStreams() {
    try {
      if (closeInputStream && inputStream != null) {
        inputStream.bF();
        inputStream = null;
      }
      if (closeOutputStream && outputStream != null) {
        // The contents of a memory output stream are copied into outputData before it is closed.
        // GetOutputData then returns them.
        if ((object)outputStream is MemoryStreamWrapper) {
          outputData.SR(((MemoryStreamWrapper)(object)outputStream).Q());
        }
        outputStream.bF();
        outputStream = null;
      }
    } catch (IOException) {
      throw new CodedException(304, "Error writing data.");
    }
  }

  private void ReadAll(GrowableByteBuffer target) {
    // Input is read in 256 KiB chunks until jR returns zero or less, and the chunks are appended
    // to target.
    byte[] buffer = new byte[262144];
    int read = 0;
    do {
      read = inputStream.jR(buffer);
      if (read > 0) {
        target.u(buffer, read);
      }
    } while (read > 0);
  }

  private int GetAlgorithmKeySize() {
    try {
      return EZd.yx((AsymmetricAlgorithm)algorithm);
    } catch (CryptographicException e) {
      throw new CodedException(e);
    }
  }

  private void SetAlgorithmKeySize(int size) {
    try {
      EZd.yx((AsymmetricAlgorithm)algorithm, size);
    } catch (CryptographicException e) {
      throw new CodedException(e);
    }
  }

  /// <summary>
  /// Events are forwarded only when the constructor received an FnX sink; otherwise they are
  /// dropped.
  /// </summary>
  public override void YI(int code, string message) {
    if (events != null) {
      events.po(code, message);
    }
  }

}

}
