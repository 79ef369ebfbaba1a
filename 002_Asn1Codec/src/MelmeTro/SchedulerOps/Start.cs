/*
 * Scheduler operation that creates a timer task and starts it, or reconfigures the task already
 * registered under the same name. Info describes the inputs and their defaults. Exec reads those
 * inputs from the context, passes them through TaskService.Create and TaskService.Start, and
 * always reports a result output.
 */
using System.IO;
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
	/// <p>Start a scheduled task.</p>
	/// </summary>
	public class Start : MIRORELOperation
	{
      public string Info()
      {
        // Because Create treats only values starting with "@" as special, the default "None" leads
        // to the five cron fields being used.
        const string info = @"<mirorel:info desc='Start or update a timer task.'>" +
			TaskService.SchedulerPrefix +
			@"<input   name='name'                           desc='The name of this task.' />" +
			@"<input   name='url'            required='true' desc='The url to be requested when the date time match to the cron expression.' />" +
			@"<input   name='minutes'        default='*'     desc='Minutes of cron expression. Allowed values 0-59. Allowed special characters * / , -. Default *.' />" +
			@"<input   name='hours'          default='*'     desc='Hours of cron expression. Allowed values 0-23. Allowed special characters * / , -. Default *.' />" +
			@"<input   name='daysofmonth'    default='*'     desc='Days of month of the cron expression. Allowed values 1-31. Allowed special characters * / , - ? L W. Default *.' />" +
			@"<input   name='months'         default='*'     desc='Months of the cron expression. Allowed values 1-12 or JAN-DEC. Allowed special characters * / , -. Default *.' />" +
			@"<input   name='daysofweek'     default='*'     desc='Days of week of the cron expression. Allowed values 0-7 or SUN-SAT, 0 and 7 are both equal to SUN. Allowed special characters * / , - ? L #. Default ?.' />" +
			@"<input   name='special'        default='None'  desc='These special cron string to instead of other cron inputs like: minutes, hours, etc. If this input be specified other cron inputs will be ignored. @reboot: run at boot and reboot only, @monthly: run at midnight on the first day of each month, @weekly: run at midnight each Sunday, @daily: run at midnight each day, @hourly: run on the first second of every hour.' values='None,@reboot,@monthly,@weekly,@daily,@hourly,@runnow' />" +
			@"<input   name='runcount'       default='-1'    desc='The task will stop automatically if run count. -1 means unlimited.' />" +
			@"<input   name='logfile'                        desc='Logging task running messages to this file.' />" +
			@"<input   name='approot'                        desc='The app root path to find ops.' />" +
			@"<input   name='appbin'                         desc='The app bin path to find ops.' />" +
			@"<input   name='description'                    desc='The description of this timer task.' />" +
			@"<output  name='result'                         desc='True if start task successfully. Otherwise, false.' />" +
		@"</mirorel:info>";
		return info ;
      }

      public void Exec(MIRORELContext context)
      {
        bool result = false;
        string url =  context.GetInput("url");
        
        if (StringUtil.HasNoValue(url)) {
          throw new LocalizedException("The url must be specified.");
        }
        
        try {
          string name = context.GetInput("name");
          string minutes = context.GetInput("minutes");
          string hours = context.GetInput("hours");
          string daysofmonth = context.GetInput("daysofmonth");
          string months = context.GetInput("months");
          string daysofweek = context.GetInput("daysofweek");
          string special = context.GetInput("special");
          // A missing or unreadable runcount takes the -1 fallback, which means unlimited runs.
          int runcount = StringUtil.ConvertToInt(context.GetInput("runcount"), -1);
          string logfile = context.GetInput("logfile");
          string description = StringUtil.Coalesce(context.GetInput("description"), "");
          
          // Both paths come from the calling engine's settings; the "as string" casts below yield
          // null when a value is not a string.
          object appRootPath = ((OperationContext)(object)context).GetSource().EngineSettings.Path;
          object appBinPath = ((OperationContext)(object)context).GetSource().EngineSettings.Config;
            
          CronTask task = TaskService.Create(name, url,
                                                      minutes, hours, daysofmonth, 
                                                      months, daysofweek, special,
                                                      appRootPath as string, appBinPath as string, runcount,
                                                      logfile, description);
          // Start registers the task before starting it. For a task that is already started, the
          // timer keeps running and only the new settings apply.
          TaskService.Start(task);
          result = true;
          
        }
        finally {
          // The output is written even when Create or Start throws, reporting false while the
          // exception propagates. An empty url is rejected before the try, so no output is set in
          // that case.
          context.SetOutput("result", StringUtil.Convert2String(result));
          context.PushItem("Start Task", "Request "+url+".");
        }
      }
   }
}
