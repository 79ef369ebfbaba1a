/*
 * Describes one connection setting and orders settings for display. A ConnectionProperty keeps
 * three forms of its name: PropertyName with spaces removed, NormalizedName as ConvertToName gives
 * it, and Key. Driver property maps use Key for lookups, and SetPropertyName fills it only once.
 * The constructors chain down to the two-argument one, which also marks the setting secret by its
 * name; the five-argument form may then take Name and Key from the attributes.
 * ConnectionPropertyComparer sorts by category, then puts required settings first, then sorts by
 * name.
 */
namespace kwo170n
{
    using System;
    using System.Collections;

	public class ConnectionProperty
	{
		public string Name = null; 
		public string Description = "";
		public bool Required = false; 
		public string Value = "";
		public string[] EnumValues = null; 
		public string Attributes = ""; 
		public string DefaultValue = ""; 
		public string Category = "Connection";
		public string DisplayName = null; 
		public string PropertyName = null;
		public string Key = null;
		public string NormalizedName = null;
		public string Type = "text";
		public bool IsSecret = false; 
		public bool Visible = true;

		public ConnectionProperty(string name, string propertyName)
		{
			Name = name; 
			this.SetPropertyName(propertyName);
			object realName = StringOps.ConvertToKey(propertyName);
			// The setting is secret when the ConvertToKey form of propertyName contains password,
			// pwd, secret, security or token. The match is case-sensitive on that form.
			this.IsSecret = (realName as string).IndexOf("password") >= 0 || (realName as string).IndexOf("pwd") >= 0 || (realName as string).IndexOf("secret") >= 0 || (realName as string).IndexOf("security") >= 0 || ((realName as string).Contains("token"));
		}
		
		public ConnectionProperty(string name, string value, string type, string attributes, string defaultvalue) : this(name, value, type, attributes, defaultvalue, name)
		{
			int pos;
			if(!StringOps.IsNullOrEmpty(attributes))
			{
				// Example: the attributes server=localhost give pos 6 and Name server. When Find
				// reports a semicolon past position zero, the first character is skipped. Key is
				// then replaced by ConvertToName of the new Name.
				pos = attributes.IndexOf('=');
				if(pos > 0)
				{
					if(StringOps.Find(attributes, ";") > 0)
						Name = attributes.Substring(1, pos - 1);
					else
						Name = attributes.Substring(0, pos);
					Key = ConvertToName(Name);
				}
			}
		}

		public ConnectionProperty(string name, string value, string type, string attributes, string defaultvalue, string propNewName) : this(name, value, type, attributes, defaultvalue, propNewName, true) {}

		/// <summary>
		/// An empty propNewName falls back to name for the display and property names.
		/// </summary>
		public ConnectionProperty(string name, string value, string type, string attributes, string defaultvalue, string propNewName, bool required) : this(name, StringOps.IfNullOrEmpty(propNewName, name))
		{
			Value = value;
			Attributes = attributes;
			DefaultValue = defaultvalue; 
			Required = required;
			Description = "";
			Type = type;
		}

		public void SetPropertyName(string propertyName)
		{
			// Example: Connection Type gives PropertyName ConnectionType and DisplayName
			// Connection Type. Key is filled only while it is still null, so a later call changes
			// NormalizedName but keeps Key.
			PropertyName = StringOps.Replace(propertyName, " ", "");
			NormalizedName = ConvertToName(PropertyName);
			DisplayName = propertyName;
			if(this.Key == null) 
				this.Key = this.NormalizedName;
		}

		public void SetEnumValues(string[] enumvalues)
		{
			this.EnumValues = enumvalues;
			// Example: {A} sets Value to A and clears the list. An empty array becomes null, and
			// with several values an empty Value takes the first one.
			if(enumvalues != null)
			{
				if(enumvalues.Length == 0)
					this.EnumValues = null;
				else if(enumvalues.Length == 1)
				{
					Value = this.EnumValues[0];
					this.EnumValues = null; 
				}
				else if(StringOps.IsNullOrEmpty(Value))
				{
					Value = this.EnumValues[0];
				}
			}
		}

		public override bool Equals(Object anObject)
		{
			// Compares normalized names, so a property also equals a plain string holding its
			// normalized name.
			return object.Equals(NormalizedName, anObject is ConnectionProperty ? ((ConnectionProperty)anObject).NormalizedName : anObject);
		}

		public static string ConvertToName(string anObject)
		{
			return StringOps.ConvertToKey(StringOps.Replace(anObject, " ", ""));
		}
		
		public static ConnectionProperty Clone(ConnectionProperty af)
		{
			// The constructor recomputes the derived fields, and every field is then overwritten,
			// so the copy matches even when Key differs from NormalizedName. EnumValues is shared
			// with the source, not copied.
			object returnCp = new ConnectionProperty(af.Name, af.PropertyName);
			(returnCp as ConnectionProperty).Name = af.Name; 
			(returnCp as ConnectionProperty).Description = af.Description;
			(returnCp as ConnectionProperty).Required = af.Required;
			(returnCp as ConnectionProperty).Value = af.Value;
			(returnCp as ConnectionProperty).EnumValues = af.EnumValues; 
			(returnCp as ConnectionProperty).Attributes = af.Attributes; 
			(returnCp as ConnectionProperty).DefaultValue = af.DefaultValue; 
			(returnCp as ConnectionProperty).Category = af.Category;
			(returnCp as ConnectionProperty).DisplayName = af.DisplayName; 
			(returnCp as ConnectionProperty).PropertyName = af.PropertyName;
			(returnCp as ConnectionProperty).Key = af.Key;
			(returnCp as ConnectionProperty).NormalizedName = af.NormalizedName;
			(returnCp as ConnectionProperty).Type = af.Type;
			(returnCp as ConnectionProperty).IsSecret = af.IsSecret;
			(returnCp as ConnectionProperty).Visible = af.Visible;
			object retCp = returnCp as ConnectionProperty;
			return (retCp as ConnectionProperty);
		}

		internal sealed class State
		{
			internal byte[] Buffer;
			internal int Offset;
			internal int Length;
			internal string Text;
			internal bool Quoted;
			internal bool Escaped;
			internal bool InValue;
			internal int Depth;
			internal bool IsKey;
			internal bool HasValue;
			internal bool Done;
			internal bool Trimmed;
			internal string Current;

			internal State()
			{
			}
		}
	}

	public class ConnectionPropertyComparer : IComparer
	{
		public int Compare(Object a, Object b)
		{
			object csca = (ConnectionProperty)a;
			object cscb = (ConnectionProperty)b;
			// Category decides first; ties go to required settings and then to name order.
			int ret = StringOps.Compare((csca as ConnectionProperty).Category, (cscb as ConnectionProperty).Category);
			if(ret != 0)
			{
				// A category missing from ConnectionCategories counts as unknown and is placed
				// after known ones; two unknown categories are ordered by their names.
				bool aKnown = ConnectionCategories.IndexOf((csca as ConnectionProperty).Category) >= 0;
				bool bKnown = ConnectionCategories.IndexOf((cscb as ConnectionProperty).Category) >= 0;
				ret = (aKnown && bKnown) ? ret : (aKnown ? -1 : (bKnown ? 1 : ret));
			}
			else 
			{
				// Example: within one category, a required setting sorts before an optional one
				// whatever their names.
				ret = ((csca as ConnectionProperty).Required == (cscb as ConnectionProperty).Required) ? StringOps.Compare((csca as ConnectionProperty).Name, (cscb as ConnectionProperty).Name) : ((csca as ConnectionProperty).Required) ? -1 : 1;
			}
			return ret;
		}
	}
}
