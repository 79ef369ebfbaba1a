using System;
namespace Asn1Codec{
internal sealed class SequenceElement:AsnValue{
internal DistinguishedNameWrapper Version=new DistinguishedNameWrapper();
internal SecureChannelEncoder Payload=new SecureChannelEncoder();
public SequenceElement()
{
expectedTag=48;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
this.Version.Encode((BerStream)n);
Payload.Encode((BerStream)n);
(n as BerStream).SetTag(expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=this.Version.DecodeContents(d,n);
int p;
bool t=this.Version.complete;
if(!t)
{
p=n;
}
else
{
n=Payload.DecodeContents(d,n);
t=Payload.complete;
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
return p;
}
internal static string ReadUnicodeString(IntPtr d,int n,int p)
{
bool t=((n ^ p) - 112)==0;
if(!t)
{
return null;
}
return System.Runtime.InteropServices.Marshal.PtrToStringUni(d);
}
}
}
