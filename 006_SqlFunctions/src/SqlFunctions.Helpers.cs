/*
 * Helpers for a SQL function library: message translation and error construction, a reader/writer
 * lock that works either in one process or across processes through named kernel objects,
 * expansion of special-folder placeholders at the start of paths, wildcard matching, and a URI
 * accessor. Localizer builds NamedException instances whose text is first translated for the
 * current culture and then formatted with the caller's arguments. HybridRwLock picks its backing
 * lock once, in its constructor, and NamedRwLock supplies the cross-process variant.
 * FolderPathExpander fills its static table of SpecialFolderMapping entries lazily on first use.
 */
namespace SqlFunctions
{
    using System;
    using System.Threading;

    internal class Localizer
    {

        /// <summary>
        /// Culture that needs no translation; Translate skips the translator while currentCulture
        /// equals this value.
        /// </summary>
        public static string DefaultCulture = "en";

        public static string JapaneseCulture = "jp";
        public static void SetCulture(string culture)
        {
            lock (currentCulture)
            {
                currentCulture = culture;
            }
        }

        private static string FormatMessage(string format, object[] args)
        {
            string result = "";
            // A format that Utilities.IsNullOrEmpty rejects produces an empty string instead of
            // being passed to string.Format.
            if (!Utilities.IsNullOrEmpty(format))
            {
                result = string.Format(format, args);
            }
            return result;
        }

        /// <summary>
        /// Shared by all callers. It starts at DefaultCulture, so messages stay untranslated until
        /// SetCulture selects another culture.
        /// </summary>
        private static string currentCulture = DefaultCulture;

        /// <summary>
        /// Translation runs before formatting, so a translated text must keep the same placeholders
        /// as the original. args must not be null, because its Length is read.
        /// </summary>
        public static string Translate(ITranslator translator, string message, object[] args)
        {
            string s = message;
            // The translator is consulted only when one is given and the culture is not the
            // default "en"; otherwise the message text is used unchanged.
            if (translator != null && !currentCulture.Equals(DefaultCulture))
            {
                s = translator.v(currentCulture, s);
            }
            // With no arguments the text is returned unformatted, so literal braces in an
            // argument-free message never reach string.Format.
            if (args.Length > 0)
            {
                s = FormatMessage(s, args);
            }
            return s;
        }

        /// <summary>
        /// Same as CreateErrorWithException with no inner exception, so no full message is
        /// attached.
        /// </summary>
        public static NamedException CreateError(ITranslator translator, string name, string message, object[] args)
        {
            NamedException result = CreateErrorWithException(translator, name, message, null, args);
            return result;
        }

        public static NamedException CreateErrorWithException(ITranslator translator, string name, string message, Exception inner, object[] args)
        {
            string text = Translate(translator, message, args);
            NamedException error = new NamedException(name, text, inner);
            // Only errors that wrap an inner exception get a full message, built from that
            // exception's stack trace.
            if (inner != null)
            {
                error.SetFullMessage(Utilities.GetStackTrace(inner));
            }
            return error;
        }
    }
}
namespace SqlFunctions
{
    using System;
    using System.Threading;

    /// <summary>
    /// NamedException with an empty name, built either from plain text or from another exception's
    /// message, which is kept as the inner exception.
    /// </summary>
    internal class LocalizedFailure : NamedException
    {

        public LocalizedFailure(string message) : base("", message)
        {
        }

        public LocalizedFailure(Exception inner) : base("", inner.Message, inner)
        {
        }
    }
}
namespace SqlFunctions
{
    using System;
    using System.Threading;

    /// <summary>
    /// Mode is fixed at construction: mode 1 delegates to a NamedRwLock shared by name across
    /// processes, and any other value uses an in-process, recursion-enabled ReaderWriterLockSlim.
    /// Each Exit call must pair with an Enter made through the same instance.
    /// </summary>
    internal class HybridRwLock
    {
        private int mode;

        private NamedRwLock namedLock;

        private ReaderWriterLockSlim localLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Mode 0 and no name, so the lock is the in-process ReaderWriterLockSlim.
        /// </summary>
        public HybridRwLock() : this(0, null)
        {
        }

        public HybridRwLock(int lockMode, string lockName)
        {
            mode = lockMode;
            if (mode == 1)
            {
                namedLock = new NamedRwLock(lockName);
            }
            else
            {
                localLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            }
        }

        /// <summary>
        /// Waits up to 1000 ms in named mode. In local mode the wait has no limit.
        /// </summary>
        public void EnterReadDefault()
        {
            EnterRead(1000);
        }

        /// <summary>
        /// The timeout in milliseconds is passed only to the named lock; EnterReadLock on the local
        /// lock waits without a limit.
        /// </summary>
        public void EnterRead(int timeout)
        {
            if (mode == 1)
            {
                namedLock.EnterRead(timeout);
            }
            else
            {
                localLock.EnterReadLock();
            }
        }

        public void ExitRead()
        {
            if (mode == 1)
            {
                namedLock.ExitRead();
            }
            else
            {
                localLock.ExitReadLock();
            }
        }

        public void EnterWriteDefault()
        {
            EnterWrite(1000);
        }

        /// <summary>
        /// As with EnterRead, the timeout applies only in named mode. A named-mode timeout surfaces
        /// as the ApplicationException thrown by WaitOrThrow.
        /// </summary>
        public void EnterWrite(int timeout)
        {
            if (mode == 1)
            {
                namedLock.EnterWrite(timeout);
            }
            else
            {
                localLock.EnterWriteLock();
            }
        }

        public void ExitWrite()
        {
            if (mode == 1)
            {
                namedLock.ExitWrite();
            }
            else
            {
                localLock.ExitWriteLock();
            }
        }
    }
}
namespace SqlFunctions
{
    using System;
    using System.Threading;

    /// <summary>
    /// Cross-process reader/writer lock built from four named kernel objects whose names are
    /// derived from one base name, so every process using that name shares them. Readers hold a
    /// semaphore slot, and a manual-reset event is signalled while no slots are held. Writers hold
    /// the writer mutex for the whole write. Because a Mutex belongs to the thread that acquired
    /// it, ExitWrite must run on the thread that called EnterWrite.
    /// </summary>
    internal sealed class NamedRwLock
    {
        private Mutex writerLock;

        private Mutex readerCounterLock;

        private Semaphore readerCounter;

        private EventWaitHandle readersReleased;

        /// <summary>
        /// False when any handle failed to open; every public method then returns at once without
        /// waiting.
        /// </summary>
        private bool available;

        /// <summary>
        /// The semaphore starts full at this count, so a free slot count of MaxReaders means no
        /// reader is inside.
        /// </summary>
        private static int MaxReaders = int.MaxValue;

        public NamedRwLock(string name)
        {
            try
            {
                writerLock = new Mutex(false, name + ".writerlock");
                readersReleased = new EventWaitHandle(true, EventResetMode.ManualReset, name + ".waitreaders");
                readerCounterLock = new Mutex(false, name + ".readercounterlock");
                readerCounter = new Semaphore(MaxReaders, MaxReaders, name + ".readercounter");
                available = true;
            }
            catch
            {
                writerLock = default(Mutex);
                readersReleased = default(EventWaitHandle);
                readerCounterLock = default(Mutex);
                readerCounter = default(Semaphore);
                available = false;
            }
        }

        /// <summary>
        /// The writer mutex is taken only briefly, so a writer that holds it keeps new readers out
        /// while the existing readers drain. The nested try/finally blocks release both mutexes
        /// even when a wait throws.
        /// </summary>
        public void EnterRead(int timeout)
        {
            if (available)
            {
                WaitOrThrow(writerLock, timeout);
                try
                {
                    // -1 waits without a limit, because this mutex is held only for a few steps by
                    // other readers or exiting readers.
                    WaitOrThrow(readerCounterLock, -1);
                    try
                    {
                        WaitOrThrow(readerCounter, timeout);
                        // At least one reader is now inside, so writers waiting on the event must
                        // block.
                        readersReleased.Reset();
                    }
                    finally
                    {
                        readerCounterLock.ReleaseMutex();
                    }
                }
                finally
                {
                    writerLock.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// The semaphore's Release returns the count from before the release. With one reader the
        /// count drops from MaxReaders to MaxReaders - 1 on entry, and on exit Release returns
        /// MaxReaders - 1, so the last reader sets the event. Taking readerCounterLock keeps this
        /// check atomic with EnterRead's decrement and Reset.
        /// </summary>
        public void ExitRead()
        {
            if (available)
            {
                WaitOrThrow(readerCounterLock, -1);
                try
                {
                    int num = readerCounter.Release();
                    if (num == MaxReaders - 1)
                    {
                        readersReleased.Set();
                    }
                }
                finally
                {
                    readerCounterLock.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// On success the writer mutex stays held until ExitWrite. The event wait then blocks until
        /// every reader has left.
        /// </summary>
        public void EnterWrite(int timeout)
        {
            if (available)
            {
                WaitOrThrow(writerLock, timeout);
                try
                {
                    WaitOrThrow(readersReleased, timeout);
                }
                catch
                {
                    writerLock.ReleaseMutex();
                    throw;
                }
            }
        }

        public void ExitWrite()
        {
            if (available)
            {
                writerLock.ReleaseMutex();
            }
        }

        /// <summary>
        /// A timeout of -1 waits indefinitely. Any other expiry is turned into an
        /// ApplicationException instead of a false return.
        /// </summary>
        private static void WaitOrThrow(WaitHandle handle, int timeout)
        {
            if (!handle.WaitOne(timeout))
            {
                throw new ApplicationException("This operation returned because the timeout period expired.");
            }
        }
    }
}
namespace SqlFunctions
{
    using System;

    /// <summary>
    /// Exception with an empty name that carries details of a field condition: field name, value,
    /// operator, and start and end positions. The defaults are empty strings, the operator "EQUALS"
    /// and -1 for both positions, so a position of -1 means it was never set.
    /// </summary>
    internal class FieldCondition : NamedException
    {

        private string fieldName = "";

        private string fieldValue = "";

        private string operatorName = "EQUALS";

        private string extra = "";

        private int startIndex = -1;

        private int endIndex = -1;

        public FieldCondition(string message) : base("", message)
        {
        }

        public void SetStartIndex(int value)
        {
            startIndex = value;
        }

        public void SetEndIndex(int value)
        {
            endIndex = value;
        }

        public void SetFieldName(string value)
        {
            fieldName = value;
        }

        public void SetFieldValue(string value)
        {
            fieldValue = value;
        }

        public void SetOperator(string value)
        {
            operatorName = value;
        }
    }
}
namespace SqlFunctions
{
    using System;
    using System.Threading;

    /// <summary>
    /// Replaces a leading %APPDATA% or %PROGRAMFILES% placeholder with the real folder path. Any
    /// other path, or a placeholder that cannot be resolved, comes back unchanged.
    /// </summary>
    internal class FolderPathExpander
    {

        private static ExpressionList<SpecialFolderMapping> mappings;

        private static object SyncRoot = new object();

        public static string ExpandPath(string path)
        {
            string upperPath;
            if (!Utilities.IsNullOrEmpty(path))
            {
                // The lock guards only the one-time filling of the static list; afterwards the
                // list is read without locking.
                Monitor.Enter(SyncRoot);
                try
                {
                    if (mappings == null)
                    {
                        mappings = new ExpressionList<SpecialFolderMapping>();
                        mappings.Add(new SpecialFolderMapping("%APPDATA%", Environment.SpecialFolder.ApplicationData));
                        mappings.Add(new SpecialFolderMapping("%PROGRAMFILES%", Environment.SpecialFolder.ProgramFiles));
                    }
                }
                finally
                {
                    Monitor.Exit(SyncRoot);
                }
                // The comparison is case-insensitive because the upper-cased path is matched
                // against upper-case placeholders. The remainder is still taken from the original
                // path, so its case is kept.
                upperPath = path.ToUpper();
                ItemEnumerator<SpecialFolderMapping> cursor = mappings.GetCursor();
                try
                {
                    while (cursor.MoveNext())
                    {
                        SpecialFolderMapping mapping = cursor.Current;
                        if (upperPath.StartsWith(mapping.placeholder))
                        {
                            string rest = StringUtil.u(path, mapping.placeholder.Length);
                            // A placeholder must be followed by a separator or end the path.
                            // Otherwise the loop stops, and the original path is returned without
                            // trying further mappings.
                            if (rest.Length > 0)
                            {
                                if (rest[0] != '/' && rest[0] != '\\')
                                {
                                    break;
                                }
                                rest = StringUtil.u(rest, 1);
                            }
                            string folderPath = Environment.GetFolderPath(mapping.folder);
                            // A special folder that resolves to an empty path stops the search,
                            // and the path is returned as given.
                            if (Utilities.IsNullOrEmpty(folderPath))
                            {
                                break;
                            }
                            // Any single trailing separator is dropped from the folder path, and
                            // exactly one platform separator is put in its place before the
                            // remainder.
                            return TrimTrailingSeparator(folderPath) + FileHandle.DirectorySeparator() + rest;
                        }
                    }
                }
                finally
                {
                    if (cursor != null)
                    {
                        ((IDisposable)cursor).Dispose();
                    }
                }
                return path;
            }
            return path;
        }

        private static string TrimTrailingSeparator(string path)
        {
            string result;
            // Only one trailing '/' or '\\' character is examined.
            if (path.EndsWith("/") || path.EndsWith("\\"))
            {
                path = StringUtil.h(path, 0, path.Length - 1);
            }
            result = path;
            return result;
        }
    }
}
namespace SqlFunctions
{
    using System;

    /// <summary>
    /// Pairs a placeholder with a special folder. The placeholder must be upper case to match in
    /// ExpandPath.
    /// </summary>
    internal sealed class SpecialFolderMapping
    {
        public readonly string placeholder;

        public readonly Environment.SpecialFolder folder;

        public SpecialFolderMapping(string placeholderText, Environment.SpecialFolder specialFolder)
        {
            placeholder = placeholderText;
            folder = specialFolder;
        }
    }
}
namespace SqlFunctions
{
    using System;

    internal class WildcardMatcher2
    {
        internal static char NegationChar = '^';

        internal static char ClassOpenChar = '<';

        internal static char ClassCloseChar = '>';

        /// <summary>
        /// Both sides are lowered before matching, which also lowers the bounds of any character
        /// class range.
        /// </summary>
        public static bool IsMatchIgnoreCase(string text, string pattern)
        {
            bool result = IsMatch(text.ToLower(), pattern.ToLower());
            return result;
        }

        /// <summary>
        /// Supports '*' for any run of characters (including none), '?' for exactly one character,
        /// and '&lt;...&gt;' for one character from a set whose entries are single characters or
        /// ranges like a-z. Every other character must match exactly.
        /// </summary>
        public static bool IsMatch(string text, string pattern)
        {
            int patternIndex = 0;
            int textIndex = 0;
            while (true)
            {
                if (pattern.Length == patternIndex)
                {
                    return text.Length == textIndex;
                }
                if (text.Length == textIndex && pattern[patternIndex] != '*')
                {
                    return false;
                }
                // A trailing '*' matches whatever remains. Otherwise each suffix of the text, from
                // the current position up to the empty suffix, is tried against the rest of the
                // pattern by recursion, so matching fails only when no suffix fits.
                if (pattern[patternIndex] == '*')
                {
                    patternIndex++;
                    if (pattern.Length == patternIndex)
                    {
                        return true;
                    }
                    while (true)
                    {
                        if (IsMatch(text.Substring(textIndex), pattern.Substring(patternIndex)))
                        {
                            return true;
                        }
                        if (text.Length == textIndex)
                        {
                            break;
                        }
                        textIndex++;
                    }
                    return false;
                }
                if (pattern[patternIndex] == '?')
                {
                    patternIndex++;
                    textIndex++;
                    continue;
                }
                // The loop walks the set entries until one accepts the current character. It
                // returns false when the set closes or the pattern ends first. Example: matching
                // "b" against "<a-c>", 'a' differs from 'b' but is followed by '-', and a <= b <=
                // c, so the entry accepts.
                if (pattern[patternIndex] == ClassOpenChar)
                {
                    patternIndex++;
                    while (true)
                    {
                        if (pattern.Length == patternIndex || pattern[patternIndex] == ClassCloseChar)
                        {
                            return false;
                        }
                        if (pattern[patternIndex] == text[textIndex])
                        {
                            break;
                        }
                        if (pattern.Length > patternIndex + 1 && pattern[patternIndex + 1] == '-')
                        {
                            if (pattern.Length <= patternIndex + 2)
                            {
                                return false;
                            }
                            char rangeEnd = pattern[patternIndex + 2];
                            // Ranges work in either order, so "<c-a>" accepts the same characters
                            // as "<a-c>".
                            if (pattern[patternIndex] <= text[textIndex] && rangeEnd >= text[textIndex])
                            {
                                break;
                            }
                            if (pattern[patternIndex] >= text[textIndex] && rangeEnd <= text[textIndex])
                            {
                                break;
                            }
                            // Steps past the '-' and the range end; with the increment below, this
                            // lands on the next entry.
                            patternIndex += 2;
                        }
                        patternIndex++;
                    }
                    // After a match, the rest of the set is skipped up to the closing '>'.
                    while (pattern.Length != patternIndex && pattern[patternIndex] != ClassCloseChar)
                    {
                        patternIndex++;
                    }
                    // If the set was never closed, the index is pulled back so that the step below
                    // leaves it at the pattern's end. The match then succeeds only if the text is
                    // also used up.
                    if (pattern.Length == patternIndex)
                    {
                        patternIndex--;
                    }
                    patternIndex++;
                    textIndex++;
                    continue;
                }
                if (pattern[patternIndex] != text[textIndex])
                {
                    return false;
                }
                patternIndex++;
                textIndex++;
            }
        }
    }
}
namespace SqlFunctions
{
    using System;

    /// <summary>
    /// Read-only access to parts of a System.Uri parsed once at construction. The Uri constructor
    /// throws for null or malformed input, so an instance always holds a parsed URI.
    /// </summary>
    internal class UriWrapper
    {
        private Uri uri;

        public UriWrapper(string uriString)
        {
            uri = new Uri(uriString);
        }

        public string GetHost()
        {
            string host = uri.Host;
            return host;
        }

        public string GetAbsolutePath()
        {
            string absolutePath = uri.AbsolutePath;
            return absolutePath;
        }

        public string GetLocalPath()
        {
            string localPath = uri.LocalPath;
            return localPath;
        }

        /// <summary>
        /// Uri.Port gives the scheme's default port when none is written, and -1 when the scheme
        /// has no default.
        /// </summary>
        public int GetPort()
        {
            int port = uri.Port;
            return port;
        }

        public string GetScheme()
        {
            string scheme = uri.Scheme;
            return scheme;
        }

        public bool IsDefaultPort()
        {
            bool isDefaultPort = uri.IsDefaultPort;
            return isDefaultPort;
        }
    }
}
