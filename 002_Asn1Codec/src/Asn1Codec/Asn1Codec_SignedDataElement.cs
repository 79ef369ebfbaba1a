namespace Asn1Codec{
internal sealed partial class SignedDataElement:AsnValue{
internal SignedDataHeader SignedHeader;
internal UriPathElement PathElement=new UriPathElement();
internal RdnSequenceElement RdnElement=new RdnSequenceElement();
public SignedDataElement()
{
expectedTag=48;
SignedHeader=new SignedDataHeader();
}
public SignedDataElement(Asn1Source d)
{
expectedTag=48;
SignedHeader=new SignedDataHeader(d);
}
public override void Encode(BerStream d)
{
object n=new BerStream();
PathElement.Encode(n as BerStream);
this.RdnElement.Encode(n as BerStream);
SignedHeader.Encode(n as BerStream);
(n as BerStream).SetTag(expectedTag);
d.WriteEncoded(((BerStream)n).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=PathElement.DecodeContents(d,n);
int p;
bool t=PathElement.complete;
if(!t)
{
p=n;
}
else
{
n=this.RdnElement.DecodeContents(d,n);
t=this.RdnElement.complete;
if(!t)
{
p=n;
}
else
{
n=SignedHeader.DecodeContents(d,n);
t=SignedHeader.complete;
if(!t)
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
