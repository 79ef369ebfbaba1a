/*
 * Writes one block of outputs for each scheduled task. Exec takes the collection from
 * TaskService.ListTasks, walks it by index with GetCount and ReadAt, and casts each entry to
 * CronTask. It then sets the same general fields Get reports, without the split cron fields and
 * special, and pushes a numbered summary item.
 */
namespace MelmeTro {
using Asn1Codec;
using System.Net.Security;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using MelmeTro;

namespace SchedulerOps {
public partial class ListTasks: MIRORELOperation {
  public string Info() {
    return "<mirorel:info desc='List all timer tasks.'>" +
      "<ns prefix=scheduler name=http://ops.example/ns?SchedulerOps/v1/>" +
      "<output name='name'          desc='The name of this task.' />" +
      "<output name='url'           desc='The url to be requested when the date time match to the cron expression.' />" +
      "<output name='cron'          desc='The cron expression of this task.' />" +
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
    object al = TaskService.ListTasks();

    // GetCount is read again on each pass, and an empty collection writes nothing.
    for (int i = 0; i < (al as ObjectStack2).GetCount(); ++i) {
      // The cast throws InvalidCastException if an entry is not a CronTask.
      object t = (CronTask)(al as ObjectStack2).ReadAt(i);

      context.SetOutput("name", (t as CronTask).GetTaskName());
      context.SetOutput("url", ((CronTask)t).GetUrl());
      context.SetOutput("cron", (t as CronTask).GetCronExpression());
      context.SetOutput("activate", StringUtil.BoolToString((t as CronTask).CheckRunning()));
      context.SetOutput("runcount", ColumnVisitor.ConcatToString<object, object>("", ((CronTask)t).GetRunCount(), 989, 913));
      context.SetOutput("logfile", ((CronTask)t).GetLogFile());
      // Null lastrun and nextrun values become empty strings, and ComputeNextRun is invoked twice
      // per task.
      context.SetOutput("lastrun", ((CronTask)t).GetLastRun() != null ? ValueHelper2.ConvertToString<object>((t as CronTask).GetLastRun(), 'Ɍ', 623) : "");
      context.SetOutput("nextrun", ((CronTask)t).ComputeNextRun() != null ? ValueHelper2.ConvertToString<object>(((CronTask)t).ComputeNextRun(), 'ˀ', 739) : "");
      context.SetOutput("status", (t as CronTask).GetStatus());
      context.SetOutput("description", (t as CronTask).GetDescription());

      // Items are numbered from 1, so the first task's title is "Task#1 " followed by its name.
      context.PushItem("Task#" + (i + 1) + " " + ((CronTask)t).GetTaskName(), "Task#" + (i + 1) + " " + ((CronTask)t).GetUrl());
    }
  }
  /// <summary>
  /// LayoutKind.Auto lets the runtime choose field order and packing, so this struct cannot be
  /// passed to native code that expects a fixed layout.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
  struct TaskRecord {
    internal string name;
    internal string url;
    internal byte[] payload;
  }
}
}
}
