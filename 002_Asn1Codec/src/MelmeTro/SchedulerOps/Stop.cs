/*
 * Scheduler operation that stops a registered timer task and removes it from the registry. It
 * accepts the task name, or the URL when no name is given.
 */
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web;
using System.Security;
using MelmeTro;
using MelmeTro.ApiOps;
using Asn1Codec;

namespace MelmeTro.SchedulerOps
{
	/// <summary>
	/// <p>Stop a timer task by name or url.</p>
	/// </summary>
	public class Stop : MIRORELOperation
	{
      public string Info()
      {
        const string info = @"<mirorel:info desc='Stop a timer task.'>" +
			TaskService.SchedulerPrefix +
			@"<input  name='name'                   desc='The name of this task.' />" +
			@"<input  name='url'                    desc='The url to be requested when the date time match to the cron expression.' />" +
			@"<output name='result'                 desc='True if stop task successfully. Otherwise, false.' />" +
		@"</mirorel:info>";
		return info ;
      }

      public void Exec(MIRORELContext context) 
      {
        string url =  context.GetInput("url");
        string name =  context.GetInput("name");

        if (StringUtil.HasNoValue(name)) {
          // Unnamed tasks are registered under their URL, so the URL works as the name.
          name = url;
        }
        
        if (StringUtil.HasNoValue(name) == true) {
          throw new LocalizedException("The url or name must be specified.");
        }
        
        bool result = false;
        try {
          // An unknown name is not an error: TaskService.Stop does nothing, and the result is
          // still true.
          TaskService.Stop(name);
          result = true;
        }
        finally {
          // The result output is written even when stopping throws, and it reports false in that
          // case.
          context.SetOutput("result", StringUtil.Convert2String(result));
		  context.PushItem("Stop Task", "Stop request "+name);
        }
      }
   }
}
