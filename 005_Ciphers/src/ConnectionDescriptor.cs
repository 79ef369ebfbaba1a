/*
 * Holds a named path with an optional template, description and default flag as public fields.
 * Each constructor sets only the fields it takes, so the others stay null or false.
 */
namespace Ciphers
{
    internal class ConnectionDescriptor
    {
        public string Name;
        public string Path;
        public string Template;
        public string Description;
        public bool IsDefault;

        public ConnectionDescriptor(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public ConnectionDescriptor(string name, string path, string description)
        {
            Name = name;
            Path = path;
            Description = description;
        }

        public ConnectionDescriptor(string name, string path, string template, string description)
        {
            Name = name;
            Path = path;
            Template = template;
            Description = description;
        }

        /// <summary>
        /// Sets IsDefault instead of Template, so descriptors built here always have a null
        /// Template.
        /// </summary>
        public ConnectionDescriptor(string name, string path, string description, bool isDefault)
        {
            Name = name;
            Path = path;
            Description = description;
            IsDefault = isDefault;
        }
    }
}
