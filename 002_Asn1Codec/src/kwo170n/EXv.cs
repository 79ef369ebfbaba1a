/*
 * Defines sizes for derived classes as counts multiplied by EBM.fmb, and passes the base
 * constructor true plus whether the platform is Win32Windows.
 */
using System;

namespace kwo170n
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal class EXv : EBM
	{
		protected static int f = 16 * EBM.fmb;
		protected static int l = 128 * EBM.fmb;
		protected static int K = 15 * EBM.fmb;
		protected static int E = 21 * EBM.fmb;
		protected static int t = 0x100 * EBM.fmb;
		protected static int R = 128 * EBM.fmb;
		/// <summary>
		/// Several fields share a value: l, R and length128 are all 128 times fmb.
		/// </summary>
		protected static int length128 = 128 * EBM.fmb;
		protected static int b = 10 * EBM.fmb;
		protected static int h = 32 * EBM.fmb;
		/// <summary>
		/// 0x104 is 260, so with an fmb of 2 this field holds 520.
		/// </summary>
		protected static int p = 0x104 * EBM.fmb;
		protected static int x = 200 * EBM.fmb;
		protected static int w = 200 * EBM.fmb;
		protected static int v = 200 * EBM.fmb;
		protected static int u = 0x400 * EBM.fmb;
		protected static int Q = 0x100 * EBM.fmb;
		protected static int g = 0x100 * EBM.fmb;
		protected static int c = 0x100 * EBM.fmb;
		protected static int d = 15 * EBM.fmb;
		protected static int m = EBM.fmb;
		internal EXv() : base(true, ((EBM.R == System.PlatformID.Win32Windows) ? true : false)) {}
	}
}
