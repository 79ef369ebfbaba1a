namespace Asn1Codec
{
    using System;
    using System.Data.Common;

    public static partial class ParameterBinder
    {
        /// <summary>
        /// The settings of a connection string (name=value;...), by name; quoted values lose their quotes.
        /// </summary>
        internal static ObjectHashtable ParseConnectionString(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            ObjectHashtable settings = new ObjectHashtable();
            foreach (string key in builder.Keys)
            {
                settings.Put(key, Convert.ToString(builder[key]));
            }
            return settings;
        }
    }
}
