/*
 * Declares a public two-member contract whose members match EventSinkBase2's OnMessage and
 * OnPacket in parameter types and order, under names prefixed with Raise.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ConfigSource 
  {
    void RaiseMessage(int code, string message);
    void RaisePacket(int id, string name, int port, string remoteHost, string command, string identifier, string address, bool secure, byte[] data, string reply, int length);
  }
}
