using System;
using System.IO;
using MelmeTro;

namespace Asn1Codec
{
	public partial class DatabaseConnection
	{
    /// <summary>
    /// Plain holder of fields with no behaviour of its own.
    /// </summary>
    sealed internal class ConnectionState2
    {
        internal TcpProxyControl Listener;
        internal object Data;
        internal int Code;
        internal string Label;
        internal string Value;
        internal bool[] Mask;
    }
	}
}
