/*
 * Holds nine values for one record and returns each through a getter. Label, version and
 * description go in a RecipientFields object, the password in a private field, and the title,
 * source, target, category and notes in inherited members.
 */
namespace Asn1Codec
{
    internal sealed class RecordEntry : KeyBase
    {
        private string password;
        private EnvelopedDataEncoder.RecipientFields fields = new EnvelopedDataEncoder.RecipientFields();

        /// <summary>
        /// The six-argument form fills description, category and notes with ""; the parameterless
        /// form uses "" for every string and 0 for the version.
        /// </summary>
        public RecordEntry(string label, string title, string source, string target, string password, long version)
        {
            fields.Identifier = label;
            Title = title;
            this.Source = source;
            Target = target;
            this.password = password;
            fields.Serial = version;
            fields.KeyValue = "";
            base.Category = "";
            this.Notes = "";
        }

        public RecordEntry(string label, string title, string source, string target, string password, long version, string description, string category, string notes)
        {
            fields.Identifier = label;
            Title = title;
            this.Source = source;
            Target = target;
            this.password = password;
            fields.Serial = version;
            // The description is stored in fields.KeyValue and read back from there by
            // GetDescription.
            fields.KeyValue = description;
            base.Category = category;
            this.Notes = notes;
        }

        public RecordEntry()
        {
            fields.Identifier = "";
            Title = "";
            this.Source = "";
            Target = "";
            password = "";
            fields.Serial = 0L;
            fields.KeyValue = "";
            base.Category = "";
            this.Notes = "";
        }

        public string GetLabel()
        {
            return fields.Identifier;
        }

        public string GetTitle()
        {
            return this.Title;
        }

        public string GetSource()
        {
            return this.Source;
        }

        public string GetTarget()
        {
            return this.Target;
        }

        public string GetPassword()
        {
            return password;
        }

        public long GetVersion()
        {
            return fields.Serial;
        }

        public string GetDescription()
        {
            return fields.KeyValue;
        }

        public string GetCategory()
        {
            return base.Category;
        }

        public string GetNotes()
        {
            return this.Notes;
        }

        public override object Clone()
        {
            // MemberwiseClone only; unlike FilterCondition2's Clone, the fields object is not
            // copied separately.
            return MemberwiseClone();
        }
    }
}
