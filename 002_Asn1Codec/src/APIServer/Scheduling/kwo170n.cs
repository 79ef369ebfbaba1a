using kwo170n;
using System;
using System.Collections;
namespace APIServer.Scheduling {
	
	/// <summary>
	/// Works out the fire times of cron expressions and tells if a time matches an expression.
	/// Parsed expressions are cached by their text.
	/// </summary>
	public class CronScheduler {
	private static nk expressionCache=new nk();
	private static bool firstRun=true;
		/// <summary>
		/// builds a trigger based on the supplied expression
		/// </summary>
		/// <param name="expression">Cron expression</param>
		/// <returns>cached or new trigger</returns>
		private static ndB GetTrigger(string expression) {
			if(CronText.IsEmpty(expression)) {
				throw new System.Exception("The cron expression must be specified.");
			}
			ndB trigger;
			// The cache is static and keyed by the text as given, so expressions differing only in
			// spacing get separate entries.
			if(OrdinalKeyList.b<object,System.Collections.Hashtable>(expressionCache,expression,93,'Y')) {
				trigger=(ndB)(expressionCache.K(expression));
			}else {
				trigger=new ndB(expression);
				expressionCache.R(expression,trigger);
			}
			return trigger;
		}
		/// <summary>
		/// builds a trigger based on the supplied fields
		/// </summary>
		private static ndB GetTrigger(string minutes,string hours,string daysOfMonth,string months,string daysOfWeek) {
			if(CronText.IsEmpty(minutes)||CronText.IsEmpty(hours)||CronText.IsEmpty(daysOfMonth)||CronText.IsEmpty(months)||CronText.IsEmpty(daysOfWeek)) {
				throw new System.Exception("The minutes, hours, daysOfMonth, months and daysOfWeek fields must be specified.");
			}
			minutes=minutes.Trim();
			hours=hours.Trim();
			daysOfMonth=daysOfMonth.Trim();
			months=months.Trim();
			daysOfWeek=daysOfWeek.Trim();
			string key=EkR.f(new string[] {minutes," ",hours," ",daysOfMonth," ",months," ",daysOfWeek},'\u030E',808);
			ndB trigger;
			if(OrdinalKeyList.b<object,System.Collections.Hashtable>(expressionCache,key,679,'ʣ')) {
				trigger=(ndB)(expressionCache.K(key));
			}else {
				trigger=new ndB(minutes,hours,daysOfMonth,months,daysOfWeek);
				expressionCache.R(key,trigger);
			}
			return trigger;
		}
		/// <summary>
		/// determines if the testDate value matches the trigger
		/// </summary>
		private static bool IsSatisfiedBy(CronCalendar testDate,ndB trigger) {
			if(trigger.v()) {
				// firstRun is static and shared by every trigger, so among triggers whose v() is
				// true only the first such call in the process returns true.
				if(firstRun) {
					firstRun=false;
					return true;
				}
				return false;
			}
			// Stepping back one minute cancels the minute GetTimeAfter adds, so the search starts
			// at the test minute itself. Example: 10:15:30 becomes 10:14:30, the search starts at
			// 10:15:00, and a match there is not later than 10:15:30, so the time matches.
			testDate.AddMinutes(-1);
			CronCalendar next=GetTimeAfter(testDate,trigger);
			// testDate is changed in place, so it must be restored before the comparison.
			testDate.AddMinutes(1);
			return next!=null&&testDate.CompareTo(next)!=-1;
		}
		/// <summary>
		/// Returns the next possible time given the state of the month. 
		/// </summary>
		/// <remarks>
		/// Loops through each month starting with the current month until a month of the trigger is found,
		/// then moves the test date forward by the months passed.
		/// </remarks>
		private static CronCalendar NextMonth(CronCalendar testDate,ndB trigger,bool resetTime) {
			int[] months=(int[])trigger.J();
			int month=testDate.GetMonth();
			int monthsToAdd=0;
			// months is indexed 1 to 12 and needs a nonzero entry, or this loop never ends.
			// Wrapping 12 to 1 lets AddMonths carry the year. Example: from November with only
			// February set, monthsToAdd is 3.
			while(months[month]==0) {
				if(month==12) {
					month=1;
				}else {
					month++;
				}
				monthsToAdd++;
			}
			if(monthsToAdd!=0&&resetTime) {
				// Moving to the 1st before AddMonths keeps it from clamping the day. Without this,
				// January 31 plus one month would land on February 28 or 29. The time is cleared
				// too, so the new month is searched from its start.
				testDate.AddDays(-testDate.GetDay()+1);
				testDate.AddHours(-testDate.GetHour());
				testDate.AddMinutes(-testDate.GetMinute());
			}
			testDate.AddMonths(monthsToAdd);
			return testDate;
		}
		/// <summary>
		/// Returns the next possible time given the state of the day of the month and the day of the week.
		/// Each rule is tried day by day; the earlier of the two times found is returned.
		/// </summary>
		private static CronCalendar NextDay(CronCalendar testDate,ndB trigger,bool resetTime) {
			int[] daysOfMonth=(int[])trigger.S();
			int[] daysOfWeek=(int[])trigger.u();
			CronCalendar byDayOfMonth=null;
			CronCalendar byDayOfWeek=null;
			// This search runs only when the last entry is 0. The two entries before it hold the
			// last-day value plus one and the nearest-weekday target, and 0 turns either rule off.
			if(daysOfMonth[daysOfMonth.Length-1]==0) {
				byDayOfMonth=new CronCalendar(testDate.ToDateTime());
				int lastDayOffset=daysOfMonth[daysOfMonth.Length-2]-1;
				int nearestWeekday=daysOfMonth[daysOfMonth.Length-3];
				// Some day in an allowed month must meet the rule, or this loop never ends.
				while(true) {
					int daysInMonth=byDayOfMonth.GetDaysInMonth();
					int day=byDayOfMonth.GetDay();
					int dayOfWeek=byDayOfMonth.GetDayOfWeek();
					bool found;
					if(lastDayOffset>-1&&nearestWeekday>0) {
						// This matches a Monday to Friday in the last three days that is a Friday
						// or the last day itself. Example: a 30-day month ending on Sunday matches
						// Friday the 28th.
						found=daysInMonth-day<=2&&dayOfWeek>=1&&dayOfWeek<=5&&(dayOfWeek==5||daysInMonth==day);
					}else if(lastDayOffset>-1) {
						// With lastDayOffset 1 this is the last day, and with 2 it is the day
						// before. Example: in a 31-day month, offset 2 gives the 30th.
						found=day==daysInMonth-lastDayOffset+1;
					}else if(nearestWeekday>0) {
						int distance=nearestWeekday-day;
						if(distance<=2&&distance>=-2) {
							bool onWeekday=dayOfWeek>=1&&dayOfWeek<=5&&distance==0;
							// The nearest weekday never leaves the month. A target on the 1st that
							// falls on Saturday moves to Monday the 3rd, and a target on the last
							// day that falls on Sunday moves back to the Friday two days before.
							// Otherwise a Saturday target moves to Friday and a Sunday target
							// moves to Monday.
							bool mondayAfter=dayOfWeek==1&&(distance==-2&&day==3||distance==-1);
							bool fridayBefore=dayOfWeek==5&&(distance==2&&day==daysInMonth-2||distance==1);
							found=onWeekday||mondayAfter||fridayBefore;
						}else {
							found=false;
						}
					}else {
						found=daysOfMonth[day]!=0;
					}
					if(found) {
						break;
					}
					// Only the first step off the start day clears the time, so the days after it
					// are searched from 00:00.
					if(resetTime) {
						byDayOfMonth.AddHours(-byDayOfMonth.GetHour());
						byDayOfMonth.AddMinutes(-byDayOfMonth.GetMinute());
						resetTime=false;
					}
					byDayOfMonth.AddDays(1);
					// After the last day the date is the 1st of the next month, and NextMonth
					// skips excluded months while keeping day 1.
					if(day==daysInMonth) {
						byDayOfMonth=NextMonth(byDayOfMonth,trigger,false);
					}
				}
			}
			// Same layout as the day-of-month array. Indices 0 to 6 follow DayOfWeek, with Sunday
			// as 0.
			if(daysOfWeek[daysOfWeek.Length-1]==0) {
				byDayOfWeek=new CronCalendar(testDate.ToDateTime());
				int lastWeekday=daysOfWeek[daysOfWeek.Length-2]-1;
				int weekOfMonth=daysOfWeek[daysOfWeek.Length-3];
				while(true) {
					int daysInMonth=byDayOfWeek.GetDaysInMonth();
					int week=byDayOfWeek.GetWeekOfMonth();
					int dayOfWeek=byDayOfWeek.GetDayOfWeek();
					int day=byDayOfWeek.GetDay();
					bool found;
					if(lastWeekday>-1) {
						// This matches the given weekday within the final seven days of the month.
						found=lastWeekday==dayOfWeek&&daysInMonth-day<7;
					}else if(weekOfMonth>0) {
						// Week 1 is days 1 to 7 and week 2 is days 8 to 14, so a third Monday
						// falls between the 15th and the 21st.
						found=weekOfMonth==week&&daysOfWeek[dayOfWeek]!=0;
					}else {
						found=daysOfWeek[dayOfWeek]!=0;
					}
					if(found) {
						break;
					}
					if(resetTime) {
						byDayOfWeek.AddHours(-byDayOfWeek.GetHour());
						byDayOfWeek.AddMinutes(-byDayOfWeek.GetMinute());
						resetTime=false;
					}
					byDayOfWeek.AddDays(1);
					if(day==daysInMonth) {
						byDayOfWeek=NextMonth(byDayOfWeek,trigger,false);
					}
				}
			}
			// When neither search runs, the result is null.
			if(byDayOfWeek==null) {
				return byDayOfMonth;
			}
			if(byDayOfMonth==null) {
				return byDayOfWeek;
			}
			// On a tie, the day-of-month result is returned.
			return byDayOfMonth.CompareTo(byDayOfWeek)>0?byDayOfWeek:byDayOfMonth;
		}
		/// <summary>
		/// Returns the next possible time given the state of the hour.
		/// Moves on to the next valid day when the hour wraps past midnight.
		/// </summary>
		private static CronCalendar NextHour(CronCalendar testDate,ndB trigger,bool resetTime) {
			int[] hours=(int[])trigger.N();
			int hour=testDate.GetHour();
			int hoursToAdd=0;
			while(hours[hour]==0) {
				if(hour==23) {
					hour=0;
				}else {
					hour++;
				}
				hoursToAdd++;
			}
			if(hoursToAdd!=0&&resetTime) {
				// Moving to a later hour starts its minutes at :00 for NextMinute.
				testDate.AddMinutes(-testDate.GetMinute());
			}
			testDate.AddHours(hoursToAdd);
			// A wrap past midnight leaves hour below hoursToAdd and the date on the next day,
			// which must pass the day rules again. Example: from 22:00 with only hour 3 set,
			// hoursToAdd is 5 and hour is 3.
			if(!(hour>=hoursToAdd&&(hour!=23||hoursToAdd!=23))) {
				testDate=NextDay(testDate,trigger,false);
			}
			return testDate;
		}
		/// <summary>
		/// Returns the next possible time given the state of the minute.
		/// Moves on to the next valid hour when the minute wraps past the hour.
		/// </summary>
		private static CronCalendar NextMinute(CronCalendar testDate,ndB trigger) {
			int[] minutes=(int[])trigger.f();
			int minute=testDate.GetMinute();
			int minutesToAdd=0;
			while(minutes[minute]==0) {
				if(minute==59) {
					minute=0;
				}else {
					minute++;
				}
				minutesToAdd++;
			}
			testDate.AddMinutes(minutesToAdd);
			// A minute below minutesToAdd means the search wrapped into the next hour, which must
			// pass the hour rule again. Example: from :50 with only minute 10 set, minutesToAdd is
			// 20.
			if(minute<minutesToAdd) {
				testDate=NextHour(testDate,trigger,false);
			}
			return testDate;
		}
		/// <summary>
		/// gets a valid time after the current time given a trigger
		/// </summary>
		private static CronCalendar GetNextTime(ndB trigger) {
			return GetTimeAfter(new CronCalendar(),trigger);
		}
		/// <summary>
		/// gets the first valid time after the supplied time
		/// </summary>
		private static CronCalendar GetTimeAfter(CronCalendar startTime,ndB trigger) {
			if(trigger.v()) {
				return null;
			}
			CronCalendar next=new CronCalendar(startTime.ToDateTime());
			// Dropping the seconds and adding a minute makes the result strictly later than the
			// start. Example: from 10:15:30 the search begins at 10:16:00.
			next.AddSeconds(-next.GetSecond());
			next.AddMinutes(1);
			// The steps run coarse to fine because each may clear finer fields, and NextMinute and
			// NextHour call back up when they wrap.
			next=NextMonth(next,trigger,true);
			next=NextDay(next,trigger,true);
			next=NextHour(next,trigger,true);
			next=NextMinute(next,trigger);
			return next;
		}
		/// <summary>
		/// creates and returns the next scheduled time as a date.
		/// </summary>
		/// <param name="expression">Cron expression</param>
		public static System.DateTime GetNextFireTime(string expression) {
			ndB trigger=GetTrigger(expression);
			CronCalendar next=GetNextTime(trigger);
			// A null result is returned as 1970-01-01 00:00.
			return next==null?new CronCalendar(1970,1,1,0,0,0).ToDateTime():next.ToDateTime();
		}
		/// <summary>
		/// creates and returns the next scheduled time as a date.
		/// </summary>
		/// <param name="startTime">datetime to start looking for the next shift</param>
		/// <param name="expression">Cron expression</param>
		public static System.DateTime GetNextFireTime(System.DateTime startTime,string expression) {
			ndB trigger=GetTrigger(expression);
			CronCalendar start=new CronCalendar(startTime);
			CronCalendar next=GetTimeAfter(start,trigger);
			return next==null?new CronCalendar(1970,1,1,0,0,0).ToDateTime():next.ToDateTime();
		}
		/// <summary>
		/// creates and returns the next scheduled time as a date.
		/// </summary>
		public static System.DateTime GetNextFireTime(string minutes,string hours,string daysOfMonth,string months,string daysOfWeek) {
			ndB trigger=GetTrigger(minutes,hours,daysOfMonth,months,daysOfWeek);
			CronCalendar next=GetNextTime(trigger);
			return next is CronCalendar?next.ToDateTime():new CronCalendar(1970,1,1,0,0,0).ToDateTime();
		}
		/// <summary>
		/// creates and returns the next scheduled time as a date.
		/// </summary>
		/// <param name="startTime">datetime to start looking for the next shift</param>
		public static System.DateTime GetNextFireTime(System.DateTime startTime,string minutes,string hours,string daysOfMonth,string months,string daysOfWeek) {
			ndB trigger=GetTrigger(minutes,hours,daysOfMonth,months,daysOfWeek);
			CronCalendar start=new CronCalendar(startTime);
			return GetTimeAfter(start,trigger).ToDateTime();
		}
		/// <summary>
		/// determines if the testDate value matches the expression
		/// </summary>
		/// <param name="testDate">datetime to test</param>
		/// <param name="expression">Cron expression</param>
		public static bool IsSatisfiedBy(System.DateTime testDate,string expression) {
			ndB trigger=GetTrigger(expression);
			CronCalendar date=new CronCalendar(testDate);
			return IsSatisfiedBy(date,trigger);
		}
		/// <summary>
		/// determines if the testDate value matches the fields
		/// </summary>
		/// <param name="testDate">datetime to test</param>
		public static bool IsSatisfiedBy(System.DateTime testDate,string minutes,string hours,string daysOfMonth,string months,string daysOfWeek) {
			ndB trigger=GetTrigger(minutes,hours,daysOfMonth,months,daysOfWeek);
			CronCalendar date=new CronCalendar(testDate);
			return IsSatisfiedBy(date,trigger);
		}
		public static void Run(string[] args) {
		}
	}
	
	/// <summary>
	/// Helper methods for parsing the fields of a cron expression.
	/// </summary>
	internal sealed class CronText {
		/// <summary>Tells if the specified string has any data in it.</summary>
		public static bool IsEmpty(string data) {
			// Whitespace-only text counts as non-empty.
			return data==null||!(data.Length>0);
		}
		/// <summary>
		/// Tokenizes the delimited data. If removeEmptyEntries, then a tokenized entry
		/// will be removed if it is empty. Every entry is trimmed.
		/// </summary>
		/// <param name="data">data to tokenize</param>
		/// <param name="removeEmptyEntries">flag to remove or keep empty entries</param>
		/// <param name="delimiter">delimiter to use</param>
		public static string[] Tokenize(string data,bool removeEmptyEntries,string delimiter) {
			if(data==null) {
				return null;
			}
			data=data.Trim();
			string[] tokens=data.Split(new string[] {delimiter},removeEmptyEntries?StringSplitOptions.RemoveEmptyEntries:StringSplitOptions.None);
			for(int i=0;i<tokens.Length;i++) {
				tokens[i]=tokens[i].Trim();
			}
			return tokens;
		}
		/// <remarks>At this point, the string should only contain integers.</remarks>
		public static int ToInt(string value) {
			try {
				// Convert.ToInt32 turns null into 0 and accepts surrounding whitespace and a sign.
				// Format and overflow failures are rethrown as a plain Exception naming the value.
				return Convert.ToInt32(value);
			}catch (System.Exception) {
				throw new System.Exception("The value " + value + " is not a valid integer.");
			}
		}
		public static bool IsInt(string value) {
			try {
				// This follows the same rules as ToInt, so null counts as an integer.
				Convert.ToInt32(value);
				return true;
			}catch (System.Exception) {
				return false;
			}
		}
	}
	
	/// <summary>
	/// This is a DateTime wrapper class that makes Java's Calendar functions easier to deal with.  It "wraps"
	/// a DateTime object to represent a Calendar.
	/// </summary>
	internal sealed class CronCalendar {
		private FBX.T value=new FBX.T();
		/// <summary>Creates Calendar object with the current time</summary>
		public CronCalendar() {
			// This uses local time, not UTC.
			value.i=System.DateTime.Now;
		}
		/// <summary>
		/// Creates a calendar using the supplied time
		/// </summary>
		/// <param name="date">current time</param>
		public CronCalendar(System.DateTime date) {
			value.i=date;
		}
		/// <summary>
		/// Creates a Calendar object using the supplied parameters.
		/// </summary>
		/// <param name="year">year to set</param>
		/// <param name="month">month</param>
		/// <param name="day">dayofmonth</param>
		/// <param name="hour">hour</param>
		/// <param name="minute">minute</param>
		/// <param name="second">second</param>
		public CronCalendar(int year,int month,int day,int hour,int minute,int second) {
			value.i=new System.DateTime(year,month,day,hour,minute,second);
		}
		/// <param name="daysToAdd">days to add</param>
		public void AddDays(int daysToAdd) {
			value.i=value.i.AddDays(daysToAdd);
		}
		/// <param name="hoursToAdd">hours to add</param>
		public void AddHours(int hoursToAdd) {
			value.i=value.i.AddHours(hoursToAdd);
		}
		/// <param name="minutesToAdd">minutes to add</param>
		public void AddMinutes(int minutesToAdd) {
			value.i=value.i.AddMinutes(minutesToAdd);
		}
		/// <param name="monthsToAdd">months to add</param>
		public void AddMonths(int monthsToAdd) {
			value.i=value.i.AddMonths(monthsToAdd);
		}
		/// <param name="secondsToAdd">seconds to add</param>
		public void AddSeconds(int secondsToAdd) {
			value.i=value.i.AddSeconds(secondsToAdd);
		}
		/// <returns>year</returns>
		public int GetYear() {
			return value.i.Year;
		}
		/// <returns>month</returns>
		public int GetMonth() {
			return value.i.Month;
		}
		/// <returns>day</returns>
		public int GetDay() {
			return value.i.Day;
		}
		/// <returns>day of week</returns>
		public int GetDayOfWeek() {
			return (int)value.i.DayOfWeek;
		}
		/// <returns>week of month</returns>
		public int GetWeekOfMonth() {
			// Example: day 15 gives (15-1)/7+1 = 3.
			return (value.i.Day-1)/7+1;
		}
		/// <returns>days in month</returns>
		public int GetDaysInMonth() {
			return System.DateTime.DaysInMonth(value.i.Year,value.i.Month);
		}
		/// <returns>hour</returns>
		public int GetHour() {
			return value.i.Hour;
		}
		/// <returns>minute</returns>
		public int GetMinute() {
			return value.i.Minute;
		}
		/// <returns>second</returns>
		public int GetSecond() {
			return value.i.Second;
		}
		/// <param name="other">date to compare to</param>
		/// <returns>greater than or less than</returns>
		public int CompareTo(CronCalendar other) {
			return value.i.CompareTo(other.value.i);
		}
		/// <summary>Date representation of Calendar</summary>
		public System.DateTime ToDateTime() {
			return value.i;
		}
	}
	
	/// <summary>
	/// Keeps the configured schedules by name.
	/// </summary>
	internal sealed class ScheduleRegistry {
		 public const string SchedulerNamespace="<ns prefix=scheduler name=http://www.scheduler.example/ns?SchedulerOps/v1/>";
		 public const string StatusDone="Done";
		 public const string StatusScheduled="Scheduled";
		 public const string StatusStopped="Stopped";
		 public const string StatusError="Error";
		 public const string StatusSuccess="Success";
		 public const string StatusStarted="Started";
		 public const string StatusRunning="Running...";
		 public const int Interval=60000;
		private static nk schedules=new nk();
		/// <summary>
		/// Updates the schedule with the given name if it exists, otherwise creates a new one.
		/// The cron expression is used when given, otherwise the separate fields.
		/// </summary>
		/// <param name="name">name of schedule</param>
		/// <param name="key">key of schedule, also used as name when no name is given</param>
		/// <param name="minutes">minute values</param>
		/// <param name="hours">hour values</param>
		/// <param name="daysOfMonth">dayOfMonth values</param>
		/// <param name="months">month values</param>
		/// <param name="daysOfWeek">dayOfWeek values</param>
		/// <param name="cronExpression">cronExpression for schedule</param>
		public static ndi CreateSchedule(string name,string key,string minutes,string hours,string daysOfMonth,string months,string daysOfWeek,string cronExpression,string processScript,string processArguments,int interval,string output,string settings) {
			if(StringTools.jd(name)) {
				name=key;
			}
			ndi schedule;
			if(OrdinalKeyList.b<object,System.Collections.Hashtable>(schedules,name,571,'ȿ')) {
				schedule=(ndi)(schedules.K(name));
				if(!StringTools.jd(cronExpression)&&Fwa.K<string,string>(cronExpression,"@",'\u0092',209)) {
					schedule.m(cronExpression);
				}else {
					schedule.m(EkR.f(new string[] {minutes," ",hours," ",daysOfMonth," ",months," ",daysOfWeek},'è',206));
				}
				// processScript and processArguments are applied only when a schedule is created,
				// not when one is updated.
				schedule.i(interval);
				schedule.L(output);
				schedule.J(settings);
				schedule.a(key);
			}else {
				if(!StringTools.jd(cronExpression)&&Fwa.K<string,string>(cronExpression,"@",'\u0351',786)) {
					schedule=new ndi(name,key,cronExpression,processScript,processArguments,interval,output,settings);
				}else {
					schedule=new ndi(name,key,minutes,hours,daysOfMonth,months,daysOfWeek,processScript,processArguments,interval,output,settings);
				}
			}
			// A new schedule is only returned here. AddSchedule stores it and starts it.
			return schedule;
		}
		/// <summary>Stores the schedule under its name and starts it.</summary>
		/// <param name="schedule">schedule to store</param>
		public static void AddSchedule(ndi schedule) {
			Yd.w<object>(schedules,722,741);
			try {
				schedules.R(schedule.v(),schedule);
			}finally {
				// This runs in finally, so MonitorExitProxy.e runs even if storing throws. schedule.K() runs
				// only after the store succeeds.
				MonitorExitProxy.e<object>(schedules,851,'\u0327');
			}
			schedule.K();
		}
		/// <summary>removes the schedule from the memory space.</summary>
		/// <param name="name">name of schedule to remove</param>
		public static void RemoveSchedule(string name) {
			if(OrdinalKeyList.b<object,System.Collections.Hashtable>(schedules,name,685,'ʩ')) {
				ndi schedule=(ndi)(schedules.K(name));
				Yd.w<object>(schedules,316,267);
				try {
					schedules.H(name);
				}finally {
					MonitorExitProxy.e<object>(schedules,770,'Ͷ');
				}
				// schedule.f() runs after the entry is removed. An unknown name does nothing.
				schedule.f();
			}
		}
		/// <summary>returns schedule by name if found.</summary>
		/// <param name="name">schedule name</param>
		public static ndi GetSchedule(string name) {
			if(OrdinalKeyList.b<object,System.Collections.Hashtable>(schedules,name,203,'Ï')) {
				return (ndi)(schedules.K(name));
			}
			return null;
		}
		/// <summary>retrieves all of the schedules currently configured.</summary>
		public static p GetSchedules() {
			a keys=(a)(schedules.k());
			p result=new p();
			while(keys.l()) {
				string key=(string)keys.A();
				ListAddProxy.R<object,System.Collections.ArrayList>(result,schedules.K(key),318,349);
			}
			return result;
		}
	}
}
