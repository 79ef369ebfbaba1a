/*
 * Holds a key, value and scope as three public mutable strings.
 */
namespace Asn1Codec
{
	public class NamedSetting
	{
		public string Key;
		public string Value;
		public string Scope;

		public NamedSetting(string key, string value, string scope)
		{
			Key = key;
			Value = value;
			this.Scope = scope;
		}
	}
}
