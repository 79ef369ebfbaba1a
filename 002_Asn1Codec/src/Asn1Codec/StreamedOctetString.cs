namespace Asn1Codec{
internal sealed class StreamedOctetString:ByteStringField{
internal Asn1Source Source=null;
internal int ChunkedCount=0;
public StreamedOctetString()
{
expectedTag=4;
}
public StreamedOctetString(Asn1Source d)
{
expectedTag=4;
this.Source=d;
ChunkedCount=0;
}
public override void Encode(BerStream d)
{
object n;
bool p=!(contents.Length==0);
if(!p)
{
n=new BerStream();
(n as BerStream).SetUseDefiniteLength(false);
((BerStream)n).SetTag(expectedTag | 32);
d.WriteEncoded(((BerStream)n).ReadValue());
}
else
{
base.Encode(d);
}
}
protected internal override int DecodeValue(byte[] d,int n)
{
int p;
byte[] s;
int t,v;
bool x=!this.indefinite;
if(!x)
{
while(!complete)
{
this.headerRead=false;
p=this.DecodeHeader(d,n);
this.indefinite=true;
if(complete)
{
break;
}
x=this.headerRead;
if(!x)
{
this.headerRead=true;
return n;
}
if(complete)
{
break;
}
x=decodedTag <= 0 || !(p + contentLength<d.Length);
if(x)
{
return n;
}
x=this.Source==null;
if(!x)
{
this.Source.Write(d,p,contentLength);
}
else
{
s=PemEncodingHelper.CloneBytes(contents);
contents=new byte[s.Length + contentLength];
Clock.c(s,0,contents,0,s.Length);
Clock.c(d,p,contents,s.Length,contentLength);
}
n=p + contentLength;
}
}
else
{
x=!this.headerRead || n + contentLength > d.Length;
if(!x)
{
x=!((decodedTag & 32)==32);
if(!x)
{
t=n + contentLength;
while(!complete && n<t)
{
this.headerRead=false;
p=this.DecodeHeader(d,n);
x=!complete && !(p > t);
if(!x)
{
break;
}
x=this.headerRead;
if(!x)
{
this.headerRead=true;
break;
}
x=decodedTag <= 0 || p + contentLength > d.Length;
if(x)
{
break;
}
x=this.Source==null;
if(!x)
{
this.Source.Write(d,p,contentLength);
}
else
{
s=PemEncodingHelper.CloneBytes(contents);
contents=new byte[s.Length + contentLength];
Clock.c(s,0,contents,0,s.Length);
Clock.c(d,p,contents,s.Length,contentLength);
}
n=p + contentLength;
}
complete=true;
return t;
}
x=this.Source==null;
if(!x)
{
this.Source.Write(d,n,contentLength);
}
else
{
contents=PemEncodingHelper.CopyRange(d,n,contentLength);
}
n+=contentLength;
}
else
{
x=!this.headerRead || this.Source==null;
if(x)
{
return n;
}
v=MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(contentLength - ChunkedCount,d.Length - n,609,'ɝ');
this.Source.Write(d,n,v);
n+=v;
ChunkedCount+=v;
x=ChunkedCount>=contentLength;
if(!x)
{
return n;
}
}
}
n=DecodeEndOfContents(d,n);
return n;
}
}
}
