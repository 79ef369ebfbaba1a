/*
 * Holds an alias, an optional EDM name, and a default value, facet value and type text, the last
 * three kept in a TextParts field. SetDefault also records whether the default is null or empty,
 * and SetHasValue(true) clears the default, which keeps that flag and the stored default in step.
 * GetEdmKind classifies the type text into a small numeric kind.
 */
using System;

namespace Asn1Codec
{
    internal sealed class EdmTypeInfo : KeyBase
    {
        private string edmName;
        private string aliasName;
        private bool isNullDefault;

        public EdmTypeInfo()
        {
        }

        /// <summary>
        /// Both constructors go through SetDefault so the empty-default flag is computed from the
        /// given value, not left false.
        /// </summary>
        public EdmTypeInfo(string alias, string defaultValue)
        {
            this.SetAlias(alias);
            this.SetDefault(defaultValue);
        }

        public EdmTypeInfo(string alias, string defaultValue, string typeText)
        {
            this.SetAlias(alias);
            this.SetDefault(defaultValue);
            this.SetTypeText(typeText);
        }

        public string GetEdmName()
        {
            return this.edmName;
        }

        public void SetEdmName(string name)
        {
            this.edmName = name;
        }

        public string ContributorUri()
        {
            return this.aliasName;
        }

        public void SetAlias(string alias)
        {
            this.aliasName = alias;
        }

        public string GetPassword()
        {
            return this.parts.First;
        }

        public void SetDefault(string value)
        {
            this.parts.First = value;
            this.isNullDefault = ODataRequestClient.IsNullOrEmpty(value);
        }

        public string GetFacetValue()
        {
            return this.parts.Second;
        }

        internal void SetFacetValue(string value)
        {
            this.parts.Second = value;
        }

        /// <summary>
        /// Returns true when the default is null or empty, or after SetHasValue(true) has cleared
        /// it; it is false when a non-empty default is stored.
        /// </summary>
        public bool HasValue()
        {
            return this.isNullDefault;
        }

        public void SetHasValue(bool value)
        {
            this.isNullDefault = value;
            if (value)
            {
                this.parts.First = "";
            }
        }

        public string GetTypeText()
        {
            return this.parts.Label;
        }

        public void SetTypeText(string value)
        {
            this.parts.Label = value;
        }

        /// <summary>
        /// The numeric names (Edm.Double, Edm.Float, Edm.Int) are tested first and give 3, then
        /// Edm.Boolean gives 4; null or empty type text skips both tests, and any unmatched text
        /// also falls through to 2.
        /// </summary>
        public int GetEdmKind()
        {
            int result;
            if (!BufferHelper.IsNullOrEmpty(this.parts.Label))
            {
                if (StringIndexer.N<string, string>(this.parts.Label, "Edm.Double", 708, 692) >= 0 || StringIndexer.N<string, string>(this.parts.Label, "Edm.Float", 247, 135) >= 0 || StringIndexer.N<string, string>(this.parts.Label, "Edm.Int", 730, 682) >= 0)
                {
                    result = 3;
                    return result;
                }
                if (StringIndexer.N<string, string>(this.parts.Label, "Edm.Boolean", 16, 96) >= 0)
                {
                    result = 4;
                    return result;
                }
            }
            result = 2;
            return result;
        }

        /// <summary>
        /// Created by a field initializer, so it exists before any constructor body runs SetDefault
        /// or SetTypeText.
        /// </summary>
        private EvdeFen.Functions.ASIN.TextParts parts = new EvdeFen.Functions.ASIN.TextParts();

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
