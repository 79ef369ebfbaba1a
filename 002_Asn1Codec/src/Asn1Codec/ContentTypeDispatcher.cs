using System;
namespace Asn1Codec{
internal sealed class ContentTypeDispatcher:AsnValue{
public const int ContentTypeErrorCode=224;
private Asn1Source source;
internal NullElement VersionField=new NullElement();
internal ExplicitElement ContentElement=new ExplicitElement(160);
public ContentTypeDispatcher()
{
expectedTag=48;
}
public ContentTypeDispatcher(Asn1Source d)
{
source=d;
expectedTag=48;
}
public override void Encode(BerStream d)
{
object n=new BerStream();
VersionField.Encode((BerStream)n);
bool p=!ContentElement.GetFlag();
if(!p)
{
ContentElement.Encode((BerStream)n);
}
((BerStream)n).SetTag(expectedTag);
d.WriteEncoded((n as BerStream).ReadValue());
}
protected internal override int DecodeValue(byte[] d,int n)
{
n=VersionField.DecodeContents(d,n);
int p, s;
bool t=VersionField.complete;
if(!t)
{
s=n;
}
else
{
p=VersionField.headerSize + VersionField.contentLength;
t=!this.indefinite;
if(!t)
{
t=n + 1<d.Length;
if(!t)
{
return n;
}
t=ReadByteAt(d,n)!=0 || ReadByteAt(d,n + 1)!=0;
if(!t)
{
ContentElement.SetFlag(false);
}
}
else
{
t=p<contentLength;
if(!t)
{
ContentElement.SetFlag(false);
}
}
t=!ContentElement.GetFlag();
if(!t)
{
t=!MelmeTro.unauth_rst.StringsEqual<string,string>(VersionField.oid,"1.2.840.113549.1.7.3",909,1008);
if(!t)
{
n=ContentElement.DecodeWith(d,n,new SignedDataElement(source));
}
else
{
t=!MelmeTro.unauth_rst.StringsEqual<string,string>(VersionField.oid,"1.2.840.113549.1.7.2",624,525);
if(!t)
{
n=ContentElement.DecodeWith(d,n,new SignedDataSequence(source));
}
else
{
t=!MelmeTro.unauth_rst.StringsEqual<string,string>(VersionField.oid,"1.2.840.113549.1.7.1",165,216);
if(!t)
{
n=ContentElement.DecodeWith(d,n,new StreamedOctetString(source));
}
else
{
t=!MelmeTro.unauth_rst.StringsEqual<string,string>(VersionField.oid,"1.2.840.113549.1.9.16.1.9",611,542);
if(!t)
{
n=ContentElement.DecodeWith(d,n,new VersionedDataSequence(source));
}
else
{
t=!MelmeTro.unauth_rst.StringsEqual<string,string>(VersionField.oid,"1.2.840.113549.1.7.6",110,19);
if(!t)
{
n=ContentElement.DecodeWith(d,n,new AttributeSequence());
}
else
{
throw new MimeCodecException(224,MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string,string>("Unrecognized Content-Type object identifier ",VersionField.oid,840,'ͱ'));
}
}
}
}
}
}
t=!ContentElement.GetFlag() || ContentElement.complete;
if(!t)
{
s=n;
}
else
{
n=DecodeEndOfContents(d,n);
s=n;
}
}
return s;
}
}
}
