/*
 * Wraps two internal components behind facade classes and pairs each facade with a base class of
 * empty callbacks. Each facade's constructor builds its component, passes itself in twice, then
 * seeds defaults while discarding any CodedException. Property getters call straight through to
 * the component. Setters and actions run inside try blocks that rethrow CodedException as FpB.
 * Events raised back on the facade are passed to an optional listener stored next to the
 * component, and are dropped when no listener is set. After Dispose the component reference is
 * null, so any further forwarding call fails with NullReferenceException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.Common;
using System.IO;
using System.Net.Mail;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
namespace kwo170n
{
	/// <summary>
	/// Supplies empty virtual bodies for the four callbacks that WhoisClient forwards to, so a
	/// subclass overrides only those it needs; being abstract with a protected constructor, it can
	/// only be used through a subclass.
	/// </summary>
	internal abstract class WhoisListenerBase : IWhoisListener
	{
		public virtual void bR(int statusCode, string description)
		{
		}

		public virtual void tn(string connectionEvent, int statusCode, string description)
		{
		}

		public virtual void bY(int statusCode, string description)
		{
		}

		public virtual void bk(int errorCode, string description)
		{
		}

		protected WhoisListenerBase()
		{
		}
	}

	internal class WhoisClient : RBE, IDisposable
	{
		/// <summary>
		/// Holds two values: K, the RYi component created in the constructor and cleared by
		/// Dispose, and H, the listener that the four event methods at the end of the class read on
		/// every event.
		/// </summary>
		private Rnd.j state;

		/// <summary>
		/// Chains with a null listener, so events are dropped until u installs one.
		/// </summary>
		public WhoisClient() : this((IWhoisListener)null)
		{
		}

		public WhoisClient(IWhoisListener listener)
		{
			// K is cleared before the component is built, so if the RYi constructor throws
			// CodedException, K stays null rather than holding a partial object.
			this.state = new Rnd.j();
			this.state.K = null;
			this.state.H = null;
			this.state.H = listener;
			try
			{
				// Both arguments are this, so the component can reach this facade through two
				// parameters; the event methods below are what it can call back.
				this.state.K = new RYi(this, this);
				// Seeds defaults: "whois.internic.net" through C, the same call that E makes; an
				// empty string through Q, the call that uu makes; and 60 through de, the call that
				// ud makes.
				this.state.K.C("whois.internic.net");
				this.state.K.Q("");
				this.state.K.de(60);
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// Calling Dispose again is harmless: the null check skips the second release.
		/// </summary>
		public void Dispose()
		{
			bool isNull = this.state.K == (RYi)null;
			if (!isNull)
			{
				this.state.K.Dispose();
				this.state.K = (RYi)null;
			}
		}

		/// <summary>
		/// Replaces the listener at any time; passing null turns event forwarding off, and the next
		/// event reads the new value.
		/// </summary>
		public void u(IWhoisListener listener)
		{
			this.state.H = (IWhoisListener)listener;
		}

		/// <summary>
		/// Getters do not wrap errors, unlike setters; an CodedException thrown here reaches the caller as is.
		/// </summary>
		public string O()
		{
			// The as cast turns a non-string result into null, while getters that use a direct
			// cast, such as C below, throw InvalidCastException instead.
			object result = this.state.K.g();
			return result as string;
		}

		public void E(string server)
		{
			try
			{
				this.state.K.C(server);
			}
			catch (CodedException ex)
			{
				// Component errors of type CodedException are rethrown wrapped in FpB; other exception types
				// pass through unwrapped. The same pattern holds in every wrapping member below.
				throw new FpB((CodedException)ex);
			}
		}

		public string C()
		{
			System.IEquatable<string> result = this.state.K.H();
			return (string)result;
		}

		/// <summary>
		/// L and B both call Fe: L passes null and B passes a new RLg instance, so the two differ
		/// only in that argument.
		/// </summary>
		public void L()
		{
			try
			{
				this.state.K.Fe((RdL)null);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void B()
		{
			try
			{
				this.state.K.Fe((RdL)new RLg());
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public bool P()
		{
			// This and the next several getter and setter pairs go through the sub-object returned
			// by mN(), which is fetched again on every call: P uses S/w, S and r use m/v, a and
			// Q(string) use D/u, K and m use B/X, E and w use y/S, and y and S(string) use C/g.
			bool result = this.state.K.mN().S();
			return result;
		}

		public void P(bool value)
		{
			try
			{
				this.state.K.mN().w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public int S()
		{
			int result = this.state.K.mN().m();
			return result;
		}

		/// <summary>
		/// Maps the numeric proxy type from S to its name: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5.
		/// Any other number raises CodedException, which the catch below turns into FpB.
		/// </summary>
		public string Q()
		{
			try
			{
				int firewallType = this.S();
				// Example: if S returns 2, the result is "SOCKS4"; if it returns 7, the default
				// case throws CodedException with "The Enum value '7' is invalid.", which the
				// catch wraps in FpB.
				switch (firewallType)
				{
					case 0:
						return "NONE";
					case 1:
						return "TUNNEL";
					case 2:
						return "SOCKS4";
					case 3:
						return "SOCKS5";
					default:
						throw new CodedException("The Enum value '" + firewallType + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		/// <summary>
		/// Forwards any int unchecked, unlike a(string), which accepts only the four names; a value
		/// outside 0 to 3 set here makes Q throw later when it is read.
		/// </summary>
		public void r(int firewallType)
		{
			try
			{
				this.state.K.mN().v(firewallType);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void a(string firewallType)
		{
			try
			{
				// The null check runs before the switch, because a null string would match no
				// case, fall to the default and produce an invalid-value message with an empty
				// name instead of this one.
				if (firewallType == null)
				{
					throw new CodedException("The Enum string value can\'t be null.");
				}
				// Matching is exact and case-sensitive, so "socks5" or " NONE" reaches the default
				// case and is rejected.
				switch (firewallType)
				{
					case "NONE":
						// Goes through r so the numeric setter's error wrapping applies; r wraps
						// once, and the outer catch wraps that FpB only if it were an CodedException, which
						// it is not, so no double wrapping occurs.
						this.r(0);
						break;
					case "TUNNEL":
						this.r(1);
						break;
					case "SOCKS4":
						this.r(2);
						break;
					case "SOCKS5":
						this.r(3);
						break;
					default:
						throw new CodedException("The Enum string value \'" + firewallType + "\' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string a()
		{
			System.IComparable result = this.state.K.mN().D();
			return (string)result;
		}

		public void Q(string value)
		{
			try
			{
				this.state.K.mN().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string K()
		{
			object result = this.state.K.mN().B();
			return result as string;
		}

		public void m(string value)
		{
			try
			{
				this.state.K.mN().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public int E()
		{
			int result = this.state.K.mN().y();
			return result;
		}

		public void w(int value)
		{
			try
			{
				this.state.K.mN().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string y()
		{
			object result = this.state.K.mN().C();
			return (string)result;
		}

		public void S(string value)
		{
			try
			{
				this.state.K.mN().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		/// <summary>
		/// Read-only: no matching setter exists here, and K.K() is also not among the defaults the
		/// constructor sets.
		/// </summary>
		public bool r()
		{
			bool result = this.state.K.K();
			return result;
		}

		public string Oh()
		{
			System.IConvertible result = this.state.K.bo();
			return (object)result as string;
		}

		public void un(string value)
		{
			try
			{
				this.state.K.dn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		/// <summary>
		/// Returned with a direct cast, so a non-string result throws InvalidCastException outside
		/// any try block; uu writes through Q, the same call the constructor used to seed an empty
		/// string.
		/// </summary>
		public string OO()
		{
			System.Collections.IEnumerable result = this.state.K.O();
			return (string)result;
		}

		public void uu(string value)
		{
			try
			{
				this.state.K.Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		/// <summary>
		/// Od reads through J and ut writes through N; neither value is seeded by the constructor.
		/// </summary>
		public int Od()
		{
			int result = this.state.K.J();
			return result;
		}

		public void ut(int value)
		{
			try
			{
				this.state.K.N(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public int OU()
		{
			// The component is cast to RdS to reach H, distinct from the IWhoisListener listener field also
			// named H.
			int result = ((RdS)this.state.K).H();
			return result;
		}

		public void ud(int timeout)
		{
			try
			{
				// Same call the constructor used to seed 60; ud passes the value through with no
				// range check here.
				this.state.K.de(timeout);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string uE(string command)
		{
			object result;
			try
			{
				// Sends a raw command through the component's ComponentCore view and returns its reply as a
				// string; an invalid cast on a non-string reply is not wrapped.
				result = ((ComponentCore)this.state.K).m(command);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			// The direct cast sits after the try block, so a failed cast escapes as
			// InvalidCastException rather than FpB.
			return (string)result;
		}

		/// <summary>
		/// OC, OM, uP and Ot call the component's tP, bx, w and bp with no other work, and differ
		/// only in which call they wrap.
		/// </summary>
		public void OC()
		{
			try
			{
				this.state.K.tP();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void OM()
		{
			try
			{
				this.state.K.bx();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void uP(string value)
		{
			try
			{
				this.state.K.w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void Ot()
		{
			try
			{
				this.state.K.bp();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		/// <summary>
		/// The component calls these four virtual handlers through the this reference it was given;
		/// each forwards only when a listener is present, in the pairs WV to bR, Rj to tn, Wz to bY
		/// and pA to bk, and a subclass can override them to intercept events first.
		/// </summary>
		public virtual void WV(int statusCode, string description)
		{
			bool hasListener = this.state.H != (IWhoisListener)null;
			if (hasListener)
			{
				this.state.H.bR(statusCode, description);
			}
		}

		public virtual void Rj(string connectionEvent, int statusCode, string description)
		{
			bool hasListener = this.state.H != (IWhoisListener)null;
			if (hasListener)
			{
				this.state.H.tn(connectionEvent, statusCode, description);
			}
		}

		public virtual void Wz(int statusCode, string description)
		{
			bool hasListener = this.state.H != (IWhoisListener)null;
			if (hasListener)
			{
				this.state.H.bY(statusCode, description);
			}
		}

		public virtual void pA(int errorCode, string description)
		{
			bool hasListener = this.state.H != (IWhoisListener)null;
			if (hasListener)
			{
				this.state.H.bk(errorCode, description);
			}
		}
	}

	/// <summary>
	/// Gives empty virtual bodies for the thirteen callbacks that ClientComponent forwards to, so a
	/// subclass overrides only the events it handles.
	/// </summary>
	internal abstract class ClientListenerBase : EwH
	{
		public virtual void nx(string text)
		{
		}

		public virtual void ne(string text)
		{
		}

		public virtual void V(string first, string second, string third, bool flag)
		{
		}

		public virtual void nc(string text)
		{
		}

		public virtual void Il(int code, string description)
		{
		}

		public virtual void Ix(string name, string[] values)
		{
		}

		public virtual void nI(string text)
		{
		}

		public virtual void nR(string text)
		{
		}

		public virtual void nY(string text)
		{
		}

		public virtual void Ie(string name, string value)
		{
		}

		public virtual void z(string first, string second, string third, bool flag)
		{
		}

		public virtual void Ic(string name, string value)
		{
		}

		public virtual void nk(string text)
		{
		}

		protected ClientListenerBase()
		{
		}
	}

	internal class ClientComponent : RBR, IDisposable
	{
		/// <summary>
		/// Holds two values: A, the RYZ component, and b, the listener read by the thirteen event
		/// methods at the end of the class; the component is built in the constructor and cleared
		/// by Dispose.
		/// </summary>
		private ETB.adu state;

		public ClientComponent() : this((EwH)null)
		{
		}

		public ClientComponent(EwH listener)
		{
			// A is cleared first so that a failing RYZ constructor leaves it null, and every later
			// call then throws NullReferenceException instead of using a partial object.
			this.state.A = null;
			this.state.b = null;
			this.state.b = (EwH)listener;
			try
			{
				this.state.A = new RYZ(this, this);
				// The twelve defaults each match a public setter: a backs g, C backs y, H backs S,
				// r backs a(string), O backs O(string), i backs K(bool), J backs D, y backs Vf, w
				// backs VE, S backs VN, v backs Vi and T backs Va. A CodedException from any of
				// them stops the remaining defaults silently.
				this.state.A.a(true);
				this.state.A.C("");
				this.state.A.H("");
				this.state.A.r("");
				this.state.A.O("");
				this.state.A.i(false);
				this.state.A.J(true);
				this.state.A.y("");
				this.state.A.w("");
				this.state.A.S("");
				this.state.A.v("");
				this.state.A.T("");
			}
			catch (CodedException)
			{
			}
		}

		public void Dispose()
		{
			// A second Dispose finds A null and does nothing.
			bool isSet = this.state.A != null;
			if (isSet)
			{
				this.state.A.Dispose();
				this.state.A = null;
			}
		}

		public void f(EwH listener)
		{
			this.state.b = (EwH)listener;
		}

		public bool K()
		{
			bool result = this.state.A.v();
			return result;
		}

		public void g(bool value)
		{
			try
			{
				this.state.A.a(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string u()
		{
			System.IConvertible result = this.state.A.O();
			return (object)result as string;
		}

		public void y(string value)
		{
			try
			{
				this.state.A.C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string X()
		{
			System.IEquatable<string> result = this.state.A.u();
			return (object)result as string;
		}

		public void S(string value)
		{
			try
			{
				this.state.A.H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void E(int index)
		{
			// Four groups of members share one pattern over an ArrayList from the component: vt
			// holds Rag entries, vg holds Rak, E holds RaF and vR holds RvS. In each group, RHn.j
			// takes an index, RXH.a takes none, ListAddProxy.R receives a new entry, aR.O returns
			// an int, and MM.E fetches one entry by index, which is then cast to the group's entry
			// type. A list of another type throws InvalidCastException, which is not wrapped.
			RHn.j<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), index, 969, '\u03C0');
		}

		public void S()
		{
			RXH.a<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), 817, 845);
		}

		public void v()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), new Rag(), 822, 853);
		}

		public void N(string name, string value)
		{
			// Unlike v, which adds an entry built with no arguments, this overload builds the Rag
			// from name and value before handing it to ListAddProxy.R.
			ListAddProxy.R<object, System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), new Rag(name, value), 84, 55);
		}

		public int g()
		{
			int count = aR.O<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), '\u0339', '\u035C');
			return count;
		}

		public string N(int index)
		{
			// This hard cast means a non-string value throws InvalidCastException, while i below
			// uses as and returns null for the same case.
			System.IComparable result = ((Rag)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), index, 951, 953)).K();
			return (string)result;
		}

		/// <summary>
		/// Only setters on list entries wrap CodedException; index errors from the lookup helper are not
		/// caught here.
		/// </summary>
		public void u(int index, string value)
		{
			try
			{
				((Rag)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), index, 630, 632)).B(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string i(int index)
		{
			object result = ((Rag)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), index, 542, 528)).f();
			return result as string;
		}

		public void w(int index, string value)
		{
			try
			{
				((Rag)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vt(), index, 779, 773)).T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string w()
		{
			System.IComparable<string> result = this.state.A.g();
			return (object)result as string;
		}

		public void a(string value)
		{
			try
			{
				this.state.A.r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string Q()
		{
			object result = this.state.A.X();
			return (object)result as string;
		}

		public void O(string value)
		{
			try
			{
				this.state.A.O(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public bool r()
		{
			bool result = this.state.A.w();
			return result;
		}

		public void K(bool value)
		{
			try
			{
				this.state.A.i(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public bool C()
		{
			bool result = this.state.A.Q();
			return result;
		}

		public void D(bool value)
		{
			try
			{
				this.state.A.J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void Z(int index)
		{
			RHn.j<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vg(), index, 898, '\u038B');
		}

		public void Z()
		{
			RXH.a<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vg(), 654, 754);
		}

		/// <summary>
		/// The vg group of Rak entries has only the no-argument add and four read-only getters per
		/// entry: y, D, X and C; no setter exists for its entries.
		/// </summary>
		public void Ke()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vg(), new Rak(), 842, 809);
		}

		public int KK()
		{
			int count = aR.O<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vg(), '\u029E', '\u02FB');
			return count;
		}

		public string hf(int index)
		{
			object result = ((Rak)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vg(), index, 251, 245)).y();
			return (string)result;
		}

		public string hg(int index)
		{
			object result = ((Rak)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vg(), index, 545, 559)).D();
			return result as string;
		}

		public string hy(int index)
		{
			System.IEquatable<string> result = ((Rak)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vg(), index, 800, 814)).X();
			return (object)result as string;
		}

		public string hS(int index)
		{
			System.IConvertible result = ((Rak)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vg(), index, 591, 577)).C();
			return (string)result;
		}

		public void hE(int index)
		{
			RHn.j<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.E(), index, 306, '\u013B');
		}

		public void Kj()
		{
			RXH.a<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.E(), 620, 528);
		}

		/// <summary>
		/// The E group of RaF entries works the same way: a no-argument add and the per-entry
		/// getters J, v, Q and FJ, with no setters.
		/// </summary>
		public void Ku()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.E(), new RaF(), 225, 130);
		}

		public int KF()
		{
			int count = aR.O<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.E(), '\u000C', 'i');
			return count;
		}

		public string hN(int index)
		{
			object result = ((RaF)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.E(), index, 163, 173)).J();
			return (string)result;
		}

		public string hi(int index)
		{
			object result = ((RaF)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.E(), index, 79, 65)).v();
			return (string)result;
		}

		public string ha(int index)
		{
			System.ICloneable result = ((RaF)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.E(), index, 147, 157)).Q();
			return (string)result;
		}

		public string hO(int index)
		{
			System.IComparable<string> result = ((RaF)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.E(), index, 510, 496)).FJ();
			return (string)result;
		}

		public void hK(int index)
		{
			RHn.j<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vR(), index, 79, 'F');
		}

		public void Kd()
		{
			RXH.a<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vR(), 587, 567);
		}

		public void Ko()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vR(), new RvS(), 200, 171);
		}

		/// <summary>
		/// The vR group of RvS entries can be added either empty through Ko or with a value through
		/// hD; the value is then read through r and written through J(int, string).
		/// </summary>
		public void hD(string value)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vR(), new RvS(value), 445, 478);
		}

		public int KY()
		{
			int count = aR.O<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vR(), '\u011C', '\u0179');
			return count;
		}

		public string hZ(int index)
		{
			object result = ((RvS)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vR(), index, 200, 198)).r();
			return (string)result;
		}

		public void J(int index, string value)
		{
			try
			{
				((RvS)MM.E<System.Collections.ArrayList>((System.Collections.ArrayList)this.state.A.vR(), index, 137, 135)).S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string KM()
		{
			System.IEquatable<string> result = this.state.A.vv();
			return (string)result;
		}

		public void Vf(string value)
		{
			try
			{
				this.state.A.y(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void KX()
		{
			try
			{
				// KX, KS and C(string, string, bool) all call B: KX passes null, KS passes a
				// default RaR, and C passes an RaR built from its three arguments.
				this.state.A.B((RaR)null);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void KS()
		{
			try
			{
				this.state.A.B((RaR)new RaR());
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void C(string first, string second, bool flag)
		{
			try
			{
				this.state.A.B((RaR)new RaR(first, second, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string Kh()
		{
			// The vA() sub-object, fetched again on each call, backs three pairs: Kh and Vg use
			// v/C, Kv and Vy use T/H, and Kl and VS use D/r.
			System.Collections.Generic.IEnumerable<char> result = this.state.A.vA().v();
			return (string)result;
		}

		public void Vg(string value)
		{
			try
			{
				this.state.A.vA().C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public bool Kv()
		{
			bool result = this.state.A.vA().T();
			return result;
		}

		public void Vy(bool value)
		{
			try
			{
				this.state.A.vA().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string Kl()
		{
			System.IEquatable<string> result = this.state.A.vA().D();
			return (string)result;
		}

		public void VS(string value)
		{
			try
			{
				this.state.A.vA().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string Kt()
		{
			System.Collections.Generic.IEnumerable<char> result = this.state.A.vO();
			return (object)result as string;
		}

		public void VE(string value)
		{
			try
			{
				this.state.A.w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string Kg()
		{
			// Kg and KA are read-only and use direct casts, so a non-string value throws
			// InvalidCastException, which is not wrapped.
			object result = this.state.A.vn();
			return (string)result;
		}

		public string KA()
		{
			System.ICloneable result = this.state.A.vp();
			return (string)result;
		}

		public void VN(string value)
		{
			try
			{
				this.state.A.S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string Kn()
		{
			System.IEquatable<string> result = this.state.A.vF();
			return (object)result as string;
		}

		public void Vi(string value)
		{
			try
			{
				this.state.A.v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string Kw()
		{
			System.Collections.IEnumerable result = this.state.A.vY();
			return (string)result;
		}

		public string KQ()
		{
			System.Collections.IEnumerable result = this.state.A.vd();
			return (string)result;
		}

		public void Va(string value)
		{
			try
			{
				this.state.A.T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string VO(string command)
		{
			object result;
			try
			{
				// Same raw-command pattern as WhoisClient.uE, but the reply is converted with as
				// after the try, so a non-string reply returns null instead of throwing.
				result = this.state.A.m(command);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
			return result as string;
		}

		public void Kb()
		{
			try
			{
				this.state.A.vb();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void Kr()
		{
			try
			{
				this.state.A.vl();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public string VK(string value)
		{
			System.IComparable<string> result;
			try
			{
				result = this.state.A.dB(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
			// The cast happens after the try block, so InvalidCastException from a non-string
			// result is not turned into FpB.
			return (string)result;
		}

		public bool VD(string value)
		{
			try
			{
				// Returning inside the try still routes a CodedException from dw through the
				// catch, and no cast is involved, so the bool is returned as it is.
				return this.state.A.dw(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void VZ(string value)
		{
			try
			{
				this.state.A.dJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void tf(string value)
		{
			try
			{
				this.state.A.di(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void KI()
		{
			try
			{
				this.state.A.vI();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void Q(string first, string second, string third)
		{
			try
			{
				// Overloads share names but not targets: Q with three strings calls f, N with
				// three strings calls P, N with two strings adds to the vt list, and N with an int
				// reads from it.
				this.state.A.f(first, second, third);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void tg(string value)
		{
			try
			{
				this.state.A.da(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void ty(string value)
		{
			try
			{
				this.state.A.dC(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void N(string first, string second, string third)
		{
			try
			{
				this.state.A.P(first, second, third);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void tS(string value)
		{
			try
			{
				this.state.A.dr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void tE(string value)
		{
			try
			{
				this.state.A.dH(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void tN(string value)
		{
			try
			{
				this.state.A.dO(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void Kp()
		{
			try
			{
				this.state.A.vc();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void KC()
		{
			try
			{
				this.state.A.vj();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void KZ()
		{
			try
			{
				this.state.A.vM();
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void ti(string value)
		{
			try
			{
				this.state.A.dy(value);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		/// <summary>
		/// The stream is cast directly to StreamWrapperBase, so a plain Stream that is not an StreamWrapperBase raises
		/// InvalidCastException before the component is reached, and that exception is not wrapped.
		/// </summary>
		public void ta(System.IO.Stream stream)
		{
			try
			{
				this.state.A.dS((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void tO(System.IO.Stream stream)
		{
			try
			{
				// Same direct cast to StreamWrapperBase as ta, with the same unwrapped
				// InvalidCastException when the stream is of another type.
				this.state.A.dT((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public void D(string first, string second)
		{
			try
			{
				// This two-argument call to w is separate from the one-argument w used by VE, even
				// though both have the same name on the component.
				this.state.A.w(first, second);
			}
			catch (CodedException ex)
			{
				throw new FpB((CodedException)ex);
			}
		}

		public bool tK(string value)
		{
			try
			{
				return this.state.A.dv(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public virtual void Fp(string text)
		{
			// Each of the thirteen event methods rereads the listener field, so a change made
			// through f applies to the next event; the pairs are Fp to nx, Fn to ne, xo to V, Fo
			// to nc, pl to Il, px to Ix, Fq to nI, FG to nR, Fd to nY, pe to Ie, xq to z, pc to Ic
			// and Fj to nk.
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.nx(text);
			}
		}

		public virtual void Fn(string text)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.ne(text);
			}
		}

		public virtual void xo(string first, string second, string third, bool flag)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.V(first, second, third, flag);
			}
		}

		public virtual void Fo(string text)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.nc(text);
			}
		}

		public virtual void pl(int code, string description)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.Il(code, description);
			}
		}

		public virtual void px(string name, string[] values)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				// The array reference is passed on unchanged, so the listener receives the same
				// array instance the component supplied, and any changes it makes are visible to
				// the component.
				this.state.b.Ix(name, values);
			}
		}

		public virtual void Fq(string text)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.nI(text);
			}
		}

		public virtual void FG(string text)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.nR(text);
			}
		}

		public virtual void Fd(string text)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.nY(text);
			}
		}

		public virtual void pe(string name, string value)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.Ie(name, value);
			}
		}

		public virtual void xq(string first, string second, string third, bool flag)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.z(first, second, third, flag);
			}
		}

		public virtual void pc(string name, string value)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.Ic(name, value);
			}
		}

		public virtual void Fj(string text)
		{
			bool hasListener = this.state.b != (EwH)null;
			if (hasListener)
			{
				this.state.b.nk(text);
			}
		}
	}

	/// <summary>
	/// Provides twelve empty virtual handlers whose parameter shapes match the first twelve
	/// ClientListenerBase callbacks in the same order; it has no counterpart to nk, and a subclass
	/// overrides only the handlers it needs.
	/// </summary>
	internal abstract class ClientCallbackBase : nwO
	{
		public virtual void Us(string text)
		{
		}

		public virtual void Uh(string text)
		{
		}

		public virtual void d(string first, string second, string third, bool flag)
		{
		}

		public virtual void UM(string text)
		{
		}

		public virtual void es(int code, string description)
		{
		}

		public virtual void eh(string name, string[] values)
		{
		}

		public virtual void UF(string text)
		{
		}

		public virtual void UV(string text)
		{
		}

		public virtual void Uz(string text)
		{
		}

		public virtual void eM(string name, string value)
		{
		}

		public virtual void j(string first, string second, string third, bool flag)
		{
		}

		public virtual void eF(string name, string value)
		{
		}

		protected ClientCallbackBase()
		{
		}
	}
}
