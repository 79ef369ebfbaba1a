/*
 * Hands out a null CacheManager where an empty context is wanted.
 */
namespace SqlFunctions {
internal static class NullContextFactory {
	public static CacheManager CreateEmptyContext() {
		CacheManager context = null;
		return context;
	}

	}
}
