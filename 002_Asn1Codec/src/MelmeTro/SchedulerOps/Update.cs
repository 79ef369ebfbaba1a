/*
 * Scheduler operation that changes the settings of an already registered task in place, without
 * restarting it. The task is looked up by name, or by URL when no name is given, and each input is
 * applied only when it has a value. An unknown task raises an exception and leaves the result
 * false.
 */
using System;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web;
using System.Security;
using MelmeTro;
using MelmeTro.ApiOps;
using MelmeTro.includes;
using Asn1Codec;

namespace MelmeTro.SchedulerOps
{
	/// <summary>
	/// <p>Update a scheduled task.</p>
	/// </summary>
	public class Update : MIRORELOperation
	{
      public string Info()
      {
        const string info = @"<mirorel:info  desc='Update the task.'>" +
			TaskService.SchedulerPrefix +
			@"<input   name='name'                desc='The name of the task.' />" +
			@"<input   name='url'                 desc='The url to be requested when the date time match to the cron expression.' />" +
			@"<input   name='special'             desc='These special cron string to instead of other cron inputs like: minutes, hours, etc. If this input be specified other cron inputs will be ignored. @reboot: run at boot and reboot only, @monthly: run at midnight on the first day of each month, @weekly: run at midnight each Sunday, @daily: run at midnight each day, @hourly: run on the first second of every hour.' values='None,@reboot,@monthly,@weekly,@daily,@hourly,@runnow' />" +
			@"<input   name='minutes'             desc='Minutes of cron expression.' />" +
			@"<input   name='hours'               desc='Hours of cron expression.' />" +
			@"<input   name='daysofmonth'         desc='Days of month of the cron expression.' />" +
			@"<input   name='months'              desc='Months of the cron expression.' />" +
			@"<input   name='daysofweek'          desc='Days of week of the cron expression.' />" +
			@"<input   name='runcount'            desc='The task will stop automatically if run count. -1 means unlimited.' />" +
			@"<input   name='logfile'             desc='Logging task running messages to this file.' />" +
			@"<input   name='description'         desc='The description of this timer task.' />" +
			@"<output  name='result'              desc='True if start task successfully. Otherwise, false.' />" +
		@"</mirorel:info>";
		return info ;
      }

      public void Exec(MIRORELContext context)
      {
        bool result = false;
        string name = null;
        try {
          name = context.GetInput("name");
          if (StringUtil.HasNoValue(name)) {
            // The URL fallback matches how unnamed tasks are keyed in the registry.
            name = context.GetInput("url");
          }
          
          CronTask task = TaskService.Find(name);
          if (task != null) {
            // When the name was empty, the url already served as the lookup key, so setting it
            // here only repeats the current URL.
            string url = context.GetInput("url");
            if (!StringUtil.HasNoValue(url)) {
                task.SetUrl(url);
            }
            
            string special = context.GetInput("special");
            // Only "@" values are parsed here, and ParseCron stores them as special, which then
            // overrides the field updates below.
            if (!StringUtil.HasNoValue(special) && special.StartsWith("@") && (infoModal_rst.GetPathPart(special, 922, 941) != "@runnow")) {
              task.ParseCron(special);
            }
            
            string minutes = context.GetInput("minutes");
            if (!StringUtil.HasNoValue(minutes)) {
              // The field updates run after the special. Because a non-empty special wins in
              // matching, they only affect tasks without one, and none of them update
              // CronExpression.
              task.SetMinutes(minutes);
            }
            
            string hours = context.GetInput("hours");
            if (!StringUtil.HasNoValue(hours)) {
              task.SetHours(hours);
            }
            
            string daysofmonth = context.GetInput("daysofmonth");
            if (!StringUtil.HasNoValue(daysofmonth)) {
              task.SetDaysOfMonth(daysofmonth);
            }
            
            string months = context.GetInput("months");
            if (!StringUtil.HasNoValue(months)) {
              task.SetMonths(months);
            }

            string daysofweek = context.GetInput("daysofweek");
            if (!StringUtil.HasNoValue(daysofweek)) {
              task.SetDaysOfWeek(daysofweek);
            }
            
            string runcount = context.GetInput("runcount");
            if (!StringUtil.HasNoValue(runcount)) {
              // A runcount that ConvertToInt cannot read gets the -1 fallback (unlimited); the
              // setter ignores it while RunNow is set.
              task.SetRunCount(StringUtil.ConvertToInt(runcount, -1));
            }
            
            string logfile = context.GetInput("logfile");
            if (!StringUtil.HasNoValue(logfile)) {
              task.SetLogFile(logfile);
            }
            string description = context.GetInput("description");
            if (!StringUtil.HasNoValue(description)) {
              task.SetDescription(description);
            }
            result = true;
          }
          else {
            // Reached whenever no task matches, even when a name was given, so the result output
            // stays false.
            throw new LocalizedException("The url or name must be specified.");
          }
          
        }
        finally {
          context.SetOutput("result", StringUtil.Convert2String(result));
          // Records the name or URL used for the lookup; this is null if reading the input threw.
          context.PushItem("Update Task", name);
        }
      }
   }
}
