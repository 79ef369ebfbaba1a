/*
 * Holds eight strings and one long, set once by a constructor and read back through nine getters.
 * The values are split between the fields object, the class's own fields and the base members d
 * and y. The six-argument constructor leaves the last three strings empty. The parameterless one
 * sets every string to empty and the long to 0.
 */
namespace kwo170n
{
	internal sealed class RpY : Asn1Codec.KeyBase
	{
		private string fourth;
		private string eighth;
		private string ninth;
		private nOw.acl fields;
		public RpY(string first, string second, string third, string fourth, string fifth, long sixth) : this(first, second, third, fourth, fifth, sixth, "", "", "")
		{
		}
		public RpY(string first, string second, string third, string fourth, string fifth, long sixth, string seventh, string eighth, string ninth)
		{
			// Getter map: g first, m second, T third, H fourth, P fifth, K sixth, i seventh, C
			// eighth, w ninth.
			this.fields.x = first;
			this.fields.k = second;
			this.d = third;
			this.fourth = fourth;
			this.y = fifth;
			this.fields.y = sixth;
			this.fields.F = seventh;
			this.eighth = eighth;
			this.ninth = ninth;
		}
		public RpY()
		{
			this.fields.x = "";
			this.fields.k = "";
			this.d = "";
			this.fourth = "";
			this.y = "";
			this.fields.y = 0L;
			this.fields.F = "";
			this.eighth = "";
			this.ninth = "";
		}
		public string g()
		{
			return this.fields.x;
		}
		public string m()
		{
			return this.fields.k;
		}
		public string T()
		{
			return this.d;
		}
		public string H()
		{
			return this.fourth;
		}
		public string P()
		{
			return this.y;
		}
		public long K()
		{
			return this.fields.y;
		}
		public string i()
		{
			return this.fields.F;
		}
		public string C()
		{
			return this.eighth;
		}
		public string w()
		{
			return this.ninth;
		}
		public override object Clone()
		{
			// MemberwiseClone gives a shallow copy, so the clone refers to the same strings and
			// other referenced objects.
			object result = base.MemberwiseClone();
			return result;
		}
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct aik
		{
			internal AtomDocument R;
			internal Rdw S;
			internal AtomFeedEntry D;
			internal byte[] A;
			internal string k;
			internal string c;
			internal int j;
		}
	}
}
