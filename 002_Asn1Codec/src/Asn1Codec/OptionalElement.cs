namespace Asn1Codec{
internal class OptionalElement:AsnValue{
internal AsnObjectIdentifier Identifier;
public AsnValue OptionalPayload;
private execmodel.Debug.AssertState assertState;
public OptionalElement()
{
this.assertState=new execmodel.Debug.AssertState();
this.Identifier=new AsnObjectIdentifier();
this.OptionalPayload=new AsnValue();
bool d=false;
this.assertState.IsEnabled=d;
expectedTag=48;
this.OptionalPayload.SetDefinite(false);
this.OptionalPayload.SetFlag(true);
}
public override void Encode(BerStream d)
{
object n=new BerStream();
this.Identifier.Encode((BerStream)n);
bool p=!this.OptionalPayload.GetFlag();
if(!p)
{
this.OptionalPayload.Encode(n as BerStream);
}
((BerStream)n).SetTag(expectedTag);
d.WriteEncoded(((BerStream)n).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=this.Identifier.DecodeContents(d,n);
int p;
bool t=this.Identifier.complete && (!indefinite || n+1<d.Length);
if(!t)
{
p=n;
}
else
{
t=this.assertState.IsEnabled;
if(!t)
{
UpdateState(this.Identifier.headerSize + this.Identifier.contentLength,d,n);
}
t=!this.OptionalPayload.GetFlag();
if(!t)
{
t=!MelmeTro.unauth_rst.StringsEqual<string,string>(this.Identifier.oid,"1.2.840.113549.1.1.10",119,10);
if(!t)
{
this.OptionalPayload=new DigestAndSaltParams();
}
n=this.OptionalPayload.DecodeContents(d,n);
t=this.OptionalPayload.complete;
if(!t)
{
return n;
}
this.OptionalPayload.SetTagFromDecoded();
}
n=DecodeEndOfContents(d,n);
p=n;
}
return p;
}
protected internal void UpdateState(int d,byte[] n,int p)
{
bool t=!indefinite;
if(!t)
{
t=ReadByteAt(n,p)!=0 || ReadByteAt(n,p + 1)!=0;
if(!t)
{
this.OptionalPayload.SetFlag(false);
}
}
else
{
t=d<contentLength;
if(!t)
{
this.OptionalPayload.SetFlag(false);
}
}
OptionalElement x=this;
bool v=true;
x.assertState.IsEnabled=v;
}
}
}
