using System;
namespace Asn1Codec{
internal sealed partial class RdnSequenceElement:NodeListBase{
public RdnSequenceElement()
{
((AsnValue)this).expectedTag=49;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
int p=0;
bool s=p<Elements.asc();
while(s)
{
s=Elements.v(p) is PkcsEnvelope;
if(!s)
{
throw new MimeCodecException(222,"Type validation error in RDNSequence.");
}
((PkcsEnvelope)Elements.v(p)).Encode((BerStream)n);
p++;
s=p<Elements.asc();
}
((BerStream)n).SetTag(((AsnValue)this).expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
protected internal override AsnValue CreateNextNode()
{
object d=new PkcsEnvelope();
return d as AsnValue;
}
internal static double TimeSpanToSeconds(ref System.TimeSpan d,short n,int p)
{
switch((p ^ n) - 92)
{
case 0:
return d.TotalHours;
case 1:
return d.TotalSeconds;
default:
return 0.29985286125783217;
}
}
internal static int GetHashCodeOf<T0>(T0 d,short n,int p)
{
bool s=((p ^ n) - 92)==0;
if(!s)
{
return p;
}
return ((object)d).GetHashCode();
}
}
}
