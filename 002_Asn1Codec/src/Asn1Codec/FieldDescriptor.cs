namespace Asn1Codec
{
	/// <summary>
	/// Describes one column of a metadata cache table (the cache rows of ChainedDataAccess's
	/// RecordMapper). Ordinal must equal the value's position in the mapper's rows.
	/// </summary>
	internal sealed class FieldDescriptor
	{
		/// <summary>
		/// The default column is a string column of size 2000.
		/// </summary>
		public FieldDescriptor(string name, int ordinal) : this(name, ordinal, "string", 2000)
		{
		}

		public FieldDescriptor(string name, int ordinal, string typeName, int maxLength)
		{
			this.Name = name;
			this.Ordinal = ordinal;
			this.TypeName = typeName;
			this.MaxLength = maxLength;
		}

		public readonly string Name;

		public readonly int Ordinal;

		public readonly string TypeName;

		public readonly int MaxLength;
	}
}
