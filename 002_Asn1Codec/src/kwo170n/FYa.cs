/*
 * Wraps one RLS client behind a flat set of public methods and relays the client's callbacks to an
 * optional ICommEventHandler. Nearly every member forwards to a single client call. Some call the
 * client directly; others go through the sub-objects returned by mN, mT, bW and mj, which are
 * fetched again on every call. Getters call through unguarded, while setters and actions catch
 * CodedException and rethrow it wrapped in FpB. Several int settings have string twins that
 * translate between names and codes, and whole byte arrays given to setters are cloned first. The
 * constructor creates the client with defaults and Dispose releases it; events reach the listener
 * through the virtual methods at the end, which test for a null listener on each call.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Windows.Forms;

namespace kwo170n
{
	class FYa : Rau, Ewa, IDisposable
	{
		/// <summary>
		/// t, jtw, jtx and U supply the codes 0 to 3 for three separate name tables, and a code
		/// means something different in each. In Qf and L(string), 3 is SOCKS5. In mv and Nh, 3 is
		/// NONE. mm and Nv stop at 2 (BINARY), so 3 is rejected there as an invalid enum value.
		/// Changing one of these constants shifts all three tables at once.
		/// </summary>
		public const int t = 0;
		public const int jtw = 1;
		public const int jtx = 2;
		public const int U = 3;
		public const int jty = 0;
		public const int jtz = 1;
		public const int d = 2;
		
		
		#region Methods and constructors
		/// <summary>
		/// Chains to the listener constructor with null. The client is still built with its
		/// defaults, but every event is dropped until C supplies a listener.
		/// </summary>
		public FYa()
        : this((ICommEventHandler)null)
  
        {
            
		}
		
		/// <summary>
		/// Owned by this instance: the constructor creates it, and Dispose releases it and sets it
		/// back to null. Members use it without a null check, so after Dispose, or if creation
		/// failed, each of them throws NullReferenceException rather than a wrapped FpB.
		/// </summary>
		private RLS client = null;
		
		/// <summary>
		/// Read afresh by each callback at the end of the class rather than captured. A listener
		/// swapped in through C therefore receives the next event, and a null listener means events
		/// are discarded without error.
		/// </summary>
		private ICommEventHandler listener = null;
		
		public FYa(ICommEventHandler listener)
			
            {
				// The listener is stored before the client exists, so any callback the client
				// makes while the defaults below are applied already finds it.
				this.listener = listener;
				// Any CodedException thrown during setup is swallowed, so construction never fails because of
				// it. If RLS's own constructor throws, client stays null and every later member
				// call throws NullReferenceException. If a later default throws instead, the
				// defaults after it are left as the client's own values.
				try{
  // This instance is passed in both argument positions, so the client is built around the same
  // wrapper that will later own and dispose it.
  this.client = new RLS(this, this);
  // Each call here uses the same client setter as one of the public setters: wT/Q(string), wj/xi,
  // wb/xu, wY/xO, wl/xT, wX/xa, D/xD, wS/xv, YX/Ne, de/Na, wf/ND and wp/NL. These values are
  // therefore the starting points those setters replace. Other setters, such as N and xw, have no
  // default here.
  this.client.wT("");
  this.client.wj("");
  this.client.wb(false);
  this.client.wY(true);
  this.client.wl("");
  this.client.wX("");
  this.client.D("");
  this.client.wS("");
  // 3 is the code U, which mv names NONE. Nh("NONE") reaches this same call through Ne.
  this.client.YX(3);
  // Na passes its argument to this same de setter, so 60 stands until a later Na call replaces it.
  this.client.de(60);
  // 0 is the code t, which mm names DEFAULT. Nv("DEFAULT") makes the same call through ND.
  this.client.wf(0);
  this.client.wp("");
            
				}
				catch ( CodedException ){
					
				}
			}

		public void Dispose()
			 {	
				  // The null check makes a second Dispose do nothing, and likewise a Dispose after
				  // construction failed to create the client. Clearing the field afterwards stops
				  // later calls from reaching a disposed client; they fail with
				  // NullReferenceException instead. The listener reference is left in place.
				  if( client != null )
				  {
				    client.Dispose();
				    client = null;
				  }
			}

		public void C(ICommEventHandler value)
			
            {
				// Only the listener reference changes; the client and its settings are untouched.
				// Passing null silences all nine callbacks, since each tests listener before
				// forwarding.
				listener = value;
			}

		/// <summary>
		/// Getters like this one call the client outside any try block. An CodedException they raise reaches
		/// the caller unwrapped, not as FpB. A direct cast like this one also throws
		/// InvalidCastException if the value is not a string.
		/// </summary>
		public string f()
			
            {
				  return (string)client.vh();
			}

		/// <summary>
		/// Setters share this shape: one client call inside try, with any CodedException rethrown
		/// as an FpB that wraps it. Exceptions of other types pass through unwrapped, for example
		/// the NullReferenceException from a disposed client.
		/// </summary>
		public void Q(string value)
			
            {
				try{
  this.client.wT(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// wn is not among the constructor defaults, so until this runs the client keeps whatever
		/// initial value it has.
		/// </summary>
		public void N(string value)
			
            {
				try{
  this.client.wn(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public bool Q()
			
            {
				  return client.mI();
			}

		public void i(bool value)
			
            {
				try{
  this.client.wg(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Counts the collection pO returns. The five index getters below take positions in that
		/// collection, so with a count of 3 the usable indexes are 0, 1 and 2. Each getter fetches
		/// pO again, so a count read earlier can go stale if the collection changes between calls.
		/// </summary>
		public int v()
			
            {
				  return this.client.pO().Count;
			}

		/// <summary>
		/// Each index getter casts its element to RvB, which throws InvalidCastException for any
		/// other element type. Casting the result through object forces a run-time type check, so a
		/// non-string value also throws InvalidCastException instead of being converted.
		/// </summary>
		public string w(int index)
			
            {
				  return (string)(object)((RvB)this.client.pO()[index]).T();
			}

		public string u(int index)
			
            {
				  // The as string cast turns a non-string result into null instead of an
				  // exception. Callers must allow for null here, whereas w throws for the same
				  // situation.
				  return ((RvB)this.client.pO()[index]).v() as string;
			}

		/// <summary>
		/// No try block is used here or in the other index getters. Whatever the collection indexer
		/// throws for a bad index reaches the caller unwrapped.
		/// </summary>
		public long O(int index)
			
            {
				return ((RvB)this.client.pO()[index]).P();
			}

		public string T(int index)
			
            {
				return (string)(object)((RvB)this.client.pO()[index]).r();
			}

		public bool a(int index)
			
            {
				return ((RvB)this.client.pO()[index]).L();
			}

		public bool N()
			
            {
				  return client.vb();
			}

		public long m()
			
            {
				  return client.vQ();
			}

		public string r()
			
            {
				  return client.vX() as string;
			}

		/// <summary>
		/// Passes null to Fe, while T passes a freshly built RLg. The two methods differ only in
		/// whether the client receives an object.
		/// </summary>
		public void w()
			
            {
				try{
  this.client.Fe(null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// A new RLg is constructed on every call, so no instance is shared between calls. A
		/// CodedException from the RLg constructor is also wrapped, since it is built inside the
		/// try.
		/// </summary>
		public void T()
			
            {
				try{
  this.client.Fe(new RLg());
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Members from here down to xN work on the object returned by mN. They fetch it anew on
		/// each call, and this class caches no reference to it. Qf and L(string) translate this
		/// group's int code.
		/// </summary>
		public bool S()
			
            {
				  return client.mN().S();
			}

		public void D(bool value)
			
            {
				try{
  this.client.mN().w(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Returns the raw code with no range check; Qf is the form that validates it and names it.
		/// </summary>
		public int L()
			
            {
				  return client.mN().m();
			}

		/// <summary>
		/// Maps the numeric proxy code to its name: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5. Any other
		/// code raises CodedException inside the try block, so the caller gets it as FpB.
		/// </summary>
		public string Qf()
			
            {
				try{
  int comparisonKey = this.L();
                switch ( comparisonKey ){
  case FYa.t: return "NONE";
                case FYa.jtw: return "TUNNEL";
                case FYa.jtx: return "SOCKS4";
                case FYa.U: return "SOCKS5";
                default: throw new CodedException("The Enum value '" + comparisonKey + "' is invalid.");}
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Passes any int to the client unchecked. Only L(string) restricts its input to the codes
		/// 0 to 3.
		/// </summary>
		public void v(int value)
			
            {
				try{
  this.client.mN().v(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Translates a name into a code and stores it through v. For example, "SOCKS4" gives v(2),
		/// which calls mN().v(2). A null or unknown name raises CodedException inside the try, so
		/// the caller sees FpB either way.
		/// </summary>
		public void L(string value)
			
            {
				try{
  if((value == null))
  {
		throw new CodedException("The Enum string value can\'t be null.");
  }
  object comparisonKey = value;
  if( comparisonKey != null )
  {
	// The == operator on strings compares contents ordinally and case-sensitively. Lower-case
	// input such as "socks5", or input padded with spaces, falls through to the invalid-value
	// exception.
	if( ((string)comparisonKey == "NONE") )
    {
		this.v(FYa.t);
    } 
    else 
    {
	  if( ((string)comparisonKey == "TUNNEL") )
      {
		this.v(FYa.jtw);
      } 
      else 
      {
	    if( ((string)comparisonKey == "SOCKS4") )
        {
		  this.v(FYa.jtx);
        } 
        else 
        {
	      if( ((string)comparisonKey == "SOCKS5") )
          {
		    this.v(FYa.U);
          } 
          else 
          {
		    throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
          }
        }
      }
    }
  } 
  else 
  {
		throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
  }
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Reads through mN. The as string cast gives null, not an exception, for a non-string
		/// value.
		/// </summary>
		public string QQ()
			
            {
				  return this.client.mN().D() as string;
			}

		public void K(string value)
			
            {
				try{
  this.client.mN().u(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string Qv()
			
            {
				  return this.client.mN().B() as string;
			}

		public void xC(string value)
			
            {
				try{
  this.client.mN().X(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// The int getters in this group return the raw client value with no translation or range
		/// check.
		/// </summary>
		public int Qp()
			
            {
				  return client.mN().y();
			}

		public void xQ(int value)
			
            {
				try{
  this.client.mN().S(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string Qx()
			
            {
				  return this.client.mN().C() as string;
			}

		public void xN(string value)
			
            {
				try{
  this.client.mN().g(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public bool QN()
			
            {
				  return client.nE();
			}

		public string Qm()
			
            {
				  return this.client.C() as string;
			}

		public string Qk()
			
            {
				  return client.a() as string;
			}

		/// <summary>
		/// Feeds the same wj setter that the constructor primes with an empty string.
		/// </summary>
		public void xi(string value)
			
            {
				try{
  this.client.wj(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string Qc()
			
            {
				  return this.client.bo() as string;
			}

		public void xw(string value)
			
            {
				try{
  this.client.dn(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public bool Qr()
			
            {
				  return client.vI();
			}

		/// <summary>
		/// wb starts as false from the constructor, so this is the only way to turn it on from
		/// outside.
		/// </summary>
		public void xu(bool value)
			
            {
				try{
  this.client.wb(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public bool Qw()
			
            {
				  return client.vs();
			}

		/// <summary>
		/// wY starts as true from the constructor; passing false here is what turns it off.
		/// </summary>
		public void xO(bool value)
			
            {
				try{
  this.client.wY(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string Qj()
			
            {
				  return client.vl() as string;
			}

		public void xT(string value)
			
            {
				try{
  this.client.wl(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string Qb()
			
            {
				  return this.client.vk() as string;
			}

		public void xa(string value)
			
            {
				try{
  this.client.wX(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string QY()
			
            {
				  return this.client.mV() as string;
			}

		public void xD(string value)
			
            {
				try{
  this.client.D(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Uses a direct cast, so a non-string value throws InvalidCastException, unlike the as
		/// string getters around it.
		/// </summary>
		public string Qo()
			
            {
				  return (string)client.vu();
			}

		public void xv(string value)
			
            {
				try{
  this.client.wS(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int Qd()
			
            {
				  return client.mK();
			}

		public void xL(int value)
			
            {
				try{
  this.client.FP(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// The only YN caller in this class that passes null rather than an RSS.
		/// </summary>
		public void QA()
			
            {
				try{
  this.client.YN(null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// The YN setters from here to g differ only in how the RSS handed to the client is built.
		/// It can be a default RSS, built from a flag, or built from an encoded string or bytes. It
		/// can also be built from a store type, a store given as a string or bytes, a password, and
		/// a subject given as a string or bytes, each optionally with a flag. Any CodedException
		/// from the RSS constructor is wrapped too, since construction happens inside the try.
		/// </summary>
		public void QU()
			
            {
				try{
  this.client.YN(new RSS());
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void xK(bool flag)
			
            {
				try{
  this.client.YN(new RSS(flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void QC(string encoded)
			
            {
				try{
  this.client.YN(new RSS(encoded));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void v(string encoded, bool flag)
			
            {
				try{
  this.client.YN(new RSS(encoded, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Qx(byte[] encoded)
			
            {
				try{
  // The array is cloned before RSS sees it, so later changes to the caller's array do not reach
  // the client. A null array is passed on as null rather than cloned.
  this.client.YN(new RSS(encoded != null ? (byte[])encoded.Clone() : null));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void P(byte[] encoded, bool flag)
			
            {
				try{
  this.client.YN(new RSS(encoded != null ? (byte[])encoded.Clone() : null, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// storeType is forwarded to RSS unchecked. Strings are passed as they are, and only the
		/// byte-array parameters in the overloads that take them are cloned.
		/// </summary>
		public void P(int storeType, string store, string password, string subject)
			
            {
				try{
  this.client.YN(new RSS(storeType, store, password, subject));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void K(int storeType, string store, string password, string subject, bool flag)
			
            {
				try{
  this.client.YN(new RSS(storeType, store, password, subject, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Only subject is cloned here, because store arrives as a string.
		/// </summary>
		public void u(int storeType, string store, string password, byte[] subject)
			
            {
				try{
  this.client.YN(new RSS(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void H(int storeType, string store, string password, byte[] subject, bool flag)
			
            {
				try{
  this.client.YN(new RSS(storeType, store, password, subject != null ? (byte[])subject.Clone() : null, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Only store is cloned here, because subject arrives as a string.
		/// </summary>
		public void L(int storeType, byte[] store, string password, string subject)
			
            {
				try{
  this.client.YN(new RSS(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void O(int storeType, byte[] store, string password, string subject, bool flag)
			
            {
				try{
  this.client.YN(new RSS(storeType, store != null ? (byte[])store.Clone() : null, password, subject, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Both byte arrays are cloned independently, and either may be null without affecting the
		/// other.
		/// </summary>
		public void i(int storeType, byte[] store, string password, byte[] subject)
			
            {
				try{
  this.client.YN(new RSS(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void g(int storeType, byte[] store, string password, byte[] subject, bool flag)
			
            {
				try{
  this.client.YN(new RSS(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Members from QT to vU read and write the object returned by mT. The same sequence of
		/// calls is repeated against bW (vL to xL) and against mj (NQ to mf). A change to one group
		/// usually needs the matching change in the other two.
		/// </summary>
		public string QT()
			
            {
				  return this.client.mT().DH() as string;
			}

		/// <summary>
		/// This getter does not clone the array it returns, unlike QQ(byte[]) on the way in. The
		/// direct cast throws for a non-array value, whereas vG and Nv use as byte[] and return
		/// null.
		/// </summary>
		public byte[] QS()
			
            {
				  return (byte[])this.client.mT().S();
			}

		/// <summary>
		/// Cloning stops the caller from changing the stored bytes afterwards through its own
		/// reference.
		/// </summary>
		public void QQ(byte[] value)
			
            {
				try{
  this.client.mT().a(value != null ? (byte[])value.Clone() : null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// TextByteUtil.S receives data, offset and length unchanged. This wrapper does not check the range
		/// itself.
		/// </summary>
		public void v(byte[] data, int offset, int length)
			
            {
				try{
  this.client.mT().a(TextByteUtil.S(data, offset, length));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// The string is converted by TextByteUtil.HP before it is stored through the same setter that
		/// QQ(byte[]) uses.
		/// </summary>
		public void QN(string value)
			
            {
				try{
  this.client.mT().a(TextByteUtil.HP(value));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string QL()
			
            {
				  return this.client.mT().DR() as string;
			}

		public string QG()
			
            {
				  return this.client.mT().Dw() as string;
			}

		public void QR(string value)
			
            {
				try{
  this.client.mT().r(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string Qh()
			
            {
				  return this.client.mT().Ac() as string;
			}

		public string QI()
			
            {
				  return this.client.mT().DP() as string;
			}

		public string Qe()
			
            {
				  return (string)this.client.mT().DI();
			}

		public bool Qz()
			
            {
				  return client.mT().Do();
			}

		public string vf()
			
            {
				  return this.client.mT().Dn() as string;
			}

		public string vQ()
			
            {
				  return this.client.mT().Dl() as string;
			}

		public string vv()
			
            {
				  return this.client.mT().Dz() as string;
			}

		public void QM(string value)
			
            {
				try{
  this.client.mT().L(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int vp()
			
            {
				  return this.client.mT().AF();
			}

		public string vx()
			
            {
				  return this.client.mT().AD() as string;
			}

		public string vN()
			
            {
				  return this.client.mT().AA() as string;
			}

		public byte[] vm()
			
            {
				  return (byte[])this.client.mT().J();
			}

		public void QG(byte[] value)
			
            {
				try{
  this.client.mT().O(value != null ? (byte[])value.Clone() : null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Uses the same TextByteUtil.S conversion as v(byte[], int, int), but sends the result to
		/// the mT object's O setter instead of a.
		/// </summary>
		public void O(byte[] data, int offset, int length)
			
            {
				try{
  this.client.mT().O(TextByteUtil.S(data, offset, length));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Mirrors QN(string) but targets O. Given one string, QN and QY feed the same HP
		/// conversion into two different setters.
		/// </summary>
		public void QY(string value)
			
            {
				try{
  this.client.mT().O(TextByteUtil.HP(value));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string vk()
			
            {
				  return this.client.mT().P() as string;
			}

		public void Qi(string value)
			
            {
				try{
  this.client.mT().g(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Returns the raw code with no range check; vr is the checked, named form.
		/// </summary>
		public int vc()
			
            {
				  return client.mT().Q();
			}

		/// <summary>
		/// Maps the codes 0 to 17 to names in the listed order. For example, a stored 4 returns
		/// "JKSFILE", while 18 or -1 throws a CodedException that leaves as FpB. This table must
		/// stay in step with Qb, which maps the same names back.
		/// </summary>
		public string vr()
			
            {
				try{
  int comparisonKey = this.vc();
                switch ( comparisonKey ){
  case 0: return "USER";
                case 1: return "MACHINE";
                case 2: return "PFXFILE";
                case 3: return "PFXBLOB";
                case 4: return "JKSFILE";
                case 5: return "JKSBLOB";
                case 6: return "PEMKEY_FILE";
                case 7: return "PEMKEY_BLOB";
                case 8: return "PUBLIC_KEY_FILE";
                case 9: return "PUBLIC_KEY_BLOB";
                case 10: return "SSHPUBLIC_KEY_BLOB";
                case 11: return "P7BFILE";
                case 12: return "P7BBLOB";
                case 13: return "SSHPUBLIC_KEY_FILE";
                case 14: return "PPKFILE";
                case 15: return "PPKBLOB";
                case 16: return "XMLFILE";
                case 17: return "XMLBLOB";
                default: throw new CodedException("The Enum value \'" + comparisonKey + "\' is invalid.");}
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Forwards any int to H unchecked, so a value such as 42 is stored even though vr would
		/// then reject it.
		/// </summary>
		public void Qw(int value)
			
            {
				try{
  this.client.mT().H(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Reverses vr, so each name yields the code vr maps to it. For example, "PEMKEY_BLOB"
		/// gives Qw(7), and Qb(vr()) writes back the current code. Matching is exact and
		/// case-sensitive; null or any other string throws CodedException, which is wrapped as FpB.
		/// </summary>
		public void Qb(string value)
			
            {
				try{
  if((value == null))
  {
		throw new CodedException("The Enum string value can\'t be null.");
  }
  object comparisonKey = value;
  if( comparisonKey != null )
  {
	// Names are tried in code order, starting from 0. No two names are equal, so the order decides
	// speed only, not which code is chosen.
	if( ((string)comparisonKey == "USER") )
    {
		this.Qw(0);
    } 
    else 
    {
	  if( ((string)comparisonKey == "MACHINE") )
      {
		this.Qw(1);
      } 
      else 
      {
	    if( ((string)comparisonKey == "PFXFILE") )
        {
		  this.Qw(2);
        } 
        else 
        {
	      if( ((string)comparisonKey == "PFXBLOB") )
          {
		    this.Qw(3);
          } 
          else 
          {
	        if( ((string)comparisonKey == "JKSFILE") )
            {
		      this.Qw(4);
            } 
            else 
            {
	          if( ((string)comparisonKey == "JKSBLOB") )
              {
		        this.Qw(5);
              } 
              else 
              {
	            if( ((string)comparisonKey == "PEMKEY_FILE") )
                {
		          this.Qw(6);
                } 
                else 
                {
	              if( ((string)comparisonKey == "PEMKEY_BLOB") )
                  {
		            this.Qw(7);
                  } 
                  else 
                  {
	                if( ((string)comparisonKey == "PUBLIC_KEY_FILE") )
                    {
		              this.Qw(8);
                    } 
                    else 
                    {
	                  if( ((string)comparisonKey == "PUBLIC_KEY_BLOB") )
                      {
		                this.Qw(9);
                      } 
                      else 
                      {
	                    if( ((string)comparisonKey == "SSHPUBLIC_KEY_BLOB") )
                        {
		                  this.Qw(10);
                        } 
                        else 
                        {
	                      if( ((string)comparisonKey == "P7BFILE") )
                          {
		                    this.Qw(11);
                          } 
                          else 
                          {
	                        if( ((string)comparisonKey == "P7BBLOB") )
                            {
		                      this.Qw(12);
                            } 
                            else 
                            {
	                          if( ((string)comparisonKey == "SSHPUBLIC_KEY_FILE") )
                              {
		                        this.Qw(13);
                              } 
                              else 
                              {
	                            if( ((string)comparisonKey == "PPKFILE") )
                                {
		                          this.Qw(14);
                                } 
                                else 
                                {
	                              if( ((string)comparisonKey == "PPKBLOB") )
                                  {
		                            this.Qw(15);
                                  } 
                                  else 
                                  {
	                                if( ((string)comparisonKey == "XMLFILE") )
                                    {
		                              this.Qw(16);
                                    } 
                                    else 
                                    {
	                                  if( ((string)comparisonKey == "XMLBLOB") )
                                      {
		                                this.Qw(17);
                                      } 
                                      else 
                                      {
		                                throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
  } 
  else 
  {
		throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
  }
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string vw()
			
            {
				  return this.client.mT().DG() as string;
			}

		public void Qu(string value)
			
            {
				try{
  this.client.mT().J(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string vj()
			
            {
				  return this.client.mT().Du() as string;
			}

		public string vb()
			
            {
				  return this.client.mT().Au() as string;
			}

		public string vY()
			
            {
				  return this.client.mT().AX() as string;
			}

		public string vo()
			
            {
				  return this.client.mT().Ae() as string;
			}

		public string vd()
			
            {
				  return (string)this.client.mT().AK();
			}

		public void Qj(string value)
			
            {
				try{
  this.client.mT().Z(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Returns the raw int from Aw; Qs writes through HK, again without a range check.
		/// </summary>
		public int vA()
			
            {
				  return client.mT().Aw();
			}

		public void Qs(int value)
			
            {
				try{
  this.client.mT().HK(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string vU()
			
            {
				  return this.client.mT().Ay() as string;
			}

		/// <summary>
		/// The setters from vT to D mirror QA to g exactly, but hand the RSS (or null) to dW
		/// instead of YN. The cloning and wrapping rules are the same.
		/// </summary>
		public void vT()
			
            {
				try{
  this.client.dW(null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void vS()
			
            {
				try{
  this.client.dW(new RSS());
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void QF(bool flag)
			
            {
				try{
  this.client.dW(new RSS(flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void QO(string encoded)
			
            {
				try{
  this.client.dW(new RSS(encoded));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void w(string encoded, bool flag)
			
            {
				try{
  this.client.dW(new RSS(encoded, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Qe(byte[] encoded)
			
            {
				try{
  this.client.dW(new RSS(encoded != null ? (byte[])encoded.Clone() : null));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Q(byte[] encoded, bool flag)
			
            {
				try{
  this.client.dW(new RSS(encoded != null ? (byte[])encoded.Clone() : null, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void r(int storeType, string store, string password, string subject)
			
            {
				try{
  this.client.dW(new RSS(storeType, store, password, subject));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void J(int storeType, string store, string password, string subject, bool flag)
			
            {
				try{
  this.client.dW(new RSS(storeType, store, password, subject, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Q(int storeType, string store, string password, byte[] subject)
			
            {
				try{
  this.client.dW(new RSS(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void a(int storeType, string store, string password, byte[] subject, bool flag)
			
            {
				try{
  this.client.dW(new RSS(storeType, store, password, subject != null ? (byte[])subject.Clone() : null, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void y(int storeType, byte[] store, string password, string subject)
			
            {
				try{
  this.client.dW(new RSS(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void i(int storeType, byte[] store, string password, string subject, bool flag)
			
            {
				try{
  this.client.dW(new RSS(storeType, store != null ? (byte[])store.Clone() : null, password, subject, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void f(int storeType, byte[] store, string password, byte[] subject)
			
            {
				try{
  this.client.dW(new RSS(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void D(int storeType, byte[] store, string password, byte[] subject, bool flag)
			
            {
				try{
  this.client.dW(new RSS(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null, flag));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Start of the bW group, which repeats the mT group's calls one for one against the object
		/// bW returns.
		/// </summary>
		public string vL()
			
            {
				  return this.client.bW().DH() as string;
			}

		/// <summary>
		/// The as byte[] cast returns null for a non-array value, where QS throws. The array is
		/// returned without a copy.
		/// </summary>
		public byte[] vG()
			
            {
				  return client.bW().S() as byte[];
			}

		public void Qh(byte[] value)
			
            {
				try{
  this.client.bW().a(value != null ? (byte[])value.Clone() : null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void g(byte[] data, int offset, int length)
			
            {
				try{
  this.client.bW().a(TextByteUtil.S(data, offset, length));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void QT(string value)
			
            {
				try{
  this.client.bW().a(TextByteUtil.HP(value));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string vh()
			
            {
				  return this.client.bW().DR() as string;
			}

		public string vI()
			
            {
				  return this.client.bW().Dw() as string;
			}

		public void Qa(string value)
			
            {
				try{
  this.client.bW().r(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string ve()
			
            {
				  return this.client.bW().Ac() as string;
			}

		public string vz()
			
            {
				  return this.client.bW().DP() as string;
			}

		public string pf()
			
            {
				  return this.client.bW().DI() as string;
			}

		public bool pQ()
			
            {
				  return client.bW().Do();
			}

		public string pv()
			
            {
				  return this.client.bW().Dn() as string;
			}

		public string pN()
			
            {
				  return this.client.bW().Dl() as string;
			}

		public string pm()
			
            {
				  return this.client.bW().Dz() as string;
			}

		public void QD(string value)
			
            {
				try{
  this.client.bW().L(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int pr()
			
            {
				  return this.client.bW().AF();
			}

		public string pw()
			
            {
				  return this.client.bW().AD() as string;
			}

		public string pT()
			
            {
				  return this.client.bW().AA() as string;
			}

		public byte[] pS()
			
            {
				  return this.client.bW().J() as byte[];
			}

		public void Qv(byte[] value)
			
            {
				try{
  this.client.bW().O(value != null ? (byte[])value.Clone() : null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void u(byte[] data, int offset, int length)
			
            {
				try{
  this.client.bW().O(TextByteUtil.S(data, offset, length));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void QL(string value)
			
            {
				try{
  this.client.bW().O(TextByteUtil.HP(value));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string pL()
			
            {
				  return (string)client.bW().P();
			}

		public void QK(string value)
			
            {
				try{
  this.client.bW().g(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int xf()
			
            {
				  return client.bW().Q();
			}

		/// <summary>
		/// Applies the same 0 to 17 table as vr to the code xf reads from bW. Keep it in step with
		/// Qz, or the round trip Qz(xQ()) breaks for any name added to one and not the other.
		/// </summary>
		public string xQ()
			
            {
				try{
  int comparisonKey = this.xf();
                switch ( comparisonKey ){
  case 0: return "USER";
                case 1: return "MACHINE";
                case 2: return "PFXFILE";
                case 3: return "PFXBLOB";
                case 4: return "JKSFILE";
                case 5: return "JKSBLOB";
                case 6: return "PEMKEY_FILE";
                case 7: return "PEMKEY_BLOB";
                case 8: return "PUBLIC_KEY_FILE";
                case 9: return "PUBLIC_KEY_BLOB";
                case 10: return "SSHPUBLIC_KEY_BLOB";
                case 11: return "P7BFILE";
                case 12: return "P7BBLOB";
                case 13: return "SSHPUBLIC_KEY_FILE";
                case 14: return "PPKFILE";
                case 15: return "PPKBLOB";
                case 16: return "XMLFILE";
                case 17: return "XMLBLOB";
                default: throw new CodedException("The Enum value \'" + comparisonKey + "\' is invalid.");}
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Qp(int value)
			
            {
				try{
  this.client.bW().H(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Mirrors Qb, writing through Qp to bW. For example, "XMLFILE" gives Qp(16), which calls
		/// bW().H(16).
		/// </summary>
		public void Qz(string value)
			
            {
				try{
  if((value == null))
  {
		throw new CodedException("The Enum string value can\'t be null.");
  }
  object comparisonKey = value;
  if( comparisonKey != null )
  {
	if( ((string)comparisonKey == "USER") )
    {
		this.Qp(0);
    } 
    else 
    {
	  if( ((string)comparisonKey == "MACHINE") )
      {
		this.Qp(1);
      } 
      else 
      {
	    if( ((string)comparisonKey == "PFXFILE") )
        {
		  this.Qp(2);
        } 
        else 
        {
	      if( ((string)comparisonKey == "PFXBLOB") )
          {
		    this.Qp(3);
          } 
          else 
          {
	        if( ((string)comparisonKey == "JKSFILE") )
            {
		      this.Qp(4);
            } 
            else 
            {
	          if( ((string)comparisonKey == "JKSBLOB") )
              {
		        this.Qp(5);
              } 
              else 
              {
	            if( ((string)comparisonKey == "PEMKEY_FILE") )
                {
		          this.Qp(6);
                } 
                else 
                {
	              if( ((string)comparisonKey == "PEMKEY_BLOB") )
                  {
		            this.Qp(7);
                  } 
                  else 
                  {
	                if( ((string)comparisonKey == "PUBLIC_KEY_FILE") )
                    {
		              this.Qp(8);
                    } 
                    else 
                    {
	                  if( ((string)comparisonKey == "PUBLIC_KEY_BLOB") )
                      {
		                this.Qp(9);
                      } 
                      else 
                      {
	                    if( ((string)comparisonKey == "SSHPUBLIC_KEY_BLOB") )
                        {
		                  this.Qp(10);
                        } 
                        else 
                        {
	                      if( ((string)comparisonKey == "P7BFILE") )
                          {
		                    this.Qp(11);
                          } 
                          else 
                          {
	                        if( ((string)comparisonKey == "P7BBLOB") )
                            {
		                      this.Qp(12);
                            } 
                            else 
                            {
	                          if( ((string)comparisonKey == "SSHPUBLIC_KEY_FILE") )
                              {
		                        this.Qp(13);
                              } 
                              else 
                              {
	                            if( ((string)comparisonKey == "PPKFILE") )
                                {
		                          this.Qp(14);
                                } 
                                else 
                                {
	                              if( ((string)comparisonKey == "PPKBLOB") )
                                  {
		                            this.Qp(15);
                                  } 
                                  else 
                                  {
	                                if( ((string)comparisonKey == "XMLFILE") )
                                    {
		                              this.Qp(16);
                                    } 
                                    else 
                                    {
	                                  if( ((string)comparisonKey == "XMLBLOB") )
                                      {
		                                this.Qp(17);
                                      } 
                                      else 
                                      {
		                                throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
  } 
  else 
  {
		throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
  }
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string xv()
			
            {
				  return this.client.bW().DG() as string;
			}

		public void NC(string value)
			
            {
				try{
  this.client.bW().J(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string xN()
			
            {
				  return this.client.bW().Du() as string;
			}

		public string xm()
			
            {
				  return (string)this.client.bW().Au();
			}

		public string xr()
			
            {
				  return this.client.bW().AX() as string;
			}

		public string xw()
			
            {
				  return this.client.bW().Ae() as string;
			}

		public string xT()
			
            {
				  return this.client.bW().AK() as string;
			}

		public void Nx(string value)
			
            {
				try{
  this.client.bW().Z(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int xS()
			
            {
				  return client.bW().Aw();
			}

		public void NQ(int value)
			
            {
				try{
  this.client.bW().HK(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string xL()
			
            {
				  return this.client.bW().Ay() as string;
			}

		/// <summary>
		/// Reads bZ directly on the client; NN writes through YD. Neither value is set in the
		/// constructor.
		/// </summary>
		public bool Nf()
			
            {
				  return client.bZ();
			}

		public void NN(bool value)
			
            {
				try{
  this.client.YD(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Start of the mj group, the third copy of the mT call sequence.
		/// </summary>
		public string NQ()
			
            {
				  return this.client.mj().DH() as string;
			}

		public byte[] Nv()
			
            {
				  return this.client.mj().S() as byte[];
			}

		public void NR(byte[] value)
			
            {
				try{
  this.client.mj().a(value != null ? (byte[])value.Clone() : null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void X(byte[] data, int offset, int length)
			
            {
				try{
  this.client.mj().a(TextByteUtil.S(data, offset, length));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void NM(string value)
			
            {
				try{
  this.client.mj().a(TextByteUtil.HP(value));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string Np()
			
            {
				  return this.client.mj().DR() as string;
			}

		public string Nx()
			
            {
				  return this.client.mj().Dw() as string;
			}

		public void NG(string value)
			
            {
				try{
  this.client.mj().r(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string NN()
			
            {
				  return this.client.mj().Ac() as string;
			}

		public string Nm()
			
            {
				  return (string)client.mj().DP();
			}

		public string Nk()
			
            {
				  return (string)this.client.mj().DI();
			}

		public bool Nc()
			
            {
				  return client.mj().Do();
			}

		public string Nr()
			
            {
				  return this.client.mj().Dn() as string;
			}

		public string Nw()
			
            {
				  return this.client.mj().Dl() as string;
			}

		public string Nj()
			
            {
				  return this.client.mj().Dz() as string;
			}

		public void NY(string value)
			
            {
				try{
  this.client.mj().L(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int Nb()
			
            {
				  return this.client.mj().AF();
			}

		public string NY()
			
            {
				  return this.client.mj().AD() as string;
			}

		public string No()
			
            {
				  return (string)client.mj().AA();
			}

		public byte[] Nd()
			
            {
				  return (byte[])client.mj().J();
			}

		public void Ni(byte[] value)
			
            {
				try{
  this.client.mj().O(value != null ? (byte[])value.Clone() : null);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void w(byte[] data, int offset, int length)
			
            {
				try{
  this.client.mj().O(TextByteUtil.S(data, offset, length));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Nw(string value)
			
            {
				try{
  this.client.mj().O(TextByteUtil.HP(value));
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string NA()
			
            {
				  return (string)client.mj().P();
			}

		public void Nb(string value)
			
            {
				try{
  this.client.mj().g(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int NU()
			
            {
				  return client.mj().Q();
			}

		/// <summary>
		/// A third copy of the 0 to 17 table, applied to the code NU reads from mj. An unknown code
		/// such as 20 throws CodedException, which is wrapped as FpB.
		/// </summary>
		public string NT()
			
            {
				try{
  int comparisonKey = this.NU();
                switch ( comparisonKey ){
  case 0: return "USER";
                case 1: return "MACHINE";
                case 2: return "PFXFILE";
                case 3: return "PFXBLOB";
                case 4: return "JKSFILE";
                case 5: return "JKSBLOB";
                case 6: return "PEMKEY_FILE";
                case 7: return "PEMKEY_BLOB";
                case 8: return "PUBLIC_KEY_FILE";
                case 9: return "PUBLIC_KEY_BLOB";
                case 10: return "SSHPUBLIC_KEY_BLOB";
                case 11: return "P7BFILE";
                case 12: return "P7BBLOB";
                case 13: return "SSHPUBLIC_KEY_FILE";
                case 14: return "PPKFILE";
                case 15: return "PPKBLOB";
                case 16: return "XMLFILE";
                case 17: return "XMLBLOB";
                default: throw new CodedException("The Enum value \'" + comparisonKey + "\' is invalid.");}
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Nu(int value)
			
            {
				try{
  this.client.mj().H(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Mirrors Qb for mj. For example, "USER" gives Nu(0), which calls mj().H(0); null and
		/// unknown names both end as FpB.
		/// </summary>
		public void Nj(string value)
			
            {
				try{
  if((value == null))
  {
		throw new CodedException("The Enum string value can\'t be null.");
  }
  object comparisonKey = value;
  if( comparisonKey != null )
  {
	if( ((string)comparisonKey == "USER") )
    {
		this.Nu(0);
    } 
    else 
    {
	  if( ((string)comparisonKey == "MACHINE") )
      {
		this.Nu(1);
      } 
      else 
      {
	    if( ((string)comparisonKey == "PFXFILE") )
        {
		  this.Nu(2);
        } 
        else 
        {
	      if( ((string)comparisonKey == "PFXBLOB") )
          {
		    this.Nu(3);
          } 
          else 
          {
	        if( ((string)comparisonKey == "JKSFILE") )
            {
		      this.Nu(4);
            } 
            else 
            {
	          if( ((string)comparisonKey == "JKSBLOB") )
              {
		        this.Nu(5);
              } 
              else 
              {
	            if( ((string)comparisonKey == "PEMKEY_FILE") )
                {
		          this.Nu(6);
                } 
                else 
                {
	              if( ((string)comparisonKey == "PEMKEY_BLOB") )
                  {
		            this.Nu(7);
                  } 
                  else 
                  {
	                if( ((string)comparisonKey == "PUBLIC_KEY_FILE") )
                    {
		              this.Nu(8);
                    } 
                    else 
                    {
	                  if( ((string)comparisonKey == "PUBLIC_KEY_BLOB") )
                      {
		                this.Nu(9);
                      } 
                      else 
                      {
	                    if( ((string)comparisonKey == "SSHPUBLIC_KEY_BLOB") )
                        {
		                  this.Nu(10);
                        } 
                        else 
                        {
	                      if( ((string)comparisonKey == "P7BFILE") )
                          {
		                    this.Nu(11);
                          } 
                          else 
                          {
	                        if( ((string)comparisonKey == "P7BBLOB") )
                            {
		                      this.Nu(12);
                            } 
                            else 
                            {
	                          if( ((string)comparisonKey == "SSHPUBLIC_KEY_FILE") )
                              {
		                        this.Nu(13);
                              } 
                              else 
                              {
	                            if( ((string)comparisonKey == "PPKFILE") )
                                {
		                          this.Nu(14);
                                } 
                                else 
                                {
	                              if( ((string)comparisonKey == "PPKBLOB") )
                                  {
		                            this.Nu(15);
                                  } 
                                  else 
                                  {
	                                if( ((string)comparisonKey == "XMLFILE") )
                                    {
		                              this.Nu(16);
                                    } 
                                    else 
                                    {
	                                  if( ((string)comparisonKey == "XMLBLOB") )
                                      {
		                                this.Nu(17);
                                      } 
                                      else 
                                      {
		                                throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
  } 
  else 
  {
		throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
  }
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string NS()
			
            {
				  return (string)this.client.mj().DG();
			}

		public void Ns(string value)
			
            {
				try{
  this.client.mj().J(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string NL()
			
            {
				  return this.client.mj().Du() as string;
			}

		public string NG()
			
            {
				  return this.client.mj().Au() as string;
			}

		public string Nh()
			
            {
				  return this.client.mj().AX() as string;
			}

		public string NI()
			
            {
				  return this.client.mj().Ae() as string;
			}

		public string Ne()
			
            {
				  return (string)client.mj().AK();
			}

		public void NF(string value)
			
            {
				try{
  this.client.mj().Z(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int Nz()
			
            {
				  return client.mj().Aw();
			}

		public void NO(int value)
			
            {
				try{
  this.client.mj().HK(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string mf()
			
            {
				  return (string)this.client.mj().Ay();
			}

		/// <summary>
		/// Returns br's raw code; mv is the checked, named form.
		/// </summary>
		public int mQ()
			
            {
				  return client.br();
			}

		/// <summary>
		/// Names codes 0 to 3 through the shared constants: t is AUTOMATIC, jtw IMPLICIT, jtx
		/// EXPLICIT and U NONE. Here 3 means NONE, not SOCKS5 as in Qf.
		/// </summary>
		public string mv()
			
            {
				try{
  int comparisonKey = this.mQ();
                switch ( comparisonKey ){
  case FYa.t: return "AUTOMATIC";
                case FYa.jtw: return "IMPLICIT";
                case FYa.jtx: return "EXPLICIT";
                case FYa.U: return "NONE";
                default: throw new CodedException("The Enum value \'" + comparisonKey + "\' is invalid.");}
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Uses the same YX setter the constructor calls with 3. Any int is passed on unchecked.
		/// </summary>
		public void Ne(int value)
			
            {
				try{
  this.client.YX(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Reverses mv. For example, "EXPLICIT" gives Ne(2), which calls YX(2), and "NONE" gives
		/// Ne(3), matching the constructor default. Null and unknown names throw CodedException,
		/// which is wrapped as FpB.
		/// </summary>
		public void Nh(string value)
			
            {
				try{
  if((value == null))
  {
		throw new CodedException("The Enum string value can\'t be null.");
  }
  object comparisonKey = value;
  if( comparisonKey != null )
  {
	if( ((string)comparisonKey == "AUTOMATIC") )
    {
		this.Ne(FYa.t);
    } 
    else 
    {
	  if( ((string)comparisonKey == "IMPLICIT") )
      {
		this.Ne(FYa.jtw);
      } 
      else 
      {
	    if( ((string)comparisonKey == "EXPLICIT") )
        {
		  this.Ne(FYa.jtx);
        } 
        else 
        {
	      if( ((string)comparisonKey == "NONE") )
          {
		    this.Ne(FYa.U);
          } 
          else 
          {
		    throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
          }
        }
      }
    }
  } 
  else 
  {
		throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
  }
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string mp()
			
            {
				  return (string)client.ng();
			}

		public void NT(string value)
			
            {
				try{
  this.client.wv(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Reads through the RdS view of the client. A client that is not an RdS throws
		/// InvalidCastException, and this getter has no try block to catch anything.
		/// </summary>
		public int mx()
			
            {
				  return ((RdS)client).H();
			}

		/// <summary>
		/// Writes through de, the setter the constructor primes with 60; the value is not
		/// range-checked here.
		/// </summary>
		public void Na(int value)
			
            {
				try{
  this.client.de(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public int mN()
			
            {
				  return client.vz();
			}

		/// <summary>
		/// Only codes 0 to 2 have names: DEFAULT, ASCII and BINARY. A 3 from vz throws
		/// CodedException, which is wrapped as FpB.
		/// </summary>
		public string mm()
			
            {
				try{
  int comparisonKey = this.mN();
                switch ( comparisonKey ){
  case FYa.t: return "DEFAULT";
                case FYa.jtw: return "ASCII";
                case FYa.jtx: return "BINARY";
                default: throw new CodedException("The Enum value \'" + comparisonKey + "\' is invalid.");}
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Writes through wf, which the constructor sets to 0, the code mm names DEFAULT.
		/// </summary>
		public void ND(int value)
			
            {
				try{
  this.client.wf(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Reverses mm. For example, "ASCII" gives ND(1), which calls wf(1); "NONE" is rejected
		/// here even though Nh accepts it.
		/// </summary>
		public void Nv(string value)
			
            {
				try{
  if((value == null))
  {
		throw new CodedException("The Enum string value can\'t be null.");
  }
  object comparisonKey = value;
  if( comparisonKey != null )
  {
	if( ((string)comparisonKey == "DEFAULT") )
    {
		this.ND(FYa.t);
    } 
    else 
    {
	  if( ((string)comparisonKey == "ASCII") )
      {
		this.ND(FYa.jtw);
      } 
      else 
      {
	    if( ((string)comparisonKey == "BINARY") )
        {
		  this.ND(FYa.jtx);
        } 
        else 
        {
		  throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
        }
      }
    }
  } 
  else 
  {
		throw new CodedException("The Enum string value \'" + value + "\' is invalid.");
  }
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public string mk()
			
            {
				  return (string)this.client.vc();
			}

		public void NL(string value)
			
            {
				try{
  this.client.wp(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// The methods from here to mS each make one client call with at most one argument. They
		/// add no checks or state of their own, only the CodedException-to-FpB wrapping.
		/// </summary>
		public void mc()
			
            {
				try{
  this.client.E();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mr()
			
            {
				try{
  this.client.vR();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Goes through the ComponentCore view of the client. If client is not an ComponentCore, the
		/// InvalidCastException is thrown inside the try block but is not an CodedException, so it is not
		/// wrapped.
		/// </summary>
		public string NK(string value)
			
            {
				// The result is also cast directly to string, so a non-string return value throws
				// InvalidCastException, which escapes unwrapped as well.
				try{
  return (string)((ComponentCore)this.client).m(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Np(string value)
			
            {
				try{
  this.client.H(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mw()
			
            {
				try{
  this.client.tP();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mj()
			
            {
				try{
  this.client.vv();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mb()
			
            {
				try{
  this.client.bx();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mY()
			
            {
				try{
  this.client.vn();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mo()
			
            {
				try{
  this.client.vp();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void md()
			
            {
				try{
  this.client.vY();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mA()
			
            {
				try{
  this.client.vd();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void Nz(string value)
			
            {
				try{
  this.client.f(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void RC(string value)
			
            {
				try{
  this.client.v(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void RQ(string value)
			
            {
				try{
  this.client.g(value);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mU()
			
            {
				try{
  this.client.bp();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// The stream must actually be an StreamWrapperBase. Any other Stream throws InvalidCastException, which
		/// this method does not convert to FpB.
		/// </summary>
		public void RN(Stream stream)
			
            {
				try{
  this.client.ww((StreamWrapperBase)stream);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// This has the same StreamWrapperBase requirement as RN.
		/// </summary>
		public void Ri(Stream stream)
			
            {
				try{
  this.client.K((StreamWrapperBase)stream);
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mT()
			
            {
				try{
  this.client.vO();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		public void mS()
			
            {
				try{
  this.client.vF();
            
				}
				catch ( CodedException ex ){
					throw new FpB(ex);
				}
			}

		/// <summary>
		/// Each callback from here to the end forwards its arguments unchanged to the matching
		/// listener method, and does nothing when listener is null. They are virtual, so an
		/// override that skips the base call stops the listener from receiving that event.
		/// </summary>
		public virtual  void II(string text, int code, string detail)
			
            {
				  if( listener != null )
  {
                    // No try block surrounds the listener call, so anything the listener throws
                    // propagates to whoever invoked this callback.
                    listener.kA(text, code, detail);
              
				}
			}

		public virtual  void lG(string entry, string fileName, bool isDirectory, long fileSize, string fileTime)
			
            {
				  if( listener != null )
  {
                    listener.xe(entry, fileName, isDirectory, fileSize, fileTime);
              
				}
			}

		public virtual  void hV(int direction)
			
            {
				  if( listener != null )
  {
                    listener.lAW(direction);
              
				}
			}

		public virtual  void kF(int code, string description)
			
            {
				  if( listener != null )
  {
                    listener.Gc(code, description);
              
				}
			}

		public virtual  void kM(int code, string description)
			
            {
				  if( listener != null )
  {
                    listener.GI(code, description);
              
				}
			}

		/// <summary>
		/// accept is passed as the same array reference, so whatever the listener writes into its
		/// elements is visible to the caller after it returns. With no listener, the array comes
		/// back exactly as it was given.
		/// </summary>
		public virtual  void j(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
			
            {
				  if( listener != null )
  {
                    listener.xc(certEncoded, certSubject, certIssuer, status, accept);
              
				}
			}

		public virtual  void nU(string message)
			
            {
				  if( listener != null )
  {
                    listener.lAp(message);
              
				}
			}

		public virtual  void hF(int direction)
			
            {
				  if( listener != null )
  {
                    listener.lAn(direction);
              
				}
			}

		/// <summary>
		/// data is handed to the listener by reference without a copy, unlike the byte arrays that
		/// setters clone. Changes the listener makes to it are seen by the caller.
		/// </summary>
		public virtual  void lM(int direction, long bytesTransferred, int percentDone, byte[] data)
			
            {
				  if( listener != null )
  {
                    listener.ek(direction, bytesTransferred, percentDone, data);
              
				}
			}
		#endregion
	}
}
