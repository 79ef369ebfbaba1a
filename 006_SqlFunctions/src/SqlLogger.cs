/*
 * Writes messages at or below the configured level to a named log through LogChannel, and can also
 * log byte arrays as hex dumps. Any exception while logging is swallowed, so Log never throws from
 * that part.
 */
using System;

namespace SqlFunctions {
    internal class SqlLogger : EvdeFen.Sql.ILogger {
        private int level;
        private string logFile = null;
        private string logOptions = null;
        internal bool useRollingLog = false;
        public SqlLogger(string logFile, int level) {
            this.logFile = logFile;
            this.level = level;
        }
        public void Log(int messageLevel, string prefix, string message) {
            Log(messageLevel, prefix, message, null);
        }
        /// <summary>
        /// Dumps each byte as two uppercase hex digits and a space, starting with a line break and
        /// breaking the line after every 16 bytes. For example, bytes 0x0A and 0xFF become a line
        /// break followed by 0A FF.
        /// </summary>
        public void Log(int messageLevel, string prefix, byte[] data) {
            if (messageLevel > level) {
                return;
            }
            TextBuilder text = new TextBuilder();
            text.TO("\r\n");
            for (int index = 0; index < data.Length; index++) {
                byte value = data[index];
                text.TO(HexDigits[value >> 4 & 15]);
                text.TO(HexDigits[value & 15]);
                text.TO(" ");
                if ((index + 1) % 16 == 0) {
                    text.TO("\r\n");
                }
            }
            Log(messageLevel, prefix, text.ToString());
        }
        public void Log(int messageLevel, string prefix, string message, string[] args) {
            if (messageLevel > level) {
                return;
            }
            try {
                if (logFile != null) {
                    LogChannel channel;
                    // With rolling logging, the channel is acquired using the level and options;
                    // otherwise LogChannel.Find looks it up by file name alone.
                    if (useRollingLog) {
                        channel = LogChannel.Acquire(logFile, level, logOptions);
                    } else {
                        channel = LogChannel.Find(logFile);
                    }
                    // A null prefix logs the message on its own.
                    string text = prefix == null ? message : prefix + message;
                    channel.LogFormatted(messageLevel, text, args);
                }
            } catch (Exception) {
            }
        }
        public void CloseLog() {
            LogChannel.Release(logFile);
        }
        private static char[] HexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
    }
}
