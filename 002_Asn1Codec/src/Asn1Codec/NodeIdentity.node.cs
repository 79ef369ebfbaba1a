using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Asn1Codec
{
	/// <summary>The node id the _about item reports: this machine's, or one made of another identity (an EC2 instance id).</summary>
	internal sealed partial class NodeIdentity
	{
		/// <summary>Made of the system's machine id (/etc/machine-id), else of the machine's name.</summary>
		public static string GetNodeId()
		{
			string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
			return GetNodeId(id.Length > 0 ? id : Environment.MachineName);
		}

		public static string GetNodeId(string identity)
		{
			using (SHA1 sha = SHA1.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(identity));
				return BitConverter.ToString(hash, 0, 8).Replace("-", "");
			}
		}
	}
}
