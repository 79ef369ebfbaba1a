using System;

using MelmeTro;
using MelmeTro.Formatters;
using Asn1Codec;

namespace MelmeTro.TimerOps
{
    /// <summary>
    /// Start or update a timer task.
	/// <ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>
	/// <input   name='url'            required='true' desc='The url to be requested when the interval elapsed.' />
	/// <input   name='interval'       default='1'    desc='The interval, in minutes, at which to request the url. Default 1 minute.' />
	/// <input   name='timeout'        default='60'    desc='The timeout, in seconds, to request the url.' />
	/// <input   name='sslacceptcert'  default='*'     desc='The SSL certificate accept mode. Supported values are * (Accepts all certificates), TRUSTED (Accepts certificates trusted by the server machine), [Certificate Filename] and [Certificate Base64 Encoded String].' style='multiline' />
	/// <input   name='runcount'       default='-1'    desc='The timer will stop automatically if run count. -1 means unlimited.' />
	/// <input   name='logfile'                        desc='Logging timer running messages to this file.' />
    /// <output  name='result'         desc='True if start timer successfully. Otherwise, false.' />
    /// </summary>

	public class Start:MIRORELOperation
	{
		public string Info()
		{
			return	"<mirorel:info desc='Start or update a timer task.'>" +
				"<ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>" +
				"<input   name='url'            required='true' desc='The url to be requested when the interval elapsed.' />" +
				"<input   name='interval'       default='1'    desc='The interval, in minutes, at which to request the url. Default 1 minute.' />" +
				"<input   name='timeout'        default='60'    desc='The timeout, in seconds, to request the url.' />" +
				"<input   name='sslacceptcert'  default='*'     desc='The SSL certificate accept mode. Supported values are * (Accepts all certificates), TRUSTED (Accepts certificates trusted by the server machine), [Certificate Filename] and [Certificate Base64 Encoded String].' style='multiline' />" +
				"<input   name='runcount'       default='-1'    desc='The timer will stop automatically if run count. -1 means unlimited.' />" +
				"<input   name='logfile'                        desc='Logging timer running messages to this file.' />" +
				"<output  name='result'         desc='True if start timer successfully. Otherwise, false.' />" +
				"</mirorel:info>";
		}

		public void Exec(MIRORELContext c)
		{
			string url = c.GetInput("url");
			bool result = false;
			object logfile = c.GetInput("logfile");

			try
			{
				int interval = TimerHelper.MinutesToMilliseconds(TimerHelper.ParseDoubleOrDefault(c.GetInput("interval"), 1));		//	minutes -> milliseconds
				int timeout = TimerHelper.ParseIntOrDefault(c.GetInput("timeout"), 60);				//	seconds
				string sslCertAccept = TimerHelper.GetStringOrDefault(c.GetInput("sslacceptcert"), "*");
				int count = TimerHelper.ParseIntOrDefault(c.GetInput("runcount"), -1);

				TimerHelper.UpsertTimer(url, interval, timeout, sslCertAccept, count, logfile as string
					, ((OperationContext)c).GetSource().EngineSettings.Path, ((OperationContext)c).GetSource().EngineSettings.Config);

				result = true;
			}
			finally
			{
				c.SetOutput("result", TimerHelper.BoolToText(result));
				c.PushItem("Start Timer"
					, "Gets " + url
					+ " each " + TimerHelper.ParseDoubleOrDefault(c.GetInput("interval"), 1) 
					+ " minutes.");
			}
		}
	}
}
