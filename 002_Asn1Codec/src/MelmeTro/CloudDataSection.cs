/*
 * Exposes a custom configuration section whose required "rsbimports" element holds a keyed list of
 * references, each carrying ns, lib and prefix strings. Each of the three classes builds its
 * property table once in a static constructor and returns it from its Properties override, so the
 * configuration runtime parses against these tables. The collection creates a CloudDataReference
 * for each entry and keys entries by their lib value, so lookups by name go through lib.
 */
using System;
using System.Configuration;


namespace MelmeTro
{
    public class CloudDataReference : ConfigurationElement
    {
        /// <summary>
        /// Static property descriptors shared by every instance; they are filled once by the static
        /// constructor before any instance exists.
        /// </summary>
        private static ConfigurationProperty _ns;
        private static ConfigurationProperty _lib;
        private static ConfigurationProperty _prefix;
        private static ConfigurationPropertyCollection __properties;


        static CloudDataReference() {
            _ns = new ConfigurationProperty("ns", typeof(string), null, ConfigurationPropertyOptions.None);
            // lib is both required and the key, so an entry without lib fails to load and lib
            // identifies the entry within the collection.
            _lib = new ConfigurationProperty("lib", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            _prefix = new ConfigurationProperty("prefix", typeof(string), null, ConfigurationPropertyOptions.None);
            __properties = new ConfigurationPropertyCollection();
            __properties.Add(_ns);
            __properties.Add(_lib);
            __properties.Add(_prefix);
        }

        [ConfigurationProperty("ns")]
        public string ns
        {
            get
            {
                // Reads through the base indexer by the same name registered in the static table;
                // an absent attribute yields null because the default value is null.
                return (string)base["ns"];
            }
        }

        [ConfigurationProperty("lib", IsRequired = true)]
        public string lib
        {
            get
            {
                return (string)base["lib"];
            }
        }

        [ConfigurationProperty("prefix")]
        public string prefix
        {
            get
            {
                return (string)base["prefix"];
            }
        }

        /// <summary>
        /// Returning the prebuilt table makes these three descriptors the element's full set of
        /// known attributes.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return __properties;
            }
        }

    }
    [ConfigurationCollection(typeof(CloudDataReference), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMap)]
    public class CloudDataReferenceCollection : ConfigurationElementCollection
    {
        private static ConfigurationPropertyCollection __properties;

        static CloudDataReferenceCollection()
        {
            // The collection declares no attributes of its own, so its table stays empty and only
            // child elements are parsed.
            __properties = new ConfigurationPropertyCollection();
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return __properties;
            }
        }
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }

        /// <summary>
        /// Looks up an entry by its lib value and returns null when no entry has that key.
        /// </summary>
        public new CloudDataReference this[string reference]
        {
            get
            {
                return (CloudDataReference)BaseGet(reference);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new CloudDataReference();
        }

        /// <summary>
        /// Entries are stored under their lib value, so the string indexer and add/remove/clear
        /// handling all match on lib.
        /// </summary>
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((CloudDataReference)element).lib;
        }

        public CloudDataReference this[int i]
        {
            get { return (CloudDataReference)BaseGet(i); }
            // Replaces the entry at position i by removing it first, then inserting the new value
            // at the same index. An empty slot is simply filled.
            set
            {
                if (BaseGet(i) != null)
                    BaseRemoveAt(i);
                this.BaseAdd(i, value);
            }
        }
    }

    public class CloudDataSection : ConfigurationSection
    {
        private static ConfigurationProperty _references;
        private static ConfigurationPropertyCollection __properties;

        static CloudDataSection()
        {
            // The collection is read from an element named "rsbimports" and is required for the
            // section to load.
            _references = new ConfigurationProperty("rsbimports", typeof(CloudDataReferenceCollection), null, ConfigurationPropertyOptions.IsRequired);
            __properties = new ConfigurationPropertyCollection();
            __properties.Add(_references);
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return __properties;
            }
        }

        [ConfigurationProperty("rsbimport")]
        public CloudDataReferenceCollection rsbimport
        {
            get
            {
                // Reads through the static descriptor, so the element name used is the one
                // registered in the static constructor.
                return ((CloudDataReferenceCollection)(base[_references]));
            }
        }
    }

}
