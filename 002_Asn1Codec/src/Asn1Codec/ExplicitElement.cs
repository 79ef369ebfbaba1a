namespace Asn1Codec{
internal sealed partial class ExplicitElement:AsnValue{
internal AsnValue Inner=null;
public ExplicitElement()
{
expectedTag=160;
}
public ExplicitElement(int d)
{
expectedTag=d;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
this.Inner.Encode(n as BerStream);
((BerStream)n).SetTag(expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
public override int DecodeContents(byte[] d,int n)
{
int p;
bool s=!complete;
if(!s)
{
p=n;
}
else
{
n=base.DecodeContents(d,n);
s=!(this.Inner==null);
if(!s)
{
this.Inner=new AsnValue();
}
n=this.Inner.DecodeContents(d,n);
s=this.Inner.complete;
if(!s)
{
p=n;
}
else
{
n=DecodeEndOfContents(d,n);
p=n;
}
}
return p;
}
public int DecodeWith(byte[] d,int n,AsnValue p)
{
n=base.DecodeContents(d,n);
int s;
bool t=!(this.Inner==null);
if(!t)
{
this.Inner=p;
}
n=this.Inner.DecodeContents(d,n);
t=this.Inner.complete;
if(!t)
{
s=n;
}
else
{
n=DecodeEndOfContents(d,n);
s=n;
}
return s;
}
protected internal override int DecodeValue(byte[] d,int n)
{
return n;
}
internal static long GetStreamLength<T0>(T0 d,int n,int p)where T0:System.IO.Stream
{
bool s=((p ^ n) - 38)==0;
if(!s)
{
return 2L;
}
return d.Position;
}
}
}
