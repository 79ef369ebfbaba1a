/*
 * Pairs an option-type code with an optional data-context Type, and offers three shared instances
 * for the default, enhanced-query and cache-query codes.
 */
using System;

namespace EvdeFen.Sql
{
    public class DataAccessOptions
    {
        /// <summary>
        /// The shared instances carry no data-context Type, so DataContextClass is null on each of
        /// them.
        /// </summary>
        public static DataAccessOptions Default = new DataAccessOptions(OPTION_TYPE_DEFAULT, null);
        public static DataAccessOptions EnhancedQuery = new DataAccessOptions(OPTION_TYPE_ENHANCED_QUERY, null);
        public static DataAccessOptions CacheQuery = new DataAccessOptions(OPTION_TYPE_CACHE_QUERY, null);

        public const int OPTION_TYPE_DEFAULT = 0;
        public const int OPTION_TYPE_ENHANCED_QUERY = 1;
        public const int OPTION_TYPE_CACHE_QUERY = 2;

        public readonly int OptionType;
        public readonly Type DataContextClass;

        public DataAccessOptions(int optionType, Type dataContextClass)
        {
            this.OptionType = optionType;
            this.DataContextClass = dataContextClass;
        }

    }

}
