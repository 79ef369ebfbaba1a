/*
 * Keeps the settings of one Windows Remote Access phonebook entry and reports on dialing it.
 * Simple flags sit in private fields; most other values sit in the shared state record, and
 * per-entry data sits in the structure held in state.l. dx reads or writes any of these by name.
 * Z(string) loads an entry's properties into state.l through EMZ, and the action methods send a
 * numeric code to the base OV through L(int). Dial progress arrives at T(int,int,int) under the
 * base lock A, where it is described, forwarded to the attached Rip client and, for failure
 * states, raised as a CodedException.
 */
namespace kwo170n
{
    /// <summary>
    /// Per-entry data lives in state.l, and ResetProperties and Z(string) replace that structure
    /// rather than clear it. So any reference to an older state.l held elsewhere no longer reflects
    /// the current entry after either of them runs.
    /// </summary>
    internal sealed class RCQ : RdS
    {
        public const int j = 143;
        public const int t = 302;
        /// <summary>
        /// 303 is also the literal code the dial callback passes to CodedException, so M and that
        /// literal stay equal only if both are changed together.
        /// </summary>
        public const int M = 303;

        private const int OperationLimit = 6;
        private const int OperationNone = 0;
        /// <summary>
        /// The public action methods pass these numbers to L(int) as literals, and vw alone uses a
        /// named constant. So renumbering the constants does not change what reaches OV, except for
        /// vw.
        /// </summary>
        private const int OperationDial = 1;
        private const int OperationCode2 = 2;
        private const int OperationCode3 = 3;
        private const int OperationCode4 = 4;
        private const int OperationCode5 = 5;
        private const int OperationCode6 = 6;
        private const int OperationCode7 = 7;

        public const int ijn = 0;
        public const int n = 1;
        public const int ijo = 2;
        public const int ijp = 3;
        public const int ijq = 4;

        /// <summary>
        /// T(int,int,int) acts only on callbacks whose first argument equals b. It still takes and
        /// releases lock A for every other value but does nothing else with them.
        /// </summary>
        internal const int b = 52429;

        /// <summary>
        /// Set through OO and read through vP. OO and ResetProperties both store empty text in
        /// place of null, so vP returns null only before ResetProperties has run.
        /// </summary>
        private string userData;
        /// <summary>
        /// Handed to EMZ.T when the dial callback sees a failure and then set to IntPtr.Zero. A
        /// second failure report therefore passes zero.
        /// </summary>
        private System.IntPtr connectionHandle;
        /// <summary>
        /// Bit set shared by the dx names UsePrefixSuffix (1), PausedStates (2), IgnoreModemSpeaker
        /// (4), SetModemSpeaker (8), IgnoreSoftwareCompression (16), SetSoftwareCompression (32),
        /// PauseOnScript (1024) and UseCustomScripting (8192). ResetProperties sets it to 1, so
        /// only UsePrefixSuffix is on after a reset.
        /// </summary>
        private uint dialOptions;
        /// <summary>
        /// Combined delegate behind DialStateChanged. ResetProperties stores T(int,int,int) here
        /// when it is null, so a new instance starts with that one handler.
        /// </summary>
        private Eiv dialCallback;
        /// <summary>
        /// Read and written only through the AllowEntryOverride name in dx. ResetProperties does
        /// not change it.
        /// </summary>
        private bool allowEntryOverride;
        /// <summary>
        /// Zero means ComputeCreateEntryOptions builds the flags itself; any other value is
        /// returned in their place. Writing 0 through dx switches back to the computed flags, and
        /// ResetProperties leaves this field as it is.
        /// </summary>
        private int createEntryOptions;
        /// <summary>
        /// Shared record behind most getters, setters and dx names. state.h holds the client that
        /// receives every notification, and state.l holds the loaded entry structure.
        /// </summary>
        private ETg.b state;

        /// <summary>
        /// Handlers are combined into dialCallback itself, so adding or removing one changes the
        /// same delegate that ResetProperties tests for null.
        /// </summary>
        private event Eiv DialStateChanged
        {
            // MethodImplOptions.Synchronized makes this accessor lock the instance. Two threads
            // adding at once therefore cannot lose one of their Combine results.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Combine with a null current value returns value itself. The cast is needed
                // because Combine is typed as Delegate.
                dialCallback = (Eiv)System.Delegate.Combine(dialCallback, value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                // Delegate.Remove yields null once the last handler is gone. The next
                // ResetProperties then installs T(int,int,int) again.
                dialCallback = (Eiv)System.Delegate.Remove(dialCallback, value);
            }
        }

        /// <summary>
        /// Each member is first given an explicit value, then ResetProperties overwrites the string
        /// members with empty text, sets dialOptions to 1, creates state.l and installs the
        /// callback. state.M and state.c start true and are not touched by that reset.
        /// </summary>
        internal RCQ(object client, object container)
            : base(container)
        {
            state.R = default;
            state.v = null;
            state.n = null;
            state.p = null;
            state.Y = null;
            state.d = null;
            state.O = null;
            this.userData = null;
            state.F = default;
            state.t = default;
            connectionHandle = default;
            state.g = default;
            dialOptions = default;
            state.A = null;
            state.j = default;
            dialCallback = default;
            state.I = default;
            state.M = true;
            this.allowEntryOverride = default;
            state.eai = default;
            // With state.c true, ComputeCreateEntryOptions includes flag 16 until
            // UseRemoteDefaultGateway is written as false.
            state.c = true;
            state.l = default;
            this.createEntryOptions = default;
            state.h = null;
            state.u = default;
            // The client is kept only when it is a Rip. Any other object, null included, leaves
            // state.h null, and every forwarding method then returns without doing anything.
            bool isClient = client is Rip;
            if (isClient)
            {
                state.h = (Rip)client;
            }

            // Runs last so that it replaces the nulls assigned above. After construction none of
            // the string members it covers is null, and state.l already holds a structure.
            ResetProperties();
        }

        /// <summary>
        /// Read and write path for every dial-option flag in dx. For a read it reports whether all
        /// bits of flag are set in dialOptions; for a write it sets or clears them from B() and
        /// returns empty text. Example: with dialOptions 1, a read of flag 4 gives "False", and a
        /// write with B() true makes dialOptions 5.
        /// </summary>
        private string AccessOption(RTZ setting, uint flag)
        {
            string result = "";

            if (setting.a())
            {
                // bool.ToString gives "True" or "False", the same text the other flag names in dx
                // return.
                result =
                    ((dialOptions & flag) == flag).ToString();
            }
            else
            {
                if (setting.B())
                {
                    dialOptions |= flag;
                }
                else
                {
                    // The complement keeps every other bit. Example: dialOptions 5 with flag 4
                    // cleared becomes 1.
                    dialOptions &= ~flag;
                }
            }

            return result;
        }

        /// <summary>
        /// Name-based property access. setting.y picks the name; when setting.a() is true the
        /// current value comes back as text, otherwise a value from B(), yx() or C() is stored and
        /// the method ends with empty text. Names that match none of these go to base.dx, whose
        /// result is returned unchanged.
        /// </summary>
        protected internal override string dx(RTZ setting)
        {
            if (setting.y("InteractiveDial"))
            {
                if (setting.a())
                {
                    return
                        "" + (state.j ? "True" : "False");
                }

                // After a write the chain ends at the final return of empty text, as it does for
                // every other write below.
                state.j = setting.B();
            }
            else if (setting.y("VPNType"))
            {
                if (setting.a())
                {
                    // The raw state.F is returned through J(), not the translated value from B().
                    return
                        J().ToString();
                }

                // Goes through r(int), so a value outside 0 to 4 is stored as 0, and a later read
                // returns "0".
                r(setting.yx());
            }
            else if (setting.y("AllowEntryOverride"))
            {
                if (setting.a())
                {
                    return
                        this.allowEntryOverride.ToString();
                }

                this.allowEntryOverride = setting.B();
            }
            else if (setting.y("UseCountryAndAreaCodes"))
            {
                // With no entry structure, reads and writes alike return "False", and the write is
                // dropped.
                if (state.l == null)
                {
                    return
                        false.ToString();
                }

                if (setting.a())
                {
                    // The flag is bit 1 of state.l.K, and writes keep the other bits. Example: K =
                    // 6 becomes 7 when written true, and goes back to 6 when written false.
                    return
                        ((state.l.K & 1) != 0).ToString();
                }

                if (setting.B())
                {
                    state.l.K |= 1;
                }
                else
                {
                    state.l.K &= ~1;
                }
            }
            else if (setting.y("CountryCode"))
            {
                // Reads and writes both return empty text when there is no entry structure.
                if (state.l == null)
                {
                    return
                        "";
                }
                else
                {
                    if (setting.a())
                    {
                        return
                            state.l.H.ToString();
                    }
                    else
                    {
                        // Taken as an integer from yx(), so the read above returns its decimal
                        // text.
                        state.l.H = setting.yx();
                    }
                }
            }
            else if (setting.y("AreaCode"))
            {
                if (state.l == null)
                {
                    return
                        "";
                }
                else
                {
                    if (setting.a())
                    {
                        // Returned as stored, with no null-to-empty step like the one the
                        // top-level string setters apply.
                        return
                            state.l.R;
                    }
                    else
                    {
                        state.l.R = setting.C();
                    }
                }
            }
            else if (setting.y("OverrideEntrySetting"))
            {
                if (setting.a())
                {
                    // Concatenating a bool gives "True" or "False", matching the other flag names.
                    return
                        "" + state.eai;
                }

                state.eai = setting.B();
            }
            else if (setting.y("UseRemoteDefaultGateway"))
            {
                if (setting.a())
                {
                    return
                        "" + (state.c ? "True" : "False");
                }

                // Also decides flag 16 in ComputeCreateEntryOptions, so this write changes what
                // the CreateEntryOptions name reads unless an override is set.
                state.c = setting.B();
            }
            else if (setting.y("UsePrefixSuffix"))
            {
                // Each dial-option name maps to one bit of dialOptions, and AccessOption's text is
                // returned for both reads and writes.
                return
                    this.AccessOption(setting, 1);
            }
            else if (setting.y("PausedStates"))
            {
                return
                    this.AccessOption(setting, 2);
            }
            else if (setting.y("IgnoreModemSpeaker"))
            {
                return
                    this.AccessOption(setting, 4);
            }
            else if (setting.y("SetModemSpeaker"))
            {
                return
                    this.AccessOption(setting, 8);
            }
            else if (setting.y("IgnoreSoftwareCompression"))
            {
                return
                    this.AccessOption(setting, 16);
            }
            else if (setting.y("SetSoftwareCompression"))
            {
                return
                    this.AccessOption(setting, 32);
            }
            else if (setting.y("PauseOnScript"))
            {
                return
                    this.AccessOption(setting, 1024);
            }
            else if (setting.y("UseCustomScripting"))
            {
                return
                    this.AccessOption(setting, 8192);
            }
            else if (setting.y("Reset"))
            {
                // setting.a() is not checked here, so even a read of this name resets. The values
                // behind VPNType, OutputDebug, UseRemoteDefaultGateway, OverrideEntrySetting,
                // AllowEntryOverride, CreateEntryOptions and DeviceInfo survive the reset.
                ResetProperties();
            }
            else if (setting.y("OutputDebug"))
            {
                if (setting.a())
                {
                    return
                        state.u ? "True" : "False";
                }

                // state.u gates WriteDebug; while it is false no debug text is built or sent.
                state.u = setting.B();
            }
            else if (setting.y("CreateEntryOptions"))
            {
                if (setting.a())
                {
                    // A read returns the computed flags or the stored override, so it can differ
                    // from the last value written. Example: after writing 0, the read gives 528
                    // with the default settings.
                    return
                        "" + ComputeCreateEntryOptions();
                }

                this.createEntryOptions = setting.yx();
            }
            else if (setting.y("DeviceInfo"))
            {
                if (setting.a())
                {
                    // An unset value reads as empty text. Otherwise the stored data goes through
                    // TextByteUtil.K with 8 and then Hi, the reverse direction of the write below.
                    return
                        state.A == null ? "" : TextByteUtil.Hi(TextByteUtil.K(8, state.A));
                }

                // Input text goes through TextByteUtil.HP and then v with 8 before being kept in
                // state.A. ResetProperties does not clear state.A.
                state.A = TextByteUtil.v(8, TextByteUtil.HP(setting.C()));
            }
            else
            {
                // Unmatched names are answered by the base class.
                return
                    base.dx(setting);
            }

            return
                "";
        }

        /// <summary>
        /// Returns state.R. ResetProperties sets it to 0, and r() treats 0 as the idle state.
        /// </summary>
        internal int v()
        {
            int value =
                state.R;
            return value;
        }

        /// <summary>
        /// Every action method passes its code through here to the base OV: be() passes 0, vU and
        /// vl pass 1, vd 2, vi 3, vh 4, vN 5, vw 6 and vQ 7.
        /// </summary>
        internal void L(int operation)
        {
            OV(operation);
        }

        internal string P()
        {
            string value =
                state.v;
            return value;
        }

        /// <summary>
        /// Null becomes empty text, so P() returns null only if something bypasses this setter.
        /// </summary>
        internal void D(string value)
        {
            state.v =
                value != null
                    ? value
                    : "";
        }

        internal string w()
        {
            string value =
                state.n;

            return value;
        }

        /// <summary>
        /// Same null-to-empty rule as D, for state.n, which w() reads.
        /// </summary>
        internal void X(string value)
        {
            string text = value != null
                ?
                    value
                :
                    ""
                ;

            state.n =
                text;
        }

        /// <summary>
        /// Reads state.l.A, or empty text when there is no entry structure.
        /// </summary>
        internal string Q()
        {
            string value;

            if (
                state.l
                    ==
                null)
            {
                value = "";
            }
            else
            {
                value =
                    state.l.A;
            }

            return
                value;
        }

        /// <summary>
        /// When there is no entry structure, the value is dropped with no error. Unlike the
        /// top-level setters, null is stored as given.
        /// </summary>
        internal void g(string value)
        {
            bool missing =
                state.l
                    ==
                null
                ;
            if (missing)
            {
                return;
            }

            state.l.A = value;
        }

        /// <summary>
        /// Reads state.l.D; K(string) writes it.
        /// </summary>
        internal string N()
        {
            string value;

            if (
                state.l == null)
            {
                value = "";
            }
            else
            {
                value =
                    state.l.D;
            }

            return value;
        }

        /// <summary>
        /// Stores into state.l.D. When FRC.F accepts value against "vpn" and the OS major version
        /// is 5 or more, state.l.g becomes 2, which adds 4096 to the computed create-entry options.
        /// Writing a different value later leaves g as it is.
        /// </summary>
        internal void K(string value)
        {
            if (state.l == null)
            {
                return;
            }

            state.l.D = value;
            if (
                FRC.F<string, string>(value, "vpn", 1015, 974) && System.Environment.OSVersion.Version.Major >= 5
            )
            {
                state.l.g = 2;
            }
        }

        /// <summary>
        /// A zero address reads as empty text. ComputeCreateEntryOptions relies on that emptiness
        /// to decide whether to add flag 4.
        /// </summary>
        internal string i()
        {
            string value;

            if (
                state.l
                    ==
                null
            )
            {
                value = "";
            }
            else
            {
                value =
                    this.FormatIpAddress(
                        state.l.Y
                        );
            }

            return value;
        }

        /// <summary>
        /// Parsed by ParseIpAddress, so a part that is not a number from 0 to 255 throws from
        /// Byte.Parse, and text without exactly four dot-separated parts goes to RZa.S. With no
        /// entry structure nothing is parsed.
        /// </summary>
        internal void P(string value)
        {
            if (
                state.l
                    ==
                null
            )
            {
                return;
            }

            state.l.Y =
                ParseIpAddress(value);
        }

        /// <summary>
        /// Formats state.l.c. When this returns non-empty text, ComputeCreateEntryOptions adds flag
        /// 2.
        /// </summary>
        internal string f()
        {
            string value;

            if (
                (state.l == null)
            )
            {
                value = "";
            }
            else
            {
                value =
                    this.FormatIpAddress(
                        state.l.c
                    );
            }

            return value;
        }

        /// <summary>
        /// Same parsing rules as P(string), stored in state.l.c.
        /// </summary>
        internal void B(string value)
        {
            if (
                state.l
                    ==
                null
            )
            {
                return;
            }

            state.l.c = ParseIpAddress(value);
        }

        /// <summary>
        /// Reads state.l.S as stored, or empty text without an entry structure; H(string) writes it
        /// with no null replacement.
        /// </summary>
        internal string K()
        {
            string value;

            if (
                state.l
                    ==
                null
            )
            {
                value = "";
            }
            else
            {
                value =
                    state.l.S;
            }

            return value;
        }

        internal void H(string value)
        {
            if (
                state.l
                    ==
                null
            )
            {
                return;
            }

            state.l.S = value;
        }

        /// <summary>
        /// Formats state.l.O with the same rule: a zero address becomes empty text.
        /// </summary>
        internal string S()
        {
            string value;

            if (
                state.l
                    ==
                null
            )
            {
                value = "";
            }
            else
            {
                value =
                    this.FormatIpAddress(
                        state.l.O
                        );
            }

            return value;
        }

        /// <summary>
        /// Same parsing rules as P(string), stored in state.l.O.
        /// </summary>
        internal void u(string value)
        {
            if (
                state.l
                    ==
                null
            )
            {
                return;
            }

            state.l.O =
                ParseIpAddress(value);
        }

        /// <summary>
        /// Returns state.t boxed as an object; m(object) is its setter.
        /// </summary>
        internal object O()
        {
            object value =
                state.t;
            return value;
        }

        /// <summary>
        /// This is an unboxing cast. value must be a boxed IntPtr: null throws
        /// NullReferenceException and any other type throws InvalidCastException.
        /// </summary>
        internal void m(object value)
        {
            state.t =
                (System.IntPtr)value;
        }

        /// <summary>
        /// True while state.R is 0, the value ResetProperties sets.
        /// </summary>
        internal bool r()
        {
            bool idle =
                state.R
                    ==
                0;
            return
                idle;
        }

        internal string m()
        {
            string value =
                state.p;
            return
                value;
        }

        /// <summary>
        /// Null becomes empty text for state.p, which m() reads.
        /// </summary>
        internal void N(string value)
        {
            string text =
                value != null
                    ?
                        value
                    :
                        ""
                ;

            state.p =
                text;
        }

        /// <summary>
        /// state.Y is also the phonebook path: GetPhonebookPath returns it on Windows NT when it is
        /// not empty.
        /// </summary>
        internal string E()
        {
            string value;

            value =
                state.Y
                    ;
            return value;
        }

        /// <summary>
        /// Null becomes empty text. That keeps state.Y non-null, which GetPhonebookPath relies on
        /// when it reads Length.
        /// </summary>
        internal void y(string value)
        {
            string text =
                    value != null
                        ?
                            value
                        :
                            ""
                    ;

            state.Y =
                text;
        }

        internal int J()
        {
            int value;

            value =
                state.F;
            return value;
        }

        /// <summary>
        /// Translates state.F: 1 stays 1, 2 becomes 3, 3 becomes 5, and 0, 4 or anything else gives
        /// 0. Example: after r(4), J() returns 4 but B() returns 0.
        /// </summary>
        internal int B()
        {
            int result;

            switch (
                state.F
                )
            {
                case
                1
                :
                    result
                        =
                    1;
                    break;
                case
                2
                :
                    result
                        =
                    3;
                    break;
                case
                3
                :
                    result
                        =
                    5;
                    break;
                default
                :
                    result
                        =
                    0;
                    break;
            }

            return result;
        }

        /// <summary>
        /// The value is stored first and replaced by 0 when it is out of range. So r(-1) and r(5)
        /// both leave state.F at 0, while r(4) keeps 4.
        /// </summary>
        internal void r(int value)
        {
            int vpnType = value;

            state.F = vpnType;
            bool valid = 
                value >= 0 
                && 
                value <= 4;
            if (
                !valid
            )
            {
                {
                    int fallback = 0;
                    state.F = fallback;
                }
            }
        }

        internal string Z()
        {
            string value;

            value = state.d;
            return value;
        }

        /// <summary>
        /// Selects a phonebook entry by name and loads its properties into state.l through EMZ.frq.
        /// An empty or null name takes its name from an EMZ.f listing and reads with a null
        /// phonebook argument. A non-empty name reads from GetPhonebookPath(). No call result is
        /// returned; only the non-empty path writes the results to the debug log.
        /// </summary>
        internal void Z(string value)
        {
            int result;
            int entrySize;
            Eik entryNames;
            int namesSize;
            int entryCount;
            EiH entry;
            int propertiesSize;

            // The name is cut to 255 characters. Example: a 300-character name keeps its first
            // 255, and null becomes empty text.
            string entryName = 
                value != null 
                    ?
                        value.Substring(
                            0,
                            System.Math.Min(255, value.Length)
                        )
                    :
                        ""
                ;

            state.d =
                entryName;
            // Logged before branching, so the log shows the name as given, not the name found by
            // the listing below.
            WriteDebug(
                "SetPhonebookEntry:{0}",
                state.d);

            // Checks the stored name, so a null value is handled the same as an empty one.
            if (
                entryName.Length == 0
                )
            {
                WriteDebug("value.Length = 0");
                // A new structure replaces state.l before any call, so data from the earlier entry
                // is gone even if the calls below fail.
                state.l = new EiH();
                // The structure's own q is the starting buffer size. It is passed by reference,
                // and the call may change it, which is why it is read from q again before the
                // retry.
                entrySize = state.l.q;
                entryNames = new Eik();
                namesSize =
                    entryNames.q;
                entryCount = 0;
                result =
                    EMZ.f(
                        null,
                        0,
                        (System.IntPtr)(EBM)entryNames,
                        ref namesSize,
                        out entryCount
                    );
                // The name taken from entryNames.b replaces the empty stored name, so Z() returns
                // it afterwards and the reads below use it.
                state.d = entryNames.b;

                result =
                    EMZ.frq(
                        null,
                        state.d,
                        (System.IntPtr)(EBM)state.l,
                        ref entrySize,
                        default(int),
                        0
                    );
                // 603 means the buffer was too small. The same call is tried once more with the
                // structure's own size.
                if (
                    result == 603
                    )
                {
                    entrySize = state.l.q;
                    result =
                        EMZ.frq(
                            null,
                            state.d,
                            (System.IntPtr)(EBM)state.l,
                            ref entrySize,
                            default(int),
                            0
                        );
                }
            }
            else
            {
                // The first read goes into a structure that is then thrown away. Only a result of
                // 0 or 603 leads to the real read into a new state.l; any other result leaves the
                // previous state.l in place.
                entry =
                    new EiH();
                propertiesSize = entry.q;

                result =
                    EMZ.frq(
                        GetPhonebookPath(),
                        state.d,
                        (System.IntPtr)(EBM)entry,
                        ref propertiesSize,
                        default(int),
                        0
                    );
                WriteDebug(
                    "GetEP={0} size:{1}",
                    result,
                    propertiesSize);
                if (
                    result == 603 
                    || 
                    result == 0
                    )
                {
                    // A fresh structure, so the real read doesn't carry over fields from a
                    // previously loaded entry.
                    state.l =
                        new EiH();
                    propertiesSize = state.l.q;
                    result =
                        EMZ.frq(
                            GetPhonebookPath(),
                            state.d,
                            (System.IntPtr)(EBM)state.l,
                            ref propertiesSize,
                            default(int),
                            0
                        );

                    WriteDebug(
                        "1GetEP={0} size:{1}",
                        result,
                        propertiesSize
                    );
                    // Second try, with the structure's own size.
                    if (
                        result == 603
                    )
                    {
                        propertiesSize = state.l.q;
                        result = EMZ.frq
                            (
                                GetPhonebookPath(),
                                state.d,
                                (System.IntPtr)(EBM)state.l,
                                ref propertiesSize,
                                default(int),
                                0
                            );
                        WriteDebug(
                            "2GetEP={0} size:{1}"
                            ,
                            result,
                            propertiesSize
                        );
                    }
                }
            }
        }

        internal string vt()
        {
            string value;

            value = state.O
                    ;
            return
                value;
        }

        /// <summary>
        /// Null becomes empty text for state.O, which vt() reads.
        /// </summary>
        internal void Oq(string value)
        {
            string text =
                value != null
                    ?
                        value
                    :
                        ""
                ;

            state.O =
                text;
        }

        /// <summary>
        /// Always true; no state is consulted.
        /// </summary>
        internal bool vv()
        {
            bool supported =
                true;
            return
                supported;
        }

        internal string vP()
        {
            string value =
                this.userData
                    ;
            return
                value;
        }

        /// <summary>
        /// Null becomes empty text, the same rule ResetProperties applies to userData.
        /// </summary>
        internal void OO(string value)
        {
            this.userData
                =
            value != null
                ?
                    value
                :
                    ""
                ;
        }

        /// <summary>
        /// Override of the base hook; it sends code 0 to OV through L(int).
        /// </summary>
        internal override void be()
        {
            this.L(0);
        }

        public void vU()
        {
            this.L(1)
                    ;
        }

        public void vw()
        {
            this.L(OperationCode6)
                    ;
        }

        public void vQ()
        {
            this.L(7)
                    ;
        }

        public void vd()
        {
            this.L(2)
                    ;
        }

        public void vh()
        {
            this.L(4)
                    ;
        }

        public void vN()
        {
            this.L(5)
                    ;
        }

        public void vi()
        {
            this.L(3)
                    ;
        }

        /// <summary>
        /// Sends code 1 with InteractiveDial forced on for the length of the L(1) call. The finally
        /// restores the previous state.j even when OV throws, so the caller's setting survives. vU
        /// sends the same code without forcing it.
        /// </summary>
        public void vl()
        {
            {
                bool previousInteractive;

                previousInteractive =
                    state.j;

                try
                {
                    {
                        bool interactive;

                        interactive =
                            true
                            ;
                        state.j = interactive
                            ;
                    }
                    this.L(1)
                    ;
                }
                finally
                {
                    {
                        state.j = previousInteractive
                            ;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the per-entry strings, user data and interactive flag, sets dialOptions to 1 and
        /// replaces state.l with a new structure. It installs T(int,int,int) as the callback only
        /// when there is none. Reached from the constructor, the Reset name in dx and vS.
        /// </summary>
        private void ResetProperties()
        {
            {
                state.R = 0
                    ;
                state.v = "";
                state.n = "";
                state.p = "";
                state.Y = "";
                state.d = "";
                state.O = "";
                this.userData
                    =
                "";
                // 1 is the UsePrefixSuffix bit, so a reset leaves that option on and every other
                // dial-option flag off.
                dialOptions
                    =
                1;
                state.j = default(bool)
                    ;
                state.l = new EiH()
                    ;

                // A null test rather than an assignment, so handlers added through
                // DialStateChanged are not replaced when Reset runs again.
                if (
                    dialCallback == null
                )
                {
                    {
                        dialCallback
                            = new Eiv(
                                this.T
                            );
                    }
                }
            }
        }

        /// <summary>
        /// Dial progress callback. Under lock A it describes the state and error, passes them to
        /// the client through T(int,int,string,string), then decides whether this is a failure.
        /// States above 17 are sorted by value; at 17 or below, only a non-zero errorCode counts as
        /// a failure.
        /// </summary>
        internal void T(int connection, int connectionState, int errorCode)
        {
            object syncRoot = A;
            // Monitor.Exit sits in finally, so an exception from the client notification or from
            // dl still releases A.
            System.Threading.Monitor.Enter(syncRoot);

            try
            {
                if (connection == b)
                {
                    string stateText =
                        this.DescribeConnectionState((EiE)connectionState)
                        ;

                    string errorText =
                        OD(
                            errorCode
                        )
                        ;

                    // Every matching callback reaches the client here, before failure handling, so
                    // the client sees the state even when an exception follows.
                    this.T(
                        connectionState,
                        errorCode,
                        stateText,
                        errorText
                    );

                    bool requiresAction = 
                        false;

                    if (connectionState > 17)
                    {
                        switch (
                            connectionState
                        )
                        {
                            // 4096 is 0x1000, so these four labels cover 0x1000 through 0x1003,
                            // each treated as a failure.
                            case 4096:
                            case 0x1001:
                            case 0x1002:
                            case 0x1003:
                                requiresAction = true;

                                break;

                            // 8192 is 0x2000. These two states set state.M but count as a failure
                            // only when errorCode is not zero.
                            case 8192:
                            case 0x2001:
                                state.M = true;

                                break;
                            default:

                                // Example: state 678 with error 0 falls here and counts as a
                                // failure, because 678 lies in 601 to 801.
                                if (
                                    connectionState > 600
                                    && connectionState <= 801
                                )
                                {
                                    requiresAction = true;
                                }

                                break;
                        }

                    }

                    // Example: state 0x1000 with error 0 gives "Error dialing phonebook entry (0):
                    // Success.", because 0x1000 is outside 601 to 801 and OD(0) is "Success.".
                    if (
                        requiresAction 
                        || 
                        errorCode != 0
                    )
                    {
                        {
                            string message = 
                                "Error dialing phonebook entry ({0}): {1}"
                                ;
                            // For states 601 to 801 the state number and its description fill the
                            // message, because errorCode may be 0 for them.
                            if (
                                connectionState > 600
                                && 
                                connectionState <= 801
                            )
                            {
                                message = string.Format(
                                            message,
                                            connectionState,
                                            stateText);
                            }
                            else
                            {
                                message =
                                    string.Format(
                                            message,
                                            errorCode,
                                            errorText);
                            }

                            // dl gets the exception before EMZ.T runs. If dl throws,
                            // connectionHandle is not passed on and state.M is not set, though
                            // lock A is still released.
                            dl(
                                new CodedException
                                    (
                                        303,
                                        message
                                    ));
                        }
                        // Zeroed right after the call, so later failure reports pass IntPtr.Zero.
                        EMZ.T(connectionHandle);
                        connectionHandle =
                            System.IntPtr.Zero
                            ;
                        state.M = true;
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(
                    syncRoot
                );
            }
        }

        /// <summary>
        /// Returns null on platforms other than Win32NT and whenever state.Y is empty; otherwise it
        /// returns state.Y. Z(string) passes the result as the phonebook argument for named
        /// entries.
        /// </summary>
        private string GetPhonebookPath()
        {
            string path;

            if (
                System.Environment.OSVersion.Platform
                !=
                (
                    System.PlatformID.Win32NT
                )
            )
            {
                path = null;
            }
            else
            {
                {
                    // state.Y is not null here, because both ResetProperties and y(string) store
                    // empty text in place of null.
                    path =
                        (
                            (
                                state.Y
                                .Length 
                                > 
                                0
                            )
                        )
                            ? 
                            state.Y 
                            : 
                                null;
                }
            }

            return path;
        }

        /// <summary>
        /// Text used only for notifications and error messages. An int cast to EiE that matches no
        /// named value falls to the default text.
        /// </summary>
        private string DescribeConnectionState(EiE connectionState)
        {
            string description;

            switch (
                connectionState
                    )
            {
                case EiE.Q:

                    description =
                        "open port";
                    break;

                case EiE.W:

                    description =
                        "port opened";
                    break;

                case EiE.t:

                    description =
                        "connect device";
                    break;

                case EiE.J:

                    description =
                        "device connected";
                    break;

                case EiE.i:

                    description =
                        "all devices connected";
                    break;

                case EiE.U:

                    description =
                        "authenticate";
                    break;

                case EiE.v:

                    description =
                        "authenticate: notify";
                    break;

                case EiE.F:

                    description =
                        "authentication: retry";
                    break;

                case EiE.R:

                    description =
                        "authentication: callback";
                    break;

                case EiE.L:

                    description =
                        "authentication: change password";
                    break;

                case EiE.n:

                    description =
                        "authentication: project";
                    break;

                case EiE.e:

                    description =
                        "authentication: link speed";
                    break;

                case EiE.c:

                    description =
                        "authentication: acknowledge";
                    break;

                case EiE.M:

                    description =
                        "reauthentication";
                    break;

                case EiE.x:

                    description =
                        "authenticated";
                    break;

                case EiE.k:

                    description =
                        "prepare for callback";
                    break;

                case EiE.O:

                    description =
                        "wait for modem reset";
                    break;

                case EiE.p:

                    description =
                        "wait for modem callback";
                    break;

                case EiE.S:

                    description =
                        "projected";
                    break;

                case EiE.Y:

                    description =
                        "start authentication";
                    break;

                case EiE.h:

                    description =
                        "callback complete";
                    break;

                case EiE.a:

                    description =
                        "logon network";
                    break;

                case EiE.B:

                    description =
                        "interactive";
                    break;

                case EiE.z:

                    description =
                        "retry authentication";
                    break;

                case EiE.WQ:

                    description =
                        "callback set by Caller";
                    break;

                case EiE.WW:

                    description =
                        "password expired";
                    break;

                case EiE.Wt:

                    description =
                        "connected";
                    break;

                case EiE.WJ:

                    description =
                        "disconnected";
                    break;

                default:

                    description =
                        "no description available";
                    break;
            }

            return description;
        }

        /// <summary>
        /// Splits the int with BitConverter, whose byte order is the machine's. The parts therefore
        /// follow memory order, and ParseIpAddress rebuilds the int the same way. Example: stored
        /// bytes [10, 0, 0, 1] become the four pattern arguments in that order.
        /// </summary>
        private string FormatIpAddress(
            int address
        )
        {
            byte[] bytes = System.BitConverter.GetBytes(address);

            string text;

            // All four bytes zero means no address, shown as empty text; ComputeCreateEntryOptions
            // depends on that.
            if (bytes[0] == 0
                &&
                bytes[1] == 0
                &&
                bytes[2] == 0
                &&
                bytes[3] == 0)
            {
                text = "";
            }
            else
            {
                {
                    text = CS.D
                            <string>(
                                "{0}.{1}.{2}.{3}",
                                new object[]
                                {
                                    bytes[0],
                                    bytes[1],
                                    bytes[2],
                                    bytes[3]
                                },
                                30, 60);
                }
            }

            return text;
        }

        /// <summary>
        /// Counterpart of FormatIpAddress. Exactly four dot-separated parts are parsed with
        /// Byte.Parse, which throws FormatException for a non-number and OverflowException above
        /// 255. Any other count goes to RZa.S with the still-zero buffer. A null address throws
        /// from Split.
        /// </summary>
        private int ParseIpAddress(string address)
        {
            string[] parts;

            string text = address;
            parts =
                text.Split(
                    new char[]
                    {
                        '.'
                    }
                        );

            int result;

            var bytes =
                new byte[4];

            // An empty string splits into one part, so clearing an address through a setter takes
            // this branch, not Byte.Parse.
            if (parts.Length != 4)
            {
                result =
                    RZa.S(bytes, 0, 760, 651);
            }
            else
            {
                bytes[0] =
                    System.Byte.Parse(parts[0]);
                bytes[1] =
                    System.Byte.Parse(parts[1]);
                bytes[2] =
                    System.Byte.Parse(parts[2]);
                bytes[3] =
                    System.Byte.Parse(parts[3]);

                // ToInt32 reads bytes in the same order GetBytes writes them, so each part returns
                // to the same position when FormatIpAddress formats the value.
                result =
                    System.BitConverter
                        .ToInt32(
                            bytes, 0);

            }

            return result;
        }

        /// <summary>
        /// Builds the create-entry flags unless an override is stored. Example with defaults:
        /// state.c true gives 16, plus 512 always, and no addresses with g not 2 give 528. With
        /// both addresses set and g equal to 2 the result is 16 + 512 + 4 + 2 + 4096 = 4630.
        /// </summary>
        private int ComputeCreateEntryOptions()
        {
            int options;

            int result;

            if (
                this.createEntryOptions != 0
                )
            {
                result =
                    this.createEntryOptions;
            }
            else
            {
                options = 0;
                if (state.c)
                {
                    options |= 16;
                }

                options |= 512;
                // i() is empty while state.l.Y is zero, so flag 4 follows whether that address was
                // set to something other than zero.
                if (i().Length > 0)
                {
                    options |= 4;
                }

                if (f().Length > 0)
                {
                    options |= 2;
                }

                // state.l is read directly here, without the null test the getters use. K(string)
                // is the setter in this class that makes g equal 2.
                if (state.l.g == 2)
                {
                    options |= 4096;
                }

                result =
                    options;
            }

            return result;
        }

        /// <summary>
        /// Static lookup from error code to message, used by T(int,int,int) to build errorText.
        /// Explicit cases cover 0, 600 to 805, 900 to 946 and 948 to 955. Every other code, such as
        /// 806 or 947, gets its text from EMY.u.
        /// </summary>
        public static string OD(int errorCode)
        {
            string message;

            switch (
                errorCode
                )
            {
                case 0x0:

                    message =
                        "Success.";
                    break;

                case 600:

                    message =
                        "An operation is pending.";
                    break;

                case 601:

                    message =
                        "The port handle is invalid.";
                    break;

                case 602:

                    message =
                        "The port is already open.";
                    break;

                // 603 is also the result on which Z(string) retries the property read.
                case 603:

                    message =
                        "Caller's buffer is too small.";
                    break;

                case 604:

                    message =
                        "Wrong information specified.";
                    break;

                case 605:

                    message =
                        "Cannot set port information.";
                    break;

                case 606:

                    message =
                        "The port is not connected.";
                    break;

                case 607:

                    message =
                        "The event is invalid.";
                    break;

                case 608:

                    message =
                        "The device does not exist.";
                    break;

                case 609:

                    message =
                        "The device type does not exist.";
                    break;

                case 610:

                    message =
                        "The buffer is invalid.";
                    break;

                case 611:

                    message =
                        "The route is not available.";
                    break;

                case 612:

                    message =
                        "The route is not allocated.";
                    break;

                case 613:

                    message =
                        "Invalid compression specified.";
                    break;

                case 614:

                    message =
                        "Out of buffers.";
                    break;

                case 615:

                    message =
                        "The port was not found.";
                    break;

                case 616:

                    message =
                        "An asynchronous request is pending.";
                    break;

                case 617:

                    message =
                        "The port or device is already disconnecting.";
                    break;

                case 618:

                    message =
                        "The port is not open.";
                    break;

                case 619:

                    message =
                        "The port is disconnected.";
                    break;

                case 620:

                    message =
                        "There are no endpoints.";
                    break;

                case 621:

                    message =
                        "Cannot open the phone book file.";
                    break;

                case 622:

                    message =
                        "Cannot load the phone book file.";
                    break;

                case 623:

                    message =
                        "Cannot find the phone book entry.";
                    break;

                case 624:

                    message =
                        "Cannot write the phone book file.";
                    break;

                case 625:

                    message =
                        "Invalid information found in the phone book.";
                    break;

                case 626:

                    message =
                        "Cannot load a string.";
                    break;

                case 627:

                    message =
                        "Cannot find key.";
                    break;

                case 628:

                    message =
                        "The port was disconnected.";
                    break;

                case 629:

                    message =
                        "The port was disconnected by the remote machine.";
                    break;

                case 630:

                    message =
                        "The port was disconnected due to hardware failure.";
                    break;

                case 631:

                    message =
                        "The port was disconnected by the user.";
                    break;

                case 632:

                    message =
                        "The structure size is incorrect.";
                    break;

                case 633:

                    message =
                        "The port is already in use or is not configured for Remote Access dialout.";
                    break;

                case 634:

                    message =
                        "Cannot register your computer on the remote network.";
                    break;

                case 635:

                    message =
                        "Unknown error.";
                    break;

                case 636:

                    message =
                        "The wrong device is attached to the port.";
                    break;

                case 637:

                    message =
                        "The string could not be converted.";
                    break;

                case 638:

                    message =
                        "The request has timed out.";
                    break;

                case 639:

                    message =
                        "No asynchronous net available.";
                    break;

                case 640:

                    message =
                        "A NetBIOS error has occurred.";
                    break;

                case 641:

                    message =
                        "The server cannot allocate NetBIOS resources needed to support the client.";
                    break;

                case 642:

                    message =
                        "One of your NetBIOS names is already registered on the remote network.";
                    break;

                case 643:

                    message =
                        "A network adapter at the server failed.";
                    break;

                case 644:

                    message =
                        "You will not receive network message popups.";
                    break;

                case 645:

                    message =
                        "Internal authentication error.";
                    break;

                case 646:

                    message =
                        "The account is not permitted to log on at this time of day.";
                    break;

                case 647:

                    message =
                        "The account is disabled.";
                    break;

                case 648:

                    message =
                        "The password has expired.";
                    break;

                case 649:

                    message =
                        "The account does not have Remote Access permission.";
                    break;

                case 650:

                    message =
                        "The Remote Access server is not responding.";
                    break;

                case 651:

                    message =
                        "Your modem (or other connecting device) has reported an error.";
                    break;

                case 652:

                    message =
                        "Unrecognized response from the device.";
                    break;

                case 653:

                    message =
                        "A macro required by the device was not found in the device .INF file section.";
                    break;

                case 654:

                    message =
                        "A command or response in the device .INF file section refers to an undefined macro";
                    break;

                case 655:

                    message =
                        "The <message> macro was not found in the device .INF file section.";
                    break;

                case 656:

                    message =
                        "The <defaultoff> macro in the device .INF file section contains an undefined macro";
                    break;

                case 657:

                    message =
                        "The device .INF file could not be opened.";
                    break;

                case 658:

                    message =
                        "The device name in the device .INF or media .INI file is too long.";
                    break;

                case 659:

                    message =
                        "The media .INI file refers to an unknown device name.";
                    break;

                case 660:

                    message =
                        "The device .INF file contains no responses for the command.";
                    break;

                case 661:

                    message =
                        "The device .INF file is missing a command.";
                    break;

                case 662:

                    message =
                        "Attempted to set a macro not listed in device .INF file section.";
                    break;

                case 663:

                    message =
                        "The media .INI file refers to an unknown device type.";
                    break;

                case 664:

                    message =
                        "Cannot allocate memory.";
                    break;

                case 665:

                    message =
                        "The port is not configured for Remote Access.";
                    break;

                case 666:

                    message =
                        "Your modem (or other connecting device) is not functioning.";
                    break;

                case 667:

                    message =
                        "Cannot read the media .INI file.";
                    break;

                case 668:

                    message =
                        "The connection dropped.";
                    break;

                case 669:

                    message =
                        "The usage parameter in the media .INI file is invalid.";
                    break;

                case 670:

                    message =
                        "Cannot read the section name from the media .INI file.";
                    break;

                case 671:

                    message =
                        "Cannot read the device type from the media .INI file.";
                    break;

                case 672:

                    message =
                        "Cannot read the device name from the media .INI file.";
                    break;

                case 673:

                    message =
                        "Cannot read the usage from the media .INI file.";
                    break;

                case 674:

                    message =
                        "Cannot read the maximum connection BPS rate from the media .INI file.";
                    break;

                case 675:

                    message =
                        "Cannot read the maximum carrier BPS rate from the media .INI file.";
                    break;

                case 676:

                    message =
                        "The line is busy.";
                    break;

                case 677:

                    message =
                        "A person answered instead of a modem.";
                    break;

                case 678:

                    message =
                        "There is no answer.";
                    break;

                case 679:

                    message =
                        "Cannot detect carrier.";
                    break;

                case 680:

                    message =
                        "There is no dial tone.";
                    break;

                case 681:

                    message =
                        "General error reported by device.";
                    break;

                case 682:

                    message =
                        "ERROR WRITING SECTIONNAME";
                    break;

                case 683:

                    message =
                        "ERROR WRITING DEVICETYPE";
                    break;

                case 684:

                    message =
                        "ERROR WRITING DEVICENAME";
                    break;

                case 685:

                    message =
                        "ERROR WRITING MAXCONNECTBPS";
                    break;

                case 686:

                    message =
                        "ERROR WRITING MAXCARRIERBPS";
                    break;

                case 687:

                    message =
                        "ERROR WRITING USAGE";
                    break;

                case 688:

                    message =
                        "ERROR WRITING DEFAULTOFF";
                    break;

                case 689:

                    message =
                        "ERROR READING DEFAULTOFF";
                    break;

                case 690:

                    message =
                        "ERROR EMPTY INI FILE";
                    break;

                case 691:

                    message =
                        "Access denied because username and/or password is invalid on the domain.";
                    break;

                case 692:

                    message =
                        "Hardware failure in port or attached device.";
                    break;

                case 693:

                    message =
                        "ERROR NOT BINARY MACRO";
                    break;

                case 694:

                    message =
                        "ERROR DCB NOT FOUND";
                    break;

                case 695:

                    message =
                        "ERROR STATE MACHINES NOT STARTED";
                    break;

                case 696:

                    message =
                        "ERROR STATE MACHINES ALREADY STARTED";
                    break;

                case 697:

                    message =
                        "ERROR PARTIAL RESPONSE LOOPING";
                    break;

                case 698:

                    message =
                        "A response keyname in the device .INF file is not in the expected format.";
                    break;

                case 699:

                    message =
                        "The device response caused buffer overflow.";
                    break;

                case 700:

                    message =
                        "The expanded command in the device .INF file is too long.";
                    break;

                case 701:

                    message =
                        "The device moved to a BPS rate not supported by the COM driver.";
                    break;

                case 702:

                    message =
                        "Device response received when none expected.";
                    break;

                case 703:

                    message =
                        "ERROR INTERACTIVE MODE";
                    break;

                case 704:

                    message =
                        "ERROR BAD CALLBACK NUMBER";
                    break;

                case 705:

                    message =
                        "ERROR INVALID AUTH STATE";
                    break;

                case 706:

                    message =
                        "ERROR WRITING INITBPS";
                    break;

                case 707:

                    message =
                        "X.25 diagnostic indication.";
                    break;

                case 708:

                    message =
                        "The account has expired.";
                    break;

                case 709:

                    message =
                        "Error changing password on domain.";
                    break;

                case 710:

                    message =
                        "Serial overrun errors were detected while communicating with your modem.";
                    break;

                case 711:

                    message =
                        "RasMan initialization failure. Check the event log.";
                    break;

                case 712:

                    message =
                        "Biplex port is initializing. Wait a few seconds and redial.";
                    break;

                case 713:

                    message =
                        "No active ISDN lines are available.";
                    break;

                case 714:

                    message =
                        "Not enough ISDN channels are available to make the call.";
                    break;

                case 715:

                    message =
                        "Too many errors occurred because of poor phone line quality.";
                    break;

                case 716:

                    message =
                        "The Remote Access IP configuration is unusable.";
                    break;

                case 717:

                    message =
                        "No IP addresses are available in the static pool of Remote Access IP addresses.";
                    break;

                case 718:

                    message =
                        "PPP timeout.";
                    break;

                case 719:

                    message =
                        "PPP terminated by remote machine.";
                    break;

                case 720:

                    message =
                        "No PPP control protocols configured.";
                    break;

                case 721:

                    message =
                        "Remote PPP peer is not responding.";
                    break;

                case 722:

                    message =
                        "The PPP packet is invalid.";
                    break;

                case 723:

                    message =
                        "The phone number, including prefix and suffix, is too long.";
                    break;

                case 724:

                    message =
                        "The IPX protocol cannot dial-out on the port because the computer is an IPX router.";
                    break;

                case 725:

                    message =
                        "The IPX protocol cannot dial-in on the port because the IPX router is not installed.";
                    break;

                case 726:

                    message =
                        "The IPX protocol cannot be used for dial-out on more than one port at a time.";
                    break;

                case 727:

                    message =
                        "Cannot access TCPCFG.DLL.";
                    break;

                case 728:

                    message =
                        "Cannot find an IP adapter bound to Remote Access.";
                    break;

                case 729:

                    message =
                        "SLIP cannot be used unless the IP protocol is installed.";
                    break;

                case 730:

                    message =
                        "Computer registration is not complete.";
                    break;

                case 731:

                    message =
                        "The protocol is not configured.";
                    break;

                case 732:

                    message =
                        "The PPP negotiation is not converging.";
                    break;

                case 733:

                    message =
                        "The PPP control protocol for this network protocol is not available on the server.";
                    break;

                case 734:

                    message =
                        "The PPP link control protocol terminated..";
                    break;

                case 735:

                    message =
                        "The requested address was rejected by the server..";
                    break;

                case 736:

                    message =
                        "The remote computer terminated the control protocol.";
                    break;

                case 737:

                    message =
                        "Loopback detected..";
                    break;

                case 738:

                    message =
                        "The server did not assign an address.";
                    break;

                case 739:

                    message =
                        "The remote server cannot use the Windows NT encrypted password.";
                    break;

                case 740:

                    message =
                        "The TAPI devices configured for Remote Access failed to initialize or were not installed correctly.";
                    break;

                case 741:

                    message =
                        "The local computer does not support encryption.";
                    break;

                case 742:

                    message =
                        "The remote server does not support encryption.";
                    break;

                case 743:

                    message =
                        "The remote server requires encryption.";
                    break;

                case 744:

                    message =
                        "Cannot use the IPX net number assigned by the remote server. Check the event log.";
                    break;

                case 745:

                    message =
                        "ERROR_INVALID_SMM";
                    break;

                case 746:

                    message =
                        "ERROR_SMM_UNINITIALIZED";
                    break;

                case 747:

                    message =
                        "ERROR_NO_MAC_FOR_PORT";
                    break;

                case 748:

                    message =
                        "ERROR_SMM_TIMEOUT";
                    break;

                case 749:

                    message =
                        "ERROR_BAD_PHONE_NUMBER";
                    break;

                case 750:

                    message =
                        "ERROR_WRONG_MODULE";
                    break;

                case 751:

                    message =
                        "The callback number contains an invalid character. Only the following 18 characters are allowed: 0 to 9, T, P, W, (, ), -, @, and space";
                    break;

                case 752:

                    message =
                        "A syntax error was encountered while processing a script.";
                    break;

                case 753:

                    message =
                        "The connection could not be disconnected because it was created by the multi-protocol router.";
                    break;

                case 754:

                    message =
                        "The system could not find the multi-link bundle.";
                    break;

                case 755:

                    message =
                        "The system cannot perform automated dial because this connection has a custom dialer specified.";
                    break;

                case 756:

                    message =
                        "This connection is already being dialed.";
                    break;

                case 757:

                    message =
                        "Remote Access Services could not be started automatically. Additional information is provided in the event log.";
                    break;

                case 758:

                    message =
                        "Internet Connection Sharing is already enabled on the connection.";
                    break;

                case 759:

                    message =
                        "An error occurred while the existing Internet Connection Sharing settings were being changed.";
                    break;

                case 760:

                    message =
                        "An error occurred while routing capabilities were being enabled.";
                    break;

                case 761:

                    message =
                        "An error occurred while Internet Connection Sharing was being enabled for the connection.";
                    break;

                case 762:

                    message =
                        "An error occurred while the local network was being configured for sharing.";
                    break;

                case 763:

                    message =
                        "Internet Connection Sharing cannot be enabled. There is more than one LAN connection other than the connection to be shared.";
                    break;

                case 764:

                    message =
                        "No smart card reader is installed.";
                    break;

                case 765:

                    message =
                        "Internet Connection Sharing cannot be enabled. A LAN connection is already configured with the IP address that is required for automatic IP addressing.";
                    break;

                case 766:

                    message =
                        "A certificate could not be found. Connections that use the L2TP protocol over IPSec require the installation of a machine certificate, also known as a computer certificate.";
                    break;

                case 767:

                    message =
                        "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network has more than one IP address configured. Please reconfigure the LAN connection with a single IP address before enabling Internet Connection Sharing.";
                    break;

                case 768:

                    message =
                        "The connection attempt failed because of failure to encrypt data.";
                    break;

                case 769:

                    message =
                        "The specified destination is not reachable.";
                    break;

                case 770:

                    message =
                        "The remote computer rejected the connection attempt.";
                    break;

                case 771:

                    message =
                        "The connection attempt failed because the network is busy.";
                    break;

                case 772:

                    message =
                        "The remote computer's network hardware is incompatible with the type of call requested.";
                    break;

                case 773:

                    message =
                        "The connection attempt failed because the destination number has changed.";
                    break;

                case 774:

                    message =
                        "The connection attempt failed because of a temporary failure. Try connecting again.";
                    break;

                case 775:

                    message =
                        "The call was blocked by the remote computer.";
                    break;

                case 776:

                    message =
                        "The call could not be connected because the remote computer has invoked the Do Not Disturb feature.";
                    break;

                case 777:

                    message =
                        "The connection attempt failed because the modem (or other connecting device on the remote computer is out of order.";
                    break;

                case 778:

                    message =
                        "It was not possible to verify the identity of the server.";
                    break;

                case 779:

                    message =
                        "To dial out using this connection you must use a smart card.";
                    break;

                case 780:

                    message =
                        "An attempted function is not valid for this connection.";
                    break;

                case 781:

                    message =
                        "The connection requires a certificate, and no valid certificate was found. For further assistance, click More Info or search Help and Support Center for this error number.";
                    break;

                case 782:

                    message =
                        "Internet Connection Sharing (ICS and Internet Connection Firewall (ICF cannot be enabled because Routing and Remote Access has been enabled on this computer. To enable ICS or ICF, first disable Routing and Remote Access. For more information about Routing and Remote Access, ICS, or ICF, see Help and Support.";
                    break;

                case 783:

                    message =
                        "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network is either not present, or is disconnected from the network. Please ensure that the LAN adapter is connected before enabling Internet Connection Sharing.";
                    break;

                case 784:

                    message =
                        "You cannot dial using this connection at logon time, because it is configured to use a user name different than the one on the smart card. If you want to use it at logon time, you must configure it to use the user name on the smart card.";
                    break;

                case 785:

                    message =
                        "You cannot dial using this connection at logon time, because it is not configured to use a smart card. If you want to use it at logon time, you must edit the properties of this connection so that it uses a smart card.";
                    break;

                case 786:

                    message =
                        "The L2TP connection attempt failed because there is no valid machine certificate on your computer for security authentication.";
                    break;

                case 787:

                    message =
                        "The L2TP connection attempt failed because the security layer could not authenticate the remote computer.";
                    break;

                case 788:

                    message =
                        "The L2TP connection attempt failed because the security layer could not negotiate compatible parameters with the remote computer.";
                    break;

                case 789:

                    message =
                        "The L2TP connection attempt failed because the security layer encountered a processing error during initial negotiations with the remote computer.";
                    break;

                case 790:

                    message =
                        "The L2TP connection attempt failed because certificate validation on the remote computer failed.";
                    break;

                case 791:

                    message =
                        "The L2TP connection attempt failed because security policy for the connection was not found.";
                    break;

                case 792:

                    message =
                        "The L2TP connection attempt failed because security negotiation timed out.";
                    break;

                case 793:

                    message =
                        "The L2TP connection attempt failed because an error occurred while negotiating security.";
                    break;

                case 794:

                    message =
                        "The Framed Protocol RADIUS attribute for this user is not PPP.";
                    break;

                case 795:

                    message =
                        "The Tunnel Type RADIUS attribute for this user is not correct.";
                    break;

                case 796:

                    message =
                        "The Service Type RADIUS attribute for this user is neither Framed nor Callback Framed.";
                    break;

                case 797:

                    message =
                        "A connection to the remote computer could not be established because the modem was not found or was busy. For further assistance, click More Info or search Help and Support Center for this error number.";
                    break;

                case 798:

                    message =
                        "A certificate could not be found that can be used with this Extensible Authentication Protocol.";
                    break;

                case 799:

                    message =
                        "Internet Connection Sharing (ICS cannot be enabled due to an IP address conflict on the network. ICS requires the host be configured to use 192.168.0.1. Please ensure that no other client on the network is configured to use 192.168.0.1.";
                    break;

                case 800:

                    message =
                        "Unable to establish the VPN connection. The VPN server may be unreachable, or security parameters may not be configured properly for this connection.";
                    break;

                case 801:

                    message =
                        "This connection is configured to validate the identity of the access server, but Windows cannot verify the digital certificate sent by the server.";
                    break;

                case 802:

                    message =
                        "The card supplied was not recognized. Please check that the card is inserted correctly, and fits tightly.";
                    break;

                case 803:

                    message =
                        "The PEAP configuration stored in the session cookie does not match the current session configuration.";
                    break;

                case 804:

                    message =
                        "The PEAP identity stored in the session cookie does not match the current identity.";
                    break;

                case 805:

                    message =
                        "You cannot dial using this connection at logon time, because it is configured to use logged on user's credentials.";
                    break;

                // Codes 806 to 899 have no case and fall to the default branch.
                case 900:

                    message = "The router is not running.";
                    break;

                case 901:

                    message =
                        "The interface is already connected.";
                    break;

                case 902:

                    message =
                        "The specified protocol identifier is not known to the router.";
                    break;

                case 903:

                    message =
                        "The Demand-dial Interface Manager is not running.";
                    break;

                case 904:

                    message =
                        "An interface with this name is already registered with the router.";
                    break;

                case 905:

                    message =
                        "An interface with this name is not registered with the router.";
                    break;

                case 906:

                    message =
                        "The interface is not connected.";
                    break;

                case 907:

                    message =
                        "The specified protocol is stopping.";
                    break;

                case 908:

                    message =
                        "The interface is connected and hence cannot be deleted.";
                    break;

                case 909:

                    message =
                        "The interface credentials have not been set.";
                    break;

                case 910:

                    message =
                        "This interface is already in the process of connecting.";
                    break;

                case 911:

                    message =
                        "An update of routing information on this interface is already in progress.";
                    break;

                case 912:

                    message =
                        "The interface configuration in invalid. There is already another interface that is connected to the same interface on the remote router.";
                    break;

                case 913:

                    message =
                        "A Remote Access Client attempted to connect over a port that was reserved for Routers only.";
                    break;

                case 914:

                    message =
                        "A Demand Dial Router attempted to connect over a port that was reserved for Remote Access Clients only.";
                    break;

                case 915:

                    message =
                        "The client interface with this name already exists and is currently connected.";
                    break;

                case 916:

                    message =
                        "The interface is in a disabled state.";
                    break;

                case 917:

                    message =
                        "The authentication protocol was rejected by the remote peer.";
                    break;

                case 918:

                    message =
                        "There are no authentication protocols available for use.";
                    break;

                case 919:

                    message =
                        "The remote computer refused to be authenticated using the configured authentication protocol. The line has been disconnected.";
                    break;

                case 920:

                    message =
                        "The remote account does not have Remote Access permission.";
                    break;

                case 921:

                    message =
                        "The remote account has expired.";
                    break;

                case 922:

                    message =
                        "The remote account is disabled.";
                    break;

                case 923:

                    message =
                        "The remote account is not permitted to logon at this time of day.";
                    break;

                case 924:

                    message =
                        "Access was denied to the remote peer because username and/or password is invalid on the domain.";
                    break;

                case 925:

                    message =
                        "There are no routing enabled ports available for use by this demand dial interface.";
                    break;

                case 926:

                    message =
                        "The port has been disconnected due to inactivity.";
                    break;

                case 927:

                    message =
                        "The interface is not reachable at this time.";
                    break;

                case 928:

                    message =
                        "The Demand Dial service is in a paused state.";
                    break;

                case 929:

                    message =
                        "The interface has been disconnected by the administrator.";
                    break;

                case 930:

                    message =
                        "The authentication server did not respond to authentication requests in a timely fashion.";
                    break;

                case 931:

                    message =
                        "The maximum number of ports allowed for use in the multilinked connection has been reached.";
                    break;

                case 932:

                    message =
                        "The connection time limit for the user has been reached.";
                    break;

                case 933:

                    message =
                        "The maximum limit on the number of LAN interfaces supported has been reached.";
                    break;

                case 934:

                    message =
                        "The maximum limit on the number of Demand Dial interfaces supported has been reached.";
                    break;

                case 935:

                    message =
                        "The maximum limit on the number of Remote Access clients supported has been reached.";
                    break;

                case 936:

                    message =
                        "The port has been disconnected due to the BAP policy.";
                    break;

                case 937:

                    message =
                        "Because another connection of your type is in use, the incoming connection cannot accept your connection request.";
                    break;

                case 938:

                    message =
                        "No RADIUS servers were located on the network.";
                    break;

                case 939:

                    message =
                        "An invalid response was received from the RADIUS authentication server. Make sure that the case sensitive secret password for the RADIUS server is set correctly.";
                    break;

                case 940:

                    message =
                        "You do not have permission to connect at this time.";
                    break;

                case 941:

                    message =
                        "You do not have permission to connect using the current device type.";
                    break;

                case 942:

                    message =
                        "You do not have permission to connect using the selected authentication protocol.";
                    break;

                case 943:

                    message =
                        "BAP is required for this user.";
                    break;

                case 944:

                    message =
                        "The interface is not allowed to connect at this time.";
                    break;

                case 945:

                    message =
                        "The saved router configuration is incompatible with the current router.";
                    break;

                case 946:

                    message =
                        "RemoteAccess has detected older format user accounts that will not be migrated automatically. To migrate these manually, run XXXX.";
                    break;

                // 947 has no case, so it falls to the default branch like any unlisted code.
                case 948:

                    message =
                        "The transport is already installed with the router.";
                    break;

                case 949:

                    message =
                        "Received invalid signature length in packet from RADIUS server.";
                    break;

                case 950:

                    message =
                        "Received invalid signature in packet from RADIUS server.";
                    break;

                case 951:

                    message =
                        "Did not receive signature along with EAPMessage from RADIUS server.";
                    break;

                case 952:

                    message =
                        "Received packet with invalid length or Id from RADIUS server.";
                    break;

                case 953:

                    message =
                        "Received packet with attribute with invalid length from RADIUS server.";
                    break;

                case 954:

                    message =
                        "Received invalid packet from RADIUS server.";
                    break;

                case 955:

                    message =
                        "Authenticator does not match in packet from RADIUS server.";
                    break;

                // Any code without a case, negative values included, gets its text from EMY.u.
                default:

                    message =
                        EMY.u(errorCode);
                    break;

            }

            return message;
        }

        /// <summary>
        /// Forwards to the client's A. Like the other forwarders, it does nothing when no Rip
        /// client was given to the constructor or when the base member gga is not null.
        /// </summary>
        public void r(
            object source,
            string name,
            string value,
            string detail,
            string extra)
        {
            if (state.h == null
                ||
                gga != null)
            {
                return;
            }

            state.h.A(source, name, value, detail, extra);
        }

        /// <summary>
        /// This overload, chosen by its parameter types, forwards to the client's Q. L(int) is the
        /// overload that starts operations.
        /// </summary>
        public void L(
            string name,
            string value)
        {
            if (state.h == null
                ||
                gga != null)
            {
                return;
            }

            state.h.Q(name, value);
        }

        /// <summary>
        /// Forwards the code and message to the client's W under the same client and gga conditions
        /// as the other forwarders.
        /// </summary>
        public override void YI(int code, string message)
        {
            if (state.h == null
                ||
                gga != null)
            {
                return;
            }

            state.h.W(code, message);
        }

        /// <summary>
        /// Forwards text to the client's T. It is silent without a client or while gga is set.
        /// </summary>
        public void OX(string text)
        {
            if (state.h == null
                ||
                gga != null)
            {
                return;
            }

            state.h.T(text);
        }

        /// <summary>
        /// Carries dial progress from T(int,int,int) and debug output from WriteDebug, which passes
        /// state 0, error 0 and "[Debug]". The client receives both through its i method.
        /// </summary>
        public void T(
            int connectionState,
            int errorCode,
            string stateText,
            string errorText)
        {
            bool skip =
                state.h == null
                ||
                gga != null;
            if (!skip)
            {
                state.h.i(
                            connectionState,
                            errorCode, stateText, errorText);
            }
        }

        /// <summary>
        /// Does nothing unless OutputDebug has turned state.u on. Even then the text reaches no one
        /// unless T(int,int,string,string) has a client and gga is null.
        /// </summary>
        private void WriteDebug(
            string format,
            params object[] args)
        {
            string text;

            var disabled =
                state.u == false;
            if (disabled)
            {
                return;
            }

            text = format;
            // With no arguments, format is sent unchanged, so braces in a plain message are kept
            // as literal text rather than read as placeholders.
            bool hasArgs =
                args != null
                &&
                args.Length > 0
                ;

            if (hasArgs)
            {
                text =
                    CS.D<string>(
                        format, args
            , 608, 578);
            }

            // Debug lines share the progress channel, so a client must tell them apart by the
            // "[Debug]" state text, because state 0 and error 0 can also arrive from a real
            // callback.
            T(
                0,
                0,
                "[Debug]",
                text);
        }

        /// <summary>
        /// Same reset the Reset name in dx performs; settings that ResetProperties leaves alone
        /// keep their values.
        /// </summary>
        internal void vS()
        {
            ResetProperties();
        }
    }
}
