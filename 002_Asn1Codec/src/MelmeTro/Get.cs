/*
 * Looks up one scheduled task and copies its settings, timing and state to the operation's
 * outputs. Info returns the descriptor of inputs and outputs. Exec picks a lookup key from name,
 * falling back to url, and calls TaskService.Find. On a hit, it writes each field with SetOutput
 * and records a summary item through PushItem.
 */
namespace MelmeTro {
using Asn1Codec;
using System.Net.Security;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using MelmeTro;

namespace SchedulerOps {
public partial class Get: MIRORELOperation {
  /// <summary>
  /// The descriptor is a fixed string, and its output names are the keys Exec writes, so renaming
  /// one side requires the same change on the other.
  /// </summary>
  public string Info() {
    return "<mirorel:info desc='Get a timer task by name or url.'>" +
      "<ns prefix=scheduler name=http://ops.example/ns?SchedulerOps/v1/>" +
      "<input  name='name'          desc='The name of this task.' />" +
      "<input  name='url'           desc='The url to be requested when the date time match to the cron expression.' />" +
      "<output name='name'          desc='The name of this task.' />" +
      "<output name='url'           desc='The url to be requested when the date time match to the cron expression.' />" +
      "<output name='cron'          desc='The cron expression of this task.' />" +
      "<output name='minutes'       desc='Minutes of cron expression. Allowed values 0-59. Allowed special characters * / , -. Default *.' />" +
      "<output name='hours'         desc='Hours of cron expression. Allowed values 0-23. Allowed special characters * / , -. Default *.' />" +
      "<output name='daysofmonth'   desc='Days of month of the cron expression. Allowed values 1-31. Allowed special characters * / , - ? L W. Default *.' />" +
      "<output name='months'        desc='Months of the cron expression. Allowed values 1-12 or JAN-DEC. Allowed special characters * / , -. Default *.' />" +
      "<output name='daysofweek'    desc='Days of week of the cron expression. Allowed values 0-7 or SUN-SAT, 0 and 7 are both equal to SUN. Allowed special characters * / , - ? L #. Default ?.' />" +
      "<output name='special'       desc='These special cron string to instead of other cron inputs like: minutes, hours, etc. If this input be specified other cron inputs will be ignored. @reboot: run at boot and reboot only, @monthly: run at midnight on the first day of each month, @weekly: run at midnight each Sunday, @daily: run at midnight each day, @hourly: run on the first second of every hour.' values='None,@reboot,@monthly,@weekly,@daily,@hourly,@runnow' />" +
      "<output name='activate'      desc='True if activate this task otherwise false.' />" +
      "<output name='runcount'      desc='The task will stop automatically if run count. -1 means unlimited.' />" +
      "<output name='logfile'       desc='Logging task running messages to this file.' />" +
      "<output name='lastrun'       desc='The last run time of this task.' />" +
      "<output name='nextrun'       desc='The next run time of this task.' />" +
      "<output name='status'        desc='The status of this task.' />" +
      "<output name='description'   desc='The description of this timer task.' />" +
    "</mirorel:info>";
  }
    public void Exec(MIRORELContext context) {
        object url = context.GetInput("url");
        object name = context.GetInput("name");
        // When StringUtil.aR reports true for name, url becomes the lookup key, so a task can be
        // found by either value.
        if (StringUtil.aR(name as string)) name = url as string;
        // After the fallback, the exception is thrown only when aR reports true for the key, which
        // in the fallback case means for both name and url.
        if (!StringUtil.aR(name as string)) {
            object t = TaskService.Find((string)name);
            // An unknown key produces no outputs and no error.
            if (t != null) {
                context.SetOutput("name", (t as CronTask).GetTaskName());
                context.SetOutput("url", ((CronTask)t).GetUrl());
                context.SetOutput("cron", ((CronTask)t).GetCronExpression());
                // activate reports CheckRunning through StringUtil.BoolToString.
                context.SetOutput("activate", StringUtil.BoolToString((t as CronTask).CheckRunning()));
                context.SetOutput("minutes", ((CronTask)t).GetMinutes());
                context.SetOutput("hours", (t as CronTask).GetHours());
                context.SetOutput("daysofmonth", (t as CronTask).GetDaysOfMonth());
                context.SetOutput("months", (t as CronTask).GetMonths());
                context.SetOutput("daysofweek", ((CronTask)t).GetDaysOfWeek());
                context.SetOutput("special", (t as CronTask).GetSpecialCron());
                // runcount is built by ColumnVisitor.ConcatToString from an empty string and the
                // count; the descriptor gives -1 as unlimited.
                context.SetOutput("runcount", ColumnVisitor.ConcatToString<object, object>("", ((CronTask)t).GetRunCount(), 995, 943));
                context.SetOutput("logfile", (t as CronTask).GetLogFile());
                // A null lastrun or nextrun is written as an empty string instead of being
                // formatted.
                context.SetOutput("lastrun", ((CronTask)t).GetLastRun() != null ? ValueHelper2.ConvertToString<object>((t as CronTask).GetLastRun(), '˲', 721) : "");
                // ComputeNextRun is invoked twice here, once for the null test and once to format
                // the value.
                context.SetOutput("nextrun", (t as CronTask).ComputeNextRun() != null ? ValueHelper2.ConvertToString<object>(((CronTask)t).ComputeNextRun(), 'Ȑ', 563) : "");
                context.SetOutput("status", ((CronTask)t).GetStatus());
                context.SetOutput("description", ((CronTask)t).GetDescription());

                // The summary item uses the task name in its title and the url in its message.
                context.PushItem("Get Task " + ((CronTask)t).GetTaskName(), "Task " + ((CronTask)t).GetUrl() + " found.");
            }
        } else {
            throw new LocalizedException("The url or name must be specified.");
        }
    }
}
}
}
