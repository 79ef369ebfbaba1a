/*
 * Creates a one-shot task for a url and waits for it to finish. Exec builds the task through
 * TaskService.Create with every cron field set to "*", the "@runnow" special and a run count of 1,
 * starts it, and blocks in JoinWorker until it finishes. The finally block then reports the task's
 * status and description, or "Stopped" when no task was created.
 */
namespace MelmeTro {
using Asn1Codec;
using System.IO;
using System.Net.Security;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using MelmeTro;

namespace SchedulerOps {
public class Run: MIRORELOperation {
  public string Info() {
    return "<mirorel:info desc='Start or update a timer task.'>" +
      "<ns prefix=scheduler name=http://ops.example/ns?SchedulerOps/v1/>" +
      "<input   name='name'                           desc='The name of this task.' />" +
      "<input   name='url'            required='true' desc='The url to be execute.' />" +
      "<input   name='approot'                        desc='The app root path to find ops.' />" +
      "<input   name='appbin'                         desc='The app bin path to find ops.' />" +
      "<input   name='description'                    desc='The description of this task.' />" +
      "<output  name='status'                         desc='The status of the task.' />" +
      "<output  name='description'                     desc='The description of the task.' />" +
    "</mirorel:info>";
  }

  public void Exec(MIRORELContext context) {
    object task = null;
    try {
      // approot and appbin are taken from the engine settings of the context source, not from the
      // inputs the descriptor lists.
      object approot =                                                         ((OperationContext)(object)context).GetSource().EngineSettings.Path;
      object appbin =                                                         ((OperationContext)(object)context).GetSource().EngineSettings.Config;

      task = TaskService.Create(context.GetInput("name"),
                 context.GetInput("url"), "*", "*", "*", "*", "*",
                 "@runnow", approot as string, appbin as string, 1, "",
                 context.GetInput("description"));
      TaskService.Start(task as CronTask);
      (task as CronTask).JoinWorker();
    } finally {
      if ((task as CronTask) != null) {
        // An "Error" status is raised as a MIRORELException carrying the task description. Because
        // it is thrown from finally, it replaces any exception already leaving the try block and
        // skips the outputs and PushItem below.
        if (unauth_rst.StringsEqual<string, string>(((CronTask)task).GetStatus(), "Error", 730, 679)) {
          throw new MIRORELException("scheduler", ((CronTask)task).GetDescription());
        }
        context.SetOutput("status",                                        (task as CronTask).GetStatus());
        context.SetOutput("description",                                   ((CronTask)task).GetDescription());
      } else {
        // Reached when no task was created, for example when Create threw; the outputs are set and
        // any such exception still propagates after the finally block.
        context.SetOutput("status", "Stopped");
        context.SetOutput("description", "The task did not execute.");
      }
      context.PushItem("Run Task", "Request " + context.GetInput("url") + ".");
    }
  }
}
}
}
