/*
 * Opens an existing ZIP file for reading and writing so that new entries can be appended. The
 * constructor reads the current central directory and hands its entries and Zip64 state to a
 * ZipWriter on the same random-access file, and most other members pass straight through to that
 * writer. The first PutEntry cuts the file at the old central directory, so new entry data is
 * written where that directory was.
 */
namespace Asn1Codec {
  using System;
  using System.IO;



  /// <summary>
  /// The output stream class
  /// Writes entries into an existing zip file.
  /// </summary>
  internal sealed class ZipFileWriter : ZipArchive, IChannelWriter {
    internal ZipWriter Writer = null;

    internal RandomAccessStream Stream = null;

    public ZipFileWriter(String fileName, CoderBase coder, String encoding, IBatchWriter batchWriter)
      : base(batchWriter) {
      FileName = fileName;
      EncodingName = encoding;
      Object file;
      file = new ByteEncoder(fileName);
      if (!((ByteEncoder)file).Exists()) {
        throw new IOException("File " + fileName + " does not exist or has been deleted.");
      }
      ArchiveStream = new DataSource(fileName, "rw");
      try {
        Stream = ArchiveStream.GetRandomFile();
        Writer = new ZipWriter(Stream, coder, encoding);
        ReadCentralDirectory();
        Writer.SetZip64(UseZip64);
        Writer.AddEntries(Entries);
      }
      catch (Exception ex) {
        // If setup fails, the archive stream is flushed, any error from that flush is ignored, and
        // the original exception is rethrown.
        try {
          ArchiveStream.Flush();
        }
        catch (Exception exp) {
        }
        throw ex;
      }
    }

    #region IChannelWriter Members
    public void SetZip64(bool value) {
      this.Writer.SetZip64(value);
    }

    public void SetBuffered(bool value) {
      this.Writer.SetBuffered(value);
    }
    #endregion

    #region IChannelWriter Members
    public override void Close() {
      // The writer flushes its data and directory first, and then the base class is closed.
      Writer.Close(); // flush data

      base.Close();
    }
    public void PutEntry(ZipEntry entry) {
      // Runs once, because CentralDirOffset is zeroed afterwards. The writer is given the new
      // archive size and a restore point at the cut, which Flush later returns to through
      // RestoreToMark.
      if (CentralDirOffset != 0) {
        ArchiveStream.Seek(CentralDirOffset);
        Stream.SetLength(CentralDirOffset);
        Writer.SetArchiveSize(CentralDirOffset);
        Writer.MarkRestorePoint();
        CentralDirOffset = 0;
      }
      this.Writer.PutEntry(entry);
    }

    public void Flush() {
      this.Writer.RestoreToMark();
    }
    public void WriteRange(byte[] buffer, int offset, int count) {
      Writer.WriteRange(buffer, offset, count);
    }

    public void Write(int value) {
      Writer.Write(value);
    }
    public void SetCompressionLevel(int level) {
      Writer.SetCompressionLevel(level);
    }
    public void CloseEntry() {
      this.Writer.CloseEntry();
    }
    public void Finish() {
      this.Writer.Finish();
    }
    public void SetComment(String comment) {
      this.Writer.SetComment(comment);
    }
    public void SetArchiveSize(long size) {
      Writer.SetArchiveSize(size);
    }
    #endregion
  }
}
