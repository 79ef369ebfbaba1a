/*
 * Holds a key, value, label and active flag, plus a list of namespace declarations that can be
 * added and later looked up by prefix.
 */
namespace Asn1Codec
{
	internal sealed class NamedValueSet
	{
		public string Value;
		public string Key;
		public string Label;
		public bool IsActive;

		public NamedValueSet():this(@"",@"",@"")
		{
		}

		public EntryList Items=new EntryList();

		public NamedValueSet(string key, string value, string label)
		{
			Value=value;
			Label=label;
			Key=key;
		}

		public string ToCombinedString()
		{
			// An empty key yields just the value; key "a" with value "b" gives "a:b".
			return ((Key.Length>0)? Key+":"+Value: Value);
		}

		public NamespaceDeclaration AddItem(string class_,string val)
		{
			NamespaceDeclaration declaration=new NamespaceDeclaration(val,class_);
			Items.Add(declaration);
			return declaration;
		}

		public NamespaceDeclaration FindItem(string class_)
		{
			// Scans from the end, so the most recently added declaration with a matching prefix is
			// returned.
			for(int num=Items.GetCount()-1;num>=0;num--)
			{
				NamespaceDeclaration cyT=(NamespaceDeclaration)Items.PeekItem(num);
				if(cyT.GetPrefixName()==class_)
				{
					return cyT;
				}
			}
			return null;
		}
	}
}
