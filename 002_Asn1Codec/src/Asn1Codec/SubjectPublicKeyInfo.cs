namespace Asn1Codec{
internal sealed class SubjectPublicKeyInfo:AsnValue{
internal AsnBigInteger AlgorithmElement=new AsnBigInteger();
internal AsnBigInteger ParametersElement=new AsnBigInteger();
public SubjectPublicKeyInfo()
{
expectedTag=48;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
AlgorithmElement.Encode(n as BerStream);
ParametersElement.Encode((BerStream)n);
(n as BerStream).SetTag(expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=AlgorithmElement.DecodeContents(d,n);
int p;
bool s=AlgorithmElement.complete;
if(!s)
{
p=n;
}
else
{
n=ParametersElement.DecodeContents(d,n);
s=ParametersElement.complete;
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
