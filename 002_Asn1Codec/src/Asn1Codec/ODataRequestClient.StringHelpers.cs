namespace Asn1Codec {
	internal sealed partial class ODataRequestClient {
		internal static bool IsNullOrEmpty(string value) {
			// Null and zero-length strings both count as empty.
			return value == null || !(ValueHelper.MeasureStringLength<string>(value, 518, 531) > 0);
		}

		/// <summary>A path (slashes kept) or a query value (all reserved characters escaped) in URL form.</summary>
		private static string z(string text, bool queryValue) {
			return queryValue ? System.Uri.EscapeDataString(text) : System.Uri.EscapeUriString(text);
		}

		internal static bool EqualsIgnoreCase(string first, string second) {
			if (IsNullOrEmpty(first) || IsNullOrEmpty(second)) {
				return false;
			}
			return MelmeTro.help.odata.pg_RSBnull_rst.ToLowerWithCulture<System.Globalization.CultureInfo, string>(first, RsaEncryptedKey.s(443, 'ƍ'), 140, '\u008E').Equals(second.ToLower(RsaEncryptedKey.s(254, 'È')));
		}
	}
}
