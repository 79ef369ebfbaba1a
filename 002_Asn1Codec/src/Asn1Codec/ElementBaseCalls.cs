namespace Asn1Codec {
	/// <summary>The names the keywords' callers use, on the ElementBase interface.</summary>
	internal static class ElementBaseCalls {
		public static void Apply(this ElementBase element, RequestContext context) { element.Execute(context); }

		public static void WriteChildren(this ElementBase element, RequestContext context) { element.Execute(context); }

		public static void Accept(this ElementBase element, CodeBuilder builder) { element.Compile(builder); }
	}
}
