using System;

namespace Asn1Codec
{
	/// <summary>
	/// Summary description for Relationships
	/// </summary>
	internal sealed class Relationship
	{
		private string relationshipType;

		private ArrayListCloner.TransformOptions info = new ArrayListCloner.TransformOptions();

		public Relationship()
		{
		}

		/// <summary>
		/// Reads Id, Type, Target and TargetMode from the attributes; attribute names are matched
		/// exactly.
		/// </summary>
		internal Relationship(XmlElement xml, string basePath)
		{
			for (int i = 0; i < xml.NamespaceDeclarations.ItemCount(); i++)
			{
				QualifiedName attribute = (QualifiedName)xml.NamespaceDeclarations.GetItemAt(i);
				if (XmlName.AreEqual<string, string>(attribute.localName, "Id", 388, 499))
				{
					info.Name = attribute.value;
				}
				else if (XmlName.AreEqual<string, string>(attribute.localName, "Type", 324, 307))
				{
					relationshipType = attribute.value;
				}
				else if (XmlName.AreEqual<string, string>(attribute.localName, "Target", 327, 304))
				{
					info.Uri = attribute.value;
				}
				else if (XmlName.AreEqual<string, string>(attribute.localName, "TargetMode", 54, 65))
				{
					// Only TargetMode "External" marks the relationship as external; any other
					// value, or a missing attribute, leaves it internal.
					info.IsEnabled = XmlName.AreEqual<string, string>(attribute.value, "External", 832, 823);
				}
			}
			// An internal target gets the base path put in front; an external target is kept as
			// written.
			if (!TextCodec3.IsNullOrShort(info.Uri))
			{
				// This runs after the loop, so it does not depend on whether TargetMode comes
				// before or after Target.
				info.Uri = (info.IsEnabled ? "" : basePath) + info.Uri;
			}
		}

		public string GetTag()
		{
			return info.Label;
		}

		public void SetTag(string aub)
		{
			info.Label = aub;
		}

		/// <summary>
		/// Id of the Relationship
		/// </summary>
		public string GetId()
		{
			return info.Name;
		}

		public void SetId(string aub)
		{
			info.Name = aub;
		}

		/// <summary>
		/// Target of the Relationship
		/// </summary>
		public string GetTarget()
		{
			return info.Uri;
		}

		public void SetTarget(string aub)
		{
			info.Uri = aub;
		}

		/// <summary>
		/// Type of the Relationship
		/// </summary>
		public string GetRelationshipType()
		{
			return relationshipType;
		}

		public void SetRelationshipType(string aub)
		{
			relationshipType = aub;
		}

		/// <summary>
		/// The copy also keeps the external flag, which has no setter of its own.
		/// </summary>
		public object Clone()
		{
			Relationship copy = new Relationship();
			copy.SetTag(info.Label);
			copy.SetId(info.Name);
			copy.SetTarget(info.Uri);
			copy.SetRelationshipType(relationshipType);
			copy.info.IsEnabled = info.IsEnabled;
			return copy;
		}

		public bool IsExternal()
		{
			return info.IsEnabled;
		}
	}
}
