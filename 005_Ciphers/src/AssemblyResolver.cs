using System.Web;

namespace Ciphers
{
	/// <summary>
	/// The response of the ASP.NET request being served, as the response handler and the writers
	/// set it (the role of Asn1Codec.ResponseWriter).
	/// </summary>
	internal sealed class AssemblyResolver
	{
		/// <summary>A position or count kept by its holder.</summary>
		internal sealed class PositionCounter
		{
			internal long P;
		}

		private readonly HttpResponse response;

		public AssemblyResolver(HttpResponse response)
		{
			this.response = response;
		}

		public HttpResponse GetInner()
		{
			return response;
		}

		public void AddHeader(string name, string value) { response.AppendHeader(name, value); }

		public int GetStatusCode() { return response.StatusCode; }

		public void SetStatusCode(int code) { response.StatusCode = code; }

		public void SetStatusDescription(string description) { response.StatusDescription = description; }

		public void SetStatus(int code, string description)
		{
			response.StatusCode = code;
			response.StatusDescription = description;
		}

		public string GetRedirectLocation() { return response.RedirectLocation; }

		public void Redirect(string url) { response.Redirect(url, false); }

		public bool GetBuffer() { return response.BufferOutput; }

		public void SetBuffer(bool value) { response.BufferOutput = value; }

		public void WriteFile(string path) { response.WriteFile(path); }

		public void Write(byte[] data, int offset, int count) { response.OutputStream.Write(data, offset, count); }

		/// <summary>Drops what was written so far (headers and body).</summary>
		public void Clear() { response.Clear(); }
	}
}
