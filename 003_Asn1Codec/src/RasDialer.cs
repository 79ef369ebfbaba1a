/*
 * Wraps the Windows Remote Access (RAS) API to dial and hang up connections, create, delete and
 * read phonebook entries, and list entries, active connections and devices. Public calls such as
 * Connect or EnumDevices pass an action number to Execute, and RunAction switches on it, fills
 * native RAS structures from the string fields and the shared settings object, and calls the RAS
 * functions through the Ras wrappers. Configuration arrives as named ConfigEntry2 values through
 * ApplySetting, while the property accessors edit a RASENTRY that LoadEntry fills and CreateEntry
 * writes back. Progress of an asynchronous dial flows into HandleRasEvent, and results leave
 * through the On* methods to the listener given to the constructor; those methods go quiet once an
 * error has been recorded in aqc.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
/// <summary>
/// One action runs at a time: RunAction rejects a new action while settings.K is nonzero (except an
/// abort during a connect) and sets settings.K back to 0 when the action ends, which is what IsIdle
/// tests.
/// </summary>
internal sealed class RasDialer : CodecBase
{
  /// <summary>
  /// Exception code RunAction throws when an action is requested while another one still holds
  /// settings.K.
  /// </summary>
  public const int BusyErrorCode = 143;

  /// <summary>
  /// Exception code CreateEntry throws when the entry already exists and settings.R does not allow
  /// writing over it.
  /// </summary>
  public const int EntryExistsCode = 302;

  public const int ConnectionLimitCode = 303;

  private const int FirstEntryAction = 6;

  /// <summary>
  /// Action numbers matched by the switch in RunAction; the public methods pass the same values as
  /// literals, so a change of numbering must be made in all three places.
  /// </summary>
  private const int ActionAbort = 0;

  private const int ActionConnect = 1;

  private const int ActionDisconnect = 2;

  private const int ActionListEntries = 3;

  private const int ActionListConnections = 4;

  private const int ActionListDevices = 5;

  private const int ActionCreateEntry = 6;

  private const int ActionDeleteEntry = 7;

  /// <summary>
  /// IsIdle and the busy check in RunAction compare settings.K with 0, the StatusIdle value, and
  /// RunAction restores 0 when an action finishes.
  /// </summary>
  public const int StatusIdle = 0;

  public const int StatusOpen = 1;

  public const int StatusDialing = 2;

  public const int StatusConnected = 3;

  public const int StatusPaused = 4;

  /// <summary>
  /// Value HandleRasEvent requires in its message argument; callbacks that carry any other message
  /// value are ignored.
  /// </summary>
  internal const int CallbackMagic = 52429;

  /// <summary>
  /// Callback number copied into the dial parameters when dialing or creating an entry; set through
  /// SetPrefix and read by GetPrefix.
  /// </summary>
  private string callbackNumber;

  private string password;

  /// <summary>
  /// Number used when dialing without an entry name, when overriding an entry, when creating one,
  /// and as the number offered to the dial dialog; accessed through GetUserName and SetUserName.
  /// </summary>
  private string phoneNumber;

  /// <summary>
  /// Kept between 0 and 4 by SetDialMode; GetSpeakerMode translates it into the value CreateEntry
  /// writes for type-2 entries.
  /// </summary>
  private int dialMode;

  /// <summary>
  /// Unmanaged copy of settings.c handed to RasSetEntryProperties during entry creation; RunAction
  /// frees it and resets it to IntPtr.Zero in both its catch and finally blocks.
  /// </summary>
  private IntPtr deviceInfo;

  /// <summary>
  /// When true, a connect shows the system dial dialog through RasDialDlg instead of calling
  /// RasDial and polling the connection.
  /// </summary>
  private bool interactiveDial;

  /// <summary>
  /// Delegate passed to RasDial; ApplyDefaults installs HandleRasEvent here and DialProgress adds
  /// or removes further handlers on the same delegate.
  /// </summary>
  private RasDialFunc dialCallback;

  /// <summary>
  /// Set by the abort action; the connect wait loop stops as soon as it sees it true.
  /// </summary>
  private bool aborted;

  /// <summary>
  /// Cleared just before RasDial and set again by HandleRasEvent, the status poll or Disconnect;
  /// while it is false the connect wait loop keeps polling.
  /// </summary>
  private bool dialDone;

  /// <summary>
  /// When true, nonempty local values (phone, callback, user name, password, domain) replace the
  /// ones read from the stored entry before dialing.
  /// </summary>
  private bool overrideEntrySettings;

  /// <summary>
  /// Entry structure edited by the property accessors and ApplySetting, filled by LoadEntry and
  /// written by CreateEntry; accessors return empty strings and setters do nothing while it is
  /// null.
  /// </summary>
  private RASENTRY entry;

  /// <summary>
  /// Zero means GetCreateOptions computes the creation options itself; any other value is used
  /// unchanged.
  /// </summary>
  private int createEntryOptions;

  /// <summary>
  /// Further state shared by the accessors, ApplySetting and RunAction; the constructor and
  /// ApplyDefaults initialise its fields, and each RAS action reads or updates some of them.
  /// </summary>
  private KeyServerPrefsPacket.DialerSettings settings;

  /// <summary>
  /// Handlers added here are combined into dialCallback, which RasDial invokes during a
  /// non-interactive connect; the accessors are synchronized so concurrent adds and removes cannot
  /// lose a handler.
  /// </summary>
  private event RasDialFunc DialProgress
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add
    {
      dialCallback = (RasDialFunc)Delegate.Combine(dialCallback, value);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    remove
    {
      dialCallback = (RasDialFunc)Delegate.Remove(dialCallback, value);
    }
  }

  /// <summary>
  /// Every field is first cleared, the listener is kept in settings.n only if it implements
  /// IEntryWriter, and ApplyDefaults then replaces the nulls with empty strings and installs
  /// HandleRasEvent. A listener of any other type leaves settings.n null, so none of the On*
  /// methods report anything.
  /// </summary>
  internal RasDialer(object listener, object owner)
    : base(owner)
  {
    settings = new KeyServerPrefsPacket.DialerSettings();
    settings.K = 0;
    callbackNumber = null;
    settings.I = null;
    password = null;
    arj = null;
    settings.e = null;
    phoneNumber = null;
    settings.F = null;
    dialMode = 0;
    settings.W = IntPtr.Zero;
    settings.p = IntPtr.Zero;
    deviceInfo = IntPtr.Zero;
    settings.l = 0U;
    settings.c = null;
    interactiveDial = false;
    dialCallback = null;
    aborted = false;
    dialDone = true;
    settings.R = false;
    overrideEntrySettings = false;
    settings.g = true;
    entry = null;
    createEntryOptions = 0;
    settings.n = null;
    settings.A = false;
    bool isWriter = listener is IEntryWriter;
    if (isWriter)
      settings.n = (IEntryWriter)listener;

    ApplyDefaults();
  }

  /// <summary>
  /// Reads or changes one bit of settings.l, the flag word RunAction hands to RasDial as dial
  /// extensions. When setting.t() holds, the returned text is built from whether every bit of flag
  /// is set; otherwise setting.u() decides whether the bit is set or cleared, and an empty string
  /// comes back. For example, with settings.l at its default 1, writing true to SetModemSpeaker
  /// (flag 8) makes it 9, and writing false returns it to 1.
  /// </summary>
  private string AccessOption(ConfigEntry2 setting, uint flag)
  {
    string result = "";
    if (setting.t())
    {
      result = (string)NumberBlock.JoinPair<object, object>(result, (settings.l & flag) == flag, 1008, 949);
    }
    else if (setting.u())
    {
      settings.l |= flag;
    }
    else
    {
      settings.l &= ~flag;
    }

    return result;
  }

  /// <summary>
  /// Dispatches on the setting name; each branch returns the current value as text when setting.t()
  /// holds, and otherwise stores the new value and falls through to return an empty string. Names
  /// not handled here go to the base class, whose result is returned as is.
  /// </summary>
  protected internal override string ApplySetting(ConfigEntry2 setting)
  {
    if (setting.X("InteractiveDial"))
    {
      if (setting.t())
        return (string)AtomFeed.ConcatValues<string, string>("", interactiveDial ? "True" : "False", 88, 97);

      interactiveDial = setting.u();
    }
    else if (setting.X("VPNType"))
    {
      if (setting.t())
        return (string)NumberBlock.JoinPair<object, object>("", GetDialMode(), 471, 402);

      SetDialMode(setting.C());
    }
    else if (setting.X("AllowEntryOverride"))
    {
      if (setting.t())
        return (string)NumberBlock.JoinPair<object, object>("", settings.R, 322, 263);

      settings.R = setting.u();
    }
    else if (setting.X("UseCountryAndAreaCodes"))
    {
      // Without a loaded entry this setting can be neither read nor written; both cases return the
      // text for false.
      if (entry == null)
        return (string)NumberBlock.JoinPair<object, object>("", false, 922, 991);

      if (setting.t())
        return (string)NumberBlock.JoinPair<object, object>("", (Pkcs12Store.GetRasOptions<RASENTRY>(entry, 'Ǌ', 501) & 1) != 0, 973, 904);

      // Bit 1 of the entry options holds this switch, and -2 has every bit set except bit 1, so an
      // options value of 17 becomes 16 when cleared and 17 again when set.
      if (setting.u())
        ConnectionRecord.ApplyEntryOptions<RASENTRY>(entry, Pkcs12Store.GetRasOptions<RASENTRY>(entry, '\u031F', 800) | 1, 684, 692);
      else
        ConnectionRecord.ApplyEntryOptions<RASENTRY>(entry, Pkcs12Store.GetRasOptions<RASENTRY>(entry, 'ș', 550) & -2, 1014, 1006);
    }
    else if (setting.X("CountryCode"))
    {
      // Returns an empty value and ignores writes while no entry is loaded; AreaCode below behaves
      // the same way.
      if (entry == null)
        return "";

      if (setting.t())
        return (string)NumberBlock.JoinPair<object, object>("", QQW.a<RASENTRY>(entry, 439, 501), 368, 309);

      Asn1Codec.yi.H<RASENTRY>(entry, setting.C(), 232, 'Í');
    }
    else if (setting.X("AreaCode"))
    {
      if (entry == null)
        return "";

      if (setting.t())
        return (string)NumberBlock.FormatAreaCode<RASENTRY>(entry, 791, '\u0341');

      LargeKeyCipher.SetAreaCode<RASENTRY, string>(entry, setting.W(), 470, 482);
    }
    else if (setting.X("OverrideEntrySetting"))
    {
      if (setting.t())
        return (string)NumberBlock.JoinPair<object, object>("", overrideEntrySettings, 865, 804);

      overrideEntrySettings = setting.u();
    }
    else if (setting.X("UseRemoteDefaultGateway"))
    {
      if (setting.t())
        return (string)NumberBlock.JoinPair<object, object>("", settings.g, 819, 886);

      settings.g = setting.u();
    }
    else if (setting.X("UsePrefixSuffix"))
    {
      // These names map to single bits of settings.l through AccessOption: 1, 2, 4, 8, 16, 32,
      // 1024 and 8192 in the order listed, and RunAction passes any nonzero combination to
      // RasDial.
      return AccessOption(setting, 1U);
    }
    else if (setting.X("PausedStates"))
    {
      return AccessOption(setting, 2U);
    }
    else if (setting.X("IgnoreModemSpeaker"))
    {
      return AccessOption(setting, 4U);
    }
    else if (setting.X("SetModemSpeaker"))
    {
      return AccessOption(setting, 8U);
    }
    else if (setting.X("IgnoreSoftwareCompression"))
    {
      return AccessOption(setting, 16U);
    }
    else if (setting.X("SetSoftwareCompression"))
    {
      return AccessOption(setting, 32U);
    }
    else if (setting.X("PauseOnScript"))
    {
      return AccessOption(setting, 1024U);
    }
    else if (setting.X("UseCustomScripting"))
    {
      return AccessOption(setting, 8192U);
    }
    else if (setting.X("Reset"))
    {
      // Restores defaults through ApplyDefaults; the dial callback survives because ApplyDefaults
      // installs one only when none is set.
      ApplyDefaults();
    }
    else if (setting.X("OutputDebug"))
    {
      if (setting.t())
        return settings.A ? "True" : "False";

      settings.A = setting.u();
    }
    else if (setting.X("CreateEntryOptions"))
    {
      // Reads back the options CreateEntry will use, which GetCreateOptions computes from the
      // entry whenever createEntryOptions is zero.
      if (setting.t())
        return (string)NumberBlock.JoinPair<object, object>("", GetCreateOptions(), 330, 271);

      createEntryOptions = setting.C();
    }
    else if (setting.X("DeviceInfo"))
    {
      // settings.c holds the encoded bytes that CreateEntry passes to RasSetEntryProperties;
      // reading decodes them back to text, and null reads as an empty string.
      if (setting.t())
        return settings.c == null ? "" : TextCodec3.DecodeDefaultText(TextCodec3.P(8, settings.c));

      settings.c = TextCodec3.V(8, TextCodec3.EncodeDefault(setting.W())) as byte[];
    }
    else
    {
      return base.ApplySetting(setting);
    }

    return "";
  }

  /// <summary>
  /// Returns settings.K unchanged, which RunAction sets to 1 for a connect and back to 0 when an
  /// action ends.
  /// </summary>
  internal int IsIndenting()
  {
    int state = settings.K;
    return state;
  }

  /// <summary>
  /// Runs the action through RunAction; only the busy check's exception reaches the caller, other
  /// failures inside the action are caught, reported and recorded in aqc.
  /// </summary>
  internal void Execute(int action)
  {
    RunAction(action);
  }

  internal string GetPrefix()
  {
    return callbackNumber;
  }

  /// <summary>
  /// Null is stored as an empty string, so the length checks in RunAction get an empty value; the
  /// other string setters follow the same rule.
  /// </summary>
  internal void SetPrefix(string value)
  {
    callbackNumber = value != null ? value : "";
  }

  internal string GetDomain()
  {
    return settings.I;
  }

  internal void SetDomain(string value)
  {
    settings.I = value != null ? value : "";
  }

  /// <summary>
  /// Returns the string ContentTypeExtension.GetDeviceName reads from the entry, or an empty string
  /// while no entry is loaded.
  /// </summary>
  internal string GetSyncFlag()
  {
    object value;
    if (entry == null)
      value = "";
    else
      value = ContentTypeExtension.GetDeviceName<RASENTRY>(entry, 'ǟ', 434);

    return value as string;
  }

  /// <summary>
  /// Writes the value into the entry through DialupConnection.ApplyDeviceAndPhone; does nothing
  /// while no entry is loaded.
  /// </summary>
  internal void SetComment(string value)
  {
    if (entry != null)
      DialupConnection.ApplyDeviceAndPhone<RASENTRY, string>(entry, value, 485, 'Ɩ');
  }

  internal string GetCompressionId()
  {
    object value;
    if (entry == null)
      value = "";
    else
      value = Pkcs12Store.GetRasDeviceType<RASENTRY>(entry, 199, 252);

    return value as string;
  }

  /// <summary>
  /// Stores the device type in the entry, and when the value matches "vpn" and the version read
  /// from the operating system information is 5 or more, sets the entry type to 2. Type 2 later
  /// makes GetCreateOptions add 4096 and makes CreateEntry write the value from GetSpeakerMode.
  /// </summary>
  internal void SetFileHashAlgorithm(string value)
  {
    if (entry != null)
    {
      SourceReadStream.SetDeviceType<RASENTRY, string>(entry, value, 25, 12);
      bool isVpn = TripleDesHelper.MatchStrings<string, string>(value, "vpn", 364, 350) && SafeBagSequence.v<Version>(ComboSelectedItemGetter.O<OperatingSystem>(NotationPacket.Y(271, 290), 'Ġ', 273), 239, 192) >= 5;
      if (isVpn)
        entry.dwType = 2;
    }
  }

  /// <summary>
  /// Formats the entry value from CertificateReader.GetEntryType as a dotted address; the result is
  /// empty when FormatAddress finds four zero bytes, and GetCreateOptions adds option 4 only when
  /// it is nonempty.
  /// </summary>
  internal string GetCompressionLevel()
  {
    string value;
    if (entry == null)
      value = "";
    else
      value = FormatAddress(CertificateReader.GetEntryType<RASENTRY>(entry, '˕', '˖'));

    return value;
  }

  /// <summary>
  /// Parses dotted text with ParseAddress and writes the packed number into the entry through
  /// HeaderParser.SetDnsAddress; nothing happens while no entry is loaded.
  /// </summary>
  internal void SetDeviceName(string value)
  {
    if (entry != null)
      HeaderParser.SetDnsAddress<RASENTRY>(entry, ParseAddress(value), 680, 694);
  }

  /// <summary>
  /// Formatted like GetCompressionLevel from the value read with other arguments; a nonempty result
  /// makes GetCreateOptions add option 2.
  /// </summary>
  internal string GetDeviceType()
  {
    string value;
    if (entry == null)
      value = "";
    else
      value = FormatAddress(CertificateReader.GetEntryType<RASENTRY>(entry, 'Ȃ', 'Ȇ'));

    return value;
  }

  /// <summary>
  /// Parses the dotted text and passes the packed number to ConnectionRecord.ApplyEntryOptions; a
  /// malformed last part makes ParseAddress throw.
  /// </summary>
  internal void SetText(string value)
  {
    if (entry != null)
      ConnectionRecord.ApplyEntryOptions<RASENTRY>(entry, ParseAddress(value), 618, 627);
  }

  internal string GetAreaCode()
  {
    object value;
    if (entry == null)
      value = "";
    else
      value = QPd.X<RASENTRY>(entry, 'ˀ', '˲');

    return value as string;
  }

  internal void SetAreaCode(string value)
  {
    if (entry != null)
      DialupConnection.ApplyDeviceAndPhone<RASENTRY, string>(entry, value, 745, 'ʝ');
  }

  /// <summary>
  /// Formats the QQW.a value of the entry as a dotted address, empty when no entry is loaded or all
  /// four bytes are zero.
  /// </summary>
  internal string ReadOutputBytes()
  {
    string value;
    if (entry == null)
      value = "";
    else
      value = FormatAddress(QQW.a<RASENTRY>(entry, 799, 860));

    return value;
  }

  internal void SetCountryCode(string value)
  {
    if (entry != null)
      QgP.O<RASENTRY>(entry, ParseAddress(value), 473, 496);
  }

  /// <summary>
  /// Returns settings.W boxed as object; RunAction stores the dial handle there after a
  /// non-interactive connect and clears it after a hang-up.
  /// </summary>
  internal object GetLevel()
  {
    object handle = settings.W;
    return handle;
  }

  /// <summary>
  /// The value must be a boxed IntPtr; any other object makes the unboxing cast throw
  /// InvalidCastException.
  /// </summary>
  internal void SetHandle(object value)
  {
    settings.W = (IntPtr)value;
  }

  /// <summary>
  /// True only while settings.K is 0, the value RunAction restores at the end of every action that
  /// got past its busy check.
  /// </summary>
  internal bool IsIdle()
  {
    bool idle = settings.K == 0;
    return idle;
  }

  internal string GetPassword()
  {
    return password;
  }

  internal void SetPassword7(string value)
  {
    password = value != null ? value : "";
  }

  internal string GetSuffix()
  {
    return arj;
  }

  internal void SetSuffix(string value)
  {
    // arj is what GetPhonebook passes to the RAS calls on Win32NT when it is nonempty.
    arj = value != null ? value : "";
  }

  internal int GetDialMode()
  {
    int mode = dialMode;
    return mode;
  }

  /// <summary>
  /// Maps dialMode to the value CreateEntry writes for type-2 entries: 1 gives 1, 2 gives 3, 3
  /// gives 5, and 0 or 4 give 0.
  /// </summary>
  internal int GetSpeakerMode()
  {
    int mode;
    switch (dialMode)
    {
      case 1:
        mode = 1;
        break;

      case 2:
        mode = 3;
        break;

      case 3:
        mode = 5;
        break;

      default:
        mode = 0;
        break;
    }

    return mode;
  }

  /// <summary>
  /// Values outside 0 to 4 are replaced by 0, so for example 7 or -1 is stored as 0 and GetDialMode
  /// then returns 0.
  /// </summary>
  internal void SetDialMode(int value)
  {
    dialMode = value;
    bool outOfRange = value < 0 || value > 4;
    if (outOfRange)
      dialMode = 0;
  }

  internal string GetEntryName()
  {
    return settings.e;
  }

  /// <summary>
  /// Stores a substring of the name whose length is derived from 255 and the name's own length,
  /// logs it, and then fills entry with the stored properties of that phonebook entry.
  /// </summary>
  internal void LoadEntry(string value)
  {
    settings.e = (value != null ? ZipEntry.ExtractSubstring<string>(value, 0, ClampHelper.d(255, StringLengthHelper.J<string>(value, 243, 208), 'Ū', 323), 168, '\u0094') : "") as string;
    LogDebug("SetPhonebookEntry:{0}", new object[1] { settings.e });
    bool isEmpty = StringLengthHelper.J<string>(value, 145, 178) == 0;
    // An empty name loads the entry bound to the first autodial address. A 603 result is retried
    // once with the structure's own size.
    if (isEmpty)
    {
      LogDebug("value.Length = 0", new object[0]);
      entry = new RASENTRY();
      int entrySize = NativeStructHeader.ReadStructSize<StructBase>(entry, 272, 378);
      RASAUTODIALENTRY autodial = new RASAUTODIALENTRY();
      int autodialSize = NativeStructHeader.ReadStructSize<StructBase>(autodial, 555, 577);
      int entryCount = 0;
      int result = Ras.RasGetAutodialAddress.Invoke(null, 0, CertificateSet.ToHandle<StructBase>(autodial, 14, 'E'), ref autodialSize, out entryCount);
      // The entry name is replaced by the name in the autodial record, and that entry is then read
      // with a null phonebook, which the RAS functions take as the default phonebook.
      settings.e = TextBoxScrollSetter.b<RASAUTODIALENTRY>(autodial, 1023, 980) as string;
      result = Ras.RasGetEntryProperties.Invoke(null, settings.e, CertificateSet.ToHandle<StructBase>(entry, 899, 'ψ'), ref entrySize, 0, 0);
      if (result == 603)
      {
        entrySize = NativeStructHeader.ReadStructSize<StructBase>(entry, 272, 378);
        result = Ras.RasGetEntryProperties.Invoke(null, settings.e, CertificateSet.ToHandle<StructBase>(entry, 895, '\u0334'), ref entrySize, 0, 0);
      }

      return;
    }

    // A probe read into a throwaway structure decides whether the entry can be read: status 0 or
    // 603 (buffer too small in DescribeError) leads to a fresh entry structure and a real read,
    // while any other status leaves the current entry untouched.
    RASENTRY probe = new RASENTRY();
    int probeSize = NativeStructHeader.ReadStructSize<StructBase>(probe, 352, 266);
    int status = Ras.RasGetEntryProperties.Invoke(GetPhonebook(), settings.e, CertificateSet.ToHandle<StructBase>(probe, 919, 'Ϝ'), ref probeSize, 0, 0);
    LogDebug("GetEP={0} size:{1}", new object[2] { status, probeSize });
    bool failed = status != 603 && status != 0;
    if (!failed)
    {
      entry = new RASENTRY();
      probeSize = NativeStructHeader.ReadStructSize<StructBase>(entry, 352, 266);
      status = Ras.RasGetEntryProperties.Invoke(GetPhonebook(), settings.e, CertificateSet.ToHandle<StructBase>(entry, 1023, 'δ'), ref probeSize, 0, 0);
      LogDebug("1GetEP={0} size:{1}", new object[2] { status, probeSize });
      bool tooSmall = status == 603;
      // On 603 the size is reset to the structure's own size and the read is tried a second time;
      // its status is only logged.
      if (tooSmall)
      {
        probeSize = NativeStructHeader.ReadStructSize<StructBase>(entry, 352, 266);
        status = Ras.RasGetEntryProperties.Invoke(GetPhonebook(), settings.e, (IntPtr)entry, ref probeSize, 0, 0);
        LogDebug("2GetEP={0} size:{1}", new object[2] { status, probeSize });
      }
    }
  }

  internal string GetUserName()
  {
    return phoneNumber;
  }

  internal void SetUserName(string value)
  {
    phoneNumber = value != null ? value : "";
  }

  /// <summary>
  /// Always returns true, whatever interactiveDial holds.
  /// </summary>
  internal bool IsInteractive()
  {
    bool interactive = true;
    return interactive;
  }

  internal string GetDomainName()
  {
    return settings.F;
  }

  internal void SetDomainName(string value)
  {
    settings.F = value != null ? value : "";
  }

  /// <summary>
  /// Checks that no other action runs, clears aqc, performs the RAS work for the action number and,
  /// in finally, frees the device info buffer, sets settings.K to 0 and records a nonzero result as
  /// a PgpException in aqc. An action number without a case does no RAS work and only passes
  /// through the finally steps.
  /// </summary>
  private void RunAction(int action)
  {
    bool finished;
    int bufferSize = 0;
    int count = 0;
    int index = 0;
    int result = 0;
    RASCONNSTATUS status = new RASCONNSTATUS();
    bool passwordSaved = false;
    RASDIALPARAMS dialParams = new RASDIALPARAMS();
    // Any action may start when settings.K is 0; while it is 1 only action 0 is accepted, and any
    // other value blocks every action. For example, Connect during a dial throws code 143, while
    // Close, which runs action 0, gets through. The throw happens before the try, so it leaves
    // settings.K as it was.
    bool busy = settings.K != 0 && (settings.K != 1 || action != 0);
    if (busy)
      throw new PgpException(143, "Busy performing current action.");

    // Clearing aqc re-enables the listener callbacks, which stay silent while an error is recorded
    // there.
    aqc = null;

    try
    {
      IsFlagSet();
      switch (action)
      {
        case 0:
        {
          // Abort only acts during a connect: it hangs up the dial handle settings.p, then polls
          // the status of settings.W until RasGetConnectStatus returns 6, reporting each
          // intermediate state through OnState.
          if (settings.K == 1)
          {
            Ras.RasHangUp.Invoke(settings.p);
            do
            {
              StartSession();
              finished = 6 == Ras.RasGetConnectStatus.Invoke(settings.W, CertificateSet.ToHandle<StructBase>(status, 829, 'Ͷ'));
              if (finished)
              {
                OnState(8193, 0, "Disconnected", "OK");
              }
              else
              {
                string errorText = DescribeError(CertificateInfo2.H<RASCONNSTATUS>(status, 195, 166));
                string stateText = DescribeState(ByteBuffer.GetConnState<RASCONNSTATUS>(status, 'ɧ', 524));
                OnState((int)ByteBuffer.GetConnState<RASCONNSTATUS>(status, 'C', 40), CertificateInfo2.H<RASCONNSTATUS>(status, 618, 527), errorText, stateText);
              }
            } while (!finished);

            // Setting aborted makes the connect wait loop's condition fail, so that loop ends at
            // its next check.
            settings.W = IntPtr.Zero;
            aborted = true;
          }

          break;
        }

        case 1:
        {
          // Marks a connect in progress, so only an abort is accepted until the finally block
          // resets settings.K.
          settings.K = 1;
          aborted = false;
          // With an entry name the dial parameters come from the stored entry and its credentials;
          // without one they are built entirely from the local fields in the else branch.
          bool hasEntry = StringLengthHelper.J<string>(settings.e, 672, 643) > 0;
          if (hasEntry)
          {
            MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, settings.e, 'Ƞ', 523);
            // On Windows CE the locally set user name (settings.F), password and domain
            // (settings.I) go straight into the dial parameters; on other platforms they are read
            // from the stored credentials.
            bool isCe = ConfigEntry2.T<OperatingSystem>(NotationPacket.Y(925, 944), 475, 421) == PlatformID.WinCE;
            if (isCe)
            {
              LogDebug((string)AtomFeed.ConcatValues<string, string>("UserName: ", settings.F, 465, 488), new object[0]);
              LogDebug("Password: ***", new object[0]);
              LogDebug((string)AtomFeed.ConcatValues<string, string>("Domain: ", settings.I, 780, 821), new object[0]);
              MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, settings.F, 'π', 1004);
              ConnectionRecord.ApplyDialPassword<string, RASDIALPARAMS>(dialParams, password, 874, 812);
              S2kWriteStream.SetDomainName<RASDIALPARAMS, string>(dialParams, settings.I, 'χ', 1021);
            }
            else
            {
              RASCREDENTIALS credentials = new RASCREDENTIALS();
              // The mask is built as 1, then 1 + 2, then 3 + 4, giving 7, so all three credential
              // fields are requested; after the call, each bit still set decides whether the user
              // name (1), password (2) and domain (4) are copied into the dial parameters.
              Block16CipherTransform.SetCredentialMask<RASCREDENTIALS>(credentials, 1, 911, 'έ');
              Block16CipherTransform.SetCredentialMask<RASCREDENTIALS>(credentials, AlgorithmBase.GetCredentialMask<RASCREDENTIALS>(credentials, 'ǖ', 433) + 2, 821, '\u0317');
              Block16CipherTransform.SetCredentialMask<RASCREDENTIALS>(credentials, AlgorithmBase.GetCredentialMask<RASCREDENTIALS>(credentials, 'Ͽ', 920) + 4, 132, '¦');
              result = Ras.RasGetCredentials.Invoke(GetPhonebook(), settings.e, CertificateSet.ToHandle<StructBase>(credentials, 648, '˃'));
              if (result == 0)
              {
                if ((AlgorithmBase.GetCredentialMask<RASCREDENTIALS>(credentials, 'ĭ', 330) & 1) != 0)
                  MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, ContentInfo.GetUserName<RASCREDENTIALS>(credentials, 974, 907), 'ȁ', 557);

                if ((AlgorithmBase.GetCredentialMask<RASCREDENTIALS>(credentials, 'ɗ', 560) & 2) != 0)
                  ConnectionRecord.ApplyDialPassword<string, RASDIALPARAMS>(dialParams, CredentialValue.GetPassword<RASCREDENTIALS>(credentials, 871, 840), 483, 421);

                if ((AlgorithmBase.GetCredentialMask<RASCREDENTIALS>(credentials, '\u034C', 811) & 4) != 0)
                  S2kWriteStream.SetDomainName<RASDIALPARAMS, string>(dialParams, Rc4RandomGenerator.GetDomain<RASCREDENTIALS>(credentials, 113, 123), 'p', 74);
              }
            }

            // Fills the dial parameters for the entry named in them from the phonebook, and
            // passwordSaved receives whether a password came back. This return value replaces the
            // credential result and decides whether dialing goes ahead.
            result = Ras.RasGetEntryDialParams.Invoke(GetPhonebook(), CertificateSet.ToHandle<StructBase>(dialParams, 216, '\u0093'), ref passwordSaved);
            LogDebug("RasGetEDParams return {0}", new object[1] { result });
            LogDebug("RasGetEDParams bGetPass: {0}", new object[1] { passwordSaved });
            LogDebug("szEntryName = {0}", new object[1] { ZipStreamAdapter.GetEntryName<RASDIALPARAMS>(dialParams, 516, 592) });
            LogDebug("szPhoneNumber = {0}", new object[1] { EncodedValue.S<RASDIALPARAMS>(dialParams, 871, 828) });
            LogDebug("szCallbackNumber = {0}", new object[1] { SymmetricParameter.GetDialString<RASDIALPARAMS>(dialParams, 448, 505) });
            LogDebug("szUserName = {0}", new object[1] { KeyRing.ReadUserName<RASDIALPARAMS>(dialParams, 47, '\u0018') });
            LogDebug("szPassword = {0}", new object[1] { "***" });
            LogDebug("szDomain = {0}", new object[1] { SymmetricParameter.GetDialString<RASDIALPARAMS>(dialParams, 731, 737) });
            LogDebug("overrideEntrySettings = {0}", new object[1] { overrideEntrySettings });
            // Only nonempty local values override, so an empty field keeps what the stored entry
            // supplied.
            if (overrideEntrySettings)
            {
              if (StringLengthHelper.J<string>(phoneNumber, 873, 842) > 0)
                MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, phoneNumber, '²', 159);

              if (StringLengthHelper.J<string>(callbackNumber, 416, 387) > 0)
                StaticTable.SetCallbackNumber<RASDIALPARAMS, string>(dialParams, callbackNumber, 'ς', 971);

              if (StringLengthHelper.J<string>(settings.F, 927, 956) > 0)
                MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, settings.F, '-', 1);

              if (StringLengthHelper.J<string>(password, 366, 333) > 0)
                ConnectionRecord.ApplyDialPassword<string, RASDIALPARAMS>(dialParams, password, 845, 779);

              if (StringLengthHelper.J<string>(settings.I, 727, 756) > 0)
                S2kWriteStream.SetDomainName<RASDIALPARAMS, string>(dialParams, settings.I, 'ʃ', 697);
            }
          }
          else
          {
            // Without an entry name every dial field comes from the local values, empty ones
            // included, and result keeps its initial 0, so dialing goes ahead.
            MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, phoneNumber, '\u0369', 836);
            StaticTable.SetCallbackNumber<RASDIALPARAMS, string>(dialParams, callbackNumber, '\u0097', 158);
            MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, settings.F, 'ɳ', 607);
            ConnectionRecord.ApplyDialPassword<string, RASDIALPARAMS>(dialParams, password, 373, 307);
            S2kWriteStream.SetDomainName<RASDIALPARAMS, string>(dialParams, settings.I, 'ʎ', 692);
          }

          if (result == 0)
          {
            // dialDone is cleared before dialing so the wait loop below runs until the callback,
            // the status poll or an abort ends it.
            dialDone = false;
            settings.p = IntPtr.Zero;
            RASDIALEXTENSIONS extensions = null;
            // Dial extensions are passed only when some flag is set, with options 1 combined with
            // settings.l; for example settings.l of 9 gives 1 | 9 = 9. With settings.l at 0 the
            // null structure goes to RasDial.
            if (settings.l != 0U)
            {
              extensions = new RASDIALEXTENSIONS();
              Qor.D<RASDIALEXTENSIONS>(extensions, 1 | (int)settings.l, 'ˆ', 704);
            }

            if (!interactiveDial)
            {
              LogDebug((string)AtomFeed.ConcatValues<string, string>("rex = ", extensions == null ? "NULL" : PrimaryChannel.ConvertToString<object>(extensions, 568, 'ɳ'), 39, 30), new object[0]);
              LogDebug("szEntryName = {0}", new object[1] { ZipStreamAdapter.GetEntryName<RASDIALPARAMS>(dialParams, 946, 998) });
              LogDebug("szPhoneNumber = {0}", new object[1] { EncodedValue.S<RASDIALPARAMS>(dialParams, 878, 821) });
              LogDebug("szCallbackNumber = {0}", new object[1] { SymmetricParameter.GetDialString<RASDIALPARAMS>(dialParams, 123, 66) });
              LogDebug("szUserName = {0}", new object[1] { KeyRing.ReadUserName<RASDIALPARAMS>(dialParams, 462, 'ǹ') });
              LogDebug("szPassword = {0}", new object[1] { "***" });
              LogDebug("szDomain = {0}", new object[1] { SymmetricParameter.GetDialString<RASDIALPARAMS>(dialParams, 216, 226) });

              // Because a callback is passed, RasDial returns once dialing has started and reports
              // progress to dialCallback, by default HandleRasEvent; settings.p receives the
              // connection handle.
              result = Ras.RasDial.Invoke(CertificateSet.ToHandle<StructBase>(extensions, 273, 'Ś'), GetPhonebook(), CertificateSet.ToHandle<StructBase>(dialParams, 433, 'Ǻ'), 0, dialCallback, ref settings.p);

              if (result == 0)
              {
                // Waits until the dial is done, an abort is seen, or the handle is cleared by
                // HandleRasEvent after a failure; a polled state of 8192, which DescribeState
                // names connected, also ends the wait. StartSession runs on every pass.
                while (!dialDone && !aborted && KeyRing2.CompareHandles(settings.p, IntPtr.Zero, 'ˍ', 715))
                {
                  int statusResult = Ras.RasGetConnectStatus.Invoke(settings.p, CertificateSet.ToHandle<StructBase>(status, 323, 'Ĉ'));
                  if (statusResult == 0)
                  {
                    if (8192 == (int)ByteBuffer.GetConnState<RASCONNSTATUS>(status, 'ϒ', 953))
                      dialDone = true;
                  }

                  StartSession();
                }

                // The handle is copied to settings.W whichever way the loop ended; after a failure
                // HandleRasEvent may already have set settings.p to zero.
                settings.W = settings.p;
              }
              else
              {
                // A failed RasDial can still hand back a handle, which is hung up here so the
                // connection does not stay open.
                if (KeyRing2.CompareHandles(settings.p, IntPtr.Zero, 'ʱ', 695))
                  Ras.RasHangUp.Invoke(settings.p);

                settings.p = IntPtr.Zero;
              }
            }
            else
            {
              // Dialog path: dwSize is set from QAc.h for the structure type before the call, and
              // the phone number is passed only when one is set. A zero return takes the error
              // from dialog.dwError; any other return counts as success.
              MY_RASDIALDLG dialog = default(MY_RASDIALDLG);
              dialog.dwSize = QAc.h<Type>(typeof(MY_RASDIALDLG), 'ˠ', 681);
              result = Ras.RasDialDlg.Invoke(GetPhonebook(), settings.e, StringLengthHelper.J<string>(phoneNumber, 887, 852) > 0 ? phoneNumber : null, ref dialog);
              if (result == 0)
                result = dialog.dwError;
              else
                result = 0;
            }
          }

          break;
        }

        case 6:
        {
          // Creation first checks the phonebook: an existing entry is an error unless settings.R,
          // set through AllowEntryOverride, is true; results 623 and 603 mean nothing is in the
          // way; any other failure is thrown with its description and reported by the catch block.
          RASENTRY existing = new RASENTRY();
          int existingSize = NativeStructHeader.ReadStructSize<StructBase>(existing, 662, 764);
          result = Ras.RasGetEntryProperties.Invoke(GetPhonebook(), settings.e, CertificateSet.ToHandle<StructBase>(existing, 754, 'ʹ'), ref existingSize, 0, 0);
          if (result == 0)
          {
            if (!settings.R)
              throw new PgpException(302, "Entry already exists.");
          }
          else
          {
            bool notFound = result == 623 || result == 603;
            if (!notFound)
              throw new PgpException(result, DescribeError(result));
          }

          // The entry options come from GetCreateOptions, and type-2 entries also get the value
          // from GetSpeakerMode, before the protocol and framing values are fixed.
          ConnectionRecord.ApplyEntryOptions<RASENTRY>(entry, GetCreateOptions(), 4, 28);
          if (CertificateReader.GetEntryType<RASENTRY>(entry, 'ǲ', 'Ƿ') == 2)
            SessionKeyPacket.SetVpnStrategy<RASENTRY>(entry, GetSpeakerMode(), 904, 965);

          OAuthParameter.SetNetProtocols<RASENTRY>(entry, 4, 617, 587);
          UserIdPacket.SetFramingProtocol<RASENTRY>(entry, 1, 'ì', 224);
          deviceInfo = IntPtr.Zero;
          int deviceInfoSize = 0;
          // Device info bytes are copied to unmanaged memory only when present; otherwise
          // IntPtr.Zero and size 0 go to RasSetEntryProperties.
          if (settings.c != null && settings.c.Length > 0)
          {
            deviceInfoSize = settings.c.Length;
            deviceInfo = HuffmanDecoder.AllocateBuffer(deviceInfoSize, 'ˣ', '˜');
            IntStack.CopyToUnmanaged(settings.c, 0, deviceInfo, deviceInfoSize, 368, 'Ĺ');
          }

          result = Ras.RasSetEntryProperties.Invoke(GetPhonebook(), settings.e, CertificateSet.ToHandle<StructBase>(entry, 159, 'Ô'), NativeStructHeader.ReadStructSize<StructBase>(entry, 626, 536), deviceInfo, deviceInfoSize);
          // A failed write skips storing the dial parameters; the finally block turns the nonzero
          // result into the recorded error.
          if (result != 0)
            break;

          // Once the entry is written, its dial parameters are stored from the local fields; a
          // failure here is recorded in aqc only if no earlier error is there.
          MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, settings.e, 'ö', 221);
          MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, phoneNumber, 'Ť', 329);
          StaticTable.SetCallbackNumber<RASDIALPARAMS, string>(dialParams, callbackNumber, 'Î', 199);
          MulticastUdpClient.SetDialParameter<RASDIALPARAMS, string>(dialParams, settings.F, 'ɓ', 639);
          ConnectionRecord.ApplyDialPassword<string, RASDIALPARAMS>(dialParams, password, BufferDefaults.V, 363);
          S2kWriteStream.SetDomainName<RASDIALPARAMS, string>(dialParams, settings.I, 'Ǣ', 472);
          result = Ras.RasSetEntryDialParams.Invoke(GetPhonebook(), CertificateSet.ToHandle<StructBase>(dialParams, 634, 'ȱ'), false);
          if (result != 0 && aqc == null)
            aqc = new PgpException(result, DescribeError(result));

          break;
        }

        case 7:
        {
          // Result 123 is treated as success, so that code is neither reported nor recorded.
          result = Ras.RasDeleteEntry.Invoke(GetPhonebook(), settings.e);
          if (result == 123)
            result = 0;

          break;
        }

        case 2:
        {
          // Disconnect hangs up settings.W and then polls its status until RasGetConnectStatus
          // returns 6, reporting each state on the way; it then clears the handle and sets
          // dialDone.
          if (KeyRing2.CompareHandles(settings.W, IntPtr.Zero, 'Ɠ', 405))
          {
            Ras.RasHangUp.Invoke(settings.W);
            do
            {
              StartSession();
              finished = 6 == Ras.RasGetConnectStatus.Invoke(settings.W, CertificateSet.ToHandle<StructBase>(status, 917, 'Ϟ'));
              if (finished)
              {
                OnState(8193, 0, "Disconnected", "OK");
              }
              else
              {
                string errorText = DescribeError(CertificateInfo2.H<RASCONNSTATUS>(status, 928, 965));
                string stateText = DescribeState(ByteBuffer.GetConnState<RASCONNSTATUS>(status, 'ˀ', 683));
                OnState((int)ByteBuffer.GetConnState<RASCONNSTATUS>(status, 'Í', 166), CertificateInfo2.H<RASCONNSTATUS>(status, 350, 315), errorText, stateText);
              }
            } while (!finished);

            settings.W = IntPtr.Zero;
            dialDone = true;
          }

          break;
        }

        case 3:
        {
          // The buffer starts at one RASENTRYNAME with its size written at offset 0, as the RAS
          // enumeration functions expect in the first element. On 603 RasEnumEntries has put the
          // needed size into bufferSize, so the buffer is reallocated to that size and the call is
          // repeated once.
          RASENTRYNAME entryName = new RASENTRYNAME();
          bufferSize = NativeStructHeader.ReadStructSize<StructBase>(entryName, 863, 821);
          IntPtr buffer = PgpSubKey.AllocateLocal(NativeStructHeader.ReadStructSize<StructBase>(entryName, 807, 845), 156, 149);
          StreamHelper.WriteIntToPointer(buffer, 0, NativeStructHeader.ReadStructSize<StructBase>(entryName, 999, 909), 'ϸ', 904);
          count = 0;
          result = Ras.RasEnumEntries.Invoke(null, GetPhonebook(), buffer, ref bufferSize, out count);
          if (result == 603)
          {
            RandomAccessStream.FreeBuffer(ref buffer, 'ĸ', 302);
            buffer = PgpSubKey.AllocateLocal(bufferSize, 91, 82);
            StreamHelper.WriteIntToPointer(buffer, 0, NativeStructHeader.ReadStructSize<StructBase>(entryName, 944, 986), '÷', 135);
            result = Ras.RasEnumEntries.Invoke(null, GetPhonebook(), buffer, ref bufferSize, out count);
          }

          if (result == 0)
          {
            // Entries lie back to back, so entry index starts at buffer + size * index; with a
            // structure size of 264, index 2 starts 528 bytes in.
            for (index = 0; index < count; index++)
            {
              HostLookup.SetEntryPointer<RASENTRYNAME>(entryName, new IntPtr(CertificateWriter.ConvertHandle(buffer, 112, 58) + NativeStructHeader.ReadStructSize<StructBase>(entryName, 429, 455) * index), 652, 755);
              OnEntry(LineParser.GetEntryName<RASENTRYNAME>(entryName, 752, 'ʰ'));
            }
          }
          else
          {
            // A failed listing is reported through ReportError with code 202 and the RAS code in
            // the message, such as "Cannot list phonebook (621)."; result stays nonzero, so the
            // finally block records it as well.
            string message = (string)TemplateFormatter.X<object, object, object>("Cannot list phonebook (", result, ").", 276, 363);
            ReportError(new PgpException(202, message));
          }

          // The structure's pointer is cleared before the buffer is freed, so it no longer refers
          // to released memory.
          HostLookup.SetEntryPointer<RASENTRYNAME>(entryName, IntPtr.Zero, 864, 799);
          RandomAccessStream.FreeBuffer(ref buffer, 'Τ', 946);
          break;
        }

        case 4:
        {
          // Connections are enumerated with the same size-at-offset-0 and retry-on-603 pattern as
          // entries.
          RASCONN connection = new RASCONN();
          bufferSize = NativeStructHeader.ReadStructSize<StructBase>(connection, 632, 530);
          IntPtr buffer = PgpSubKey.AllocateLocal(NativeStructHeader.ReadStructSize<StructBase>(connection, 188, 214), 40, 33);
          StreamHelper.WriteIntToPointer(buffer, 0, NativeStructHeader.ReadStructSize<StructBase>(connection, 860, 822), 'ϥ', 917);
          count = 0;
          result = Ras.RasEnumConnections.Invoke(buffer, ref bufferSize, out count);
          if (result == 603)
          {
            NSSystem.FreeHLocal(ref buffer);
            buffer = NSSystem.AllocHLocal(bufferSize);
            Marshal.WriteInt32(buffer, 0, ((StructBase)connection).dwSize);
            result = Ras.RasEnumConnections.Invoke(buffer, ref bufferSize, out count);
          }

          if (result == 0)
          {
            for (index = 0; index < count; index++)
            {
              // The element's dwSize is rewritten before its status is read, and the status is
              // reported through OnStatus together with the connection handle, entry name, device
              // name and type and the state text.
              connection.ptr = new IntPtr((long)buffer + ((StructBase)connection).dwSize * index);
              Marshal.WriteInt32((IntPtr)connection, 0, ((StructBase)connection).dwSize);
              Ras.RasGetConnectStatus.Invoke(connection.hrasConn, (IntPtr)status);
              OnStatus(connection.hrasConn, connection.szEntryName, status.szDeviceName, status.szDeviceType, DescribeState(status.RasConnState));
            }

            connection.ptr = IntPtr.Zero;
          }

          NSSystem.FreeHLocal(ref buffer);
          break;
        }

        case 5:
        {
          RASDEVINFO device = new RASDEVINFO();
          bufferSize = ((StructBase)device).dwSize;
          IntPtr buffer = NSSystem.AllocHLocal(bufferSize);
          Marshal.WriteInt32(buffer, 0, ((StructBase)device).dwSize);
          count = 0;
          result = Ras.RasEnumDevices.Invoke(buffer, ref bufferSize, out count);
          // Besides 603, a bufferSize that came back larger than one structure also triggers the
          // reallocation and second call.
          bool retry = result == 603 || bufferSize > ((StructBase)device).dwSize;
          if (retry)
          {
            NSSystem.FreeHLocal(ref buffer);
            buffer = NSSystem.AllocHLocal(bufferSize);
            Marshal.WriteInt32(buffer, 0, ((StructBase)device).dwSize);
            result = Ras.RasEnumDevices.Invoke(buffer, ref bufferSize, out count);
          }

          if (result == 0)
          {
            for (index = 0; index < count; index++)
            {
              // Walks the device records by structure size and passes each name and type to
              // OnDevice.
              device.ptr = new IntPtr((long)buffer + ((StructBase)device).dwSize * index);
              OnDevice(device.szDeviceName, device.szDeviceType);
            }

            device.ptr = IntPtr.Zero;
          }

          NSSystem.FreeHLocal(ref buffer);
          break;
        }
      }
    }
    catch (Exception ex)
    {
      // A failure inside an action is reported rather than thrown; a connect that already holds a
      // handle in settings.p is hung up so it does not stay open, and the device info buffer is
      // released.
      ReportError(ex);
      if (action == 1 && settings.p != IntPtr.Zero)
      {
        Ras.RasHangUp.Invoke(settings.p);
        settings.p = IntPtr.Zero;
      }

      if (deviceInfo != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(deviceInfo);
        deviceInfo = IntPtr.Zero;
      }
    }
    finally
    {
      // The device buffer is freed here only if the catch did not already clear it. settings.K
      // returns to 0, and a nonzero result becomes the recorded PgpException unless an earlier
      // error is already kept in aqc.
      if (deviceInfo != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(deviceInfo);
        deviceInfo = IntPtr.Zero;
      }

      settings.K = 0;
      if (result != 0 && aqc == null)
        aqc = new PgpException(result, DescribeError(result));

      base.GetSyncFlag();
      ((BufferDefaults)this).IsFlagSet();
    }
  }

  /// <summary>
  /// Runs action 0, which hangs up only while a connect is in progress and otherwise does nothing.
  /// </summary>
  internal override void Close()
  {
    Execute(0);
  }

  public void Connect()
  {
    Execute(1);
  }

  public void CreateEntry()
  {
    Execute(6);
  }

  public void DeleteEntry()
  {
    Execute(7);
  }

  public void Disconnect()
  {
    Execute(2);
  }

  public void EnumConnections()
  {
    Execute(4);
  }

  public void EnumDevices()
  {
    Execute(5);
  }

  public void EnumEntries()
  {
    Execute(3);
  }

  /// <summary>
  /// Runs a connect with interactiveDial forced to true, so the dial dialog is used, and restores
  /// the previous value even when Execute throws the busy exception.
  /// </summary>
  public void ConnectSilently()
  {
    bool wasInteractive = interactiveDial;
    try
    {
      interactiveDial = true;
      Execute(1);
    }
    finally
    {
      interactiveDial = wasInteractive;
    }
  }

  /// <summary>
  /// Resets the dial strings to empty, settings.l to 1, interactive dialing off and the entry to a
  /// fresh RASENTRY; dial mode, the override flags, the create options and the handles keep their
  /// values. HandleRasEvent is installed only when no callback exists, so repeated resets do not
  /// add it twice.
  /// </summary>
  private void ApplyDefaults()
  {
    settings.K = 0;
    callbackNumber = "";
    settings.I = "";
    password = "";
    arj = "";
    settings.e = "";
    phoneNumber = "";
    settings.F = "";
    settings.l = 1U;
    interactiveDial = false;
    entry = new RASENTRY();
    bool noCallback = dialCallback == null;
    if (noCallback)
      dialCallback = new RasDialFunc(this.HandleRasEvent);
  }

  /// <summary>
  /// RasDial progress callback. Under the aqf lock it ignores messages other than CallbackMagic,
  /// reports every state to the listener and decides whether the dial has ended: states up to 17
  /// end it only when error is nonzero, 4096 to 4099 and 601 to 801 count as failures, and 8192 or
  /// 8193 mark it done.
  /// </summary>
  internal void HandleRasEvent(int message, int state, int error)
  {
    lock (aqf)
    {
      if (message == 52429)
      {
        string stateText = DescribeState((RASCONNSTATE)state);
        string errorText = DescribeError(error);
        OnState(state, error, stateText, errorText);
        bool mustStop = false;
        if (state > 17)
        {
          switch (state)
          {
            case 4096:
            case 4097:
            case 4098:
            case 4099:
              mustStop = true;
              break;

            case 8192:
            case 8193:
              dialDone = true;
              break;

            default:
              if (state > 600 && state <= 801)
                mustStop = true;
              break;
          }
        }

        // The failure message uses the state number and text when the state itself lies in 601 to
        // 801, otherwise the error number and its text; for state 3 with error 676 the template
        // gets 676 and "The line is busy.". The dial is then hung up and marked done, so
        // RunAction's wait loop exits.
        if (mustStop || error != 0)
        {
          string format = "Error dialing phonebook entry ({0}): {1}";
          string text;
          if (state > 600 && state <= 801)
            text = (string)RsaPublicKey.FormatMessage<string, object, object>(format, state, stateText, 501, 'Ƈ');
          else
            text = (string)RsaPublicKey.FormatMessage<string, object, object>(format, error, errorText, 843, '\u0339');

          ReportError(new PgpException(BufferDefaults.t, text));
          Ras.RasHangUp.Invoke(settings.p);
          settings.p = IntPtr.Zero;
          dialDone = true;
        }
      }
    }
  }

  /// <summary>
  /// On Win32NT returns arj when it is nonempty; on other platforms, or with arj empty, returns
  /// null, which the RAS functions take as the default phonebook.
  /// </summary>
  private string GetPhonebook()
  {
    string phonebook;
    bool isNt = ConfigEntry2.T<OperatingSystem>(NotationPacket.Y(802, 783), 557, 595) == PlatformID.Win32NT;
    if (!isNt)
      phonebook = null;
    else
      phonebook = StringLengthHelper.J<string>(arj, BufferDefaults.t, 268) > 0 ? arj : null;

    return phonebook;
  }

  /// <summary>
  /// Texts for the connection states that OnState and OnStatus report; any unlisted value, such as
  /// 22, gets the generic text.
  /// </summary>
  private string DescribeState(RASCONNSTATE state)
  {
    switch ((int)state)
    {
      case 0:
        return "open port";

      case 1:
        return "port opened";

      case 2:
        return "connect device";

      case 3:
        return "device connected";

      case 4:
        return "all devices connected";

      case 5:
        return "authenticate";

      case 6:
        return "authenticate: notify";

      case 7:
        return "authentication: retry";

      case 8:
        return "authentication: callback";

      case 9:
        return "authentication: change password";

      case 10:
        return "authentication: project";

      case 11:
        return "authentication: link speed";

      case 12:
        return "authentication: acknowledge";

      case 13:
        return "reauthentication";

      case 14:
        return "authenticated";

      case 15:
        return "prepare for callback";

      case 16:
        return "wait for modem reset";

      case 17:
        return "wait for modem callback";

      case 18:
        return "projected";

      case 19:
        return "start authentication";

      case 20:
        return "callback complete";

      case 21:
        return "logon network";

      case 4096:
        return "interactive";

      case 4097:
        return "retry authentication";

      case 4098:
        return "callback set by Caller";

      case 4099:
        return "password expired";

      case 8192:
        return "connected";

      case 8193:
        return "disconnected";

      default:
        return "no description available";
    }
  }

  private string FormatAddress(int value)
  {
    byte[] bytes = (byte[])Asn1Codec.yi.O(value, 976, 'ϯ');
    string text;
    bool hasAddress = bytes[0] != 0 || bytes[1] != 0 || bytes[2] != 0 || bytes[3] != 0;
    if (!hasAddress)
      text = "";
    else
      text = (string)AesCipher3.FormatMessage<string>("{0}.{1}.{2}.{3}", new object[4] { bytes[0], bytes[1], bytes[2], bytes[3] }, 955, 976);

    return text;
  }

  private int ParseAddress(string text)
  {
    string[] parts = (string[])AesEncryptStream.SplitString<string>(text, new char[1] { '.' }, 932, 'Έ');
    byte[] bytes = new byte[4];
    int value;
    if (parts.Length == 4)
    {
      bytes[0] = ContentTypeExtension.ParseByteValue<string>(parts[0], 522, 'ȏ');
      bytes[1] = ContentTypeExtension.ParseByteValue<string>(parts[1], 905, 'Ό');
      bytes[2] = ContentTypeExtension.ParseByteValue<string>(parts[2], 913, 'Δ');
      bytes[3] = byte.Parse(parts[3]);
      value = BitConverter.ToInt32(bytes, 0);
    }
    else
    {
      value = TransportBase.ReadInt32(bytes, 0, 753, 714);
    }

    return value;
  }

  /// <summary>
  /// Returns createEntryOptions when it is nonzero; otherwise builds the options: 16 when
  /// settings.g is set through UseRemoteDefaultGateway, 512 always, 4 and 2 when the two formatted
  /// addresses are nonempty, and 4096 for type-2 entries. For example, gateway on, no addresses and
  /// a type-2 entry give 16 | 512 | 4096 = 4624.
  /// </summary>
  private int GetCreateOptions()
  {
    int options;
    if (createEntryOptions != 0)
    {
      options = createEntryOptions;
    }
    else
    {
      options = 0;
      if (settings.g)
        options |= 16;

      options |= 512;
      if (StringLengthHelper.J<string>(GetCompressionLevel(), 202, 233) > 0)
        options |= 4;

      if (StringLengthHelper.J<string>(GetDeviceType(), 471, 500) > 0)
        options |= 2;

      if (CertificateReader.GetEntryType<RASENTRY>(entry, 'η', 'β') == 2)
        options |= 4096;
    }

    return options;
  }

  /// <summary>
  /// Maps RAS result codes 0 and 600 to 955 to fixed texts; a code without a case, such as 123 or
  /// 5, is passed to HashContext.LookupErrorMessage.
  /// </summary>
  public static string DescribeError(int code)
  {
    switch (code)
    {
      case 0: return "Success.";
      case 600: return "An operation is pending.";
      case 601: return "The port handle is invalid.";
      case 602: return "The port is already open.";
      case 603: return "Caller's buffer is too small.";
      case 604: return "Wrong information specified.";
      case 605: return "Cannot set port information.";
      case 606: return "The port is not connected.";
      case 607: return "The event is invalid.";
      case 608: return "The device does not exist.";
      case 609: return "The device type does not exist.";
      case 610: return "The buffer is invalid.";
      case 611: return "The route is not available.";
      case 612: return "The route is not allocated.";
      case 613: return "Invalid compression specified.";
      case 614: return "Out of buffers.";
      case 615: return "The port was not found.";
      case 616: return "An asynchronous request is pending.";
      case 617: return "The port or device is already disconnecting.";
      case 618: return "The port is not open.";
      case 619: return "The port is disconnected.";
      case 620: return "There are no endpoints.";
      case 621: return "Cannot open the phone book file.";
      case 622: return "Cannot load the phone book file.";
      case 623: return "Cannot find the phone book entry.";
      case 624: return "Cannot write the phone book file.";
      case 625: return "Invalid information found in the phone book.";
      case 626: return "Cannot load a string.";
      case 627: return "Cannot find key.";
      case 628: return "The port was disconnected.";
      case 629: return "The port was disconnected by the remote machine.";
      case 630: return "The port was disconnected due to hardware failure.";
      case 631: return "The port was disconnected by the user.";
      case 632: return "The structure size is incorrect.";
      case 633: return "The port is already in use or is not configured for Remote Access dialout.";
      case 634: return "Cannot register your computer on the remote network.";
      case 635: return "Unknown error.";
      case 636: return "The wrong device is attached to the port.";
      case 637: return "The string could not be converted.";
      case 638: return "The request has timed out.";
      case 639: return "No asynchronous net available.";
      case 640: return "A NetBIOS error has occurred.";
      case 641: return "The server cannot allocate NetBIOS resources needed to support the client.";
      case 642: return "One of your NetBIOS names is already registered on the remote network.";
      case 643: return "A network adapter at the server failed.";
      case 644: return "You will not receive network message popups.";
      case 645: return "Internal authentication error.";
      case 646: return "The account is not permitted to log on at this time of day.";
      case 647: return "The account is disabled.";
      case 648: return "The password has expired.";
      case 649: return "The account does not have Remote Access permission.";
      case 650: return "The Remote Access server is not responding.";
      case 651: return "Your modem (or other connecting device) has reported an error.";
      case 652: return "Unrecognized response from the device.";
      case 653: return "A macro required by the device was not found in the device .INF file section.";
      case 654: return "A command or response in the device .INF file section refers to an undefined macro";
      case 655: return "The <message> macro was not found in the device .INF file section.";
      case 656: return "The <defaultoff> macro in the device .INF file section contains an undefined macro";
      case 657: return "The device .INF file could not be opened.";
      case 658: return "The device name in the device .INF or media .INI file is too long.";
      case 659: return "The media .INI file refers to an unknown device name.";
      case 660: return "The device .INF file contains no responses for the command.";
      case 661: return "The device .INF file is missing a command.";
      case 662: return "Attempted to set a macro not listed in device .INF file section.";
      case 663: return "The media .INI file refers to an unknown device type.";
      case 664: return "Cannot allocate memory.";
      case 665: return "The port is not configured for Remote Access.";
      case 666: return "Your modem (or other connecting device) is not functioning.";
      case 667: return "Cannot read the media .INI file.";
      case 668: return "The connection dropped.";
      case 669: return "The usage parameter in the media .INI file is invalid.";
      case 670: return "Cannot read the section name from the media .INI file.";
      case 671: return "Cannot read the device type from the media .INI file.";
      case 672: return "Cannot read the device name from the media .INI file.";
      case 673: return "Cannot read the usage from the media .INI file.";
      case 674: return "Cannot read the maximum connection BPS rate from the media .INI file.";
      case 675: return "Cannot read the maximum carrier BPS rate from the media .INI file.";
      case 676: return "The line is busy.";
      case 677: return "A person answered instead of a modem.";
      case 678: return "There is no answer.";
      case 679: return "Cannot detect carrier.";
      case 680: return "There is no dial tone.";
      case 681: return "General error reported by device.";
      case 682: return "ERROR WRITING SECTIONNAME";
      case 683: return "ERROR WRITING DEVICETYPE";
      case 684: return "ERROR WRITING DEVICENAME";
      case 685: return "ERROR WRITING MAXCONNECTBPS";
      case 686: return "ERROR WRITING MAXCARRIERBPS";
      case 687: return "ERROR WRITING USAGE";
      case 688: return "ERROR WRITING DEFAULTOFF";
      case 689: return "ERROR READING DEFAULTOFF";
      case 690: return "ERROR EMPTY INI FILE";
      case 691: return "Access denied because username and/or password is invalid on the domain.";
      case 692: return "Hardware failure in port or attached device.";
      case 693: return "ERROR NOT BINARY MACRO";
      case 694: return "ERROR DCB NOT FOUND";
      case 695: return "ERROR STATE MACHINES NOT STARTED";
      case 696: return "ERROR STATE MACHINES ALREADY STARTED";
      case 697: return "ERROR PARTIAL RESPONSE LOOPING";
      case 698: return "A response keyname in the device .INF file is not in the expected format.";
      case 699: return "The device response caused buffer overflow.";
      case 700: return "The expanded command in the device .INF file is too long.";
      case 701: return "The device moved to a BPS rate not supported by the COM driver.";
      case 702: return "Device response received when none expected.";
      case 703: return "ERROR INTERACTIVE MODE";
      case 704: return "ERROR BAD CALLBACK NUMBER";
      case 705: return "ERROR INVALID AUTH STATE";
      case 706: return "ERROR WRITING INITBPS";
      case 707: return "X.25 diagnostic indication.";
      case 708: return "The account has expired.";
      case 709: return "Error changing password on domain.";
      case 710: return "Serial overrun errors were detected while communicating with your modem.";
      case 711: return "RasMan initialization failure. Check the event log.";
      case 712: return "Biplex port is initializing. Wait a few seconds and redial.";
      case 713: return "No active ISDN lines are available.";
      case 714: return "Not enough ISDN channels are available to make the call.";
      case 715: return "Too many errors occurred because of poor phone line quality.";
      case 716: return "The Remote Access IP configuration is unusable.";
      case 717: return "No IP addresses are available in the static pool of Remote Access IP addresses.";
      case 718: return "PPP timeout.";
      case 719: return "PPP terminated by remote machine.";
      case 720: return "No PPP control protocols configured.";
      case 721: return "Remote PPP peer is not responding.";
      case 722: return "The PPP packet is invalid.";
      case 723: return "The phone number, including prefix and suffix, is too long.";
      case 724: return "The IPX protocol cannot dial-out on the port because the computer is an IPX router.";
      case 725: return "The IPX protocol cannot dial-in on the port because the IPX router is not installed.";
      case 726: return "The IPX protocol cannot be used for dial-out on more than one port at a time.";
      case 727: return "Cannot access TCPCFG.DLL.";
      case 728: return "Cannot find an IP adapter bound to Remote Access.";
      case 729: return "SLIP cannot be used unless the IP protocol is installed.";
      case 730: return "Computer registration is not complete.";
      case 731: return "The protocol is not configured.";
      case 732: return "The PPP negotiation is not converging.";
      case 733: return "The PPP control protocol for this network protocol is not available on the server.";
      case 734: return "The PPP link control protocol terminated..";
      case 735: return "The requested address was rejected by the server..";
      case 736: return "The remote computer terminated the control protocol.";
      case 737: return "Loopback detected..";
      case 738: return "The server did not assign an address.";
      case 739: return "The remote server cannot use the Windows NT encrypted password.";
      case 740: return "The TAPI devices configured for Remote Access failed to initialize or were not installed correctly.";
      case 741: return "The local computer does not support encryption.";
      case 742: return "The remote server does not support encryption.";
      case 743: return "The remote server requires encryption.";
      case 744: return "Cannot use the IPX net number assigned by the remote server. Check the event log.";
      case 745: return "ERROR_INVALID_SMM";
      case 746: return "ERROR_SMM_UNINITIALIZED";
      case 747: return "ERROR_NO_MAC_FOR_PORT";
      case 748: return "ERROR_SMM_TIMEOUT";
      case 749: return "ERROR_BAD_PHONE_NUMBER";
      case 750: return "ERROR_WRONG_MODULE";
      case 751: return "The callback number contains an invalid character. Only the following 18 characters are allowed: 0 to 9, T, P, W, (, ), -, @, and space";
      case 752: return "A syntax error was encountered while processing a script.";
      case 753: return "The connection could not be disconnected because it was created by the multi-protocol router.";
      case 754: return "The system could not find the multi-link bundle.";
      case 755: return "The system cannot perform automated dial because this connection has a custom dialer specified.";
      case 756: return "This connection is already being dialed.";
      case 757: return "Remote Access Services could not be started automatically. Additional information is provided in the event log.";
      case 758: return "Internet Connection Sharing is already enabled on the connection.";
      case 759: return "An error occurred while the existing Internet Connection Sharing settings were being changed.";
      case 760: return "An error occurred while routing capabilities were being enabled.";
      case 761: return "An error occurred while Internet Connection Sharing was being enabled for the connection.";
      case 762: return "An error occurred while the local network was being configured for sharing.";
      case 763: return "Internet Connection Sharing cannot be enabled. There is more than one LAN connection other than the connection to be shared.";
      case 764: return "No smart card reader is installed.";
      case 765: return "Internet Connection Sharing cannot be enabled. A LAN connection is already configured with the IP address that is required for automatic IP addressing.";
      case 766: return "A certificate could not be found. Connections that use the L2TP protocol over IPSec require the installation of a machine certificate, also known as a computer certificate.";
      case 767: return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network has more than one IP address configured. Please reconfigure the LAN connection with a single IP address before enabling Internet Connection Sharing.";
      case 768: return "The connection attempt failed because of failure to encrypt data.";
      case 769: return "The specified destination is not reachable.";
      case 770: return "The remote computer rejected the connection attempt.";
      case 771: return "The connection attempt failed because the network is busy.";
      case 772: return "The remote computer's network hardware is incompatible with the type of call requested.";
      case 773: return "The connection attempt failed because the destination number has changed.";
      case 774: return "The connection attempt failed because of a temporary failure. Try connecting again.";
      case 775: return "The call was blocked by the remote computer.";
      case 776: return "The call could not be connected because the remote computer has invoked the Do Not Disturb feature.";
      case 777: return "The connection attempt failed because the modem (or other connecting device on the remote computer is out of order.";
      case 778: return "It was not possible to verify the identity of the server.";
      case 779: return "To dial out using this connection you must use a smart card.";
      case 780: return "An attempted function is not valid for this connection.";
      case 781: return "The connection requires a certificate, and no valid certificate was found. For further assistance, click More Info or search Help and Support Center for this error number.";
      case 782: return "Internet Connection Sharing (ICS and Internet Connection Firewall (ICF cannot be enabled because Routing and Remote Access has been enabled on this computer. To enable ICS or ICF, first disable Routing and Remote Access. For more information about Routing and Remote Access, ICS, or ICF, see Help and Support.";
      case 783: return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network is either not present, or is disconnected from the network. Please ensure that the LAN adapter is connected before enabling Internet Connection Sharing.";
      case 784: return "You cannot dial using this connection at logon time, because it is configured to use a user name different than the one on the smart card. If you want to use it at logon time, you must configure it to use the user name on the smart card.";
      case 785: return "You cannot dial using this connection at logon time, because it is not configured to use a smart card. If you want to use it at logon time, you must edit the properties of this connection so that it uses a smart card.";
      case 786: return "The L2TP connection attempt failed because there is no valid machine certificate on your computer for security authentication.";
      case 787: return "The L2TP connection attempt failed because the security layer could not authenticate the remote computer.";
      case 788: return "The L2TP connection attempt failed because the security layer could not negotiate compatible parameters with the remote computer.";
      case 789: return "The L2TP connection attempt failed because the security layer encountered a processing error during initial negotiations with the remote computer.";
      case 790: return "The L2TP connection attempt failed because certificate validation on the remote computer failed.";
      case 791: return "The L2TP connection attempt failed because security policy for the connection was not found.";
      case 792: return "The L2TP connection attempt failed because security negotiation timed out.";
      case 793: return "The L2TP connection attempt failed because an error occurred while negotiating security.";
      case 794: return "The Framed Protocol RADIUS attribute for this user is not PPP.";
      case 795: return "The Tunnel Type RADIUS attribute for this user is not correct.";
      case 796: return "The Service Type RADIUS attribute for this user is neither Framed nor Callback Framed.";
      case 797: return "A connection to the remote computer could not be established because the modem was not found or was busy. For further assistance, click More Info or search Help and Support Center for this error number.";
      case 798: return "A certificate could not be found that can be used with this Extensible Authentication Protocol.";
      case 799: return "Internet Connection Sharing (ICS cannot be enabled due to an IP address conflict on the network. ICS requires the host be configured to use 192.168.0.1. Please ensure that no other client on the network is configured to use 192.168.0.1.";
      case 800: return "Unable to establish the VPN connection. The VPN server may be unreachable, or security parameters may not be configured properly for this connection.";
      case 801: return "This connection is configured to validate the identity of the access server, but Windows cannot verify the digital certificate sent by the server.";
      case 802: return "The card supplied was not recognized. Please check that the card is inserted correctly, and fits tightly.";
      case 803: return "The PEAP configuration stored in the session cookie does not match the current session configuration.";
      case 804: return "The PEAP identity stored in the session cookie does not match the current identity.";
      case 805: return "You cannot dial using this connection at logon time, because it is configured to use logged on user's credentials.";
      case 900: return "The router is not running.";
      case 901: return "The interface is already connected.";
      case 902: return "The specified protocol identifier is not known to the router.";
      case 903: return "The Demand-dial Interface Manager is not running.";
      case 904: return "An interface with this name is already registered with the router.";
      case 905: return "An interface with this name is not registered with the router.";
      case 906: return "The interface is not connected.";
      case 907: return "The specified protocol is stopping.";
      case 908: return "The interface is connected and hence cannot be deleted.";
      case 909: return "The interface credentials have not been set.";
      case 910: return "This interface is already in the process of connecting.";
      case 911: return "An update of routing information on this interface is already in progress.";
      case 912: return "The interface configuration in invalid. There is already another interface that is connected to the same interface on the remote router.";
      case 913: return "A Remote Access Client attempted to connect over a port that was reserved for Routers only.";
      case 914: return "A Demand Dial Router attempted to connect over a port that was reserved for Remote Access Clients only.";
      case 915: return "The client interface with this name already exists and is currently connected.";
      case 916: return "The interface is in a disabled state.";
      case 917: return "The authentication protocol was rejected by the remote peer.";
      case 918: return "There are no authentication protocols available for use.";
      case 919: return "The remote computer refused to be authenticated using the configured authentication protocol. The line has been disconnected.";
      case 920: return "The remote account does not have Remote Access permission.";
      case 921: return "The remote account has expired.";
      case 922: return "The remote account is disabled.";
      case 923: return "The remote account is not permitted to logon at this time of day.";
      case 924: return "Access was denied to the remote peer because username and/or password is invalid on the domain.";
      case 925: return "There are no routing enabled ports available for use by this demand dial interface.";
      case 926: return "The port has been disconnected due to inactivity.";
      case 927: return "The interface is not reachable at this time.";
      case 928: return "The Demand Dial service is in a paused state.";
      case 929: return "The interface has been disconnected by the administrator.";
      case 930: return "The authentication server did not respond to authentication requests in a timely fashion.";
      case 931: return "The maximum number of ports allowed for use in the multilinked connection has been reached.";
      case 932: return "The connection time limit for the user has been reached.";
      case 933: return "The maximum limit on the number of LAN interfaces supported has been reached.";
      case 934: return "The maximum limit on the number of Demand Dial interfaces supported has been reached.";
      case 935: return "The maximum limit on the number of Remote Access clients supported has been reached.";
      case 936: return "The port has been disconnected due to the BAP policy.";
      case 937: return "Because another connection of your type is in use, the incoming connection cannot accept your connection request.";
      case 938: return "No RADIUS servers were located on the network.";
      case 939: return "An invalid response was received from the RADIUS authentication server. Make sure that the case sensitive secret password for the RADIUS server is set correctly.";
      case 940: return "You do not have permission to connect at this time.";
      case 941: return "You do not have permission to connect using the current device type.";
      case 942: return "You do not have permission to connect using the selected authentication protocol.";
      case 943: return "BAP is required for this user.";
      case 944: return "The interface is not allowed to connect at this time.";
      case 945: return "The saved router configuration is incompatible with the current router.";
      case 946: return "RemoteAccess has detected older format user accounts that will not be migrated automatically. To migrate these manually, run XXXX.";
      case 948: return "The transport is already installed with the router.";
      case 949: return "Received invalid signature length in packet from RADIUS server.";
      case 950: return "Received invalid signature in packet from RADIUS server.";
      case 951: return "Did not receive signature along with EAPMessage from RADIUS server.";
      case 952: return "Received packet with invalid length or Id from RADIUS server.";
      case 953: return "Received packet with attribute with invalid length from RADIUS server.";
      case 954: return "Received invalid packet from RADIUS server.";
      case 955: return "Authenticator does not match in packet from RADIUS server.";
      default: return (string)HashContext.LookupErrorMessage(code, 'Í', 'Û');
    }
  }

  /// <summary>
  /// The On* methods forward to the IEntryWriter listener only while one is set and no error is
  /// recorded in aqc, so after the first recorded failure the remaining events of that action are
  /// dropped.
  /// </summary>
  public void OnStatus(object handle, string entryName, string deviceName, string deviceType, string state)
  {
    bool silent = settings.n == null || aqc != null;
    if (!silent)
      settings.n.Q(handle, entryName, deviceName, deviceType, state);
  }

  public void OnDevice(string deviceName, string deviceType)
  {
    bool silent = settings.n == null || aqc != null;
    if (!silent)
      settings.n.h(deviceName, deviceType);
  }

  /// <summary>
  /// Coded messages pass the same listener gate as the On* methods.
  /// </summary>
  public override void ReportMessage(int code, string message)
  {
    bool silent = settings.n == null || aqc != null;
    if (!silent)
      settings.n.Q(code, message);
  }

  public void OnEntry(string entryName)
  {
    bool silent = settings.n == null || aqc != null;
    if (!silent)
      settings.n.S(entryName);
  }

  public void OnState(int state, int error, string stateText, string errorText)
  {
    bool silent = settings.n == null || aqc != null;
    if (!silent)
      settings.n.K(state, error, stateText, errorText);
  }

  /// <summary>
  /// Does nothing unless settings.A was set through the OutputDebug setting. With arguments the
  /// format is filled in; the text then goes out as an OnState call with state and error 0 and
  /// "[Debug]" as its third argument, so debug lines share OnState's listener gate.
  /// </summary>
  private void LogDebug(string format, params object[] args)
  {
    bool enabled = settings.A;
    if (!enabled)
      return;

    string text = format;
    bool hasArgs = args != null && args.Length > 0;
    if (hasArgs)
      text = (string)AesCipher3.FormatMessage<string>(format, args, 789, 894);

    OnState(0, 0, "[Debug]", text);
  }

  /// <summary>
  /// Same effect as the Reset setting in ApplySetting.
  /// </summary>
  internal void ResetSettings()
  {
    ApplyDefaults();
  }

  /// <summary>
  /// Plain record of a byte array, a name, a size and flags; LayoutKind.Auto lets the runtime order
  /// its fields, so it cannot be marshaled to native code.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  internal struct ConnectionInfo
  {
    internal byte[] Data;

    internal string Name;

    internal int Size;

    internal int Flags;
  }
}
}
