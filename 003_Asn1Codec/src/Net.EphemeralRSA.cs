using System.Security.Principal;


namespace Asn1Codec
{
  internal sealed class TextValue2 : ConnectionBase
  {
		public TextValue2() {
			Alias = "";
		}

		/// <summary>
		/// Unlike SetText, a null text is kept as null here.
		/// </summary>
		public TextValue2(string text) {
			Alias = "";
			Alias = text;
		}

		public string GetText() {
			return Alias;
		}

		/// <summary>
		/// Null is stored as an empty string, so GetText never returns null after this call.
		/// </summary>
		public void SetText(string text) {
			Alias = text == null ? "" : text;
		}

		public override object Clone() {
			object copy = MemberwiseClone();
			return copy;
		}

		internal static string JoinStrings(object[] parts, int key, char salt) {
			return string.Concat(parts);
		}

		internal static string GetKnownHeaderName(int index, char key, char salt) {
			return System.Web.HttpWorkerRequest.GetKnownRequestHeaderName(index);
		}
  }
}
