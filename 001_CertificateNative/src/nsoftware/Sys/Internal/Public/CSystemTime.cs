namespace nsoftware.Sys.Internal.Public {
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Sets the machine's clock through kernel32's SetSystemTime (written from its callers, the time
	/// clients' "set the system time" action). The clock is set in UTC; a process without the
	/// right to change it gets an exception, and so does a system without kernel32.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CSystemTime {

		[StructLayout(LayoutKind.Sequential)]
		private struct SYSTEMTIME {
			public ushort wYear;
			public ushort wMonth;
			public ushort wDayOfWeek;
			public ushort wDay;
			public ushort wHour;
			public ushort wMinute;
			public ushort wSecond;
			public ushort wMilliseconds;
		}

		[DllImport("kernel32", SetLastError=true, EntryPoint="SetSystemTime")] private static extern bool _SetSystemTime(ref SYSTEMTIME time);

		public static void SetSystemTime(DateTime time) {
			DateTime utc = time.ToUniversalTime();
			SYSTEMTIME st = new SYSTEMTIME();
			st.wYear = (ushort)utc.Year;
			st.wMonth = (ushort)utc.Month;
			st.wDayOfWeek = (ushort)utc.DayOfWeek;
			st.wDay = (ushort)utc.Day;
			st.wHour = (ushort)utc.Hour;
			st.wMinute = (ushort)utc.Minute;
			st.wSecond = (ushort)utc.Second;
			st.wMilliseconds = (ushort)utc.Millisecond;
			if (!_SetSystemTime(ref st))
				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
		}
	}
}
