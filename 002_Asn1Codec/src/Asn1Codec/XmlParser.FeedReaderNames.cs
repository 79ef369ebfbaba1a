namespace Asn1Codec
{
	internal partial class XmlParser
	{
		/// <summary>Builds the node tree while parsing (the name the item readers call it by).</summary>
		public void SetStandalone(bool value)
		{
			SetBuildDomFlag(value);
		}

		/// <summary>Captures all input text (the name the item readers call it by).</summary>
		public void SetCaptureEnabled(bool value)
		{
			SetContentCapture(value);
		}

		/// <summary>Parses the text, one character at a time.</summary>
		public void WriteTextString(string text)
		{
			AppendName(text);
		}

		/// <summary>The attributes of the selected node, or of the current element.</summary>
		public ObjectStack2 GetCurrentChildren()
		{
			return GetCurrentNodes();
		}
	}
}
