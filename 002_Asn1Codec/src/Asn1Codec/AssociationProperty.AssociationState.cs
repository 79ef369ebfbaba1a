namespace Asn1Codec
{
    internal sealed partial class AssociationProperty
    {
        /// <summary>
        /// The syslog sender's settings (SyslogSender): UseHostname (IsRequired), UseLocalTime
        /// (IsOptional) and the owner its events go to.
        /// </summary>
        internal sealed class AssociationState
        {
            internal bool IsRequired;
            internal bool IsOptional;
            internal ConfigSource Owner;
        }
    }
}
