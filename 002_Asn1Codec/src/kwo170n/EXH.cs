/*
 * Declares Remote Access Service entry points twice, once against rasapi32.dll for desktop Windows
 * and once against coredll.dll for Windows CE, so callers can pick the variant that matches the
 * platform. Each RAS function returns 0 on success or a RAS error code, and the enumeration calls
 * take a byte size by reference that reports the needed size when the buffer is too small.
 * RasDialDlg has only a desktop declaration. The two wrappers at the end take the dial notifier as
 * an object and convert it to the form each library expects.
 */
using System;
using MelmeTro.FeedOps.Diff;
using System.Runtime.InteropServices;

namespace kwo170n
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class EXH
	{
	#pragma warning disable
		[StructLayout (LayoutKind.Auto)]
		internal struct n
		{
			/// <summary>
			/// Groups a byte array with four strings; nothing in this class reads or writes it.
			/// </summary>
			internal byte[] R;
			internal string S;
			internal string D;
			internal string A;
			internal string k;
		}
		/// <summary>
		/// Names of the desktop and Windows CE libraries, the same strings written in the
		/// attributes below.
		/// </summary>
		internal const string fpi = "rasapi32.dll";
		internal const string x = "coredll.dll";
		#pragma warning restore

		#pragma warning disable SYSLIB1054

		/// <summary>
		/// The desktop RasDial takes the notifier as a Delegate, which the marshaller turns into a
		/// function pointer; the delegate must stay referenced for as long as RAS may call it.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasDial", CharSet=CharSet.Auto)]
		internal static extern int h(IntPtr dialExtensions, string phoneBook, IntPtr dialParams, int notifierType, Delegate notifier, ref IntPtr connection);

		/// <summary>
		/// The Windows CE RasDial takes the notifier as a raw IntPtr, so no delegate marshalling
		/// happens.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint="RasDial", CharSet=CharSet.Auto)]
		internal static extern int q(IntPtr dialExtensions, string phoneBook, IntPtr dialParams, int notifierType, IntPtr notifier, ref IntPtr connection);

		/// <summary>
		/// Takes a connection handle of the kind RasDial or RasEnumConnections return.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasHangUp", CharSet=CharSet.Auto)]
		internal static extern int S(IntPtr connection);

		[DllImport("coredll.dll", EntryPoint="RasHangUp", CharSet=CharSet.Auto)]
		internal static extern int P(IntPtr connection);

		/// <summary>
		/// The buffer size is a count of characters, and CharSet.Auto selects the Unicode export on
		/// current Windows.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasGetErrorString", CharSet=CharSet.Auto)]
		internal static extern int m(int errorCode, char[] buffer, [In] int bufferSize);

		[DllImport("coredll.dll", EntryPoint="RasGetErrorString", CharSet=CharSet.Auto)]
		internal static extern int r(int errorCode, char[] buffer, [In] int bufferSize);

		/// <summary>
		/// connections must point to unmanaged memory whose first structure has its size field set;
		/// size is in bytes and count receives how many entries were written.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasEnumConnections", CharSet=CharSet.Auto)]
		internal static extern int a(IntPtr connections, ref int size, out int count);

		[DllImport("coredll.dll", EntryPoint="RasEnumConnections", CharSet=CharSet.Auto)]
		internal static extern int i(IntPtr connections, ref int size, out int count);

		[DllImport("rasapi32.dll", EntryPoint="RasEnumDevices", CharSet=CharSet.Auto)]
		internal static extern int X(IntPtr devices, ref int size, out int count);

		[DllImport("coredll.dll", EntryPoint="RasEnumDevices", CharSet=CharSet.Auto)]
		internal static extern int y(IntPtr devices, ref int size, out int count);

		[DllImport("rasapi32.dll", EntryPoint="RasGetConnectStatus", CharSet=CharSet.Auto)]
		internal static extern int a(IntPtr connection, IntPtr status);

		[DllImport("coredll.dll", EntryPoint="RasGetConnectStatus", CharSet=CharSet.Auto)]
		internal static extern int C(IntPtr connection, IntPtr status);

		/// <summary>
		/// The int-flag form of this call; the declarations below take the same flags typed as EXn.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasConnectionNotification", CharSet=CharSet.Auto)]
		internal static extern int N(IntPtr connection, IntPtr eventHandle, int flags);

		[DllImport("coredll.dll", EntryPoint="RasConnectionNotification", CharSet=CharSet.Auto)]
		internal static extern int u(IntPtr connection, IntPtr eventHandle, int flags);

		[DllImport("rasapi32.dll", EntryPoint="RasConnectionNotification", CharSet=CharSet.Auto)]
		internal static extern int J(IntPtr connection, IntPtr eventHandle, EXn flags);

		[DllImport("coredll.dll", EntryPoint="RasConnectionNotification", CharSet=CharSet.Auto)]
		internal static extern int B(IntPtr connection, IntPtr eventHandle, EXn flags);

		/// <summary>
		/// credentials must point to a structure whose size and mask fields are set before the
		/// call.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasGetCredentials", CharSet=CharSet.Auto)]
		internal static extern int K(string phoneBook, string entryName, IntPtr credentials);

		[DllImport("coredll.dll", EntryPoint="RasGetCredentials", CharSet=CharSet.Auto)]
		internal static extern int E(string phoneBook, string entryName, IntPtr credentials);

		[DllImport("rasapi32.dll", EntryPoint="RasGetAutodialAddress", CharSet=CharSet.Auto)]
		internal static extern int f(string address, int reserved, IntPtr entries, ref int size, out int count);

		[DllImport("coredll.dll", EntryPoint="RasGetAutodialAddress", CharSet=CharSet.Auto)]
		internal static extern int g(string address, int reserved, IntPtr entries, ref int size, out int count);

		/// <summary>
		/// passwordRetrieved is marshalled as a four-byte Win32 BOOL, the P/Invoke default for
		/// bool, and reports whether a saved password came back.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasGetEntryDialParams", CharSet=CharSet.Auto)]
		internal static extern int D(string phoneBook, IntPtr dialParams, ref bool passwordRetrieved);

		[DllImport("coredll.dll", EntryPoint="RasGetEntryDialParams", CharSet=CharSet.Auto)]
		internal static extern int C(string phoneBook, IntPtr dialParams, ref bool passwordRetrieved);

		/// <summary>
		/// Passing true for removePassword deletes the stored password instead of saving the one in
		/// dialParams.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasSetEntryDialParams", CharSet=CharSet.Auto)]
		internal static extern int H(string phoneBook, IntPtr dialParams, bool removePassword);

		[DllImport("coredll.dll", EntryPoint="RasSetEntryDialParams", CharSet=CharSet.Auto)]
		internal static extern int L(string phoneBook, IntPtr dialParams, bool removePassword);

		/// <summary>
		/// The statistics structure is filled in place through the reference.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasGetConnectionStatistics", CharSet=CharSet.Auto)]
		internal static extern int r(IntPtr connection, ref Eiw statistics);

		[DllImport("coredll.dll", EntryPoint="RasGetConnectionStatistics", CharSet=CharSet.Auto)]
		internal static extern int H(IntPtr connection, ref Eiw statistics);

		[DllImport("rasapi32.dll", EntryPoint="RasEnumEntries", CharSet=CharSet.Auto)]
		internal static extern int y(string reserved, string phoneBook, IntPtr entries, ref int size, out int count);

		[DllImport("coredll.dll", EntryPoint="RasEnumEntries", CharSet=CharSet.Auto)]
		internal static extern int S(string reserved, string phoneBook, IntPtr entries, ref int size, out int count);

		/// <summary>
		/// entrySize carries the buffer size in and the required size out.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasGetEntryProperties", CharSet=CharSet.Auto)]
		internal static extern int a(string phoneBook, string entryName, IntPtr entry, ref int entrySize, int deviceInfo, int deviceInfoSize);

		[DllImport("coredll.dll", EntryPoint="RasGetEntryProperties", CharSet=CharSet.Auto)]
		internal static extern int X(string phoneBook, string entryName, IntPtr entry, ref int entrySize, int deviceInfo, int deviceInfoSize);

		[DllImport("rasapi32.dll", EntryPoint="RasSetEntryProperties", CharSet=CharSet.Auto)]
		internal static extern int t(string phoneBook, string entryName, IntPtr entry, int entrySize, IntPtr deviceInfo, int deviceInfoSize);

		[DllImport("coredll.dll", EntryPoint="RasSetEntryProperties", CharSet=CharSet.Auto)]
		internal static extern int f(string phoneBook, string entryName, IntPtr entry, int entrySize, IntPtr deviceInfo, int deviceInfoSize);

		/// <summary>
		/// Returns 0 when the name is acceptable for a new entry, and an error code otherwise, such
		/// as when the entry already exists.
		/// </summary>
		[DllImport("rasapi32.dll", EntryPoint="RasValidateEntryName", CharSet=CharSet.Auto)]
		internal static extern int O(string phoneBook, string entryName);

		[DllImport("coredll.dll", EntryPoint="RasValidateEntryName", CharSet=CharSet.Auto)]
		internal static extern int i(string phoneBook, string entryName);

		[DllImport("rasapi32.dll", EntryPoint="RasDeleteEntry", CharSet=CharSet.Auto)]
		internal static extern int J(string phoneBook, string entryName);

		[DllImport("coredll.dll", EntryPoint="RasDeleteEntry", CharSet=CharSet.Auto)]
		internal static extern int y(string phoneBook, string entryName);

		/// <summary>
		/// Shows the system dial dialog and updates ECi in place; this class declares no Windows CE
		/// counterpart.
		/// </summary>
		[DllImport("rasdlg.dll", EntryPoint="RasDialDlg", CharSet=CharSet.Auto)]
		internal static extern int u(string phoneBook, string entryName, string phoneNumber, ref ECi info);

		#pragma warning restore SYSLIB1054

		/// <summary>
		/// The notifier must be a Delegate or null, since the cast throws InvalidCastException for
		/// any other type.
		/// </summary>
		internal static int y(IntPtr dialExtensions, string phoneBook, IntPtr dialParams, int notifierType, object notifier, ref IntPtr connection)
		{
			int result = EXH.h(dialExtensions, phoneBook, dialParams, notifierType, (Delegate)notifier, ref connection);
			return result;
		}
		/// <summary>
		/// The notifier must be a boxed IntPtr: unboxing null throws NullReferenceException and any
		/// other type throws InvalidCastException.
		/// </summary>
		internal static int N(IntPtr dialExtensions, string phoneBook, IntPtr dialParams, int notifierType, object notifier, ref IntPtr connection)
		{
			int result = EXH.q(dialExtensions, phoneBook, dialParams, notifierType, (IntPtr)notifier, ref connection);
			return result;
		}
	}
}
