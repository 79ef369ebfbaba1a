/*
 * Holds one named setting as public fields, together with an optional source, description and
 * required flag. Each constructor fills a different subset of these fields, and the fields it
 * skips stay null or false. No constructor sets both Source and Required.
 */
using System.Runtime.InteropServices;

namespace kwo170n
{
	internal partial class SettingInfo
	{
		public SettingInfo(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}

		public SettingInfo(string name, string value, string description)
		{
			this.Name = name;
			this.Value = value;
			this.Description = description;
		}

		public SettingInfo(string name, string value, string source, string description)
		{
			this.Name = name;
			this.Value = value;
			this.Source = source;
			this.Description = description;
		}

		public SettingInfo(string name, string value, string description, bool required)
		{
			this.Name = name;
			this.Value = value;
			this.Description = description;
			this.Required = required;
		}

		public string Name;

		public string Value;

		public string Source;

		public string Description;

		public bool Required;


		/// <summary>
		/// Item mirrors SettingInfo without Source. LayoutKind.Auto lets the runtime reorder its
		/// fields, so it is not meant for marshalling.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct Item
		{
			internal string Name;

			internal string Value;

			internal string Description;

			internal bool Required;
		}
	}
}
