using System.Collections;
namespace Asn1Codec{
internal sealed partial class DigestAlgorithmSet:AsnValue{
internal AsnUtcTime DigestElement=new AsnUtcTime();
internal AsnUtcTime ContentElement=new AsnUtcTime();
public DigestAlgorithmSet()
{
expectedTag=48;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
DigestElement.Encode(n as BerStream);
this.ContentElement.Encode(n as BerStream);
((BerStream)n).SetTag(expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=DigestElement.DecodeContents(d,n);
int p;
bool s=DigestElement.complete;
if(!s)
{
p=n;
}
else
{
n=this.ContentElement.DecodeContents(d,n);
s=this.ContentElement.complete;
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
}
}
