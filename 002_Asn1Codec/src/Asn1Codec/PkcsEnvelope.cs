namespace Asn1Codec{
internal sealed class PkcsEnvelope:AsnValue{
internal UriPathElement PathElement=new UriPathElement();
internal SequenceElement HeaderElement=new SequenceElement();
internal EncryptedMessageElement EncryptedElement=new EncryptedMessageElement();
internal RecordElement RecordsElement=new RecordElement();
public PkcsEnvelope()
{
expectedTag=48;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
this.PathElement.Encode(n as BerStream);
this.HeaderElement.Encode((BerStream)n);
this.EncryptedElement.Encode((BerStream)n);
RecordsElement.Encode(n as BerStream);
((BerStream)n).SetTag(expectedTag);
d.WriteEncoded(((BerStream)n).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=this.PathElement.DecodeContents(d,n);
int p;
bool s=this.PathElement.complete;
if(!s)
{
p=n;
}
else
{
n=this.HeaderElement.DecodeContents(d,n);
s=this.HeaderElement.complete;
if(!s)
{
p=n;
}
else
{
n=this.EncryptedElement.DecodeContents(d,n);
s=this.EncryptedElement.complete;
if(!s)
{
p=n;
}
else
{
n=RecordsElement.DecodeContents(d,n);
s=RecordsElement.complete;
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
}
return p;
}
}
}
