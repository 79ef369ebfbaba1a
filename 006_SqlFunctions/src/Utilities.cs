/*
 * Static helpers for the SqlFunctions code: file access through a "file.service" taken from an
 * ElementFactory, with direct file-system fallbacks; lock files and timestamped backups; parsing
 * of numbers, booleans, byte sizes and dates; and escaping for XML, JSON, CSV, SQL LIKE patterns
 * and connection strings. Most methods are independent and stateless. The one static value built
 * at run time is the XML entity map, created on the first EscapeXml call and reused after that.
 * Overload families pass their defaults down to one worker method that holds the logic, for
 * example SplitChar and SplitCsv end in SplitChars. JoinStrings with escaping and SplitChars with
 * escape handling work as a pair, so a joined list can be split back into its items.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlFunctions
  {

    internal class Utilities
      {
        // The line separator.
        public static String NewLine = Environment.NewLine;

        // Better default date format.
        public static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";

        // The memory units.
        private static string[] SizeSuffixes = {"k", "kb", "m", "mb", "g", "gb"};
        /// <summary>
        /// Parallel to SizeSuffixes: the multiplier at index k applies when the text ends with
        /// suffix k, so both arrays must keep the same length and order. The largest value,
        /// 1024*1024*1024, still fits in an int.
        /// </summary>
        private static int[] SizeMultipliers = {1024, 1024, 1024*1024, 1024*1024, 1024*1024*1024, 1024*1024*1024};
        // The culture is stored for some base library operations.
        public static CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
        // Will store the default escapes for XML.
        private static ExtraInfoMap XmlEntities = null;
        // The hexadecimal digits.
        private static char[] LowerHexDigits = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
        /// <summary>
        /// EncodeHex picks one of these two tables by its case flag. Each table maps a nibble value
        /// from 0 to 15 to its hex digit.
        /// </summary>
        private static char[] UpperHexDigits = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

        // Convert a file spec to a file object: file.service(URI)
        public static System.IO.Stream OpenStream(ElementFactory i, string r)
          {
            // Any failure, including a factory with no file.service, is rethrown as a
            // LocalizedFailure that carries only the original message, so the inner exception's
            // type and stack trace are not kept.
            try
              {
                FileService o = Utilities.GetFileService (i);
                return o.Open (r, "r", false);
              }
            catch(Exception e)
              {
                throw new LocalizedFailure(e.Message);
              }
          }

        // Return the file name from an URI.
        public static string GetFileName(ElementFactory i, string r)
          {
            int j, k;
            char c;
            string f;
            FileService o;
            
            // The file service's own name logic is tried first; GetFileService throws when the
            // service is absent, and that also lands in the fallback below.
            try
              {
                o = GetFileService (i);
                f = o.GetFileName (r);
                return f;
              }
            catch(Exception)
              {
                // Fallback scan from the last character backwards to the nearest '\', '/' or ':',
                // returning the text after it. For example C:\data\a.txt gives a.txt, "c:" gives
                // an empty string, and text with no separator comes back whole.
                j = r.Length;
                k = j - 1;
                while (k >= 0)
                  {
                    c = r[k];
                    if(
                         (c == '\\')
                      || (c == '/')
                      || (c == ':')
                      )
                      {
                        return r.Substring(k + 1, j - k - 1);
                      }
                    k--;
                  }
                return r;
              }
          }

        // It will get the file name from a file spec.
        public static string GetResolvedName(string i)
          {
          	// Absolute URIs are first turned into local paths by ToLocalPath, so FileHandle always
          	// receives a path.
          	FileHandle r = new FileHandle(ToLocalPath(i));
          	return r.GetName();
          }

        // Get the length of a file.
        public static long GetResolvedSize(string i)
          {
          	FileHandle r = new FileHandle(ToLocalPath(i));
          	return r.GetLastModified();
          }

        // It will return a local file spec. If the input is actually already a
        // local file spec, it will be returned straight. If not, just try to
        // consider it as a spec.
        public static string ToLocalPath(string i)
          {
            // s starts as the input, so relative specs, text that Uri.TryCreate rejects, and URIs
            // whose conversion throws are all returned unchanged.
            string s = i;
            Uri u;
            // If the spec is already a absolute uri, get the local path.
            if (Uri.TryCreate(i, UriKind.Absolute, out u))
              {
                // An exception from UriWrapper or GetLocalPath is swallowed, and s keeps the
                // original input.
                try
                  {
                    UriWrapper r = new UriWrapper(i);
                    s = r.GetLocalPath();
                  }
                catch(Exception)
                  {
                  }
              }
            return s;
          }

        // This function waits on the lock for at most 20 milliseconds,
        // optionally processing the pending user interface events first.
        public static void WaitOnLock(object i, int r, bool w)
        {
            // Monitor.Wait may only be called by the thread that owns the monitor of i, so the
            // body runs inside lock(i). The lock is released while waiting and taken back before
            // Wait returns.
            lock (i)
            {
                // A negative remaining time r counts as an expired timeout and throws before any
                // events are processed or any waiting happens.
                if (r < 0)
                    throw (new NamedException("UtilitiesDoEvents", "Timeout."));
                if (w)
                    System.Windows.Forms.Application.DoEvents();
                // With r = 500 one call waits at most 20 ms, so the caller must loop and count
                // down itself. With r = 0 there is no wait at all, and Wait also returns early
                // when another thread pulses i.
                if (r > 0)
                    System.Threading.Monitor.Wait(i, (r > 20) ? 20 : r);
            }
        }

        // Load the lock file.
        public static string TryAcquireLock(string i, string r)
          {
            string path, pwd;
            bool qualified_exists;
            // With no explicit lock directory, the lock file goes into r's parent directory,
            // resolved to a full path.
            if (i == null)
              {
                i = Utilities.GetParentDirectory (r);
              }
            // The lock file is named after r's resolved name with ".lock" appended, inside
            // directory i.
            path = Utilities.CombinePath(i, Utilities.GetResolvedName(r) + ".lock");
            // An existing lock file means another holder owns the lock. An empty string, not null,
            // tells the caller the lock was not acquired.
            if (Utilities.FileExists (path))
              {
                return "";
              }
            Utilities.EnsureDirectory (i);
            qualified_exists = false;
            // The result of CreateFile decides ownership. An IOException counts as not acquired,
            // and any other exception is turned into a NamedException carrying its message.
            try
              {
                qualified_exists = new FileHandle(path).CreateFile();
              }
            catch(Exception e)
              {
                if (!(e is IOException))
                  {
                    throw new NamedException("CoreException", Utilities.GetMessage (e));
                  }
              }
            // The lock path is returned only when this call itself created the file.
            pwd = qualified_exists ? path : "";
            return pwd;
          }

        /// <summary>
        /// Deletes only when FileExists reports the file. Because FileExists turns errors into
        /// false, a path that cannot be checked is left alone without an error.
        /// </summary>
        public static void DeleteFile(string i)
          {
            if (Utilities.FileExists (i))
              {
                new FileHandle(i).DeleteEntry();
              }
          }

        // Read an entire binary from the service.
        public static byte[] ReadAllBytes(ElementFactory i, string r)
          {
            // The service stream is cast to StreamWrapper. A stream of another type fails that
            // cast, and the failure is wrapped in LocalizedFailure together with the exception
            // itself, like any other error here.
            try
              {
                FileService o = Utilities.GetFileService (i);
                return Utilities.ReadStreamBytes((StreamWrapper)o.Open (r, "r", false));
              }
            catch(Exception e)
              {
                throw new LocalizedFailure(e);
              }
          }

        // Read an entire binary from the input stream.
        internal static byte[] ReadStreamBytes(StreamWrapper i)
          {
            // Reads 10240-byte chunks until ReadRange returns zero or less. Only the br bytes
            // actually read are appended each time, so a short last read adds no stale bytes from
            // the buffer.
            ByteBuilder2 s = new ByteBuilder2();
            byte[] b;
            try
              {
                b = new byte[10240];
                int br;
                while ((br = i.ReadRange(b, 0, 10240)) > 0)
                  {
                    s.AppendBytes(b, 0, br);
                  }
              }
            catch(Exception e)
              {
                // Read errors are wrapped in LocalizedFailure. The finally block still closes the
                // stream and ignores any error from Close, so that error cannot replace the result
                // or the first error.
                throw new LocalizedFailure(e);
              }
              finally
              {
                try
                  {
                    if (i != null)
                      {
                        i.Close();
                      }
                  }
                  catch(Exception)
                  {
                  }
              }
            return s.ToArray();
          }

        // Rename old file and help create the new one.
        public static void BackupFile(string i)
          {
            FileHandle r = new FileHandle(i);
            while (true)
              {
                // The stamp has one-second resolution. If the stamped name is already taken, the
                // loop builds the name again and only moves the file once the clock reaches an
                // unused second, so it can spin for up to a second.
                string date = DateTime.Now.ToString("yyyyMMddHH-mmss");
                string name = r.GetName();
                string extension = "";
                // The name is split at its first dot, so report.tar.gz becomes
                // report-<stamp>.tar.gz, and a name without a dot just gets -<stamp> appended.
                int p = name.IndexOf(".");
                if (p > -1)
                  {
                    extension = StringUtil.Substring(name, p + 1);
                    name = StringUtil.Substring(name, 0, p);
                  }
                name = name + "-" + date;
                if (extension.Length > 0)
                  {
                    name = name + "." + extension;
                  }
                FileHandle newName = new FileHandle(
                  r.GetDirectory(), 
                  name
                  );
                if (!(newName.IsPresent()))
                  {
                    r.MoveTo(newName);
                    break;
                  }
              }
          }

        // Get the size of a size spec.
        public static long ParseByteSize(string i)
          {
            // Null or empty input gives -1, the same value as text that does not parse.
            if (!((i != null) && (i.Length > 0)))
              {
                return -1;
              }
            // Lowercasing makes the suffixes case-insensitive. The first entry of SizeSuffixes
            // that ends the text is stripped and its multiplier applied; text without a suffix is
            // read as a plain byte count.
            i = i.ToLower();
            int j = 1;
            String s2 = i;
            for (int k = 0; k < SizeSuffixes.Length; k++)
              {
                if (i.EndsWith(SizeSuffixes[k]))
                  {
                    s2 = StringUtil.Substring(s2, 0, s2.Length - SizeSuffixes[k].Length);
                    j = SizeMultipliers[k];
                    break;
                  }
              }
            long l;
            try
              {
                // The result is never below 102400: "10kb" gives 10 * 1024 = 10240, which is
                // raised to 102400, while "2mb" gives 2097152. A leftover that long.Parse rejects,
                // such as "abc" or the "1.5" of "1.5mb", gives -1.
                l = Math.Max(102400, j*long.Parse(s2));
              }
            catch(Exception)
              {
                l = -1;
              }
            return l;
          }

        // Just get the file content. This method is defined to give it prior
        // to the file.service, since we need it before that service is started.
        public static string ReadAllText(string i)
          {
            // A null encoding makes StreamReader use its default, which reads UTF-8 and honours a
            // byte order mark.
            return ReadAllTextWithEncoding (i, null);
          }

        /// <summary>
        /// r is an encoding name for Encoding.GetEncoding, such as "utf-8". An unknown name throws
        /// inside the try and is reported like a read error, and the reader is closed in finally on
        /// every path.
        /// </summary>
        public static string ReadAllTextWithEncoding(string i, string r)
          {
            string s = null;
            TextReader b = null;
            try
                {
                if (r != null)
                  {
                    b = new StreamReader(i, Encoding.GetEncoding(r));
                  }
                else
                    b = new StreamReader(i);
                s = b.ReadToEnd();
              }
            catch(Exception e)
              {
                // Only the message of the original exception is kept in the LocalizedFailure.
                throw new LocalizedFailure(e.Message);
              }
            finally
              {
                if(b != null)
                  {
                    b.Close();
                  }
              }
            return s;
          }

        // Save a file from input.
        public static void WriteFileContent(ElementFactory i, string r, string w, bool ag)
          {
            // The text r is written as US-ASCII bytes, so characters outside ASCII are replaced by
            // the encoder's fallback character and are not stored as they were.
            byte[] ah = Utilities.GetEncodedBytes(r, "US-ASCII");
            System.IO.Stream ai = null;
            try
              {
                FileService al = Utilities.GetFileService (i);
                // The mode is "fw", or "fw+" when ag is true, and the third argument to OpenWrite
                // is the opposite of ag. What these values mean is decided by the file service.
                string am = "fw";
                if (ag == true)
                  {
                    am = am + "+";
                  }
                ai = al.OpenWrite(w, am, ag != true);
                ai.Write(ah, 0, ah.Length);
              }
            catch(IOException ap)
              {
                throw new LocalizedFailure(ap);
              }
              finally
              {
                try
                  {
                    if(ai != null)
                      {
                        ai.Close();
                      }
                  }
                catch(Exception)
                  {
                  }
              }
          }

        // This is the full output writer for writing any string to a new line at the end of a paticular file
        public static void AppendLine(string i, string r)
          {
            // i is the text and r the path. StreamWriter in append mode creates a missing file,
            // then writes i followed by the platform line end.
            TextWriter w = null;
            try
              {
                w = new StreamWriter(r, true);
                w.WriteLine(i);
              }
            catch(Exception e)
              {
                throw new LocalizedFailure(e.Message);
              }
            finally
              {
                if (w != null)
                  {
                    w.Close();
                  }
              }
          }
        
        // Add file path to base directory
        public static string CombinePath(string i, string r)
          {
            
            // A null relative part gives null, and an empty base returns r unchanged. A rooted r
            // also wins over the base: ("C:\base", "D:\x.txt") gives D:\x.txt, while ("C:\base",
            // "x.txt") gives C:\base\x.txt.
            if (r == null)
              {
                return null;
              }
            if (Utilities.IsNullOrEmpty (i))
              {
                return r;
              }
            string pwd = r;
            if (!Path.IsPathRooted(r) && (i != null))
              {
                pwd = Path.Combine(i, r);
              }
	        return pwd;
	      }

        // Check if the file exists.
        public static bool FileExists(string i)
          {
            try
              {
                // Any exception, for example from a malformed path, is reported as false and is
                // not thrown.
                return new FileHandle(i).IsPresent();
              }
            catch(Exception)
              {
                return false;
              }
          }

        // Return the item path -> directory where is it
        public static string GetParentDirectory(string i)
          {
        	// The directory part is made absolute against the process's current directory, so a
        	// relative path such as data\a.csv resolves under the working directory.
        	string s = Path.GetDirectoryName(i);
        	return Path.GetFullPath(s);
          }

        // If the wanted directory does not exists, let's create it.
        public static void EnsureDirectory(string i)
          {
            if (!(Directory.Exists(i)))
              {
                Directory.CreateDirectory(i);
              }
          }

        // Get only the file name from a file spec.
        public static string GetFileBaseName(ElementFactory i, string r)
          {
            // Forwards to the string overload, which does all the work.
            return GetFileBaseName(r);
          }

        // Get only the file name from a file spec without its extension.
        public static string GetFileBaseName(string i)
          {
        	// Only the last extension is removed, so a.tar.gz gives a.tar. BackupFile, by
        	// contrast, splits a name at its first dot.
        	return Path.GetFileNameWithoutExtension(i);
          }

        // Get all the file in the specified file path.
        public static string[] ListFiles(string i, string r)
          {
        	// r is a search pattern such as "*.csv". Only files directly inside i are listed;
        	// subdirectories are not searched.
        	return Directory.GetFiles(i, r);
          }

        // Check wether the file is a directory.
        public static bool IsDirectory(string i)
          {
        	FileHandle s = new FileHandle(i);
            return s.IsDirectory();
          }

        /// <summary>
        /// Null and empty input, and any path that Path.GetFullPath rejects, are returned exactly
        /// as given.
        /// </summary>
        public static string GetFullPathSafe(string i)
          {
            if ((i != null) && (i.Length > 0))
              {
                try
                  {
                    i = Path.GetFullPath(i);
                  }
                catch(Exception)
                  {
                    // Simply pass over it.
                  }
                
              }
            return i;
          }

        /// <summary>
        /// Path.GetPathRoot gives for example C:\ for C:\dir\a.txt, an empty string for a relative
        /// path, and null for null.
        /// </summary>
        public static string GetPathRoot(string i)
          {
            i = Path.GetPathRoot(i);
            return i;
          }

        public static bool IsRootedPath(string i)
          {
        	return Path.IsPathRooted(i);
          }

        // Check whether the string is a number.
        public static bool IsDouble(string i)
          {
        	double r = 0;
            // Uses the current culture's number format with the default styles. Null or empty
            // input gives false.
            return double.TryParse(i, out r);
          }

        // Check whether the character is a letter.
        public static bool IsNotAsciiLetter(char i)
          {
            // True only for the ASCII letters A to Z and a to z. Every other character, accented
            // letters included, gives false.
            try
              {
                if(
                     ((i >= 'A') && (i <= 'Z'))
                  || ((i >= 'a') && (i <= 'z'))
                  )
                  {
                    return true;
                  }
                return false;
              }
            catch(Exception)
              {
                return false;
              }
          }

        // Convert a string to an integer.
        public static int ParseIntStrict(string i)
          {
            // Unlike ParseInt there is no default here: null, empty, out-of-range or malformed
            // text all raise a LocalizedFailure that names the value.
            try
              {
                return int.Parse(i);
              }
            catch(Exception)
              {
                throw new LocalizedFailure("The value " + i + " is not a valid integer.");
              }
          }

        // Convert string to a double value.
        public static double ParseDouble(string i, double r)
          {
            return ParseDoubleWithDefault(i, r, null);
          }

        // Convert string to a double value.
        public static double ParseDouble(string i, double r, CultureInfo w)
          {
            return ParseDoubleWithDefault(i, r, w);
          }

        // Convert string to a double value.
        public static double ParseDoubleWithDefault(string i, double r, CultureInfo w)
          {
            // The default r is returned only for null or empty text; text that does not parse
            // throws and does not fall back to r. Without a culture, the current culture and
            // default styles are used. With a culture, NumberStyles.Any also allows currency
            // symbols, thousands separators and parentheses, so "(1,234.5)" under the invariant
            // culture gives -1234.5.
            double s = r;
            if (Utilities.IsNullOrEmpty (i))
              {
                return r;
              }
            if (!(((w == null) && double.TryParse(i, out s)) || ((w != null) && double.TryParse(i, NumberStyles.Any, w, out s))))
              {
                throw new LocalizedFailure("Error parsing double value [" + i + "].");
              }
            return s;
          }

        // Convert string to a float value.
        public static float ParseFloat(string i, float r)
          {
            return ParseFloat(i, r, null);
          }

        // Convert string to a float value.
        public static float ParseFloat(string i, float r, CultureInfo w)
          {
            // Same default and error rules as ParseDoubleWithDefault, parsed as a float.
            float s = r;
            if (Utilities.IsNullOrEmpty (i))
              {
                return r;
              }
            if (!(((w == null) && float.TryParse(i, out s)) || ((w != null) && float.TryParse(i, NumberStyles.Any, w, out s))))
              {
                throw new LocalizedFailure("Error parsing float value [" + i + "].");
              }
            return s;
          }

        // Convert string to an int value.
        public static int ParseInt(string i, int r)
          {
            return ParseInt(i, r, null);
          }

        // Convert string to an int value.
        public static int ParseInt(string i, int r, CultureInfo w)
          {
            // Same default and error rules as ParseDoubleWithDefault. With a culture,
            // NumberStyles.Any accepts forms like "1,000", which is 1000 under the invariant
            // culture; a value outside the int range still throws.
            int s = r;
            if (Utilities.IsNullOrEmpty (i))
              {
                return r;
              }
            if (!(((w == null) && int.TryParse(i, out s)) || ((w != null) && int.TryParse(i, NumberStyles.Any, w, out s))))
              {
                throw new LocalizedFailure("Error parsing int value [" + i + "].");
              }
            return s;
          }

        // Convert string to a long value.
        public static long ParseLong(String i, long r)
          {
            return ParseLong(i, r, null);
          }

        // Convert string to a long value.
        public static long ParseLong(string i, long r, CultureInfo w)
          {
            // Same rules as ParseInt, with the long range.
            long s = r;
            if (Utilities.IsNullOrEmpty (i))
              {
                return r;
              }
            if (!(((w == null) && long.TryParse(i, out s)) || ((w != null) && long.TryParse(i, NumberStyles.Any, w, out s))))
              {
                throw new LocalizedFailure("Error parsing long value [" + i + "].");
              }
            return s;
          }

        // Convert string to a boolean value.
        public static bool ParseBool(string i, bool r)
          {
            // The text is trimmed and lowercased, then matched against six true tokens and six
            // false tokens. For example " Yes " gives true and "OFF" gives false, while "2" or
            // "maybe" throw. The error message shows the normalized text, not the raw input.
            if (Utilities.IsNullOrEmpty (i))
              {
                return r;
              }
            i = i.Trim().ToLower();
            if (
              (i.Equals("1")) || (i.Equals("y")) || (i.Equals("yes"))
              || (i.Equals("t")) || (i.Equals("true")) || (i.Equals("on"))
              )
              {
                return true;
              }
            if (
              (i.Equals("0")) || (i.Equals("n")) || (i.Equals("no"))
              || (i.Equals("f")) || (i.Equals("false")) || (i.Equals("off"))
              )
              {
                return false;
              }
            throw new LocalizedFailure("Error parsing boolean value [" + i + "].");
          }

        // Convert string to a date object.
        public static DateValue ParseConfigValue(string i, DateValue r)
          {
            return ParseConfigValue(i, r, null);
          }

        // Convert string to a date object.
        public static DateValue ParseConfigValue(string i, DateValue r, string w)
          {
            return ParseConfigValue(i, r, w, false);
          }

        // Convert string to a date object.
        public static DateValue ParseConfigValue(string i, DateValue r, string w, bool ag)
          {
            // Empty input gives the default. Any other text is handed to
            // DateValue.ParseExactWithFlag with the format w and the flag ag.
            if (Utilities.IsNullOrEmpty (i))
              {
                return r;
              }
            return DateValue.ParseExactWithFlag(i, w, ag);
          }

        // Return only if string is not null.
        public static string ValueOrDefault(string i, string r)
          {
            // An empty string counts as missing too, so ("", "x") gives "x".
            return Utilities.IsNullOrEmpty (i) ? r : i;
          }

        // Convert an object to a string.
        public static string ToInvariantString(object i)
          {
            return Utilities.FormatValue (i, Utilities.InvariantCulture);
          }

        // Convert an object to a string.
        public static string FormatValue(object i, CultureInfo r)
          {
            // Null becomes an empty string. DateTime is tested before IFormattable because
            // DateTime also implements IFormattable and would otherwise get the culture's general
            // format instead of yyyy-MM-dd HH:mm:ss. Other formattable values use their general
            // format with culture r, so 1.5 under the invariant culture gives "1.5".
            if (i == null)
              {
                return "";
              }
            if (i is DateTime)
              {
                return ((DateTime)i).ToString("yyyy-MM-dd HH:mm:ss", r);
              }
            if (i is IFormattable)
              {
                return ((IFormattable)i).ToString(null, r);
              }
            return i.ToString();
          }

        // Check whether the strings are equals.
        public static bool EqualsIgnoreCase(string i, string r)
          {
            return Utilities.EqualsIgnoreCase (i, r, (CultureInfo)null);
          }

        // Check whether the strings are equals.
        public static bool EqualsIgnoreCase(string i, string r, CultureInfo w)
          {
            // Two nulls are equal, and null never equals a non-null string. With no culture the
            // comparison goes to StringUtil.EqualsIgnoreCase; with a culture, its CompareInfo
            // decides, so that culture's casing rules apply.
            if ((i == null) || (r == null))
              {
                return i == r;
              }
            if (w == null)
              {
                return StringUtil.EqualsIgnoreCase (i, r);
              }
            return w.CompareInfo.Compare(i, r, CompareOptions.IgnoreCase) == 0;
          }

        // Check whether the strings are equals.
        public static bool EqualsIgnoreCase2(string i, string r)
          {
            return Utilities.EqualsIgnoreCase (i, r, Utilities.InvariantCulture);
          }

        // Convert a SQL LIKE pattern into a wildcard pattern.
        public static string ConvertLikePattern(string i)
          {
            // A backslash escapes the next character: an escaped '%', '_' or backslash is copied
            // as it is, an unescaped '%' becomes '*' and an unescaped '_' becomes '?'. For example
            // 50\%_x% gives 50%?x*. The escaping backslash itself is never copied, so a trailing
            // backslash disappears, and a '*' or '?' already in the input passes through
            // unchanged.
            char e = '\\';
            bool h = false;
            TextBuilder w = new TextBuilder();
			for (int j = 0; j < i.Length; j++)
              {
                char ch = i[j];
                // ca keeps whether this character was escaped, because h is cleared before the
                // wildcard checks run.
                bool ca = h;
                if(h || ch != e)
                  {
                    h = false;
                  }
                else
                  {
                    h = true;
                    continue;
                  }
                if(ca == false && ch == '%')
                  {
                    w.Append("*");
                    continue;
                  }
                else if(ca == false && ch == '_')
                  {
                    w.Append("?");
                    continue;
                  }
                w.Append(ch);
              }
            return w.ToString();
          }

        // return a "lower-case" version of a string
        public static string ToLowerInvariant(string i)
          {
            // The null culture makes ToLower2 call String.ToLower, which follows the current
            // culture. ToLowerInvariant2 is the variant that passes the invariant culture.
            return Utilities.ToLower2 (i, (CultureInfo)null);
          }

        // return a "lower-case" version of a string
        public static string ToLower2(string i, CultureInfo r)
          {
            // Null input gives null and does not throw.
            if (i != null)
              {
                if (r == null)
                  {
                    return i.ToLower();
                  }
                return i.ToLower(r);
              }
            return null;
          }

        // return a "upper-case" version of a string
        public static string ToUpperInvariant(string i)
          {
            // The null culture makes ToUpper call String.ToUpper, which follows the current
            // culture. ToUpperInvariant2 passes the invariant culture.
            return Utilities.ToUpper (i, (CultureInfo)null);
          }

        // return a "upper-case" version of a string
        public static string ToUpper(string i, CultureInfo r)
          {
            if (i != null)
              {
                if (r == null)
                  {
                    return i.ToUpper();
                  }
                return i.ToUpper(r);
              }
            return null;
          }

        // return a "lower-case" version of the string
        public static string ToLowerInvariant2(string i)
          {
            return Utilities.ToLower2 (i, Utilities.InvariantCulture);
          }

        // return a "upper-case" version of the string
        public static string ToUpperInvariant2(string i)
          {
            return Utilities.ToUpper (i, Utilities.InvariantCulture);
          }

        // Convert the boolean to a string.
        public static string ToTrueFalseString(bool i)
          {
        	return i ? @"True" : @"False";
          }

        // Convert the integer to a string.
        public static string IntToString(int i)
          {
            return i.ToString();
          }

        // Convert the long to a string.
        public static string LongToString(long i)
          {
            return i.ToString();
          }

        // Convert the double to a string.
        public static string DoubleToString(double i)
          {
        	// double.ToString uses the current culture, so the decimal separator may be a comma.
        	return i.ToString();
          }

        // Check if the parameters contains the specified argument.
        public static bool HasSwitch(string i, string[] r)
          {
            // Each entry of r is a name or a pattern, optionally starting with '-' to exclude or
            // '+' to include. Empty entries are skipped, and a null or empty i or r gives false.
            if(Utilities.IsNullOrEmpty (i) || (r == null) || (r.Length == 0))
              {
                return false;
              }
            bool w = false;
            // The index runs over r twice, from the end. Values of ag from r.Length*2-1 down to
            // r.Length form the first pass, which compares each entry exactly, ignoring case under
            // the invariant culture. The lower values form a second pass that uses
            // WildcardMatcher2.IsMatch. So an exact entry anywhere beats a pattern, and within a
            // pass a later entry beats an earlier one.
            for(int ag = (r.Length*2) - 1; ag >= 0; ag--)
              {
                bool ah = ag >= r.Length;
                string ai = r[ah ? (ag - r.Length) : ag];
                if(Utilities.IsNullOrEmpty (ai))
                  {
                    continue;
                  }
                if(ai.StartsWith("-"))
                  {
                    ai = StringUtil.Substring(ai, 1);
                    // w records that at least one exclusion entry exists. It is set before the
                    // match test, so every exclusion already counts when the first pass ends.
                    w = true;
                    if((ah && Utilities.EqualsIgnoreCase2 (i, ai)) || (!ah && WildcardMatcher2.IsMatch (i, ai)))
                      {
                        return false;
                      }
                  }
                else
                  {
                    if(ai.StartsWith("+"))
                      {
                        ai = StringUtil.Substring(ai, 1);
                      }
                    if((ah && Utilities.EqualsIgnoreCase2 (i, ai)) || (!ah && WildcardMatcher2.IsMatch (i, ai)))
                      {
                        return true;
                      }
                  }
              }
            // When nothing matches, a list with any exclusion allows the name and a list of
            // inclusions only rejects it. i = "trace" gives true for {"-debug"} and false for
            // {"debug"}, while i = "debug" with {"-debug"} gives false.
            return w;
          }

        // Test if the input is null or a zero length string.
        public static bool IsNullOrEmpty(string i)
          {
        	return ((i == null) || (!(i.Length > 0)));
          }

        // Convert a message into quote-safe form.
        public static string EscapeSingleQuote(string i)
          {
        	// Apostrophes left in the output of Encoder.Escape are replaced by %27, their
        	// percent-encoded form.
        	string s = Encoder.Escape(i);
            return s.Replace("'", "%27");
          }

        // Convert a message into URL-safe form.
        public static string UrlEncode(string i)
          {
        	return Encoder.UrlEncode(i);
          }

        // Converts a string (a name or a tag) into a legal name.
        public static string ToSnakeCase(string i)
          {
            // Uppercase letters keep their case in this overload; the two-argument form with true
            // lowercases them.
            return Utilities.ToSnakeCase (i, false);
          }

        // Converts a string (a name or a tag) into a legal name.
        public static string ToSnakeCase(string i, bool r)
          {
            // The literal "rows@next" is returned untouched; the rules below would otherwise turn
            // '@' into '_'.
            if (i.Equals("rows@next"))
              {
                return i;
              }
            // Per character: lowercase letters, digits and '-' are copied. The first ':' is kept
            // unless it is the last character, and later or trailing colons become '_'. Uppercase
            // letters are copied, or lowered when r is true. Characters above 'z' are spelled out
            // from their UTF-8 bytes, and anything else becomes one '_', with runs collapsed.
            // "Order Date" gives Order_Date, or order_date with r = true, and "a:b:c" gives a:b_c.
            TextBuilder w = new TextBuilder();
            char[] ca = i.ToCharArray();
            // h marks that a colon has already been kept. hpunct is true after an underscore taken
            // from the input and false after one inserted for punctuation. last holds the last
            // character written.
            bool h = false;
            bool hpunct = false;
            char last = '.';
            for(int j = 0; j < ca.Length; j++)
              {
                char ch = ca[j];
                if(
                     ((ch >= 'a') && (ch <= 'z'))
                  || ((ch >= '0') && (ch <= '9'))
                  || ch == '-'
                  || ch == '_'
                  || ch == ':'
                  )
                  {
                    if(ch == ':')
                      {
                        if(!h && j < (i.Length-1))
                          {
                            last = ch;
                            w.Append(ch);
                            h = true;
                          }
                        else if(last != '_')
                          {
                            w.Append('_');
                            last = '_';
                            hpunct = false;
                          }
                      }
                    else if(ch == '_')
                      {
                        if(last != '_' || hpunct)
                          {
                            w.Append(ch);
                          }
                        hpunct = true;
                        last = '_';
                      }
                    else
                      {
                        last = ch;
                        w.Append(ch);
                      }
                    continue;
                  }
                if((ch >= 'A') && (ch <= 'Z'))
                  {
                    last = ch;
                    if(r)
                      {
                        w.Append((char)(ch + 'a' - 'A'));
                      }
                    else
                      {
                        w.Append(ch);
                      }
                    continue;
                  }
                // Every character above 'z', including '{', '|', '}', '~' and all non-ASCII
                // characters, is encoded byte by byte: each UTF-8 byte becomes two letters from
                // 'a' to 'p', low nibble first. For example 'é' has the bytes 0xC3 0xA9, which
                // give dmjk.
                if(ch > 'z')
                  {
                    byte[] ba = null;
                    try
                      {
                        ba = Utilities.GetEncodedBytes(ch + "", "utf-8");
                      }
                    catch(Exception)
                      {
                      }
                    for(int k = 0; k < ba.Length; k++)
                      {
                        int l1 = ba[k] & 0x0F;
                        int l2 = (ba[k] >> 4) & 0x0F;
                        w.Append((char)(l1 + 'a'));
                        w.Append((char)(l2 + 'a'));
                        last = (char)(l2 + 'a');
                      }
                    continue;
                  }
                // Any other character, such as a space, punctuation or a character between 'Z' and
                // 'a' other than '_', becomes '_', and a run of them yields a single '_'.
                if(last != '_')
                  {
                    w.Append('_');
                    last = '_';
                    hpunct = false;
                  }
              }
            return w.ToString();
          }

        // Keep only letters, digits and single underscores, and cut the result
        // to at most 127 characters.
        public static string SanitizeIdentifier(string i)
          {
            TextBuilder s = new TextBuilder();
            char l = '.';
            int d = -1;
            for(int j = 0; j < i.Length; j++)
              {
                char ch = i[j];
                if(
                     ((ch >= 'a') && (ch <= 'z'))
                  || ((ch >= 'A') && (ch <= 'Z'))
                  || ((ch >= '0') && (ch <= '9'))
                  || ch == '_'
                  )
                  {
                    // Underscores never repeat: an input '_' right after another '_' is skipped,
                    // whether that earlier one was copied or inserted.
                    if(l == '_' && ch == '_')
                      {
                        continue;
                      }
                    s.Append(ch);
                    l = ch;
                    continue;
                  }
                // Each run of other characters becomes one '_'. d remembers where the latest
                // inserted underscore sits in the output, but it is only updated while the input
                // index is below 127.
                if(l != '_')
                  {
                    s.Append('_');
                    l = '_';
                    if(j < 127)
                      {
                        d = s.GetLength()-1;
                      }
                  }
              }
            // Text longer than 127 characters is cut at d, which drops that underscore and
            // everything after it. For example 50 'x', a space and 79 'y' give 130 characters and
            // d = 50, so the result is the 50 'x'. With no usable d (still -1, or 0 when the input
            // starts with a rejected character), the cut is at exactly 127.
            if(s.GetLength() > 127)
              {
                if(d > 0)
                  {
                    s.SetLength(d);
                  }
                else
                  {
                    s.SetLength(127);
                  }
              }
            return s.ToString();
          }

        // Trims all the strings, replacing null ones by empty strings.
        public static string[] TrimAll(string[] i)
          {
            // Works in place: the array passed in is changed, and the same array is returned. Null
            // entries become empty strings.
            for(int j = 0; j < i.Length; j++)
              {
                i[j] = Utilities.TrimOrEmpty (i[j]);
              }
            return i;
          }

        // Checks for null string.
        public static string TrimOrEmpty(string i)
          {
            if (i == null)
              {
                return "";
              }
            return i.Trim();
          }

        // Escape a string making it HTML and XML safe.
        public static string EscapeXml(string i)
          {
            return Utilities.EscapeXml (i, false);
          }

        // Escape a string making it HTML and XML safe.
        public static string EscapeXml(string i, bool r)
          {
            return Utilities.EscapeXml (i, r, false);
          }

        // Escape a string making it HTML and XML safe.
        public static string EscapeXml(string i, bool r, bool w)
          {
            // Null in, null out. The entity map is checked first, so the characters it lists
            // always get their named entities. Then, if r is set, whitespace becomes a decimal
            // reference such as &#9; for a tab or &#32; for a space; if w is set, characters above
            // 127 become references such as &#233; for 'é'. Everything else is copied as it is.
            if (i == null)
              {
                return null;
              }
            // The first call builds the shared map. Lookups convert each character with
            // Convert.ToString((int)ch) to match the string keys.
            if (Utilities.XmlEntities == null)
              {
                Utilities.XmlEntities = new ExtraInfoMap();
                Utilities.XmlEntities.Put("39", "&apos;");
                Utilities.XmlEntities.Put("34", "&quot;");
                Utilities.XmlEntities.Put("38", "&amp;");
                Utilities.XmlEntities.Put("60", "&lt;");
                Utilities.XmlEntities.Put("62", "&gt;");
              }
            TextBuilder ag = new TextBuilder();
            for (int j = 0; j < i.Length; j++)
              {
                char ch = i[j];
                if (Utilities.XmlEntities.ContainsKey(Convert.ToString((int)ch)))
                  {
                    ag.Append (Utilities.XmlEntities.Get(Convert.ToString((int)ch)));
                  }
                else if (r && Char.IsWhiteSpace (ch))
                  {
                    ag.Append("&#").Append(Convert.ToString((int)ch)).Append(";");
                  }
                else if (w && ch > 127)
                  {
                    ag.Append("&#").Append(Convert.ToString((int)ch)).Append(";");
                  }
                else
                  {
                    ag.Append(ch);
                  }
              }
            return ag.ToString();
          }

        // Replace the XML entities by their characters.
        public static string UnescapeXml(string i)
          {
            // Text without '&' is returned as the same string instance, with no copy.
            if (i.IndexOf('&') == -1)
              {
                return i;
              }
            TextBuilder r = new TextBuilder();
            for(int j = 0; j < i.Length; j++)
              {
                // Named entities are matched case-sensitively and must be complete; for example
                // &lt; gives '<' and the index jumps past the rest of the entity. An '&' that
                // starts none of the known forms is copied as it is.
                if (i[j] == '&')
                  {
                    if (i.Length >= (j + 4) && StringUtil.Substring (i, j, j + 4).Equals("&lt;"))
                      {
                        r.Append('<');
                        j += 3;
                      }
                    else if (i.Length >= (j + 4) && StringUtil.Substring (i, j, j + 4).Equals("&gt;"))
                      {
                        r.Append('>');
                        j += 3;
                      }
                    else if(i.Length >= (j + 5) && StringUtil.Substring (i, j, j + 5).Equals("&amp;"))
                      {
                        r.Append('&');
                        j += 4;
                      }
                    else if(i.Length >= (j + 6) && StringUtil.Substring (i, j, j + 6).Equals("&apos;"))
                      {
                        r.Append('\'');
                        j += 5;
                      }
                    else if(i.Length >= (j + 6) && StringUtil.Substring (i, j, j + 6).Equals("&quot;"))
                      {
                        r.Append('"');
                        j += 5;
                      }
                    else if(i.Length >= (j + 3) && StringUtil.Substring (i, j, j + 3).ToLower().Equals("&#x"))
                      {
                        if((j + 3) >= i.Length)
                          {
                            continue;
                          }
                        int k = i.IndexOf(';', j + 3);
                        // Without a closing ';', continue skips only the '&', so &#x41 comes out
                        // as #x41.
                        if (k == -1)
                          {
                            continue;
                          }
                        string hex = StringUtil.Substring (i, j + 3, k);
                        if (hex.Length == 0)
                          {
                            continue;
                          }
                        long l1 = Utilities.ParseHexLong (hex);
                        r.Append((char)l1);
                        j = k;
                      }
                    else if(i.Length >= (j + 2) && i[j + 1] == '#')
                      {
                        if((j + 2) >= i.Length)
                          {
                            continue;
                          }
                        int k = i.IndexOf(';', j + 2);
                        if (k == -1)
                          {
                            continue;
                          }
                        
                        try
                        {
                          string d = StringUtil.Substring(i, j + 2, k);
                          if (d.Length == 0)
                            {
                              continue;
                            }
                          r.Append((char)int.Parse(d));
                        }
                        catch(Exception)
                        {
                        }
                        j = k;
                      }
                    else
                      {
                        r.Append('&');
                      }
                  }
                else
                  {
                    r.Append(i[j]);
                  }
              }
            return r.ToString();
          }
        
        // Converts to a JSON string.
        public static string EscapeJavaScript(string i, bool r)
          {
            // Builds on EscapeJson with the same quoting flag r, then also puts a backslash before
            // each apostrophe, so it's becomes it\'s. Null or empty input gives an empty string.
            if(Utilities.IsNullOrEmpty (i))
              {
                return "";
              }
            i = Utilities.EscapeJson (i, r);
            char tmp = '\0';
            TextBuilder w = new TextBuilder();
            
            for (int j = 0; j < i.Length; j++)
              {
                tmp = i[j];
                switch(tmp)
                  {
                    case '\'':
                      w.Append('\\').Append(tmp);
                      break;
                    default:
                      w.Append(tmp);
                      break;
                  }
                }
            return w.ToString();
          }

        // Converts to a JSON string.
        public static string EscapeJson(string i)
          {
            return Utilities.EscapeJson (i, true);
          }

        // Converts to a JSON string.
        public static string EscapeJson(string i, bool r)
          {
            // Null or empty input gives an empty string without the surrounding quotes, even when
            // r is true.
            if(Utilities.IsNullOrEmpty (i))
              {
                return "";
              }
            char tmp = '\0', b = '\0';
            TextBuilder w = new TextBuilder();
            
            // r wraps the result in double quotes; the one-argument overload always sets it.
            if (r)
              {
                w.Append('"');
              }
            for (int j = 0; j < i.Length; j++)
              {
                // b holds the previous input character, so that "</" is written as "<\/" and for
                // example </script> comes out as <\/script>.
                b = tmp;
                tmp = i[j];
                switch(tmp)
                  {
                    case '\\':
                    case '"':
                      w.Append('\\').Append(tmp);
                      break;
                    case '/':
                      if (b == '<')
                        {
                          w.Append('\\');
                        }
                      w.Append(tmp);
                      break;
                    case '\b':
                      w.Append("\\b");
                      break;
                    case '\t':
                      w.Append("\\t");
                      break;
                    case '\n':
                      w.Append("\\n");
                      break;
                    case '\f':
                      w.Append("\\f");
                      break;
                    case '\r':
                      w.Append("\\r");
                      break;
                    default:
                      if (!(tmp >= ' ' && 
                        (
                          (tmp < '\u0080' || tmp >= '\u00a0') 
                          && (tmp < '\u2000' || tmp >= '\u2100')
                        )))
                        {
                          String hhhh = "000" + Utilities.LongToHex((long)tmp, 4, false);
                          w.Append("\\u").Append(StringUtil.Substring(hhhh, hhhh.Length - 4));
                        }
                      else
                        {
                          w.Append(tmp);
                        }
                      break;
                    }
                }
            if (r)
              {
                w.Append('"');
              }
            return w.ToString();
          }

        // Un-escape all characters from a JSON string.
        public static string UnescapeJson(string i)
          {
            return Utilities.UnescapeJson (i, false);
          }

        // Un-escape all characters from a JSON string.
        public static string UnescapeJson(string i, bool r)
          {
            // Null gives an empty string. The output buffer is as long as the input, which is
            // enough because each escape shrinks on decoding; j is the write index and k the read
            // index.
            if (i == null)
              {
                return "";
              }
            char[] ca = new char[i.Length];
            int j = 0, k = 0;
            while (k < i.Length)
              {
                char tmp = i[k];
                // A backslash as the very last character has nothing to escape and is copied as it
                // is.
                if (tmp == '\\' && k < (i.Length - 1))
                  {
                    char a = i[k + 1];
                    switch (a)
                      {
                        case '"':
                          ca[j] = '"';
                          j++;
                          k++;
                          break;
                        case '\\':
                          ca[j] = '\\';
                          j++;
                          k++;
                          break;
                        case '/':
                          ca[j] = '/';
                          j++;
                          k++;
                          break;
                        case 'b':
                          ca[j] = (char)8;
                          j++;
                          k++;
                          break;
                        case 'f':
                          ca[j] = (char)12;
                          j++;
                          k++;
                          break;
                        case 'n':
                          ca[j] = '\n';
                          j++;
                          k++;
                          break;
                        case 'r':
                          ca[j] = '\r';
                          j++;
                          k++;
                          break;
                        case 't':
                          ca[j] = '\t';
                          j++;
                          k++;
                          break;
                        default:
                          if (a == 'u' && k < (i.Length - 5))
                            {
                              char c1 = i[k + 2];
                              char c2 = i[k + 3];
                              char c3 = i[k + 4];
                              char c4 = i[k + 5];
                              if(
                                   Utilities.IsHexDigit (c1) 
                                && Utilities.IsHexDigit (c2) 
                                && Utilities.IsHexDigit (c3) 
                                && Utilities.IsHexDigit (c4)
                                )
                                {
                                  char cu = (char)(
                                      (Utilities.HexDigitValue (c1) << 12) + 
                                      (Utilities.HexDigitValue (c2) << 8) + 
                                      (Utilities.HexDigitValue (c3) << 4) + 
                                       Utilities.HexDigitValue (c4)
                                    );
                                  ca[j] = cu;
                                  j++;
                                  k += 5;
                                  break;
                                }
                            }
                          ca[j] = tmp;
                          j++;
                          break;
                  }
                }
                else
                  {
                    ca[j] = tmp;
                    j++;
                  }
                k++;
              }
            // With r set, one pair of surrounding double quotes is removed from the decoded text.
            // A lone quote stays, because j must be above 1. Since the check runs after decoding,
            // escaped quotes at both ends are removed as well.
            if (r && j > 1 && ca[0] == '"' && ca[j - 1] == '"')
              {
                return new String(ca, 1, j - 2);
              }
            return new String(ca, 0, j);
          }

        // Validates that the character is an hexadecimal digit.
        private static bool IsHexDigit(char i)
          {
            bool r;
	        if(
	              (i >= '0' && i <= '9')
	           || (i >= 'A' && i <= 'F')
               || (i >= 'a' && i <= 'f')
	          )
	          {
	            r = true;
	          }
	        else
	          {
                r = false;
	          }
            return r;
          }

        // Return the value equivalent to the hexa-decimal digit.
        private static int HexDigitValue(char i)
          {
        	// Maps a digit by its offset from '0': '7' gives 7; 'C' gives 67 - 48 = 19, then minus
        	// 7 is 12; 'c' gives 99 - 48 = 51, minus 32 and then 7 is 12. Only hex digits give
        	// meaningful values, and UnescapeJson checks them with IsHexDigit first.
        	int s = i - '0';
        	if(i >= 'a' && i <= 'f')
              {
                s -= 32;
              }
            if(s > 9)
              {
                s -= 7;
              }
            return s;
          }

        // Replace the matches of a regular expression.
        public static string RegexReplace(string i, string r, string w)
          {
            // Null or empty input is returned as is. Otherwise r is the pattern and w the
            // replacement, so "$1" in w refers to the first group.
            if (i == null || !(i.Length > 0))
              {
                return i;
              }
            return Regex.Replace(i, r, w);
          }

        // Parse the list of tokens.
        public static string[] SplitString(string i, string r)
          {
            // The second argument is the separator. Each token is trimmed, and empty tokens are
            // kept.
            return Utilities.SplitString (i, false, r);
          }

        // Parse the list of tokens.
        public static string[] SplitString(string i, bool r, string w)
          {
            return Utilities.SplitString (i, r, w, true);
          }

        // Parse the list of tokens.
        public static string[] SplitString(string i, bool r, string w, bool ag)
          {
            // r removes empty tokens, w is the separator string, and ag trims both the input and
            // each token. Trimming happens after the split too, so with r set "a; ;b" still gives
            // a blank token that trims to "": {"a", "", "b"}.
            if (i == null)
              {
                return null;
              }
            if (ag)
              {
                i = Utilities.TrimOrEmpty (i);
              }
            string[] ah = i.Split(new string[]{w}, 
              (r) ? (StringSplitOptions.RemoveEmptyEntries) : (StringSplitOptions.None)
              );
            if (ag)
              {
                ah = Utilities.TrimAll (ah);
              }
            return ah;
          }

        // Parse using a single character.
        public static string[] SplitChar(string i, char r)
          {
            // Keeps empty tokens but trims each one, so ("a, ,b", ',') gives {"a", "", "b"}.
            return Utilities.SplitChar (i, false, r, false);
          }

        // Parse using a single character.
        public static string[] SplitCsv(string i, bool r)
          {
            // Splits on commas with trimming and without escape handling; r drops empty tokens.
            return Utilities.SplitChar (i, r, ',', false);
          }

        // Parse using a single character.
        public static string[] SplitChar(string i, bool r, char w)
          {
            return Utilities.SplitChar (i, r, w, false);
          }

        // Parse using a single character.
        public static string[] SplitChar(string i, bool r, char w, bool ag)
          {
            // Trimming is always on in this overload; ag switches on backslash escapes.
            return Utilities.SplitChar (i, r, w, ag, true);
          }

        // Parse using a single character.
        public static string[] SplitChar(string i, bool r, char w, bool ag, bool ah)
          {
            return Utilities.SplitChars (i, r, new char[]{w}, ag, ah);
          }

        // Parse the list tokens.
        public static string[] SplitChars(string i, bool r, char[] w, bool ag, bool ah)
          {
            // r drops empty tokens, w holds the separator characters, ag enables backslash
            // escapes, and ah trims the input and every token. Null input gives null.
            if(i == null)
              {
                return null;
              }
            // With no separators, the whole string, trimmed when ah is set, is the only token;
            // there are no tokens when it is empty and r is set.
            if(w == null || w.Length == 0)
              {
                if(ah)
                  {
                    i = Utilities.TrimOrEmpty (i);
                  }
                if(r && Utilities.IsNullOrEmpty (i))
                  {
                    return (new string[]{});
                  }
                return (new string[]{i});
              }
            if(!ag && w.Length == 1)
              {
                if(ah)
                  {
                    i = Utilities.TrimOrEmpty (i);
                  }
                // Faster to use the built-in split when it is a single character.
                string[] ai = i.Split(w, (r) ? (StringSplitOptions.RemoveEmptyEntries) : (StringSplitOptions.None));
                if(ah)
                  {
                    ai = Utilities.TrimAll (ai);
                  }
                return ai;
              }
            // Several separator characters, or escape handling, need the character-by-character
            // scan below.
            ExpressionList<string> al = new ExpressionList<string>();
            TextBuilder am = new TextBuilder();
            if(ah)
              {
                i = Utilities.TrimOrEmpty (i);
              }
            bool ap = false;
            for(int aq = 0; aq < i.Length; aq++)
              {
                char c = i[aq];
                bool b = false;
                for(int av = 0; !b && av < w.Length; av++)
                  {
                    if(c == w[av])
                      {
                        b = true;
                      }
                  }
                // ap is true right after an odd run of backslashes. A separator seen while ap is
                // true is kept as text, and the escaping backslash is not copied: a\,b split on
                // ',' gives the single token a,b. A doubled backslash gives one literal backslash
                // and does not escape what follows.
                if(ag && c == '\\')
                  {
                    ap = !ap;
                  }
                if(b && !ap)
                  {
                    string aw = am.ToString();
                    if(!(r && Utilities.IsNullOrEmpty (aw)))
                      {
                        al.Add(ah ? Utilities.TrimOrEmpty (aw) : aw);
                      }
                    am = new TextBuilder();
                    continue;
                  }
                if(c != '\\' || !ap)
                  {
                    am.Append(c);
                    ap = false;
                  }
              }
            // The last token is added after the loop, so "a,b," ends with an empty token unless r
            // is set.
            if(!(r && Utilities.IsNullOrEmpty (am.ToString())))
              {
                al.Add(ah ? Utilities.TrimOrEmpty (am.ToString()) : am.ToString());
              }
            return al.ToTypedArray(typeof(string));
          }

        /// <summary>
        /// The reverse of the escape handling in SplitChars: a backslash goes in front of each
        /// backslash and each occurrence of the separator's first character, so a,b with ","
        /// becomes a\,b. Only r[0] is used, so a separator of several characters is escaped by its
        /// first character alone.
        /// </summary>
        private static string EscapeDelimiter(string i, string r)
          {
            if (i == null)
              {
                return null;
              }
            TextBuilder w = new TextBuilder();
            for(int j = 0; j < i.Length; j++)
              {
                char c = i[j];
                if(c == '\\' || c == r[0])
                  {
                    w.Append('\\');
                  }
                w.Append(c);
              }
            return w.ToString();
          }

        // Join the strings.
        public static string JoinStrings(string i, string[] r)
          {
            return Utilities.JoinStrings (i, r, 0, (r != null) ? (r.Length) : (0), false);
          }

        // Join the strings.
        public static string JoinStrings(string i, string[] r, int w, int ag, bool ah)
          {
            if (r == null)
              {
                return "";
              }
            ag = Math.Min(ag, r.Length - w);
            TextBuilder ai = new TextBuilder();
            while(w < ag)
              {
                string al = r[w];
                // With ah set, each item is escaped by EscapeDelimiter so that SplitChars with
                // escapes on can recover the items. The separator is written only between items,
                // never after the last one.
                if(ah)
                  {
                    al = Utilities.EscapeDelimiter (al, i);
                  }
                ai.Append(al);
                if(w < ag - 1)
                  {
                    ai.Append(i);
                  }
                w++;
              }
            return ai.ToString();
          }

        // Returns the string for the bytes, using the default encoding.
        public static string BytesToString(byte[] i)
          {
        	return Utilities.BytesToString (i, 0, i.Length);
          }

        // Returns the string for a portion of the bytes, using the default encoding.
        public static string BytesToString(byte[] i, int r, int w)
          {
        	// Encoding.Default depends on the platform and runtime. ASCII bytes, such as the
        	// output of BytesToHex, decode the same under all of them.
        	return Encoding.Default.GetString (i, r, w);
          }

        // Returns a new byte array, with the number written in it.
        public static byte[] LongToBytes(long i, int r)
          {
        	// r is the byte count. The number is stored most significant byte first, and bits
        	// beyond r bytes are dropped: (0x0102, 4) gives 00 00 01 02 and (0x0102, 1) gives 02.
        	byte[] s = new byte[r];
            Utilities.WriteLongBytes (i, s, 0, r);
            return s;
          }

        // Writes the number in the specified portion of the byte array.
        public static void WriteLongBytes(long i, byte[] r, int w, int ag)
          {
            // Fills r[w] through r[w + ag - 1] from the last position backwards, taking the lowest
            // byte of m each time and then shifting m right by eight. The shift keeps the sign, so
            // a negative number fills the leading bytes with 0xFF: -1 with ag = 2 gives FF FF.
            long m = i;
            int j = w + ag - 1;
            while (j >= w)
              {
                r[j] = (byte)(m & 0xFF);
                j--;
                m >>= 8;
              }
          }

        // This will dump any number into a string.
        public static string LongToHex(long i, int r, bool w)
          {
          	// Gives 2*r hex digits, most significant first: (255, 2, false) gives 00ff, and w =
          	// true selects uppercase digits.
          	return Utilities.BytesToString (BytesToHex (LongToBytes(i, r), w));
          }

        // Makes the bytes into something Displayable.
        public static byte[] BytesToHex(byte[] i, bool r)
          {
        	return Utilities.BytesToHex (i, 0, i.Length, r);
          }

        // Transform a whole portion of bytes into a string. We use this for
        // hashing, or for transmitting encrypted data.
        public static byte[] BytesToHex(byte[] i, int r, int w, bool ag)
          {
            // The count w is clamped to the bytes left after offset r. The result holds two ASCII
            // hex-digit bytes per input byte.
            if (r + w > i.Length)
              {
                w = i.Length - r;
              }
            byte[] ah = new byte[w*2];
            Utilities.EncodeHex (i, r, ah, 0, w, ag);
            return ah;
          }

        // Transform a whole portion of bytes into a string. We use this for
        // hashing, or for transmitting encrypted data.
        public static int EncodeHex(byte[] i, int r, byte[] w, int ag, int ah, bool ai)
          {
            // Both the input range and the room left in w after offset ag limit the count ah. The
            // return value is the number of bytes written, 2 * ah.
            if (r + ah > i.Length)
              {
                ah = i.Length - r;
              }
            if (ag + ah*2 > w.Length)
              {
                ah = (w.Length - ag) / 2;
              }
            char[] al;
            if (ai == false)
              {
                al = Utilities.LowerHexDigits;
              }
            else
              {
                al = Utilities.UpperHexDigits;
              }
            int am = r + ah;
            while (r < am)
              {
                byte b = i[r];
                // High nibble first: 0xAB gives 'a' then 'b', or 'A' then 'B' when ai is true.
                w[ag++] = (byte)(al[(b >> 4) & 0xF]);
                w[ag++] = (byte)(al[(b) & 0xF]);
                r++;
              }
            return ah * 2;
          }

        // Convert hexa to a long number.
        internal static long ParseHexLong(string i)
          {
            // Takes hex digits without a 0x prefix. NumberStyles.HexNumber allows surrounding
            // whitespace; any other character makes long.Parse throw a FormatException.
            return long.Parse (i, NumberStyles.HexNumber);
          }

        // Escape UTF-8 character codes into HTML entity references.
        // @param data input character data to be escaped
        // @param oneLine convert CRLFs and TABs to SPACEs? (XHTML requirement)
        // @return string HTML escaped.
        public static string EscapeXmlAttribute(string i, bool r)
          {
            // With r set, a space that directly follows a written space is dropped, so a run keeps
            // every other space: two spaces become one and four become two. Only ' ' itself is
            // affected; tabs and line breaks go through the else branch unchanged.
            TextBuilder s = new TextBuilder(i.Length);
            bool k = false;
            int l = i.Length;
            string r2;
            for (int j = 0; j < l; j++)
              {
                char c = i[j];
                if (c == ' ' && r)
                  {
                    if (k)
                      {
                        k = false;
                        // skip duplicate spaces if the last space was also an inserted one
                        s.Append("");
                      }
                    else
                      {
                        k = true;
                        s.Append(' ');
                      }
                  }
                else
                  {
                    k = false;
                    // Double quote, ampersand, less-than and greater-than get named entities; the
                    // apostrophe is not escaped by this method.
                    if (c == '\"')
                      {
                        s.Append ("&quot;");
                      }
                    else if (c == '&')
                      {
                        s.Append ("&amp;");
                      }
                    else if (c == '<')
                      {
                        s.Append ("&lt;");
                      }
                    else if (c == '>')
                      {
                        s.Append ("&gt;");
                      }
                    else
                      {
                        // Characters from U+00A0 up become decimal references, such as &#233; for
                        // U+00E9. Control characters below 0xA0 are copied unchanged.
                        int i2 = c & 0xffff;
                        if (i2 < 0xa0)
                          {
                            s.Append(c);
                          }
                        else
                          {
                            s.Append("&#");
                            s.Append (Utilities.IntToString (i2));
                            s.Append(';');
                          }
                      }
                  }
              }
            r2 = s.ToString();
            return r2;
          }

        // Replace HTML entities to their values.
        public static string UnescapeXmlEntities(string has)
          {
            // Text without '&' is returned as it is. Otherwise a small state machine runs: after
            // '&', characters collect in w until ';', and then the collected name is decoded.
            if (has.IndexOf('&') == -1)
              {
                return has;
              }
            TextBuilder bg = new TextBuilder();
            TextBuilder w = new TextBuilder();
            bool ag = false;
            for (int j = 0; j < has.Length; j++)
              {
                char c = has[j];
                if (ag)
                  {
                    if (c == ';')
                      {
                        string content = w.ToString();
                        // found entity reference
                        if (content.StartsWith ("#"))
                          {
                            content = StringUtil.Substring (content, 1);
                            if (content.StartsWith ("x"))
                              {
                                content = StringUtil.Substring (content, 1);
                                bg.Append((char)Convert.ToUInt32 (content, 16));
                              }
                            else
                              {
                                bg.Append((char)int.Parse(content));
                              }
                          }
                        else if (StringUtil.EqualsIgnoreCase (content, "lt"))
                          {
                            bg.Append('<');
                          }
                        else if (StringUtil.EqualsIgnoreCase (content, "gt"))
                          {
                            bg.Append('>');
                          }
                        else if (StringUtil.EqualsIgnoreCase (content, "apos"))
                          {
                            bg.Append('\'');
                          }
                        else if (StringUtil.EqualsIgnoreCase (content, "quot"))
                          {
                            bg.Append('"');
                          }
                        else if (StringUtil.EqualsIgnoreCase (content, "amp"))
                          {
                            bg.Append('&');
                          }
                        else if (StringUtil.EqualsIgnoreCase (content, "gt"))
                          {
                            bg.Append('>');
                          }
                        ag = false;
                        w.SetLength(0);
                      
                      }
                    else
                      {
                        w.Append(c);
                      }
                  }
                else if (c == '&')
                  {
                    ag = true;
                  }
                else
                  {
                    bg.Append(c);
                  }
              }
            // An entity still open at the end, as in "a&b", is written back without its '&', which
            // gives "ab".
            if (w.GetLength() > 0)
              {
                bg.Append(w.ToString());
              }
            return bg.ToString();
          }

        // Encodes the UTF-8 bytes of a string into Base64 from RFC2045.
        public static string EncodeBase64(string i)
          {
            // Null text gives null bytes from GetEncodedBytes, and EncodeBase642 turns those into
            // an empty string.
            return Utilities.EncodeBase642(Utilities.GetEncodedBytes (i, "utf-8"));
          }

        // Encodes a byte array into a Base64 string from RFC2045.
        public static string EncodeBase642(byte[] i)
          {
            if (!(i != null && i.Length > 0))
              {
                return "";
              }
            // The encoder returns only ASCII bytes, so reading them as UTF-8 gives the Base64 text
            // unchanged.
            return Utilities.BytesToUtf8 (Utilities.EncodeBase64 (i));
          }

        // Encodes a byte array into Base64 UTF8 from RFC2045.
        public static byte[] EncodeBase64(byte[] i)
          {
            return Utilities.EncodeBase64 (i, false);
          }

        // Encodes a byte array into Base64 from RFC2045, or base64url from
        // RFC4648 without padding.
        public static byte[] EncodeBase64(byte[] i, bool r)
          {
            // w is a capacity guess of four characters per three bytes plus one spare group; for
            // example 5 bytes reserve 8. r selects the URL-safe alphabet, which also leaves out
            // the '=' padding.
            int w = ((i.Length/3)+1)*4;
            ByteBuilder2 ag = new ByteBuilder2(w);
            char[] ah = new char[64];
            int ai = 0;
            ah[ai++] = 'A'; ah[ai++] = 'B'; ah[ai++] = 'C'; ah[ai++] = 'D';
            ah[ai++] = 'E'; ah[ai++] = 'F'; ah[ai++] = 'G'; ah[ai++] = 'H';
            ah[ai++] = 'I'; ah[ai++] = 'J'; ah[ai++] = 'K'; ah[ai++] = 'L';
            ah[ai++] = 'M'; ah[ai++] = 'N'; ah[ai++] = 'O'; ah[ai++] = 'P';
            ah[ai++] = 'Q'; ah[ai++] = 'R'; ah[ai++] = 'S'; ah[ai++] = 'T';
            ah[ai++] = 'U'; ah[ai++] = 'V'; ah[ai++] = 'W'; ah[ai++] = 'X';
            ah[ai++] = 'Y'; ah[ai++] = 'Z'; ah[ai++] = 'a'; ah[ai++] = 'b';
            ah[ai++] = 'c'; ah[ai++] = 'd'; ah[ai++] = 'e'; ah[ai++] = 'f';
            ah[ai++] = 'g'; ah[ai++] = 'h'; ah[ai++] = 'i'; ah[ai++] = 'j';
            ah[ai++] = 'k'; ah[ai++] = 'l'; ah[ai++] = 'm'; ah[ai++] = 'n';
            ah[ai++] = 'o'; ah[ai++] = 'p'; ah[ai++] = 'q'; ah[ai++] = 'r';
            ah[ai++] = 's'; ah[ai++] = 't'; ah[ai++] = 'u'; ah[ai++] = 'v';
            ah[ai++] = 'w'; ah[ai++] = 'x'; ah[ai++] = 'y'; ah[ai++] = 'z';
            ah[ai++] = '0'; ah[ai++] = '1'; ah[ai++] = '2'; ah[ai++] = '3';
            ah[ai++] = '4'; ah[ai++] = '5'; ah[ai++] = '6'; ah[ai++] = '7';
            ah[ai++] = '8'; ah[ai++] = '9';
            if (r == true)
              {
                ah[ai++] = '-';
                ah[ai++] = '_';
              }
            else
              {
                ah[ai++] = '+';
                ah[ai++] = '/';
              }
            // Each full group of three bytes becomes four characters, taking the 24 bits six at a
            // time: "Man" (4D 61 6E) gives TWFu.
            int al = 0;
            byte[] am;
            while (al < i.Length)
              {
                // One leftover byte gives two characters plus "==", and two leftover bytes give
                // three characters plus "="; with r set the padding is left off. For "M" alone,
                // 0x4D >> 2 = 19 gives 'T' and (0x4D << 4) & 0x30 = 16 gives 'Q', so the result is
                // TQ==.
                if ((i.Length - al) == 1)
                  {
                    ag.AppendByte ((byte) ah[(i[al] >> 2) & 0x3f]);
                    ag.AppendByte ((byte)ah[(i[al] << 4) & 0x30]);
                    if (r == false)
                      {
                        ag.AppendByte ((byte)'=');
                        ag.AppendByte ((byte)'=');
                      }
                    break;
                  }
                else if ((i.Length - al) == 2)
                  {
                    ag.AppendByte ((byte)ah[(i[al] >> 2) & 0x3f]);
                    ag.AppendByte ((byte)ah[((i[al] << 4) & 0x30) + ((i[al + 1] >> 4) & 0xf)]);
                    ag.AppendByte ((byte)ah[(i[al + 1] << 2) & 0x3c]);
                    if (r == false)
                      {
                        ag.AppendByte ((byte)'=');
                      }
                    break;
                  }
                else
                  {
                    ag.AppendByte ((byte)ah[(i[al] >> 2) & 0x3f]);
                    ag.AppendByte ((byte)ah[((i[al] << 4) & 0x30) + ((i[al + 1] >> 4) & 0xf)]);
                    ag.AppendByte ((byte)ah[((i[al + 1] << 2) & 0x3c) + ((i[al + 2] >> 6) & 0x3)]);
                    ag.AppendByte ((byte)ah[(i[al + 2]) & 0x3f]);
                  }
                al += 3;
              }
            am = ag.ToArray();
            return am;
          }

        // Decodes a Base64 string from RFC2045 into UTF-8 text.
        public static string DecodeBase64String(string i)
          {
            // Empty input gives an empty string, and the decoded bytes are read as UTF-8.
            if (Utilities.IsNullOrEmpty (i))
              {
                return "";
              }
            byte[] s = Utilities.DecodeBase64(i);
            return Utilities.BytesToEncodedString (s, "utf-8");
          }

        // Decodes a base64 string into a byte array.
        public static byte[] DecodeBase64(string i)
          {
            // Null or empty text gives null rather than an empty array. Any failure, including the
            // invalid-character error from the byte decoder, is wrapped again in a new
            // LocalizedFailure.
            if (Utilities.IsNullOrEmpty (i))
              {
                return null;
              }
            try
              {
                return Utilities.DecodeBase64 (Utilities.GetUtf8Bytes(i));
              }
            catch(Exception w)
              {
                throw new LocalizedFailure(w);
              }
          }

        // Decodes a base64 byte array into a byte array.
        public static byte[] DecodeBase64(byte[] i)
          {
            return Utilities.DecodeBase64 (i, false);
          }

        // Decodes a base64 byte array into a byte array.
        public static byte[] DecodeBase64(byte[] i, bool r)
          {
            // ai maps each ASCII code to its six-bit value. -1 marks a rejected character, and 99
            // is the marker this method uses for a missing sextet. w collects one group of four
            // values, and the output capacity is three quarters of the input length.
            sbyte[] w = new sbyte[4];
            int ag = (int)(i.Length * 0.75);
            ByteBuilder2 ah = new ByteBuilder2(ag);
            sbyte[] ai = new sbyte[128];
            int al = 0;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = 62;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = 63;
            ai[al++] = 52; ai[al++] = 53; ai[al++] = 54; ai[al++] = 55;
            ai[al++] = 56; ai[al++] = 57; ai[al++] = 58; ai[al++] = 59;
            ai[al++] = 60; ai[al++] = 61; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = 99; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = 0; ai[al++] = 1; ai[al++] = 2;
            ai[al++] = 3; ai[al++] = 4; ai[al++] = 5; ai[al++] = 6;
            ai[al++] = 7; ai[al++] = 8; ai[al++] = 9; ai[al++] = 10;
            ai[al++] = 11; ai[al++] = 12; ai[al++] = 13; ai[al++] = 14;
            ai[al++] = 15; ai[al++] = 16; ai[al++] = 17; ai[al++] = 18;
            ai[al++] = 19; ai[al++] = 20; ai[al++] = 21; ai[al++] = 22;
            ai[al++] = 23; ai[al++] = 24; ai[al++] = 25; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = -1; ai[al++] = -1; ai[al++] = -1;
            ai[al++] = -1; ai[al++] = 26; ai[al++] = 27; ai[al++] = 28;
            ai[al++] = 29; ai[al++] = 30; ai[al++] = 31; ai[al++] = 32;
            ai[al++] = 33; ai[al++] = 34; ai[al++] = 35; ai[al++] = 36;
            ai[al++] = 37; ai[al++] = 38; ai[al++] = 39; ai[al++] = 40;
            ai[al++] = 41; ai[al++] = 42; ai[al++] = 43; ai[al++] = 44;
            ai[al++] = 45; ai[al++] = 46; ai[al++] = 47; ai[al++] = 48;
            ai[al++] = 49; ai[al++] = 50; ai[al++] = 51;
            // The URL-safe variant rejects '+' and '/' and takes '-' and '_' as the values 62 and
            // 63.
            if (r == true)
              {
                ai['+'] = -1;
                ai['/'] = -1;
                ai['-'] = 62;
                ai['_'] = 63;
              }
            int am = 0;
            bool ap = true;
            while (ap && am < i.Length)
              {
                int aq = 0;
                while (aq < 4)
                  {
                    // When the input runs out in the middle of a group, the remaining slots get
                    // the marker and the outer loop ends. So unpadded input such as QQ still
                    // decodes, here to the single byte 0x41.
                    if (am >= i.Length)
                      {
                        for (; aq < 4; aq++)
                          {
                            w[aq] = 99;
                          }
                        ap = false;
                        break;
                      }
                    int b = i[am++];
                    // Bytes of 128 and above fall outside the table and throw, like any other
                    // unknown character. Carriage return, line feed, space and tab are skipped, so
                    // Base64 split across lines still decodes.
                    if (b < ai.Length && ai[b] >= 0)
                      {
                        w[aq++] = ai[b];
                      }
                    else if (!(b == '\r' || b == '\n' || b == ' ' || b == '\t'))
                      {
                        throw new LocalizedFailure("Invalid character in base64 data.");
                      }
                  }
                // A group that starts with the marker carries no data, as when the input ends
                // exactly on a group boundary.
                if (w[0] == 99)
                  {
                    break;
                  }
                int av;
                // If the fourth value is the marker, the group yields one byte when the third is
                // the marker too and two bytes otherwise. A group with a real fourth value yields
                // three bytes.
                if (w[3] == 99)
                  {
                    av = (w[2] == 99) ? (1) : (2);
                  }
                else
                  {
                    av = 3;
                  }
                switch (av)
                  {
                    case 1:
                      // The 24 bits are split into bytes again: the first byte is the six bits of
                      // w[0] plus the top two bits of w[1], and so on. & 255 drops the extra high
                      // bits left by the shifts.
                      ah.AppendByte((byte)((w[0] << 2 | w[1] >> 4) & 255));
                      break;
                    case 2:
                      ah.AppendByte((byte)((w[0] << 2 | w[1] >> 4) & 255));
                      ah.AppendByte((byte)((w[1] << 4 | w[2] >> 2) & 255));
                      break;
                    case 3:
                      ah.AppendByte((byte)((w[0] << 2 | w[1] >> 4) & 255));
                      ah.AppendByte((byte)((w[1] << 4 | w[2] >> 2) & 255));
                      ah.AppendByte((byte)((w[2] << 6 | (byte)w[3]) & 255));
                      break;
                  }
              }
            return ah.ToArray();
          }

        // Replace the occurrences and well as returns the original string when
        // it is an empty string.
        public static string ReplaceIfNotEmpty(string i, string r, string w)
          {
            // Null or empty input comes back as it is, so a null string does not throw here.
            if(Utilities.IsNullOrEmpty (i))
              {
                return i;
              }
            return i.Replace(r, w);
          }

        // Trim the trailing white space, returning the original string when
        // it is an empty string.
        public static string TrimTrailing(string i)
          {
            if(Utilities.IsNullOrEmpty (i))
              {
                return i;
              }
            return i.TrimEnd();
          }

        // Trim the leading white space.
        public static string TrimLeading(string i)
          {
            if(Utilities.IsNullOrEmpty (i))
              {
                return i;
              }
            return i.TrimStart();
          }

        // Escape the characters that have a meaning in a regular expression.
        public static string EscapeRegex(string i)
          {
            if(Utilities.IsNullOrEmpty (i))
              {
                return i;
              }
            // Regex.Escape escapes regex metacharacters and whitespace, so a.b becomes a\.b.
            return Regex.Escape(i);
          }

        // Sort some strings.
        public static string[] SortStrings(string[] i)
          {
            return Utilities.SortStrings (i, false);
          }

        // Sort some strings.
        public static string[] SortStrings(string[] i, bool r)
          {
            // Sorts in place and returns the same array. With r set, ordinal order puts "B" before
            // "a"; otherwise the default string comparer follows the current culture, which puts
            // "a" before "B".
            if(i == null || i.Length == 0)
              {
                return i;
              }
            if(r)
              {
                Array.Sort<string>(i, StringComparer.Ordinal);
              }
            else
              {
                Array.Sort<string>(i);
              }
            return i;
          }

        // Format the string with the values.
        public static string FormatWith(string i, params string[] r)
          {
            return FormatWith(i, r, true);
          }

        // Only format when the string is not empty.
        public static string FormatWith(string i, string[] r, bool w)
          {
            // Null or empty format text gives an empty string. Otherwise String.Format fills {0},
            // {1} and so on from r, and throws a FormatException when a placeholder index is
            // beyond the end of r.
            if(Utilities.IsNullOrEmpty (i))
              {
                return "";
              }
            return String.Format(i, r);
          }

        // Returns the byte array equivalent to the input string.
        public static byte[] GetUtf8Bytes(string i)
          {
        	return Utilities.GetEncodedBytes (i, "utf-8");
          }

        // Returns the byte array equivalent to the input string.
        public static byte[] GetEncodedBytes(string i, string r)
          {
            // Null gives null. An unknown encoding name or an encoding failure is wrapped in a
            // LocalizedFailure that holds the original exception.
            if (i == null)
              {
                return null;
              }
            try
              {
                return Encoding.GetEncoding(r).GetBytes(i);
              }
            catch(Exception e)
              {
                throw new LocalizedFailure(e);
              }
          }

        // Returns the full string back from the byte arrays.
        public static string BytesToUtf8(byte[] i)
          {
            if (i == null)
              {
                return null;
              }
            return BytesToUtf8 (i, 0, i.Length);
          }

        // Returns the full string back from the byte arrays.
        public static string BytesToUtf8(byte[] i, int r, int w)
          {
            // A LocalizedFailure from decoding, such as for an offset or count outside the array,
            // is caught and an empty string is returned instead.
            string s = "";
            try
              {
                s = Utilities.BytesToEncodedString (i, r, w, "utf-8");
              }
            catch(LocalizedFailure)
              {
              }
            return s;
          }

        // Returns the full string back from the byte arrays.
        public static string BytesToEncodedString(byte[] i, string r)
          {
            if (i == null)
              {
                return null;
              }
            return Utilities.BytesToEncodedString (i, 0, i.Length, r);
          }

        // Returns the full string back from the byte arrays.
        public static string BytesToEncodedString(byte[] i, int r, int w, string ag)
          {
            if (i == null)
              {
                return null;
              }
            try
              {
                return Encoding.GetEncoding(ag).GetString(i, r, w);
              }
            catch(Exception e)
              {
                throw new LocalizedFailure(e);
              }
          }

        // Removes the rtk key from a connection string.
        public static string RemoveRtkSegment(string i)
          {
            // The search runs on a lowercased copy, so it ignores case, and the positions found
            // there are applied to the original text. Everything from the first "rtk" through the
            // next ';' is removed: Server=s;RTK=abc;Port=1 gives Server=s;Port=1. Without a later
            // ';' the text is cut at "rtk", so Server=s;RTK=abc gives Server=s;.
            string s = i.ToLower();
            int j = s.IndexOf("rtk");
            if (j != -1)
              {
                string u = StringUtil.Substring(s, j);
                int k = u.IndexOf(";");
                if (k == -1)
                  {
                    return StringUtil.Substring(i, 0, j);
                  }
                return StringUtil.Substring (i, 0, j) + StringUtil.Substring (i, j + k + 1);
              }
            return i;
          }

        // Rebuilds a semicolon separated connection string without the rtk
        // property and with the secret values masked.
        private static string FilterConnectionString(string i, bool r)
          {
            // Pairs are split on ';' and trimmed. A pair is dropped when it has no '=' after its
            // first character, when its key is "rtk" in any case, or when its value is empty. The
            // kept pairs are joined again with ';'.
            TextBuilder w = new TextBuilder();
            string[] ag = Utilities.SplitString(i, ";");
            foreach(string ah in ag)
              {
                int ai = ah.IndexOf('=');
                if(ai > 0)
                  {
                    string al = StringUtil.Substring (ah, 0, ai);
                    if(al.ToLower().Equals("rtk") || !(ah.Length > (ai+1)))
                      {
                        continue;
                      }
                    if(w.GetLength() > 0)
                      {
                        w.Append(";");
                      }
                    w.Append(al).Append("=");
                    // With r set, a key containing "cacheconnection" holds a nested connection
                    // string, which only has its rtk part removed. Every other value goes through
                    // MaskSecret, so User=a;Password=x;RTK=k gives User=a;Password=*****.
                    if(r && al.ToLower().Contains("cacheconnection"))
                      {
                        w.Append(Utilities.RemoveRtkSegment(StringUtil.Substring (ah, ai+1)));
                      }
                    else
                      {
                        w.Append(Utilities.MaskSecret(al, StringUtil.Substring (ah, ai+1), null));
                      }
                  }
              }
            return w.ToString();
          }

        // Removes the rtk property from the connection string and masks its secret values.
        public static string RebuildConnectionString(string i, bool r)
          {
            return Utilities.FilterConnectionString (i, r);
          }

        public static string RebuildConnectionString(string i)
          {
            return Utilities.FilterConnectionString (i, false);
          }

        // Masks the value when the property name denotes a password or another secret.
        public static string MaskSecret(string i, string r, string[] w)
          {
            // The key is lowercased first. A key containing "rtk" gets an empty value. A key that
            // matches an entry of w through EqualsIgnoreCase, or that contains pwd, password,
            // accesstoken, companyid or secret, has its value masked. A masked value that starts
            // with a double quote gets the quoted mask, and an empty value stays empty.
            string ag = i.ToLower();
            if(ag.Contains("rtk"))
              {
                return "";
              }
            bool ah = false;
            for(int ai = 0; w != null && ai < w.Length; ai++)
              {
                if(Utilities.EqualsIgnoreCase (ag, w[ai]))
                  {
                    ah = true;
                    break;
                  }
              }
            if(ah || ag.Contains("pwd") || ag.Contains("password") || ag.Contains("accesstoken") || ag.Contains("companyid") || ag.Contains("secret"))
              {
                if(!Utilities.IsNullOrEmpty (r))
                  {
                    if(r[0] == '"')
                      {
                        return "\"*****\"";
                      }
                    return "*****";
                  }
                return r;
              }
            return r;
          }

        // Return an error message out of an exception.
        public static string GetMessage(Exception i)
          {
            return i.Message;
          }

        // Return the stack trace from an exception.
        public static string GetStackTrace(Exception i)
          {
            return i.StackTrace;
          }

        // Return the file.service from an execution engine.
        public static FileService GetFileService(ElementFactory i)
          {
            // The service is looked up under the name "file.service". A missing service raises
            // LocalizedFailure, while a service of another type fails the cast with
            // InvalidCastException.
            FileService s = (FileService)i.GetService("file.service");
            if(s == null)
              {
                throw new LocalizedFailure("The Service 'file.service' can not be found.");
              }
            return s;
          }

        // Returns true if the first date is strictly after the second.
        public static bool IsAfter(DateTime i, DateTime r)
          {
        	return i.CompareTo(r) > 0;
          }

        // Returns true if the first date is strictly before the second.
        public static bool IsBefore(DateTime i, DateTime r)
          {
        	return i.CompareTo(r) < 0;
          }

        // Returns a date from a string.
        public static DateTime ParseDate(string i)
          {
        	return Utilities.ParseDate (i, false);
          }

        // Update it to match any format possible.
        public static DateTime ParseDate(string i, bool r)
          {
          	return Utilities.ParseDate (i, r, null, CultureInfo.InvariantCulture);
          }

        // Update it to match any format possible.
        public static DateTime ParseDate(string i, bool r, string w, IFormatProvider ag)
          {
            // Parsing tries these steps in order: the exact formats listed in w, separated by ';';
            // DateTime.TryParse with provider ag; a positive all-digit string read as a Windows
            // file time in UTC and converted to local time; and finally DateParser.Parse, which
            // gets any text the earlier steps did not handle.
            DateTime ah = new DateTime ();
            if(Utilities.IsNullOrEmpty (w) == false)
              {
                // SplitString drops empty entries between the semicolons and trims each format.
                if(DateTime.TryParseExact (i, Utilities.SplitString (w, true, ";"), ag, DateTimeStyles.None, out ah))
                  {
                    return ah;
                  }
              }
            if(DateTime.TryParse (i, ag, DateTimeStyles.None, out ah))
              {
                return ah;
              }
            // Failures in the file-time step, such as a digit string too long for a long or a
            // number too large for DateTime, are caught, so DateParser.Parse still gets the text.
            try
              {
                if(Utilities.IsAllDigits(i))
                  {
                    long l = Utilities.ParseLong (i, -1L);
                    if(l > 0)
                      {
                        return DateTime.FromFileTimeUtc (l).ToLocalTime();
                      }
                  }
              }
            catch(Exception)
              {
              }
            return DateParser.Parse (i, ag);
          }

        // Tells if the string contains only digits.
        public static bool IsAllDigits(string i)
          {
          	// Char.IsDigit accepts any Unicode decimal digit, not only '0' to '9'. Empty input
          	// gives false.
          	if(Utilities.IsNullOrEmpty (i))
          	  {
          	  	return false;
          	  }
          	for(int j = 0; j < i.Length; j++)
          	  {
          	  	if(Char.IsDigit (i[j]) == false)
          	  	  {
          	  	  	return false;
          	  	  }
          	  }
          	return true;
          }

        // Gets a date as a string in RFC1123 format.
        public static string ToRfc1123String(DateTime i)
          {
            // The "r" format does not convert time zones, so the value is made UTC first; the text
            // always ends in GMT.
            return i.ToUniversalTime().ToString("r");
          }

        // Gets a date as a string in the provided format.
        public static string FormatDate(DateTime i, string r)
          {
            // A null or empty format uses the default ToString. "file" in any case gives the UTC
            // file time as a decimal number, "r" or "R" gives RFC 1123 text in UTC, and anything
            // else is passed to DateTime.ToString as a standard or custom format.
            if (String.IsNullOrEmpty (r))
              {
                return i.ToString();
              }
            if (r.ToLower().Equals ("file"))
              {
                return Utilities.LongToString (i.ToUniversalTime().ToFileTimeUtc());
              }
            if (r.Equals ("r") || r.Equals ("R"))
              {
                return Utilities.ToRfc1123String (i);
              }
            return i.ToString(r);
          }

        // Quotes the string to make a csv ready field if there is any need to make it safe.
        public static string QuoteCsv(string i)
          {
            return Utilities.QuoteCsv (i, ",", true);
          }

        // Quotes the string to make a csv ready field if there is any need to make it safe.
        public static string QuoteCsv(string i, string r, bool w)
          {
            // Embedded quotes are doubled first. The field is then quoted when w forces it or when
            // it holds a quote, the separator r or Utilities.NewLine, so say "hi" becomes "say
            // ""hi""". Null or empty input gives an empty string without quotes, even when w is
            // true.
            string ag = "\"";
            if(Utilities.IsNullOrEmpty (i))
              {
                return "";
              }
            i = i.Replace(ag, ag + ag);
            if(w || i.IndexOf(ag) != -1 || i.IndexOf(r) != -1 || i.IndexOf(Utilities.NewLine) != -1)
              {
                return ag + i + ag;
              }
            return i;
          }

        // Dumps a bi-dimensional array to csv format.
        public static string ToCsv(ObjectList i, string r, bool w)
          {
            // i is a list of rows, and each row is an ObjectList of cells. Cells are joined with
            // r, and every row, the last one included, ends with Environment.NewLine. Cells follow
            // the QuoteCsv rules, and a null cell is written as empty text, quoted when w is set.
            string ag = "\"";
            string ah = System.Environment.NewLine;
            TextBuilder ai = new TextBuilder();
            for(int j = 0; j < i.GetCount(); j++)
              {
                ObjectList k = (ObjectList)i.PeekAt(j);
                bool al = true;
                for(int am = 0; am < k.GetCount(); am++)
                  {
                    object ap = k.PeekAt(am);
                    if(!al)
                      {
                        ai.Append(r);
                      }
                    al = false;
                    string aq = "";
                    if(ap != null)
                      {
                        aq = ap.ToString();
                        aq = aq.Replace(ag, ag + ag);
                      }
                    if(w || aq.IndexOf(ag) != -1 || aq.IndexOf(r) != -1 || aq.IndexOf(ah) != -1)
                      {
                        ai.Append(ag + aq + ag);
                      }
                    else
                      {
                        ai.Append(aq);
                      }
                  }
                ai.Append(ah);
              }
            return ai.ToString();
          }

        // Always returns false.
        public static bool IsDisabled()
          {
            return false;
          }

        // Return the "human-designed" type of the object.
        public static string GetTypeName(object i)
          {
        	// Type.ToString gives the full name including the namespace, such as System.String.
        	// Null gives an empty string.
        	string s;
            if(i == null)
              {
                s = "";
              }
            else
              {
                s = i.GetType().ToString();
              }
            return s;
          }

        // Return the type int of a certificate store specification.
        public static int GetKeyStoreType(string i)
          {
            // Names are matched through StringUtil.EqualsIgnoreCase against a fixed list of
            // eighteen store kinds, each with its own code from 0 to 17. Null or any other name
            // gives -1.
            if(i == null)
              {
                return -1;
              }
            if(StringUtil.EqualsIgnoreCase (i, "USER"))
              {
                return 0;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "MACHINE"))
              {
                return 1;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "PFXFILE"))
              {
                return 2;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "PFXBLOB"))
              {
                return 3;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "JKSFILE"))
              {
                return 4;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "JKSBLOB"))
              {
                return 5;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "PEMKEY_FILE"))
              {
                return 6;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "PEMKEY_BLOB"))
              {
                return 7;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "PUBLIC_KEY_FILE"))
              {
                return 8;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "PUBLIC_KEY_BLOB"))
              {
                return 9;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "SSHPUBLIC_KEY_BLOB"))
              {
                return 10;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "P7BFILE"))
              {
                return 11;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "P7BBLOB"))
              {
                return 12;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "SSHPUBLIC_KEY_FILE"))
              {
                return 13;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "PPKFILE"))
              {
                return 14;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "PPKBLOB"))
              {
                return 15;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "XMLFILE"))
              {
                return 16;
              }
            else if(StringUtil.EqualsIgnoreCase (i, "XMLBLOB"))
              {
                return 17;
              }
            else
              {
                return -1;
              }
          }

        // Returns the keys from a map.
        public static ListEnumerator GetRecords<K, V>(TypedHashtable<K, V> i)
          {
          	return i.GetKeyList();
          }

        // Tells whether the subject is like the specified pattern.
        public static bool MatchesLikePattern(string i, string r)
          {
            // Here i is the pattern and r the subject. A null pattern, or one that is exactly "%",
            // matches anything, and two empty strings match. Otherwise an empty pattern or subject
            // fails, and strings equal ignoring case match at once.
            if(i == null || "%".Equals (i))
              {
                return true;
              }
            if("".Equals (r) && "".Equals (i))
              {
                return true;
              }
            if(Utilities.IsNullOrEmpty (i) || Utilities.IsNullOrEmpty (r))
              {
                return false;
              }
            if(Utilities.EqualsIgnoreCase (i, r))
              {
                return true;
              }
            // The match then works through the pattern one character at a time, calling itself on
            // the rest of the pattern i and the rest of the subject r. The equality test above
            // runs again at every level, so case is ignored whenever the remaining parts are equal
            // as whole strings, while the single-character comparisons below are exact.
            char[] ca = i.ToCharArray();
            char[] cb = r.ToCharArray();
            string r2 = r;
            i = StringUtil.Substring(i, 1);
            r = StringUtil.Substring(r, 1);
            // A leading '%' tries the rest of the pattern against the subject from each starting
            // position: ("%c", "abc") tries "abc", "bc" and "c", and the last one matches. If none
            // matches, '%' is then compared as a plain character.
            if('%' == ca[0])
              {
                for(int j = 0; j < r2.Length; j++)
                  {
                    if(Utilities.MatchesLikePattern (i, StringUtil.Substring(r2, j)))
                      {
                        return true;
                      }
                  }
              }
            // '_' takes exactly one subject character, and a backslash requires the next pattern
            // character to equal the current subject character, so a\% matches a%. Example:
            // ("a_c", "abc") becomes ("_c", "bc"), then ("c", "c"), which matches.
            if('_' == ca[0])
              {
                return Utilities.MatchesLikePattern (i, r);
              }
            else if('\\' == ca[0])
              {
                if(ca[1] != cb[0])
                  {
                    return false;
                  }
                return Utilities.MatchesLikePattern (StringUtil.Substring(i, 1), r);
              }
            else if(ca[0] == cb[0])
              {
                return Utilities.MatchesLikePattern (i, r);
              }
            return false;
          }

        // Copies the pattern without its escape characters and tells whether
        // it holds an unescaped percent.
        public static bool HasEscapedPercent(string i, TextBuilder r)
          {
            // A null pattern gives true. The copy goes into r after r is cleared; when r is null a
            // new builder is used, so only the return value reaches the caller.
            if(i == null)
              {
                return true;
              }
            if(r == null)
              {
                r = new TextBuilder();
              }
            r.SetLength(0);
            bool w = false, ag = false;
            for(int ah = 0; ah < i.Length; ah++)
              {
                char ai = i[ah];
                bool al = w;
                // A backslash escapes the next character and is not copied, while an escaped
                // backslash is copied once. The result is true when any '%' is unescaped: 50\%
                // copies 50% and gives false, and a% gives true.
                if(!w && ai == '\\')
                  {
                    w = true;
                    continue;
                  }
                w = false;
                if(!al && ai == '%')
                  {
                    ag = true;
                  }
                r.Append(ai);
              }
            return ag;
          }
      }
  }
