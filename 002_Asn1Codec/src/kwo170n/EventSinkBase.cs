/*
 * Supplies empty event callbacks so a subclass overrides only the events it handles. Two static
 * helpers sit alongside: one names a database parameter from a generically typed value, the other
 * reads a web response's headers.
 */
using System.Data.Common;
using System.Net;

namespace kwo170n
{
	internal abstract class EventSinkBase : IOAuthEvents
	{
		public virtual void OnError(int code, string description)
		{
		}

		public virtual void OnMessage(string source, int code, string text)
		{
		}

		public virtual void OnStatus(int code, string message)
		{
		}

		public virtual void OnProgress(int value)
		{
		}

		public virtual void OnLog(int level, string message)
		{
		}

		public virtual void OnHeader(string name, string value)
		{
		}

		public virtual void OnHeaders(string[] names, string[] values)
		{
		}

		public virtual void OnNotice(int code, string name, string value)
		{
		}

		public virtual void OnFlags(string name, bool[] flags)
		{
		}

		public virtual void OnRequest(string method, string url, string[] names, string[] values)
		{
		}

		public virtual void OnConnection(string host, string port, string user, string protocol, string description, bool secure)
		{
		}

		/// <summary>
		/// Left empty, so nothing is written to the accept array; a subclass that must decide on a
		/// certificate has to override this.
		/// </summary>
		public virtual void OnCertificate(byte[] encoded, string subject, string issuer, string status, bool[] accept)
		{
		}

		public virtual void OnText(string text)
		{
		}

		public virtual void OnCount(int count)
		{
		}

		public virtual void OnResponse(string source, int code, string text)
		{
		}

		public virtual void OnData(int direction, long bytesTransferred, int percent, byte[] data)
		{
		}

		/// <summary>
		/// Protected, so only a derived sink can construct one.
		/// </summary>
		protected EventSinkBase()
		{
		}

		internal static void SetParameterName<TName, TParameter>(TParameter parameter, TName name, int key, short salt)
		where TName : class
		where TParameter : DbParameter
		{
			// Going through object lets any reference-type TName be cast to string: a null name
			// stays null, and a non-string name throws InvalidCastException.
			parameter.ParameterName = (string)(object)name;
		}

		internal static WebHeaderCollection GetHeaders<TResponse>(TResponse response, char key, char salt)
		where TResponse : WebResponse
		{
			return response.Headers;
		}
	}
}
