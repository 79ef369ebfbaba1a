namespace Asn1Codec{
internal sealed class Rc2Parameters:AsnValue{
public const int InvalidKeySizeCode=223;
internal AsnInteger CipherState=new AsnInteger();
internal ByteStringField KeyBits=new ByteStringField();
public Rc2Parameters()
{
base.expectedTag=48;
}
public void SetKeySize(int d)
{
int n=d;
switch(n)
{
case 40:
this.CipherState.value=160;
break;
case 64:
this.CipherState.value=120;
break;
case 128:
this.CipherState.value=58;
break;
default:
throw new MimeCodecException(InvalidKeySizeCode,"Unsupported key size for RC2.");
}
}
public int CheckTag()
{
int d;
switch(this.CipherState.value)
{
case 160:
d=40;
break;
case 120:
d=64;
break;
case 58:
d=128;
break;
default:
throw new MimeCodecException(InvalidKeySizeCode,"Unsupported key size for RC2.");
}
return d;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
this.CipherState.Encode((BerStream)n);
KeyBits.Encode(n as BerStream);
(n as BerStream).SetTag(base.expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=this.CipherState.DecodeContents(d,n);
int p;
bool s=this.CipherState.complete;
if(!s)
{
p=n;
}
else
{
n=KeyBits.DecodeContents(d,n);
s=KeyBits.complete;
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
