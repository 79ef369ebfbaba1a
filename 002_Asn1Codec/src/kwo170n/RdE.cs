using System;
namespace kwo170n
{
	/// <summary>
	/// Connection-detail record shared by subclasses. Clone copies fields shallowly, so byte
	/// arrays, lists and objects stay shared with the copy.
	/// </summary>
	internal abstract class RdE : Rdn, ICloneable
	{
		internal long R;

		internal string t;

		internal string v;

		internal string P;

		internal long n;

		internal string Q;

		internal int b;

		internal RaF O;

		internal ObjectVector i;

		internal string T;

		internal byte[] K;

		internal byte[] H;

		internal string C;

		internal string h;

		internal int F;

		internal Raa A;

		internal ObjectVector Y;

		internal bool c;

		internal int s;

		internal string x;

		internal string u;

		internal StreamWrapperBase w;

		internal bool k;

		internal string E;

		internal string M;

		internal int BJ;

		internal int BA;

		internal int g;

		internal string m;

		internal string f;

		internal string B;

		internal string l;

		internal bool e;

		internal RpR X;

		internal string p;

		internal string d;

		internal string y;

		internal long S;

		internal string G;

		internal int a;

		internal ObjectVector o;

		internal ObjectVector W;

		internal bool j;

		internal string V;

		internal int gek;

		internal int yd;

		internal string N;

		internal bool q;

		internal GrowableByteBuffer D;

		internal GrowableByteBuffer L;

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Equality and hashing stay by reference, so two records with the same field values are
		/// still different.
		/// </summary>
		public override bool Equals(object _)
		{
			return base.Equals(_);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public virtual string jV()
		{
			return null;
		}

		/// <summary>
		/// Does nothing here; subclasses may copy settings from another record.
		/// </summary>
		public virtual void r(RdE _)
		{
		}

		protected RdE()
		{
		}
	}
}
