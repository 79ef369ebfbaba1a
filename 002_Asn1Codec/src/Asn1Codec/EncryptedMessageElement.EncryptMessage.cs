namespace Asn1Codec{
internal sealed partial class EncryptedMessageElement{
internal static byte[] EncryptMessage<T0>(T0 d,bool n,byte[] p,int t,short v,short w)where T0:nsoftware.Sys.Internal.Public.SecHandle
{
bool x=((v ^ w) - 64)==0;
if(!x)
{
return p;
}
return nsoftware.Sys.Internal.Public.SystemNTLM.EncryptMessage((nsoftware.Sys.Internal.Public.SecHandle)d,n,p,t);
}
}
}
