/*
 * Describes one column of a cache table by name, ordinal position, type name and size, all fixed
 * at construction.
 */
using System.Xml.Serialization;


namespace kwo170n
{
	internal sealed class CacheTableColumn
	{
		public readonly string Name;
		public readonly int Ordinal;
		public readonly string DataType;
		public readonly int Size;

		/// <summary>
		/// Defaults to type "string" with size 2000.
		/// </summary>
		public CacheTableColumn(string name, int ordinal)
		{
			this.Name = name;
			this.Ordinal = ordinal;
			this.DataType = "string";
			this.Size = 2000;
		}

		public CacheTableColumn(string name, int ordinal, string dataType, int size)
		{
			this.Name = name;
			this.Ordinal = ordinal;
			this.DataType = dataType;
			this.Size = size;
		}
	}
}
