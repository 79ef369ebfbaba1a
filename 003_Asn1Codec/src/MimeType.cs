/*
 * Holds a media type as three strings (type, subtype and parameters), with getters, setters and
 * copy and compare helpers. Type and subtype are kept in typeParts as Name and Value, and
 * parameters in its own field. The shorter constructors pass empty strings for the parts they
 * omit.
 */
namespace Asn1Codec
{
    internal sealed class MimeType
    {
        private string parameters;

        private AdapterConfig.RequestKey typeParts;

        public MimeType() : this("", "", "")
        {
        }

        public MimeType(string type, string subtype) : this(type, subtype, "")
        {
        }

        /// <summary>
        /// Every other constructor ends here, so all three parts are always assigned.
        /// </summary>
        public MimeType(string type, string subtype, string parameters)
        {
            typeParts.Name = type;
            typeParts.Value = subtype;
            this.parameters = parameters;
        }

        public string Type()
        {
            return typeParts.Name;
        }

        public string Subtype()
        {
            return typeParts.Value;
        }

        public string Parameters()
        {
            return parameters;
        }

        public void SetType(string value)
        {
            typeParts.Name = value;
        }

        public void SetSubtype(string value)
        {
            typeParts.Value = value;
        }

        public void SetParameters(string value)
        {
            parameters = value;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public static MimeType CreateCopy(object source)
        {
            if (source == null)
            {
                return null;
            }

            // A source that is not a MimeType yields a MimeType with empty parts rather than null.
            MimeType copy = new MimeType();
            MimeType original = source as MimeType;
            if (original != null)
            {
                copy.typeParts.Name = original.typeParts.Name;
                copy.typeParts.Value = original.typeParts.Value;
                copy.parameters = original.parameters;
            }

            return copy;
        }

        public static bool AreEqual(object first, object second)
        {
            // Null is compared as a MimeType with all three parts empty; a non-null argument of
            // another type throws InvalidCastException at the cast.
            MimeType left = first == null ? new MimeType() : (MimeType)first;
            MimeType right = second == null ? new MimeType() : (MimeType)second;
            // The result is true only when type, subtype and parameters all match.
            bool equal = XmlName.AreEqual<string, string>(left.typeParts.Name, right.typeParts.Name, 176, 199) && XmlName.AreEqual<string, string>(left.typeParts.Value, right.typeParts.Value, 183, 192) && XmlName.AreEqual<string, string>(left.parameters, right.parameters, 227, 148);
            return equal;
        }
    }
}
