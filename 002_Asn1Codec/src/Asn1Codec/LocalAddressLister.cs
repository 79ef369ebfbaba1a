using System;
using System.Net;
using System.Collections;
using System.Net.Sockets;

namespace Asn1Codec {
  internal sealed class LocalAddressLister {
    internal static ArrayList GetLocalAddresses(bool ipv6) {
      IntPtr buffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(2048, 327, 367);
      ArrayList addresses = new ArrayList();
      Socket socket = null;
      if (ipv6 == true) {
        socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.IP);
      }
      else {
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
      }

      byte[] output = new byte[2048];
      CryptoWrapperException.y<Socket>(socket, 1207959574, new byte[0], output, 886, 'ͤ');
      BridgeException.CopyBytes(output, 0, buffer, output.Length, 248, 156);
      int count = HashComputer.ReadInt32At(buffer, 0, 150, '\u0087');
      int index = 0;
      for (int offset = PathNode2.MixBits(750, 651); index < count; offset += IntPtr.Size * 2) {
        IntPtr entry = EvdeFen.Sql.SqlModifier.T(new IntPtr(PointerHelper.u(ref buffer, 962, 1013) + offset), 106, '\u000F');
        IPAddress address;
        if (ipv6 == true) {
          byte[] bytes = new byte[16];
          for (int position = 0; position < bytes.Length; position++) {
            bytes[position] = DnsRecordProxy.ReadMarshalByte(entry, 8 + position, 907, 1009);
          }

          address = new IPAddress(bytes);
          global::AddressWriter.l<IPAddress>(address, HashComputer.ReadInt32At(entry, 24, 960, 'ϑ'), 1005, 'ϝ');
        }
        else {
          byte[] bytes = new byte[4];
          for (int position = 0; position < bytes.Length; position++) {
            bytes[position] = DnsRecordProxy.ReadMarshalByte(entry, 4 + position, 649, 755);
          }

          address = new IPAddress(bytes);
        }

        addresses.Add(address);
        index++;
      }

      System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
      return addresses;
    }
  }
}
