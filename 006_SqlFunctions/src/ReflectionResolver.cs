/*
 * Resolves a type name first through the configuration, passing the name through
 * Utilities.ToUpperInvariant2 and wrapping any CLR type found in a BoundType with only ClrType
 * set, and otherwise through the settings' own lookup.
 */
namespace SqlFunctions {
    using System;

    internal sealed class ReflectionResolver : FilterChain {
        private EngineSettings settings;

        private EngineConfiguration configuration;

        public ReflectionResolver(EngineSettings settings, EngineConfiguration configuration) {
            this.settings = settings;
            this.configuration = configuration;
        }

        /// <summary>
        /// Imports are ignored; this resolver has no alias handling.
        /// </summary>
        public void AddImport(string library, string prefix, string alias) {
        }

        public BoundType ResolveType(string name, int context) {
            if (configuration != null) {
                System.Type type = configuration.FindType(Utilities.ToUpperInvariant2(name));
                if (type != null) {
                    BoundType bound = new BoundType();
                    bound.ClrType = type;
                    return bound;
                }
            }
            return settings.LookupType(name, context);
        }
    }
}
