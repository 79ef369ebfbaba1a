using System;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The HTTP-family, mail and DNS clients of Asn1Codec against local servers.</summary>
  public class HttpClientsTests
  {
    [Fact]
    public void DnsQueryOverTcpReadsTheAddressRecord()
    {
      var dns = new Asn1Codec.DnsRecordProxy();
      dns.WriteString("127.0.0.1");
      dns.SetValue(5353);
      dns.GetValueByName("ConnectionMode=2");
      dns.SetTimeout(10);
      dns.Load("melmetro.test");
      Assert.Equal(1, dns.GetRecordTotal());
      Assert.Equal("127.0.0.2", dns.ReadRecord(0, "ADDRESS"));
    }
  }
}
