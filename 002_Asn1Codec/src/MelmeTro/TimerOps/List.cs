using System;
using System.Collections;

using MelmeTro;

using MelmeTro.Formatters;
using Asn1Codec;

namespace MelmeTro.TimerOps
{
    /// <summary>
    /// List all timer task.
	/// <ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>
	/// <output   name='url'            desc='The url to be requested when the interval elapsed.' />
	/// <output   name='interval'       desc='The interval, in minutes, at which to request the url.' />
	/// <output   name='timeout'        desc='The timeout, in seconds, to request the url.' />
	/// <output   name='sslacceptcert'  desc='The SSL certificate accept mode. Supported values are * (Accepts all certificates), TRUSTED (Accepts certificates trusted by the server machine), [Certificate Filename] and [Certificate Base64 Encoded String].' />
	/// <output   name='runcount'       desc='The timer will stop automatically if run count. -1 means unlimited.' />
	/// <output   name='logfile'        desc='Logging timer running messages to this file.' />
    /// </summary>
	public partial class List:MIRORELOperation
	{
		public string Info()
		{
			return	"<mirorel:info desc='List all timer task.'>" +
				"<ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>" +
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

			ArrayList taskList = TimerHelper.GetAllTasks();
			
			for(int i = 0; i < taskList.Count; i++)
			{
				object sib = (TimerTask)taskList[i];

				c.SetOutput("url", ((TimerTask)sib).GetUrl());
				c.SetOutput("interval", "" + TimerHelper.MillisecondsToMinutes((sib as TimerTask).GetIntervalMs()));
				c.SetOutput("timeout", "" + (sib as TimerTask).GetTimeout());
				c.SetOutput("sslacceptcert", (sib as TimerTask).GetSslAcceptCert());
				c.SetOutput("runcount", "" + ((TimerTask)sib).GetRunCount());
                c.SetOutput("logfile", (sib as TimerTask).GetLogFile());
				c.PushItem("Task#" + (i + 1) 
					, "Task#" + (i + 1)
					+ " "
					+ (sib as TimerTask).GetUrl());
			}
		}
	}
}
