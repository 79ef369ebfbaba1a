/*
 * Maps CryptoAPI error codes to fixed English messages and carries the code inside an exception.
 * The public constants name a run of 33 consecutive negative codes, from BadUid up to SystemError.
 * GetMessage switches on the same values, written out as literals. The one-argument constructor
 * calls GetMessage, so a caller holding only a code still gets a message. Both constructors pass
 * code and message to CodedException unchanged.
 */
namespace kwo170n
{
    /// <summary>
    /// Sealed and internal, so code in this assembly can throw or catch it but cannot derive from
    /// it; everything it receives goes straight to the CodedException constructor.
    /// </summary>
    internal sealed class CryptoApiException : CodedException
    {
        /// <summary>
        /// Each constant is one more than the one above it, so the 33 values form an unbroken range
        /// from BadUid to SystemError. GetMessage's case labels repeat these values as literals, so
        /// a value changed here must also be changed there, or that code will fall through to the
        /// default message.
        /// </summary>
        public const int BadUid = -2146893823;
        public const int BadHash = -2146893822;
        public const int BadKey = -2146893821;
        public const int BadLength = -2146893820;
        public const int BadData = -2146893819;
        public const int BadSignature = -2146893818;
        public const int BadVersion = -2146893817;
        public const int BadAlgorithm = -2146893816;
        public const int BadFlags = -2146893815;
        public const int BadType = -2146893814;
        public const int BadKeyState = -2146893813;
        public const int BadHashState = -2146893812;
        public const int NoKey = -2146893811;
        public const int NoMemory = -2146893810;
        public const int Exists = -2146893809;
        public const int Permission = -2146893808;
        public const int NotFound = -2146893807;
        public const int DoubleEncrypt = -2146893806;
        public const int BadProvider = -2146893805;
        public const int BadProviderType = -2146893804;
        public const int BadPublicKey = -2146893803;
        public const int BadKeyset = -2146893802;
        public const int ProviderTypeNotDefined = -2146893801;
        public const int ProviderTypeEntryBad = -2146893800;
        public const int KeysetNotDefined = -2146893799;
        public const int KeysetEntryBad = -2146893798;
        public const int ProviderTypeNoMatch = -2146893797;
        public const int SignatureFileBad = -2146893796;
        public const int ProviderDllFail = -2146893795;
        public const int ProviderDllNotFound = -2146893794;
        public const int BadKeysetParameter = -2146893793;
        public const int Fail = -2146893792;
        public const int SystemError = -2146893791;

        /// <summary>
        /// Keeps a caller-supplied message as given, even when it differs from the text GetMessage
        /// would return for the same code.
        /// </summary>
        public CryptoApiException(int errorCode, string message) : base(errorCode, message)
        {
        }

        /// <summary>
        /// Derives the message from the code before the base constructor runs. For example, new
        /// CryptoApiException(CryptoApiException.BadKey) is built with the text "Bad key.". This
        /// works inside a constructor initializer because GetMessage is static and needs no
        /// instance.
        /// </summary>
        public CryptoApiException(int errorCode) : base(errorCode, GetMessage(errorCode))
        {
        }

        /// <summary>
        /// Looks the code up in a switch with one case per constant above and returns its fixed
        /// text; every branch assigns a literal, so the result is never null. For example,
        /// GetMessage(-2146893807), the NotFound value, returns "Object was not found.", while 0 or
        /// any value outside the range returns the default text.
        /// </summary>
        public static string GetMessage(int errorCode)
        {
            string message;
            switch (errorCode)
            {
                case -2146893823:
                    message = "Bad UID.";
                    break;
                case -2146893822:
                    message = "Bad hash.";
                    break;
                case -2146893821:
                    message = "Bad key.";
                    break;
                case -2146893820:
                    message = "Bad length.";
                    break;
                case -2146893819:
                    message = "Bad data.";
                    break;
                case -2146893818:
                    message = "Invalid signature.";
                    break;
                case -2146893817:
                    message = "Bad version of provider.";
                    break;
                case -2146893816:
                    message = "Invalid algorithm specified.";
                    break;
                case -2146893815:
                    message = "Invalid flags specified.";
                    break;
                case -2146893814:
                    message = "Invalid type specified.";
                    break;
                case -2146893813:
                    message = "Key not valid for use in specified state.";
                    break;
                case -2146893812:
                    message = "Hash not valid for use in specified state.";
                    break;
                case -2146893811:
                    message = "Key does not exist.";
                    break;
                case -2146893810:
                    message = "Insufficient memory available for the operation.";
                    break;
                case -2146893809:
                    message = "Object already exists.";
                    break;
                case -2146893808:
                    message = "Access denied.";
                    break;
                case -2146893807:
                    message = "Object was not found.";
                    break;
                case -2146893806:
                    message = "Data already encrypted.";
                    break;
                case -2146893805:
                    message = "Invalid provider specified.";
                    break;
                case -2146893804:
                    message = "Invalid provider type specified.";
                    break;
                case -2146893803:
                    message = "Provider's public key is invalid.";
                    break;
                case -2146893802:
                    message = "Keyset does not exist";
                    break;
                case -2146893801:
                    message = "Provider type not defined.";
                    break;
                case -2146893800:
                    message = "Provider type as registered is invalid.";
                    break;
                case -2146893799:
                    message = "The keyset is not defined.";
                    break;
                case -2146893798:
                    message = "Keyset as registered is invalid.";
                    break;
                case -2146893797:
                    message = "Provider type does not match registered value.";
                    break;
                case -2146893796:
                    message = "The digital signature file is corrupt.";
                    break;
                case -2146893795:
                    message = "Provider DLL failed to initialize correctly.";
                    break;
                case -2146893794:
                    message = "Provider DLL could not be found.";
                    break;
                case -2146893793:
                    message = "The keyset parameter is invalid.";
                    break;
                case -2146893792:
                    message = "An internal error occurred.";
                    break;
                case -2146893791:
                    message = "A base error occurred.";
                    break;
                // Every code outside the 33 constants lands here, including 0 and all positive
                // values, so an unrecognised code still yields a non-empty message instead of an
                // exception.
                default:
                    message = "Unknown CryptoAPI error.";
                    break;
            }
            return message;
        }
    }
}
