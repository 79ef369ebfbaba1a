using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using nsoftware.Sys.Internal.Public;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The native lookups of 001_CertificateNative: on Linux they run on the dnsapi/icmp stand-in
  /// (stubs/winnet, mapped in melmetro.exe.config).
  /// </summary>
  public class NativeTests
  {
    [Fact]
    public void DnsLookupReturnsHostsFileAddress()
    {
      var rows = new List<Tuple<string, int, string, ArrayList>>();
      CDNSAPIDLL.GetDNSRecords("localhost", 1, (name, type, ttl, length, section, value, info, fields) =>
      {
        Assert.Null(value);
        Assert.Null(info);
        rows.Add(Tuple.Create(name, type, section, fields));
      });

      Assert.NotEmpty(rows);
      Assert.All(rows, r => Assert.Equal(1, r.Item2));
      Assert.Contains(rows, r => r.Item1 == "localhost" && r.Item3 == "Answer" && (string)r.Item4[0] == "127.0.0.1");
    }

    [Fact]
    public void DnsLookupAsksTheServerForANameOutsideTheHostsFile()
    {
      // .ci/run starts dnsmasq on 127.0.0.1:5353 with this record and points WINNET_DNS_SERVER at it.
      var rows = new List<Tuple<string, ArrayList>>();
      CDNSAPIDLL.GetDNSRecords("melmetro.test", 1, (name, type, ttl, length, section, value, info, fields) =>
        rows.Add(Tuple.Create(name, fields)));

      Assert.Contains(rows, r => r.Item1 == "melmetro.test" && (string)r.Item2[0] == "127.0.0.2");
    }

    [Fact]
    public void DnsCacheTableCallbackGetsTextInsteadOfFieldList()
    {
      var values = new List<string>();
      string table = CDNSAPIDLL.DnsGetCacheDataTable((name, type, ttl, length, section, value, info, fields) =>
      {
        Assert.Null(fields);
        Assert.StartsWith("\r\nRecord Name . . . . . : " + name + "\r\n", info);
        if (name == "localhost")
          values.Add(value);
      });

      Assert.Contains("127.0.0.1", values);
      Assert.Contains("localhost", table);
    }

    [Fact]
    public void DnsLookupErrorCarriesNativeCode()
    {
      // The resolver refuses a query with no name (ERROR_INVALID_PARAMETER, 87).
      var e = Assert.Throws<Exception>(() => CDNSAPIDLL.GetDNSRecords(null, 1, null));

      Assert.StartsWith("[87] ", e.Message);
      Assert.True(e.Message.Length > 5);
    }

    [Fact]
    public void DnsCacheTableListsEachEntryWithPaddedLabels()
    {
      string table = CDNSAPIDLL.DnsGetCacheDataTable();

      Assert.Contains("localhost\r\n----------------------------------------\r\n", table);
      Assert.Contains("Record Name . . . . . : localhost\r\n", table);
      Assert.Contains("Record Type . . . . . : 1(A)\r\n", table);
      Assert.Contains("Section . . . . . . . : Answer\r\n", table);
      Assert.Contains("A Record  . . . . . . : 127.0.0.1" + Environment.NewLine, table);
    }

    [Fact]
    public void SignatureAlgorithmOidStaysReadableAfterACollection()
    {
      // The structure is held on the heap; after a collection, new arrays take the memory the
      // OID bytes had unless they stay pinned. The encode call reads the OID through the pointer.
      var info = new CERT_INFO[1];
      CertificateNative.CertificateHelper2.SetSignatureAlgorithmOid(Encoding.ASCII.GetBytes("1.2.840.113549.1.1.11\0"), ref info[0]);
      GC.Collect();
      for (int i = 0; i < 100000; i++)
        Encoding.ASCII.GetBytes("0.0.000000000.0.0.00\0");
      IntPtr algorithm = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CRYPT_ALGORITHM_IDENTIFIER)));
      try
      {
        Marshal.StructureToPtr(info[0].SignatureAlgorithm, algorithm, false);
        Assert.Equal("1.2.840.113549.1.1.11", Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(algorithm)));
      }
      finally
      {
        Marshal.FreeHGlobal(algorithm);
      }
    }

    [Fact]
    public void PingLoopbackEchoesData()
    {
      IntPtr handle = CICMPDLL.IcmpCreateFile();
      Assert.NotEqual(IntPtr.Zero, handle);
      Assert.NotEqual(new IntPtr(-1), handle);
      byte[] data = Encoding.ASCII.GetBytes("melmetro echo");
      int size = Marshal.SizeOf(typeof(icmp_echo_reply)) + data.Length + 8;
      IntPtr buffer = Marshal.AllocHGlobal(size);
      try
      {
        var options = new ip_option_information { Ttl = 64 };
        int destination = BitConverter.ToInt32(IPAddress.Loopback.GetAddressBytes(), 0);
        int count = CICMPDLL.IcmpSendEcho(handle, destination, data, (short)data.Length, ref options, buffer, size, 2000);

        Assert.Equal(1, count);
        var reply = (icmp_echo_reply)Marshal.PtrToStructure(buffer, typeof(icmp_echo_reply));
        Assert.Equal(0, reply.Status);
        Assert.Equal("127.0.0.1", new IPAddress((long)(uint)reply.Address).ToString());
        byte[] echoed = new byte[reply.DataSize];
        Marshal.Copy(reply.Data, echoed, 0, echoed.Length);
        Assert.Equal(data, echoed);
      }
      finally
      {
        Marshal.FreeHGlobal(buffer);
        Assert.True(CICMPDLL.IcmpCloseHandle(handle));
      }
    }
  }
}
