/*
 * Declares numeric constants and plain field holders with no logic of their own: three enums name
 * fixed numbers, five structs group public fields and one delegate fixes a callback taking three
 * ints. Each struct is a mutable value type, so its default instance has every number at zero and
 * every byte-array field null.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace kwo170n
{
/// <summary>
/// Values rise by one from M at 600 to LE at 801. j repeats 600, La repeats 801, and t, LG and Lw
/// sit outside that run at 0, 291 and 387. Because names share values, Enum.ToString on 600 or 801
/// may give either alias, and t is what default(EiT) holds.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal enum EiT
{
	j = 600,
	t = 0,
	M = 600,
	x = 601,
	P = 602,
	u = 603,
	c = 604,
	L = 605,
	i = 606,
	s = 607,
	o = 608,
	V = 609,
	r = 610,
	n = 611,
	Q = 612,
	y = 613,
	f = 614,
	b = 615,
	d = 616,
	H = 617,
	k = 618,
	E = 619,
	a = 620,
	G = 621,
	w = 622,
	z = 623,
	tj = 624,
	tt = 625,
	tM = 626,
	tx = 627,
	tP = 628,
	tu = 629,
	tc = 630,
	tL = 631,
	ti = 632,
	ts = 633,
	to = 634,
	tV = 635,
	tr = 636,
	tn = 637,
	tQ = 638,
	ty = 639,
	tf = 640,
	tb = 641,
	td = 642,
	tH = 643,
	tk = 644,
	tE = 645,
	ta = 646,
	tG = 647,
	tw = 648,
	tz = 649,
	Mj = 650,
	Mt = 651,
	MM = 652,
	Mx = 653,
	MP = 654,
	Mu = 655,
	Mc = 656,
	ML = 657,
	Mi = 658,
	Ms = 659,
	Mo = 660,
	MV = 661,
	Mr = 662,
	Mn = 663,
	MQ = 664,
	My = 665,
	Mf = 666,
	Mb = 667,
	Md = 668,
	MH = 669,
	Mk = 670,
	ME = 671,
	Ma = 672,
	MG = 673,
	Mw = 674,
	Mz = 675,
	xj = 676,
	xt = 677,
	xM = 678,
	xx = 679,
	xP = 680,
	xu = 681,
	xc = 682,
	xL = 683,
	xi = 684,
	xs = 685,
	xo = 686,
	xV = 687,
	xr = 688,
	xn = 689,
	xQ = 690,
	xy = 691,
	xf = 692,
	xb = 693,
	xd = 694,
	xH = 695,
	xk = 696,
	xE = 697,
	xa = 698,
	xG = 699,
	xw = 700,
	xz = 701,
	Pj = 702,
	Pt = 703,
	PM = 704,
	Px = 705,
	PP = 706,
	Pu = 707,
	Pc = 708,
	PL = 709,
	Pi = 710,
	Ps = 711,
	Po = 712,
	PV = 713,
	Pr = 714,
	Pn = 715,
	PQ = 716,
	Py = 717,
	Pf = 718,
	Pb = 719,
	Pd = 720,
	PH = 721,
	Pk = 722,
	PE = 723,
	Pa = 724,
	PG = 725,
	Pw = 726,
	Pz = 727,
	uj = 728,
	ut = 729,
	uM = 730,
	ux = 731,
	uP = 732,
	uu = 733,
	uc = 734,
	uL = 735,
	ui = 736,
	us = 737,
	uo = 738,
	uV = 739,
	ur = 740,
	un = 741,
	uQ = 742,
	uy = 743,
	uf = 744,
	ub = 745,
	ud = 746,
	uH = 747,
	uk = 748,
	uE = 749,
	ua = 750,
	uG = 751,
	uw = 752,
	uz = 753,
	cj = 754,
	ct = 755,
	cM = 756,
	cx = 757,
	cP = 758,
	cu = 759,
	cc = 760,
	cL = 761,
	ci = 762,
	cs = 763,
	co = 764,
	cV = 765,
	cr = 766,
	cn = 767,
	cQ = 768,
	cy = 769,
	cf = 770,
	cb = 771,
	cd = 772,
	cH = 773,
	ck = 774,
	cE = 775,
	ca = 776,
	cG = 777,
	cw = 778,
	cz = 779,
	Lj = 780,
	Lt = 781,
	LM = 782,
	Lx = 783,
	LP = 784,
	Lu = 785,
	Lc = 786,
	LL = 787,
	Li = 788,
	Ls = 789,
	Lo = 790,
	LV = 791,
	Lr = 792,
	Ln = 793,
	LQ = 794,
	Ly = 795,
	Lf = 796,
	Lb = 797,
	Ld = 798,
	LH = 799,
	Lk = 800,
	LE = 801,
	La = 801,
	LG = 291,
	Lw = 387
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal struct EiX
{
	public uint j;

	public uint t;

	public uint M;
}

/// <summary>
/// Each member is a distinct single bit from 0x1 to 0x2000, so values combine with | and test with
/// &amp;. For example, K | c gives 0x5, and (0x5 &amp; 0x4) != 0 shows c is set. The type has no
/// Flags attribute, so ToString on 0x5 prints the number, not member names.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal enum EiY
{
	K = 0x1,
	H = 0x2,
	c = 0x4,
	Y = 0x8,
	O = 0x10,
	b = 0x20,
	V = 0x40,
	e = 0x80,
	g = 0x100,
	J = 0x200,
	a = 0x400,
	x = 0x800,
	t = 0x1000,
	n = 0x2000
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal struct EiZ
{
	public int e;

	public int K;

	public int j;

	public int u;

	public int F;
}

/// <summary>
/// Copying this struct copies the seven array references, not the arrays, so writing into o of a
/// copy also changes the original's o.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal struct Eia
{
	public uint R;

	public byte[] o;

	public byte[] W;

	public byte[] r;

	public byte[] h;

	public byte[] D;

	public byte[] e;

	public byte[] I;
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal enum Eig
{
	T = 0x1,
	B = 0x2,
	x = 0x4
}

/// <summary>
/// Names here share values: Q, N and m are 0x80; w, j and b are 0xC8; x, o, d and A are 0x100; v
/// and U are 0xF. Once stored as a number, these names cannot be told apart.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal enum Eij
{
	f = 0x10,
	Q = 0x80,
	v = 0xF,
	p = 0x15,
	x = 0x100,
	N = 0x80,
	m = 0x80,
	k = 0xA,
	c = 0x20,
	r = 0x104,
	w = 0xC8,
	j = 0xC8,
	b = 0xC8,
	Y = 0x400,
	o = 0x100,
	d = 0x100,
	A = 0x100,
	U = 0xF
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal struct Eiu
{
	public uint o;

	public ushort f;

	public uint W;

	public ushort l;

	public uint r;

	public ushort K;

	public uint h;
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal delegate void Eiv(int first, int second, int third);

[EditorBrowsable(EditorBrowsableState.Never)]
internal struct Eiw
{
	public int Y;

	public int v;

	public int X;

	public int T;

	public int b;

	public int s;

	public int n;

	public int o;

	public int j;

	public int k;

	public int R;

	public int L;

	public int e;

	public int P;

	public int h;
}
}
