/*
 * Shutdown operation for the web application. Exec appends WebEnd to a path part and asks the
 * context for that feed with a fresh item. Any failure is logged rather than rethrown, so shutdown
 * continues. The static helpers return a socket's Connected flag and a response's status code, and
 * parse an int with the given styles and provider.
 */
using Asn1Codec;
using MelmeTro;
using MelmeTro.help;
using MelmeTro.src;
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
namespace MelmeTro.AppOps
{
	public partial class WebEnd : OperationHelper, MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Called when the Web application is shut down.'><ns prefix='app' name='http://www.melmetro.com/ns?AppOps/v1/'/></mirorel:info>";
		}
		public void Exec(MIRORELContext context)
		{
			try
			{
				string text = MelmeTro.includes.infoModal_rst.GetPathPart<string>("OData", 269, 314) + "WebEnd";
				MIRORELItem miroRelItem = context.CreateItem();
				context.GetFeed(text, miroRelItem);
			}
			catch (Exception value)
			{
				// If the log service is not available, the exception is dropped silently.
				MIRORELLogService miroRelLogService = (MIRORELLogService)context.GetService("log.service");
				if (miroRelLogService != null)
				{
					miroRelLogService.LogError(value);
				}
			}
        }
		internal static bool IsSocketReady<T0>(T0 socket, int seed, char check) where T0 : Socket
		{
			return socket.Connected;
		}
		internal static HttpStatusCode GetStatusCode<T0>(T0 response, int seed, char check) where T0 : HttpWebResponse
		{
			return response.StatusCode;
		}
		/// <summary>
		/// text is cast with as, so a non-string argument reaches int.Parse as null.
		/// </summary>
		internal static int ParseInt<T0, T1>(T1 text, NumberStyles styles, T0 provider, short seed, int check) where T0 : IFormatProvider where T1 : class
		{
			return int.Parse(text as string, styles, provider);
		}
	}
}
