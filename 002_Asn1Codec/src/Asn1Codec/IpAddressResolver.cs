using System;
using System.Net;
using System.Net.Sockets;

namespace Asn1Codec {
  internal sealed class IpAddressResolver {
    internal static IPAddress ResolveHost(String host) {
      if (host == null || ValueHelper.MeasureStringLength<string>(host, 390, 403) == 0) {
        host = MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(44, '\u000C');
      }

      return Resolve(host, false);
    }

    internal static IPAddress ResolveHostStrict(String host) {
      if (ValueHelper.MeasureStringLength<string>(host, 120, 109) == 0) {
        throw new UnknownHostException();
      }

      return Resolve(host, false);
    }

    private static IPAddress Resolve(String host, bool preferIpv6) {
      IPAddress parsed = null;
      if (MelmeTro.Formatters.json_min.TryParseAddress<string>(host, ref parsed, 734, 727) == true) {
        return parsed;
      }

      IPHostEntry entry = DataFrame2.ResolveHost<string>(host, 382, 356);
      if (DecryptModeBase.GetHostAddresses<IPHostEntry>(entry, 858, '͍').Length <= 0) {
        throw new UnknownHostException();
      }

      IPAddress[] candidates = DecryptModeBase.GetHostAddresses<IPHostEntry>(entry, 182, '¡');
      for (int index = 0; index < candidates.Length; index++) {
        IPAddress candidate = candidates[index];
        if (MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<IPAddress>(candidate, 'ƈ', 'ǹ') == (preferIpv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
          return candidate;
        }
      }

      return entry.AddressList[0];
    }

    internal static IPAddress GetLocalHostAddress() {
      return IpAddressResolver.ResolveHost("");
    }

    internal static byte[] GetAddressBytes(IPAddress address) {
      byte[] bytes = new byte[4];
      uint value = (uint)AddressWriter.ToLongAddress<IPAddress>(address, 606, 533);
      for (int index = 0; index < 4; index++) {
        bytes[index] = (byte)value;
        value >>= 8;
      }

      return bytes;
    }
  }
}
