/*
 * Adds a map of values keyed by a name to the path-matching collector: when a matched element's
 * first K entry passes Ek.p against "name", its collected text is stored under K.ys(0).
 */
namespace kwo170n {
internal sealed class nwM: nwX
{
  public nk w()
  {
  	nk r = values;
  	return r;
  }
  private string nameAttribute = null;
		private nk values = new nk();
  public override void j(string n, string c, string t, bool _bool)
  {
  	// Cleared on each start so a name from an earlier element cannot attach to this one.
  	nameAttribute = null;
  	base.j(n,c,t,_bool);
  	if(e && K.lAc() > 0)
  	{
  		object o = K.yy(0);
  		if(o != null && Ek.p((string)o,"name"))
  		{
  			nameAttribute = K.ys(0);
  		}
  	}
  }
  public override void d(string n, string c, string t,bool _bool)
  {
  	if(e && nameAttribute != null)
  	{
  		// Runs before base.d, which clears e and replaces F.
  		if(!StringTools.jd(nameAttribute) && F != null && !OrdinalKeyList.b(values,nameAttribute,906,'Ύ'))
  		{
  			values.R(nameAttribute,nXk.Y(F,838,'̋'));
  		}
  	}
  	base.d(n,c,t,_bool);
  }
  	public nwM():base()
  	{
  	}
}
}
