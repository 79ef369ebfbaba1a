namespace Asn1Codec
{
    internal class CipherErrorCodes
    {
        public CipherErrorCodes()
        {
        }

        #region Constants
        /// <summary>
        /// Error codes run consecutively from 2800, one per kind of invalid cipher input: key, IV,
        /// block and mode.
        /// </summary>
        internal const int InvalidKeyError = 2800;
        internal const int InvalidIVError = 2801;
        internal const int InvalidBlockError = 2802;
        internal const int InvalidModeError = 2803;
        #endregion
    }
}
