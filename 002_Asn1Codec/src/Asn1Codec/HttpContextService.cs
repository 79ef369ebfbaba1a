using nsoftware.Sys.Internal.Public;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// The HttpService which represents the current HttpRequest/Response and associated details for the current execution.
	/// </summary>
	internal sealed class HttpContextService : MIRORELHttpService
	{

		public object GetRequest()
		{
			HttpContextAdapter result7 = GetContext_p();
			RequestAdapter requestAdapter;
			object result;
			if (result7 == null)
			{
				result = null;
			}
			else
			{
				requestAdapter = (RequestAdapter)(object)result7.GetRequest();
				if (requestAdapter == null)
				{
					result = null;
				}
				else
				{
					result = requestAdapter.GetHttpRequest();
				}
			}

			return result;
		}

		public object GetResponse()
		{
			HttpContextAdapter result7 = GetContext_p();
			ResponseAdapter responseAdapter;
			object result;
			if (result7 == null)
			{
				result = null;
			}
			else
			{
				responseAdapter = (ResponseAdapter)(object)result7.GetResponse();
				if (responseAdapter == null)
				{
					result = null;
				}
				else
				{
					result = responseAdapter.GetHttpResponse();
				}
			}

			return result;
		}

		public object GetContext()
		{
			WebContext webContext = GetContext_p();

			object result;
			if ((HttpContextAdapter)(object)webContext == null)
			{
				result = null;
			}
			else
			{
				result = ((HttpContextAdapter)(object)webContext).GetContext();
			}

			return result;
		}

		private HttpContextAdapter GetContext_p()
		{
			object result;
			if (ContextHolder.J() == null)
			{
				result = null;
			}
			else
			{
				result = (HttpContextAdapter)(object)ContextHolder.J();
			}

			return result as HttpContextAdapter;
		}

		/// <summary>
		/// Decrypts data held in the secure buffers.
		/// </summary>
		internal static int DecryptBlock<T0>(SecBuffer[] c, T0 d, byte[] e, int f, int h, short j, int k) where T0 : SecHandle
		{
			return SSLSockFilter.DecryptData(c, (SecHandle)d, e, f, h);
		}
	}
}
