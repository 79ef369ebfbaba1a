/*
 * Wraps MailSession, passing optional WrapperOptions to its base as an IRecordReader.
 */
using MelmeTro;

namespace Asn1Codec
{
    public class ObjectWrapper : MailSession
    {
        /// <summary>
        /// Chains to the options constructor with null, which reaches the base unchanged.
        /// </summary>
        public ObjectWrapper() : this(null)
        {
        }
        public ObjectWrapper(WrapperOptions d) : base((IRecordReader)d)
        {
        }
    }
}
