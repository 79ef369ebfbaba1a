/*
 * Runs an ElGamal operation over one input and one output, using the key containers state.kgm and
 * state.X and an algorithm object loaded through SignatureCryptoHelper.LoadKeyFromPem. Input comes
 * from a caller's StreamAdapter, an input file name, or the inputData bytes. Output goes to a
 * caller's StreamAdapter, an output file, or a StreamBuffer whose bytes CloseStreams copies into
 * state.Y for GetIvBytes. EncryptMessage and DecryptMessage each call OpenStreams, read all input,
 * load a key with PrepareKey or PrepareRecipientKey, write the result, and call CloseStreams in
 * finally. ApplyConfigProperty reads and sets the close flags, key size and FIPS setting.
 */
using System;
using MelmeTro;
using System.IO;
using IndexOutOfRangeException = System.IndexOutOfRangeException;
using FormatException = System.FormatException;
using OutOfMemoryException = System.OutOfMemoryException;
using UnauthorizedAccessException = System.UnauthorizedAccessException;
using ArgumentException = System.ArgumentException;
using Object = System.Object;
using Monitor = System.Threading.Monitor;
using Console = System.Console;
using String = System.String;
using Exception = System.Exception;
using Type = System.Type;
using Int32 = System.Int32;
using Int64 = System.Int64;
using EventArgs = System.EventArgs;

namespace Asn1Codec
{
    /// <summary>
    /// ElGamal public key transform class.
    /// </summary>
    internal sealed class ElGamalCryptoTransform : SessionBase
    {
        #region Local variables
        /// <summary>
        /// Loaded in the constructor and reloaded when UseFIPSCompliantAPI changes; PrepareKey and
        /// PrepareRecipientKey import key parts into it, so whichever ran last decides the key the
        /// next block operation uses.
        /// </summary>
        ElGamalKeyAlgorithm algorithm;

        /// <summary>
        /// Used as input only when no input stream and no input file name are set; OpenStreams then
        /// wraps it in a ByteStream2.
        /// </summary>
        ByteBuffer3 inputData;
        /// <summary>
        /// Consulted by OpenStreams only when an output file name is set and no output stream was
        /// supplied.
        /// </summary>
        bool overwrite;
        /// <summary>
        /// Selects the SignatureCryptoHelper conversion applied to the whole input in
        /// EncryptMessage and to each output block in DecryptMessage.
        /// </summary>
        bool useEncoding;
        /// <summary>
        /// Set only when the constructor's owner is an IErrorSink.
        /// </summary>
        IErrorSink client;
        /// <summary>
        /// Bit size, 1024 after construction. GenerateKey passes it to SetKeySize, and PrepareKey
        /// and PrepareRecipientKey overwrite it with the size read from the algorithm.
        /// </summary>
        int keySize;

        /// <summary>
        /// Decide whether CloseStreams closes and drops each stream; OpenStreams recomputes both on
        /// every run.
        /// </summary>
        bool ownsInput;
        bool ownsOutput;
        /// <summary>
        /// Becomes ownsOutput when the caller supplied the output stream; state.d plays the same
        /// role for a supplied input stream.
        /// </summary>
        bool closeOutputAfterProcessing;

        /// <summary>
        /// Groups the key containers kgm and X, the input stream M, output stream a, output file
        /// name V, memory output Y and flag d.
        /// </summary>
        ElGamalTransformHolders.s state;

        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the ElGamal transform.
        /// </summary>
        public ElGamalCryptoTransform(Object owner, Object context) : base(context)
        {

            state = new ElGamalTransformHolders.s();
            state.kgm = new ElGamalKeyMaterial();
            KeyBase recipient = new ElGamalKeyMaterial();
            state.X = recipient as ElGamalKeyMaterial;

            inputData = new ByteBuffer3();
            state.Y = new ByteBuffer3();
            ReadHandler = new ByteBuffer3();
            state.V = new ByteBuffer3();

            state.M = null;
            state.a = null;
            client = null;
            ownsInput = false;
            ownsOutput = false;
            state.d = true;
            this.closeOutputAfterProcessing = true;

            if (owner is IErrorSink)
            {
                client = (IErrorSink)owner;
            }
            // The algorithm must be loaded before ResetState, which calls algorithm.Reset; keySize
            // is set afterwards because ResetState does not touch it.
            algorithm = (ElGamalKeyAlgorithm)SignatureCryptoHelper.LoadKeyFromPem("elgamal");

            this.ResetState();
            this.keySize = 1024;
        }
        #endregion

      #region Local properties
      /// <summary>
      /// Gets the input data.
      /// </summary>
      public byte[] GetKeyBytes()
      {
            // OpenStreams reads inputData only when it finds neither a supplied input stream nor
            // content in ReadHandler.
            return inputData.r();

        }

        /// <summary>
        /// Sets the input data.
        /// </summary>
        public void SetKeyBytes(byte[] value)
        {
            inputData.F(value);
            return;
        }

      /// <summary>
      /// Gets the output written to memory.
      /// </summary>
      public byte[] GetIvBytes()
      {
            // state.Y is filled only in CloseStreams, and only when the transform created the
            // output as a StreamBuffer; after writing to a file or a supplied stream it keeps its
            // earlier contents.
            return state.Y.r();
        }

        /// <summary>
        /// Gets the input file name.
        /// </summary>
        public string IsWindowsPlatform()
        {
            // ReadHandler is the input file name that OpenStreams opens with FileStreamReader.
            return ReadHandler.o();
        }

        /// <summary>
        /// Sets the input file name.
        /// </summary>
        public void SetOutputText(string value)
        {
            ReadHandler.x(value);
        }

        /// <summary>
        /// Gets the output file name.
        /// </summary>
        public string GetTimeout2()
        {
            return state.V.o();
        }

        /// <summary>
        /// Sets the output file name.
        /// </summary>
        public void SetInputText(string value)
        {
            // state.V is the output file name OpenStreams opens with FileOutputStream and tests
            // against overwrite.
            state.V.x(value);
            return;
    }

        /// <summary>
        /// Gets whether an existing output file is overwritten.
        /// </summary>
        public bool GetOverwrite()
        {
            return this.overwrite;
        }

        /// <summary>
        /// Sets whether an existing output file is overwritten.
        /// </summary>
        public void SetOverwrite(bool value)
        {
            this.overwrite = value;
        }

        /// <summary>
        /// Gets whether the data is encoded.
        /// </summary>
        public bool GetCloseInput()
        {
            return this.useEncoding;
        }

        /// <summary>
        /// Sets whether the data is encoded.
        /// </summary>
        public void SetCloseInput(bool value)
        {
            this.useEncoding = value;
        }

        /// <summary>
        /// Specifies public key.
        /// </summary>
        public ElGamalKeyMaterial GetInputStream()
        {
            return state.kgm;
        }

        /// <summary>
        /// Specifies public key.
        /// </summary>
        public void SetKeyMaterial(ElGamalKeyMaterial value)
        {
            ElGamalCryptoTransform b = this;
            object key = value;
            // The replaced container is not reset; EncryptMessage reads this one through
            // PrepareKey, and GenerateKey fills it.
            b.state.kgm = (ElGamalKeyMaterial)key;
            return;
        }

        /// <summary>
        /// Specifies recipient key.
        /// </summary>
        public ElGamalKeyMaterial GetRecipientKey()
        {
            return state.X;
        }

        /// <summary>
        /// Specifies recipient key.
        /// </summary>
        public void SetRecipientKey(ElGamalKeyMaterial value)
        {
            ElGamalCryptoTransform s = this;
            object key = value;
            // DecryptMessage hands this container to the algorithm through PrepareRecipientKey.
            s.state.X = (ElGamalKeyMaterial)key;
            return;

        }
        #endregion

        /// <summary>
        /// Gets or sets an attribute from this object implementation.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader config)
        {
            object result;
            // Each branch is taken when config.r returns true for its name; if config.i() is true
            // the branch returns the current value as text, otherwise it stores config.a() or
            // config.c() and the method returns "".
            if (config.r("CloseInputStreamAfterProcessing"))
            {
                if (config.i())
                {
                    result = ColumnVisitor.ConcatToString<object, object>("", state.d, 996, 936);
                    return result as string;
                }
                state.d = config.a();
            }
            else if (config.r("KeySize"))
            {
                if (config.i())
                {
                    result = ColumnVisitor.ConcatToString<object, object>("", this.keySize, 633, 565);
                    return result as string;
                }
                // A new KeySize takes effect at the next GenerateKey only; PrepareKey and
                // PrepareRecipientKey replace it with the size read from the algorithm.
                this.keySize = config.c();
            }
            else if (config.r("CloseOutputStreamAfterProcessing"))
            {
                if (config.i())
                {
                    result = ColumnVisitor.ConcatToString<object, object>("", closeOutputAfterProcessing, 496, 444);
                    return result as string;
                }
                this.closeOutputAfterProcessing = config.a();
            }
            else if (config.r("ExchangeAlgorithm"))
            {
                // ExchangeAlgorithm and SignatureAlgorithm only report values; in set mode nothing
                // is stored.
                if (config.i())
                {
                    return "";
                }
            }
            else if (config.r("SignatureAlgorithm"))
            {
                if (config.i())
                {
                    return "http://www.w3.org/2000/09/xmldsig#elgamal";
                }
            }
            else if (config.r("UseFIPSCompliantAPI"))
            {
                if (config.i())
                {
                    return base.ApplyConfigProperty(config);
                }
                // The base applies the setting and the algorithm is reloaded only when the
                // requested value differs from FipsCompliant, so repeating the current value keeps
                // the loaded algorithm and any key imported into it.
                if (FipsCompliant != config.a())
                {
                    base.ApplyConfigProperty(config);
                    algorithm = (ElGamalKeyAlgorithm)SignatureCryptoHelper.LoadKeyFromPem("elgamal");
                }
            }
            else
            {
                // Unrecognised names go to the base class unchanged.
                return base.ApplyConfigProperty(config);
            }
            return "";
        }

        /// <summary>
        /// Generate a key pair.
        /// </summary>
        public void GenerateKey()
        {
            try
            {
                // keySize is pushed to the algorithm before Reset and GetParameters(true, false);
                // ImportParams then overwrites all four buffers of state.kgm, and a null part
                // becomes an l() call.
                SetKeySize(keySize);
                algorithm.Reset();
                ElGamalParameters parameters = algorithm.GetParameters(true, false);

                state.kgm.ImportParams(parameters);
            }
            catch (System.Security.Cryptography.CryptographicException error)
            {
                throw new OpmlException(error);
            }
        }

        /// <summary>
        /// Decrypts the input (a cipher text pair, one half each) with the private key of Key; the engine names its decryption EncryptBlocks.
        /// </summary>
        public void EncryptMessage()
        {
            ByteBuffer3 input = new ByteBuffer3();
            ByteBuffer3 output = new ByteBuffer3();
            int half = 0;
            // OpenStreams is outside the try, so its exceptions reach the caller as thrown and
            // CloseStreams does not run for them.
            OpenStreams();

            try
            {
                ReadInput(input);
                // With useEncoding the whole input is passed as one string to AppendEncodedString;
                // input is replaced by the result, and output is reset for reuse.
                if (useEncoding)
                {
                    SignatureCryptoHelper.AppendEncodedString(input.o(), output);
                    input.B(output.r(), output.Q());

                    output.l();
                }
                // The input must split into two equal halves: 256 bytes gives half 128, blocks[0]
                // from bytes 0..127 and blocks[1] from 128..255, while 255 bytes raises code 112.
                if (input.Q() % 2 == 1)
                {
                    throw new OpmlException(112, "Invalid input message length.");
                }
                half = input.Q() / 2;
                byte[][] blocks = new byte[2][];
                blocks[0] = new byte[half];
                blocks[1] = new byte[half];
                ArrayCopier2.CopyArray(input.r(), 0, blocks[0], 0, half);
                ArrayCopier2.CopyArray(input.r(), half, blocks[1], 0, half);

                // The key is checked only after all input has been read, so a missing key is
                // reported after the input stream was consumed.
                PrepareKey();
                output.h(algorithm.EncryptBlocks(blocks));

                state.a.WriteBytes(output.r());
            }
            catch (System.IO.IOException error)
            {
                // I/O failures become code 104 carrying the exception's text; cryptographic
                // failures are wrapped without a code.
                throw new OpmlException(104, global::MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(error), 221, 'ä'));
            }
            catch (System.Security.Cryptography.CryptographicException error)
            {
                throw new OpmlException(error);
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// Encrypts the input to the RecipientKey (public key): two blocks of key size; the engine names its encryption DecryptBlocks.
        /// </summary>
        public void DecryptMessage()
        {
            ByteBuffer3 data = new ByteBuffer3();
            byte[][] blocks;
            int blockLength = 0;
            int padding = 0;

            OpenStreams();

            try
            {
                // Unlike EncryptMessage, the recipient key is loaded before any input is read.
                PrepareRecipientKey();
                ReadInput(data);
                // The two arrays returned are written separately, each brought to blockLength
                // first.
                blocks = algorithm.DecryptBlocks(data.r());
                // The key size in bytes: a 1024-bit key gives 128.
                blockLength = GetKeySize() / 8;
                for (int i = 0; i < 2; i++)
                {
                    data.l();
                    // With a 1024-bit key, a 127-byte block gives padding 1, so pk(1, '\0') runs
                    // before S adds the block; a 129-byte block gives -1, and hw(1) runs after it.
                    padding = blockLength - blocks[i].Length;

                    if (padding > 0)
                    {
                        data.pk(padding, '\0');
                    }

                    data.S(blocks[i], blocks[i].Length);
                    if (padding < 0)
                    {
                        data.hw(-padding);
                    }

                    // With useEncoding each fixed-length block is copied, data is reset with l(),
                    // and AppendBase64 refills it, so the two blocks are converted separately.
                    if (useEncoding)
                    {
                        ByteBuffer3 copy = new ByteBuffer3();
                        copy.B(data.r(), data.Q());
                        data.l();
                        SignatureCryptoHelper.AppendBase64(copy.r(), copy.Q(), data);
                    }

                    // Each block goes out in its own WriteBytes call on state.a.
                    state.a.WriteBytes(data.r());
                }
            }
            catch (System.IO.IOException error)
            {
                throw new OpmlException(104, global::MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(error), 414, 'Ƨ'));
            }
            catch (System.Security.Cryptography.CryptographicException error)
            {
                throw new OpmlException(error);
            }
            finally
            {
                CloseStreams();
            }
        }

        /// <summary>
        /// Resets the transform to its initial state.
        /// </summary>
        public void Reset()
        {
            ResetState();
        }

        /// <summary>
        /// Specifies the input stream.
        /// </summary>
        public void SetInputStream(StreamAdapter value)
        {
            ElGamalCryptoTransform v = this;
            object stream = value;
            // A stream set here makes OpenStreams skip the file name and inputData; whether it is
            // closed afterwards follows state.d.
            v.state.M = (StreamAdapter)stream;
            return;

        }


        /// <summary>
        /// Specifies the output stream.
        /// </summary>
        public void SetOutputStream(StreamAdapter value)
        {
            ElGamalCryptoTransform v = this;
            object stream = value;
            v.state.a = (StreamAdapter)stream;
            return;
        }

        /// <summary>
        /// Resets the ElGamal class to initialization state. This will erase all the values that are not persistent and free any allocated memory.
        /// </summary>
        protected internal void ResetState()
        {
            // keySize, closeOutputAfterProcessing, state.d, the streams and client are left as
            // they are; only key buffers, data buffers, file names and the two flags are cleared.
            algorithm.Reset();
            state.kgm.ResetBuffers();
            state.X.ResetBuffers();
            inputData.l();
            state.Y.l();
            ReadHandler.l();
            state.V.l();
            overwrite = false;
            useEncoding = false;
            return;
        }

        /// <summary>
        /// Checks key and parameters, on error generates an exception.
        /// </summary>
        private void PrepareKey()
        {
            // ElGamalKeyMaterial.HasData returns true when none of its four buffers has a positive
            // Q(), so this throws 102 for an empty container.
            if (state.kgm.HasData())
                throw new OpmlException(102, "No Key specified.");

            ElGamalParameters parameters = new ElGamalParameters();
            // ExportParams copies all four parts, empty ones included, into fresh parameters,
            // which ImportKeyParts hands to the algorithm.
            state.kgm.ExportParams(parameters);
            try
            {
                algorithm.ImportKeyParts(parameters);
            }
            catch (System.Security.Cryptography.CryptographicException error)
            {
                throw new OpmlException(error);
            }

            // keySize is refreshed from the imported key, so it reflects the loaded key rather
            // than the configured value.
            keySize = GetKeySize();
        }

        /// <summary>
        /// Checks recipient key and parameters, on error generates an exception.
        /// </summary>
        private void PrepareRecipientKey()
        {
            // Same check as PrepareKey, applied to state.X and reported with its own message.
            if (state.X.HasData())
            {
                throw new OpmlException(102, "No RecipientKey specified.");
            }

            ElGamalParameters parameters = new ElGamalParameters();
            state.X.ExportParams(parameters);
            try
            {
                algorithm.ImportKeyParts(parameters);
            }
            catch (System.Security.Cryptography.CryptographicException error)
            {
                throw new OpmlException(error);
            }

            keySize = GetKeySize();
        }

        /// <summary>
        /// Opens the input and output before encryption or decryption.
        /// </summary>
        private void OpenStreams()
        {
            // The check fails only when no output stream is set, an output file name exists,
            // overwrite is false and IsWellFormed returns true for that name; code 111 is then
            // raised before anything is opened.
            bool valid = state.a != null || state.V.Q() <= 0 || overwrite || !SignatureCryptoHelper.IsWellFormed(state.V.o());
            if (!valid)
                throw new OpmlException(111, "OutputFile already exists and Overwrite is False.");

            ownsInput = false;
            ownsOutput = false;
            // With no supplied stream, the transform opens its own input and always owns it: a
            // FileStreamReader when ReadHandler has content, otherwise a ByteStream2 over
            // inputData.
            if (state.M == null)
            {
                ownsInput = true;
                if (ReadHandler.Q() > 0)
                {
                    try
                    {
                        ElGamalCryptoTransform transform = this;
                        object reader = new FileStreamReader(ReadHandler.o());
                        transform.state.M = reader as StreamAdapter;
                    }
                    catch (System.IO.FileNotFoundException error)
                    {
                        // Only FileNotFoundException is mapped, to code 305; other exceptions pass
                        // through.
                        throw new OpmlException(305, global::MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(error), 338, 'ū'));
                    }
                }
                else
                {
                    ElGamalCryptoTransform transform = this;
                    object reader = new ByteStream2(inputData.r());
                    transform.state.M = (StreamAdapter)reader;
                }
            }
            else
            {
                // A supplied input stream is closed afterwards only when state.d, set by
                // CloseInputStreamAfterProcessing, is true.
                ownsInput = state.d;
            }

            if (state.a == null)
            {
                ownsOutput = true;
                // Same pattern for output: a FileOutputStream for state.V, otherwise a
                // StreamBuffer, with code 306 on FileNotFoundException.
                if (state.V.Q() > 0)
                {
                    try
                    {
                        ElGamalCryptoTransform transform = this;
                        object writer = new FileOutputStream(state.V.o());
                        transform.state.a = writer as StreamAdapter;
                    }
                    catch (System.IO.FileNotFoundException error)
                    {
                        throw new OpmlException(306, global::MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(error), 296, 'đ'));
                    }
                }
                else
                {
                    ElGamalCryptoTransform transform = this;
                    object writer = new StreamBuffer();
                    transform.state.a = (StreamAdapter)writer;
                }
            }
            else
            {
                // A supplied output stream is closed afterwards only when
                // closeOutputAfterProcessing is true.
                ownsOutput = this.closeOutputAfterProcessing;
            }
        }

        /// <summary>
        /// Releases all file handles that where allocated by the class.
        /// </summary>
        private void CloseStreams()
        {
            try
            {
                // Owned streams are closed and set to null, so after a run that closed a supplied
                // stream, the next run falls back to the file name or the in-memory data.
                if (ownsInput && state.M != null)
                {
                    state.M.Close();
                    ElGamalCryptoTransform transform = this;
                    transform.state.M = null;
                }
                if (ownsOutput && state.a != null)
                {
                    // The StreamBuffer's bytes must be copied into state.Y before the reference is
                    // dropped, or GetIvBytes could not return them.
                    if (state.a is StreamBuffer)
                    {
                       state.Y.F(((StreamBuffer)state.a).ToBytes());
                    }
                    state.a.Close();
                    ElGamalCryptoTransform transform = this;
                    transform.state.a = null;
                }
            }
            catch (System.IO.IOException)
            {
                // An IOException while closing becomes RecordWriteErrorCode with a fixed message.
                throw new OpmlException(RecordWriteErrorCode, "Error writing data.");
            }
        }

        private void ReadInput(ByteBuffer3 output)
            {
                // Reads state.M in 262144-byte chunks until Read returns zero or less, adding each
                // chunk through S; state.M must already be set by OpenStreams.
                byte[] buffer = new byte[262144];
                int count = 0;

                bool more;
                do
                {
                    count = state.M.Read(buffer);
                    more = count > 0;

                    if (more)
                        {
                            output.S(buffer, count);
                        }

                } while (more);

            }

        private int GetKeySize()
    {
            try
            {
                // CryptographicException is wrapped in OpmlException; the result is in bits, as
                // DecryptMessage's division by 8 shows.
                return CryptoHelper.GetAsymmetricKeySize(algorithm);
            }
            catch (System.Security.Cryptography.CryptographicException error)
            {
                throw new OpmlException(error);
            }
        }

        /// <summary>
        /// Sets key size in the provider.
        /// </summary>
        /// <param name="size">New key size in bits.</param>
        private void SetKeySize(int size)
    {
        try
        {
            // The cast requires the loaded algorithm to derive from AsymmetricAlgorithm; otherwise
            // an InvalidCastException is thrown, which this catch does not wrap.
            CryptoHelper.SetAsymmetricKeySize((System.Security.Cryptography.AsymmetricAlgorithm)algorithm, size);
        }
        catch (System.Security.Cryptography.CryptographicException error)
        {
            throw new OpmlException(error);
        }
        }

        /// <summary>
        /// Passes an error to the owning client, if any.
        /// </summary>
        public override void OnErrorReported(Int32 code, String message)
        {
            // Errors are passed on only when the owner was an IErrorSink. Otherwise they are
            // dropped.
            if (client != null)
            	client.OnError(code, message);
        }

    }
}
