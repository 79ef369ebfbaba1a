/*
 * Wraps the Windows Remote Access Service dial-up API. It holds the connection settings, the
 * phonebook entry being edited and the live connection handle, and runs one numbered action at a
 * time through PerformAction. Public verbs such as CreateEntry, ListEntries and HangUpAll each
 * call RunAction with an OP_ code. PerformAction guards against overlapping actions with _wrap.o,
 * calls the Ras functions, turns a nonzero result into PendingError, and raises pending errors in
 * its finally block. During a dial, RasDial reports to OnDialEvent through the delegate in
 * _wrap.N, while PerformAction polls the status until the dial is finished, closed or its Handle
 * is cleared. Results leave through the Raise methods, which forward to the parent only while no
 * error is pending, and ApplyConfigProperty maps named settings onto the same fields.
 */
namespace Asn1Codec {
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Management;
    using nsoftware.Sys.Internal.Public;

    #pragma warning disable 1591

    /// <summary>
    /// Inherits ScriptSession and hands BSConf to the base constructor; Handle, PendingError,
    /// SyncRoot and the error helpers used below are not declared here and come through that base.
    /// </summary>
    internal sealed class RasConnection : ScriptSession {
        #region  constants ...
        
        /// <summary>
        /// Code of the exception PerformAction throws when an action is requested while another is
        /// still running, apart from a close during a connect.
        /// </summary>
        public const int BusyErrorCode = 143;

        /// <summary>
        /// Code of the exception the create action throws when the entry already exists and the
        /// AllowEntryOverride setting (_wrap.k) is off.
        /// </summary>
        public const int EntryExistsCode = 302;

        /// <summary>
        /// Code attached to every dial failure that OnDialEvent records through SetError.
        /// </summary>
        public const int DialErrorCode = 303;

        /// <summary>
        /// Status result that ends both hang-up polling loops: once RasGetConnectStatus returns
        /// this value, the connection counts as gone.
        /// </summary>
        private const int InvalidHandleError = 6;

        /// <summary>
        /// Action codes dispatched by PerformAction's switch; each public verb passes one of them
        /// to RunAction.
        /// </summary>
        private const int OP_CLOSE = 0;
        private const int OP_CONNECT = 1;
        private const int OP_HANGUP = 2;
        private const int OP_ENUM_ENTRIES = 3;
        private const int OP_ENUM_CONNECTIONS = 4;
        private const int OP_ENUM_DEVICES = 5;
        private const int OP_PB_ADDNEW = 6;
        private const int OP_ENTRY_DELETE = 7;

        /// <summary>
        /// VPN type values that SetLinkType accepts (0 to 4); GetThreadUICulture converts the
        /// stored one before the create action writes it into a VPN entry.
        /// </summary>
        public const int VpnTypeAutomatic = 0;
        public const int VpnTypePptp = 1;
        public const int VpnTypeL2tp = 2;
        public const int VpnTypeSstp = 3;
        public const int VpnTypeIkev2 = 4;

        /// <summary>
        /// OnDialEvent handles only notifications whose message equals this value and ignores any
        /// other message.
        /// </summary>
        internal const int CallbackMarker = 52429;
        #endregion

        #region variables ...
		/// <summary>
		/// Read by GetError and set by SetDescription; the connect and create actions pass it to
		/// pg_apimetadata_rst.SetCallbackNumber with the dial parameters.
		/// </summary>
		private string _CallbackNumber;
		/// <summary>
		/// Set by GetLength and read by IsAbsoluteTimeout; the connect and create actions copy it
		/// into the dial parameters, and on Windows CE it is logged as "Domain".
		/// </summary>
		private string _Domain;
		/// <summary>
		/// Set by SetPassword; GetPhonebookPath returns it as the phonebook path when it is
		/// nonempty on Windows NT platforms.
		/// </summary>
		private string _DataSource;
		/// <summary>
		/// Unmanaged copy of _DeviceDevInfo made for RasSetEntryProperties; it is freed and reset
		/// to zero in PerformAction's catch and finally blocks.
		/// </summary>
		private IntPtr _entryDevInfoHandle;
		/// <summary>
		/// Raw device-info bytes from the DeviceInfo setting; null or empty means the create action
		/// passes no device info.
		/// </summary>
		private byte[] _DeviceDevInfo;
		/// <summary>
		/// Set by the close action; the connect loop stops polling as soon as it is true, and each
		/// new connect clears it.
		/// </summary>
		private Boolean _manuallyDisconnected;
		/// <summary>
		/// False only while a dial is in progress; OnDialEvent, the connect polling loop and the
		/// hang-up action set it back to true.
		/// </summary>
		private Boolean _dialFinished;
		/// <summary>
		/// When true, nonempty local settings replace the values RasGetEntryDialParams read from
		/// the phonebook; written by the OverrideEntrySetting setting.
		/// </summary>
		private Boolean _overrideEntrySettings;
		/// <summary>
		/// Entry structure that the entry getters and setters read and write and that the create
		/// action saves; ResetState and SavePhonebookEntry replace it.
		/// </summary>
		private RASENTRY _entry;
		/// <summary>
		/// Explicit entry options from the CreateEntryOptions setting; zero means GetEntryOptions
		/// computes them.
		/// </summary>
		private int _createOptions;
		/// <summary>
		/// Turns LogDebug output on; written by the OutputDebug setting.
		/// </summary>
		private bool _outputDebug;
		/// <summary>
		/// Shared settings object holding most connection fields; its N field is the delegate
		/// handed to RasDial.
		/// </summary>
		private CNo.ConnectionSettings _wrap = new CNo.ConnectionSettings();
		#endregion
		#region events ...

		/// <summary>
		/// The synchronized add and remove combine handlers into _wrap.N, the same delegate
		/// PerformAction passes to RasDial, so a handler added here is called alongside
		/// OnDialEvent, which ResetState installs.
		/// </summary>
		private event RasDialFunc DialCallback {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this._wrap.N = (RasDialFunc)Delegate.Combine(this._wrap.N, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this._wrap.N = (RasDialFunc)Delegate.Remove(this._wrap.N, value);
			}
		}
		
		#endregion

		/// <summary>
		/// Clears every field and keeps Parent as _wrap.F only when it is an XCr; ResetState then
		/// sets the usual defaults. Without a parent of that type, none of the Raise methods
		/// forward anything.
		/// </summary>
		internal RasConnection(object Parent, object BSConf)
			: base(BSConf){
			_wrap.o = 0;
			this._CallbackNumber = null;
			this._Domain = null;
			_wrap.S = null;
			this._DataSource = null;
			_wrap.C = null;
			_wrap.X = null;
			_wrap.l = null;
			_wrap.i = 0;
			_wrap.P = IntPtr.Zero;
			Handle = IntPtr.Zero;
			this._entryDevInfoHandle = IntPtr.Zero;
			_wrap.q = 0;
			this._DeviceDevInfo = null;
			_wrap.gej = false;
			_wrap.N = null;
			this._manuallyDisconnected = false;
			// Starts as true so no dial counts as in progress before the first connect.
			this._dialFinished = true;
			_wrap.k = false;
			this._overrideEntrySettings = false;
			_wrap.D = true;
			this._entry = null;
			this._createOptions = 0;
			_wrap.F = null;
			this._outputDebug = false;
			if (Parent is XCr) {
				_wrap.F = (XCr)Parent;
			}

			// ResetState overwrites most of the nulls above with empty strings and installs
			// OnDialEvent as the dial callback.
			this.ResetState();
		}

		/// <summary>
		/// Reads or changes one bit of the dial options in _wrap.q for the boolean settings in
		/// ApplyConfigProperty. When q.i() is false, the bit is reported as "True" or "False";
		/// otherwise q.a() decides whether the bit is set or cleared, and the result is "".
		/// Example: with _wrap.q = 0x21 and flag 0x20 the report is "True", and clearing it leaves
		/// 0x01.
		/// </summary>
		private string ApplyDialOption(IConfigReader q, uint flag) {
			string Result = "";
			if (!q.i()) {
				Result = string.Concat(Result, (this._wrap.q & flag) == flag);
			}
			else if (q.a()) {
				this._wrap.q = this._wrap.q | flag;
			}
			else {
				this._wrap.q = this._wrap.q & ~flag;
			}

			return Result;
		}

		#region internal methods ...
		/// <summary>
		/// Returns the marker in _wrap.o, which PerformAction sets to 1 only for a connect and back
		/// to 0 when any action ends.
		/// </summary>
		internal int AcquireMasterThread() {
			return this._wrap.o;
		}

		internal void RunAction(int value) {
			this.PerformAction(value);
		}

		internal String GetError() {
			return this._CallbackNumber;
		}

		internal void SetDescription(string value) {
			// A null value is stored as an empty string, so the Length checks in the connect
			// action do not meet null here.
			this._CallbackNumber = value != null ? value : "";
		}

		internal String IsAbsoluteTimeout() {
			return this._Domain;
		}

		internal void GetLength(string value) {
			// Null is stored as an empty string, the same as the other text setters.
			this._Domain = value != null ? value : "";
		}

		/// <summary>
		/// Every entry accessor below follows one pattern: with no _entry, getters return "" and
		/// setters do nothing.
		/// </summary>
		internal String GetEntryComment() {
			if (this._entry == null) {
				return "";
			}
			return HmacSha384.GetDeviceName<RASENTRY>(this._entry, 748, 'ʇ');
		}

		internal void ToCharSequence(string value) {
			if (this._entry == null) {
				return;
			}
			RemoteSession.W<string, RASENTRY>(this._entry, value, 640, 'ʨ');
		}

		internal String GetEntryType() {
			if (this._entry == null) {
				return "";
			}
			return QueueIterator.QueueEnumerator.GetDeviceType<RASENTRY>(this._entry, 930, 1014);
		}

		/// <summary>
		/// Stores the text in the entry. When the text matches "vpn" according to StringsEqual and
		/// the Windows major version is 5 or later, it also sets dwType to 2, the value
		/// GetEntryOptions and the create action compare ResolveEntryType against.
		/// </summary>
		internal void SetThreadUICulture(string value) {
			if (this._entry != null) {
				EvdeFen.Functions.CEILING.SetRasEntryText<RASENTRY, string>(this._entry, value, 771, '͉');
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(value, "vpn", 689, 719) && (Environment.OSVersion.Version.Major >= 5)) {
					this._entry.dwType = 2;
				}
			}
		}

		/// <summary>
		/// Returns dotted address text through FormatAddress, so an all-zero address comes back as
		/// ""; GetEntryOptions adds option 0x4 when this is nonempty.
		/// </summary>
		internal String ThrowPendingErrors() {
			if (this._entry == null) {
				return "";
			}
			return this.FormatAddress(LastQuartersRange.GetDnsIpAddress<RASENTRY>(this._entry, 409, 430));
		}

		/// <summary>
		/// Parses the dotted text with ParseAddress before storing it. Text without exactly four
		/// parts stores 0, a part outside 0–255 or not numeric makes byte.Parse throw, and null
		/// throws from Split.
		/// </summary>
		internal void SetEntryDevice(string value) {
			if (this._entry == null) {
				return;
			}
			MelmeTro.help.odata.pg_RSBnotequals_rst.SetDnsAddress<RASENTRY>(this._entry, this.ParseAddress(value), '˲', 'ˠ');
		}

		/// <summary>
		/// Dotted address text as in the getter above; a nonempty result makes GetEntryOptions add
		/// option 0x2.
		/// </summary>
		internal String GetEntryPhone() {
			if (this._entry == null) {
				return "";
			}
			return this.FormatAddress(AsnNode.j<RASENTRY>(this._entry, 937, 993));
		}

		/// <summary>
		/// Goes through ParseAddress, so the same rules on part count and byte range apply.
		/// </summary>
		internal void SetEntryPhone(string value) {
			if (this._entry == null) {
				return;
			}
			CsvResponseWriter.SetEntryAddress<RASENTRY>(this._entry, this.ParseAddress(value), 'ʥ', 703);
		}

		internal String IsWindowsPlatform() {
			if (this._entry == null) {
				return "";
			}
			return MelmeTro.FeedOps.Save.GetLocalPhoneNumber<RASENTRY>(this._entry, 'ȏ', 594);
		}

		internal void SetEntryArea(string value) {
			if (this._entry == null) {
				return;
			}
			EvdeFen.Functions.CEILING.SetRasEntryText<RASENTRY, string>(this._entry, value, 48, '{');
		}

		/// <summary>
		/// Formatted through FormatAddress, so an all-zero value reads as "".
		/// </summary>
		internal String GetPollInterval() {
			if (this._entry == null) {
				return "";
			}
			return this.FormatAddress(ValueHelper.ReadIpAddress<RASENTRY>(this._entry, 353, 377));
		}

		internal void SetEntryCountry(string value) {
			if (this._entry == null) {
				return;
			}
			NetworkBuffer.SetAddressWins<RASENTRY>(this._entry, this.ParseAddress(value), 959, 937);
		}

		/// <summary>
		/// Returns the handle stored after a successful dial, boxed; IntPtr.Zero when there is
		/// none.
		/// </summary>
		internal Object IsSecurityBypassed() {
			return this._wrap.P;
		}

		/// <summary>
		/// The value must be a boxed IntPtr: any other type makes the unboxing cast throw
		/// InvalidCastException, and null throws NullReferenceException.
		/// </summary>
		internal void SetHandle(object value) {
			this._wrap.P = (IntPtr)value;
		}

		/// <summary>
		/// True while no connect is running, since only the connect action sets _wrap.o to a
		/// nonzero value.
		/// </summary>
		internal Boolean GetRecordFile() {
			return(_wrap.o == 0);
		}

		internal String AreEventsSynchronized() {
			return this._wrap.S;
		}

		/// <summary>
		/// Null becomes empty; the connect and create actions pass this text to SplitHelper.h with
		/// the dial parameters.
		/// </summary>
		internal void SetUserName(string value) {
			this._wrap.S = (value != null ? value : "");
		}

		internal String GetPassword() {
			return this._DataSource;
		}

		/// <summary>
		/// Stored in _DataSource, which GetPhonebookPath uses as the phonebook path; null becomes
		/// empty, which GetPhonebookPath turns into a null path.
		/// </summary>
		internal void SetPassword(string value) {
			this._DataSource = (value != null ? value : "");
		}

		/// <summary>
		/// Raw VPN type as stored by SetLinkType, always in 0..4; the VPNType setting reports this
		/// value.
		/// </summary>
		internal int UpdateDeadline() {
			return this._wrap.i;
		}

		/// <summary>
		/// Converts the stored VPN type for the create action's SetVpnStrategy call: 1 stays 1, 2
		/// becomes 3, 3 becomes 5, and 0 or 4 give 0. Example: SetLinkType(VpnTypeL2tp) stores 2,
		/// and CreateEntry then writes 3.
		/// </summary>
		internal int GetThreadUICulture() {
			switch (this._wrap.i) {
				case 1:
					return 1;
				case 2:
					return 3;
				case 3:
					return 5;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Values outside 0..4 fall back to 0; for example 7 or -1 is stored as 0, while
		/// VpnTypeIkev2 (4) is kept.
		/// </summary>
		internal void SetLinkType(int value) {
			_wrap.i = value;
			if ((value < 0) || (value > 4)) {
				_wrap.i = 0;
			}

		}

		internal String GetPhonebookName() {
			return this._wrap.C;
		}

		/// <summary>
		/// Selects the phonebook entry by name and loads its properties into _entry. A null or
		/// empty name reads an autodial address, takes the entry name from it and loads that entry
		/// with a null phonebook path. Any other name is first probed with a throwaway structure;
		/// _entry is replaced and reloaded only when the probe succeeds or reports 603, and
		/// otherwise keeps its earlier contents.
		/// </summary>
		internal void SavePhonebookEntry(string value) {
			// Example: a 300-character name keeps its first 255 characters, and null becomes "".
			string p = (value != null ? value.Substring(0, Math.Min(255, value.Length)) : "");
			this._wrap.C = p;
			LogDebug("SetPhonebookEntry:{0}", new object[] {this._wrap.C});
			if (value == null || value.Length == 0) {
				this.LogDebug("value.Length = 0");
				// A fresh structure is used so no values from a previous entry remain in it.
				this._entry = new RASENTRY();
				int entrySize = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(this._entry, '\u0379', '͝');
				RASAUTODIALENTRY autoDial = new RASAUTODIALENTRY();
				int autoDialSize = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(autoDial, '\u0090', '´');
				int entryCount = 0;
				// Whatever this call returns, _wrap.C is next replaced with the value EnumCache.Xa
				// gives for autoDial.
				int result = Ras.RasGetAutodialAddress.Invoke(null, 0, RawPcapSniffer.ToHandle<StructBase>(autoDial, 476, 418), ref autoDialSize, out entryCount);
				this._wrap.C = EnumCache.Xa<RASAUTODIALENTRY>(autoDial, 374, 'ĥ');
				result = Ras.RasGetEntryProperties.Invoke(null, this._wrap.C, RawPcapSniffer.ToHandle<StructBase>(this._entry, 350, 288), ref entrySize, 0, 0);
				// 603 means the first call reported the size it needs in entrySize; the call is
				// repeated once with the structure's own size.
				if (result == 603) {
					entrySize = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(this._entry, '\u0379', '͝');
					result = Ras.RasGetEntryProperties.Invoke(null, this._wrap.C, RawPcapSniffer.ToHandle<StructBase>(this._entry, 15, 113), ref entrySize, 0, 0);
				}
			}
			else {
				// The probe reads into its own structure so _entry is only replaced when the entry
				// can be read.
				RASENTRY probe = new RASENTRY();
				int size = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(probe, 'Ĺ', 'ĝ');
				int result = Ras.RasGetEntryProperties.Invoke(GetPhonebookPath(), this._wrap.C, RawPcapSniffer.ToHandle<StructBase>(probe, 510, 384), ref size, 0, 0);
				this.LogDebug("GetEP={0} size:{1}", new object[] {result, size});
				// 0 or 603 means the entry can be read; other results, such as 623 ("Cannot find
				// the phone book entry." in DescribeError), leave _entry as it was.
				if (result == 603 || (result==0))
				{
					this._entry = new RASENTRY();

					size = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(this._entry, 'Ĺ', 'ĝ');
					result = Ras.RasGetEntryProperties.Invoke(GetPhonebookPath(), this._wrap.C, RawPcapSniffer.ToHandle<StructBase>(this._entry, 639, 513), ref size, 0, 0);
					this.LogDebug("1GetEP={0} size:{1}", new object[] {result, size});

					// Same single retry on 603 as in the empty-name branch, logged separately.
					if (result == 603) {
						size = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(this._entry, 'Ĺ', 'ĝ');
						result = Ras.RasGetEntryProperties.Invoke(GetPhonebookPath(), this._wrap.C, (IntPtr)(StructBase)this._entry, ref size, 0, 0);
						this.LogDebug("2GetEP={0} size:{1}", new object[] {result, size});
					}
				}
			}
		}

		internal String GetLocalPhone() {
			return this._wrap.X;
		}

		/// <summary>
		/// Null becomes empty; the connect action copies this value through
		/// MelmeTro.Formatters.upper.f and hands it to RasDialDlg when it is nonempty.
		/// </summary>
		internal void SetLocalPhone(string value) {
			this._wrap.X = (value != null ? value : "");
		}

		/// <summary>
		/// Reports support without any platform check.
		/// </summary>
		internal Boolean IsSupported() {
			return true;
		}

		internal String GetCallbackNumber() {
			return this._wrap.l;
		}

		/// <summary>
		/// Null becomes empty; on Windows CE the connect action logs this value as "UserName" and
		/// copies it into the dial parameters.
		/// </summary>
		internal void SetCallbackNumber(string value) {
			this._wrap.l = (value != null ? value : "");
		}

		#endregion
		#region private methods ...
		/// <summary>
		/// Runs one action code and routes every outcome into error reporting: a nonzero result
		/// left after the switch becomes PendingError in finally, exceptions go to SetError in
		/// catch, and the base ThrowPendingErrors then reports them. Only one action may run at a
		/// time, except that a close may interrupt a running connect.
		/// </summary>
		private void PerformAction(int action) {
			// Example: when idle (_wrap.o = 0) any action passes; during a connect (_wrap.o = 1)
			// only OP_CLOSE passes; any other nonzero marker rejects every action with
			// BusyErrorCode.
			if (((this._wrap.o != 0) && ((this._wrap.o != 1) || (action != OP_CLOSE)))) {
				throw new OpmlException(BusyErrorCode, "Busy performing current action.");
			}

			bool disconnected;
			// Scratch values for the enumerate actions; result stays 0 for actions that never set
			// it, so they end without a pending error.
			int bufferSize = 0;
			int entryCount = 0;
			int index = 0;
			int result = 0;
			RASCONNSTATUS status = new RASCONNSTATUS();
			bool hasPassword = false;
			RASDIALPARAMS dialParams = new RASDIALPARAMS();
			// Cleared first so the Raise methods, which stay silent while an error is pending,
			// report events for this action.
			PendingError = null;
			try {
				GetSyncRoot();
				switch (action) {
					case OP_CLOSE: {
						// Acts only while a connect is running; at any other time closing does
						// nothing.
						if (this._wrap.o == 1) {
							Ras.RasHangUp.Invoke(Handle);
							// Waits, then polls once per round until the status call returns
							// InvalidHandleError, raising a progress event each round with the
							// current state and error texts.
							do {
								WaitUntilDeadline();
								// Polls Handle, the same handle that was just hung up.
								disconnected = InvalidHandleError == Ras.RasGetConnectStatus.Invoke(Handle, RawPcapSniffer.ToHandle<StructBase>(status, 296, 342));
								if (disconnected) {
									RaiseProgress(8193, 0, "Disconnected", "OK");
								}
								else {
									string errorText = DescribeError(MelmeTro.help.odata.pg_RSBcheck_rst.GetErrorCode<RASCONNSTATUS>(status, 'ú', 156));
									string stateText = DescribeState(EventWorker.ReadConnState<RASCONNSTATUS>(status, 118, 44));
									RaiseProgress((int)EventWorker.ReadConnState<RASCONNSTATUS>(status, 231, 189), MelmeTro.help.odata.pg_RSBcheck_rst.GetErrorCode<RASCONNSTATUS>(status, 'ȫ', 589), errorText, stateText);
								}
							} while (!disconnected);

							// Clearing the stored handle and setting _manuallyDisconnected lets a
							// running connect loop stop at its next check.
							this._wrap.P = IntPtr.Zero;
							this._manuallyDisconnected = true;
						}
						break;
					}
					case OP_CONNECT: {
						// Marks a connect in progress; until finally resets the marker, only
						// OP_CLOSE can enter PerformAction.
						this._wrap.o = 1;
						this._manuallyDisconnected = false;
						// With an entry name, the dial parameters come from stored credentials and
						// the phonebook entry; without one, every local value is copied in
						// directly in the else branch.
						if (this._wrap.C.Length > 0) {
							StatementBatch.SetDialParameters<string, RASDIALPARAMS>(dialParams, this._wrap.C, 363, 289);
							// On Windows CE, _wrap.l, _wrap.S and _Domain are copied into the dial
							// parameters before the phonebook values are read; elsewhere, saved
							// credentials are requested instead.
							if (Environment.OSVersion.Platform == PlatformID.WinCE) {
								this.LogDebug(string.Concat("UserName: ", this._wrap.l));
								this.LogDebug("Password: ********");
								this.LogDebug(string.Concat("Domain: ", this._Domain));
								MelmeTro.Formatters.upper.f<RASDIALPARAMS, string>(dialParams, this._wrap.l, 242, 140);
								SplitHelper.h<string, RASDIALPARAMS>(dialParams, this._wrap.S, 995, 943);
								StatementBatch.SetDialParameters<string, RASDIALPARAMS>(dialParams, this._Domain, 551, 620);
							}
							else {
								// The mask is built in three steps, 0+1 = 1, 1+2 = 3, 3+4 = 7, so
								// all three parts are requested; afterwards each part is copied
								// only if its bit is still set in the mask read back after the
								// call.
								RASCREDENTIALS credentials = new RASCREDENTIALS();
								KeyDerivation3.SetMask<RASCREDENTIALS>(credentials, 1, 868, '̞');
								KeyDerivation3.SetMask<RASCREDENTIALS>(credentials, HmacSha256.ReadCredentialMask<RASCREDENTIALS>(credentials, 793, 842) + 2, 289, 'ś');
								KeyDerivation3.SetMask<RASCREDENTIALS>(credentials, HmacSha256.ReadCredentialMask<RASCREDENTIALS>(credentials, 239, 188) + 4, 252, '\u0086');
								// A failed credential read does not stop the dial: result is
								// overwritten by RasGetEntryDialParams below, so only that call
								// decides whether dialling goes ahead.
								result = Ras.RasGetCredentials.Invoke(GetPhonebookPath(), this._wrap.C, RawPcapSniffer.ToHandle<StructBase>(credentials, 468, 426));
								if (result == 0) {
									if ((HmacSha256.ReadCredentialMask<RASCREDENTIALS>(credentials, 445, 494) & 1) != 0) {
										MelmeTro.Formatters.upper.f<RASDIALPARAMS, string>(dialParams, MessageFormatter2.D<RASCREDENTIALS>(credentials, '*', '\u0006'), 97, 31);
									}
									if ((HmacSha256.ReadCredentialMask<RASCREDENTIALS>(credentials, 273, 322) & 2) != 0) {
										SplitHelper.h<string, RASDIALPARAMS>(dialParams, MelmeTro.help.odata.CalviLia_p_Readonly_rst.GetPassword<RASCREDENTIALS>(credentials, 554, 621), 238, 162);
									}
									if ((HmacSha256.ReadCredentialMask<RASCREDENTIALS>(credentials, 931, 1008) & 4) != 0) {
										StatementBatch.SetDialParameters<string, RASDIALPARAMS>(dialParams, MelmeTro.help.odata.pg_op_dbendtransaction_rst.GetDomain<RASCREDENTIALS>(credentials, 77, 's'), 534, 605);
									}
								}
							}

							// Fills the dial parameters from the phonebook entry; only its result
							// gates the dial that follows, and hasPassword is only logged.
							result = Ras.RasGetEntryDialParams.Invoke(GetPhonebookPath(), RawPcapSniffer.ToHandle<StructBase>(dialParams, 782, 880), ref hasPassword);
							this.LogDebug("RasGetEDParams return {0}", result);
							this.LogDebug("RasGetEDParams bGetPass: {0}", hasPassword);
							this.LogDebug("szEntryName = {0}", SqlDialect.SelectDialParamValue<RASDIALPARAMS>(dialParams, 603, 586));
							this.LogDebug("szPhoneNumber = {0}", MelmeTro.OdataOps.ReadSPSchema.GetPhoneNumber<RASDIALPARAMS>(dialParams, 600, 586));
							this.LogDebug("szCallbackNumber = {0}", SqlDialect.SelectDialParamValue<RASDIALPARAMS>(dialParams, 491, 505));
							this.LogDebug("szUserName = {0}", MelmeTro.help.odata.pg_RSBcontinue_rst.GetUserName<RASDIALPARAMS>(dialParams, 396, 502));
							this.LogDebug("szPassword = {0}", "********");
							this.LogDebug("szDomain = {0}", StringStack.GetDomain<RASDIALPARAMS>(dialParams, 428, 'ǹ'));
							this.LogDebug("overrideEntrySettings = {0}", this._overrideEntrySettings);
							// Each local value replaces the phonebook value only when it is
							// nonempty, so an empty setting keeps what the entry stored.
							if (this._overrideEntrySettings) {
								if (this._wrap.X.Length > 0) {
									MelmeTro.Formatters.upper.f<RASDIALPARAMS, string>(dialParams, this._wrap.X, 173, 210);
								}
								if (this._CallbackNumber.Length > 0) {
									MelmeTro.help.odata.pg_apimetadata_rst.SetCallbackNumber<string, RASDIALPARAMS>(dialParams, this._CallbackNumber, 585, 577);
								}
								if (this._wrap.l.Length > 0) {
									MelmeTro.Formatters.upper.f<RASDIALPARAMS, string>(dialParams, this._wrap.l, 1012, 906);
								}
								if (this._wrap.S.Length > 0) {
									SplitHelper.h<string, RASDIALPARAMS>(dialParams, this._wrap.S, 862, 786);
								}
								if (this._Domain.Length > 0) {
									StatementBatch.SetDialParameters<string, RASDIALPARAMS>(dialParams, this._Domain, 146, 217);
								}
							}
						}
						else {
							// With no entry name, all five local values are copied even when
							// empty.
							MelmeTro.Formatters.upper.f<RASDIALPARAMS, string>(dialParams, this._wrap.X, 540, 611);
							MelmeTro.help.odata.pg_apimetadata_rst.SetCallbackNumber<string, RASDIALPARAMS>(dialParams, this._CallbackNumber, 284, 276);
							MelmeTro.Formatters.upper.f<RASDIALPARAMS, string>(dialParams, this._wrap.l, 569, 583);
							SplitHelper.h<string, RASDIALPARAMS>(dialParams, this._wrap.S, 995, 943);
							StatementBatch.SetDialParameters<string, RASDIALPARAMS>(dialParams, this._Domain, SessionBase.RecordWriteErrorCode, 379);
						}

						// result is 0 on the empty-name path, or the RasGetEntryDialParams result
						// otherwise; any other value skips dialling and becomes the pending error.
						if (result == 0) {
							this._dialFinished = false;
							Handle = IntPtr.Zero;
							RASDIALEXTENSIONS extensions = null;
							// Extensions are passed only when some dial option bit is set, and
							// ResetState sets _wrap.q to 1, so by default they are sent. Bit 1 is
							// always included: for example, _wrap.q = 0x20 gives options 0x21.
							if (this._wrap.q != 0) {
								extensions = new RASDIALEXTENSIONS();
								MelmeTro.AppOps.WebStart.SetDialOptions<RASDIALEXTENSIONS>(extensions, 1 | (int)this._wrap.q, 62, 112);
							}

							// _wrap.gej selects the dialog path below; it is written by the
							// InteractiveDial setting and by DialWithOverride.
							if (!this._wrap.gej) {
								this.LogDebug(string.Concat("rex = ", extensions == null ? "NULL" : ValueHelper2.ConvertToString<object>(extensions, '´', 151)));
								this.LogDebug("szEntryName = {0}", SqlDialect.SelectDialParamValue<RASDIALPARAMS>(dialParams, 327, 342));
								this.LogDebug("szPhoneNumber = {0}", MelmeTro.OdataOps.ReadSPSchema.GetPhoneNumber<RASDIALPARAMS>(dialParams, 435, 417));
								this.LogDebug("szCallbackNumber = {0}", SqlDialect.SelectDialParamValue<RASDIALPARAMS>(dialParams, 481, 499));
								this.LogDebug("szUserName = {0}", MelmeTro.help.odata.pg_RSBcontinue_rst.GetUserName<RASDIALPARAMS>(dialParams, 264, 370));
								this.LogDebug("szPassword = {0}", "********");
								this.LogDebug("szDomain = {0}", StringStack.GetDomain<RASDIALPARAMS>(dialParams, 1009, 'Τ'));
								// Handle receives the new connection; progress then arrives
								// through _wrap.N, which is OnDialEvent by default.
								result = Ras.RasDial.Invoke(RawPcapSniffer.ToHandle<StructBase>(extensions, 584, 566), GetPhonebookPath(), RawPcapSniffer.ToHandle<StructBase>(dialParams, 660, 746), 0, this._wrap.N, ref Handle);
								if (result == 0) {
									// Polls until the dial is marked finished (by OnDialEvent or
									// by state 8192 below), a close sets _manuallyDisconnected, or
									// OnDialEvent clears Handle after a failure, waiting between
									// rounds.
									while (!this._dialFinished && !this._manuallyDisconnected && (Handle != IntPtr.Zero)) {
										int statusResult = Ras.RasGetConnectStatus.Invoke(Handle, RawPcapSniffer.ToHandle<StructBase>(status, 908, 1010));
										if (statusResult == 0) {
											if (8192 == (int)EventWorker.ReadConnState<RASCONNSTATUS>(status, 966, 924)) {
												this._dialFinished = true;
											}
										}

										WaitUntilDeadline();
									}

									// Saved for the hang-up action and IsSecurityBypassed; after a
									// failed dial Handle may already be zero, and then zero is
									// stored.
									this._wrap.P = Handle;
								}
								else {
									// A failed RasDial may still have produced a handle, which is
									// hung up before being cleared.
									if (Handle != IntPtr.Zero) {
										Ras.RasHangUp.Invoke(Handle);
									}

									Handle = IntPtr.Zero;
								}
							}
							else {
								// The dialog structure needs dwSize set to its marshalled size
								// before the call.
								MY_RASDIALDLG dialog = default(MY_RASDIALDLG);
								dialog.dwSize = MelmeTro.OdataOps.SaveSPSchema.GetMarshalSize<Type>(typeof(MY_RASDIALDLG), 388, 465);
								result = Ras.RasDialDlg.Invoke(GetPhonebookPath(), this._wrap.C, this._wrap.X.Length > 0 ? this._wrap.X : null, ref dialog);
								// A zero return takes the error from dialog.dwError, and any other
								// return counts as success; no handle is saved on this path.
								if (result == 0) {
									result = dialog.dwError;
								}
								else {
									result = 0;
								}
							}
						}

						break;
					}
					case OP_PB_ADDNEW: {
						// Probes the entry first: 0 means it exists, which is an error unless
						// AllowEntryOverride (_wrap.k) is on; 623 or 603 let creation go ahead;
						// any other code is thrown with its description.
						RASENTRY existing = new RASENTRY();
						int existingSize = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(existing, 'ɭ', 'ɉ');
						result = Ras.RasGetEntryProperties.Invoke(GetPhonebookPath(), this._wrap.C, RawPcapSniffer.ToHandle<StructBase>(existing, 332, 306), ref existingSize, 0, 0);
						if (result == 0) {
							if (!this._wrap.k) {
								throw new OpmlException(EntryExistsCode, "Entry already exists.");
							}
						}
						else if ((result != 623) && (result != 603)) {
							throw new OpmlException(result, DescribeError(result));
						}

						// Entry options come from GetEntryOptions, and the VPN strategy is written
						// only when ResolveEntryType gives 2.
						SecurityIdentity.FillRasEntry<RASENTRY>(this._entry, GetEntryOptions(), 521, 610);
						if (ConnectionEventSink.ResolveEntryType<RASENTRY>(this._entry, 994, 'ξ') == 2) {
							SelectIntoProcessor.SetVpnStrategy<RASENTRY>(this._entry, GetThreadUICulture(), 555, 628);
						}

						ContentTypes.SetNetProtocols<RASENTRY>(this._entry, 4, 349, 'ģ');
						FeedRepeater.SetFramingProtocol<RASENTRY>(this._entry, 1, 299, 'ĝ');
						// Device info is copied into unmanaged memory because the Ras call takes a
						// pointer and a length; with no bytes, the pointer stays zero and the
						// length is 0.
						this._entryDevInfoHandle = IntPtr.Zero;
						int devInfoSize = 0;
						if ((this._DeviceDevInfo != null) && (this._DeviceDevInfo.Length > 0)) {
							devInfoSize = this._DeviceDevInfo.Length;
							this._entryDevInfoHandle = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(devInfoSize, 775, 815);
							BridgeException.CopyBytes(this._DeviceDevInfo, 0, this._entryDevInfoHandle, devInfoSize, 892, 792);
						}

						result = Ras.RasSetEntryProperties.Invoke(GetPhonebookPath(), this._wrap.C, RawPcapSniffer.ToHandle<StructBase>(this._entry, 557, 595), MelmeTro.includes.footer_rst.GetStructSize<StructBase>(this._entry, 'A', 'e'), this._entryDevInfoHandle, devInfoSize);
						// A failed save leaves result nonzero, which finally turns into
						// PendingError; the dial parameters are then not stored.
						if (result != 0) {
							break;
						}

						// Stores the same local values as the dial parameters of the new entry.
						StatementBatch.SetDialParameters<string, RASDIALPARAMS>(dialParams, this._wrap.C, 949, 1023);
						MelmeTro.Formatters.upper.f<RASDIALPARAMS, string>(dialParams, this._wrap.X, 918, 1001);
						MelmeTro.help.odata.pg_apimetadata_rst.SetCallbackNumber<string, RASDIALPARAMS>(dialParams, this._CallbackNumber, 55, 63);
						MelmeTro.Formatters.upper.f<RASDIALPARAMS, string>(dialParams, this._wrap.l, 132, 250);
						SplitHelper.h<string, RASDIALPARAMS>(dialParams, this._wrap.S, 967, 907);
						StatementBatch.SetDialParameters<string, RASDIALPARAMS>(dialParams, this._Domain, 600, 531);
						result = Ras.RasSetEntryDialParams.Invoke(GetPhonebookPath(), RawPcapSniffer.ToHandle<StructBase>(dialParams, 96, 30), false);
						// An earlier pending error is kept rather than overwritten.
						if ((result != 0) && (PendingError == null)) {
							PendingError = new OpmlException(result, DescribeError(result));
						}

						break;
					}
					case OP_ENTRY_DELETE: {
						// A result of 123 counts as success; any other nonzero result becomes the
						// pending error.
						result = Ras.RasDeleteEntry.Invoke(GetPhonebookPath(), this._wrap.C);
						if (result == 123) {
							result = 0;
						}

						break;
					}
					case OP_HANGUP: {
						// Acts only when a successful dial stored a handle. Unlike close, it works
						// on _wrap.P rather than Handle and also sets _dialFinished.
						if (this._wrap.P != IntPtr.Zero) {
							Ras.RasHangUp.Invoke(this._wrap.P);
							do {
								WaitUntilDeadline();
								disconnected = InvalidHandleError == Ras.RasGetConnectStatus.Invoke(this._wrap.P, RawPcapSniffer.ToHandle<StructBase>(status, 119, 9));
								if (disconnected) {
									RaiseProgress(8193, 0, "Disconnected", "OK");
								}
								else {
									string errorText = DescribeError(MelmeTro.help.odata.pg_RSBcheck_rst.GetErrorCode<RASCONNSTATUS>(status, '̾', 856));
									string stateText = DescribeState(EventWorker.ReadConnState<RASCONNSTATUS>(status, 131, 217));
									RaiseProgress((int)EventWorker.ReadConnState<RASCONNSTATUS>(status, 179, 233), MelmeTro.help.odata.pg_RSBcheck_rst.GetErrorCode<RASCONNSTATUS>(status, 'ţ', 261), errorText, stateText);
								}
							} while (!disconnected);

							this._wrap.P = IntPtr.Zero;
							this._dialFinished = true;
						}

						break;
					}
					case OP_ENUM_ENTRIES: {
						// The buffer first holds one structure whose first 32-bit value is the
						// structure size, as the Ras enumerate calls expect. A 603 result means
						// more space is needed; bufferSize then holds the size for the single
						// retry.
						RASENTRYNAME entryName = new RASENTRYNAME();
						bufferSize = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(entryName, 'Ń', 'ŧ');
						IntPtr entryBuffer = MultipleResultSet2.AllocateLocal(MelmeTro.includes.footer_rst.GetStructSize<StructBase>(entryName, 'Û', 'ÿ'), 898, 943);
						MelmeTro.src.setPageRecordsCount_rst.WriteInt32ToMemory(entryBuffer, 0, MelmeTro.includes.footer_rst.GetStructSize<StructBase>(entryName, 'Ǔ', 'Ƿ'), 262, 350);
						entryCount = 0;
						result = Ras.RasEnumEntries.Invoke(null, GetPhonebookPath(), entryBuffer, ref bufferSize, out entryCount);
						if (result == 603) {
							CipherRecordSink.y(ref entryBuffer, 210, 'Ý');
							entryBuffer = MultipleResultSet2.AllocateLocal(bufferSize, 375, 346);
							MelmeTro.src.setPageRecordsCount_rst.WriteInt32ToMemory(entryBuffer, 0, MelmeTro.includes.footer_rst.GetStructSize<StructBase>(entryName, 'ɔ', 'ɰ'), 690, 746);
							result = Ras.RasEnumEntries.Invoke(null, GetPhonebookPath(), entryBuffer, ref bufferSize, out entryCount);
						}

						if (result == 0) {
							// Each entry is viewed by pointing entryName at the value
							// ProtocolBase.ComputeChecksum gives for entryBuffer plus the
							// structure size times index; with a 100-byte structure, the third
							// entry starts 200 bytes in.
							for (index = 0; index < entryCount; index++) {
								CryptoTransformBase.AssignEntryPointer<RASENTRYNAME>(entryName, new IntPtr(ProtocolBase.ComputeChecksum(entryBuffer, 802, '̴') + MelmeTro.includes.footer_rst.GetStructSize<StructBase>(entryName, 'ˋ', '˯') * index), 720, 740);
								this.RaiseLog(BitWriter2.f<RASENTRYNAME>(entryName, 557, 617));
							}
						}
						else {
							// A failed listing is also reported through SetError with code 202 and
							// the Ras result inside the message.
							this.SetError(new OpmlException(202, string.Concat("Cannot list phonebook (", result, ").")));
						}

						// entryName is detached from the buffer before the buffer is freed.
						CryptoTransformBase.AssignEntryPointer<RASENTRYNAME>(entryName, IntPtr.Zero, 704, 756);
						CipherRecordSink.y(ref entryBuffer, 469, 'ǚ');
						break;
					}
					case OP_ENUM_CONNECTIONS: {
						// Uses the same two-pass buffer sizing as the entry list; each
						// connection's dwSize is written into its own slot before its status is
						// read and reported through RaiseConnected.
						RASCONN connection = new RASCONN();
						bufferSize = MelmeTro.includes.footer_rst.GetStructSize<StructBase>(connection, '¯', '\u008B');
						IntPtr connectionBuffer = MultipleResultSet2.AllocateLocal(MelmeTro.includes.footer_rst.GetStructSize<StructBase>(connection, 'å', 'Á'), 634, 599);
						Marshal.WriteInt32(connectionBuffer, 0, MelmeTro.includes.footer_rst.GetStructSize<StructBase>(connection, '̒', '̶'));
						entryCount = 0;
						result = Ras.RasEnumConnections.Invoke(connectionBuffer, ref bufferSize, out entryCount);
						if (result == 603) {
							NSSystem.FreeHLocal(ref connectionBuffer);
							connectionBuffer = NSSystem.AllocHLocal(bufferSize);
							Marshal.WriteInt32(connectionBuffer, 0, ((StructBase)connection).dwSize);
							result = Ras.RasEnumConnections.Invoke(connectionBuffer, ref bufferSize, out entryCount);
						}

						if (result == 0) {
							for (index = 0; index < entryCount; index++) {
								connection.ptr = new IntPtr((long)connectionBuffer + ((StructBase)connection).dwSize * index);
								Marshal.WriteInt32((IntPtr)(StructBase)connection, 0, ((StructBase)connection).dwSize);
								Ras.RasGetConnectStatus.Invoke(connection.hrasConn, (IntPtr)(StructBase)status);
								this.RaiseConnected(connection.hrasConn, connection.szEntryName, status.szDeviceName, status.szDeviceType, DescribeState(status.RasConnState));
							}

							// Detached from the buffer before the buffer is freed.
							connection.ptr = IntPtr.Zero;
						}

						NSSystem.FreeHLocal(ref connectionBuffer);
						break;
					}
					case OP_ENUM_DEVICES: {
						// Besides 603, a reported size larger than one structure also triggers the
						// larger second buffer, so several devices are read in the retry.
						RASDEVINFO device = new RASDEVINFO();
						bufferSize = ((StructBase)device).dwSize;
						IntPtr deviceBuffer = NSSystem.AllocHLocal(bufferSize);
						Marshal.WriteInt32(deviceBuffer, 0, ((StructBase)device).dwSize);
						entryCount = 0;
						result = Ras.RasEnumDevices.Invoke(deviceBuffer, ref bufferSize, out entryCount);
						if ((result == 603) || (bufferSize > ((StructBase)device).dwSize)) {
							NSSystem.FreeHLocal(ref deviceBuffer);
							deviceBuffer = NSSystem.AllocHLocal(bufferSize);
							Marshal.WriteInt32(deviceBuffer, 0, ((StructBase)device).dwSize);
							result = Ras.RasEnumDevices.Invoke(deviceBuffer, ref bufferSize, out entryCount);
						}

						if (result == 0) {
							for (index = 0; index < entryCount; index++) {
								device.ptr = new IntPtr((long)deviceBuffer + ((StructBase)device).dwSize * index);
								// Each device's name and type go out through RaiseStatus.
								this.RaiseStatus(device.szDeviceName, device.szDeviceType);
							}

							device.ptr = IntPtr.Zero;
						}

						NSSystem.FreeHLocal(ref deviceBuffer);
						break;
					}
				}
			}
			catch (Exception exception) {
				SetError(exception);
				if ((action == OP_CONNECT) && (Handle != IntPtr.Zero)) {
					Ras.RasHangUp.Invoke(Handle);
					Handle = IntPtr.Zero;
				}

				if (this._entryDevInfoHandle != IntPtr.Zero) {
					Marshal.FreeHGlobal(this._entryDevInfoHandle);
					this._entryDevInfoHandle = IntPtr.Zero;
				}
			}
			finally {
				// Runs after every action so the device-info buffer does not outlive it, even when
				// the catch block has already freed it.
				if (this._entryDevInfoHandle != IntPtr.Zero) {
					Marshal.FreeHGlobal(this._entryDevInfoHandle);
					this._entryDevInfoHandle = IntPtr.Zero;
				}

				// Resetting the marker lets the next action pass the busy check, whatever this one
				// did.
				this._wrap.o = 0;
				// A nonzero Ras result becomes PendingError with DescribeError's text unless an
				// error is already pending; for example, 676 gives "The line is busy.".
				if ((result != 0) && (PendingError == null)) {
					PendingError = new OpmlException(result, DescribeError(result));
				}

				base.ThrowPendingErrors();
				((SessionBase)this).ThrowPendingErrors();
			}
		}

		/// <summary>
		/// Interrupting the session runs the close action, which the busy check allows even while a
		/// connect is running.
		/// </summary>
		internal override void RaiseInterrupted() {
			this.RunAction(OP_CLOSE);
		}

		/// <summary>
		/// Runs the connect action, which dials the selected entry, or shows the dial dialog when
		/// _wrap.gej is set.
		/// </summary>
		public void Disconnect() {
			this.RunAction(OP_CONNECT);
		}

		public void CreateEntry() {
			this.RunAction(OP_PB_ADDNEW);
		}

		public void DeleteEntry() {
			this.RunAction(OP_ENTRY_DELETE);
		}

		/// <summary>
		/// Hangs up only the connection stored in _wrap.P by the last successful dial.
		/// </summary>
		public void HangUpAll() {
			this.RunAction(OP_HANGUP);
		}

		public void ListConnections() {
			this.RunAction(OP_ENUM_CONNECTIONS);
		}

		public void ListDevices() {
			this.RunAction(OP_ENUM_DEVICES);
		}

		public void ListEntries() {
			this.RunAction(OP_ENUM_ENTRIES);
		}

		/// <summary>
		/// Forces the dialog path for one connect and restores the previous _wrap.gej afterwards,
		/// even if the connect throws.
		/// </summary>
		public void DialWithOverride() {
			bool interactive = this._wrap.gej;
			try {
				this._wrap.gej = true;
				this.RunAction(OP_CONNECT);
			}
			finally {
				this._wrap.gej = interactive;
			}

		}

		/// <summary>
		/// Restores defaults for the text settings, the dial options (_wrap.q = 1), the marker and
		/// _wrap.gej, and provides a fresh entry. _overrideEntrySettings, _wrap.k, _wrap.D,
		/// _wrap.i, _createOptions, _DeviceDevInfo and _outputDebug keep their values.
		/// </summary>
		private void ResetState() {
			this._wrap.o = 0;
			this._CallbackNumber = "";
			this._Domain = "";
			this._wrap.S = "";
			this._DataSource = "";
			this._wrap.C = "";
			this._wrap.X = "";
			this._wrap.l = "";
			this._wrap.q = 1;
			this._wrap.gej = false;
			this._entry = new RASENTRY();
			// The callback is installed only when _wrap.N is null, so repeated resets do not add
			// OnDialEvent to the delegate again.
			if (this._wrap.N == null) {
				this._wrap.N = new RasDialFunc(OnDialEvent);
			}
		}

		/// <summary>
		/// Handles dial notifications under SyncRoot. Each marked message raises a progress event.
		/// States 4096–4099 or 601–801, or any nonzero error, count as failure, and states 8192 or
		/// 8193 mark the dial finished. On failure it records a DialErrorCode error, hangs up
		/// Handle, clears it and marks the dial finished, which ends the polling loop in
		/// PerformAction.
		/// </summary>
		internal void OnDialEvent(int message, int state, int error) {
			lock (SyncRoot) {
				if (message == CallbackMarker) {
					string stateText = DescribeState((RASCONNSTATE)state);
					string errorText = DescribeError(error);
					this.RaiseProgress(state, error, stateText, errorText);
					bool failed = false;
					// States 17 and below are neither failures nor finishing states here; only a
					// nonzero error can make them fail.
					if (state > 17) {
						switch (state) {
							case 4096:
							case 4097:
							case 4098:
							case 4099:
							{
								failed = true;
								break;
							}
							case 8192:
							case 8193:
							{
								this._dialFinished = true;
								break;
							}
							default:
							{
								if ((state > 600) && (state <= 801)) {
									failed = true;
								}
								break;
							}
						}
					}

					if (failed || (error != 0)) {
						string text = "Error dialing phonebook entry ({0}): {1}";
						// Example: state 0 with error 678 gives "Error dialing phonebook entry
						// (678): There is no answer."; a state in 601..801 instead reports the
						// state number with its DescribeState text.
						if ((state > 600) && (state <= 801)) {
							text = string.Format(text, state, stateText);
						}
						else {
							text = string.Format(text, error, errorText);
						}

						this.SetError(new OpmlException(DialErrorCode, text));
						// Handle is hung up and zeroed so the connect loop, which checks Handle,
						// stops.
						Ras.RasHangUp.Invoke(Handle);
						Handle = IntPtr.Zero;
						this._dialFinished = true;
					}
				}
			}
		}

		/// <summary>
		/// Returns _DataSource as the phonebook path only on Win32NT platforms and only when it is
		/// nonempty; otherwise null, which every Ras call here receives as its phonebook argument.
		/// </summary>
		private string GetPhonebookPath() {
			string path;
			if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
				if (this._DataSource.Length > 0)
					path = this._DataSource;
				else
					path = null;
			}
			else {
				path = null;
			}

			return path;
		}

		/// <summary>
		/// Maps each listed connection state to fixed text; a state not listed gets "no description
		/// available".
		/// </summary>
		private string DescribeState(RASCONNSTATE st) {
			String Result;
			switch (st) {
				case RASCONNSTATE.RASCS_OpenPort:
					Result = "open port";
					break;
				case RASCONNSTATE.RASCS_PortOpened:
					Result = "port opened";
					break;
				case RASCONNSTATE.RASCS_ConnectDevice:
					Result = "connect device";
					break;
				case RASCONNSTATE.RASCS_DeviceConnected:
					Result = "device connected";
					break;
				case RASCONNSTATE.RASCS_AllDevicesConnected:
					Result = "all devices connected";
					break;
				case RASCONNSTATE.RASCS_Authenticate:
					Result = "authenticate";
					break;
				case RASCONNSTATE.RASCS_AuthNotify:
					Result = "authenticate: notify";
					break;
				case RASCONNSTATE.RASCS_AuthRetry:
					Result = "authentication: retry";
					break;
				case RASCONNSTATE.RASCS_AuthCallback:
					Result = "authentication: callback";
					break;
				case RASCONNSTATE.RASCS_AuthChangePassword:
					Result = "authentication: change password";
					break;
				case RASCONNSTATE.RASCS_AuthProject:
					Result = "authentication: project";
					break;
				case RASCONNSTATE.RASCS_AuthLinkSpeed:
					Result = "authentication: link speed";
					break;
				case RASCONNSTATE.RASCS_AuthAck:
					Result = "authentication: acknowledge";
					break;
				case RASCONNSTATE.RASCS_ReAuthenticate:
					Result = "reauthentication";
					break;
				case RASCONNSTATE.RASCS_Authenticated:
					Result = "authenticated";
					break;
				case RASCONNSTATE.RASCS_PrepareForCallback:
					Result = "prepare for callback";
					break;
				case RASCONNSTATE.RASCS_WaitForModemReset:
					Result = "wait for modem reset";
					break;
				case RASCONNSTATE.RASCS_WaitForCallback:
					Result = "wait for modem callback";
					break;
				case RASCONNSTATE.RASCS_Projected:
					Result = "projected";
					break;
				case RASCONNSTATE.RASCS_StartAuthentication:
					Result = "start authentication";
					break;
				case RASCONNSTATE.RASCS_CallbackComplete:
					Result = "callback complete";
					break;
				case RASCONNSTATE.RASCS_LogonNetwork:
					Result = "logon network";
					break;
				case RASCONNSTATE.RASCS_Interactive:
					Result = "interactive";
					break;
				case RASCONNSTATE.RASCS_RetryAuthentication:
					Result = "retry authentication";
					break;
				case RASCONNSTATE.RASCS_CallbackSetByCaller:
					Result = "callback set by Caller";
					break;
				case RASCONNSTATE.RASCS_PasswordExpired:
					Result = "password expired";
					break;
				case RASCONNSTATE.RASCS_Connected:
					Result = "connected";
					break;
				case RASCONNSTATE.RASCS_Disconnected:
					Result = "disconnected";
					break;
				default:
					Result = "no description available";
					break;
			}

			return Result;
		}

		private String FormatAddress(int n) {
			string address;
			byte[] bs = AsnInteger.GetIntegerBytes(n, 801, 836);
			if (((bs[0] == 0) && (bs[1] == 0)) && ((bs[2] == 0) && (bs[3] == 0))) {
				address = "";
			}
			else {
				address = string.Format("{0}.{1}.{2}.{3}", new object[] {bs[0], bs[1], bs[2], bs[3]});
			}

			return address;
		}

		private int ParseAddress(string v) {
			string[] sp = v.Split('.');
			byte[] bs;
			int result;
			bs = new byte[4];
			if (sp.Length != 4) {
				result = BitConverter.ToInt32(bs, 0);
			}
			else {
				bs[0] = byte.Parse(sp[0]);
				bs[1] = byte.Parse(sp[1]);
				bs[2] = byte.Parse(sp[2]);
				bs[3] = byte.Parse(sp[3]);
				result = BitConverter.ToInt32(bs, 0);
			}

			return result;
		}

		/// <summary>
		/// A nonzero CreateEntryOptions value is used as is, and setting it back to 0 returns to
		/// the computed set. The computed set always has 0x200. It adds 0x10 when _wrap.D
		/// (UseRemoteDefaultGateway) is on, 0x4 for a nonempty ThrowPendingErrors address, 0x2 for
		/// a nonempty GetEntryPhone address, and 0x1000 when ResolveEntryType gives 2. Example:
		/// _wrap.D on and only the phone address set gives 0x212.
		/// </summary>
		private int GetEntryOptions() {
			int options;
			if (_createOptions != 0) {
				options = _createOptions;
			}
			else {
				options = 0;
				if (this._wrap.D) {
					options |= (int) 0x10;
				}

				options |= (int) 0x200;
				if (this.ThrowPendingErrors().Length > 0) {
					options |= (int) 0x4;
				}

				if (this.GetEntryPhone().Length > 0) {
					options |= (int) 0x2;
				}

				if (ConnectionEventSink.ResolveEntryType<RASENTRY>(this._entry, 422, 'Ǻ') == 2) {
					options |= (int) 0x1000;
				}
			}


			return options;
		}

		/// <summary>
		/// Returns fixed text for 0, for each code from 600 to 805, and for 900 to 955 except 947.
		/// Any other code is passed to WrapperNode.BuildMessage for its text.
		/// </summary>
		public static string DescribeError(int code) {
			string Result;
			switch (code) {
				case 600:
					Result = "An operation is pending.";
					break;
				case 601:
					Result = "The port handle is invalid.";
					break;
				case 602:
					Result = "The port is already open.";
					break;
				// 603 is the result on which SavePhonebookEntry and the enumerate actions resize
				// and retry.
				case 603:
					Result = "Caller's buffer is too small.";
					break;
				case 604:
					Result = "Wrong information specified.";
					break;
				case 605:
					Result = "Cannot set port information.";
					break;
				case 606:
					Result = "The port is not connected.";
					break;
				case 607:
					Result = "The event is invalid.";
					break;
				case 608:
					Result = "The device does not exist.";
					break;
				case 609:
					Result = "The device type does not exist.";
					break;
				case 610:
					Result = "The buffer is invalid.";
					break;
				case 611:
					Result = "The route is not available.";
					break;
				case 612:
					Result = "The route is not allocated.";
					break;
				case 613:
					Result = "Invalid compression specified.";
					break;
				case 614:
					Result = "Out of buffers.";
					break;
				case 615:
					Result = "The port was not found.";
					break;
				case 616:
					Result = "An asynchronous request is pending.";
					break;
				case 617:
					Result = "The port or device is already disconnecting.";
					break;
				case 618:
					Result = "The port is not open.";
					break;
				case 619:
					Result = "The port is disconnected.";
					break;
				case 620:
					Result = "There are no endpoints.";
					break;
				case 621:
					Result = "Cannot open the phone book file.";
					break;
				case 622:
					Result = "Cannot load the phone book file.";
					break;
				// The create action treats 623 as permission to go ahead, since the entry does not
				// exist yet.
				case 623:
					Result = "Cannot find the phone book entry.";
					break;
				case 624:
					Result = "Cannot write the phone book file.";
					break;
				case 625:
					Result = "Invalid information found in the phone book.";
					break;
				case 626:
					Result = "Cannot load a string.";
					break;
				case 627:
					Result = "Cannot find key.";
					break;
				case 628:
					Result = "The port was disconnected.";
					break;
				case 629:
					Result = "The port was disconnected by the remote machine.";
					break;
				case 630:
					Result = "The port was disconnected due to hardware failure.";
					break;
				case 631:
					Result = "The port was disconnected by the user.";
					break;
				case 632:
					Result = "The structure size is incorrect.";
					break;
				case 633:
					Result = "The port is already in use or is not configured for Remote Access dialout.";
					break;
				case 634:
					Result = "Cannot register your computer on the remote network.";
					break;
				case 635:
					Result = "Unknown error.";
					break;
				case 636:
					Result = "The wrong device is attached to the port.";
					break;
				case 637:
					Result = "The string could not be converted.";
					break;
				case 638:
					Result = "The request has timed out.";
					break;
				case 639:
					Result = "No asynchronous net available.";
					break;
				case 640:
					Result = "A NetBIOS error has occurred.";
					break;
				case 641:
					Result = "The server cannot allocate NetBIOS resources needed to support the client.";
					break;
				case 642:
					Result = "One of your NetBIOS names is already registered on the remote network.";
					break;
				case 643:
					Result = "A network adapter at the server failed.";
					break;
				case 644:
					Result = "You will not receive network message popups.";
					break;
				case 645:
					Result = "Internal authentication error.";
					break;
				case 646:
					Result = "The account is not permitted to log on at this time of day.";
					break;
				case 647:
					Result = "The account is disabled.";
					break;
				case 648:
					Result = "The password has expired.";
					break;
				case 649:
					Result = "The account does not have Remote Access permission.";
					break;
				case 650:
					Result = "The Remote Access server is not responding.";
					break;
				case 651:
					Result = "Your modem (or other connecting device) has reported an error.";
					break;
				case 652:
					Result = "Unrecognized response from the device.";
					break;
				case 653:
					Result = "A macro required by the device was not found in the device .INF file section.";
					break;
				case 654:
					Result = "A command or response in the device .INF file section refers to an undefined macro";
					break;
				case 655:
					Result = "The <message> macro was not found in the device .INF file section.";
					break;
				case 656:
					Result = "The <defaultoff> macro in the device .INF file section contains an undefined macro";
					break;
				case 657:
					Result = "The device .INF file could not be opened.";
					break;
				case 658:
					Result = "The device name in the device .INF or media .INI file is too long.";
					break;
				case 659:
					Result = "The media .INI file refers to an unknown device name.";
					break;
				case 660:
					Result = "The device .INF file contains no responses for the command.";
					break;
				case 661:
					Result = "The device .INF file is missing a command.";
					break;
				case 662:
					Result = "Attempted to set a macro not listed in device .INF file section.";
					break;
				case 663:
					Result = "The media .INI file refers to an unknown device type.";
					break;
				case 664:
					Result = "Cannot allocate memory.";
					break;
				case 665:
					Result = "The port is not configured for Remote Access.";
					break;
				case 666:
					Result = "Your modem (or other connecting device) is not functioning.";
					break;
				case 667:
					Result = "Cannot read the media .INI file.";
					break;
				case 668:
					Result = "The connection dropped.";
					break;
				case 669:
					Result = "The usage parameter in the media .INI file is invalid.";
					break;
				case 670:
					Result = "Cannot read the section name from the media .INI file.";
					break;
				case 671:
					Result = "Cannot read the device type from the media .INI file.";
					break;
				case 672:
					Result = "Cannot read the device name from the media .INI file.";
					break;
				case 673:
					Result = "Cannot read the usage from the media .INI file.";
					break;
				case 674:
					Result = "Cannot read the maximum connection BPS rate from the media .INI file.";
					break;
				case 675:
					Result = "Cannot read the maximum carrier BPS rate from the media .INI file.";
					break;
				case 676:
					Result = "The line is busy.";
					break;
				case 677:
					Result = "A person answered instead of a modem.";
					break;
				case 678:
					Result = "There is no answer.";
					break;
				case 679:
					Result = "Cannot detect carrier.";
					break;
				case 680:
					Result = "There is no dial tone.";
					break;
				case 681:
					Result = "General error reported by device.";
					break;
				case 682:
					Result = "ERROR WRITING SECTIONNAME";
					break;
				case 683:
					Result = "ERROR WRITING DEVICETYPE";
					break;
				case 684:
					Result = "ERROR WRITING DEVICENAME";
					break;
				case 685:
					Result = "ERROR WRITING MAXCONNECTBPS";
					break;
				case 686:
					Result = "ERROR WRITING MAXCARRIERBPS";
					break;
				case 687:
					Result = "ERROR WRITING USAGE";
					break;
				case 688:
					Result = "ERROR WRITING DEFAULTOFF";
					break;
				case 689:
					Result = "ERROR READING DEFAULTOFF";
					break;
				case 690:
					Result = "ERROR EMPTY INI FILE";
					break;
				case 691:
					Result = "Access denied because username and/or password is invalid on the domain.";
					break;
				case 692:
					Result = "Hardware failure in port or attached device.";
					break;
				case 693:
					Result = "ERROR NOT BINARY MACRO";
					break;
				case 694:
					Result = "ERROR DCB NOT FOUND";
					break;
				case 695:
					Result = "ERROR STATE MACHINES NOT STARTED";
					break;
				case 696:
					Result = "ERROR STATE MACHINES ALREADY STARTED";
					break;
				case 697:
					Result = "ERROR PARTIAL RESPONSE LOOPING";
					break;
				case 698:
					Result = "A response keyname in the device .INF file is not in the expected format.";
					break;
				case 699:
					Result = "The device response caused buffer overflow.";
					break;
				case 700:
					Result = "The expanded command in the device .INF file is too long.";
					break;
				case 701:
					Result = "The device moved to a BPS rate not supported by the COM driver.";
					break;
				case 702:
					Result = "Device response received when none expected.";
					break;
				case 703:
					Result = "ERROR INTERACTIVE MODE";
					break;
				case 704:
					Result = "ERROR BAD CALLBACK NUMBER";
					break;
				case 705:
					Result = "ERROR INVALID AUTH STATE";
					break;
				case 706:
					Result = "ERROR WRITING INITBPS";
					break;
				case 707:
					Result = "X.25 diagnostic indication.";
					break;
				case 708:
					Result = "The account has expired.";
					break;
				case 709:
					Result = "Error changing password on domain.";
					break;
				case 710:
					Result = "Serial overrun errors were detected while communicating with your modem.";
					break;
				case 711:
					Result = "RasMan initialization failure. Check the event log.";
					break;
				case 712:
					Result = "Biplex port is initializing. Wait a few seconds and redial.";
					break;
				case 713:
					Result = "No active ISDN lines are available.";
					break;
				case 714:
					Result = "Not enough ISDN channels are available to make the call.";
					break;
				case 715:
					Result = "Too many errors occurred because of poor phone line quality.";
					break;
				case 716:
					Result = "The Remote Access IP configuration is unusable.";
					break;
				case 717:
					Result = "No IP addresses are available in the static pool of Remote Access IP addresses.";
					break;
				case 718:
					Result = "PPP timeout.";
					break;
				case 719:
					Result = "PPP terminated by remote machine.";
					break;
				case 720:
					Result = "No PPP control protocols configured.";
					break;
				case 721:
					Result = "Remote PPP peer is not responding.";
					break;
				case 722:
					Result = "The PPP packet is invalid.";
					break;
				case 723:
					Result = "The phone number, including prefix and suffix, is too long.";
					break;
				case 724:
					Result = "The IPX protocol cannot dial-out on the port because the computer is an IPX router.";
					break;
				case 725:
					Result = "The IPX protocol cannot dial-in on the port because the IPX router is not installed.";
					break;
				case 726:
					Result = "The IPX protocol cannot be used for dial-out on more than one port at a time.";
					break;
				case 727:
					Result = "Cannot access TCPCFG.DLL.";
					break;
				case 728:
					Result = "Cannot find an IP adapter bound to Remote Access.";
					break;
				case 729:
					Result = "SLIP cannot be used unless the IP protocol is installed.";
					break;
				case 730:
					Result = "Computer registration is not complete.";
					break;
				case 731:
					Result = "The protocol is not configured.";
					break;
				case 732:
					Result = "The PPP negotiation is not converging.";
					break;
				case 733:
					Result = "The PPP control protocol for this network protocol is not available on the server.";
					break;
				case 734:
					Result = "The PPP link control protocol terminated..";
					break;
				case 735:
					Result = "The requested address was rejected by the server..";
					break;
				case 736:
					Result = "The remote computer terminated the control protocol.";
					break;
				case 737:
					Result = "Loopback detected..";
					break;
				case 738:
					Result = "The server did not assign an address.";
					break;
				case 739:
					Result = "The remote server cannot use the Windows NT encrypted password.";
					break;
				case 740:
					Result = "The TAPI devices configured for Remote Access failed to initialize or were not installed correctly.";
					break;
				case 741:
					Result = "The local computer does not support encryption.";
					break;
				case 742:
					Result = "The remote server does not support encryption.";
					break;
				case 743:
					Result = "The remote server requires encryption.";
					break;
				case 744:
					Result = "Cannot use the IPX net number assigned by the remote server. Check the event log.";
					break;
				case 745:
					Result = "ERROR_INVALID_SMM";
					break;
				case 746:
					Result = "ERROR_SMM_UNINITIALIZED";
					break;
				case 747:
					Result = "ERROR_NO_MAC_FOR_PORT";
					break;
				case 748:
					Result = "ERROR_SMM_TIMEOUT";
					break;
				case 749:
					Result = "ERROR_BAD_PHONE_NUMBER";
					break;
				case 750:
					Result = "ERROR_WRONG_MODULE";
					break;
				case 751:
					Result =
						"The callback number contains an invalid character. Only the following 18 characters are allowed: 0 to 9, T, P, W, (, ), -, @, and space";
					break;
				case 752:
					Result = "A syntax error was encountered while processing a script.";
					break;
				case 753:
					Result = "The connection could not be disconnected because it was created by the multi-protocol router.";
					break;
				case 754:
					Result = "The system could not find the multi-link bundle.";
					break;
				case 755:
					Result =
						"The system cannot perform automated dial because this connection has a custom dialer specified.";
					break;
				case 756:
					Result = "This connection is already being dialed.";
					break;
				case 757:
					Result =
						"Remote Access Services could not be started automatically. Additional information is provided in the event log.";
					break;
				case 758:
					Result = "Internet Connection Sharing is already enabled on the connection.";
					break;
				case 759:
					Result = "An error occurred while the existing Internet Connection Sharing settings were being changed.";
					break;
				case 760:
					Result = "An error occurred while routing capabilities were being enabled.";
					break;
				case 761:
					Result = "An error occurred while Internet Connection Sharing was being enabled for the connection.";
					break;
				case 762:
					Result = "An error occurred while the local network was being configured for sharing.";
					break;
				case 763:
					Result =
						"Internet Connection Sharing cannot be enabled. There is more than one LAN connection other than the connection to be shared.";
					break;
				case 764:
					Result = "No smart card reader is installed.";
					break;
				case 765:
					Result =
						"Internet Connection Sharing cannot be enabled. A LAN connection is already configured with the IP address that is required for automatic IP addressing.";
					break;
				case 766:
					Result =
						"A certificate could not be found. Connections that use the L2TP protocol over IPSec require the installation of a machine certificate, also known as a computer certificate.";
					break;
				case 767:
					Result =
						"Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network has more than one IP address configured. Please reconfigure the LAN connection with a single IP address before enabling Internet Connection Sharing.";
					break;
				case 768:
					Result = "The connection attempt failed because of failure to encrypt data.";
					break;
				case 769:
					Result = "The specified destination is not reachable.";
					break;
				case 770:
					Result = "The remote computer rejected the connection attempt.";
					break;
				case 771:
					Result = "The connection attempt failed because the network is busy.";
					break;
				case 772:
					Result = "The remote computer's network hardware is incompatible with the type of call requested.";
					break;
				case 773:
					Result = "The connection attempt failed because the destination number has changed.";
					break;
				case 774:
					Result = "The connection attempt failed because of a temporary failure. Try connecting again.";
					break;
				case 775:
					Result = "The call was blocked by the remote computer.";
					break;
				case 776:
					Result = "The call could not be connected because the remote computer has invoked the Do Not Disturb feature.";
					break;
				case 777:
					Result = "The connection attempt failed because the modem (or other connecting device on the remote computer is out of order.";
					break;
				case 778:
					Result = "It was not possible to verify the identity of the server.";
					break;
				case 779:
					Result = "To dial out using this connection you must use a smart card.";
					break;
				case 780:
					Result = "An attempted function is not valid for this connection.";
					break;
				case 781:
					Result =
						"The connection requires a certificate, and no valid certificate was found. For further assistance, click More Info or search Help and Support Center for this error number.";
					break;
				case 782:
					Result =
						"Internet Connection Sharing (ICS and Internet Connection Firewall (ICF cannot be enabled because Routing and Remote Access has been enabled on this computer. To enable ICS or ICF, first disable Routing and Remote Access. For more information about Routing and Remote Access, ICS, or ICF, see Help and Support.";
					break;
				case 783:
					Result =
						"Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network is either not present, or is disconnected from the network. Please ensure that the LAN adapter is connected before enabling Internet Connection Sharing.";
					break;
				case 784:
					Result =
						"You cannot dial using this connection at logon time, because it is configured to use a user name different than the one on the smart card. If you want to use it at logon time, you must configure it to use the user name on the smart card.";
					break;
				case 785:
					Result =
						"You cannot dial using this connection at logon time, because it is not configured to use a smart card. If you want to use it at logon time, you must edit the properties of this connection so that it uses a smart card.";
					break;
				case 786:
					Result =
						"The L2TP connection attempt failed because there is no valid machine certificate on your computer for security authentication.";
					break;
				case 787:
					Result =
						"The L2TP connection attempt failed because the security layer could not authenticate the remote computer.";
					break;
				case 788:
					Result =
						"The L2TP connection attempt failed because the security layer could not negotiate compatible parameters with the remote computer.";
					break;
				case 789:
					Result =
						"The L2TP connection attempt failed because the security layer encountered a processing error during initial negotiations with the remote computer.";
					break;
				case 790:
					Result =
						"The L2TP connection attempt failed because certificate validation on the remote computer failed.";
					break;
				case 791:
					Result = "The L2TP connection attempt failed because security policy for the connection was not found.";
					break;
				case 792:
					Result = "The L2TP connection attempt failed because security negotiation timed out.";
					break;
				case 793:
					Result = "The L2TP connection attempt failed because an error occurred while negotiating security.";
					break;
				case 794:
					Result = "The Framed Protocol RADIUS attribute for this user is not PPP.";
					break;
				case 795:
					Result = "The Tunnel Type RADIUS attribute for this user is not correct.";
					break;
				case 796:
					Result = "The Service Type RADIUS attribute for this user is neither Framed nor Callback Framed.";
					break;
				case 797:
					Result =
						"A connection to the remote computer could not be established because the modem was not found or was busy. For further assistance, click More Info or search Help and Support Center for this error number.";
					break;
				case 798:
					Result = "A certificate could not be found that can be used with this Extensible Authentication Protocol.";
					break;
				case 799:
					Result =
						"Internet Connection Sharing (ICS cannot be enabled due to an IP address conflict on the network. ICS requires the host be configured to use 192.168.0.1. Please ensure that no other client on the network is configured to use 192.168.0.1.";
					break;
				case 800:
					Result =
						"Unable to establish the VPN connection. The VPN server may be unreachable, or security parameters may not be configured properly for this connection.";
					break;
				case 801:
					Result =
						"This connection is configured to validate the identity of the access server, but Windows cannot verify the digital certificate sent by the server.";
					break;
				case 802:
					Result =
						"The card supplied was not recognized. Please check that the card is inserted correctly, and fits tightly.";
					break;
				case 803:
					Result = "The PEAP configuration stored in the session cookie does not match the current session configuration.";
					break;
				case 804:
					Result = "The PEAP identity stored in the session cookie does not match the current identity.";
					break;
				case 805:
					Result =
						"You cannot dial using this connection at logon time, because it is configured to use logged on user's credentials.";
					break;
				case 0:
					Result = "Success.";
					break;
				case 900:
					Result = "The router is not running.";
					break;
				case 901:
					Result = "The interface is already connected.";
					break;
				case 902:
					Result = "The specified protocol identifier is not known to the router.";
					break;
				case 903:
					Result = "The Demand-dial Interface Manager is not running.";
					break;
				case 904:
					Result = "An interface with this name is already registered with the router.";
					break;
				case 905:
					Result = "An interface with this name is not registered with the router.";
					break;
				case 906:
					Result = "The interface is not connected.";
					break;
				case 907:
					Result = "The specified protocol is stopping.";
					break;
				case 908:
					Result = "The interface is connected and hence cannot be deleted.";
					break;
				case 909:
					Result = "The interface credentials have not been set.";
					break;
				case 910:
					Result = "This interface is already in the process of connecting.";
					break;
				case 911:
					Result = "An update of routing information on this interface is already in progress.";
					break;
				case 912:
					Result =
						"The interface configuration in invalid. There is already another interface that is connected to the same interface on the remote router.";
					break;
				case 913:
					Result = "A Remote Access Client attempted to connect over a port that was reserved for Routers only.";
					break;
				case 914:
					Result = "A Demand Dial Router attempted to connect over a port that was reserved for Remote Access Clients only.";
					break;
				case 915:
					Result = "The client interface with this name already exists and is currently connected.";
					break;
				case 916:
					Result = "The interface is in a disabled state.";
					break;
				case 917:
					Result = "The authentication protocol was rejected by the remote peer.";
					break;
				case 918:
					Result = "There are no authentication protocols available for use.";
					break;
				case 919:
					Result =
						"The remote computer refused to be authenticated using the configured authentication protocol. The line has been disconnected.";
					break;
				case 920:
					Result = "The remote account does not have Remote Access permission.";
					break;
				case 921:
					Result = "The remote account has expired.";
					break;
				case 922:
					Result = "The remote account is disabled.";
					break;
				case 923:
					Result = "The remote account is not permitted to logon at this time of day.";
					break;
				case 924:
					Result = "Access was denied to the remote peer because username and/or password is invalid on the domain.";
					break;
				case 925:
					Result = "There are no routing enabled ports available for use by this demand dial interface.";
					break;
				case 926:
					Result = "The port has been disconnected due to inactivity.";
					break;
				case 927:
					Result = "The interface is not reachable at this time.";
					break;
				case 928:
					Result = "The Demand Dial service is in a paused state.";
					break;
				case 929:
					Result = "The interface has been disconnected by the administrator.";
					break;
				case 930:
					Result = "The authentication server did not respond to authentication requests in a timely fashion.";
					break;
				case 931:
					Result = "The maximum number of ports allowed for use in the multilinked connection has been reached.";
					break;
				case 932:
					Result = "The connection time limit for the user has been reached.";
					break;
				case 933:
					Result = "The maximum limit on the number of LAN interfaces supported has been reached.";
					break;
				case 934:
					Result = "The maximum limit on the number of Demand Dial interfaces supported has been reached.";
					break;
				case 935:
					Result = "The maximum limit on the number of Remote Access clients supported has been reached.";
					break;
				case 936:
					Result = "The port has been disconnected due to the BAP policy.";
					break;
				case 937:
					Result =
						"Because another connection of your type is in use, the incoming connection cannot accept your connection request.";
					break;
				case 938:
					Result = "No RADIUS servers were located on the network.";
					break;
				case 939:
					Result =
						"An invalid response was received from the RADIUS authentication server. Make sure that the case sensitive secret password for the RADIUS server is set correctly.";
					break;
				case 940:
					Result = "You do not have permission to connect at this time.";
					break;
				case 941:
					Result = "You do not have permission to connect using the current device type.";
					break;
				case 942:
					Result = "You do not have permission to connect using the selected authentication protocol.";
					break;
				case 943:
					Result = "BAP is required for this user.";
					break;
				case 944:
					Result = "The interface is not allowed to connect at this time.";
					break;
				case 945:
					Result = "The saved router configuration is incompatible with the current router.";
					break;
				case 946:
					Result =
						"RemoteAccess has detected older format user accounts that will not be migrated automatically. To migrate these manually, run XXXX.";
					break;
				case 948:
					Result = "The transport is already installed with the router.";
					break;
				case 949:
					Result = "Received invalid signature length in packet from RADIUS server.";
					break;
				case 950:
					Result = "Received invalid signature in packet from RADIUS server.";
					break;
				case 951:
					Result = "Did not receive signature along with EAPMessage from RADIUS server.";
					break;
				case 952:
					Result = "Received packet with invalid length or Id from RADIUS server.";
					break;
				case 953:
					Result = "Received packet with attribute with invalid length from RADIUS server.";
					break;
				case 954:
					Result = "Received invalid packet from RADIUS server.";
					break;
				case 955:
					Result = "Authenticator does not match in packet from RADIUS server.";
					break;
				default:
					// Codes outside the table, such as 947 or 202, reach this branch.
					Result = WrapperNode.BuildMessage(code, 'ʏ', 'ˉ');
					break;
			}

			return Result;
		}

		/// <summary>
		/// Forwards only when a parent was given and no error is pending for the current action;
		/// the four methods below follow the same rule.
		/// </summary>
		public void RaiseConnected(object handle, string entryName, string devName, string devType, string eCon) {
			if ((_wrap.F != null) && (PendingError == null)) {
				_wrap.F.F(handle, entryName, devName, devType, eCon);
			}
		}

		public void RaiseStatus(string name, string type) {
			if ((_wrap.F != null) && (PendingError == null)) {
				_wrap.F.h(name, type);
			}
		}

		/// <summary>
		/// Overrides the base report hook with the same parent and pending-error check.
		/// </summary>
		public override void OnErrorReported(int code, string description) {
			if ((_wrap.F != null) && (PendingError == null)) {
				_wrap.F.r(code, description);
			}
		}

		public void RaiseLog(string s) {
			if ((_wrap.F != null) && (PendingError == null)) {
				_wrap.F.N(s);
			}
		}

		public void RaiseProgress(int err, int dwSubErr, string connState, string dwError) {
			if ((_wrap.F != null) && (PendingError == null)) {
				_wrap.F.S(err, dwSubErr, connState, dwError);
			}
		}

		/// <summary>
		/// Emits text only when OutputDebug is on, through RaiseProgress with "[Debug]" as the
		/// state text, so it is also muted while an error is pending. With no arguments, the format
		/// string is sent unformatted, so braces in it are not treated as placeholders.
		/// </summary>
		private void LogDebug(string format, params object[] args) {
			if (_outputDebug) {
				string Message = format;
				if ((args != null) && (args.Length > 0))
					Message = string.Format(format, args);
				this.RaiseProgress(0, 0, "[Debug]", Message);
			}
		}

		/// <summary>
		/// Same effect as the Reset setting: restores ResetState's defaults.
		/// </summary>
		internal void Reinitialize() {
			ResetState();
		}
		#endregion

		/// <summary>
		/// Handles named settings in a fixed order; the first matching name decides, and unhandled
		/// names go to the base class. For most settings, when q.i() is false the current value is
		/// returned as text; otherwise the new value is applied and "" is returned.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader q) {
			string Result = "";
			if (q.r("InteractiveDial")) {
				if (!q.i()) {
					Result = string.Concat("", this._wrap.gej ? "True" : "False");
				}
				else {
					this._wrap.gej = q.a();
				}

				return Result;
			}

			if (q.r("VPNType")) {
				if (!q.i()) {
					// Reports the raw stored type; a new value goes through SetLinkType, so
					// out-of-range values become 0.
					Result = string.Concat("", this.UpdateDeadline());
				}
				else {
					this.SetLinkType(q.c());
				}

				return Result;
			}

			if (q.r("AllowEntryOverride")) {
				if (!q.i()) {
					Result = string.Concat("", this._wrap.k);
				}
				else {
					this._wrap.k = q.a();
				}

				return Result;
			}

			// Bit 1 of the value AsnNode.j gives for the entry is reported, set or cleared, and
			// the changed value is written back through SecurityIdentity.FillRasEntry.
			if (q.r("UseCountryAndAreaCodes")) {
				if (this._entry == null) {
					Result = string.Concat("", false);
				}
				else if (!q.i()) {
					bool flag = (AsnNode.j<RASENTRY>(this._entry, 520, 591) & 1) != 0;
					Result = string.Concat("", flag);
				}
				else if (q.a()) {
					SecurityIdentity.FillRasEntry<RASENTRY>(this._entry, AsnNode.j<RASENTRY>(this._entry, 307, 372) | 1, 668, 759);
				}
				else {
					SecurityIdentity.FillRasEntry<RASENTRY>(this._entry, AsnNode.j<RASENTRY>(this._entry, 691, 756) & ~1, 343, 316);
				}

				return Result;
			}

			if (q.r("CountryCode")) {
				if (this._entry == null) {
					Result = "";
				}
				else if (!q.i()) {
					Result = string.Concat("", XPb.s<RASENTRY>(this._entry, 'ë', 'Ö'));
				}
				else {
					// Written with FillRasEntry, the same helper used for entry options and the
					// bit above, with its own field arguments.
					SecurityIdentity.FillRasEntry<RASENTRY>(this._entry, q.c(), 95, 51);
				}

				return Result;
			}

			if (q.r("AreaCode")) {
				if (this._entry == null) {
					Result = "";
				}
				else if (!q.i()) {
					Result = Ti.Y<RASENTRY>(this._entry, 139, 160);
				}
				else {
					SubjectAltName.SetAreaCode<string, RASENTRY>(this._entry, q.K(), 172, 'à');
				}

				return Result;
			}

			if (q.r("OverrideEntrySetting")) {
				if (!q.i()) {
					Result = string.Concat("", this._overrideEntrySettings);
				}
				else {
					this._overrideEntrySettings = q.a();
				}

				return Result;
			}

			// Controls whether GetEntryOptions adds 0x10 to the computed entry options.
			if (q.r("UseRemoteDefaultGateway")) {
				if (!q.i()) {
					Result = string.Concat("", this._wrap.D);
				}
				else {
					this._wrap.D = q.a();
				}

				return Result;
			}

			// These dial option bits are kept in _wrap.q and reach RasDial through the extensions
			// built in the connect action.
			if (q.r("UsePrefixSuffix")) {
				Result = this.ApplyDialOption(q, (uint) 0x1);
				return Result;
			}

			if (q.r("PausedStates")) {
				Result = this.ApplyDialOption(q, (uint) 0x2);
				return Result;
			}

			if (q.r("IgnoreModemSpeaker")) {
				Result = this.ApplyDialOption(q, (uint) 0x4);
				return Result;
			}

			if (q.r("SetModemSpeaker")) {
				Result = this.ApplyDialOption(q, (uint) 0x8);
				return Result;
			}

			if (q.r("IgnoreSoftwareCompression")) {
				Result = this.ApplyDialOption(q, (uint) 0x10);
				return Result;
			}

			if (q.r("SetSoftwareCompression")) {
				Result = this.ApplyDialOption(q, (uint) 0x20);
				return Result;
			}

			if (q.r("PauseOnScript")) {
				Result = this.ApplyDialOption(q, (uint) 0x400);
				return Result;
			}

			if (q.r("UseCustomScripting")) {
				Result = this.ApplyDialOption(q, (uint) 0x2000);
				return Result;
			}

			// Reset ignores q's value and restores the ResetState defaults, returning "".
			if (q.r("Reset")) {
				this.ResetState();
			}
			else if (q.r("OutputDebug")) {
				if (!q.i()) {
					Result = this._outputDebug ? "True" : "False";
				}
				else {
					this._outputDebug = q.a();
				}
			}
			else if (q.r("CreateEntryOptions")) {
				// Here q.i() true stores the options; otherwise the options CreateEntry would use
				// are reported, computed by GetEntryOptions when none were set.
				if (q.i()) {
					this._createOptions = q.c();
				}
				else {
					Result = string.Concat("", this.GetEntryOptions());
				}
			}
			else if (q.r("DeviceInfo")) {
				if (!q.i()) {
					// Reported as text built by BufferHelper from the stored bytes, or "" when
					// none were set.
					Result = this._DeviceDevInfo == null ? "" : BufferHelper.Us(BufferHelper.x(8, this._DeviceDevInfo));
				}
				else {
					this._DeviceDevInfo = BufferHelper.g(8, BufferHelper.Ux(q.K()));
				}
			}
			else {
				// Names not handled here are passed to the base class.
				Result = base.ApplyConfigProperty(q);
			}

			return Result;
		}
	}
		
	#pragma warning restore 1591
} 
