/*
 * Holds one named setting (a key, a value, an optional category and description, and an enabled
 * flag) and nests SettingsRecord, a record made only of fields. Each of the four constructors sets
 * just the fields it takes, and the others keep their type defaults.
 */
namespace Asn1Codec
{
    public class ConnectionSettings3
    {
        public string Key;
        public string Value;
        public string Category;
        public string Description;
        public bool IsEnabled;

        /// <summary>
        /// Only Key and Value are set here, so Category and Description stay null and IsEnabled
        /// stays false.
        /// </summary>
        public ConnectionSettings3(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public ConnectionSettings3(string key, string value, string description)
        {
            this.Key = key;
            this.Value = value;
            this.Description = description;
        }

        /// <summary>
        /// Category comes before description in this overload. Both are strings, so a call site
        /// that swaps them still compiles.
        /// </summary>
        public ConnectionSettings3(string key, string value, string category, string description)
        {
            this.Key = key;
            this.Value = value;
            this.Category = category;
            this.Description = description;
        }

        /// <summary>
        /// Category stays null here, and this is the only constructor that can set IsEnabled to
        /// true.
        /// </summary>
        public ConnectionSettings3(string key, string value, string description, bool enabled)
        {
            this.Key = key;
            this.Value = value;
            this.Description = description;
            this.IsEnabled = enabled;
        }

        /// <summary>
        /// A plain bag of fields with an empty constructor and no logic. Every field starts at its
        /// default until a caller assigns it, so the strings, Entries and the three byte arrays
        /// begin as null and the numbers begin as 0.
        /// </summary>
        internal sealed class SettingsRecord
        {
            internal string Name;
            internal bool IsSet;
            internal int Count;
            internal int Index;
            internal int Offset;
            internal string Label;
            internal int Mode;
            internal string Path;
            internal byte[] Data;
            internal byte[] KeyBytes;
            internal int Flags;
            internal int Size;
            internal bool Enabled;
            internal string Id;
            internal byte Type;
            internal string Host;
            internal byte Version;
            internal byte Kind;
            internal string Header;
            internal string Prefix;
            internal bool Closed;
            internal byte Status;
            internal byte Option;
            internal string Text;
            internal string Extra;
            internal int Limit;
            internal byte[] Buffer;
            internal EntryList Entries;
            internal int Start;
            internal int End;

            internal SettingsRecord()
            {
            }
        }
    }
}
