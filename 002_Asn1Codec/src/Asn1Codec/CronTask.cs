/*
 * Runs one URL on a cron schedule. A one-minute System.Timers.Timer calls ThreadRun, which checks
 * the tick either against a special "@" expression or against the five cron fields. On a match it
 * asks the engine to call the URL and appends a result line to the optional log file. The five
 * fields, log file, cron text, status and the started and run-now flags live in the shared
 * TaskSettings object; name, URL, run count, day fields and special are kept here. Ticks do
 * nothing until Start sets isRunning, and the "@runnow" special skips the timer and runs once on
 * its own thread.
 */
using System;

using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Timers;
using MelmeTro;
using MelmeTro.includes;

namespace Asn1Codec
{
   internal sealed partial class CronTask
   {
      /// <summary>
      /// Falls back to the URL when no name is given, and TaskService uses it as the registry key.
      /// </summary>
      private string taskName;
      private string taskUrl;
      private string daysOfMonth;
      private string daysOfWeek;
      private string special;
      private string appRootPath;
      private string appBinPath;
      /// <summary>
      /// Any negative value means unlimited and is never decremented. A positive count drops by one
      /// per due run, and 0 makes every later tick inactive.
      /// </summary>
      private int runCount;
      private string description;
      
      /// <summary>
      /// Set by Start and cleared by Pause, by an exhausted run count and by schedule errors. Ticks
      /// do nothing while it is false unless RunNow is set.
      /// </summary>
      private bool isRunning;
      /// <summary>
      /// Time of the last due run, returned by GetLastRun; it stays null until the first run.
      /// </summary>
      private FlexDate runTime;
      
      private System.Timers.Timer taskTimer;
      /// <summary>
      /// Assigned only by Start in the run-now case, and waited on by JoinWorker.
      /// </summary>
      private Thread taskThread;
      
      private TaskSettings props;

      //generate a timer task and run it according to specified cron expression.
      //url: the url to be requested when time come
      public CronTask(string name, string url, string appRootPath, string appBinPath, int runCount, string logfile, string description)
      {
         props = new TaskSettings();
         
		 taskName = null;
		 taskUrl = null;
		 props.Minutes = "*";
		 props.Hours = "*";
		 daysOfMonth = "*";
		 props.Months = "*";
         daysOfWeek = "?";
		 special = "";
		 props.CronExpression = "";
		 this.appRootPath = ".";
		 this.appBinPath = ".";
         this.runCount = -1;
         props.LogFile = null;
         props.Status = "";
         this.description = "";
         
         isRunning = false;
         runTime = null;
         taskTimer = null;
         taskThread = null;
         
         props.Engine = null;
         props.Started = false;
         props.RunNow = false;
         
         // The URL is the only required argument; an empty name falls back to it just below.
         if (StringUtil.HasNoValue(url))
             throw new LocalizedException("The Url of this task can not be empty or null.");

         if (StringUtil.HasNoValue(name)) {
           taskName = url;
         }
         else {
           taskName = name;
         }
         
         taskUrl = url;
         this.appRootPath = appRootPath;
         this.appBinPath = appBinPath;
         this.runCount = runCount;
         
         props.LogFile = logfile;
         this.description = description;
         
         // The engine built from the root and bin paths performs the URL call and the exception
         // and debug logging.
         props.Engine = new MIRORELEngine(this.appRootPath, this.appBinPath);
         
         // The timer is created but not started; Start starts it. Because AutoReset is true,
         // Elapsed repeats every minute, so schedule matching happens at minute granularity.
         taskTimer = new System.Timers.Timer();
         taskTimer.Interval = TaskService.MinuteMillis;
         taskTimer.AutoReset = true;
         taskTimer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
      }
      
      public CronTask(string name, string url, string special, string appRootPath, string appBinPath, int runCount, string logfile, string description) 
      :this(name, url, appRootPath, appBinPath, runCount, logfile, description)
      {
        // A value without a leading "@" is split into the five fields by ParseCron, just like a
        // full expression.
        ParseCron(special);
      }

      //minutes, etc: the cron expression
      public CronTask(string name, string url, string minutes, string hours, string daysOfMonth, string months, string daysOfWeek, string appRootPath, string appBinPath, int runCount, string logfile, string description)
      :this(name, url, appRootPath, appBinPath, runCount, logfile, description)
      {
        // The fields are joined into one space-separated string, so ParseCron applies the same
        // five-field check and assignment as for a single expression.
        ParseCron(minutes + " " + hours + " " + daysOfMonth + " " + months + " " + daysOfWeek);
      }
      
      public void Start()
      {
        if (taskTimer == null)
            return;
        
        // A run-now task runs ThreadRun once on a dedicated thread and never starts the timer or
        // sets isRunning.
        if (props.RunNow) {
			taskThread = new Thread(new ThreadStart(this.ThreadRun));
			taskThread.Start();
			return;
		}
        
        lock(this)
        {
            isRunning = true;
            // A second Start on a started task only sets isRunning again, so re-registering
            // through TaskService.Start does not restart the timer.
            if (props.Started)
                return;
            
            taskTimer.Start();
            props.Status = TaskService.StartedStatus;
        }
        props.Started = true;
      }

      public void Pause()
      {
          if (taskTimer == null)
              return;
          
          lock(this) {
              isRunning = false;
              taskTimer.Stop();
              props.Started = false;
              props.Status = TaskService.StoppedStatus;
          }
      }
      
      public void Shutdown() {
		// After Shutdown the timer is disposed and null, so Start, Pause and Shutdown all return
		// at once and the task cannot run again.
		if (taskTimer == null)
			return;
		
		lock (this) {
			Pause();
			taskTimer.Dispose();
			taskTimer = null;
		}
	  }
      
      public void OnTimerElapsed(object sender, ElapsedEventArgs ea) {
        // Runs on the timer's callback thread once a minute.
        ThreadRun();
      }
      
      private void ThreadRun()
      {
		// && binds tighter than ||, so this is RunNow || (runCount != 0 && isRunning). A run-now
		// task is always active; any other task must be started and have runs left.
		bool active = props.RunNow || runCount != 0 && isRunning;
		if (!active) {
			isRunning = false;
			// When runs are exhausted, a last status of Success or Scheduled becomes Done, while
			// Error and Stopped are kept.
			if ((props.Status == TaskService.SuccessStatus) || (props.Status == TaskService.ScheduledStatus)) {
				props.Status = TaskService.DoneStatus;
			}
		}
		else if (props.Status != TaskService.RunningStatus) {
			// This branch is reached only when the status is not Running, so a tick arriving while
			// a call is still in progress is skipped.
			FlexDate now = FlexDate.Empty();
			if (infoModal_rst.GetPathPart(props.Status, 459, 508) != TaskService.ErrorStatus) {
				props.Status = TaskService.ScheduledStatus;
			}
			
			try {
				if (props.RunNow) {
					runTime = now;
					props.Status = TaskService.RunningStatus;
				}
				else {
					bool due = (!StringUtil.HasNoValue(special) && special != "@runnow")
						? CronScheduler.MatchesCronAt(now.ToDateTime(), special)
						: CronScheduler.MatchesFieldsAt(now.ToDateTime(), props.Minutes, props.Hours, daysOfMonth, props.Months, daysOfWeek);
					if (due) {
						// Example: with runCount 2, the first two due ticks leave it at 1 and then
						// 0. The next tick fails the active check and sets the status to Done.
						if (runCount > 0) {
							runCount--;
						}
						runTime = now;
						props.Status = TaskService.RunningStatus;
					}
					else {
						// Not due: the method returns without logging or touching the run time.
						return;
					}
				}
			}
			catch (Exception e) {
				// A failure while evaluating the schedule is logged to the file and to the engine,
				// and logging errors are swallowed. The task then stops itself: isRunning is
				// cleared, the status becomes Error and the description is overwritten.
				try {
					if (!StringUtil.HasNoValue(props.LogFile)) {
						TimerHelper.AppendToFile(Convert.ToString(now) + "  " + taskUrl + "\t\t" + e.Message, props.LogFile);
					}
					props.Engine.LogException(e.Message, e);
				}
				catch (Exception) {
				}
				
				isRunning = false;
				props.Status = TaskService.ErrorStatus;
				description = "Task Error: " + e.Message;
				return;
			}
			
			string item = "";
			try {
				// A failing call does not stop the task. The status becomes Error but isRunning
				// stays set, so the next due tick calls the URL again.
				try {
					props.Engine.LogMessage(taskUrl, "debug", "Executing scheduled task: " + taskUrl);
					props.Engine.Call(taskUrl);
					item = Convert.ToString(now) + "  " + taskUrl + "\t\tSuccess";
					props.Status = TaskService.SuccessStatus;
				}
				catch (Exception e) {
					item = Convert.ToString(now) + "  " + taskUrl + "\t\t" + e.Message;
					props.Status = TaskService.ErrorStatus;
					// The description is only replaced when it is null or empty, unlike the
					// schedule-error path, which always overwrites it.
					if (!(description != null && description.Length != 0)) {
						description = "Task Error: " + e.Message;
					}
				}
			}
			finally {
				try {
					if (!StringUtil.HasNoValue(props.LogFile)) {
						// The column header is written only when the log file does not exist yet,
						// so it becomes the first line of a new log; write failures are swallowed.
						if (!StringUtil.FileExists(props.LogFile)) {
							TimerHelper.AppendToFile("\t\tData time\t\t\t\tUrl\t\t\t\tHttpMethod\t\tHttpStatus", props.LogFile);
						}
						TimerHelper.AppendToFile(item, props.LogFile);
					}
				}
				catch (Exception) {
				}
			}
		}
		// Clearing RunNow after the one-off run lets SetLogFile and SetRunCount take effect again.
		props.RunNow = false;
      }

      public void JoinWorker()
      {
        try {
          // Any exception, including the one raised when Start created no worker thread, is
          // rethrown as MIRORELException.
          taskThread.Join();
        }
        catch (Exception e) {
          throw new MIRORELException("MIRORELTimerTask", StringUtil.GetErrorMessage(e));
        }
      }

      public string GetTaskName()
      {
        return taskName;
      }

      public string GetUrl()
      {
        return taskUrl;
      }

      public void SetUrl(string url)
      {
        taskUrl = url;
      }

      public string GetLogFile()
      {
        return props.LogFile;
      }

      public void SetLogFile(string logfile)
      {
        // Ignored while RunNow is set, so a pending one-off run keeps its log file.
        if (!props.RunNow) {
          props.LogFile = logfile;
        }
      }

      public int GetRunCount()
      {
        return runCount;
      }

      public void SetRunCount(int count)
      {
        if (!props.RunNow) {
          // Ignored while RunNow is set.
          runCount = count;
        }
      }

      public string GetCronExpression()
      {
        return props.CronExpression;
      }

      public string GetMinutes()
      {
        return props.Minutes;
      }

      public void SetMinutes(string minutes)
      {
        // The field setters change what the next tick matches but leave CronExpression unchanged,
        // and a non-empty special still takes precedence over them.
        props.Minutes = minutes;
      }

      public string GetHours()
      {
        return props.Hours;
      }

      public void SetHours(string hours)
      {
        props.Hours = hours;
      }

      public string GetDaysOfMonth()
      {
        return daysOfMonth;
      }

      public void SetDaysOfMonth(string days)
      {
        daysOfMonth = days;
      }

      public string GetMonths()
      {
        return props.Months;
      }

      public void SetMonths(string months)
      {
        props.Months = months;
      }

      public string GetDaysOfWeek()
      {
        return daysOfWeek;
      }

      public void SetDaysOfWeek(string days)
      {
        daysOfWeek = days;
      }

      public string GetSpecialCron()
      {
        return special;
      }
      
      //minutes, etc: the cron expression to be setted
      public void ParseCron(string cronExpress)
      {
        if (StringUtil.HasNoValue(cronExpress))
            throw new LocalizedException("The cron expression must be specified.");
        
        // An "@" value is stored without validation and the five fields keep their previous
        // values; only "@runnow" also sets RunNow.
        if (cronExpress.StartsWith("@")) {
              this.special = cronExpress;
              if (cronExpress == "@runnow") {
                props.RunNow = true;
              }
            }
            else {
            // At least five fields are required, and any beyond the fifth are ignored. Example: "0
            // 12 * * ?" gives Minutes "0", Hours "12", DaysOfMonth "*", Months "*", DaysOfWeek
            // "?", and clears special so the fields are matched again.
            string[] arr = CronHelper.SplitValues(cronExpress, true, " ");
            
            if (arr.Length < 5)
              throw new LocalizedException("The cron expression missed some required fields, please check and try it again.");
              
              props.Minutes = arr[0];
              props.Hours = arr[1];
              daysOfMonth = arr[2];
              props.Months = arr[3];
              daysOfWeek = arr[4];
              special = "";
           }
        
        // The stored text is replaced unless RunNow is set and an expression is already recorded.
        // Parsing "@runnow" onto an existing task therefore keeps its previous text for
        // GetCronExpression.
        if (StringUtil.HasNoValue(props.CronExpression) || !props.RunNow) {
          props.CronExpression = cronExpress;
        }
      }

      public bool CheckRunning()
      {
        return isRunning;
      }

      public FlexDate GetLastRun()
      {
        return runTime;
      }

      public FlexDate ComputeNextRun()
      {
        FlexDate result;
        
        // Only a started task that is not run-now has a next run; otherwise the result is null.
        if (!(isRunning && !props.RunNow)) {
            result = null;
        }
        else {
            try {
                DateTime next = (!StringUtil.HasNoValue(special) && special != "@runnow")
                    ? CronScheduler.NextRunFromNow(special)
                    : CronScheduler.NextRunFromFields(props.Minutes, props.Hours, daysOfMonth, props.Months, daysOfWeek);
                FlexDate date = new FlexDate(next);
                // A computed time equal to 1970-01-01 00:00:00 is reported as null, meaning no
                // next run.
                result = date.CompareTo(new FlexDate(1970, 1, 1, 0, 0, 0)) == 0 ? null : date;
            }
            catch (Exception e) {
                // A schedule that cannot be evaluated stops the task, the same way a failed match
                // does in ThreadRun.
                isRunning = false;
                props.Status = TaskService.ErrorStatus;
                description = "Task Error: " + e.Message;
                result = null;
            }
        }
        return result;
      }
      
      public string GetStatus()
      {
        return props.Status;
      }

      public string GetDescription()
      {
        return description;
      }

      public void SetDescription(string description)
      {
        this.description = description;
      }
   }
}
