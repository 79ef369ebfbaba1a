namespace MelmeTro.ApiserverOps
{
    public partial class Publish
    {
        internal static string ReadInnerText<T0>(object node, int key1, int key2) {
            return ((System.Xml.XmlNode)node).InnerText;
        }

        internal static int EndReceiveMessage<T0, T1>(object socket, object result, ref System.Net.Sockets.SocketFlags flags, ref System.Net.EndPoint endPoint, ref System.Net.Sockets.IPPacketInformation packetInformation, int key1, int key2) {
            return ((System.Net.Sockets.Socket)socket).EndReceiveMessageFrom((System.IAsyncResult)result, ref flags, ref endPoint, out packetInformation);
        }
    }
}
