using System;
using System.Collections;
using System.Collections.Generic;

using nsoftware.Sys.Internal.Public;
using System.Data.Common;
namespace Asn1Codec
{
	/// <summary>
	/// Holds one header name and value pair. It is used as an entry of the static table and as a
	/// lookup key.
	/// </summary>
	internal sealed class HeaderField
	{
		private string value;

		private hl.HashSettings nameHolder;

		public HeaderField(string name, string value)
		{
			// The name is first set to an empty string and then overwritten by the argument, so a
			// null argument still ends up stored as null.
			nameHolder = new hl.HashSettings();
			nameHolder.M = "";
			this.value = "";
            var self = this;
			ICloneable nameObject = name;
			self.nameHolder.M = (string) nameObject;
			this.value = value;
		}

		public string GetName()
		{
            var self = this;
			IEnumerable<char> name = self.nameHolder.M;
			return (string) name;
		}

		public void SetName(string name)
		{
			IEnumerable<char> nameChars = name;
			nameHolder.M = (string) (object) nameChars;
		}

		public string GetValue()
		{
			object result = value;
			return (string) result;
		}

		public void SetValue(string value)
		{
			this.value = value;
		}

		internal static bool AreObjectsEqual<T, T1>(T first, T1 second, int key1, int key2)
		{
			// This calls Equals on the first argument, so it throws when first is null.
			bool result = ((object) first).Equals((object) second);
            return result;
		}
	}
}
