/*
 * Holds descriptive data for one entry: a byte payload, a set of text fields, an encryption flag
 * and an ObjectList of settings, each exposed through a getter and setter pair. Title, revision
 * and keyword are stored inside the entry field rather than in fields of their own. Setters store
 * what they are given without checks, except SetPayload, which stores the result of CloneBytes.
 */
namespace Ciphers
{
    internal sealed class EntryMetadata
    {
        private byte[] payload;
        private string name;
        private string comment;
        private string path;
        private string location;
        private string hash;
        private string owner;
        private string category;
        private string version;
        private string signature;
        private string tags;
        private string description;
        private bool encrypted;
        private ObjectList settings;
        /// <summary>
        /// Holds Label, Ordinal and Text, which the title, revision and keyword accessors read and
        /// write.
        /// </summary>
        private AlgorithmIdCodec.LabeledEntry entry;

        /// <summary>
        /// Every string starts empty rather than null, revision starts at 0, the payload starts as
        /// EmptyBytes and settings starts as a new ObjectList, so a fresh instance holds no null
        /// strings.
        /// </summary>
        internal EntryMetadata()
        {
            payload = Asn1Codec.SessionBase.EmptyBytes;
            entry.Ordinal = 0;
            name = "";
            comment = "";
            path = "";
            location = "";
            entry.Label = "";
            hash = "";
            owner = "";
            category = "";
            version = "";
            signature = "";
            entry.Text = "";
            tags = "";
            description = "";
            encrypted = false;
            settings = new ObjectList();
        }

        /// <summary>
        /// Returns the stored array itself, so changes the caller makes to it reach this instance.
        /// </summary>
        public byte[] GetPayload()
        {
            return payload;
        }

        /// <summary>
        /// Keeps the array returned by CloneBytes rather than the caller's reference.
        /// </summary>
        public void SetPayload(byte[] value)
        {
            payload = Asn1Codec.PemEncodingHelper.CloneBytes(value);
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public string GetComment()
        {
            return comment;
        }

        public void SetComment(string value)
        {
            comment = value;
        }

        public ObjectList GetSettings()
        {
            return settings;
        }

        /// <summary>
        /// Stores the reference as given, so later changes to that list show through GetSettings;
        /// null is accepted.
        /// </summary>
        public void SetSettings(ObjectList value)
        {
            settings = value;
        }

        public string GetPath()
        {
            return path;
        }

        public void SetPath(string value)
        {
            path = value;
        }

        public string GetLocation()
        {
            return location;
        }

        public void SetLocation(string value)
        {
            location = value;
        }

        /// <summary>
        /// Title is stored in entry.Label.
        /// </summary>
        public string GetTitle()
        {
            return entry.Label;
        }

        public void SetTitle(string value)
        {
            entry.Label = value;
        }

        /// <summary>
        /// Revision is stored in entry.Ordinal and stays 0 until set.
        /// </summary>
        public int GetRevision()
        {
            return entry.Ordinal;
        }

        public void SetRevision(int value)
        {
            entry.Ordinal = value;
        }

        public string GetHash()
        {
            return hash;
        }

        public void SetHash(string value)
        {
            hash = value;
        }

        public string GetOwner()
        {
            return owner;
        }

        public void SetOwner(string value)
        {
            owner = value;
        }

        public string GetCategory()
        {
            return category;
        }

        public void SetCategory(string value)
        {
            category = value;
        }

        public string GetVersion()
        {
            return version;
        }

        public void SetVersion(string value)
        {
            version = value;
        }

        public string GetSignature()
        {
            return signature;
        }

        public void SetSignature(string value)
        {
            signature = value;
        }

        /// <summary>
        /// Keyword is stored in entry.Text.
        /// </summary>
        public string GetKeyword()
        {
            return entry.Text;
        }

        public void SetKeyword(string value)
        {
            entry.Text = value;
        }

        public string GetDescription()
        {
            return description;
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public string GetTags()
        {
            return tags;
        }

        public void SetTags(string value)
        {
            tags = value;
        }

        public bool IsEncrypted()
        {
            return encrypted;
        }

        /// <summary>
        /// Only records the flag; within this class, nothing but IsEncrypted reads it.
        /// </summary>
        public void SetEncrypted(bool value)
        {
            encrypted = value;
        }
    }
}
