/*
 * Maps CryptoAPI error codes to fixed English messages and carries them in an exception derived
 * from OpmlException. It also has two small helpers that call an external system library. A caller
 * either builds the exception with an explicit message, or passes only the code and lets the
 * constructor call GetErrorMessage for the text. The named constants and the switch cases use the
 * same values, so any constant can go straight into the single-argument constructor and get its
 * matching text. The certificate and network helpers keep no state and do not use the error table.
 */
using System;

namespace Asn1Codec
{
    /// <nodoc/>
    internal sealed class CryptoApiError : OpmlException
    {
        /// <summary>
        /// Codes are stored as signed 32-bit ints, so values with the top bit set appear negative.
        /// They run consecutively, one apart, from BadUid through BaseError, and each has exactly
        /// one matching case in GetErrorMessage.
        /// </summary>
        public const int BadUid = -2146893823;//0x80090001
        public const int BadHash = -2146893822;//0x80090002
        public const int BadKey = -2146893821;//0x80090003
        public const int BadLength = -2146893820;//0x80090004
        public const int BadData = -2146893819;//0x80090005
        public const int InvalidSignature = -2146893818;//0x80090006
        public const int BadProviderVersion = -2146893817;//0x80090007
        public const int InvalidAlgorithm = -2146893816;//0x80090008
        public const int InvalidFlags = -2146893815;//0x80090009
        public const int InvalidType = -2146893814;//0x8009000A
        public const int KeyStateInvalid = -2146893813;//0x8009000B
        public const int HashStateInvalid = -2146893812;//0x8009000C
        public const int KeyNotFound = -2146893811;//0x8009000D
        public const int InsufficientMemory = -2146893810;//0x8009000E
        public const int ObjectExists = -2146893809;//0x8009000F
        public const int AccessDenied = -2146893808;//0x80090010
        public const int ObjectNotFound = -2146893807;//0x80090011
        public const int DataAlreadyEncrypted = -2146893806;//0x80090012
        public const int InvalidProvider = -2146893805;//0x80090013
        public const int InvalidProviderType = -2146893804;//0x80090014
        public const int InvalidProviderPublicKey = -2146893803;//0x80090015
        public const int KeysetNotFound = -2146893802;//0x80090016
        public const int ProviderTypeUndefined = -2146893801;//0x80090017
        public const int ProviderTypeRegistryInvalid = -2146893800;//0x80090018
        public const int KeysetUndefined = -2146893799;//0x80090019
        public const int KeysetRegistryInvalid = -2146893798;//0x8009001A
        public const int ProviderTypeMismatch = -2146893797;//0x8009001B
        public const int SignatureFileCorrupt = -2146893796;//0x8009001C
        public const int ProviderDllInitFailed = -2146893795;//0x8009001D
        public const int ProviderDllNotFound = -2146893794;//0x8009001E
        public const int KeysetParameterInvalid = -2146893793;//0x8009001F
        public const int InternalError = -2146893792;//0x80090020
        public const int BaseError = -2146893791;//0x80090021

        /// <summary>
        /// Passes the caller's code and message unchanged to the base exception, for when the text
        /// should not come from the table in GetErrorMessage.
        /// </summary>
        public CryptoApiError(int j, string k) : base(j, k) { }

        /// <summary>
        /// The message is looked up from the code before the base constructor runs. For example,
        /// new CryptoApiError(BadKey) carries "Bad key.", while a code outside the table, such as
        /// 0, carries "Unknown CryptoAPI error."
        /// </summary>
        public CryptoApiError(int j) : base(j, GetErrorMessage(j)) { }

        /// <summary>
        /// Returns one fixed message for each constant above. A constant added to the list without
        /// a matching case here gets the default text rather than causing an error, so the
        /// constants and the cases must be kept in step by hand.
        /// </summary>
        public static string GetErrorMessage(int j)
        {
            // Every branch of the switch, the default included, assigns a string literal, so the
            // cast back to string on return always succeeds.
            System.IComparable<string> k;
            switch (j)
            {
                case -2146893823: // 0x80090001
                    k = "Bad UID.";
                    break;
                case -2146893822: // 0x80090002
                    k = "Bad hash.";
                    break;
                case -2146893821: // 0x80090003
                    k = "Bad key.";
                    break;
                case -2146893820: // 0x80090004
                    k = "Bad length.";
                    break;
                case -2146893819: // 0x80090005
                    k = "Bad data.";
                    break;
                case -2146893818: // 0x80090006
                    k = "Invalid signature.";
                    break;
                case -2146893817: // 0x80090007
                    k = "Bad version of provider.";
                    break;
                case -2146893816: // 0x80090008
                    k = "Invalid algorithm specified.";
                    break;
                case -2146893815: // 0x80090009
                    k = "Invalid flags specified.";
                    break;
                case -2146893814: // 0x8009000A
                    k = "Invalid type specified.";
                    break;
                case -2146893813: // 0x8009000B
                    k = "Key not valid for use in specified state.";
                    break;
                case -2146893812: // 0x8009000C
                    k = "Hash not valid for use in specified state.";
                    break;
                case -2146893811: // 0x8009000D
                    k = "Key does not exist.";
                    break;
                case -2146893810: // 0x8009000E
                    k = "Insufficient memory available for the operation.";
                    break;
                case -2146893809: // 0x8009000F
                    k = "Object already exists.";
                    break;
                case -2146893808: // 0x80090010
                    k = "Access denied.";
                    break;
                case -2146893807: // 0x80090011
                    k = "Object was not found.";
                    break;
                case -2146893806: // 0x80090012
                    k = "Data already encrypted.";
                    break;
                case -2146893805: // 0x80090013
                    k = "Invalid provider specified.";
                    break;
                case -2146893804: // 0x80090014
                    k = "Invalid provider type specified.";
                    break;
                case -2146893803: // 0x80090015
                    k = "Provider's public key is invalid.";
                    break;
                case -2146893802: // 0x80090016
                    k = "Keyset does not exist";
                    break;
                case -2146893801: // 0x80090017
                    k = "Provider type not defined.";
                    break;
                case -2146893800: // 0x80090018
                    k = "Provider type as registered is invalid.";
                    break;
                case -2146893799: // 0x80090019
                    k = "The keyset is not defined.";
                    break;
                case -2146893798: // 0x8009001A
                    k = "Keyset as registered is invalid.";
                    break;
                case -2146893797: // 0x8009001B
                    k = "Provider type does not match registered value.";
                    break;
                case -2146893796: // 0x8009001C
                    k = "The digital signature file is corrupt.";
                    break;
                case -2146893795: // 0x8009001D
                    k = "Provider DLL failed to initialize correctly.";
                    break;
                case -2146893794: // 0x8009001E
                    k = "Provider DLL could not be found.";
                    break;
                case -2146893793: // 0x8009001F
                    k = "The keyset parameter is invalid.";
                    break;
                case -2146893792: // 0x80090020
                    k = "An internal error occurred.";
                    break;
                case -2146893791: // 0x80090021
                    k = "A base error occurred.";
                    break;
                // Any code outside the 33 listed values lands here, including zero and all
                // positive values.
                default:
                    k = "Unknown CryptoAPI error.";
                    break;
            }
            return (string)k;
        }

        /// <summary>
        /// Forwards the handle, the search value and the byte array to the external certificate
        /// lookup and returns its handle unchanged. The search value must be a string at run time,
        /// because it is cast through object to string before the call, and any other class type
        /// throws InvalidCastException.
        /// </summary>
        internal static nint FindCertificate<T0>(nint j, T0 k, byte[] p, short q, short s) where T0 : class
        {
            return nsoftware.Sys.Internal.Public.CertLib.FindCert(j, (string)(object)k, p);
        }

        internal static nsoftware.Sys.Internal.Public.NetworkParameters GetNetworkParameters(char j, int k)
        {
            // The IP helper call returns object, so the result is cast to the library's
            // NetworkParameters type. An object of any other type would throw InvalidCastException
            // here instead of returning.
            object q = nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetNetworkParams();
            return (nsoftware.Sys.Internal.Public.NetworkParameters)q;
        }
    }
}
