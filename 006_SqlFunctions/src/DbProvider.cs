using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// The schema scripts (.rsd, .mirorel) a named provider carries as resources of this assembly,
    /// named "provider.file"; file names match without case. The scripted data access asks it for a
    /// script it finds in no file under the schema location.
    /// </summary>
    public sealed class DbProvider
    {
        private static readonly Dictionary<string, DbProvider> providers = new Dictionary<string, DbProvider>(StringComparer.OrdinalIgnoreCase);

        private readonly string prefix;

        private DbProvider(string name)
        {
            prefix = name + ".";
        }

        /// <summary>
        /// The provider of the named schema; one instance per name.
        /// </summary>
        internal static DbProvider f(string name)
        {
            lock (providers)
            {
                DbProvider provider;
                if (!providers.TryGetValue(name, out provider))
                {
                    provider = new DbProvider(name);
                    providers[name] = provider;
                }
                return provider;
            }
        }

        /// <summary>
        /// The provider of the default schema, MySQL.
        /// </summary>
        internal static DbProvider J()
        {
            return f("MySQL");
        }

        /// <summary>
        /// The names of the provider's scripts, without the provider's prefix.
        /// </summary>
        public string[] GetResourceNames()
        {
            List<string> names = new List<string>();
            foreach (string resource in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (resource.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    names.Add(resource.Substring(prefix.Length));
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// The text of the named script, or null when the provider has none.
        /// </summary>
        internal string P(string fileName)
        {
            foreach (string name in GetResourceNames())
            {
                if (string.Equals(name, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(prefix + name))
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Whether the provider has the named script.
        /// </summary>
        internal bool a(string fileName)
        {
            return P(fileName) != null;
        }
    }
}
