/*
 * Collects the text of elements whose slash-joined path matches an entry added through f, and
 * groups the values by path. Calls to j and d must nest as start/end pairs. j extends the path in
 * w and sets e on a match, the handlers append text to F while e holds, and d files F under the
 * path in data.v and then clears e and F.
 */
namespace kwo170n {
using System;
using System.Collections;
internal class nwX: nwO
{
	public void f(string R)
	{
		ListAddProxy.R(data.R,R,2,97);
	}
	public bool r(string x)
	{
		K = new FBB(this);
		K.P(false);
		K.yx(false);
		K.ya("CacheContent=false");
		K.ya("CheckPendingException=false");
		K.yo(x);
		// Success means nothing was written to R, where the text handlers record exceptions.
		bool r = R.x == 0;
		return r;
	}
	
		protected internal EF w = new EF();
		protected internal EF F = new EF();
		protected internal bool e = false;
	  public string L()
	  {
	  	string r = nXk.Y(R,983,'Κ') as string;
	  	return r;
	  }
	  protected internal EF R = new EF();
		protected internal FBB K;
  public string X(string n)
  {
  	string s = (string)eV(n,0);
  	return s;
  }
  public int L(string n)
  {
  	int r = 0;
  	object o = m(n);
  	if(o != null)
  	{
  		r = ((T<string>)o).x();
  	}
  	return r;
  }
		private string encoding = "utf-8";
  /// <summary>
  /// Returns null for an unknown key or for an index outside zero to the list's count.
  /// </summary>
  public string eV(string n, int i)
  {
  	string r = null;
  	object o = m(n);
  	if(o != null && i >= 0 && i < ((T<string>)o).x())
  	{
  		r = ((T<string>)o).x(i);
  	}
  	return r;
  }
		private alc data;
  public T<string> m(string k)
  {
  	T<string> r = null;
  	if(OrdinalKeyList.b(data.v,k,967,'σ'))
  	{
  		object o = data.v.e(k);
  		r = o as T<string>;
  	}
  	return r;
  }
		internal sealed class T {
			internal RuM j;
			internal IChaCha20Events t;
			internal T()
			{
			}
		}
  public virtual void j(string n,string c,string t,bool r)
  {
  	// E removes the part up to the colon, and d applies the same step, so the length d takes off w
  	// matches what was added here.
  	c = this.E(c);
  	w.l("/").l(c);
  	IEnumerable i = nXk.Y(w,952,'ϵ');
  	IEnumerator q = (IEnumerator)FgQ.R(data.R,'\u001A',39);
  	try
  	{
  		while(q.MoveNext())
  		{
  			string n1 = (string)q.Current;
  			if(Ek.p(n1,(string)i))
  			{
  				e = true;
  				break;
  			}
  		}
  	}
  	finally
  	{
  		IDisposable u = q as IDisposable;
  		if(u != null)
  		{
  			u.Dispose();
  		}
  	}
  }
  public virtual void d(string n, string c, string t, bool i)
  {
  	c = this.E(c);
  	if(e)
  	{
  		try
  		{
  			string s = (string)(nXk.Y(w,804,'ͩ'));
  			// A path matched more than once shares one list, so each match adds one value to it.
  			if(OrdinalKeyList.b(data.v,s,528,'Ȕ'))
  			{
  				ListAddProxy.R(data.v.e(s),nXk.Y(F,228,'©'),886,789);
  			}
  			else
  			{
  				T<string> newV = new T<string>();
  				ListAddProxy.R(newV,nXk.Y(F,415,'ǒ'),257,354);
  				data.v.t(s,newV);
  			}
  		}
  		finally
  		{
  			// Runs even if filing throws, so the next element starts unmatched with fresh text.
  			e = false;
  			F = new EF();
  		}
  	}
  	// Removes the "/" and name added in j on every end call, matched or not, which keeps w in step
  	// with the nesting.
  	w.x -= c.Length + 1;
  }
  public void Us(string s)
  {
  	if(e)
  	{
  		try
  		{
  			F.l(StringTools.jg(s));
  		}
  		catch(Exception x)
  		{
  			R.l(StringTools.FK(x));
  		}
  	}
  }
  public void S(byte[] f)
  {
  	if(e)
  	{
  		try
  		{
  			F.l(StringTools.jg(StringTools.Qw(f,encoding)));
  		}
  		catch(Exception x)
  		{
  			R.l(StringTools.FK(x));
  		}
  	}
  }
  /// <summary>
  /// These handlers ignore their input, so only text from Us, S and eM reaches F.
  /// </summary>
  public void Uh(string s)
  {
  }
  public void UM(string s)
  {
  }
  public void es(int i, string s)
  {
  }
  public void eh(string n, String[] v)
  {
  }
  public void UF(string n)
  {
  }
  public void UV(string s)
  {
  }
  public void Uz(string s)
  {
  }
  public void eM(string n, string t)
  {
  	if(e)
  	{
  		F.l(t);
  	}
  }
  public void eF(string n, string s)
  {
  }
  protected internal string E(string s)
  {
  	int i = StringIndexOfProxy.V(s,':','ǈ',389);
  	string r = i > -1?Ek.n(s,i + 1):s;
  	return r;
  }
  	public nwX()
  	{
data.R = new T<string>();
data.v = new nn<string,T<string>>();
  	}
}
}
