/*
 * Filters log messages by a numeric verbosity level and a configured log path, formats each
 * accepted message as "[category] message" plus an optional suffix, and hands the text to a
 * LogChannel. Log, LogWithCode and WriteHexDump all pass through WriteEntry, which calls
 * WriteToChannel. Each entry point repeats the same level and path check, so no text is built for
 * a message that will be dropped. The channel is acquired lazily on the first accepted message,
 * using the path, level and format current at that moment.
 */
using System;

namespace SqlFunctions
{
    internal sealed class ConnectionLogger
    {
        /// <summary>
        /// Upper-case hex digits indexed by a nibble value from 0 to 15, used by WriteHexDump.
        /// </summary>
        private static char[] HexDigits =
            new char[] {
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
                'A', 'B', 'C', 'D', 'E', 'F'
            };

        private int level;
        private SqlBuilder2 logPath = new SqlBuilder2();
        private String logFormat;
        internal LogChannel writer;

        public ConnectionLogger() {
            Reset();
        }

        public void Reset() {
            level = 0;
            logPath.Clear();
        }

        public bool IsEnabled() {
            // Logging is on only when the verbosity is positive and a path has been set; a zero
            // level or an empty path turns it off.
            bool enabled = (level > 0) && logPath.GetLength() > 0;
            return enabled;
        }

        public int GetLevel() {
            int currentLevel = level;
            return currentLevel;
        }

        public void SetLevel(int value) {
            level = value;
        }

        public void SetLogFormat(string value) {
            this.logFormat = value;
        }

        public int SetLogPath(string path) {
            int result = logPath.Set(path);
            return result;
        }

        public void WriteHexDump(int messageLevel, String category, byte[] data, int length) {
            // A message passes only when its level is at or below the configured level; e.g. with
            // level 2, messages of level 0, 1 and 2 are written and level 3 is dropped.
            if ((level < messageLevel) || logPath.GetLength() <= 0) {
                return;
            }
            TextBuilder dump = new TextBuilder();
            dump.Append("\r\n");
            int column = 1;
            // Each byte becomes two hex digits and a space, with a line break after every 16th
            // byte; e.g. bytes 0x0A and 0xFF give "0A FF ".
            for (int index = 0; index < data.Length; index++) {
                byte current = data[index];
                // The shift binds tighter than the mask, so the high nibble is taken first; 0xA7
                // yields 'A' and then '7'.
                dump.Append(HexDigits[(current >> 4 & 0xF)]);
                dump.Append(HexDigits[(current & 0xF)]);
                dump.Append(" ");
                if (column % 16 == 0) {
                    dump.Append("\r\n");
                }
                column++;
            }
            Log(messageLevel, category, dump.ToString());
        }

        public void Log(int messageLevel, String category, String message) {
            if ((level < messageLevel) || logPath.GetLength() <= 0) {
                return;
            }
            WriteEntry(messageLevel, category, message, "");
        }

        public void LogWithCode(int messageLevel, String category, String message, int code) {
            if ((level < messageLevel) || logPath.GetLength() <= 0) {
                return;
            }
            // The numeric code is rendered as text and appended directly after the message, so
            // callers end the message with their own separator, such as ": ".
            SqlBuilder2 suffix = new SqlBuilder2();
            suffix.AppendNumber(code);
            WriteEntry(messageLevel, category, message, suffix.GetText());
        }

        public void WriteEntry(int messageLevel, String category, String message, String suffix) {
            if ((level < messageLevel) || logPath.GetLength() <= 0) {
                return;
            }
            SqlBuilder2 line = new SqlBuilder2();
            line.Append("[");
            line.Append(category);
            line.Append("]");
            line.Append(" ");
            line.Append(message);
            line.Append(suffix);
            WriteToChannel(messageLevel, line.GetText());
        }

        private static Object syncRoot = new Object();

        private void WriteToChannel(int messageLevel, String text) {
            // The lock is static, so writes through this method are serialized across every logger
            // instance, including the lazy acquisition of the writer.
            lock (syncRoot) {
                if (writer == null) {
                    // The channel is acquired only once. Changes to the path, level or format made
                    // after that do not reach a writer that has already been acquired.
                    writer = LogChannel.Acquire(logPath.GetText(), level, this.logFormat);
                }
                // If Acquire left the writer null, this message is dropped and the next accepted
                // message tries to acquire it again.
                if (writer != null) {
                    writer.LogMessage(messageLevel, text);
                }
            }
        }
    }
}
