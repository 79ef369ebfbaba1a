using System;
using System.Collections;

using MelmeTro;
using MelmeTro.Formatters;
using Asn1Codec;

namespace MelmeTro.TimerOps
{
	/// <summary>
	/// Get a timer task by url.
	/// <ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>
	/// <input    name='url'            desc='The url to be requested when the interval elapsed.' required='true' />
	/// <output   name='url'            desc='The url to be requested when the interval elapsed.' />
	/// <output   name='interval'       desc='The interval, in minutes, at which to request the url.' />
	/// <output   name='timeout'        desc='The timeout, in seconds, to request the url.' />
	/// <output   name='sslacceptcert'  desc='The SSL certificate accept mode. Supported values are * (Accepts all certificates), TRUSTED (Accepts certificates trusted by the server machine), [Certificate Filename] and [Certificate Base64 Encoded String].' />
	/// <output   name='runcount'       desc='The timer will stop automatically if run count. -1 means unlimited.' />
	/// <output   name='logfile'        desc='Logging timer running messages to this file.' />
	/// </summary>

	public partial class Get:MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Get a timer task by url.'>" +
				"<ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>" +
				"<input    name='url'            desc='The url to be requested when the interval elapsed.' required='true' />" +
				"<output   name='url'            desc='The url to be requested when the interval elapsed.' />" +
				"<output   name='interval'       desc='The interval, in minutes, at which to request the url.' />" +
				"<output   name='timeout'        desc='The timeout, in seconds, to request the url.' />" +
				"<output   name='sslacceptcert'  desc='The SSL certificate accept mode. Supported values are * (Accepts all certificates), TRUSTED (Accepts certificates trusted by the server machine), [Certificate Filename] and [Certificate Base64 Encoded String].' />" +
				"<output   name='runcount'       desc='The timer will stop automatically if run count. -1 means unlimited.' />" +
				"<output   name='logfile'        desc='Logging timer running messages to this file.' />" +
				"</mirorel:info>";
		}

		public void Exec(MIRORELContext c)
		{
			IEnumerable url = c.GetInput("url");
			if (!TimerHelper.IsNullOrEmpty((string)url))
			{
				object sib = TimerHelper.GetTask((string)url);

				if (sib != null)
				{
					c.SetOutput("url", (sib as TimerTask).GetUrl());
					c.SetOutput("interval", "" + TimerHelper.MillisecondsToMinutes(((TimerTask)sib).GetIntervalMs()));
					c.SetOutput("timeout", "" + ((TimerTask)sib).GetTimeout());
					c.SetOutput("sslacceptcert", ((TimerTask)sib).GetSslAcceptCert());
					c.SetOutput("runcount", "" + (sib as TimerTask).GetRunCount());
					c.SetOutput("logfile", ((TimerTask)sib).GetLogFile());
					c.PushItem("Timer " + (sib as TimerTask).GetUrl()
						, "Timer " + (sib as TimerTask).GetUrl() + " found.");
				}
			}
		}
	}
}
