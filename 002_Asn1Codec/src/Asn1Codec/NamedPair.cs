/*
 * Holds three strings, two in a RdnSequence.NameValuePair and one in the inherited Name, and
 * returns them through GetPrimary, GetSecondary and GetTertiary; both constructors set all three.
 */
namespace Asn1Codec
{
    internal sealed partial class NamedPair : KeyBase
    {
        private RdnSequence.NameValuePair pair;

        public NamedPair()
        {
            pair.Value = "";
            this.Name = "";
            pair.Type = "";
        }

        public NamedPair(string primary, string secondary, string tertiary)
        {
            pair.Value = primary;
            this.Name = secondary;
            pair.Type = tertiary;
        }

        public string GetPrimary()
        {
            return pair.Value;
        }

        public string GetSecondary()
        {
            return this.Name;
        }

        public string GetTertiary()
        {
            return pair.Type;
        }

        /// <summary>
        /// Shallow MemberwiseClone; no member is copied separately.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
