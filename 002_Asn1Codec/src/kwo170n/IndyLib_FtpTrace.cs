/*
 * Adapts three wrapped components to a host-facing API: each adapter class creates its component
 * in its constructor, passing itself in twice, and then forwards property reads, property writes
 * and actions to it. Writes and actions catch CodedException and rethrow it wrapped in FpB, while
 * plain reads let errors pass unchanged. Events go the other way: each adapter's virtual event
 * method checks its stored listener or parent and, if one is set, calls the matching handler on
 * it. The abstract handler classes give empty virtual defaults, so a subclass overrides only the
 * events it needs. Dispose releases the component and nulls its field, so it has to be the last
 * call on an adapter.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Collections;
using System.IO;

using System.Data.Common;

namespace kwo170n
{
	/// <summary>
	/// Supplies empty overrides for the three handlers that FaF's event methods call; because it
	/// derives from FaE, an instance can be passed to FaF's constructor or to v(FaE), and a
	/// subclass overrides only the events it uses.
	/// </summary>
	internal abstract class FaR : FaE
	{
		public virtual void Gq(int b, string c)
		{
		}
		
		public virtual void kR(int b, string c, byte[] e)
		{
		}
		
		public virtual void lAj(int b)
		{
		}
	}
	
	/// <summary>
	/// Forwards to a single component held in state.J and reports its events to the listener held
	/// in state.i; it also exposes two item lists from the component, uI() holding RLj items and
	/// uQ() holding RLk items, through index-based accessors.
	/// </summary>
	internal class FaF : RQF, IDisposable
	{
		/// <summary>
		/// J is the component that every member forwards to; i is the listener the event methods
		/// notify and may be null.
		/// </summary>
		private npH.ace state;
		
		public FaF() : this((FaE) null)
		{
		}
		public FaF(FaE b)
		{
			// Both fields are cleared first and then the listener is taken from the argument; the
			// parameterless constructor passes null, which leaves event forwarding off until
			// v(FaE) sets a listener.
			RdS c = null;
			this.state.J = (RpB) c;
			object e = null;
			this.state.i = (e as FaE);
			object h = b;
			this.state.i = (FaE) h;
			// A CodedException raised while creating or seeding the component is not propagated,
			// so construction always completes; if the RpB constructor itself threw, J keeps the
			// null assigned above.
			try
			{
				FaF q = this;
				// The component receives this adapter twice; the calls after it seed four string
				// properties with empty strings through the same setters that P(string),
				// w(string), Q(string) and O(string) use.
				RdS j = (RdS) new RpB(this, this);
				q.state.J = (RpB) j;
				this.state.J.K("");
				this.state.J.a("");
				this.state.J.H("");
				this.state.J.pi("");
			}
			catch (CodedException ExceptionObject)
			{
			}
		}
		
		public void Dispose()
		{
			// The null check makes repeated calls do nothing: only the first call disposes the
			// component, and J is set to null after it.
			bool b = this.state.J == null;
			if (!b)
			{
				this.state.J.Dispose();
				FaF e = this;
				object c = null;
				e.state.J = (RpB) c;
			}
		}
		
		/// <summary>
		/// Replaces the listener used by tY, IW and Ml; passing null stops event forwarding from
		/// the next event on.
		/// </summary>
		public void v(FaE b)
		{
			FaF e = this;
			object c = b;
			e.state.i = (c as FaE);
		}
		
		public string f()
		{
			// Reads are not inside a try, so any exception from the component reaches the caller
			// unwrapped; the (string) cast throws InvalidCastException on a non-string value,
			// whereas P() below uses as and yields null instead.
			object b = this.state.J.uY();
			return (string) b;
		}
		
		public void P(string b)
		{
			// Every setter and action follows this shape: a CodedException from the component is
			// rethrown as an FpB holding it, so callers of writes handle one error type.
			try
			{
				this.state.J.K(b);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception c = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) c);
			}
		}
		
		public string P()
		{
			object b = this.state.J.uk();
			return (b as string);
		}
		
		public void w(string b)
		{
			try
			{
				this.state.J.a(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((CodedException) c);
			}
		}
		
		public string D()
		{
			object b = this.state.J.ur();
			return (string) b;
		}
		
		public void Q(string b)
		{
			try
			{
				this.state.J.H(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		public byte[] E()
		{
			object b = this.state.J.ux();
			return (byte[]) b;
		}
		
		/// <summary>
		/// Stores bytes through J.S; w(byte[], int, int) and i(string) below feed the same S call
		/// with converted input.
		/// </summary>
		public void N(byte[] b)
		{
			try
			{
				this.state.J.S(b);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception c = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) c);
			}
		}
		
		public void w(byte[] b, int c, int e)
		{
			try
			{
				// The array and the two ints go through TextByteUtil.S first, and only its result
				// reaches the component.
				this.state.J.S(TextByteUtil.S(b, c, e));
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception h = (System.Exception) ExceptionObject;
				throw new FpB((h as CodedException));
			}
		}
		
		public void i(string b)
		{
			try
			{
				// The string is converted by Rij.T using the component's bl() value; vQ(int)
				// applies Rij.B with the same bl() value when returning an item's bytes as text.
				this.state.J.S(Rij.T(b, this.state.J.bl()));
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception c = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) c);
			}
		}
		
		/// <summary>
		/// Works on the uI list, which holds the RLj items added by a() and K(string, string); the
		/// trailing constants are passed to the helper as they stand.
		/// </summary>
		public void f(int b)
		{
			RHn.j<ArrayList>(this.state.J.uI(), b, 68, (char) 77);
		}
		
		public void r()
		{
			RXH.a<ArrayList>(this.state.J.uI(), 604, 544);
		}
		
		/// <summary>
		/// Adds an RLj built with no arguments, whose members can then be set by position through
		/// H(int, string) and O(int, string).
		/// </summary>
		public void a()
		{
			ListAddProxy.R<object, ArrayList>(this.state.J.uI(), (object) new RLj(), 127, 28);
		}
		
		public void K(string b, string c)
		{
			ListAddProxy.R<object, ArrayList>(this.state.J.uI(), (object) new RLj(b, c), 456, 427);
		}
		
		/// <summary>
		/// The index-based members below pass b and the uI list to MM.E and cast the result to RLj,
		/// so an element of any other type there raises InvalidCastException.
		/// </summary>
		public int K()
		{
			int b = aR.O<ArrayList>(this.state.J.uI(), '\u0253', '\u0236');
			return b;
		}
		
		public string K(int b)
		{
			object c = ((RLj) MM.E<ArrayList>(this.state.J.uI(), b, 840, 838)).T();
			return (c as string);
		}
		
		/// <summary>
		/// Because the lookup sits inside the try, a CodedException from MM.E is wrapped into FpB
		/// as well as one from the RLj setter.
		/// </summary>
		public void H(int b, string c)
		{
			try
			{
				((RLj) MM.E<ArrayList>(this.state.J.uI(), b, 1021, 1011)).T(c);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) e);
			}
		}
		
		public string S(int b)
		{
			object c = ((RLj) MM.E<ArrayList>(this.state.J.uI(), b, 793, 791)).v();
			return (c as string);
		}
		
		public void O(int b, string c)
		{
			try
			{
				((RLj) MM.E<ArrayList>(this.state.J.uI(), b, 351, 337)).f(c);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) e);
			}
		}
		
		public string u()
		{
			object b = this.state.J.ua();
			return (string) b;
		}
		
		public void O(string b)
		{
			try
			{
				this.state.J.pi(b);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception c = (System.Exception) ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		/// <summary>
		/// Same pattern as f(int), r() and a() above, but on the uQ list, which holds RLk items.
		/// </summary>
		public void r(int b)
		{
			RHn.j<ArrayList>(this.state.J.uQ(), b, 617, (char) 608);
		}
		
		public void Q()
		{
			RXH.a<ArrayList>(this.state.J.uQ(), 612, 536);
		}
		
		public void g()
		{
			ListAddProxy.R<object, ArrayList>(this.state.J.uQ(), (object) new RLk(), 572, 607);
		}
		
		public void m(string b)
		{
			ListAddProxy.R<object, ArrayList>(this.state.J.uQ(), (object) new RLk(b), 417, 450);
		}
		
		/// <summary>
		/// Adds through ArrayList.Add directly rather than ListAddProxy.R; a null array is stored
		/// as null, otherwise ndF.T is applied to it and its result cast back to byte[].
		/// </summary>
		public void E(byte[] b)
		{
			ArrayList c = this.state.J.uQ();
			object e = new RLk(((b != null) ? ((byte[]) ndF.T<Array>(b, (char) 140, (char) 182)) : null));
			c.Add(e);
		}
		
		/// <summary>
		/// The unchecked cast to StreamWrapperBase still checks at run time: a Stream of any other
		/// type throws InvalidCastException before anything is added.
		/// </summary>
		public void J(Stream b)
		{
			ListAddProxy.R<object, ArrayList>(this.state.J.uQ(), (object) new RLk(unchecked((StreamWrapperBase) b)), 1, 98);
		}
		
		public void g(Stream b, string c)
		{
			ListAddProxy.R<object, ArrayList>(this.state.J.uQ(), (object) new RLk(unchecked((StreamWrapperBase) b), c), 26, 121);
		}
		
		public int ft()
		{
			int b = aR.O<ArrayList>(this.state.J.uQ(), '\u0393', '\u03f6');
			return b;
		}
		
		/// <summary>
		/// RLk getters use the same MM.E lookup and cast as the RLj ones, each reading one RLk
		/// member; like all reads here they are not wrapped into FpB.
		/// </summary>
		public string B(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 432, 446)).J();
			return (string) c;
		}
		
		public void J(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 347, 341)).B(c);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) e);
			}
		}
		
		public string Z(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 806, 808)).w();
			return (string) c;
		}
		
		public void a(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 865, 879)).X(c);
			}
			catch (CodedException ExceptionObject)
			{
				object e = ExceptionObject;
				throw new FpB((e as CodedException));
			}
		}
		
		public string vt(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 146, 156)).N();
			return (c as string);
		}
		
		public void i(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 633, 631)).y(c);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((e as CodedException));
			}
		}
		
		public string vv(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 428, 418)).P();
			return (c as string);
		}
		
		public void D(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 524, 514)).jU(c);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((e as CodedException));
			}
		}
		
		public string vP(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 779, 773)).g();
			return (string) c;
		}
		
		public void u(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 706, 716)).E(c);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((e as CodedException));
			}
		}
		
		public string vU(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 139, 133)).y();
			return (string) c;
		}
		
		public void P(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 204, 194)).w(c);
			}
			catch (CodedException ExceptionObject)
			{
				object e = ExceptionObject;
				throw new FpB((CodedException) e);
			}
		}
		
		public byte[] vw(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 6, 8)).Z();
			return (byte[]) c;
		}
		
		public string vQ(int b)
		{
			System.Exception c;
			object e;
			try
			{
				// Reads the same Z() bytes that vw(int) returns, but converts them through Rij.B
				// with the component's bl() value; a CodedException from the lookup or the
				// conversion becomes FpB.
				e = Rij.B(((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 741, 747)).Z(), this.state.J.bl());
			}
			catch (CodedException ExceptionObject)
			{
				c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
			return (e as string);
		}
		
		/// <summary>
		/// Three setters write the same ma member: this one with a raw array where null passes
		/// through as null, y with TextByteUtil.S over an array and two ints, and L with
		/// TextByteUtil.HP over a string.
		/// </summary>
		public void r(int b, byte[] c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 933, 939)).ma((c != null) ? ((byte[]) ndF.T<Array>(c, (char) 308, (char) 270)) : null);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception l = (System.Exception) ExceptionObject;
				throw new FpB((l as CodedException));
			}
		}
		
		public void y(int b, byte[] c, int e, int h)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 570, 564)).ma(TextByteUtil.S(c, e, h));
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception l = (System.Exception) ExceptionObject;
				throw new FpB((l as CodedException));
			}
		}
		
		public void L(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 271, 257)).ma(TextByteUtil.HP(c));
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) e);
			}
		}
		
		public int vd(int b)
		{
			int c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 252, 242)).m();
			return c;
		}
		
		public void Z(int b, int c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 977, 991)).Q(c);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) e);
			}
		}
		
		public string vh(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 796, 786)).X();
			return (string) c;
		}
		
		public void HK(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 277, 283)).L(c);
			}
			catch (CodedException ExceptionObject)
			{
				object e = ExceptionObject;
				throw new FpB((CodedException) e);
			}
		}
		
		public string vN(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 33, 47)).i();
			return (string) c;
		}
		
		public void HH(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 253, 243)).O(c);
			}
			catch (CodedException ExceptionObject)
			{
				object e = ExceptionObject;
				throw new FpB((e as CodedException));
			}
		}
		
		public string vi(int b)
		{
			object c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 822, 824)).K();
			return (string) c;
		}
		
		public void Hc(int b, string c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 603, 597)).jW(c);
			}
			catch (CodedException ExceptionObject)
			{
				object e = ExceptionObject;
				throw new FpB((e as CodedException));
			}
		}
		
		public Stream vl(int b)
		{
			// The value is cast to Stream before the as, so a non-Stream value throws
			// InvalidCastException rather than returning null.
			MarshalByRefObject c = (Stream) ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 387, 397)).TV();
			return (c as Stream);
		}
		
		/// <summary>
		/// A Stream not derived from StreamWrapperBase fails the cast with InvalidCastException,
		/// which the CodedException handler does not catch, so it reaches the caller unwrapped.
		/// </summary>
		public void HY(int b, Stream c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 151, 153)).mB(unchecked((StreamWrapperBase) c));
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) e);
			}
		}
		
		public Stream vf(int b)
		{
			object c = (Stream) ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 843, 837)).TJ();
			return (Stream) c;
		}
		
		public void HO(int b, Stream c)
		{
			try
			{
				((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 654, 640)).mX(unchecked((StreamWrapperBase) c));
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((e as CodedException));
			}
		}
		
		public int vK(int b)
		{
			int c = ((RLk) MM.E<ArrayList>(this.state.J.uQ(), b, 8, 6)).TQ();
			return c;
		}
		
		/// <summary>
		/// Goes through the ComponentCore view of the component; a library error becomes FpB.
		/// </summary>
		public string vY(string b)
		{
			System.Exception c;
			System.ICloneable e;
			try
			{
				e = ((ComponentCore) this.state.J).m(b);
			}
			catch (CodedException ExceptionObject)
			{
				c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
			// as turns a non-string result into null rather than throwing.
			return (e as string);
		}
		
		/// <summary>
		/// Parameterless actions forward to one component method each; their only added behaviour
		/// is the FpB wrapping.
		/// </summary>
		public void ff()
		{
			try
			{
				this.state.J.S();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((CodedException) b);
			}
		}
		
		public void vS(Stream b)
		{
			try
			{
				// As with HY, an InvalidCastException from the StreamWrapperBase cast passes
				// through this handler unwrapped.
				this.state.J.N((StreamWrapperBase) b);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception c = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) c);
			}
		}
		
		public void fP()
		{
			try
			{
				this.state.J.un();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((b as CodedException));
			}
		}
		
		public void fW()
		{
			try
			{
				this.state.J.uu();
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception b = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) b);
			}
		}
		
		public void vG(Stream b)
		{
			try
			{
				this.state.J.B((StreamWrapperBase) b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		public void fD()
		{
			try
			{
				this.state.J.ut();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((CodedException) b);
			}
		}
		
		public void fh()
		{
			try
			{
				this.state.J.E();
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception b = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) b);
			}
		}
		
		public void fV()
		{
			try
			{
				this.state.J.ud();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((CodedException) b);
			}
		}
		
		/// <summary>
		/// Event forwarders are virtual, so a subclass can intercept events; this version drops the
		/// event when no listener is set and otherwise passes both arguments unchanged to Gq.
		/// </summary>
		public virtual void tY(int b, string c)
		{
			bool e = this.state.i != null;
			if (e)
			{
				this.state.i.Gq(b, c);
			}
		}
		
		/// <summary>
		/// Forwards to kR with the byte array as received, so the listener sees the same array
		/// reference.
		/// </summary>
		public virtual void IW(int b, string c, byte[] e)
		{
			bool h = this.state.i != null;
			if (h)
			{
				this.state.i.kR(b, c, e);
			}
		}
		
		public virtual void Ml(int b)
		{
			bool c = this.state.i != null;
			if (c)
			{
				this.state.i.lAj(b);
			}
		}
	}
	
	/// <summary>
	/// Empty defaults for the two events FaS forwards: tk calls GG, and A calls c with all eight
	/// arguments in the same order.
	/// </summary>
	internal abstract class Fad : Fag
	{
		public virtual void GG(int b, string e)
		{
		}
		
		public virtual void c(int b, string e, string f, int h, int j, int l, string m, bool n)
		{
		}
	}
	
	/// <summary>
	/// Wraps an RvM component; unlike FaF it keeps the parent and the component in two plain fields
	/// instead of a state value.
	/// </summary>
	internal class FaS : RQg, IDisposable
	{
		#region "Statements/Comments"
		/// <summary>
		/// Maintains a local reference to the Parent Object
		/// </summary>
		#endregion
		private Fag parent;

		public FaS() : this((Fag) null)
		{
		}
		#region "Statements/Comments"

		/// <summary>
		/// Maintains a local reference to the IndyLib C++ Component proxy Object
		/// </summary>
		#endregion
		private RvM component = null;
		
		/// <summary>
		/// The parent is stored before the component is created, so a callback made through the
		/// adapter during creation already reaches it.
		/// </summary>
		public FaS(Fag b)
		{
			this.parent = b;
			try
			{
				RvM q = this.component = new RvM(this, unchecked(this));
				// de(60) is the same call g(int) makes; a CodedException here is discarded, and if
				// RvM's constructor threw, component keeps its null initial value.
				q.de(60);
			}
			catch (CodedException ExceptionObject)
			{
			}
		}
		
		public void Dispose()
		{
			bool b = this.component == null;
			if (!b)
			{
				this.component.Dispose();
				this.component = null;
			}
		}
		
		public void K(Fag b)
		{
			this.parent = b;
		}
		
		public int v()
		{
			int b = this.component.H();
			return b;
		}
		
		public void u(int b)
		{
			try
			{
				this.component.v(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((CodedException) c);
			}
		}
		
		public string P()
		{
			object b = this.component.B();
			return (b as string);
		}
		
		public void X(string b)
		{
			try
			{
				this.component.N(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		public bool w()
		{
			bool b = this.component.E();
			return b;
		}
		
		public string Q()
		{
			object b = this.component.BT();
			return (string) b;
		}
		
		public void S(string b)
		{
			try
			{
				this.component.S(b);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception c = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) c);
			}
		}
		
		public string N()
		{
			object b = this.component.S();
			return (b as string);
		}
		
		public int i()
		{
			int b = this.component.K();
			return b;
		}
		
		public void v(int b)
		{
			try
			{
				this.component.m(b);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception c = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) c);
			}
		}
		
		public string f()
		{
			object b = this.component.r();
			return (string) b;
		}
		
		/// <summary>
		/// Calls H through the RdS view of the component, while v() calls component.H() directly;
		/// the two reach different members only if RvM hides RdS.H with its own.
		/// </summary>
		public int K()
		{
			int b = ((RdS) this.component).H();
			return b;
		}
		
		public void g(int b)
		{
			try
			{
				this.component.de(b);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception c = (System.Exception) ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		public string w(string b)
		{
			System.Exception c;
			System.ICloneable e;
			try
			{
				e = ((ComponentCore) this.component).m(b);
			}
			catch (CodedException ExceptionObject)
			{
				c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
			return (e as string);
		}
		
		public void S()
		{
			try
			{
				this.component.tP();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((b as CodedException));
			}
		}
		
		public void O()
		{
			try
			{
				this.component.bx();
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception b = (System.Exception) ExceptionObject;
				throw new FpB((b as CodedException));
			}
		}
		
		public void r()
		{
			try
			{
				this.component.sI();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((b as CodedException));
			}
		}
		
		public void Q(string b)
		{
			try
			{
				this.component.Q(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		public virtual void tk(int b, string c)
		{
			bool e = this.parent != null;
			if (e)
			{
				this.parent.GG(b, c);
			}
		}
		
		/// <summary>
		/// Passes all eight arguments to the parent's c in the order received; nothing is forwarded
		/// when the parent is null.
		/// </summary>
		public virtual void A(int b, string c, string e, int h, int l, int m, string o, bool q)
		{
			bool s = this.parent != null;
			if (s)
			{
				this.parent.c(b, c, e, h, l, m, o, q);
			}
		}
		
		internal sealed class n
		{
			internal iT h;
			
			internal n()
			{
			}
		}
	}
	
	/// <summary>
	/// Empty default for the single event FaH forwards, through tt.
	/// </summary>
	internal abstract class FaL : Fav
	{
		public virtual void Gd(int b, string c)
		{
		}
	}
	
	/// <summary>
	/// Wraps an RpC component; o and W are the two integer mode values that B() reads, v(int) sets,
	/// and O() and T(string) translate to and from "TIME" and "SNTP".
	/// </summary>
	internal class FaH : RQd, IDisposable
	{
		public const int o = 0;
		
		public const int W = 1;
		
		private Fav parent;
		
		private FHE.a state;
		
		public FaH() : this((Fav) null)
		{
		}
		public FaH(Fav b)
		{
			// Unlike FaF, the state object is created explicitly before its field i is assigned.
			this.state = new FHE.a();
			RvX c = null;
			this.state.i = (RpC) (object) c;
			this.parent = null;
			this.parent = b;
			try
			{
				FaH h = this;
				object e = (RpC) new RpC(this, unchecked(this));
				h.state.i = (e as RpC);
				// Seeds mode 0 (o, which O() reports as "TIME"), the value 60 through de, and a
				// default server host name through u, the same setter N(string) uses.
				this.state.i.v(0);
				this.state.i.de(60);
				this.state.i.u("time.nist.gov");
			}
			catch (CodedException ExceptionObject)
			{
			}
		}
		
		public void Dispose()
		{
			bool b = this.state.i == null;
			if (!b)
			{
				this.state.i.Dispose();
				FaH e = this;
				object c = null;
				e.state.i = (RpC) c;
			}
		}
		
		public void S(Fav b)
		{
			this.parent = b;
		}
		
		public bool T()
		{
			bool b = this.state.i.O();
			return b;
		}
		
		public string N()
		{
			object b = this.state.i.BT();
			return (b as string);
		}
		
		public void D(string b)
		{
			try
			{
				this.state.i.S(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		public string H()
		{
			object b = this.state.i.S();
			return (string) b;
		}
		
		public int B()
		{
			int b = this.state.i.WJ();
			return b;
		}
		
		/// <summary>
		/// Example: B() returning 1 yields "SNTP"; returning 2 builds a CodedException whose
		/// message contains 2, and the handler rethrows it as FpB, as it does with any
		/// CodedException from B() itself.
		/// </summary>
		public string O()
		{
			int b;
			try
			{
				b = B();
				switch (b)
				{
				case 0:
					return "TIME";
				case 1:
					return "SNTP";
				}
				throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", b, "' is invalid.", '\u02fb', 683));
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((CodedException) c);
			}
		}
		
		public void v(int b)
		{
			try
			{
				this.state.i.v(b);
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception e = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) e);
			}
		}
		
		public void T(string b)
		{
			object c;
			try
			{
				if (b == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Null is rejected before ResultColumn.F sees the input; its result is then
				// compared with each name through FRC.F, and a match calls v with the matching
				// constant, so input that matches "TIME" leads to v(0).
				string e = (string) (object) ResultColumn.F<string>(b, 406, 'ƫ');
				if (e != null && FRC.F<string, string>(e, "TIME", 104, 81))
				{
					v(0);
					return;
				}
				if (e != null && FRC.F<string, string>(e, "SNTP", 134, 191))
				{
					v(1);
					return;
				}
				// This throw and the null throw above are caught by the handler below, so callers
				// always see FpB, never CodedException.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", b, "' is invalid.", 'Â', 244));
			}
			catch (CodedException ExceptionObject)
			{
				c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		public string E()
		{
			object b = this.state.i.a();
			return (string) b;
		}
		
		/// <summary>
		/// Same RdS view of H as FaS.K(), which can differ from a direct call only if RpC hides
		/// RdS.H.
		/// </summary>
		public int S()
		{
			int b = ((RdS) this.state.i).H();
			return b;
		}
		
		public void X(int b)
		{
			try
			{
				this.state.i.de(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
		}
		
		public int K()
		{
			int b = this.state.i.B();
			return b;
		}
		
		public void y(int b)
		{
			try
			{
				this.state.i.L(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((CodedException) c);
			}
		}
		
		public string r()
		{
			object b = this.state.i.WQ();
			return (string) b;
		}
		
		public void N(string b)
		{
			try
			{
				this.state.i.u(b);
			}
			catch (CodedException ExceptionObject)
			{
				object c = ExceptionObject;
				throw new FpB((CodedException) c);
			}
		}
		
		public string L(string b)
		{
			System.Exception c;
			System.ICloneable e;
			try
			{
				e = ((ComponentCore) this.state.i).m(b);
			}
			catch (CodedException ExceptionObject)
			{
				c = ExceptionObject;
				throw new FpB((c as CodedException));
			}
			// The (string) cast sits outside the try, so a non-string result throws
			// InvalidCastException unwrapped, unlike vY and FaS.w, which use as and return null.
			return (string) e;
		}
		
		public void X()
		{
			try
			{
				this.state.i.tP();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((b as CodedException));
			}
		}
		
		public void v()
		{
			try
			{
				this.state.i.J();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((b as CodedException));
			}
		}
		
		public void L()
		{
			try
			{
				this.state.i.i();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((CodedException) b);
			}
		}
		
		public void NT()
		{
			try
			{
				this.state.i.bx();
			}
			catch (CodedException ExceptionObject)
			{
				System.Exception b = (System.Exception) ExceptionObject;
				throw new FpB((CodedException) (object) b);
			}
		}
		
		public void NN()
		{
			try
			{
				this.state.i.sI();
			}
			catch (CodedException ExceptionObject)
			{
				object b = ExceptionObject;
				throw new FpB((CodedException) b);
			}
		}
		
		/// <summary>
		/// Forwards to the parent's Gd only when a parent is set, passing both arguments unchanged.
		/// </summary>
		public virtual void tt(int b, string c)
		{
			bool e = this.parent != null;
			if (e)
			{
				this.parent.Gd(b, c);
			}
		}
	}
	
	/// <summary>
	/// Empty defaults for two handlers, Gj taking an int and a string and lAb taking only an int,
	/// so a subclass overrides just the ones it uses.
	/// </summary>
	internal abstract class FaT : Fap
	{
		public virtual void Gj(int b, string c)
		{
		}
		
		public virtual void lAb(int b)
		{
		}
	}
}
