namespace Asn1Codec
{
   internal sealed partial class CronTask
   {
      /// <summary>The task's cron fields, state and the engine its url runs on.</summary>
      internal sealed class TaskSettings
      {
         internal string Minutes;
         internal string Hours;
         internal string Months;
         internal string CronExpression;
         internal string LogFile;
         internal string Status;
         internal MelmeTro.MIRORELEngine Engine;
         internal bool Started;
         internal bool RunNow;
      }
   }
}
