namespace Asn1Codec
{
	internal sealed partial class SessionOptions
	{
		/// <summary>Set with t by the query commands of the API server's connection before they run a request.</summary>
		public bool l = false;

		/// <summary>The request runs a table's script for the API server's connection (QueryCommand).</summary>
		public bool ctc = false;

		/// <summary>The location of the API server's connection whose table script the request runs.</summary>
		public string Q = null;
	}
}
