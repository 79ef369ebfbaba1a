namespace Asn1Codec
{
	internal partial class XmlParser
	{
		// The settings OutputWriter passes on, as the parser's other versions (003/006 MarkupParser) keep them.
		private bool allowLeadingDigit;

		private bool keepPrefixes = true;

		private bool disableEntityEvent;

		private bool fireAttributeEvent;

		private int stringProcessingOptions;

		/// <summary>Digits may start a name.</summary>
		public bool GetAllowLeadingDigit() { return allowLeadingDigit; }

		public void SetAllowLeadingDigit(bool value) { allowLeadingDigit = value; }

		/// <summary>Element names keep their prefix where no namespaces are resolved.</summary>
		public bool GetKeepPrefixes() { return keepPrefixes; }

		public void SetKeepPrefixes(bool value) { keepPrefixes = value; }

		/// <summary>Entities are resolved without the entity event.</summary>
		public bool GetDisableEntityEvent() { return disableEntityEvent; }

		public void SetDisableEntityEvent(bool value) { disableEntityEvent = value; }

		/// <summary>Attributes go to the attribute event, which the parser does not raise, instead of the attribute list.</summary>
		public bool GetFireAttributeEvent() { return fireAttributeEvent; }

		public void SetFireAttributeEvent(bool value) { fireAttributeEvent = value; }

		/// <summary>1: the built-in entities are resolved in text also without a DOM.</summary>
		public int GetStringProcessingOptions() { return stringProcessingOptions; }

		public void SetStringProcessingOptions(int value) { stringProcessingOptions = value; }

		private static string StripPrefix(string name)
		{
			int colon = name.IndexOf(':');
			return colon > 0 ? name.Substring(colon + 1) : name;
		}
	}
}
