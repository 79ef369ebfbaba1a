namespace Asn1Codec
{
    using EvdeFen.Sql;

    /// <summary>
    /// A name in the case the database stores unquoted names in.
    /// </summary>
    public static class IdentifierQuoter
    {
        public static string Normalize(string name, RebuildOptions options)
        {
            if (name == null)
            {
                return null;
            }
            if (options.GetStoresUpperCaseIdentifiers())
            {
                return name.ToUpperInvariant();
            }
            if (options.GetStoresLowercaseIdentifiers())
            {
                return name.ToLowerInvariant();
            }
            return name;
        }

        public static string N(string name, RebuildOptions options)
        {
            return Normalize(name, options);
        }
    }
}
