namespace Asn1Codec{
internal sealed class SubjectPublicKeyElement:AsnValue{
public const int UnsupportedKeyCode=225;
internal OptionalElement AlgorithmElement=new OptionalElement();
internal RawByteField KeyDataElement=new RawByteField();
internal AsnValue Parser=null;
public SubjectPublicKeyElement()
{
base.expectedTag=48;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
AlgorithmElement.Encode((BerStream)n);
this.KeyDataElement.Encode((BerStream)n);
((BerStream)n).SetTag(base.expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=AlgorithmElement.DecodeContents(d,n);
object p, s;
int t;
bool v=AlgorithmElement.complete;
if(!v)
{
t=n;
}
else
{
n=this.KeyDataElement.DecodeContents(d,n);
v=this.KeyDataElement.complete;
if(!v)
{
t=n;
}
else
{
p=this.KeyDataElement.contents;
v=((byte[])p)[0]==0;
if(!v)
{
throw new MimeCodecException(UnsupportedKeyCode,"Unrecognized public key format.");
}
s=new byte[((byte[])p).Length - 1];
Clock.c(p as byte[],1,s as byte[],0,(s as byte[]).Length);
v=!MelmeTro.unauth_rst.StringsEqual<string,string>(AlgorithmElement.Identifier.oid,"1.2.840.113549.1.1.1",752,653);
if(!v)
{
this.Parser=new SubjectPublicKeyInfo();
this.Parser.DecodeContents(s as byte[],0);
}
else
{
v=!MelmeTro.unauth_rst.StringsEqual<string,string>(AlgorithmElement.Identifier.oid,"1.2.840.10040.4.1",109,16);
if(!v)
{
this.Parser=new AsnBigInteger();
this.Parser.DecodeContents(s as byte[],0);
}
else
{
v=!MelmeTro.unauth_rst.StringsEqual<string,string>(AlgorithmElement.Identifier.oid,"1.2.840.10045.2.1",966,955);
if(!v)
{
this.Parser=this.KeyDataElement;
}
else
{
throw new MimeCodecException(UnsupportedKeyCode,"Unrecognized public key format.");
}
}
}
n=DecodeEndOfContents(d,n);
t=n;
}
}
return t;
}
}
}
