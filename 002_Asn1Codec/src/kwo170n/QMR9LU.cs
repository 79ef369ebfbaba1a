/*
 * Keeps named property items in either an in-process dictionary or a shared file of NUL-separated
 * records, and supports stored-procedure statements with typed lists of procedure and parameter
 * descriptions. nBE picks the backing store when it is created: nBF for a dictionary shared by the
 * whole process, or nBg for a file rewritten in full on every change. The same lock handle serves
 * both stores. nBv and nBL prepare parameters before execution. nBL rebuilds the parameter list
 * from declared parameters first, and nBv then maps numeric names like "@2" to procedure column
 * names by position. nBp chooses between njQ and nYH from a flag.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Net;
using System.Text;
using System.Threading;
using System.Configuration.Provider;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Configuration;
using System.Web.Management;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Net.Sockets;
using System.Net.Security;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace kwo170n {
    internal class nBk {
        /// <summary>
        /// Returns a new nnQ over a fresh IFeedElement, with L(true) applied before it is handed
        /// out.
        /// </summary>
        public static IScriptItem y() {
            IFeedElement source = new IFeedElement();
            nnQ item = new nnQ(source);
            item.L(true);
            return item;
        }

        /// <summary>
        /// Makes a detached copy by copying the element behind b into a new IFeedElement through
        /// xY(original, true) and wrapping it like y() does. b must be an nnQ whose L() yields an
        /// IFeedElement, or the casts throw InvalidCastException.
        /// </summary>
        public static IScriptItem J(IScriptItem b) {
            IFeedElement source = new IFeedElement();
            IFeedElement original = (IFeedElement)((nnQ)b).L();
            source.xY(original, true);
            nnQ copy = new nnQ(source);
            copy.L(true);
            return copy;
        }

        /// <summary>
        /// Copies entries 0 to b.R()-1 from b.c into a new ng in order; when b.R() is zero or less
        /// the result is empty.
        /// </summary>
        public static ng<IScriptItem> i(p b) {
            ng<IScriptItem> val = new ng<IScriptItem>();
            int num = 0;
            while (num < b.R())
            {
                ((ng<IScriptItem>)val).Add((IScriptItem)b.c(num));
                num++;
            }
            return val as ng<IScriptItem>;
        }

        /// <summary>
        /// Returns the raw address bytes only when check XOR key equals 53, and null otherwise.
        /// </summary>
        internal static byte[] u<T0>(T0 address, short key, short check) where T0 : System.Net.IPAddress {
            if (((check ^ key) - 53) != 0)
            {
                return null;
            }
            return address.GetAddressBytes();
        }
    }

    internal class nBE
    {
        /// <summary>
        /// Passed to the lock handle's Q and J calls by u() and E().
        /// </summary>
        private const int LockTimeout = 60000;
        private EHO lockHandle;
        private nBR storage;
        /// <summary>
        /// state.A is set to 0 for a local store and 1 for a shared one.
        /// </summary>
        private JsonWriterState.q state = new JsonWriterState.q();

        /// <summary>
        /// Private so that instances come only from the factories, each of which runs exactly one
        /// initializer.
        /// </summary>
        private nBE()
        {
        }

        /// <summary>
        /// Builds a store that lives only in this process, backed by the static dictionary in nBF.
        /// </summary>
        public static nBE y()
        {
            nBE result = new nBE();
            result.InitializeLocal();
            return result;
        }

        /// <summary>
        /// Builds a file-backed store named b in the default directory; same as C(b, null).
        /// </summary>
        public static nBE P(string b)
        {
            nBE result = new nBE();
            result.InitializeShared(b, null);
            return result;
        }

        /// <summary>
        /// Builds a file-backed store named b; when StringTools.jd reports c as empty, the
        /// directory from GetDefaultDirectory is used instead.
        /// </summary>
        public static nBE C(string b, string c)
        {
            nBE result = new nBE();
            result.InitializeShared(b, c);
            return result;
        }

        /// <summary>
        /// u and E pass LockTimeout to the lock handle, while B and P take no timeout; callers are
        /// expected to bracket Q/ez work between the matching calls.
        /// </summary>
        public void u()
        {
            this.lockHandle.Q(LockTimeout);
        }

        public void B()
        {
            this.lockHandle.od();
        }

        public void E()
        {
            this.lockHandle.J(LockTimeout);
        }

        public void P()
        {
            this.lockHandle.ob();
        }

        /// <summary>
        /// Delegates to the active store. nBF hands back a copy of the stored item, while nBg
        /// builds a new item from the file each time; a missing key yields null.
        /// </summary>
        public IScriptItem y(string b)
        {
            return this.storage.Wc(b);
        }

        /// <summary>
        /// Delegates to the active store, where a null c removes the key rather than storing null.
        /// </summary>
        public void Q(string b, IScriptItem c)
        {
            this.storage.ez(b, c);
        }

        private void InitializeLocal()
        {
            this.state.A = 0;
            this.lockHandle = new EHO();
            this.storage = new nBF();
        }

        private void InitializeShared(string name, string directory)
        {
            this.state.A = 1;
            directory = (StringTools.jd(directory) ? GetDefaultDirectory() : directory);
            // The file name is TwoPartConcatProxy.B applied to the name and a suffix. The suffix
            // is empty when FRH.f reports true for the name and ".", and ".lock" otherwise.
            string path = (string)TwoPartConcatProxy.B<string, string>(name, FRH.f<string, string>(name, ".", 373, 'Ī') ? "" : ".lock", 'α', 929);
            // The check is repeated after the default was applied, so a default that is also empty
            // leaves the bare file name.
            if (!StringTools.jd(directory))
            {
                path = (string)StringTools.T(directory, path);
            }
            // The lock is created from the same name as the file, not from the full path.
            this.lockHandle = new EHO(1, name);
            // os() hands back an error rather than throwing it. Only a ua is rethrown, so any
            // other error type lets initialization go on to open the file.
            System.Exception error = this.lockHandle.os();
            if (error is ua)
            {
                throw (ua)error;
            }
            this.storage = new nBg(path);
        }

        private static string GetDefaultDirectory()
        {
            return (string)FSZ.d(390, 481);
        }

        /// <summary>
        /// Returns group.Success only when key XOR check equals 11, and false otherwise.
        /// </summary>
        internal static bool W<T0>(T0 group, short key, int check) where T0 : System.Text.RegularExpressions.Group
        {
            if (((key ^ check) - 11) != 0)
            {
                return false;
            }
            return group.Success;
        }
    }

    internal sealed class nBF : nBR
    {
        /// <summary>
        /// Static, so every nBF in the process reads and writes the same entries whichever nBE
        /// created it.
        /// </summary>
        private static nn<string, IScriptItem> entries = new nn<string, IScriptItem>();

        /// <summary>
        /// Looks b up under the dictionary's monitor and returns nBk.J's copy, so callers that
        /// change the result do not touch the stored item; a missing key returns null.
        /// </summary>
        public IScriptItem Wc(string b)
        {
            nn<string, IScriptItem> lockObject = entries;
            IScriptItem result = null;
            Yd.w<object>(lockObject, 108, 91);
            try
            {
                if (OrdinalKeyList.b<object, System.Collections.Hashtable>(entries, b, 266, 'Ď'))
                {
                    result = nBk.J(entries.e(b));
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 307, 'Ň');
            }
            return result;
        }

        /// <summary>
        /// A null c removes b when present and is a no-op otherwise; a non-null c is stored under b
        /// through t. The Monitor.Exit in the finally block needs the earlier Yd.w call to have
        /// taken the dictionary's monitor.
        /// </summary>
        public void ez(string b, IScriptItem c)
        {
            nn<string, IScriptItem> lockObject = entries;
            Yd.w<object>(lockObject, 4, 51);
            try
            {
                if (c == null)
                {
                    if (OrdinalKeyList.b<object, System.Collections.Hashtable>(entries, b, 629, 'ɱ'))
                    {
                        entries.K(b);
                    }
                }
                else
                {
                    entries.t(b, c);
                }
            }
            finally
            {
                Monitor.Exit((object)lockObject);
            }
        }
    }

    internal sealed class nBg : nBR
    {
        /// <summary>
        /// Static, so reads and rewrites of the file are serialized across all nBg instances in
        /// this process.
        /// </summary>
        private static object syncRoot = new object();
        private MelmeTro.AppOps.Authorize.a file = new MelmeTro.AppOps.Authorize.a();

        public nBg(string b)
        {
            // The file is opened with OpenOrCreate, ReadWrite access and ReadWrite sharing, so a
            // missing file is created empty and other handles to it stay allowed.
            object stream = Qj.R<string>(b, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite, 899, 'Β');
            this.file.b = (System.IO.FileStream)stream;
        }

        /// <summary>
        /// Calls Fdn.i on the stream twice and swallows any exception, because a finalizer must not
        /// throw.
        /// </summary>
        ~nBg()
        {
            try
            {
                Fdn.i<System.IO.Stream>(this.file.b, 405, 404);
                Fdn.i<System.IO.Stream>(this.file.b, 463, 461);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-reads and re-parses the whole file on every lookup, so changes written through other
        /// handles are seen. The item returned is freshly built from the file text.
        /// </summary>
        public IScriptItem Wc(string b)
        {
            object lockObject = syncRoot;
            IScriptItem result = null;
            Yd.w<object>(lockObject, 552, 543);
            try
            {
                string content = this.ReadAll();
                nn<string, IScriptItem> entries = this.Parse(content);
                if (OrdinalKeyList.b<object, System.Collections.Hashtable>(entries, b, 447, 'ƻ'))
                {
                    result = entries.e(b);
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 677, 'ˑ');
            }
            return result;
        }

        /// <summary>
        /// Read-modify-write of the entire file under syncRoot: parse all records, apply the
        /// change, serialize, and write everything back from offset 0.
        /// </summary>
        public void ez(string b, IScriptItem c)
        {
            object lockObject = syncRoot;
            Yd.w<object>(lockObject, 435, 388);
            try
            {
                string content = this.ReadAll();
                nn<string, IScriptItem> entries = this.Parse(content);
                // As in the in-process store, a null set is treated as a removal.
                if (c == null)
                {
                    if (OrdinalKeyList.b<object, System.Collections.Hashtable>(entries, b, 629, 'ɱ'))
                    {
                        entries.K(b);
                    }
                }
                else
                {
                    entries.t(b, c);
                }
                content = this.Serialize(entries);
                this.WriteAll(content);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 678, '˒');
            }
        }

        /// <summary>
        /// Splits the text on "\0" and reads each record with npQ. The value of the first
        /// KeyValueToken is the record key, and every later KeyValueToken with a non-null value
        /// adds a property named by its u. For example, a record with pairs key=k1, A=1 yields
        /// entry "k1" with property A="1". Reading stops at the first token that is not a
        /// KeyValueToken.
        /// </summary>
        private nn<string, IScriptItem> Parse(string b)
        {
            nn<string, IScriptItem> result = new nn<string, IScriptItem>();
            try
            {
                string[] records = (string[])Ek.C(b, "\0");
                for (int index = 0; index < records.Length; index++)
                {
                    npQ reader = new npQ(records[index]);
                    object token = reader.Q();
                    // The first token of a record gives its key; records whose first token is not
                    // a KeyValueToken are skipped.
                    if (token is KeyValueToken)
                    {
                        string key = (token as KeyValueToken).t;
                        IScriptItem item = nBk.y();
                        while (true)
                        {
                            token = reader.Q();
                            if (!(token is KeyValueToken))
                            {
                                break;
                            }
                            if ((token as KeyValueToken).t != null)
                            {
                                item.xz((token as KeyValueToken).u, (token as KeyValueToken).t);
                            }
                        }
                        // Records whose key value is null are dropped.
                        if (key != null)
                        {
                            result.t(key, item);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new ua("ShareStorage", vk.L(ex));
            }
            return result;
        }

        /// <summary>
        /// Writes one record per key: a "key" pair holding the key, then each property whose value
        /// is non-null, followed by "\0". Null values are left out, so after a round trip through
        /// Parse they are simply absent.
        /// </summary>
        private string Serialize(nn<string, IScriptItem> b)
        {
            EF builder = new EF();
            a keys = (a)b.c();
            while (keys.l())
            {
                npa record = new npa();
                string key = (string)keys.A();
                record.w("key", key);
                IScriptItem item = b.e(key);
                string[] names = (string[])item.YY();
                for (int index = 0; index < names.Length; index++)
                {
                    string name = names[index];
                    string value = (string)item.YY(name);
                    if (value != null)
                    {
                        record.w(name, value);
                    }
                }
                builder.l(record.r()).l("\0");
            }
            return nXk.Y<object>(builder, 191, 'ò') as string;
        }

        /// <summary>
        /// Seeks to the start and reads in 255-byte chunks until a read returns 0, then decodes all
        /// bytes with the encoding from nHC.T. An empty file gives the decoded form of no bytes.
        /// </summary>
        private string ReadAll()
        {
            string content;
            try
            {
                // The same stream is shared by reads and writes, so every pass must reposition to
                // offset 0 before reading.
                Oa.C<System.IO.Stream>(this.file.b, 0L, System.IO.SeekOrigin.Begin, 881, 846);
                byte[] chunk = new byte[255];
                Ev buffer = new Ev();
                int count;
                while ((count = M.y<System.IO.Stream>(this.file.b, chunk, 0, 255, 'ą', 328)) != 0)
                {
                    buffer.x(chunk, 0, count);
                }
                content = (string)FFw.F<System.Text.Encoding>(nHC.T(834, 'ͦ'), buffer.f(), 853, '̈');
            }
            catch (System.IO.IOException ex)
            {
                throw new ua("ShareStorage", vk.L(ex));
            }
            return content;
        }

        /// <summary>
        /// Seeks to offset 0 and calls SY.k with length 0L. It then writes the text encoded with
        /// the encoding from nHC.T, the same source ReadAll decodes with, and an IOException
        /// becomes a "ShareStorage" ua.
        /// </summary>
        private void WriteAll(string b)
        {
            try
            {
                Oa.C<System.IO.Stream>(this.file.b, 0L, System.IO.SeekOrigin.Begin, 775, 824);
                SY.k<System.IO.Stream>(this.file.b, 0L, 255, 176);
                byte[] data = (byte[])EFY.L<System.Text.Encoding, string>(nHC.T(882, '͖'), b, 29, 127);
                PrivateKeyAlgorithmIdentifier.p<System.IO.Stream>(this.file.b, data, 0, data.Length, 838, 862);
            }
            catch (System.IO.IOException ex)
            {
                throw new ua("ShareStorage", vk.L(ex));
            }
        }
    }

    /// <summary>
    /// Typed list of ProcedureDescription entries. Each value has accessors by index, through
    /// base.P, and by name, through base.X. Field a maps to CatalogName, m to SchemaName and B to
    /// ProcedureName.
    /// </summary>
    public class nBd : npT<ProcedureDescription>
    {
        public nBd(ProcedureDescription[] b) : base(b)
        {
        }

        public ProcedureDescription v(int b)
        {
            return base.P(b) as ProcedureDescription;
        }

        public ProcedureDescription g(string b)
        {
            return base.X(b) as ProcedureDescription;
        }

        public string S(int b)
        {
            return (string)base.P(b).a();
        }

        public string E(string b)
        {
            return base.X(b).a() as string;
        }

        public string O(int b)
        {
            return (string)base.P(b).m();
        }

        public string K(string b)
        {
            return (string)base.X(b).m();
        }

        public string C(int b)
        {
            return base.P(b).B() as string;
        }

        public string m(string b)
        {
            return (string)base.X(b).B();
        }

        public string f(int b)
        {
            return base.P(b).X() as string;
        }

        public string gv(string b)
        {
            return base.X(b).X() as string;
        }

        public string gg(int b)
        {
            return (string)base.P(b).D();
        }

        public string gW(string b)
        {
            return (string)base.X(b).D();
        }

        public override string eq(int b, string c)
        {
            return (string)base.P(b).r(c);
        }

        public override string eq(string b, string c)
        {
            return (string)base.X(b).r(c);
        }

        /// <summary>
        /// Returns the y() array of entry b; c does not change the result.
        /// </summary>
        public override string[] eG(int b, string c)
        {
            return (string[])base.P(b).y();
        }

        public override string[] tq(string b)
        {
            return base.X(b).y() as string[];
        }

        /// <summary>
        /// Unknown column names fall back to the procedure name, the same as "ProcedureName".
        /// </summary>
        protected internal override string ed(ProcedureDescription b, string c)
        {
            string value;
            if (StringTools.Fb("CatalogName", c))
            {
                value = b.a() as string;
            }
            else if (StringTools.Fb("SchemaName", c))
            {
                value = b.m() as string;
            }
            else if (StringTools.Fb("ProcedureName", c))
            {
                value = b.B() as string;
            }
            else
            {
                value = b.B() as string;
            }
            return value;
        }

        /// <summary>
        /// Orders by catalog, then schema, then procedure name, each compared with base.i. For
        /// example, two entries with equal catalog and schema are ordered by their B() values. A
        /// null argument makes the pair compare equal.
        /// </summary>
        public override int eo(ProcedureDescription b, ProcedureDescription c)
        {
            int result;
            if (b == null || c == null)
            {
                result = 0;
            }
            else
            {
                int comparison = base.i(b.a(), c.a());
                if (comparison != 0)
                {
                    result = comparison;
                }
                else
                {
                    comparison = base.i(b.m(), c.m());
                    result = ((comparison != 0) ? comparison : base.i(b.B(), c.B()));
                }
            }
            return result;
        }

        /// <summary>
        /// The procedure name B() is the key that name lookups match against.
        /// </summary>
        protected internal override string tj(ProcedureDescription b)
        {
            return b.B() as string;
        }

        /// <summary>
        /// Called with a bad index; always throws a ua tagged "SqlException" that contains the
        /// index.
        /// </summary>
        protected internal override void tG(int b)
        {
            throw new ua("SqlException", ProviderMessages.f("Invalid procedure index [{0}].", new object[1]
            {
                b
            }));
        }

        protected internal override void td(string b)
        {
            throw new ua("SqlException", ProviderMessages.f("Invalid procedure name '{0}'", new object[1]
            {
                b
            }));
        }
    }

    /// <summary>
    /// Typed list of ProcedureParameterDescription entries. Field u maps to CatalogName, v to
    /// SchemaName, Q to ProcedureName and P to ColumnName, and the other accessors expose further
    /// per-parameter values by index or by name.
    /// </summary>
    public class nBS : npT<ProcedureParameterDescription>
    {
        public nBS()
            : base(new ProcedureParameterDescription[0])
        {
        }

        public nBS(ProcedureParameterDescription[] b)
            : base(b)
        {
        }

        public ProcedureParameterDescription m(int b)
        {
            return base.P(b);
        }

        public ProcedureParameterDescription g(string b)
        {
            return base.X(b);
        }

        public string T(int b)
        {
            return base.P(b).N() as string;
        }

        public string C(string b)
        {
            return (string)base.X(b).N();
        }

        public string S(int b)
        {
            return (string)base.P(b).u();
        }

        public string X(string b)
        {
            return (string)base.X(b).u();
        }

        public string N(int b)
        {
            return (string)base.P(b).v();
        }

        public string w(string b)
        {
            return (string)base.X(b).v();
        }

        public string K(int b)
        {
            return (string)base.P(b).Q();
        }

        public string O(string b)
        {
            return (string)base.X(b).Q();
        }

        public string P(int b)
        {
            return base.P(b).P() as string;
        }

        public string D(string b)
        {
            return (string)base.X(b).P();
        }

        public int r(int b)
        {
            return base.P(b).L();
        }

        public int Z(string b)
        {
            return base.X(b).L();
        }

        public string bA(int b)
        {
            return (string)base.P(b).bF();
        }

        public string bb(string b)
        {
            return base.X(b).bF() as string;
        }

        public int bm(int b)
        {
            return base.P(b).C();
        }

        public int bg(string b)
        {
            return base.X(b).C();
        }

        public string bT(int b)
        {
            return base.P(b).bm() as string;
        }

        public string bF(string b)
        {
            return (string)base.X(b).bm();
        }

        public bool bj(int b)
        {
            return base.P(b).bb();
        }

        public bool bU(string b)
        {
            return base.X(b).bb();
        }

        public int bC(int b)
        {
            return base.P(b).X();
        }

        public int be(string b)
        {
            return base.X(b).X();
        }

        public int bS(int b)
        {
            return base.P(b).m();
        }

        public int bX(string b)
        {
            return base.X(b).m();
        }

        public int bN(int b)
        {
            return base.P(b).bh();
        }

        public int bw(string b)
        {
            return base.X(b).bh();
        }

        public override string eq(int b, string c)
        {
            return base.P(b).L(c) as string;
        }

        public override string eq(string b, string c)
        {
            return base.X(b).L(c) as string;
        }

        /// <summary>
        /// Returns the bu() array of entry b; c does not change the result.
        /// </summary>
        public override string[] eG(int b, string c)
        {
            return (string[])base.P(b).bu();
        }

        public override string[] tq(string b)
        {
            return (string[])base.X(b).bu();
        }

        /// <summary>
        /// Orders parameters only by column name P(), through HY.f; a null argument makes the pair
        /// compare equal.
        /// </summary>
        public override int eo(ProcedureParameterDescription b, ProcedureParameterDescription c)
        {
            int result;
            if (b == null || c == null)
            {
                result = 0;
            }
            else
            {
                result = HY.f<string, string>(b.P(), c.P(), 216, 'â');
            }
            return result;
        }

        /// <summary>
        /// Unknown column names fall back to the procedure name Q(), the same as "ProcedureName".
        /// </summary>
        protected internal override string ed(ProcedureParameterDescription b, string c)
        {
            string value;
            if (StringTools.Fb("CatalogName", c))
            {
                value = b.u() as string;
            }
            else if (StringTools.Fb("SchemaName", c))
            {
                value = b.v() as string;
            }
            else if (StringTools.Fb("ProcedureName", c))
            {
                value = b.Q() as string;
            }
            else if (StringTools.Fb("ColumnName", c))
            {
                value = b.P() as string;
            }
            else
            {
                value = b.Q() as string;
            }
            return value;
        }

        /// <summary>
        /// Name lookups in this list match the column name P().
        /// </summary>
        protected internal override string tj(ProcedureParameterDescription b)
        {
            return b.P() as string;
        }

        /// <summary>
        /// The message names the procedure, taken from the first entry's Q() through K(0), only
        /// when y() is above zero, so K(0) is never asked of an empty list.
        /// </summary>
        protected internal override void tG(int b)
        {
            string errorCode = "SqlException";
            if (y() > 0)
            {
                string text = "Invalid parameter index [{0}] for procedure '{1}'.";
                object[] arguments = new object[2]
                {
                    b,
                    K(0)
                };
                throw new ua(errorCode, ProviderMessages.f(text, arguments));
            }
            string text2 = "Invalid parameter index [{0}].";
            object[] otherArguments = new object[1]
            {
                b
            };
            throw new ua(errorCode, ProviderMessages.f(text2, otherArguments));
        }

        /// <summary>
        /// Same split as tG: with at least one entry the message also names the procedure from
        /// entry 0.
        /// </summary>
        protected internal override void td(string b)
        {
            string errorCode = "SqlException";
            if (y() > 0)
            {
                string text = "Invalid parameter name '{0}' for procedure '{1}'";
                object[] arguments = new object[2]
                {
                    b,
                    K(0)
                };
                throw new ua(errorCode, ProviderMessages.f(text, arguments));
            }
            string text2 = "Invalid parameter name '{0}'.";
            object[] otherArguments = new object[1]
            {
                b
            };
            throw new ua(errorCode, ProviderMessages.f(text2, otherArguments));
        }

        /// <summary>
        /// Returns Marshal.GetLastWin32Error when key XOR check equals 31, and 3 otherwise.
        /// </summary>
        internal static int h(short key, char check)
        {
            if (((key ^ check) - 31) != 0)
            {
                return 3;
            }
            return System.Runtime.InteropServices.Marshal.GetLastWin32Error();
        }
    }

    internal class nBv : nLX
    {
        /// <summary>
        /// Cache for the procedure's parameter list, filled on first use by S().
        /// </summary>
        protected internal nBS d;
        protected internal nBS y;

        /// <summary>
        /// Loads parameter metadata once from the catalog, schema and procedure named by px(). A
        /// failure is rethrown as a "StoredProcedureStatement" ua and leaves d null, so the next
        /// call tries again.
        /// </summary>
        public nBS S()
        {
            if (this.d == null)
            {
                StatementTable connection = px();
                try
                {
                    string catalog = (string)connection.y();
                    string schema = (string)connection.v();
                    string procedure = (string)connection.f();
                    this.d = A.C(catalog, schema, procedure);
                }
                catch (System.Exception ex)
                {
                    throw new ua("StoredProcedureStatement", vk.L(ex));
                }
            }
            return this.d;
        }

        protected internal override IResultCursor td()
        {
            // Runs the statement as a query on the executor from A.mm(), passing the current
            // parameter list l and the option from tt().
            IObjectTreeNode executor = A.mm();
            ESa command = new ESa(R, tk());
            int option = tt();
            return (IResultCursor)((nvp)(object)executor).ExecuteQuery(command, l, option);
        }

        protected internal override void tq()
        {
            // Rejects execution when the "readonly" option is set (default false) and A.w() is
            // false.
            if (A.m("readonly", false) && !A.w())
            {
                throw ProviderMessages.T("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
            }
        }

        protected internal override void tn()
        {
            nBS procedureParameters = null;
            if (l != null)
            {
                CloneableListEnumerator<StatementParameter> items = (CloneableListEnumerator<StatementParameter>)l.g();
                try
                {
                    while (items.MoveNext())
                    {
                        StatementParameter parameter = items.i;
                        object value = parameter.S();
                        // Only parameters whose S() is a string for which aR.h reports a value
                        // above zero are considered.
                        if (!(value is string) || aR.h<string>((string)value, 'ŷ', 'Ē') <= 0)
                        {
                            continue;
                        }
                        string name = (string)value;
                        if (Fwa.K<string, string>(name, "@", 'i', 42))
                        {
                            name = (string)Ek.n(name, 1);
                        }
                        int index = -1;
                        char first;
                        // Parameter metadata is fetched lazily, only when the first digit-led name
                        // appears, so statements with named parameters never query the catalog.
                        if (aR.h<string>(name, '˔', 'ʱ') > 0 && (first = RBg.m<string>(name, 0, 'ď', 'ă')) >= '1' && first <= '9')
                        {
                            try
                            {
                                index = int.Parse(name);
                                if (procedureParameters == null)
                                {
                                    procedureParameters = this.S();
                                }
                                // An index above the number of procedure parameters leaves the
                                // parameter unchanged.
                                if (index - 1 < procedureParameters.y())
                                {
                                    parameter.r(procedureParameters.P(index - 1));
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }
            }
            // Hands the final list to nLj.D with the date format option, which defaults to
            // "yyyy-MM-dd'T'HH:mm:ss.fffzzz".
            nLj.D(R, l, ProcessOptions.A.L(OptionKey.Rx, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
        }

        /// <summary>
        /// Uses R.Q().nk() when R.FN() is non-null, and otherwise builds a StatementTable from
        /// R.C(). The result is cast, so a non-StatementTable throws here.
        /// </summary>
        protected internal virtual StatementTable px()
        {
            ISqlVisitable connection;
            if (R.FN() != null)
            {
                connection = R.Q().nk();
            }
            else
            {
                connection = new StatementTable(R.C());
            }
            return (StatementTable)connection;
        }
    }

    internal sealed class nBL : nBv
    {
        protected internal override StatementTable px()
        {
            // Uses an 'as' cast, so this override returns null instead of throwing when nk() is
            // not a StatementTable.
            ICopyable val = R.FY().nk();
            return val as StatementTable;
        }

        /// <summary>
        /// Rebuilds l from the parameters declared by R.FY().nt(), then runs the base positional
        /// mapping on that new list. l must be replaced before base.tn() runs, or the base would
        /// work on the caller's list.
        /// </summary>
        protected internal override void tn()
        {
            this.E();
            StatementParameterList boundParameters = new StatementParameterList();
            CloneableListEnumerator<ERj> items = (CloneableListEnumerator<ERj>)R.FY().nt().g();
            try
            {
                while (items.MoveNext())
                {
                    ERj parameter = items.i;
                    string name = (string)parameter.f();
                    if (Fwa.K<string, string>(name, "@", 'À', 131))
                    {
                        name = (string)Ek.n(name, 1);
                    }
                    object value;
                    // When nG() is true the value comes from the caller's parameter named by the
                    // EFg view's f(). When that parameter is missing, a "CommandException" is
                    // thrown naming the parameter.
                    if (parameter.nG())
                    {
                        string sourceName = (string)((EFg)(object)parameter).f();
                        StatementParameter source = (StatementParameter)nLj.C(l, sourceName);
                        if (source == null)
                        {
                            throw ProviderMessages.T("CommandException", "Unable to bind the parameter: {0}.", new object[1] { name });
                        }
                        value = source.N();
                    }
                    else
                    {
                        // Otherwise the declared default literal's v() is used, or null when there
                        // is no default.
                        object defaultValue = parameter.nq() == null ? null : parameter.nq().nn();
                        value = defaultValue == null ? null : ((SqlLiteral)defaultValue).v();
                    }
                    StatementParameter boundParameter = new StatementParameter(name, value);
                    // Each bound parameter gets option Fb, defaulting to an empty string array.
                    boundParameter.f(ProcessOptions.A.i(OptionKey.Fb, new string[0]));
                    boundParameters.Add(boundParameter);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((System.IDisposable)items).Dispose();
                }
            }
            l = boundParameters;
            base.tn();
        }
    }

    /// <summary>
    /// Typed list of items read through YY. y/P return "NAME" and a/L return "VALUE", by index or
    /// by name, while ordering and name lookups use "ColumnName".
    /// </summary>
    internal class nBH : npT<IScriptItem>
    {
        public nBH(IScriptItem[] b) : base(b)
        {
        }

        public string y(int b)
        {
            return (string)base.P(b).YY("NAME");
        }

        public string P(string b)
        {
            return base.X(b).YY("NAME") as string;
        }

        public string a(int b)
        {
            return base.P(b).YY("VALUE") as string;
        }

        public string L(string b)
        {
            return base.X(b).YY("VALUE") as string;
        }

        /// <summary>
        /// Compares the "ColumnName" values with HY.f. A ua raised while reading them is swallowed
        /// and leaves the result at 0, the same as when either item is null.
        /// </summary>
        public override int eo(IScriptItem b, IScriptItem c)
        {
            int result;
            if (b != null && c != null)
            {
                string[] columns = new string[1] { "ColumnName" };
                result = 0;
                try
                {
                    for (int index = 0; index < columns.Length; index++)
                    {
                        string left = b.YY(columns[index]) as string;
                        string right = c.YY(columns[index]) as string;
                        result = HY.f<string, string>(left, right, 745, '˓');
                        if (result != 0)
                        {
                            break;
                        }
                    }
                }
                catch (ua)
                {
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Items that throw a ua for "ColumnName" get the empty name "".
        /// </summary>
        protected internal override string tj(IScriptItem b)
        {
            string name;
            try
            {
                name = (string)b.YY("ColumnName");
            }
            catch (ua)
            {
                name = "";
            }
            return name;
        }

        /// <summary>
        /// Flushes writer only when check XOR key equals 127.
        /// </summary>
        internal static void R<T0>(T0 writer, int key, char check) where T0 : System.IO.TextWriter
        {
            if (((check ^ key) - 127) == 0)
            {
                writer.Flush();
            }
        }
    }

    internal class nBp
    {
        public static nja P(object b, bool c)
        {
            return w(b, c, -1);
        }

        /// <summary>
        /// Returns null when b is null or not a Stream. Otherwise c picks the type: false gives njQ
        /// and true gives nYH.
        /// </summary>
        public static nja w(object b, bool c, int e)
        {
            nja result;
            if (b == null)
            {
                result = null;
            }
            else if (b is Stream)
            {
                if (!c)
                {
                    result = new njQ((Stream)b);
                }
                else
                {
                    result = new nYH((Stream)b);
                }
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// c picks the type for a string source: false gives njQ(b) and true gives nYH(b).
        /// </summary>
        public static nja u(string b, bool c)
        {
            nja result;
            if (!c)
            {
                result = new njQ(b);
            }
            else
            {
                result = new nYH(b);
            }
            return result;
        }

        /// <summary>
        /// d is passed only to the njQ constructor; with c true the result is nYH(b), the same as
        /// u(b, true).
        /// </summary>
        public static nja Q(string b, bool c, int d)
        {
            nja result;
            if (!c)
            {
                result = new njQ(b, d);
            }
            else
            {
                result = new nYH(b);
            }
            return result;
        }
    }
}
