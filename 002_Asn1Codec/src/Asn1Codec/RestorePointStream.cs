using System.Collections;

namespace Asn1Codec
{
    /// <summary>
    /// The Sink over a random-access archive file (ZipOutputFacade's file writer): named positions let the zip writer go
    /// back to patch an entry's CRC and sizes, or to a restore point; written after its twin in the other zip copy,
    /// ZipEntryWriteStream (ra.cs).
    /// </summary>
    internal sealed class RestorePointStream : Sink
    {
        private StreamFile file;
        private bool leaveOpen;
        private long restorePosition;
        private ArrayList names = new ArrayList();
        private ArrayList positions = new ArrayList();

        public RestorePointStream(StreamFile file)
        {
            this.file = file;
        }

        public void SetLeaveOpen(bool leaveOpen)
        {
            this.leaveOpen = leaveOpen;
        }

        public void Write(byte[] buffer, int offset, int size)
        {
            file.WriteRange(buffer, offset, size);
        }

        public void WriteByte(int value)
        {
            file.WriteByte(value);
        }

        public void Finish()
        {
        }

        /// <summary>
        /// Cuts the file off at the current position, so an archive rewritten over a longer one keeps no old bytes.
        /// </summary>
        public void Flush()
        {
            try
            {
                file.SetLength(file.Position);
            }
            finally
            {
                if (leaveOpen)
                {
                    file.Close();
                }
            }
        }

        public void SetEntryComment(string comment)
        {
            names.Add(comment);
            positions.Add(file.Position);
        }

        /// <summary>
        /// Goes to the latest position marked under the name; the current one is kept for Truncate.
        /// </summary>
        public bool TryRestoreEntry(string name)
        {
            restorePosition = file.Position;
            for (int i = names.Count - 1; i >= 0; i--)
            {
                if ((string)names[i] == name)
                {
                    file.Seek((long)positions[i]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Drops what follows the current position (after going back to a restore point).
        /// </summary>
        public void J()
        {
            file.SetLength(file.Position);
        }

        public void Truncate()
        {
            file.Seek(restorePosition);
        }

        /// <summary>
        /// False: named positions can be revisited (as SinkAdapter.CanSeek, true means they can't).
        /// </summary>
        public bool CanSeek()
        {
            return false;
        }
    }
}
