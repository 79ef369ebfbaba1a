/*
 * Manages an OpenPGP keyring and a current key: each public operation packs its arguments into an
 * object array and passes a numbered command to RunCommand, which runs the matching Core method
 * and logs any PgpException before rethrowing it. Settings are read or written by name through
 * ApplySetting, which maps each name onto a field of this class, its base or CryptoHelper. Key,
 * subkey and signature reports become tab-separated rows in Buffer, and log text is gated by the
 * MinSize level. Notifications reach Options only when the constructor's first argument is an
 * IFrameSink. The constructor has to allocate every buffer before Clear runs.
 */
using System;

namespace Asn1Codec
{
    internal sealed partial class KeyringManager : TransportBase
    {
        /// <summary>
        /// Command ids that the public wrappers pass to RunCommand and that its switch matches.
        /// They must stay distinct because they are case labels. The values do not follow
        /// declaration order, so OpenKeyRingCommand is 14 while LoadKeyRingCommand is 1.
        /// </summary>
        private const int ListKeyRingCommand = 0;
        private const int LoadKeyRingCommand = 1;
        private const int SelectKeyCommand = 2;
        private const int DeleteKeyCommand = 3;
        private const int CreateKeyCommand = 4;
        private const int AddUserIdCommand = 5;
        private const int ExportSecretKeyCommand = 6;
        private const int SignUserIdCommand = 7;
        private const int SetExpirationCommand = 8;
        private const int SetPassphraseCommand = 9;
        private const int ExportPublicKeyCommand = 10;
        private const int ListSignaturesCommand = 11;
        private const int ListSubkeysCommand = 12;
        private const int ResetCommand = 13;
        private const int OpenKeyRingCommand = 14;
        private const int VerifyPassphraseCommand = 15;
        private const int ImportKeyDataCommand = 16;
        private const int RevokeKeyCommand = 17;
        private const int AddRevokerCommand = 18;

        /// <summary>
        /// Receives the id through i in SetKeyringPath, is passed through K in Clear and ResetAll,
        /// and is read back through Q by GetCurrentUserId.
        /// </summary>
        private ByteBuffer2 currentKeyringPath;
        /// <summary>
        /// The key that most commands work on. SetCurrentKey puts a fresh IPgpKey in place of null,
        /// yet the Core methods still test it for null before use.
        /// </summary>
        private IPgpKey currentKey;
        /// <summary>
        /// Set by the PublicKeyLength setting, 1024 by default. CreateKeyCore uses it as the key
        /// length, as the subkey length when RetryCount is 0, and to choose a digest size.
        /// </summary>
        private int publicKeyLength;
        /// <summary>
        /// Written by the RevocationCode setting and passed to revokedKey.a in RevokeKeyCore.
        /// Reading that setting returns GetCurrentKey().UM(), not this field.
        /// </summary>
        private int revocationCode;

        /// <summary>
        /// itemRead goes to the base constructor. o becomes Options only when it is an IFrameSink;
        /// otherwise every Notify method and EmitMessage does nothing. All buffers are created
        /// before Clear because Clear writes into dvo.L, Target, dvo.V, Request, Response, Key,
        /// Buffer, Payload and currentKeyringPath. Calling Clear earlier would hit null references.
        /// </summary>
        public KeyringManager(object o, object itemRead) : base(itemRead)
        {
            dvo = new GeneralSettings.KeyOptions();
            currentKeyringPath = new ByteBuffer2();
            Connection = new KeyRing();
            Buffer = new ByteBuffer2();
            Payload = new ByteBuffer2();
            bool cond;
            object tempVar = new ByteBuffer2();
            dvo.L = (ByteBuffer2) tempVar;
            Target = new ByteBuffer2();
            object tempVar2 = new ByteBuffer2();
            dvo.V = tempVar2 as ByteBuffer2;
            Request = new ByteBuffer2();
            Response = new ByteBuffer2();
            Key = new ByteBuffer2();
            Options = null;
            // A null o also fails the type test, so Options stays null for null input as well as
            // for any non-sink object.
            cond = !(o is IFrameSink);
            if (!cond)
            {
                Options = (IFrameSink) o;
            }
            // Sets the default settings. It must come after the allocations above and before
            // anything reads those buffers.
            Clear();
            Connection.SetListener(this);
            // This first key receives the same ak and aG calls with this that SetCurrentKey makes,
            // so the starting key is prepared like any later one.
            currentKey = new IPgpKey();
            currentKey.ak(this);
            currentKey.aG(this);
        }

        /// <summary>
        /// Returns the field unchanged, with no null substitution. Callers such as ApplySetting's
        /// key-preference branches call members on it directly.
        /// </summary>
        public IPgpKey GetCurrentKey()
        {
            object temp = currentKey;
            return (IPgpKey) temp;
        }

        /// <summary>
        /// Every key that becomes current goes through here: null is replaced with a new IPgpKey,
        /// then ak and aG receive this. SetKeyringPath, the import methods, DeleteKeyCore,
        /// CreateKeyCore, Notify and ResetAll all select keys through this method.
        /// </summary>
        public void SetCurrentKey(IPgpKey key)
        {
            currentKey = key != null ? key : new IPgpKey();
            currentKey.ak(this);
            currentKey.aG(this);
        }

        /// <summary>
        /// Reads currentKeyringPath, so it reports the id that SetKeyringPath last stored, not
        /// anything taken from the current key.
        /// </summary>
        public string GetCurrentUserId()
        {
            IComparable<string> temp = currentKeyringPath.Q();
            return (string) temp;
        }

        /// <summary>
        /// Runs for OpenKeyring through RunCommand. Connection.GetDnTag is called first, as in
        /// ResetAll. If the key files are loaded, the key matching "*" becomes current. Otherwise
        /// the current key is reset to a new empty key.
        /// </summary>
        public void SetKeyringPath(string id)
        {
            Connection.GetDnTag();
            // c is false only when CryptoHelper.qr(id) holds and both Request and Response pass jj
            // against "pubring.gpg" and "secring.gpg". Only that combination skips loading. Any
            // other combination loads the files named by Request and Response for id.
            bool c = !CryptoHelper.qr(id) || !Request.jj("pubring.gpg") ||
                     !Response.jj("secring.gpg");
            if (!c)
            {
                SetCurrentKey(null);
            }
            else
            {
                Connection.LoadKeyFiles(id, Request.Q(), Response.Q());
                SetCurrentKey(Connection.FindKey("*"));
            }

            // Stored after either branch. If LoadKeyFiles or FindKey throws, this line is not
            // reached and the previous path remains.
            currentKeyringPath.i(id);
        }

        /// <summary>
        /// The returned text is Buffer's content after ListKeyRing has reported every key; an
        /// unmatched command would yield an empty string.
        /// </summary>
        public string ListKeys()
        {
            object temp = RunCommand(ListKeyRingCommand, null);
            return temp as string;
        }

        /// <summary>
        /// Each wrapper builds its argument array in exactly the order and types RunCommand casts
        /// them back to. A mismatch would raise InvalidCastException, which RunCommand does not
        /// catch or log because it only handles PgpException.
        /// </summary>
        public void LoadKeyring(string filter)
        {
            object[] args;
            object tempVar1 = filter;
            object tempVar2 = new[] {tempVar1};
            args = tempVar2 as object[];
            RunCommand(LoadKeyRingCommand, args);
        }

        /// <summary>
        /// Element 0 is the file id and element 1 the user id; ImportAndSelectKey imports from the
        /// file and then selects a key by the user id.
        /// </summary>
        public void SelectKeyById(string id, string userId)
        {
            object[] args;
            object tempVar1 = id;
            object tempVar2 = new[] {tempVar1, userId};
            args = tempVar2 as object[];
            RunCommand(SelectKeyCommand, (object[]) args as object[]);
        }

        /// <summary>
        /// The length is read before packing, so a null keyData throws NullReferenceException here,
        /// before RunCommand and without logging. The boxed length is unboxed as int in RunCommand.
        /// </summary>
        public void ImportKeyData(byte[] keyData, string userId)
        {
            int length = keyData.Length;
            object[] args;
            object tempVar1 = keyData;
            object tempVar2 = length;
            object tempVar3 = userId;
            object tempVar4 = new[] {tempVar1, tempVar2, tempVar3};
            args = tempVar4 as object[];
            RunCommand(ImportKeyDataCommand, args);
        }

        /// <summary>
        /// DeleteKeyCore replaces the current key only when id matches it.
        /// </summary>
        public void DeleteKey(string id)
        {
            object[] args;
            object tempVar1 = id;
            object[] tempVar2 = new[] {tempVar1};
            args = tempVar2;
            RunCommand(DeleteKeyCommand, args);
        }

        /// <summary>
        /// Key parameters come from settings rather than arguments: publicKeyLength, RetryCount,
        /// Offset, Target, dvo.V and MaxSize.
        /// </summary>
        public void CreateKey(string userId, string passphrase)
        {
            object[] args;
            object tempVar1 = userId;
            object tempVar2 = new[] {tempVar1, passphrase};
            args = tempVar2 as object[];
            RunCommand(CreateKeyCommand, (object[]) args as object[]);
        }

        /// <summary>
        /// Routes SetKeyringPath through RunCommand, so a PgpException it raises is logged before
        /// it reaches the caller.
        /// </summary>
        public void OpenKeyring(string id)
        {
            object[] args;
            object tempVar1 = id;
            object tempVar2 = new[] {tempVar1};
            args = tempVar2 as object[];
            RunCommand(OpenKeyRingCommand, (object[]) args);
        }

        public void AddUserId(string userId)
        {
            object[] args;
            object tempVar1 = userId;
            object tempVar2 = new[] {tempVar1};
            args = tempVar2 as object[];
            RunCommand(AddUserIdCommand, args);
        }

        /// <summary>
        /// The flag is boxed here and unboxed with a bool cast. Any other boxed type would fail
        /// that cast.
        /// </summary>
        public void ExportSecretKey(string fileName, bool isAsciiArmor)
        {
            object[] args;
            object tempVar1 = fileName;
            object tempVar2 = isAsciiArmor;
            object tempVar3 = new object[] {tempVar1, tempVar2};
            args = tempVar3 as object[];
            RunCommand(ExportSecretKeyCommand, args);
        }

        /// <summary>
        /// userId may be "*" to skip the check that the current key holds it; issuerId must resolve
        /// to a key with a secret part.
        /// </summary>
        public void SignUserId(string userId, string issuerId)
        {
            object[] args;
            object tempVar1 = userId;
            object tempVar2 = issuerId;
            object tempVar3 = new[] {tempVar1, tempVar2};
            args = tempVar3 as object[];
            RunCommand(SignUserIdCommand, args);
        }

        /// <summary>
        /// SetExpirationCore converts level through CryptoHelper.W before applying it, the same
        /// conversion CreateKeyCore applies to MaxSize.
        /// </summary>
        public void SetExpiration(int level)
        {
            object[] args;
            object tempVar1 = level;
            object[] tempVar2 = new[] {tempVar1};
            args = tempVar2 as object[];
            RunCommand(SetExpirationCommand, args);
        }

        /// <summary>
        /// A passphrase rejected by CryptoHelper.qr fails with code 122 before the current key is
        /// even checked.
        /// </summary>
        public void SetPassphrase(string passphrase)
        {
            object[] args;
            object tempVar1 = passphrase;
            object tempVar2 = new[] {tempVar1};
            args = tempVar2 as object[];
            RunCommand(SetPassphraseCommand, args);
        }

        /// <summary>
        /// Same packing as ExportSecretKey; the public export also accepts a key that only passes
        /// Uo.
        /// </summary>
        public void ExportPublicKey(string fileName, bool isAsciiArmor)
        {
            object[] args;
            object tempVar1 = fileName;
            object tempVar2 = isAsciiArmor;
            object tempVar3 = new object[] {tempVar1, tempVar2};
            args = tempVar3 as object[];
            RunCommand(ExportPublicKeyCommand, args);
        }

        /// <summary>
        /// Returns Buffer's content after ListSignaturesCore runs; the rows come from
        /// ReportSignature.
        /// </summary>
        public string ListSignatures()
        {
            IComparable<string> temp = RunCommand(ListSignaturesCommand, null);
            return (string) temp;
        }

        /// <summary>
        /// Returns Buffer's content after ListSubkeysCore runs; the rows come from ReportSubkey.
        /// </summary>
        public string ListSubkeys()
        {
            object temp = RunCommand(ListSubkeysCommand, null);
            return temp as string;
        }

        /// <summary>
        /// VerifyPassphraseCore yields "TRUE" when currentKey.aP accepts the passphrase and an
        /// empty string otherwise. That string goes through StringLengthHelper.J, and the
        /// passphrase counts as correct when the result is positive.
        /// </summary>
        public bool VerifyPassphrase(string passphrase)
        {
            object[] args;
            object tempVar1 = passphrase;
            object tempVar2 = new[] {tempVar1};
            args = tempVar2 as object[];
            bool flag = StringLengthHelper.J<string>(RunCommand(VerifyPassphraseCommand, (object) args as object[]), 204, 239) > 0;
            return flag;
        }

        /// <summary>
        /// Returns the armored revocation text that RevokeKeyCore leaves in Payload.
        /// </summary>
        public string RevokeKey(string id)
        {
            object[] args;
            object tempVar1 = id;
            object tempVar2 = new[] {tempVar1};
            args = tempVar2 as object[];
            IEquatable<string> temp = RunCommand(RevokeKeyCommand, args as object[]);
            return (string) temp as string;
        }

        /// <summary>
        /// AddRevokerCore refuses a userId that the current key itself matches through aX, with
        /// code 138.
        /// </summary>
        public void AddRevoker(string userId)
        {
            object[] args;
            object tempVar1 = userId;
            object tempVar2 = new[] {tempVar1};
            args = tempVar2 as object[];
            RunCommand(AddRevokerCommand, (object[]) args);
        }

        /// <summary>
        /// ResetAll drops the key, the path and the output buffers but keeps every setting; only
        /// Clear, run by the constructor, restores defaults.
        /// </summary>
        public void ResetKeyring()
        {
            RunCommand(ResetCommand, null);
        }

        /// <summary>
        /// Each branch handles one setting name tested with X. When readCommand.t() holds, the
        /// current value goes into temp; otherwise a value from C, W or u is stored. Write branches
        /// return the initial empty string. Names matched by no branch go to base.ApplySetting.
        /// Several names store into members whose names differ, such as LogLevel into MinSize and
        /// KeyUsage into Offset.
        /// </summary>
        protected internal override string ApplySetting(ConfigEntry2 readCommand)
        {
            object data;
            object pref;
            object tempVar1, tempVar2;
            // Stays empty for every write, so write requests return "".
            IComparable<string> temp = "";
            bool boolTemp;
            if (readCommand.X("PublicKeyLength"))
            {
                if (readCommand.t())
                {
                    // Numeric settings are formatted through NumberBlock.JoinPair with an empty
                    // prefix. The two trailing numbers differ per setting and are passed
                    // unchanged.
                    temp = NumberBlock.JoinPair<object, object>("", (object) publicKeyLength, 924, 985);
                }
                else
                {
                    publicKeyLength = readCommand.C();
                }
            }
            else if (readCommand.X("DSAPublicSubKeyLength"))
            {
                if (readCommand.t())
                {
                    temp = NumberBlock.JoinPair<object, object>("", (object) RetryCount, 751, 682);
                }
                else
                {
                    // DSAPublicSubKeyLength is kept in RetryCount. CreateKeyCore uses it as the
                    // subkey length when it is above 0 and otherwise falls back to
                    // publicKeyLength; with the default 0 and 1024, the subkey length is 1024.
                    RetryCount = readCommand.C();
                }
            }
            else if (readCommand.X("KeyUsage"))
            {
                if (readCommand.t())
                {
                    temp = NumberBlock.JoinPair<object, object>("", (object) Offset, 232, 173);
                }
                else
                {
                    // KeyUsage is kept in Offset, 15 by default, and is passed to
                    // Connection.CreateKey right after the subkey length.
                    Offset = readCommand.C();
                }
            }
            else if (readCommand.X("PublicKeySignatureHashAlgorithm"))
            {
                if (readCommand.t())
                {
                    temp = dvo.L.Q();
                }
                else
                {
                    // PublicKeySignatureHashAlgorithm lives in dvo.L, "SHA256" by default. It is
                    // the starting point for every signature hash chosen in the Core methods.
                    dvo.L.i(readCommand.W());
                }
            }
            else if (readCommand.X("KeyEncryptionAlgorithm"))
            {
                if (readCommand.t())
                {
                    temp = Target.Q();
                }
                else
                {
                    // KeyEncryptionAlgorithm lives in Target, "CAST5" by default. The
                    // UseFipsCompliantAlgorithms branch may replace it.
                    Target.i(readCommand.W());
                }
            }
            else if (readCommand.X("PublicKeyAlgorithm"))
            {
                if (readCommand.t())
                {
                    temp = dvo.V.Q();
                }
                else
                {
                    // PublicKeyAlgorithm lives in dvo.V, "RSA" by default. CreateKeyCore passes it
                    // to CryptoHelper.DT and Connection.CreateKey.
                    dvo.V.i(readCommand.W());
                }
            }
            else if (readCommand.X("KeyValidityTime"))
            {
                if (readCommand.t())
                {
                    temp = NumberBlock.JoinPair<object, object>("", (object) MaxSize, 959, 1018);
                }
                else
                {
                    // KeyValidityTime is kept in MaxSize, 365 by default. It reaches
                    // Connection.CreateKey through CryptoHelper.W.
                    MaxSize = readCommand.C();
                }
            }
            else if (readCommand.X("RawKeyData") && readCommand.t())
            {
                data = new ByteBuffer2();
                WriteRawKeyData((ByteBuffer2) data);
                temp = (data as ByteBuffer2).Q();
            }
            else if (readCommand.X("ImportAllKeys"))
            {
                if (readCommand.t())
                {
                    temp = NumberBlock.JoinPair<object, object>("", (object) IsConnected, 459, 398);
                }
                else
                {
                    // ImportAllKeys is kept in IsConnected, true by default. It is passed to both
                    // Connection import calls.
                    IsConnected = readCommand.u();
                }
            }
            else if (readCommand.X("PublicKeyringFile"))
            {
                if (readCommand.t())
                {
                    temp = Request.Q();
                }
                else
                {
                    // PublicKeyringFile and SecretKeyringFile, held in Request and Response,
                    // supply the file names for loading, saving and importing keyrings. They also
                    // decide whether SetKeyringPath loads anything.
                    Request.i(readCommand.W());
                }
            }
            else if (readCommand.X("SecretKeyringFile"))
            {
                if (readCommand.t())
                {
                    temp = Response.Q();
                }
                else
                {
                    Response.i(readCommand.W());
                }
            }
            else if (readCommand.X("VersionHeader"))
            {
                if (readCommand.t())
                {
                    temp = CryptoHelper.X();
                }
                else
                {
                    // VersionHeader is stored through CryptoHelper, not in a field of this
                    // instance.
                    CryptoHelper.i(readCommand.W());
                }
            }
            else if (readCommand.X("KeyIdLength"))
            {
                if (readCommand.t())
                {
                    temp = NumberBlock.JoinPair<object, object>("", (object) CryptoHelper.ebf, 956, 1017);
                }
                else
                {
                    // Only 8 is kept as given; every other value, including 0 or 16, is stored as
                    // 4.
                    CryptoHelper.ebf = readCommand.C() == 8 ? 8 : 4;
                }
            }
            else if (readCommand.X("KeyPreferredSymmetricAlgorithms") && readCommand.t())
            {
                data = new ByteBuffer2();
                // The current key's preference list is written into a fresh buffer by aW, then its
                // j bytes go through CryptoHelper.vH. The hash and compression branches use aL and
                // aJ with their own first argument to vH.
                GetCurrentKey().aW((ByteBuffer2) data);
                temp = CryptoHelper.vH(11, ((ByteBuffer2) data).j());
            }
            else if (readCommand.X("KeyPreferredHashAlgorithms") && readCommand.t())
            {
                data = new ByteBuffer2();
                GetCurrentKey().aL(data as ByteBuffer2);
                temp = CryptoHelper.vH(21, ((ByteBuffer2) data).j());
            }
            else if (readCommand.X("KeyPreferredCompressionAlgorithms") && readCommand.t())
            {
                data = new ByteBuffer2();
                GetCurrentKey().aJ(data as ByteBuffer2);
                temp = CryptoHelper.vH(22, ((ByteBuffer2) data).j());
            }
            else if (readCommand.X("LogLevel"))
            {
                if (readCommand.t())
                {
                    temp = NumberBlock.JoinPair<object, object>("", (object) MinSize, 91, 30);
                }
                else
                {
                    // LogLevel is kept in MinSize, 1 by default. Unregister needs at least 1,
                    // Close, Apply, HandleCommand and HandleEvent need at least 2, and Reset and
                    // the detailed output need at least 3, so 0 or a negative value silences all
                    // logging.
                    MinSize = readCommand.C();
                }
            }
            else if (readCommand.X("PreferredSymmetricAlgorithms"))
            {
                if (readCommand.t())
                {
                    // Reading turns CryptoHelper's stored bytes into text through TextCodec3.P
                    // with 8. Writing runs the reverse path, encoding the text and applying
                    // TextCodec3.V with 8, then storing the bytes with their length. The three
                    // Preferred settings differ only in the CryptoHelper members they use.
                    temp = TextCodec3.DecodeDefaultText(TextCodec3.P(8, CryptoHelper.O()));
                }
                else
                {
                    pref = TextCodec3.V(8, TextCodec3.EncodeDefault(readCommand.W()));
                    CryptoHelper.u(pref as byte[], ((byte[]) pref).Length);
                }
            }
            else if (readCommand.X("PreferredHashAlgorithms"))
            {
                if (readCommand.t())
                {
                    temp = TextCodec3.DecodeDefaultText(TextCodec3.P(8, CryptoHelper.N()));
                }
                else
                {
                    tempVar1 = TextCodec3.V(8, TextCodec3.EncodeDefault(readCommand.W()));
                    CryptoHelper.b((byte[]) tempVar1, ((byte[]) tempVar1).Length);
                }
            }
            else if (readCommand.X("PreferredCompressionAlgorithms"))
            {
                if (readCommand.t())
                {
                    temp = TextCodec3.DecodeDefaultText(TextCodec3.P(8, CryptoHelper.m()));
                }
                else
                {
                    tempVar2 = TextCodec3.V(8, TextCodec3.EncodeDefault(readCommand.W()));
                    CryptoHelper.H(tempVar2 as byte[], (tempVar2 as byte[]).Length);
                }
            }
            else if (readCommand.X("AutoSelectDSASignatureHashAlgorithm") || readCommand.X("EnsureValidDSASignatureHashAlgorithm"))
            {
                if (readCommand.t())
                {
                    temp = NumberBlock.JoinPair<object, object>("", (object) dvo.s, 442, 511);
                }
                else
                {
                    KeyringManager tempVar3 = this;
                    boolTemp = readCommand.u();
                    tempVar3.dvo.s = boolTemp;
                }
            }
            else if (readCommand.X("Revoker") && readCommand.t())
            {
                temp = GetCurrentKey().Un();
            }
            else if (readCommand.X("RevocationCode"))
            {
                if (readCommand.t())
                {
                    // Reads UM from the current key, so a value written through this name lands in
                    // revocationCode and is not what a later read returns.
                    temp = NumberBlock.JoinPair<object, object>("", (object) GetCurrentKey().UM(), BufferDefaults.r, 763);
                }
                else
                {
                    revocationCode = readCommand.C();
                }
            }
            else if (readCommand.X("RevocationReason"))
            {
                if (readCommand.t())
                {
                    temp = GetCurrentKey().UB();
                }
                else
                {
                    // A written RevocationReason goes into Key and becomes the reason passed to
                    // revokedKey.a. A read instead returns the current key's UB.
                    Key.i(readCommand.W());
                }
            }
            else if (readCommand.X("UseFipsCompliantAlgorithms"))
            {
                if (readCommand.t())
                {
                    temp = NumberBlock.JoinPair<object, object>("", (object) CryptoHelper.W(), 558, 619);
                }
                else
                {
                    // After the flag is updated, Target is changed to "AES128" only when
                    // CryptoHelper.W() holds and Target passes jF against "CAST5". Other Target
                    // values are kept, and clearing the flag does not restore "CAST5".
                    CryptoHelper.P(readCommand.u());
                    if (CryptoHelper.W() && Target.jF("CAST5"))
                    {
                        Target.i("AES128");
                    }
                }
            }
            else if (readCommand.X("ContinueOnInvalidKey"))
            {
                if (readCommand.t())
                {
                    // String concatenation with a bool produces "True" or "False".
                    temp = "" + Connection.GetStrictMode();
                }
                else
                {
                    Connection.SetStrictMode(readCommand.u());
                }
            }
            else
            {
                temp = base.ApplySetting(readCommand);
            }

            return (string) temp;
        }

        /// <summary>
        /// Central dispatcher for all public operations. Commands without a text result, and any
        /// unmatched id, return an empty string. A PgpException is held in localErr, reported
        /// through LogError in finally and then rethrown. Every other exception type, including bad
        /// casts of commandArgs, passes through without logging.
        /// </summary>
        private string RunCommand(int commandId, object[] commandArgs)
        {
            IEquatable<string> output = "";
            PgpException localErr = null;
            try
            {
                switch (commandId)
                {
                    case ListKeyRingCommand:
                        output = ListKeyRing();
                        break;

                    case LoadKeyRingCommand:
                        LoadKeyRingFiles((string) commandArgs[0]);
                        break;

                    case OpenKeyRingCommand:
                        SetKeyringPath((string) commandArgs[0]);
                        break;

                    case SelectKeyCommand:
                        ImportAndSelectKey((string) commandArgs[0], (string) commandArgs[1]);
                        break;

                    case ImportKeyDataCommand:
                        ImportAndSelectKey((byte[]) commandArgs[0], (int) commandArgs[1], (string) commandArgs[2]);
                        break;

                    case DeleteKeyCommand:
                        DeleteKeyCore((string) commandArgs[0]);
                        break;

                    case CreateKeyCommand:
                        CreateKeyCore((string) commandArgs[0], (string) commandArgs[1]);
                        break;

                    case AddUserIdCommand:
                        AddUserIdCore((string) commandArgs[0]);
                        break;

                    case ExportSecretKeyCommand:
                        ExportSecretKeyCore((string) commandArgs[0], (bool) commandArgs[1]);
                        break;

                    case SignUserIdCommand:
                        SignUserIdCore((string) commandArgs[0], (string) commandArgs[1]);
                        break;

                    case SetExpirationCommand:
                        SetExpirationCore((int) commandArgs[0]);
                        break;

                    case SetPassphraseCommand:
                        SetPassphraseCore((string) commandArgs[0]);
                        break;

                    case ExportPublicKeyCommand:
                        ExportPublicKeyCore((string) commandArgs[0], (bool) commandArgs[1]);
                        break;

                    case ListSignaturesCommand:
                        output = ListSignaturesCore();
                        break;

                    case ListSubkeysCommand:
                        output = ListSubkeysCore();
                        break;

                    case ResetCommand:
                        ResetAll();
                        break;

                    case VerifyPassphraseCommand:
                        output = VerifyPassphraseCore((string) commandArgs[0]);
                        break;

                    case RevokeKeyCommand:
                        output = RevokeKeyCore((string) commandArgs[0]);
                        break;

                    case AddRevokerCommand:
                        AddRevokerCore((string) commandArgs[0]);
                        break;
                }
            }
            catch (PgpException err)
            {
                localErr = err;
            }
            finally
            {
                // localErr is set only by the catch block, so this logging runs once per failed
                // command and never on success.
                if (localErr != null)
                {
                    LogError(localErr.r(), localErr.C());
                    throw localErr;
                }
            }

            return (string) output;
        }

        /// <summary>
        /// Builds the key listing in Buffer: Buffer.K runs first, then each key from
        /// Connection.GetKeys is reported. The three reusable buffers go through K for every key
        /// and are then filled by X, e and C. ReportKey receives their text together with Ux, UE
        /// and UR, and appends one row through WriteOutputRow.
        /// </summary>
        private string ListKeyRing()
        {
            Buffer.K();
            Unregister("Listing keys from current keyring");
            var userIds = new ByteBuffer2();
            var keyIds = new ByteBuffer2();
            var fingerprints = new ByteBuffer2();
            object keyRings = Connection.GetKeys();
            for (var i = 0; i < ((NamespaceList) keyRings).ItemCount(); i++)
            {
                var currentKeyRing = (IPgpKey) ((NamespaceList) keyRings).GetItemAt(i);
                userIds.K();
                keyIds.K();
                fingerprints.K();
                currentKeyRing.X(userIds);
                currentKeyRing.e(keyIds);
                currentKeyRing.C(fingerprints);
                ReportKey(userIds.Q(), keyIds.Q(), fingerprints.Q(),
                    currentKeyRing.Ux(), currentKeyRing.UE(), currentKeyRing.UR());
                // Logs the key itself, but only when MinSize is at least 2.
                Apply(currentKeyRing, true, true);
            }

            Unregister("Finished key listing");
            System.Collections.IEnumerable temp = Buffer.Q();
            return (string) temp;
        }

        /// <summary>
        /// Reached through LoadKeyring and calls Connection.SaveKeyring with the given id and the
        /// two configured file names.
        /// </summary>
        private void LoadKeyRingFiles(string keyRingId)
        {
            Connection.SaveKeyring(keyRingId, Request.Q(), Response.Q());
        }

        /// <summary>
        /// The user-id buffer is passed into ImportKeyFromFile before FindKey reads it, so the
        /// lookup uses whatever the buffer holds after the import. The found key, or an empty key
        /// if none is found, becomes current.
        /// </summary>
        private void ImportAndSelectKey(string id, string userId)
        {
            var userIdBuffer = new ByteBuffer2();
            userIdBuffer.i(userId);
            Connection.ImportKeyFromFile(id, Request.Q(), Response.Q(), userIdBuffer, IsConnected);
            SetCurrentKey(Connection.FindKey(userIdBuffer.Q()));
            if (currentKey != null)
            {
                Close("Current key:");
                Apply(currentKey, true, true);
            }
        }

        /// <summary>
        /// Same steps as the file overload but imports from keyData, of which keyDataLength comes
        /// from the array's full Length in ImportKeyData.
        /// </summary>
        private void ImportAndSelectKey(byte[] keyData, int keyDataLength, string userId)
        {
            var userIdBuffer = new ByteBuffer2();
            userIdBuffer.i(userId);
            Connection.ImportKeyFromData(keyData, keyDataLength, userIdBuffer, IsConnected);
            SetCurrentKey(Connection.FindKey(userIdBuffer.Q()));
            if (currentKey != null)
            {
                Close("Current key:");
                Apply(currentKey, true, true);
            }
        }

        /// <summary>
        /// isCurrent is worked out before Connection.DeleteKey runs, matching id against the
        /// current key by aX or at. When it matched, the key found by "*" becomes current;
        /// otherwise the current key is left as it was.
        /// </summary>
        private void DeleteKeyCore(string id)
        {
            bool isCurrent = false;
            if (currentKey != null)
            {
                isCurrent = currentKey.aX(id) || currentKey.at(id);
            }

            Connection.DeleteKey(id);
            if (isCurrent)
            {
                SetCurrentKey(Connection.FindKey("*"));
            }
        }

        /// <summary>
        /// The signature hash starts as a copy of dvo.L. When dvo.s is set, a digest size is chosen
        /// from publicKeyLength: at least 3072 gives 256, at least 2048 gives 224, and anything
        /// smaller gives 160, so the default 1024 gives 160. CryptoHelper.DT then picks a hash for
        /// dvo.V and that size, and a change is logged.
        /// </summary>
        private void CreateKeyCore(string userId, string userPassphrase)
        {
            var hashAlgo = new ByteBuffer2();
            Unregister("Starting to create key");
            hashAlgo.jX(dvo.L);
            object message;
            if (dvo.s)
            {
                var messageDigestSize = 160;
                if (publicKeyLength >= 3072)
                {
                    messageDigestSize = 256;
                }
                else if (publicKeyLength >= 2048)
                {
                    messageDigestSize = 224;
                }

                hashAlgo.i(
                    CryptoHelper.qc(CryptoHelper.DT(dvo.V.Q(), messageDigestSize, CryptoHelper.qy(hashAlgo.Q()))));
                // The message is logged only when DT's pick, converted back through qc, fails jF
                // against the configured name.
                if (!hashAlgo.jF(dvo.L.Q()))
                {
                    message = new ByteBuffer2();
                    (message as ByteBuffer2).i("Auto change signature hash algorithm to \"");
                    (message as ByteBuffer2).O(hashAlgo.Q());
                    ((ByteBuffer2) message).O("\"");
                    Unregister((message as ByteBuffer2).Q());
                }
            }

            // Argument order: user id, passphrase, key length, subkey length (RetryCount if above
            // 0, else publicKeyLength), Offset, chosen hash, Target, dvo.V and MaxSize converted
            // by CryptoHelper.W. The created key becomes current.
            object key = Connection.CreateKey(userId, userPassphrase, publicKeyLength,
                RetryCount > 0 ? RetryCount : publicKeyLength, Offset, hashAlgo.Q(),
                Target.Q(), dvo.V.Q(), CryptoHelper.W(MaxSize));
            SetCurrentKey((IPgpKey) key);
        }

        /// <summary>
        /// Checks run in this order: key present (114), secret part via Ux (114), optional hash
        /// substitution, user id accepted by CryptoHelper.u (121), and hash accepted by
        /// CryptoHelper.DB for PgpConstants.SignatureTypes (126). Only then does currentKey.W add
        /// the id.
        /// </summary>
        private void AddUserIdCore(string userId)
        {
            var message = new ByteBuffer2();
            message.i("Adding user id \"");
            message.O(userId);
            message.O("\" to current key");
            Unregister(message.Q());
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.Ux())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            // Unlike CreateKeyCore, the substitution here asks DT using the current key's UE and
            // UU rather than publicKeyLength. RevokeKeyCore, SignUserIdCore and AddRevokerCore
            // repeat the same block.
            var hashAlgo = CryptoHelper.qy(dvo.L.Q());
            if (dvo.s)
            {
                var hashAlgoBackup = CryptoHelper.DT(currentKey.UE(), currentKey.UU(), hashAlgo);
                if (hashAlgoBackup != hashAlgo)
                {
                    hashAlgo = hashAlgoBackup;
                    message.i("Auto change signature hash algorithm to \"");
                    message.O(CryptoHelper.qc(hashAlgo));
                    message.O("\"");
                    Unregister(message.Q());
                }
            }

            // The user id is checked after the hash substitution, so an auto-change message can be
            // logged even for a call that then fails here.
            if (!CryptoHelper.u(userId))
            {
                throw new PgpException(121, CryptoHelper.qW(121));
            }

            if (!CryptoHelper.DB(PgpConstants.SignatureTypes, 7, hashAlgo))
            {
                message.i("Unsupported hash: ");
                message.O(CryptoHelper.qc(hashAlgo));
                message.O(".");
                throw new PgpException(126, message.Q());
            }

            currentKey.W(userId, hashAlgo);
            Close("Current key:");
            Apply(currentKey, true, true);
            Unregister("The user id is added to current key");
        }

        /// <summary>
        /// Needs a current key with a secret part. xD is written into readBuffer by
        /// PgpKey.WriteArmoredKey. With armor on, WriteArmorBlock encodes it with 2 as its last
        /// argument and the result goes back into readBuffer through jX. Then the file is written
        /// by SaveFile.
        /// </summary>
        private void ExportSecretKeyCore(string fileName, bool isAsciiArmor)
        {
            var message = new ByteBuffer2();
            message.i("Exporting current secret key to \"");
            message.O(fileName);
            message.O("\" ");
            message.O(isAsciiArmor ? "with" : "without");
            message.O(" ASCII armor");
            Unregister(message.Q());
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.Ux())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            var readBuffer = new ByteBuffer2();
            Close("Exporting current key");
            PgpKey.WriteArmoredKey(currentKey.xD(), readBuffer);
            Apply(currentKey, true, true);
            if (isAsciiArmor)
            {
                var armored = new ByteBuffer2();
                Close("Starting ASCII armor encoding");
                ArmoredStream.WriteArmorBlock(armored, readBuffer.j(), readBuffer.S(), 2);
                readBuffer.jX(armored);
                Close("Finished ASCII armor encoding");
            }

            // A write failure comes back as PgpException, so RunCommand logs it like any other
            // command error.
            SaveFile(fileName, readBuffer);
            Unregister("Finished exporting secret key");
        }

        private void ExportPublicKeyCore(string fileName, bool isAsciiArmor)
        {
            var message = new ByteBuffer2();
            message.i("Exporting current public key to \"");
            message.O(fileName);
            message.O("\" ");
            message.O(isAsciiArmor ? "with" : "without");
            message.O(" ASCII armor");
            Unregister(message.Q());

            // The public export accepts a key that passes either Uo or Ux, and it writes xv
            // instead of xD. Its armor call passes 1 rather than the 2 used for the secret export.
            if (currentKey == null || !(currentKey.Uo() || currentKey.Ux()))
            {
                throw new PgpException(114, "The key is empty.");
            }

            var readBuffer = new ByteBuffer2();
            Close("Exporting current key");
            PgpKey.WriteArmoredKey(currentKey.xv(), readBuffer);
            Apply(currentKey, true, true);
            if (isAsciiArmor)
            {
                var armored = new ByteBuffer2();
                Close("Starting ASCII armor encoding");
                ArmoredStream.WriteArmorBlock(armored, readBuffer.j(), readBuffer.S(), 1);
                readBuffer.jX(armored);
                Close("Finished ASCII armor encoding");
            }

            SaveFile(fileName, readBuffer);
            Unregister("Finished exporting public key");
        }

        /// <summary>
        /// Accepts the same keys as the public export. Buffer.K runs before currentKey.UZ. The
        /// returned text is whatever has been appended to Buffer by then; the rows that
        /// ReportSignature writes there are reached through PublishBatch.
        /// </summary>
        private string ListSignaturesCore()
        {
            Unregister("Listing signatures of current key");
            if (currentKey == null || !(currentKey.Uo() || currentKey.Ux()))
            {
                throw new PgpException(114, "The key is empty.");
            }

            Buffer.K();
            Close("Current key:");
            Apply(currentKey, true, true);
            currentKey.UZ();
            Unregister("Finished signature listing");
            IComparable<string> temp = Buffer.Q();
            return temp as string;
        }

        /// <summary>
        /// Same shape as ListSignaturesCore, but calls currentKey.Uk. The rows appear in Buffer
        /// through ReportSubkey, which PublishRecord forwards to.
        /// </summary>
        private string ListSubkeysCore()
        {
            Unregister("Listing subkeys of current key");
            if (currentKey == null || !(currentKey.Uo() || currentKey.Ux()))
            {
                throw new PgpException(114, "The key is empty.");
            }

            Buffer.K();
            Close("Current key:");
            Apply(currentKey, true, true);
            currentKey.Uk();
            Unregister("Finished subkey listing");
            IConvertible temp = Buffer.Q();
            return (string) temp;
        }

        /// <summary>
        /// Returns "TRUE" when aP accepts the passphrase, and an empty string otherwise, including
        /// when aP rejects it. A missing current key throws 114 instead.
        /// </summary>
        private string VerifyPassphraseCore(string passphrase)
        {
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            object output = "";
            Unregister("Starting verify passphrase of current key");
            Close("Current key:");
            Apply(currentKey, true, true);
            output = currentKey.aP(passphrase) ? "TRUE" : "";
            Unregister("Finished verify passphrase");
            return output as string;
        }

        /// <summary>
        /// Payload.K runs before any check, so Payload's earlier content is gone even when this
        /// call fails. The current key must have a secret part and an accepted hash. The key to
        /// revoke is either the current key, when at matches the id, or one found through Lookup.
        /// After revokedKey.a runs, its revocation is written and armored into Payload, which is
        /// returned.
        /// </summary>
        private string RevokeKeyCore(string id)
        {
            var message = new ByteBuffer2();
            message.i("Revoking key \"");
            message.O(id);
            message.O("\" by current key");
            Unregister(message.Q());
            Payload.K();
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.Ux())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            var hashAlgo = CryptoHelper.qy(dvo.L.Q());
            if (dvo.s)
            {
                var hashAlgoBackup =
                    CryptoHelper.DT(currentKey.UE(), currentKey.UU(), hashAlgo);
                if (hashAlgoBackup != hashAlgo)
                {
                    hashAlgo = hashAlgoBackup;
                    message.i("Auto change signature hash algorithm to \"");
                    message.O(CryptoHelper.qc(hashAlgo));
                    message.O("\"");
                    Unregister(message.Q());
                }
            }

            if (!CryptoHelper.DB(PgpConstants.SignatureTypes, 7, hashAlgo))
            {
                message.i("Unsupported hash: ");
                message.O(CryptoHelper.qc(hashAlgo));
                message.O(".");
                throw new PgpException(126, message.Q());
            }

            var key = new ByteBuffer2();
            key.i(id);
            // An id that is empty or passes jj against "*" is replaced: the buffer is handed to
            // currentKey.e and the text it then holds is logged and used. So RevokeKey("") or
            // RevokeKey("*") works from the current key's own id.
            if (key.S() <= 0 || key.jj("*"))
            {
                currentKey.e(key);
                message.i("Use key id \"");
                message.O(key.Q());
                message.O("\"");
                Close(message.Q());
            }

            IPgpKey revokedKey = null;
            if (currentKey.at(key.Q()))
            {
                revokedKey = currentKey;
            }
            else
            {
                revokedKey = Lookup(key.Q());
            }

            if (!(revokedKey != null))
            {
                throw new PgpException(114, "Target key is not found.");
            }

            Close("Current key:");
            Apply(currentKey, true, true);
            // revocationCode and the reason text from Key, both set only through ApplySetting, are
            // passed here along with the signing current key.
            revokedKey.a(currentKey, key.Q(), hashAlgo, revocationCode, Key.Q());
            Close("Revoked key:");
            Apply(revokedKey, true, true);
            Unregister("The key is revoked");
            var revocation = new ByteBuffer2();
            revokedKey.i(key.Q(), revocation);
            // Payload receives the armored revocation, using 1 as the last argument as the public
            // export does, and its text is the return value.
            ArmoredStream.WriteArmorBlock(Payload, revocation.j(), revocation.S(), 1);

            IConvertible temp = Payload.Q();
            return (string) temp;
        }

        /// <summary>
        /// Unlike the other signing operations, this one does not require a secret part on the
        /// current key. Instead the issuer found by issuerId must pass Ux. A userId of "*" skips
        /// the aX check on the current key.
        /// </summary>
        private void SignUserIdCore(string userId, string issuerId)
        {
            var message = new ByteBuffer2();
            message.i("Signing user id \"");
            message.O(userId);
            message.O("\" of current key by key \"");
            message.O(issuerId);
            message.O("\"");
            Unregister(message.Q());
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            var hashAlgo = CryptoHelper.qy(dvo.L.Q());
            if (dvo.s)
            {
                var hashAlgoBackup =
                    CryptoHelper.DT(currentKey.UE(), currentKey.UU(), hashAlgo);
                if (hashAlgoBackup != hashAlgo)
                {
                    hashAlgo = hashAlgoBackup;
                    message.i("Auto change signature hash algorithm to \"");
                    message.O(CryptoHelper.qc(hashAlgo));
                    message.O("\"");
                    Unregister(message.Q());
                }
            }

            if (!CryptoHelper.DB(PgpConstants.SignatureTypes, 7, hashAlgo))
            {
                message.i("Unsupported hash: ");
                message.O(CryptoHelper.qc(hashAlgo));
                message.O(".");
                throw new PgpException(126, message.Q());
            }

            var uid = new ByteBuffer2();
            uid.i(userId);
            if (!uid.jj("*") && !currentKey.aX(userId))
            {
                throw new PgpException(114, "The UserId does not exist in the current key.");
            }

            var issuer = (object) Connection.FindKey(issuerId) as IPgpKey;
            if (!(issuer != null && issuer.Ux()))
            {
                throw new PgpException(114, "The secret key is not available in the issuer key.");
            }

            Close("Issuer key:");
            Apply(issuer, true, true);
            // The issuer came from FindKey and never went through SetCurrentKey, so it receives
            // the same ak and aG calls here before currentKey.V uses it.
            issuer.ak(this);
            issuer.aG(this);
            currentKey.V(userId, issuer, hashAlgo);
            Close("Current key:");
            Apply(currentKey, true, true);
            Unregister("Finished signing user id");
        }

        private void SetExpirationCore(int level)
        {
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.Ux())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            currentKey.@as(CryptoHelper.W(level));
            Close("Current key:");
            Apply(currentKey, true, true);
        }

        /// <summary>
        /// The passphrase is checked with CryptoHelper.qr before the key, so code 122 takes
        /// priority over 114 when both conditions hold.
        /// </summary>
        private void SetPassphraseCore(string passphrase)
        {
            if (CryptoHelper.qr(passphrase))
            {
                throw new PgpException(122, CryptoHelper.qW(122));
            }

            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.Ux())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            currentKey.aq(passphrase);
        }

        /// <summary>
        /// Checks: key present, secret part present, and userId not matching the current key
        /// through aX (138). The hash is then chosen and validated as in AddUserIdCore. The revoker
        /// is found through Lookup, and currentKey.u adds it with false as the second argument.
        /// </summary>
        private void AddRevokerCore(string userId)
        {
            var message = new ByteBuffer2();
            message.i("Adding revoker \"");
            message.O(userId);
            message.O("\" to current key");
            Unregister(message.Q());
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.Ux())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            if (currentKey.aX(userId))
            {
                throw new PgpException(138, "You cannot appoint a key as its own designated revoker.");
            }

            var hashAlgo = CryptoHelper.qy(dvo.L.Q());
            if (dvo.s)
            {
                var hashAlgoBackup =
                    CryptoHelper.DT(currentKey.UE(), currentKey.UU(), hashAlgo);
                if (hashAlgoBackup != hashAlgo)
                {
                    hashAlgo = hashAlgoBackup;
                    message.i("Auto change signature hash algorithm to \"");
                    message.O(CryptoHelper.qc(hashAlgo));
                    message.O("\"");
                    Unregister(message.Q());
                }
            }

            if (!CryptoHelper.DB(PgpConstants.SignatureTypes, 7, hashAlgo))
            {
                message.i("Unsupported hash: ");
                message.O(CryptoHelper.qc(hashAlgo));
                message.O(".");
                throw new PgpException(126, message.Q());
            }

            var revokerKey = Lookup(userId);
            if (!(revokerKey != null))
            {
                throw new PgpException(114, "Revoker public key is not found.");
            }

            Close("Revoker key:");
            Apply(revokerKey, true, true);
            currentKey.u(revokerKey, false, hashAlgo);
            Close("Current key:");
            Apply(currentKey, true, true);
            Unregister("The revoker is added to current key");
        }

        /// <summary>
        /// Clears the key, the keyring path and both output buffers and calls Connection.GetDnTag,
        /// but leaves every setting, including MinSize, as it was.
        /// </summary>
        private void ResetAll()
        {
            Unregister("Resetting");
            SetCurrentKey(null);
            currentKeyringPath.K();
            Connection.GetDnTag();
            Buffer.K();
            Payload.K();
            Unregister("Finished reset");
        }

        /// <summary>
        /// Default settings, run by the constructor: SHA256 for signatures, CAST5 for encryption,
        /// RSA keys of 1024 bits, subkey length 0 (falls back to the key length), Offset 15,
        /// validity 365, log level 1, IsConnected true, hash auto-selection on, revocation code 0,
        /// and the two default keyring file names.
        /// </summary>
        private void Clear()
        {
            dvo.L.i("SHA256");
            Target.i("CAST5");
            dvo.V.i("RSA");
            currentKeyringPath.K();
            Buffer.K();
            Payload.K();
            Request.i("pubring.gpg");
            Response.i("secring.gpg");
            publicKeyLength = 1024;
            RetryCount = 0;
            Offset = 15;
            MaxSize = 365;
            MinSize = 1;
            IsConnected = true;
            KeyringManager tempVar = this;
            bool tempVar2 = true;
            tempVar.dvo.s = tempVar2;
            revocationCode = 0;
            Key.K();
        }

        /// <summary>
        /// Serves the read-only RawKeyData setting. It writes a header and a dump of Connection,
        /// then a second header and dump of currentKey only when a current key exists.
        /// </summary>
        private void WriteRawKeyData(ByteBuffer2 output)
        {
            output.O("=Keyring====================\r\n");
            output.O(PrimaryChannel.ConvertToString<object>(Connection, 770, '͉'));
            if (currentKey != null)
            {
                output.O("=Key====================\r\n");
                output.O(PrimaryChannel.ConvertToString<object>(currentKey, 129, 'Ê'));
            }
        }

        /// <summary>
        /// Nothing at all is written when info.r() is 0 or less, not even the line break. Example:
        /// with info.r() at 3, fields 0, 1 and 2 go to Buffer through m with a tab after fields 0
        /// and 1 only, followed by "\r\n".
        /// </summary>
        private void WriteOutputRow(FormVariableList info)
        {
            if (!(info.r() > 0))
            {
                return;
            }

            for (var temp = 0; temp < info.r(); temp++)
            {
                Buffer.m(info.a(temp), info.t(temp));
                if (temp < info.r() - 1)
                {
                    Buffer.P('\t');
                }
            }

            Buffer.O("\r\n");
        }

        /// <summary>
        /// An IOException from opening or writing is rethrown as PgpException wrapping it. The sink
        /// is still closed in finally, and an IOException from Close is ignored so it cannot
        /// replace the original error.
        /// </summary>
        private void SaveFile(string fileName, ByteBuffer2 contents)
        {
            BufferedStreamBase localFile = null;
            try
            {
                localFile = new FileDataSink(fileName);
                ((FileDataSink) localFile).WriteRange(contents.j(), 0, contents.S());
            }
            catch (System.IO.IOException e)
            {
                throw new PgpException(e);
            }
            finally
            {
                if (localFile != null)
                {
                    try
                    {
                        ((FileDataSink) localFile).Close();
                    }
                    catch (System.IO.IOException)
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Connection.FindKey does the search, and the result is returned through an as-cast.
        /// Callers test for null to report a missing key.
        /// </summary>
        public override IPgpKey Lookup(string searchKeyId)
        {
            var found = Connection.FindKey(searchKeyId);
            return (object) found as IPgpKey;
        }

        /// <summary>
        /// Logs the change, then looks the key up. A missing key is logged with LogError and thrown
        /// as 114; when this runs inside RunCommand, the same error is logged again there.
        /// Otherwise the found key becomes current through SetCurrentKey.
        /// </summary>
        public override void Notify(string keyId)
        {
            var keyIdLog = new ByteBuffer2();
            keyIdLog.i("Changing current key to \"");
            keyIdLog.O(keyId);
            keyIdLog.O("\"");
            Unregister(keyIdLog.Q());
            var find = Connection.FindKey(keyId);
            if ((object) find as IPgpKey == null)
            {
                LogError(114, CryptoHelper.qW(114));
                throw new PgpException(114, CryptoHelper.qW(114));
            }

            Unregister("Finished changing key");
            SetCurrentKey((object) find as IPgpKey);
        }

        /// <summary>
        /// The first argument becomes TryPassphrase's familyName and the second its keyId, so the
        /// parameter names here do not line up with the ones there.
        /// </summary>
        public override void RequestPassphrase(string filter, string familyName, string[] passphrases)
        {
            TryPassphrase(filter, familyName, passphrases);
        }

        /// <summary>
        /// Forwards unchanged to ReportSubkey, which logs, notifies and appends a row to Buffer.
        /// </summary>
        public override void PublishRecord(string keyId, string fingerprint, string pubKeyAlgorithm,
            int keyLength, int keyFlags, string keyUsage, string creationTime, string expirationTime, bool revoked)
        {
            ReportSubkey(keyId, fingerprint, pubKeyAlgorithm, keyLength, keyFlags, keyUsage, creationTime,
                expirationTime, revoked);
        }

        /// <summary>
        /// Forwards unchanged to ReportSignature, which logs, notifies and appends a row to Buffer.
        /// </summary>
        public override void PublishBatch(string userId, string issuerKeyId, string issuerUserId,
            string pubKeyAlgorithm, string hashAlgorithm, string creationTime, int signatureClass, int validityStatus)
        {
            ReportSignature(userId, issuerKeyId, issuerUserId, pubKeyAlgorithm, hashAlgorithm, creationTime,
                signatureClass, validityStatus);
        }

        /// <summary>
        /// Despite their names, Unregister, Close and Reset only forward text to EmitMessage at log
        /// levels 1, 2 and 3 and above. Unregister is used for start and finish messages and for
        /// errors.
        /// </summary>
        public override void Unregister(string s)
        {
            if (MinSize >= 1)
            {
                EmitMessage(s);
            }
        }

        public override void Close(string s)
        {
            if (MinSize >= 2)
            {
                EmitMessage(s);
            }
        }

        public override void Reset(string s)
        {
            if (MinSize >= 3)
            {
                EmitMessage(s);
            }
        }

        /// <summary>
        /// At level 2 a summary of the list is written through Packet.WriteItems, and the third
        /// argument asks for more detail once MinSize reaches 3.
        /// </summary>
        public override void HandleCommand(NamespaceList byteStr)
        {
            if (MinSize >= 2)
            {
                object temp = new ByteBuffer2();
                Packet.WriteItems(temp as ByteBuffer2, byteStr, MinSize >= 3);
                EmitMessage((temp as ByteBuffer2).Q());
            }
        }

        /// <summary>
        /// At level 3 the whole packet is dumped through ConvertToString; at level 2 only
        /// Describe2's text is emitted.
        /// </summary>
        public override void HandleEvent(Packet byteStr)
        {
            if (MinSize >= 2)
            {
                EmitMessage(MinSize >= 3 ? PrimaryChannel.ConvertToString<object>(byteStr, 823, 'ͼ') : byteStr.Describe2());
            }
        }

        /// <summary>
        /// key.P gets the level-3 flag plus both options. Every call in this class passes true for
        /// both.
        /// </summary>
        public override void Apply(IPgpKey key, bool exportable, bool checkRevoker)
        {
            if (MinSize >= 2)
            {
                EmitMessage(key.P(MinSize >= 3, exportable, checkRevoker));
            }
        }

        /// <summary>
        /// Logs one signature at level 2, notifies Options and appends an eight-column row.
        /// Signature classes 16 to 19 and validity statuses 1 to 3 get a label; any other value
        /// adds nothing between the quotes in the log. The row always holds the raw numbers.
        /// </summary>
        protected internal void ReportSignature(string userId, string issuerKeyId, string issuerUserId,
            string pubKeyAlgorithm, string hashAlgorithm, string creationTime, int signatureClass, int validityStatus)
        {
            var fingerprintString = new ByteBuffer2();
            var outputRow = new FormVariableList();
            var message = new ByteBuffer2();
            message.i("Found signature info. User id is \"");
            message.O(userId);
            message.O("\", issuer key id is \"");
            message.O(issuerKeyId);
            message.O("\", issuer user id is \"");
            message.O(issuerUserId);
            message.O("\", public key algorithm is \"");
            message.O(pubKeyAlgorithm);
            message.O("\", hash algorithm is \"");
            message.O(hashAlgorithm);
            message.O("\", creation time is \"");
            message.O(creationTime);
            message.O("\", signature class is \"");
            switch (signatureClass)
            {
                case 16:
                    message.O("Generic Signature");
                    break;

                case 17:
                    message.O("Personal Signature");
                    break;

                case 18:
                    message.O("Casual Signature");
                    break;

                case 19:
                    message.O("Positive Signature (self-signed)");
                    break;
            }

            message.O("\", validity status is \"");
            switch (validityStatus)
            {
                case 1:
                    message.O("Invalid");
                    break;

                case 2:
                    message.O("Valid");
                    break;

                case 3:
                    message.O("Unknown (the issuer's public key could not be found)");
                    break;
            }

            message.O("\"");
            Close(message.Q());
            // The issuer key id is copied into its own buffer and passed through CryptoHelper.r.
            // That result, not the raw id, goes to NotifySignature and the row.
            fingerprintString.i(issuerKeyId);
            CryptoHelper.r(fingerprintString);
            NotifySignature(userId, fingerprintString.Q(), issuerUserId, pubKeyAlgorithm, hashAlgorithm, creationTime,
                signatureClass, validityStatus);
            outputRow.j(userId);
            outputRow.j(fingerprintString.Q());
            outputRow.j(issuerUserId);
            outputRow.j(pubKeyAlgorithm);
            outputRow.j(hashAlgorithm);
            outputRow.j(creationTime);
            outputRow.N(signatureClass);
            outputRow.N(validityStatus);
            WriteOutputRow(outputRow);
        }

        /// <summary>
        /// The key-id string goes through CryptoHelper.r like the signature issuer id. The row has
        /// six columns: user ids, processed key ids, fingerprints, "True" or "False" for the secret
        /// part, algorithm and key length.
        /// </summary>
        public void ReportKey(string userIds, string keyIds, string fingerprints, bool hasSecret, string pubKeyAlgorithm,
            int pubKeyLen)
        {
            var fingerprintString = new ByteBuffer2();
            var outputRow = new FormVariableList();
            var message = new ByteBuffer2();
            message.i("Found a key.  User id is \"");
            message.O(userIds);
            message.O("\", key id is \"");
            message.O(keyIds);
            message.O("\", fingerprint is \"");
            message.O(fingerprints);
            message.O("\", ");
            message.O(hasSecret ? "has" : "no");
            message.O(" secret key, public key algorithm is \"");
            message.O(pubKeyAlgorithm);
            message.O("\", key length is \"");
            message.S(pubKeyLen);
            message.O("\"");
            Close(message.Q());
            fingerprintString.i(keyIds);
            CryptoHelper.r(fingerprintString);
            NotifyKey(userIds, fingerprintString.Q(), fingerprints, hasSecret, pubKeyAlgorithm, pubKeyLen);
            outputRow.j(userIds);
            outputRow.j(fingerprintString.Q());
            outputRow.j(fingerprints);
            outputRow.j(hasSecret ? "True" : "False");
            outputRow.j(pubKeyAlgorithm);
            outputRow.N(pubKeyLen);
            WriteOutputRow(outputRow);
        }

        /// <summary>
        /// Logs the attempt at level 2, runs keyId through CryptoHelper.r, and hands the passphrase
        /// array to NotifyPassphrase. No row is written to Buffer.
        /// </summary>
        public void TryPassphrase(string familyName, string keyId, string[] passphrases)
        {
            var passphraseAttemptKeyIdParsed = new ByteBuffer2();
            var message = new ByteBuffer2();
            message.i("Trying passphrase for key(");
            message.O(familyName);
            message.O(", id=");
            message.O(keyId);
            message.O(")");
            Close(message.Q());
            passphraseAttemptKeyIdParsed.i(keyId);
            CryptoHelper.r(passphraseAttemptKeyIdParsed);
            NotifyPassphrase(familyName, passphraseAttemptKeyIdParsed.Q(), passphrases);
        }

        /// <summary>
        /// keyUsage appears in the log and the notification but not in the row, which holds eight
        /// columns: processed key id, fingerprint, algorithm, length, flags, creation time,
        /// expiration time and revoked as "True" or "False".
        /// </summary>
        public void ReportSubkey(string keyId, string fingerprint, string pubKeyAlgorithm, int keyLength, int keyFlags,
            string keyUsage, string creationTime, string expirationTime, bool revoked)
        {
            var keyIdString = new ByteBuffer2();
            var outputRow = new FormVariableList();
            var message = new ByteBuffer2();
            message.i("Found a subkey. Key id is \"");
            message.O(keyId);
            message.O("\", fingerprint is \"");
            message.O(fingerprint);
            message.O("\", public key algorithm is \"");
            message.O(pubKeyAlgorithm);
            message.O("\", key length is \"");
            message.S(keyLength);
            message.O("\", key flags is \"");
            message.S(keyFlags);
            message.O("\", key usage is \"");
            message.O(keyUsage);
            message.O("\", creation time is \"");
            message.O(creationTime);
            message.O("\", expiration time is \"");
            message.O(expirationTime);
            message.O("\", revoked is \"");
            message.O(revoked ? "True" : "False");
            message.O("\"");
            Close(message.Q());
            keyIdString.i(keyId);
            CryptoHelper.r(keyIdString);
            NotifySubkey(keyIdString.Q(), fingerprint, pubKeyAlgorithm, keyLength, keyFlags, keyUsage,
                creationTime, expirationTime, revoked);
            outputRow.j(keyIdString.Q());
            outputRow.j(fingerprint);
            outputRow.j(pubKeyAlgorithm);
            outputRow.N(keyLength);
            outputRow.N(keyFlags);
            outputRow.j(creationTime);
            outputRow.j(expirationTime);
            outputRow.j(revoked ? "True" : "False");
            WriteOutputRow(outputRow);
        }

        /// <summary>
        /// Writes "Error[code]: text" through Unregister, so it appears from level 1 upward, and
        /// then passes the same code and text to NotifyError.
        /// </summary>
        public void LogError(int startErrCode, string err)
        {
            var message = new ByteBuffer2();
            message.i("Error[");
            message.S(startErrCode);
            message.O("]: ");
            message.O(err);
            Unregister(message.Q());
            NotifyError(startErrCode, err);
        }

        /// <summary>
        /// Every notification goes to an overload of Options.s and is dropped without error when
        /// Options is null.
        /// </summary>
        public override void NotifyError(int errCode, string errDetails)
        {
            if (Options != null)
            {
                Options.s(errCode, errDetails);
            }
        }

        public void NotifySignature(string userId, string keyId, string issuerId, string pubKeyAlgorithm,
            string hashAlgorithm, string creationTime, int signatureClass, int validityStatus)
        {
            if (Options != null)
            {
                Options.s(userId, keyId, issuerId, pubKeyAlgorithm, hashAlgorithm, creationTime,
                    signatureClass, validityStatus);
            }
        }

        public void NotifyKey(string userIds, string fingerprints, string fingerprintsLong, bool hasSecret,
            string pubKeyAlgorithm, int pubKeyLen)
        {
            if (Options != null)
            {
                Options.s(userIds, fingerprints, fingerprintsLong, hasSecret, pubKeyAlgorithm,
                    pubKeyLen);
            }
        }

        public void NotifyPassphrase(string familyName, string keyId, string[] passphrases)
        {
            if (Options != null)
            {
                Options.s(familyName, keyId, passphrases);
            }
        }

        public void NotifySubkey(string keyId, string fingerprint, string pubKeyAlgorithm, int keyLength, int keyFlags,
            string keyUsage, string creationTime, string expirationTime, bool revoked)
        {
            if (Options != null)
            {
                Options.s(keyId, fingerprint, pubKeyAlgorithm, keyLength, keyFlags, keyUsage,
                    creationTime, expirationTime, revoked);
            }
        }

        /// <summary>
        /// Final sink for all log text from Unregister, Close, Reset, Apply and the packet
        /// handlers. Nothing is kept when Options is null.
        /// </summary>
        public void EmitMessage(string s)
        {
            if (Options != null)
            {
                Options.T(s);
            }
        }
    }
}
