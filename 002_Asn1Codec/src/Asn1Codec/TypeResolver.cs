/*
 * Lazily created shared instance that resolves type names, looking in AppConfig.TypeMap before the
 * formatter registry.
 */
using System;

namespace Asn1Codec
{
	sealed class TypeResolver : ErrorInfo {

		private static ErrorInfo instance = null;

		public static ErrorInfo GetInstance()
		{
			if (instance == null)
			{
				instance = new TypeResolver();
			}
			return instance;
		}

		public Type ResolveType(String s)
		{
			lock(instance)
			{
				if(AppConfig.TypeMap.ContainsKey(s))
				{
					return AppConfig.TypeMap.Get2(s);
				}
				return FormatterRegistry.GetFormatterType(s);
			}
		}

		public Object GetDefaultValue(String s)
		{
			// Every name gets null as its default value.
			return null;
		}
	}
}
