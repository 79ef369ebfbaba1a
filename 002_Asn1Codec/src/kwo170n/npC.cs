using System;
using System.IO;

namespace kwo170n
{
    /// <summary>
    ///  Writes log messages for a connection.
    /// </summary>
    internal class npC : IProviderLog
    {
        OptionSet.t mgr;
        internal bool fileMode;

        /// <summary>
        /// Creates a log listener with the specified parameters.
        /// <paramref name="verbosity">Verbosity Level.</paramref>
        /// <paramref name="path">Log Path.</paramref>
        /// </summary>
        /// <param name="verbosity">Verbosity Level.</param>
        /// <param name="path">Log Path.</param>
        public npC(string path, int verbosity)
        {
            mgr = new OptionSet.t();
            // The other constructor sets P and turns on file mode. Here only v (the path) and the
            // level are set.
            mgr.v = null;
            mgr.P = null;
            fileMode = false;
            
            string p = path;
            mgr.v = p;
            int v = (int)verbosity;
            mgr.drz = v;
        }

        /// <summary>
        /// Creates a log listener with the specified parameters.
        /// <paramref name="connId">Connection ID.</paramref>        
        /// <paramref name="verbosity">Verbosity Level.</paramref>
        /// <paramref name="path">Log path.</paramref>
        /// </summary>
        /// <param name="connId">Connection ID</param>
        /// <param name="path">Log path.</param>
        /// <param name="verbosity">Verbosity Level.</param>
        public npC(string connId, string path, int verbosity)
        {
            mgr = new OptionSet.t();
            mgr.v = null;
            mgr.P = null;
            fileMode = false;
            
            string cId = (string)connId;
            mgr.v = cId;
            string p = path;
            mgr.P = (string)p;
            int v = (int)verbosity;
            mgr.drz = v;
            // With fileMode on, q gets the log object using both the connection id and the path.
            fileMode = true;
        }

        /// <summary>
        /// Writes a log entry.
        /// <paramref name="verbosity">Verbosity Level.</paramref>
        /// <paramref name="message">Message.</paramref>
        /// <paramref name="details">Details.</paramref>
        /// </summary>
        /// <param name="verbosity">Verbosity Level.</param>
        /// <param name="message">Log Message.</param>
        /// <param name="details">Log Details.</param>
        public void xx(int verbosity, string message, string details)
        {
            q(verbosity, message, details, null);
        }

        /// <summary>
        /// Writes a log entry with the details as a hex dump.
        /// <paramref name="verbosity">Verbosity Level.</paramref>
        /// <paramref name="message">Log message.</paramref>
        /// <paramref name="details">Log Details.</paramref>
        /// </summary>
        /// <param name="verbosity">Verbosity Level.</param>
        /// <param name="message">Log Message.</param>
        /// <param name="details">Bytes to dump.</param>
        public void xx(int verbosity, string message, byte[] details)
        {
            // Bytes are formatted only when the entry will be written, which avoids work on large
            // buffers.
            if (verbosity > mgr.drz)
                return;
            
            object hd = new EF();
            (hd as EF).l("\r\n");
            // l1 counts from 1, so a line break follows every 16th byte. For example, 20 bytes
            // give 16 pairs, a break, then 4 pairs.
            int l1 = 1;
            int i = 0;

            while (i < details.Length)
            {
                byte b = details[i];
                (hd as EF).l(HEX_DIGITS_UPPERCASE[(b >> 4) & 0xF]);
                (hd as EF).l(HEX_DIGITS_UPPERCASE[b & 0xF]);
                (hd as EF).l(" ");
                     
                if (l1 % 16 == 0) 
                    (hd as EF).l("\r\n");
                
                ++i;
                ++l1;
            }
            
            xx(verbosity, message, nXk.Y<object>(hd as EF, 412, 'Ǒ'));
        }

        /// <summary>
        /// Writes a log entry.
        /// <paramref name="verbosity">Verbosity Level.</paramref>
        /// <paramref name="message">Log Message.</paramref>
        /// <paramref name="details">Log Details.</paramref>
        /// <param name="keywords">Keywords.</param>
        /// </summary>
        /// <param name="verbosity">Log Verbosity.</param>
        /// <param name="message">Log Message.</param>
        /// <param name="details">Log Details.</param>
        /// <param name="keywords">Log Keywords.</param>
        public void q(int verbosity, string message, string details, string[] keywords)
        {
            // Entries more verbose than the configured level are dropped. For example, with the
            // level at 2, a message at level 3 is ignored.
            if (verbosity > mgr.drz)
                return;
            
            // Logging failures are swallowed so that writing a log entry never breaks the caller.
            try
            {
                // With no id or path set, nothing is written.
                if (mgr.v != null)
                {
                    object objectManager;

                    if ((bool)fileMode == true)
                        objectManager = ELu.f(mgr.v, mgr.drz, mgr.P);
                    else
                        objectManager = ELu.O(mgr.v);

                    // With a null message, only the details are logged.
                    object eventDetails = message == null ? details : TwoPartConcatProxy.B<string, string>((string)message, (string)details, 'ͦ', 886);
                    (objectManager as ELu).P(verbosity, (string)eventDetails, keywords);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Releases the log object held for this id.
        /// </summary>
        public void r()
        {
            ELu.g(mgr.v);
        }

        private static char[] HEX_DIGITS_UPPERCASE = { 
                '0', '1', '2', '3', '4', '5', '6', '7', 
                '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' 
        };
    }
}
