/*
 * Exception that ReplicateGate raises when a caller cannot pass the gate within its timeout. It
 * carries only a message.
 */
using System;
using System.Net.Sockets;
using System.Management;
using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions {
internal sealed class ReplicateBusyException  : Exception {

   public ReplicateBusyException(string c) : base(c) { }

}

}
