namespace Asn1Codec
{
	public partial class TypedStack2<T>
	{
		public int Size() { return Count(); }

		/// <summary>The item pushed last.</summary>
		public T Last() { return Peek(); }
	}
}
