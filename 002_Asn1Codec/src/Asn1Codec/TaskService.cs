/*
 * Keeps a process-wide registry of CronTask objects keyed by task name, and serves as the entry
 * point for the scheduler operations. Create reconfigures the task already registered under that
 * name or builds a new one, but only Start puts a task into the registry and starts it. Stop
 * removes a task and shuts it down, while Find and ListTasks only read the registry. An unnamed
 * task is keyed by its URL, so the URL can later locate it.
 */
using System;
using System.Data.SqlClient;

namespace Asn1Codec
{
   internal sealed class TaskService
   {
      /// <summary>
      /// Namespace prefix embedded in every scheduler operation's Info descriptor.
      /// </summary>
      public const string SchedulerPrefix = "<ns prefix=scheduler name=http://www.melmetro.com/ns?SchedulerOps/v1/>";
      public const string DoneStatus = "Done";
      public const string ScheduledStatus = "Scheduled";
      public const string StoppedStatus = "Stopped";
      public const string ErrorStatus = "Error";
      public const string SuccessStatus = "Success";
      public const string StartedStatus = "Started";
      public const string RunningStatus = "Running...";
      /// <summary>
      /// Tick interval of every task: one minute in milliseconds.
      /// </summary>
      public const int MinuteMillis = 60000;

      /// <summary>
      /// Shared by all callers; Put and RemoveAndReturn run under a lock on this object.
      /// </summary>
      private static ObjectHashtable Timers = new ObjectHashtable();

      public static CronTask Create(string name, string url, string minutes, string hours, string daysofmonth, string months, string daysofweek, string special, string appRootPath, string appBinPath, int runcount, string logfile, string description)
      {
		CronTask task = null;
		if (StringUtil.HasNoValue(name)){
			name = url;
		}
        
        if (Timers.ContainsKey(name)) {
		   task = (CronTask)Timers.Get(name);
			// Only a special starting with "@" is parsed; any other value, such as the descriptor
			// default "None", makes the five fields be parsed instead.
			if (!StringUtil.HasNoValue(special) && special.StartsWith("@")) {
				task.ParseCron(special);
			}  
			else {
			  task.ParseCron(minutes + " " + hours + " " + daysofmonth + " " + months + " " + daysofweek);
			}
			// These setters run after parsing, so on a task with RunNow set, SetRunCount and
			// SetLogFile keep the old values.
			task.SetRunCount(runcount);
			task.SetLogFile(logfile);
			task.SetDescription(description);
			task.SetUrl(url);
        }
        else {
			if (!StringUtil.HasNoValue(special) && special.StartsWith("@")) {
			  task = new CronTask(name, url, special, appRootPath, appBinPath, runcount, logfile, description);
			}
			else {
			  task = new CronTask(name, url, minutes, hours, daysofmonth, months, daysofweek, appRootPath, appBinPath, runcount, logfile, description);
			}
        }
        return task;
      }
	 
      public static void Start(CronTask task) {
		lock (Timers) {
			Timers.Put(task.GetTaskName(), task);
		}
        task.Start();
      }
      
      public static void Stop(string name) {
			// An unknown name does nothing and raises no error.
			if (Timers.ContainsKey(name)) {
				CronTask timer = (CronTask)Timers.Get(name);
				lock (Timers) {
					Timers.RemoveAndReturn(name);
				}
				timer.Shutdown();
			}
      }
      
      public static CronTask Find(string name)
      {
		   CronTask task = null;
            
          if (Timers.ContainsKey(name)) {
              task = (CronTask)Timers.Get(name);
          }
            
          return task;
      }
      
      public static ObjectStack2 ListTasks()
      {
		    ArrayListEnumerator keys = Timers.GetKeyList();
            
            ObjectStack2 list = new ObjectStack2();
            while (keys.HasNext()) {
              string k = (string)keys.Next();
              list.Add(Timers.Get(k));
            }
            
            return list;
      }
   }

}
