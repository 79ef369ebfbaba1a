using System.Web.SessionState;

namespace Ciphers
{
	/// <summary>
	/// The session values of the ASP.NET request being served, as the session provider reads them.
	/// </summary>
	internal sealed class SessionValues
	{
		private readonly HttpSessionState session;

		public SessionValues(HttpSessionState session)
		{
			this.session = session;
		}

		public object GetValue(string name) { return session[name]; }

		public void SetValue(string name, object value) { session[name] = value; }

		public string[] GetKeys()
		{
			string[] keys = new string[session.Count];
			((System.Collections.ICollection)session.Keys).CopyTo(keys, 0);
			return keys;
		}
	}
}
