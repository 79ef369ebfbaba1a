/*
 * Declares callback and service interfaces whose members have no bodies, plus a holder of static
 * string-to-int lookup tables. The interfaces only fix method names and parameter lists;
 * implementers supply the behavior, and FSi adds one method on top of IArchiveEvents.
 * StringSwitchTables keeps each table in a static field with no initializer, so each starts null
 * and, once assigned, is reachable from anywhere in the assembly. A lookup must therefore wait
 * until its table has been built.
 */
using execmodel;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;

namespace kwo170n
{
/// <summary>
/// Both methods take a GrowableByteBuffer and return nothing, so any result must go into that
/// buffer or into the implementer's own state rather than a return value.
/// </summary>
internal interface FEC
{
	void zA(GrowableByteBuffer fpd);

	void zl(GrowableByteBuffer fpd);
}

/// <summary>
/// Pairs an (int, string) method with a (long, int) method. FEd, IMultiCipherEvents, IDesEvents,
/// FTT and IChaCha20Events repeat this exact shape under different names, so a class serving
/// several of them needs each name implemented separately.
/// </summary>
internal interface FEE
{
	void pF(int first, string second);

	void pV(long first, int second);
}

/// <summary>
/// nx here takes (string, bool), unlike EwH.nx(string), so a class implementing both interfaces
/// ends up with two nx overloads. xj has the same parameter list as FEZ.xb.
/// </summary>
internal interface FEH
{
	void nl(int first, string second);

	void nx(string first, bool second);

	void VG(string first);

	void xj(long first, int second, int third, bool[] fourth);
}

internal interface FEM
{
	void Vz(long first);
}

internal interface FEZ
{
	void nR(int first, string second);

	/// <summary>
	/// Array parameters such as this string[] and the bool[] in xb are passed as references, so an
	/// implementer that changes their elements changes the caller's arrays.
	/// </summary>
	void Ye(string first, string second, string[] third);

	void nY(string first, string second);

	void Yc(string first, string second, string third);

	void nk(string first, int second);

	void ze(string first);

	void xb(long first, int second, int third, bool[] fourth);
}

internal interface FEd
{
	void pz(int first, string second);

	void nA(long first, int second);
}

/// <summary>
/// Unlike the void callback interfaces around it, all three members return int, so callers read
/// results from return values. The interface states no link between the three numbers.
/// </summary>
internal interface FEj
{
	int Vt();

	int VU();

	int ne(byte[] first, int second);
}

internal interface FEk
{
	void ps(int first, string second);

	void Rz(string first, string second, int third);

	void ph(string first, string second);
}

internal interface FEn
{
	void pM(int first, string second);
}

/// <summary>
/// R takes nine positional parameters with strings, ints and a bool interleaved. Swapping two
/// neighbors of the same type, such as the second and third strings, still compiles.
/// </summary>
internal interface FEu
{
	void nI(int first, string second);

	void x(string first, string second, string third, string fourth, string fifth, string sixth, int seventh, int eighth);

	void V(string first, string second, string third, bool fourth, string fifth, int sixth);

	void Yx(string first, string second, string[] third);

	void R(string first, string second, string third, int fourth, int fifth, string sixth, string seventh, string eighth, bool ninth);

	void zx(string first);
}

internal interface FEw
{
	void Vd(bool first);

	void VW();

	void Vj(int first);

	void nc(byte[] first, int second);
}


/// <summary>
/// zj appears twice: once taking a bool and returning nothing, once taking nothing and returning a
/// bool. C# tells them apart by parameter list, so zj(true) and zj() reach different members.
/// </summary>
internal interface IArchiveOutput
{
	void zj(bool first);

	void YU(byte[] first, int second, int third);

	void zb(int first);

	void zq();

	void zG();

	void zs(string first);

	bool zh(string first);

	void zd();

	bool zj();
}

/// <summary>
/// l is overloaded: l(string[], bool[]) and l(string, string, string, bool) are separate members
/// chosen by argument types. B has the same parameter list as the second l, so only the name tells
/// those two apart.
/// </summary>
internal interface FLL
{
	void S(byte[] first, string second, long third, int fourth);

	void l(string[] first, bool[] second);

	void p(int first, bool[] second);

	void T(int first);

	void Y(int first, string second);

	void q(string first);

	void x(string first);

	void B(string first, string second, string third, bool fourth);

	void b(string first);

	void d(string first, string[] second);

	void v(string first);

	void j(string first);

	void L(string first);

	void e(string first, string second);

	void l(string first, string second, string third, bool fourth);

	void o(string first, string second);
}

internal interface FLj
{
	void A(string first, int second, int third, string fourth, bool[] fifth);

	void n(string first, long second, int third);
}

internal interface FLw
{
	void h(byte[] first);

	void O(byte[] first);
}

/// <summary>
/// Holds only static fields and no instance members, so every table is reached through the class
/// name, and creating an instance gains nothing. No dictionary is created here, so reading a field
/// before it is assigned gives null, and calling TryGetValue on it then throws
/// NullReferenceException.
/// </summary>
internal sealed class StringSwitchTables
{
	/// <summary>
	/// Like every field below, this is neither readonly nor initialized, so any code in the
	/// assembly may replace the whole table at any time. A Dictionary supports concurrent readers
	/// only while no thread writes to it.
	/// </summary>
	internal static Dictionary<string, int> kdf;

	internal static Dictionary<string, int> kgd;

	internal static Dictionary<string, int> khb;

	internal static Dictionary<string, int> khw;

	internal static Dictionary<string, int> khx;

	internal static Dictionary<string, int> khy;

	internal static Dictionary<string, int> khz;

	internal static Dictionary<string, int> kia;

	internal static Dictionary<string, int> kib;

	internal static Dictionary<string, int> kic;

	internal static Dictionary<string, int> kid;

	internal static Dictionary<string, int> kie;

	internal static Dictionary<string, int> kif;

	internal static Dictionary<string, int> kig;

	internal static Dictionary<string, int> kih;

	internal static Dictionary<string, int> kii;

	internal static Dictionary<string, int> kij;

	internal static Dictionary<string, int> kik;

	internal static Dictionary<string, int> kil;

	internal static Dictionary<string, int> kim;

	internal static Dictionary<string, int> kin;

	internal static Dictionary<string, int> kio;

	internal static Dictionary<string, int> kip;

	internal static Dictionary<string, int> kiq;

	internal static Dictionary<string, int> kir;

	internal static Dictionary<string, int> kis;

	internal static Dictionary<string, int> kit;

	internal static Dictionary<string, int> kiu;

	internal static Dictionary<string, int> kiv;

	internal static Dictionary<string, int> kiw;

	internal static Dictionary<string, int> kix;

	internal static Dictionary<string, int> knd;

	internal static Dictionary<string, int> kpq;

	internal static Dictionary<string, int> kpu;

	internal static Dictionary<string, int> kqf;

	internal static Dictionary<string, int> kqg;

	internal static Dictionary<string, int> kqh;

	internal static Dictionary<string, int> kqi;

	internal static Dictionary<string, int> kqj;

	internal static Dictionary<string, int> kqk;

	internal static Dictionary<string, int> kql;

	internal static Dictionary<string, int> kqm;

	internal static Dictionary<string, int> kqn;

	internal static Dictionary<string, int> kqo;

	internal static Dictionary<string, int> kqp;

	internal static Dictionary<string, int> kqq;

	internal static Dictionary<string, int> kqr;

	internal static Dictionary<string, int> kqs;

	internal static Dictionary<string, int> kqt;

	internal static Dictionary<string, int> kqu;

	internal static Dictionary<string, int> kqv;

	internal static Dictionary<string, int> kqw;

	internal static Dictionary<string, int> kqx;

	internal static Dictionary<string, int> kqy;

	internal static Dictionary<string, int> kqz;

	internal static Dictionary<string, int> kra;

	internal static Dictionary<string, int> krb;

	internal static Dictionary<string, int> krc;

	internal static Dictionary<string, int> krd;

	internal static Dictionary<string, int> kre;

	internal static Dictionary<string, int> krf;

	internal static Dictionary<string, int> krg;

	internal static Dictionary<string, int> krh;

	internal static Dictionary<string, int> kri;

	internal static Dictionary<string, int> krj;

	internal static Dictionary<string, int> rm;

	internal static Dictionary<string, int> rx;

	internal static Dictionary<string, int> rC;

	internal static Dictionary<string, int> rg;

	internal static Dictionary<string, int> rS;

	internal static Dictionary<string, int> rJ;

	internal static Dictionary<string, int> rf;

	internal static Dictionary<string, int> rA;

	internal static Dictionary<string, int> rQ;

	internal static Dictionary<string, int> rP;

	internal static Dictionary<string, int> rl;

	internal static Dictionary<string, int> rK;

	internal static Dictionary<string, int> rZ;

	internal static Dictionary<string, int> ho;

	internal static Dictionary<string, int> hW;

	internal static Dictionary<string, int> hr;

	internal static Dictionary<string, int> hh;

	internal static Dictionary<string, int> hD;

	internal static Dictionary<string, int> he;

	internal static Dictionary<string, int> hI;

	internal static Dictionary<string, int> hU;

	internal static Dictionary<string, int> hB;

	internal static Dictionary<string, int> hV;

	internal static Dictionary<string, int> hy;

	internal static Dictionary<string, int> ht;

	internal static Dictionary<string, int> hn;

	internal static Dictionary<string, int> hm;

	internal static Dictionary<string, int> hx;

	internal static Dictionary<string, int> hC;

	internal static Dictionary<string, int> hg;

	internal static Dictionary<string, int> hS;

	internal static Dictionary<string, int> hJ;

	internal static Dictionary<string, int> hf;

	internal static Dictionary<string, int> hA;

	internal static Dictionary<string, int> hQ;

	internal static Dictionary<string, int> hP;

	internal static Dictionary<string, int> hl;

	internal static Dictionary<string, int> hK;

	internal static Dictionary<string, int> hZ;

	internal static Dictionary<string, int> krk;

	internal static Dictionary<string, int> krl;

	internal static Dictionary<string, int> krm;

	internal static Dictionary<string, int> krn;

	internal static Dictionary<string, int> kro;

	internal static Dictionary<string, int> De;

	internal static Dictionary<string, int> krp;

	internal static Dictionary<string, int> DU;

	internal static Dictionary<string, int> DB;

	internal static Dictionary<string, int> krq;

	internal static Dictionary<string, int> Dy;

	internal static Dictionary<string, int> krr;

	internal static Dictionary<string, int> krs;

	internal static Dictionary<string, int> Dm;

	internal static Dictionary<string, int> krt;

	internal static Dictionary<string, int> DC;

	internal static Dictionary<string, int> kru;

	internal static Dictionary<string, int> DS;

	internal static Dictionary<string, int> DJ;

	internal static Dictionary<string, int> krv;

	internal static Dictionary<string, int> DA;

	internal static Dictionary<string, int> krw;

	internal static Dictionary<string, int> krx;

	internal static Dictionary<string, int> kry;

	internal static Dictionary<string, int> krz;

	internal static Dictionary<string, int> DZ;

	internal static Dictionary<string, int> eo;

	internal static Dictionary<string, int> eW;

	internal static Dictionary<string, int> er;

	internal static Dictionary<string, int> eh;

	internal static Dictionary<string, int> eD;

	internal static Dictionary<string, int> ee;

	internal static Dictionary<string, int> eI;

	internal static Dictionary<string, int> eU;

	internal static Dictionary<string, int> eB;

	internal static Dictionary<string, int> eV;

	internal static Dictionary<string, int> ey;

	internal static Dictionary<string, int> et;

	internal static Dictionary<string, int> en;

	internal static Dictionary<string, int> em;

	internal static Dictionary<string, int> ex;

	internal static Dictionary<string, int> eC;

	internal static Dictionary<string, int> eg;

	internal static Dictionary<string, int> eS;

	internal static Dictionary<string, int> eJ;

	internal static Dictionary<string, int> ef;

	internal static Dictionary<string, int> eA;

	internal static Dictionary<string, int> eQ;

	internal static Dictionary<string, int> eP;

	internal static Dictionary<string, int> el;
}

internal interface ISmsEvents
{
	void dh(int first, string second);

	void ks(string first, int second, string third);

	void dM(int first, string second);

	void dF(int first, string second);

	void U(string first, string second, string third, string fourth, int fifth, int sixth, int seventh, string eighth, int[] ninth);

	void eh(string first, int second, int third, string fourth);

	void e(int first, byte[] second, int third, int fourth, string fifth, string sixth, int seventh);

	/// <summary>
	/// zb takes no arguments, so a call can only signal that something happened, while every other
	/// member of this interface carries data.
	/// </summary>
	void zb();

	void xo(byte[] first, string second, string third, string fourth, bool[] fifth);

	void llG(string first);
}

/// <summary>
/// llM and lxA both take a single byte[], and llh, llF, llV, lxl and lxx all take a single int.
/// Calling the wrong one of these names compiles as long as the argument type fits.
/// </summary>
internal interface FQQ
{
	void llh(int first);

	void jR(int first, string second);

	void tA(string first, int second, string third);

	void llM(byte[] first);

	void jY(int first, string second);

	void llF(int first);

	void llV(int first);

	void jk(int first, string second);

	void zs();

	void xd(byte[] first, string second, string third, string fourth, bool[] fifth);

	void llz(string first);

	void lxA(byte[] first);

	void lxl(int first);

	void lxx(int first);
}

internal interface FQX
{
	void lxe(int first);

	void jt(int first, string second);

	void lxc(int first);

	void eM(int first, long second, int third, byte[] fourth);
}

internal interface FQi
{
	void tl(byte[] first, string second, int third);

	void jU(int first, string second);

	void zh();
}

/// <summary>
/// k takes an int followed by nine strings, the longest run of same-typed parameters here, so the
/// compiler cannot catch two of those strings passed in swapped order.
/// </summary>
internal interface IRssEvents
{
	void dq(int first, string second);

	void kd(string first, int second, string third);

	void dG(int first, string second);

	void lln(int first);

	void dd(int first, string second);

	void dj(string first, string second);

	void kj(int first, string second, string third);

	void db(string first, string second);

	void k(int first, string second, string third, string fourth, string fifth, string sixth, string seventh, string eighth, string ninth, string tenth);

	void ds(string first, bool[] second);

	void lt(string first, string second, string third, string fourth, string fifth, bool sixth);

	void xn(byte[] first, string second, string third, string fourth, bool[] fifth);

	void llo(string first);

	void llq(int first);

	void kb(string first, int second, string third);

	void es(int first, long second, int third, byte[] fourth);
}

internal interface FQp
{
	void jA(int first, string second);

	void kM(string first, int second, string third);

	void jl(int first, string second);

	void llj(int first);

	void jx(int first, string second);

	void je(string first, string second);

	void kF(int first, string second, string third);

	void jc(string first, bool[] second);

	void lU(string first, string second, string third, string fourth, string fifth, bool sixth);

	void xG(byte[] first, string second, string third, string fourth, bool[] fifth);

	void llb(string first);

	void lls(int first);

	void kV(string first, int second, string third);

	/// <summary>
	/// kz stops at (int, long, int), without the trailing byte[] that the similar members of
	/// IRssEvents and FBL carry, so one method cannot satisfy both by signature.
	/// </summary>
	void kz(int first, long second, int third);
}

internal interface IServerEventHandler
{
	void kh(string first, int second, string third);

	void dV(int first, string second);

	void dz(int first, string second);

	void xq(byte[] first, string second, string third, string fourth, bool[] fifth);

	void lld(string first);
}

/// <summary>
/// l takes eleven positional parameters, with four strings in a row at positions four to seven and
/// another at position ten; named arguments at call sites keep those strings from being mixed up.
/// </summary>
internal interface FQw
{
	void jI(int first, string second);

	void l(int first, string second, int third, string fourth, string fifth, string sixth, string seventh, bool eighth, byte[] ninth, string tenth, int eleventh);
}

internal interface FRE
{
	void YI(byte[] first, int second, int third);
}

/// <summary>
/// FRF and FRR have identical (long, int) parameter lists under the names nU and nt, so
/// implementing both takes two methods even though the signatures match.
/// </summary>
internal interface FRF
{
	void nU(long first, int second);
}

internal interface FRR
{
	void nt(long first, int second);
}

/// <summary>
/// FSi extends this interface, so any change to these five members also changes what every FSi
/// implementer must supply.
/// </summary>
internal interface IArchiveEvents
{
	void xz(byte[] first, string second, long third, int fourth);

	void nn(string[] first, bool[] second);

	void lM(string first, int second, int third, string fourth, bool[] fifth);

	void no(int first, bool[] second);

	void zU(int first);
}

internal interface FSS
{
	long zI();
}

/// <summary>
/// Inherits IArchiveEvents, so implementers must provide IArchiveEvents's five members as well as nq.
/// </summary>
internal interface FSi : IArchiveEvents
{
	void nq(int first, string[] second);
}

internal interface IMultiCipherEvents
{
	void oc(int first, string second);

	void oI(long first, int second);
}

internal interface IDesEvents
{
	void nz(int first, string second);

	void oA(long first, int second);
}

/// <summary>
/// Has only the (int, string) half of the pair seen in IDesEvents; FEn and FTY likewise hold a
/// single (int, string) member.
/// </summary>
internal interface IRandomGeneratorEvents
{
	void oR(int first, string second);
}

/// <summary>
/// Its five members have the same parameter lists as Ewj's five, in a different order and under
/// different names. A class implementing both must write each method twice or forward one set to
/// the other.
/// </summary>
internal interface FTR
{
	void z(byte[] first, string second, string third, string fourth, int fifth, int sixth);

	void lF(byte[] first, string second, string third, string fourth, bool fifth);

	void nM(int first, string second);

	void eA(string first, int second, string third, int fourth);

	void zM(string first);
}

internal interface FTT
{
	void ol(int first, string second);

	void ox(long first, int second);
}

internal interface FTY
{
	void oe(int first, string second);
}

internal interface IChaCha20Events
{
	void nF(int first, string second);

	/// <summary>
	/// An int argument converts implicitly to the long first parameter, but a long cannot go into
	/// the int second parameter without a cast, so nV(1, 2) compiles while nV(1, 2L) does not.
	/// </summary>
	void nV(long first, int second);
}
}
