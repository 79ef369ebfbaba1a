namespace Asn1Codec{
internal sealed class SignedDataHeader:AsnValue{
internal StreamedOctetString ContentElement;
internal NullElement VersionElement=new NullElement();
internal AlgorithmIdentifier AlgorithmElement=new AlgorithmIdentifier();
public SignedDataHeader()
{
expectedTag=48;
this.ContentElement=new StreamedOctetString();
this.ContentElement.SetExpectedTag(128);
}
public SignedDataHeader(Asn1Source d)
{
expectedTag=48;
this.ContentElement=new StreamedOctetString(d);
this.ContentElement.SetExpectedTag(160);
}
public override void Encode(BerStream d)
{
object n=new BerStream();
this.VersionElement.Encode((BerStream)n);
AlgorithmElement.Encode(n as BerStream);
this.ContentElement.Encode((BerStream)n);
((BerStream)n).SetTag(expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=this.VersionElement.DecodeContents(d,n);
int p;
bool s=this.VersionElement.complete;
if(!s)
{
p=n;
}
else
{
n=AlgorithmElement.DecodeContents(d,n);
s=AlgorithmElement.complete;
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
}
return p;
}
}
}
