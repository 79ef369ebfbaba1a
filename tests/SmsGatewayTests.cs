using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The SMS component of 002 Asn1Codec (SmsGateway over its SMPP engine) against an SMSC played on loopback.</summary>
  public class SmsGatewayTests
  {
    /// <summary>Answers each PDU with its response (command id | 0x80000000, the same sequence); submit_sm's carries
    /// the message id, or the status given. Returns the PDUs received, in order.</summary>
    private static List<byte[]> Smsc(TcpListener server, int submitStatus)
    {
      var pdus = new List<byte[]>();
      using (var client = server.AcceptTcpClient())
      {
        var stream = client.GetStream();
        client.ReceiveTimeout = 10000;
        while (true)
        {
          byte[] head = ReadFully(stream, 4);
          if (head == null) break;
          byte[] rest = ReadFully(stream, BigEndian(head, 0) - 4);
          var pdu = new byte[head.Length + rest.Length];
          head.CopyTo(pdu, 0);
          rest.CopyTo(pdu, 4);
          pdus.Add(pdu);
          int command = BigEndian(pdu, 4);
          int status = command == 4 ? submitStatus : 0;
          byte[] body = command == 4 && status == 0 ? Encoding.ASCII.GetBytes("msg-42\0") : command == 2 ? Encoding.ASCII.GetBytes("SMSC\0") : new byte[0];
          var answer = new byte[16 + body.Length];
          Put(answer, 0, answer.Length);
          Put(answer, 4, command | int.MinValue);
          Put(answer, 8, status);
          Array.Copy(pdu, 12, answer, 12, 4);
          body.CopyTo(answer, 16);
          stream.Write(answer, 0, answer.Length);
          if (command == 6 || status != 0) break;
        }
      }
      return pdus;
    }

    private static byte[] ReadFully(Stream stream, int count)
    {
      var buffer = new byte[count];
      for (int done = 0, n; done < count; done += n)
        if ((n = stream.Read(buffer, done, count - done)) == 0) return null;
      return buffer;
    }

    private static int BigEndian(byte[] data, int offset)
    {
      return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
    }

    private static void Put(byte[] data, int offset, int value)
    {
      for (int i = 0; i < 4; i++) data[offset + i] = (byte)(value >> 24 - 8 * i);
    }

    /// <summary>Binds as transmitter, sends one message to 5551234 and unbinds; returns the PDUs the SMSC saw.</summary>
    private static List<byte[]> Send(int submitStatus, out string messageId, out Exception error)
    {
      var server = new TcpListener(IPAddress.Loopback, 0);
      server.Start();
      List<byte[]> pdus = null;
      var smsc = new Thread(() => pdus = Smsc(server, submitStatus));
      smsc.Start();
      messageId = null;
      error = null;
      try
      {
        using (var gateway = new Asn1Codec.SmsGateway())
        {
          // The accessors' names don't say what they set: SetServiceHost is the SMSC host, SetServiceRetries its port.
          gateway.SetServiceHost("127.0.0.1");
          gateway.SetServiceRetries(((IPEndPoint)server.LocalEndpoint).Port);
          gateway.SetTimeout(10);
          gateway.Config("BindAsTransmitter=true");
          gateway.AddRecipient("5551234");
          try
          {
            gateway.Connect("smppclient", "s3cret");
            messageId = gateway.SendMessage("Hello SMSC");
            gateway.Disconnect();
          }
          catch (Exception ex) { error = ex; }
        }
      }
      finally { smsc.Join(); server.Stop(); }
      return pdus;
    }

    [Fact]
    public void SendsMessageThroughSmscAndReportsItsId()
    {
      string id;
      Exception error;
      List<byte[]> pdus = Send(0, out id, out error);
      Assert.Null(error);
      Assert.Equal("msg-42", id);
      Assert.Equal(new[] { 2, 4, 6 }, pdus.ConvertAll(p => BigEndian(p, 4)).ToArray());
      string bind = Encoding.ASCII.GetString(pdus[0], 16, pdus[0].Length - 16);
      Assert.StartsWith("smppclient\0s3cret\0\0\u0034", bind);
      string submit = Encoding.ASCII.GetString(pdus[1], 16, pdus[1].Length - 16);
      Assert.StartsWith("\0\0\u0001\0\0\u00015551234\0", submit);
      Assert.EndsWith("\nHello SMSC", submit);
    }

    [Fact]
    public void ErrorStatusInSubmitResponseFailsTheSend()
    {
      string id;
      Exception error;
      List<byte[]> pdus = Send(0x45, out id, out error);
      Assert.Null(id);
      Assert.Contains("SMPP protocol error", error.Message);
      Assert.Equal(new[] { 2, 4 }, pdus.ConvertAll(p => BigEndian(p, 4)).ToArray());
    }
  }
}
