using System;


namespace Asn1Codec
{
internal sealed class SchemaProperty : EdmxElement
{
	/// <summary>
	/// Holds the attribute text, the nullable flag and the type name; the parsing constructor fills
	/// it, and the getters read it.
	/// </summary>
	private RelationshipData data;

	public SchemaProperty()
	{
		this.data = new RelationshipData();
		this.data.i = "";
		this.data.J = true;
		this.data.q = "";
	}

	public string GetName2()
	{
		return this.data.i;
	}

	public bool IsNullable()
	{
		return this.data.J;
	}

	public string GetTypeName()
	{
		return this.data.q;
	}

	public bool IsComplexType()
	{
		// Returns true when the type name does not match "Edm.", so the default empty type name
		// also counts as complex.
		return !TripleDesHelper.MatchStrings(this.data.q, "Edm.", 969, 1018);
	}

	public SchemaProperty(string elementName, MarkupParser parser, int level) : base(elementName, parser, level)
	{
		this.data = new RelationshipData();
		this.data.i = "";
		this.data.J = true;
		this.data.q = "";
		int count = parser.GetAttributeCount();
		for (int i = 0; i < count; i++)
		{
			object obj = parser.GetAttributeNameAt(i);
			object obj2 = parser.GetAttributeValueAt(i);
			// Appends each attribute as name="value", with a space after every pair except the
			// last, so Type="X" Nullable="false" becomes one string.
			this.data.i = NamespaceXmlWriter.JoinStrings(new string[] { this.data.i, (string)obj, "=\"", (string)obj2, "\"" }, 118, '$');
			if (i < count-1)
			{
				this.data.i = AtomFeed.ConcatValues(this.data.i, " ", 624, 585);
			}
			if (ODataClient.IsSameIgnoreCase((string)obj, "Type"))
			{
				this.data.q = (string)obj2;
				continue;
			}
			if (ODataClient.IsSameIgnoreCase((string)obj, "Nullable"))
			{
				// Nullable stays true unless this attribute is present, and any value other than
				// "true" sets it false.
				this.data.J = ODataClient.IsSameIgnoreCase((string)obj2, "true");
				continue;
			}
		}
	}

	public override object Clone()
	{
		// MemberwiseClone is shallow, so the clone shares the same data object.
		return base.MemberwiseClone();
	}
}
}
