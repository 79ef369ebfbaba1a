/*
 * Models a structural property read from schema XML. The parsing constructor walks every attribute
 * of the current element, rebuilds them as a space-separated list of name="value" text, and picks
 * out Type and Nullable case-insensitively. IsCustomType reports whether the type name lacks the
 * Edm. prefix. A static helper returns a command's transaction or null, depending on a key check.
 */
using System;
using System.Data.Common;

namespace Asn1Codec
{
    internal sealed class EdmProperty : SchemaElement
    {
        private string attributeText;
        private bool nullable;

        public EdmProperty()
        {
            this.attributeText = "";
            // Nullable defaults to true when no Nullable attribute is present.
            this.nullable = true;
            this.description = "";
        }

        public string GetSummary()
        {
            return this.attributeText;
        }

        public bool GetPassword()
        {
            return this.nullable;
        }

        public string GetTypeName()
        {
            return description;
        }

        public bool IsCustomType()
        {
            return !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((description as string), "Edm.", 339, 379);
        }

        public EdmProperty(string name, XmlParser reader, int version) : base(name, reader, version)
        {
            this.attributeText = "";
            this.nullable = true;
            this.description = "";
            int num = reader.Sign();
            for (int i = 0; i < num; i++)
            {
                string key = reader.GetAttributeName(i);
                string value = reader.GetAttributeValue(i);
                // Values are appended exactly as read; for attributes Name=Id and Type=Edm.Int32
                // the text becomes Name="Id" Type="Edm.Int32", with the space added only between
                // attributes, never after the last.
                this.attributeText = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
                {
                    (attributeText as string),
                    key,
                    "=\"",
                    value,
                    "\""
                }, 139, 150);
                if (i < num - 1)
                {
                    this.attributeText = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.attributeText, " ", 786, '̫');
                }
                if (ODataRequestClient.EqualsIgnoreCase(key, "Type"))
                {
                    description = value;
                }
                else if (ODataRequestClient.EqualsIgnoreCase(key, "Nullable"))
                {
                    // Any Nullable value other than "true", in any letter case, makes the property
                    // non-nullable.
                    this.nullable = ODataRequestClient.EqualsIgnoreCase(value, "true");
                }
            }
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }

        internal static DbTransaction GetTransaction<T0>(T0 command, char key, short salt) where T0 : DbCommand
        {
            // A failed key check gives null, the same result as a command that has no transaction.
            if ((key ^ salt) - 89 != 0)
            {
                return null;
            }
            return command.Transaction;
        }
    }
}
