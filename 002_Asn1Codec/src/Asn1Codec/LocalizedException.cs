namespace Asn1Codec
{
    /// <summary>
    /// An MIRORELException with an empty short message, built from text or from another exception.
    /// </summary>
    public class LocalizedException : MelmeTro.MIRORELException
    {
        public LocalizedException(string message) : base("", message)
        {
        }

        /// <summary>
        /// The wrapped exception stays attached as the inner exception.
        /// </summary>
        public LocalizedException(System.Exception ex) : base("", OperationDispatcher.GetExceptionMessage<System.Exception>(ex, '\u032C', 771), ex)
        {
        }
    }
}
