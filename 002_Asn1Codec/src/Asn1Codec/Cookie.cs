/*
 * Holds one cookie's name, value, expiry, domain, path and secure and HttpOnly flags, and can
 * build one from an attribute string. Parse splits the text with ParameterItem, takes the first
 * pair as name and value, and looks up the named attributes. Expiry, domain and path share one
 * TextParts instance. Two cookies are compared on name, domain and path, and the hash uses the
 * name alone, so value and expiry never affect comparisons.
 */
using System;
using static EvdeFen.Functions.ASIN;

namespace Asn1Codec
{
    internal sealed class Cookie : KeyBase
    {
        private bool secure;

        private string value;

        private bool httpOnly;

        /// <summary>
        /// Returns null when the text yields no entries. HttpOnly is always false here, while the
        /// two short public constructors set it to true.
        /// </summary>
        public static Cookie Parse(string text)
        {
            EntryList entries = (EntryList)ParameterItem.ParseAttributes(text);
            if (entries.GetCount() <= 0)
            {
                return null;
            }

            ParameterItem first = (ParameterItem)entries.GetItem(0);
            string name = first.GetName();
            string cookieValue = first.GetValue();
            string expires = ParameterItem.FindValue(entries, "expires");
            string domain = ParameterItem.FindValue(entries, "domain");
            string path = ParameterItem.FindValue(entries, "path");
            bool isSecure = ParameterItem.ContainsName(entries, "secure");
            return new Cookie(name, cookieValue, expires, domain, path, isSecure, false);
        }

        /// <summary>
        /// Both short constructors default secure to false and HttpOnly to true, with empty strings
        /// for the remaining parts.
        /// </summary>
        public Cookie() : this("", "", "", "", "", false, true)
        {
        }

        public Cookie(string name, string value) : this(name, value, "", "", "", false, true)
        {
        }

        /// <summary>
        /// Field initializers run before any constructor body, so parts exists even though it is
        /// declared after the constructors that chain into the one below.
        /// </summary>
        private TextParts parts = new TextParts();
        private string name;

        /// <summary>
        /// Expiry, domain and path go into parts.Second, parts.First and parts.Label, and the
        /// getters read the same slots.
        /// </summary>
        public Cookie(string name, string value, string expires, string domain, string path, bool secure, bool httpOnly)
        {
            this.name = name;
            this.value = value;
            parts.Second = expires;
            parts.First = domain;
            parts.Label = path;
            this.secure = secure;
            this.httpOnly = httpOnly;
        }

        public string GetDivFlag()
        {
            return this.name;
        }

        public string GetValue()
        {
            return value;
        }

        public string GetExpires()
        {
            return parts.Second;
        }

        public string GetDomain()
        {
            return parts.First;
        }

        public string GetPath()
        {
            return parts.Label;
        }

        public bool IsSecure()
        {
            return secure;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public void SetValue(string value)
        {
            this.value = value;
        }

        public bool IsHttpOnly()
        {
            return httpOnly;
        }

        /// <summary>
        /// A string argument is passed to a helper together with the name. Between two cookies,
        /// value, expiry and both flags are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is string)
            {
                return MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(this.name, obj, 769, 894);
            }

            if (obj is Cookie)
            {
                Cookie other = (Cookie)obj;
                return MelmeTro.unauth_rst.StringsEqual<string, string>(this.name, other.name, 595, 558)
                    && MelmeTro.unauth_rst.StringsEqual<string, string>(parts.First, other.parts.First, 844, 817)
                    && MelmeTro.unauth_rst.StringsEqual<string, string>(parts.Label, other.parts.Label, 425, 468);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }

        public override string ToString()
        {
            return MessageFormatter.y<string, string, string>(this.name, "=", value, 'ϑ', 1021);
        }

        /// <summary>
        /// MemberwiseClone copies references, so the clone shares the same TextParts object with
        /// the original.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
