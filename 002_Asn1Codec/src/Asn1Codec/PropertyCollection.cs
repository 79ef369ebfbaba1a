using System;

namespace Asn1Codec
{
	/// <summary>
	/// The rows of sys_connection_properties (ProviderSettings.BuildSettingsMetadata and
	/// MetadataConnection's session rows): one item per setting, its ten values in the order of
	/// AttributeNames, kept and sorted by name.
	/// </summary>
	public class PropertyCollection : LookupCollection<MelmeTro.MIRORELItem>
	{
		/// <summary>
		/// The columns of sys_connection_properties, then the setting's property name.
		/// </summary>
		public static readonly string[] AttributeNames = new string[] { "Name", "ShortDescription", "Type", "Values", "Default", "Category", "Required", "Value", "IsSessionProperty", "PropertyName" };

		/// <summary>
		/// The values come flat, ten to a setting.
		/// </summary>
		public PropertyCollection(string[] values) : base(new MelmeTro.MIRORELItem[0])
		{
			for (int i = 0; i + AttributeNames.Length <= values.Length; i += AttributeNames.Length)
			{
				string[] row = new string[AttributeNames.Length];
				Array.Copy(values, i, row, 0, row.Length);
				SetAttributes(row, AttributeNames);
			}
		}

		/// <summary>
		/// Adds one setting: values[i] under names[i].
		/// </summary>
		public void SetAttributes(string[] values, string[] names)
		{
			AttributeItem item = new AttributeItem(new FeedElement());
			item.SetWritable(true);
			for (int i = 0; i < names.Length && i < values.Length; i++)
			{
				item.SetAttr(names[i], values[i]);
			}
			Add2(item);
		}

		public TypedList<MelmeTro.MIRORELItem> GetItemList()
		{
			return Items;
		}

		public override int Compare(MelmeTro.MIRORELItem first, MelmeTro.MIRORELItem second)
		{
			return string.Compare(first.GetAttr("Name"), second.GetAttr("Name"), StringComparison.OrdinalIgnoreCase);
		}

		protected internal override string GetKey(MelmeTro.MIRORELItem item)
		{
			return item.GetAttr("Name");
		}
	}
}
