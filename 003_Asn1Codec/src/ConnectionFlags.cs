/*
 * Holds one acknowledgement flag for a connection, false until code elsewhere sets it.
 */
using System;
using System.Security;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
#pragma warning disable 1591

  sealed class ConnectionFlags {
    public Boolean Acknowledged = false;
    public ConnectionFlags() {}
  }

#pragma warning restore 1591
}
