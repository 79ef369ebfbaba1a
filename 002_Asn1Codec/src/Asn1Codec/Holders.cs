namespace Asn1Codec
{
	/// <summary>
	/// Holder structs that several classes keep one piece of state in (a value list, a name with a
	/// counter, an index table with its values); the outer classes only name them.
	/// </summary>
	internal static partial class SmimeMessage
	{
		/// <summary>A value list kept apart from its owner until first needed.</summary>
		internal struct StateHolder
		{
			internal ObjectStack2 State;
		}
	}

	internal static partial class OutputWindow
	{
		/// <summary>A text with a count: the encoding name or file name and its position.</summary>
		internal struct CommandInfo
		{
			internal int a;
			internal string y;
		}
	}

	internal static partial class Xba
	{
		/// <summary>The index of names to positions and the value list of an item.</summary>
		internal struct StorageTable
		{
			internal ObjectHashtable aIndex;
			internal ObjectStack2 al;
		}
	}
}
