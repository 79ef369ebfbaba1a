/*
 * Wraps one object kept in state.G, which the constructor builds from RvC, passing this instance
 * as both arguments. Its message settings and answer records are exposed through plain int, string
 * and byte[] methods. Most setters and the name conversions catch CodedException and rethrow it as
 * FpB, while many plain getters let exceptions pass unchanged. Record-type codes and section ids
 * follow the constants declared at the top, and the ...Str methods translate them to and from
 * fixed names. Events arriving through kb and lq are forwarded to whatever IDnsEvents handler is
 * current, so the handler can be swapped at any time.
 */
using System;
using System.Collections;


namespace kwo170n
{


	/// <summary>
	/// Summary description for DNSMessage.
	/// </summary>
	internal class FYH : RaC, IDisposable
	{
        #region Enums

        // DnsType values
		public const int ipAddr = 1;
        /// <summary>
        /// The numbers match DNS resource-record type codes, for example 15 for MX and 28 for AAAA.
        /// GetReqTypeStr and SetReqTypeStr pair each code with one fixed name.
        /// </summary>
        public const int nsEntry = 2;
        public const int mdEntry = 3;
        public const int mfEntry = 4;
        public const int cNameEntry = 5;
        public const int sOAEntry = 6;
        public const int mbEntry = 7;
        public const int mgEntry = 8;
        public const int mrEntry = 9;
        public const int nullEntry = 10;
        public const int WKSEntry = 11;
        public const int pEntry = 12;
        public const int hINFO = 13;
        public const int mInfo = 14;
        public const int mxEntry = 15;
        public const int txtEntry = 16;
        public const int rpEntry = 17;
        public const int afsdbEntry = 18;
        public const int x25Entry = 19;
        public const int isdnEntry = 20;
        public const int rtEntry = 21;
        /// <summary>
        /// The codes jump from 21 to 28, 33, 35, 37 and 100. Any number in between, such as 22 or
        /// 29, has no name in GetReqTypeStr and is rejected there as invalid.
        /// </summary>
        public const int aaaaEntry = 28;
        public const int srvEntry = 33;
        public const int naptrEntry = 35;
        public const int certEntry = 37;
        public const int revLookupEntry = 100;

        // SectionID values
        public const int answerSection = 0;
        /// <summary>
        /// Ids 0 to 2 are the only values GetNSRecordTypeStr and SetNSRecordTypeStr translate, in
        /// this order.
        /// </summary>
        public const int nameServerSection = 1;
        public const int additionalRecordsSection = 2;

        #endregion

        #region Private data members
        internal static char[] sharedChars;

        /// <summary>
        /// Holds the state every method shares: kb and lq forward to h, and nearly every public
        /// method forwards to G. Both are set in the constructor, and only h is replaced later,
        /// through SetMessageEventHandler.
        /// </summary>
        private RSk.D state;
        #endregion

		#region Public methods

        /// <summary>
        /// Chains with a null handler, so kb and lq drop events until SetMessageEventHandler
        /// supplies one.
        /// </summary>
        public FYH() : this(null)
        {
        }


        public FYH(IDnsEvents messageEventHandler)
        {
            // h is stored before RvC is constructed, so it is already in place when this instance
            // is handed to RvC.
            this.state = new RSk.D();
            this.state.h = messageEventHandler;
            // If the engine constructor throws CodedException, the error is swallowed and state.G stays null,
            // so later calls that use G without a check will fail with a null reference.
            try
            {
                this.state.G = new RvC(this, this);
                //1-minute timeout
                this.state.G.de(60);
            }
            catch (CodedException) { }
        }

		/// <summary>
        /// Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
            // Clearing G after disposing it makes a second Dispose call do nothing.
            if (this.state.G != null)
            {
                //Shut down the DNS Engine
                this.state.G.Dispose();
                this.state.G = null;
            }
		}

		/// <summary>
        /// Sets the message event handler.
		/// </summary>
		/// <param name="eventHandler">Event handler object</param>
		public void SetMessageEventHandler(IDnsEvents eventHandler)
		{
			// Takes effect on the next forwarded event, because kb and lq read h on every call.
			// Passing null turns forwarding off.
			this.state.h = eventHandler;
		}

        /// <summary>
        /// Has no try, so a CodedException from state.G.H() reaches the caller unwrapped, as in the
        /// other plain getters.
        /// </summary>
        public int Create()
        {
            int id = this.state.G.H();
            return id;
        }

        /// <summary>
        /// Engine errors are rethrown wrapped in FpB, the pattern used by every setter in this
        /// class, so callers catch FpB rather than CodedException.
        /// </summary>
        public void CreateCopy(int handle)
		{
            try
            {
                this.state.G.v(handle);
            }
            catch (CodedException q)
            {
                throw new FpB(q);
            }
		}

        /// <summary>
        /// Declared without override, so it hides object.ToString. A call made through an object
        /// reference runs the base version, not this one.
        /// </summary>
        public string ToString()
        {
            string val = this.state.G.B();
            return val;
        }

        public void FromString(string text)
		{
            try
            {
                this.state.G.f(text);
            }
            catch (CodedException q)
            {
                throw new FpB(q);
            }
		}

        public bool Contains()
        {
            // The cast assumes the engine also implements RvM; if it does not, an
            // InvalidCastException escapes, since only CodedException is wrapped.
            bool result = ((RvM)this.state.G).E();
            return result;
        }

        public string ToString2()
        {
            // The as cast turns a non-string result into null instead of throwing.
            string s = this.state.G.BT() as string;
            return s;
        }

        /// <summary>
        /// Requires state.G to implement RvO. An InvalidCastException from the cast is not caught
        /// by the CodedException handler.
        /// </summary>
        public void Update(string text)
        {
            try
            {
                ((RvO)this.state.G).S(text);
            }
            catch (CodedException q)
            {
                throw new FpB(q);
            }
        }

        public int GetReqType()
        {
            int val = this.state.G.w();
            return val;
        }

        /// <summary>
        /// Translates the code from GetReqType into its name. For example, 15 gives "MX" and 28
        /// gives "AAAA". An unlisted code such as 22 reaches the default, and its CodedException is
        /// rethrown below as FpB.
        /// </summary>
        public string GetReqTypeStr()
        {
            string type;
            int eNUM;
            try
            {
                // The call sits inside the try, so a CodedException from GetReqType is also
                // rethrown as FpB.
                eNUM = GetReqType();
                switch (eNUM)
                {
                    case 1:
                        type = "ADDRESS";
                        break;
                    case 2:
                        type = "NS";
                        break;
                    case 3:
                        type = "MD";
                        break;
                    case 4:
                        type = "MF";
                        break;
                    case 5:
                        type = "CNAME";
                        break;
                    case 6:
                        type = "SOA";
                        break;
                    case 7:
                        type = "MAIL_BOX";
                        break;
                    case 8:
                        type = "MAIL_GROUP";
                        break;
                    case 9:
                        type = "MR";
                        break;
                    case 10:
                        type = "NULL";
                        break;
                    case 11:
                        type = "WKS";
                        break;
                    case 12:
                        type = "POINTER";
                        break;
                    case 13:
                        type = "HOST_INFO";
                        break;
                    case 14:
                        type = "MAIL_INFO";
                        break;
                    case 15:
                        type = "MX";
                        break;
                    case 16:
                        type = "TEXT";
                        break;
                    case 17:
                        type = "RP";
                        break;
                    case 18:
                        type = "AFSDB";
                        break;
                    case 19:
                        type = "X25";
                        break;
                    case 20:
                        type = "ISDN";
                        break;
                    case 21:
                        type = "RT";
                        break;
                    case 28:
                        type = "AAAA";
                        break;
                    case 33:
                        type = "SRV";
                        break;
                    case 35:
                        type = "NAPTR";
                        break;
                    case 37:
                        type = "CERT";
                        break;
                    case 100:
                        type = "REV_LOOKUP";
                        break;
                    default:
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", eNUM, "' is invalid.", 'Ϣ', 946));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
            return type;
        }

        /// <summary>
        /// No range check is done here; the number goes straight to state.G.r.
        /// </summary>
        public void SetReqType(int reqType)
        {
            try
            {
                this.state.G.r(reqType);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Reverse of GetReqTypeStr: each listed name calls SetReqType with its code and returns,
        /// so "SRV" sets 33. An unlisted name falls through to the throw after the switch.
        /// </summary>
        public void SetReqTypeStr(string reqType)
        {
            try
            {
                // Null is rejected before ResultColumn.F is called on it.
                if (reqType == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // The input is passed through ResultColumn.F before matching; a null result is treated the
                // same as an unknown name.
                string text = ResultColumn.F<string>(reqType, 235, 'Ö') as string;
                if (text != null)
                {
                    // The cases compare exact strings, so a name matches only if ResultColumn.F
                    // returns it in the listed spelling.
                    switch (text)
                    {
                        case "ADDRESS":
                            SetReqType(1);
                            return;
                        case "NS":
                            SetReqType(2);
                            return;
                        case "MD":
                            SetReqType(3);
                            return;
                        case "MF":
                            SetReqType(4);
                            return;
                        case "CNAME":
                            SetReqType(5);
                            return;
                        case "SOA":
                            SetReqType(6);
                            return;
                        case "MAIL_BOX":
                            SetReqType(7);
                            return;
                        case "MAIL_GROUP":
                            SetReqType(8);
                            return;
                        case "MR":
                            SetReqType(9);
                            return;
                        case "NULL":
                            SetReqType(10);
                            return;
                        case "WKS":
                            SetReqType(11);
                            return;
                        case "POINTER":
                            SetReqType(12);
                            return;
                        case "HOST_INFO":
                            SetReqType(13);
                            return;
                        case "MAIL_INFO":
                            SetReqType(14);
                            return;
                        case "MX":
                            SetReqType(15);
                            return;
                        case "TEXT":
                            SetReqType(16);
                            return;
                        case "RP":
                            SetReqType(17);
                            return;
                        case "AFSDB":
                            SetReqType(18);
                            return;
                        case "X25":
                            SetReqType(19);
                            return;
                        case "ISDN":
                            SetReqType(20);
                            return;
                        case "RT":
                            SetReqType(21);
                            return;
                        case "AAAA":
                            SetReqType(28);
                            return;
                        case "SRV":
                            SetReqType(33);
                            return;
                        case "NAPTR":
                            SetReqType(35);
                            return;
                        case "CERT":
                            SetReqType(37);
                            return;
                        case "REV_LOOKUP":
                            SetReqType(100);
                            return;
                    }
                }
                // The message quotes the caller's original reqType, not the value returned by
                // ResultColumn.F.
                throw new CodedException(RvB.J<string, string, string>("The Enum string value '", reqType, "' is invalid.", 'ʛ', 685));
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
        }


		/// <summary>
		/// Hands the ArrayList from state.G.E() to aR.O. The per-record methods below pass that
		/// same list to MM.E together with their recordIndex.
		/// </summary>
		public int GetAnswerSectionCount()
		{
            int val = aR.O<ArrayList>(this.state.G.E(), 'Ȫ', 'ɏ');
            return val;
		}

		/// <summary>
		/// Like each per-record method here, this passes the list from state.G.E(), recordIndex and
		/// two fixed numbers to MM.E, then casts the result to Rvu. A result of another type throws
		/// InvalidCastException. The two numbers differ from method to method.
		/// </summary>
		public string GetAnswerRecord(int recordIndex)
		{
            string val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 942, 928)).i();
            return val;
		}

		public int GetAnswerRecordType(int recordIndex)
		{
            int val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 662, 664)).D();
            return val;
		}

		public int GetAnswerRecordClass(int recordIndex)
		{
            int val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 200, 198)).X();
            return val;
		}

		/// <summary>
		/// One of the per-record methods that writes: it calls O(int) on the Rvu and wraps
		/// CodedException as FpB, unlike the per-record getters around it.
		/// </summary>
		public void SetAnswerRecordClass(int recordIndex, int recordClass)
		{
            try
            {
                ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 871, 873)).O(recordClass);
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
		}

		public string GetAnswerRecordTypeStr(int recordIndex)
		{
            string val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 74, 68)).g();
            return val;
		}

		/// <summary>
		/// Returns the Rvu's H() bytes as they are. GetAnswerData passes the same bytes through
		/// Rij.B to get a string.
		/// </summary>
		public byte[] GetAnswerRawData(int recordIndex)
		{
            byte[] val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 99, 109)).H();
            return val;
		}

		/// <summary>
		/// Passes the record's H() bytes and the value of state.G.bl() to Rij.B and returns its
		/// string. A CodedException from any of these calls is rethrown as FpB.
		/// </summary>
		public string GetAnswerData(int recordIndex)
		{
            string data;
            try
            {
                data = Rij.B(((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 779, 773)).H(), this.state.G.bl());
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
            return data;
		}

		public byte[] GetAnswerInfo(int recordIndex)
		{
            byte[] val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 39, 41)).O();
            return val;
		}

		/// <summary>
		/// Follows GetAnswerData's pattern but uses O() instead of H(), so it pairs with
		/// GetAnswerInfo the way GetAnswerData pairs with GetAnswerRawData.
		/// </summary>
		public string GetAnswerInfo2(int recordIndex)
		{
            string info;
            try
            {
                info = Rij.B(((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 129, 143)).O(), this.state.G.bl());
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
            return info;
		}

		public int GetAnswerPreference(int recordIndex)
		{
            int val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 732, 722)).P();
            return val;
		}

		public string GetAnswerMailbox(int recordIndex)
		{
            string val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 376, 374)).B();
            return val;
		}

		public int GetAnswerSerialNo(int recordIndex)
		{
            int val = ((Rvu)MM.E<ArrayList>(this.state.G.E(), recordIndex, 304, 318)).K();
            return val;
		}

		/// <summary>
		/// The value from state.G.J() is handled as a section id: GetNSRecordTypeStr and
		/// SetNSRecordTypeStr map it with the 0 to 2 section constants above.
		/// </summary>
		public int GetNSRecordType()
		{
            int val = this.state.G.J();
            return val;
		}

		/// <summary>
		/// For example, 1 returns "NAME_SERVER_SECTION". A value of 3 or -1 reaches the default and
		/// leaves as FpB.
		/// </summary>
		public string GetNSRecordTypeStr()
		{
            string type;
            int recordTypeNUM;
            try
            {
                recordTypeNUM = GetNSRecordType();
                switch (recordTypeNUM)
                {
                    case 0:
                        type = "ANSWER_SECTION";
                        break;
                    case 1:
                        type = "NAME_SERVER_SECTION";
                        break;
                    case 2:
                        type = "ADDITIONAL_RECORDS_SECTION";
                        break;
                    default:
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", recordTypeNUM, "' is invalid.", 'ͫ', 827));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
            return type;
		}

		public void SetNSRecordType(int recordType)
		{
            try
            {
                this.state.G.m(recordType);
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
		}

		/// <summary>
		/// Tests the three names in order with FRC.F and calls SetNSRecordType with 0, 1 or 2 for
		/// the first match. If none matches, or ResultColumn.F gives null, the throw after the
		/// checks runs.
		/// </summary>
		public void SetNSRecordTypeStr(string recordType)
		{
            try
            {
                if (recordType == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }
                string text = ResultColumn.F<string>(recordType, 59, '\u0006') as string;
                if (text != null)
                {
                    if (FRC.F<string, string>(text, "ANSWER_SECTION", 35, 26))
                    {
                        SetNSRecordType(0);
                        return;
                    }
                    if (FRC.F<string, string>(text, "NAME_SERVER_SECTION", 22, 47))
                    {
                        SetNSRecordType(1);
                        return;
                    }
                    if (FRC.F<string, string>(text, "ADDITIONAL_RECORDS_SECTION", 420, 413))
                    {
                        SetNSRecordType(2);
                        return;
                    }
                }
                throw new CodedException("The Enum string value '" + recordType + "' is invalid.");
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
		}

		public bool IsDNSReturnCodeEnabled()
		{
            bool result = this.state.G.u();
            return result;
		}

		public void SetDNSReturnCodeEnabled(bool isEnabled)
		{
            try
            {
                this.state.G.X(isEnabled);
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
		}

		public int GetDNSReturnCode()
		{
            int val = ((RvM)this.state.G).K();
            return val;
		}

		public void SetDNSReturnCode(int returnCode)
		{
            try
            {
                ((RvM)this.state.G).m(returnCode);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
		}

		/// <summary>
		/// The as cast yields null when state.G.g() returns something other than a string.
		/// </summary>
		public string GetSessionTrackingID()
		{
            string val = this.state.G.g() as string;
            return val;
		}

		public int GetDNSOSErrorCode()
		{
            int val = this.state.G.Q();
            return val;
		}

		/// <summary>
		/// Reads through an RdS cast outside any try. SetResponseTimeout writes through state.G.de,
		/// the same call the constructor uses for its default.
		/// </summary>
		public int GetResponseTimeout()
		{
            int val = ((RdS)this.state.G).H();
            return val;
		}

		public void SetResponseTimeout(int responseTimeout)
		{
            try
            {
                this.state.G.de(responseTimeout);
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
		}

		/// <summary>
		/// Requires state.G to be a ComponentCore. Only a CodedException from m(lcid) is wrapped;
		/// an InvalidCastException from the cast is not.
		/// </summary>
		public string GetErrorMessageTemplate(string lcid)
		{
            string value;
            try
            {
                value = ((ComponentCore)this.state.G).m(lcid);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
            
            return value;
        }

        public void SetBaseAuthInfo()
        {
            try
            {
                this.state.G.tP();
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
        }

        public string GetAPIErrorMessage(int code, string lcid)
        {
            string val;
            try
            {
                val = this.state.G.T(code, lcid);
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
            return val;
        }

        public void RequestStop()
        {
            try
            {
                this.state.G.a();
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
        }

        public void SetCustomURL(string customURL)
        {
            try
            {
                this.state.G.g(customURL);
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
        }

        public void SetRedisInfo()
        {
            try
            {
                this.state.G.sI();
            }
            catch (CodedException value)
            {
                throw new FpB(value);
            }
        }

        /// <summary>
        /// Passes both arguments unchanged to the current handler's Gl. With no handler set, the
        /// event is dropped. Because the method is virtual, a subclass may replace this forwarding.
        /// </summary>
        public virtual void kb(int code, string description)
        {
            if (this.state.h != null)
            {
                this.state.h.Gl(code, description);
            }
        }

        /// <summary>
        /// Forwards all five arguments unchanged to the handler's xl, under the same null check as
        /// kb.
        /// </summary>
        public virtual void lq(int requestId, string domain, int statusCode, string description, bool flag)
        {
            if (this.state.h != null)
            {
                this.state.h.xl(requestId, domain, statusCode, description, flag);
            }
        }

        #endregion
    }
}
