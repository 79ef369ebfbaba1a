/*
 * Abstract DbParameterCollection base that adds only a protected constructor.
 */
using System.Data.Common;

namespace kwo170n
{
	public abstract class ProviderParameterCollection : DbParameterCollection
	{
		protected ProviderParameterCollection() {}
	}
}
