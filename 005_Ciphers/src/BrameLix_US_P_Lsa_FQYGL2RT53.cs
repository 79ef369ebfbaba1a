/*
 * Builds and parses XML namespace declarations, sets a cipher's IV, traces rows in debug mode, and
 * holds certificate and request settings. XmlNamespaceDeclaration turns a prefix and URI into an
 * xmlns:prefix="uri" string and can also split such a string back into its parts. Each of its
 * entry points clears all three fields first, so rejected input leaves them null. DebugTraceWriter
 * passes a context's current row, pending row and current item to RunTopFunction, but only when
 * the output mode is "debug". RequestSettings carries a request's options, scripts and parameters,
 * and Duplicate builds a separate instance from an existing one. The remaining static methods each
 * wrap one library call or property access, casting their generic arguments into place.
 */
using System;
using AnnotationSource = Asn1Codec.FeedElement;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
    /// <summary>
    /// Holds one namespace declaration. After BuildDeclaration or Parse returns, Prefix, Uri and
    /// Declaration are either all set or all null, because every failing path ends in Clear.
    /// </summary>
    internal sealed class XmlNamespaceDeclaration
    {
        internal string Prefix = null;
        internal string Declaration = null;
        internal string Uri = null;
        
        public XmlNamespaceDeclaration()
        {
        }

        /// <summary>
        /// Parses at construction. Null text, or text that does not start with "xmlns:", leaves all
        /// three fields null.
        /// </summary>
        public XmlNamespaceDeclaration(string text)
        {
            this.Parse(text);
        }
        
        /// <summary>
        /// Stores the prefix and URI as given and returns the composed declaration. It returns
        /// null, with the fields cleared, when either argument is rejected. Unlike Parse, it does
        /// not lowercase the prefix or limit its characters.
        /// </summary>
        public string BuildDeclaration(string prefix, string uri) {
            this.Clear();
            
            // A null argument, or one that AreStringsEqual matches against "", is rejected before
            // any field is set. That leaves the fields in the state Clear gave them.
            if (prefix == null || uri == null || ObjectStack.AreStringsEqual<string, string>(prefix, "", 713, 695) || ObjectStack.AreStringsEqual<string, string>(uri, "", 85, 43))
            {
                return null;
            }
            
            this.Prefix = prefix;
            
            Uri = uri;
            
            // The five pieces are joined in order, so prefix "a" and uri "u" give xmlns:a="u".
            this.Declaration = CommandBase.JoinParts(new string[]{
                "xmlns:",
                prefix,
                "=\"",
                uri,
                "\""
            }, 38, '\u0017');
            return Declaration;
        }
        
        /// <summary>
        /// Resets all three fields together. Both public entry points call it first, so no value
        /// from an earlier call can survive a later failure.
        /// </summary>
        private void Clear()
        {
            this.Prefix = null;
            
            Uri = null;
            
            Declaration = null;
        }
        
        /// <summary>
        /// Reads a declaration of the form xmlns:prefix="uri" one character at a time, collecting
        /// the prefix until the first '=' and the URI after it. Input that does not match leaves
        /// every field null.
        /// </summary>
        public void Parse(string text)
        {
            this.Clear();
            if (text == null || ObjectStack.AreStringsEqual<string, string>(text, "", 653, 755))
            {
                return;
            }
            
            int length;
            
            // The loop bound comes from this length, not from text.Length. That lets the quote
            // handling below shrink it.
            length = AtomFeedWriter3.GetStringLength<string>(text, 'ɑ', 557);
            
            // The length must exceed 6, so at least one character has to follow "xmlns:". Text of
            // exactly "xmlns:" is ignored.
            if (length > 6 && ObjectStack.AreStringsEqual<string, string>(ByteConverter.Substring(text, 0, 6), "xmlns:", 64, 62))
            {
                System.Boolean inPrefix;
                
                inPrefix = true;
                
                // Scanning starts at index 6, just past "xmlns:". inPrefix switches to false at
                // the first '=' and never switches back.
                for (System.Int32 i = 6; i < length; i++)
                {
                    System.Char ch;
                    
                    ch = KeyParser.GetCharAt<string>(text, i, 632, 'ɾ');
                    
                    if (ch == '=')
                    {
                        // When '=' is followed by a quote, the loop skips that opening quote. It
                        // also lowers the bound by one, so the last character of the text, which
                        // is expected to be the closing quote, is never read into Uri.
                        if (i + 1 < text.Length && KeyParser.GetCharAt<string>(text, i + 1, 105, 'o') == '"')
                        {
                            i++;
                            
                            length--;
                        }
                        
                        // Every '=' is consumed here and never appended. Once the first one is
                        // seen, every later character goes to Uri.
                        inPrefix = false;
                    }
                    else
                    {
                        if (inPrefix)
                        {
                            // Prefix starts as null and only becomes a string once a prefix
                            // character is seen. So "xmlns:=..." leaves it null, and the whole
                            // parse is cleared below.
                            if (this.Prefix == null)
                            {
                                this.Prefix = "";
                            }
                            
                            // Uppercase ASCII letters are lowercased by adding 32. For example,
                            // 'Q' (81) becomes 'q' (113), so the prefix "Ab" is stored as "ab".
                            if (ch >= 'A' && ch <= 'Z')
                            {
                                this.Prefix = Sha256Hash.ConcatPair<System.Object, System.Object>(this.Prefix, (System.Object)(System.Char)(ch + 32), 'Ϙ', 'ί');
                            }
                            else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                            {
                                this.Prefix = Sha256Hash.ConcatPair<System.Object, System.Object>(this.Prefix, (System.Object)ch, 'ţ', 'Ĕ');
                            }
                            else
                            {
                                // Any character that is not an ASCII letter or digit ends the scan
                                // while still in the prefix. For "xmlns:a-b=\"u\"" the scan stops
                                // at '-', Uri stays null, and the parse is cleared.
                                break;
                            }
                        }
                        else
                        {
                            if (Uri == null)
                            {
                                Uri = "";
                            }
                            
                            // URI characters are appended without any filtering or case change.
                            Uri = Sha256Hash.ConcatPair<System.Object, System.Object>(Uri, (System.Object)ch, '̶', '́');
                        }
                    }
                }
                
                // A missing prefix or a missing URI both discard the partial result. This covers
                // text with no '=' and a prefix cut short by a bad character.
                if (this.Prefix == null || Uri == null)
                {
                    this.Clear();
                }
                else
                {
                    // Rebuilt from the lowercased prefix, not copied from the input. Tracing
                    // "xmlns:Ab=\"u\"" (length 12): 'A' and 'b' give "ab", the quote at index 9 is
                    // skipped and the bound drops to 11, and 'u' at index 10 becomes Uri. The
                    // result is xmlns:ab="u".
                    this.Declaration = "xmlns:" + this.Prefix + "=\"" + Uri + "\"";
                }
            }
        }

        /// <summary>
        /// Returns the first index at or after startIndex of any character in anyOf, or -1 if there
        /// is none. text must be a string for the cast to succeed.
        /// </summary>
        internal static int FindAnyOf<T0>(T0 text, System.Char[] anyOf, int startIndex, System.Char keyA, System.Int16 keyB) where T0 : class
        {
            return ((System.String)(System.Object)text).IndexOfAny(anyOf, startIndex);
        }
    }
    /// <summary>
    /// Suffix starts as an empty string rather than null.
    /// </summary>
    internal sealed class CipherInitializer
    {
        internal string Suffix = "";

        public CipherInitializer()
        {
        }

        /// <summary>
        /// Assigns the IV through the SymmetricAlgorithm setter. That setter rejects a null array,
        /// and an array whose length differs from the algorithm's block size in bytes.
        /// </summary>
        internal static void SetInitVector<T0>(T0 algorithm, System.Byte[] iv, System.Int32 keyA, System.Int32 keyB) where T0 : System.Security.Cryptography.SymmetricAlgorithm
        {
            algorithm.IV = iv;
        }
    }
    
    /// <summary>
    /// Traces the context's rows for debugging. It does nothing unless the output mode is the
    /// string "debug".
    /// </summary>
    internal sealed class DebugTraceWriter : ContextListener
    {
        public void WriteDebugInfo(FeedContext context)
        {
            // Mode is checked with "is string" before the cast, so a non-string mode skips tracing
            // instead of throwing.
            if (context.OutputOptions.Mode is string && ObjectStack.AreStringsEqual<System.String, System.String>((System.String)context.OutputOptions.Mode, "debug", 515, 637))
            {
                AnnotationSource row, pending, item;
                
                // The three rows are fetched before the try block, so an exception from these
                // getters is not caught below. A value that is not a FeedElement becomes null and
                // is still passed to RunTopFunction.
                row = context.GetCurrentRow() as AnnotationSource;
                
                pending = context.GetPendingRow() as AnnotationSource;
                
                item = context.GetCurrentItem() as AnnotationSource;
                // The three calls run in order, and an MIRORELException from any of them ends the rest
                // silently, so a failing current row also skips the pending row and the item.
                try
                {
                    context.RunTopFunction(row);
                    
                    context.RunTopFunction(pending);
                    
                    context.RunTopFunction(item);
                }
                catch (MelmeTro.MIRORELException)
                {
                }
            }
        }
    }
    
    /// <summary>
    /// Plain holder for a certificate's identity, validity window, key details and the store it
    /// came from.
    /// </summary>
    internal sealed class CertificateRecord
    {
        public string Subject;
        public string Issuer;
        public long NotBeforeTicks;
        public long NotAfterTicks;
        public string Thumbprint;
        public string SerialNumber;
        public string PublicKey;
        public string Algorithm;
        public string FriendlyName;
        public string StoreName;
        public string Location;

        public CertificateRecord()
        {
        }

        /// <summary>
        /// Asks the certificate library for the public key algorithm of the certificate handle. It
        /// returns null when the result is not a string.
        /// </summary>
        internal static string GetKeyAlgorithm(global::System.IntPtr certificate, System.Char keyA, System.Int16 keyB)
        {
            System.Object algorithm;
            
            algorithm = nsoftware.Sys.Internal.Public.CertLib.GetPublicKeyAlgorithm(certificate);
            
            return algorithm as string;
        }

        /// <summary>
        /// Formats two values into format as {0} and {1}. format has to be a string, and a
        /// placeholder beyond {1} makes string.Format throw FormatException.
        /// </summary>
        internal static string FormatText<T0, T1, T2>(T2 format, T1 first, T0 second, System.Int32 keyA, System.Int32 keyB) where T2 : class
        {
            return string.Format((string)(System.Object)format, (System.Object)first, (System.Object)second);
        }
    }
    internal sealed partial class RequestSettings
    {
        /// <summary>
        /// Connection and HTTP options for a request. Duplicate copies each of them into a new
        /// instance.
        /// </summary>
        public string Host;
        public ResolverBase Proxy;
        public string UserName;
        public string Domain;
        public string Store;
        public System.Byte[] Payload;
        public System.Boolean UseSsl;
        public System.Boolean AllowRedirects;
        public string Path;
        public string ServerName;
        public System.Boolean KeepAlive;
        public string Method;
        public System.Boolean Verbose;
        public System.Boolean Compressed;
        /// <summary>@jsonp: the name of the callback the JSON is wrapped in.</summary>
        public string Callback;
        public string Accept;
        public string Cookie;
        public string Charset;
        public string ContentType;
        public string Origin;
        public string Realm;
        public string Scope;
        public string Version;
        public string Boundary;
        public string Filename;
        public string Tag;
        public string Query;
        public string Fragment;
        public System.Boolean Secure;
        /// <summary>
        /// Scalar fields and references such as Proxy are shared with the source. Payload goes
        /// through CopyBytes, and NodeStack, Parameters and SharedItems are filled into the new
        /// instance's own collections.
        /// </summary>
        public static RequestSettings Duplicate(RequestSettings source)
        {
            // The copy is held as object and cast at every assignment. A null source throws on the
            // first field read, before anything is returned.
            System.Object copy = new RequestSettings();
            
            (copy as RequestSettings).Host = source.Host;
            
            (copy as RequestSettings).Closed = source.Closed;
            
            (copy as RequestSettings).Proxy = source.Proxy;
            
            (copy as RequestSettings).UserName = source.UserName;
            
            (copy as RequestSettings).Domain = source.Domain;
            
            (copy as RequestSettings).Store = source.Store;
            
            (copy as RequestSettings).Mode = source.Mode;
            (copy as RequestSettings).OutputFormat = source.OutputFormat;
            (copy as RequestSettings).GenerateItemIds = source.GenerateItemIds;
            (copy as RequestSettings).ProjectItems = source.ProjectItems;
            (copy as RequestSettings).TableFormat = source.TableFormat;
            (copy as RequestSettings).ColumnWidth = source.ColumnWidth;
            (copy as RequestSettings).UsePrefixedUpdates = source.UsePrefixedUpdates;
            (copy as RequestSettings).FeedName = source.FeedName;
            (copy as RequestSettings).BaseUri = source.BaseUri;
            (copy as RequestSettings).QueryString = source.QueryString;
            (copy as RequestSettings).SerialNumber = source.SerialNumber;
            (copy as RequestSettings).Source = source.Source;
            (copy as RequestSettings).AppRoot = source.AppRoot;
            (copy as RequestSettings).AppBin = source.AppBin;
            (copy as RequestSettings).ApplicationPath = source.ApplicationPath;
            (copy as RequestSettings).SslConfigPath = source.SslConfigPath;
            (copy as RequestSettings).AutoDetect = source.AutoDetect;
            
            (copy as RequestSettings).Payload = Asn1Codec.PemEncodingHelper.CloneBytes(source.Payload);
            
            (copy as RequestSettings).UseSsl = source.UseSsl;
            
            (copy as RequestSettings).AllowRedirects = source.AllowRedirects;
            
            (copy as RequestSettings).Path = source.Path;
            
            (copy as RequestSettings).ServerName = source.ServerName;
            
            (copy as RequestSettings).KeepAlive = source.KeepAlive;
            
            (copy as RequestSettings).Method = source.Method;
            
            (copy as RequestSettings).Verbose = source.Verbose;
            
            (copy as RequestSettings).Compressed = source.Compressed;
            
            (copy as RequestSettings).Enabled = source.Enabled;
            
            (copy as RequestSettings).Callback = source.Callback;
            
            (copy as RequestSettings).Accept = source.Accept;
            
            (copy as RequestSettings).Cookie = source.Cookie;
            
            (copy as RequestSettings).Charset = source.Charset;
            
            (copy as RequestSettings).ContentType = source.ContentType;
            
            (copy as RequestSettings).Origin = source.Origin;
            
            (copy as RequestSettings).Realm = source.Realm;
            
            (copy as RequestSettings).Scope = source.Scope;
            
            (copy as RequestSettings).Version = source.Version;
            
            (copy as RequestSettings).Boundary = source.Boundary;
            
            (copy as RequestSettings).Filename = source.Filename;
            
            (copy as RequestSettings).Tag = source.Tag;
            
            (copy as RequestSettings).Query = source.Query;
            
            (copy as RequestSettings).Fragment = source.Fragment;
            
            (copy as RequestSettings).Secure = source.Secure;
            
            // The scripts are added one by one in index order, so the copy keeps the source's order.
            for (System.Int32 index = 0; index < source.NodeStack.M(); index++)
            {
                ((RequestSettings)copy).NodeStack.E(source.NodeStack.g(index));
            }
            
            // Parameters is walked by key through its enumerator. Each key is added to the copy
            // with the value the source holds for it.
            System.Object entries;
            
            entries = source.Parameters.F();
            
            while (((ListEnumerator)entries).HasNext())
            {
                System.Object key;
                
                key = (entries as ListEnumerator).Next();
                
                ((RequestSettings)copy).Parameters.K(key, source.Parameters.x(key));
            }

            ((RequestSettings)copy).SharedItems.AddAllSorted((System.Collections.ICollection)source.SharedItems);
            
            // Closed and Enabled are copied like the other flags, so a closed source yields a
            // closed copy.
            return (RequestSettings)copy;
        }

    /// <summary>
    /// Starts false, and Duplicate carries its current value over to the copy.
    /// </summary>
    public System.Boolean Closed = false;
    /// <summary>The scripts being run, the innermost on top; its depth bounds script recursion.</summary>
    public OperandStack NodeStack = new OperandStack();
    /// <summary>The infos of the operations run, by name.</summary>
    public ArgumentTable Parameters = new ArgumentTable();
    /// <summary>The names of the items a script adds, which a cloned context takes over.</summary>
    public ObjectList SharedItems = new ObjectList();
    /// <summary>"info" when the request asks for an operation's info instead of running it; "debug" traces each step.</summary>
    public string Mode;
    /// <summary>The output format: html, json, jsonp, rss, atom, csv, console, infocon, ...</summary>
    public string OutputFormat;
    /// <summary>Writers give each item an id of their own.</summary>
    public System.Boolean GenerateItemIds = false;
    /// <summary>Each item is projected into a new item before the handler receives it.</summary>
    public System.Boolean ProjectItems = false;
    /// <summary>@ctable: the console writes a table; @csize: the width of its columns.</summary>
    public System.Boolean TableFormat = false;
    public string ColumnWidth;
    /// <summary>
    /// Starts false, and Duplicate copies it along with the other output options.
    /// </summary>
    public System.Boolean UsePrefixedUpdates = false;
    /// <summary>The feed the request runs, its base URI and query string.</summary>
    public string FeedName;
    public string BaseUri;
    public string QueryString;
    public string SerialNumber;
    /// <summary>The name the session's log entries are written under.</summary>
    public string Source;
    public string AppRoot;
    public string AppBin;
    public string ApplicationPath;
    public string SslConfigPath;
    /// <summary>Whether the proxy settings are detected (proxy_auto).</summary>
    public string AutoDetect;
    /// <summary>
    /// Enabled is the one flag here that starts true. The other booleans initialized in this group
    /// start false.
    /// </summary>
    public System.Boolean Enabled = true;

    public RequestSettings()
    {
    }

        /// <summary>
        /// Searches the given store handle with criteria, which must be a string, together with
        /// data and flag, through the certificate library. The resulting handle is returned as is.
        /// </summary>
        internal static nint FindCertificate<T0>(nint store, T0 criteria, System.Byte[] data, bool flag, System.Int16 keyA, System.Int16 keyB) where T0 : class
        {
            return nsoftware.Sys.Internal.Public.CertLib.FindCert(store, (string)(object)criteria, data, flag);
        }

        /// <summary>
        /// Asks the library for the system message text of errorCode. It returns null when the
        /// result is not a string.
        /// </summary>
        internal static System.String GetErrorMessage(int errorCode, System.Int16 keyA, System.Int16 keyB)
        {
            System.Object message;
            
            message = nsoftware.Sys.Internal.Public.NSSystem.FormatMessage(errorCode);
            
            return message as System.String;
        }

        /// <summary>
        /// Enumerates the keys of a NameObjectCollectionBase, which is what that type's enumerator
        /// yields.
        /// </summary>
        internal static System.Collections.IEnumerator EnumerateItems<T0>(T0 collection, System.Int16 keyA, System.Char keyB) where T0 : System.Collections.Specialized.NameObjectCollectionBase
        {
            return collection.GetEnumerator();
        }

        /// <summary>
        /// Returns the control's ClientID, the id ASP.NET renders for it in the page.
        /// </summary>
        internal static string GetClientId<T0>(T0 control, System.Int16 keyA, System.Int16 keyB) where T0 : System.Web.UI.Control
        {
            return control.ClientID;
        }
        
        /// <summary>
        /// Pairs a label with an ADO.NET ConnectionState. Both stay at their defaults until
        /// assigned, because the constructor sets nothing.
        /// </summary>
        internal sealed class ConnectionContext
        {
            internal string Label;
            internal System.Data.ConnectionState State;
            internal ConnectionContext()
            {
            }
        }
    }
}
