namespace Asn1Codec {

	sealed internal partial class MirorelCallKeyword {
		/// <summary>Call proxy: the values of a key of a name/value collection.</summary>
		internal static string[] GetQueryValues<T0, T1>(T0 values, T1 name, int key1, int key2) where T0 : System.Collections.Specialized.NameValueCollection where T1 : class {
			return values.GetValues((string)(object)name);
		}
	}
}
