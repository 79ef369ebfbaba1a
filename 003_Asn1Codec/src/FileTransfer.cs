/*
 * Tracks one transfer between an input and an output stream and counts the bytes moved, for
 * progress reporting through the ProgressTracker base. SetSource takes the input from a given
 * stream or opens a named file, records a file name and sets the progress total from the stream
 * length. OpenTargetFile takes the output from a given stream or creates a file in the named
 * directory, named after the local part of FileName, so that case needs FileName set first.
 * ReadChunk and WriteChunk both add to BytesTransferred, which GetProgress turns into a
 * percentage.
 */
using System;

namespace Asn1Codec {
  using System.IO;

  internal sealed class FileTransfer : ProgressTracker
  {
    internal string ChannelName = "";
    internal string Description = "";
    internal BufferedStreamBase OutputStream = null;
    /// <summary>
    /// True only when the output was opened here from a path. A caller-supplied stream is closed
    /// only when deleteOnError is passed.
    /// </summary>
    internal bool OwnsOutput = false;
    internal BufferedStreamBase InputStream = null;
    internal bool OwnsInput = false;
    internal long BytesTransferred = 0;
    internal string FileName = "";
    internal string ModifiedTime = "";
    internal int SegmentCount = 0;
    /// <summary>
    /// Set from the constructor argument. The progress total itself comes from SetSource.
    /// </summary>
    internal int TotalSize = 0;
    internal bool Finished = false;

    internal FileTransfer(int pDir) {
      TotalSize = pDir;
    }

    public void OpenTargetFile(String fname, BufferedStreamBase fstream, bool overwrite) {
      if (fstream != null) {
        OwnsOutput = false;
        OutputStream = fstream;
      }
      else if ((fname != null) && (fname.Length > 0)) {        
        // With an empty FileName nothing is opened and OutputStream stays as it was.
        if ((FileName != null) && FileName.Length > 0) {
          OwnsOutput = true;
          if (!fname.EndsWith("/")) {
            fname = fname + "/";
          }
          string localName = GetLocalName(FileName);
          // When overwrite is false and the target already exists, error 613 is raised before any
          // file is created.
          if (!overwrite && (new ByteEncoder(fname + localName)).Exists()) {
            throw new PgpException(613, "LocalFile exists and Overwrite is set to False.");
          }
          try {
            OutputStream = (BufferedStreamBase)(Stream)new OutputStreamAdapter((Stream)(BufferedStreamBase)new FileDataSink(fname + localName));
          } catch(IOException ex) {
            throw new PgpException(ex);
          }
        }
      }
    }

    private static string GetLocalName(string name) {
      // Keeps the text after the last forward or back slash. For dir\sub/a.txt idx is 7 and the
      // result is a.txt; with no slash idx is -1 and the whole name is returned.
      int idx = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
      return name.Substring(idx + 1);
    }

    public void SetSource(String fname, BufferedStreamBase fstream, String remoteFileName) {
      if (fstream != null) {
        OwnsInput = false;
        InputStream = fstream;
        if (remoteFileName != null && remoteFileName.Length > 0) {
          FileName = remoteFileName;
        } else {
          FileName = "unnamedfile";
        }
      } else if (fname != null) {
        if (fname.Length > 0) {
          OwnsInput = true;
          InputStream = (BufferedStreamBase)(Stream)new InputStreamAdapter((Stream)(BufferedStreamBase)new FileBackedStream(fname));
          System.IO.FileInfo fileInfo = new System.IO.FileInfo(fname);
          FileName = fileInfo.Name;
          // Only the path case records a modification time; a caller-supplied stream leaves
          // ModifiedTime empty.
          this.ModifiedTime = DateValue.FormatWith(fileInfo.LastWriteTime, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
        }
      }
      if(InputStream != null) {
        SetTotal(InputStream.GetLength());
      }
    }

    public void WriteChunk(byte[] buf) {
      // Null or empty buffers change nothing. Otherwise the count grows even with no output stream
      // set, so progress still advances.
      if(buf != null && buf.Length>0) {
        BytesTransferred += buf.Length;
        if(OutputStream!=null) {
          OutputStream.Write(buf);
        }
      }
    }
    
    public int ReadChunk(byte[] buf) {
      // Needs an input stream from SetSource first; only positive read counts are added.
      int wr = InputStream.Read(buf);
      if (wr > 0) BytesTransferred += wr;
      return wr;
    }

    public void CloseStreams(bool deleteOnError) {

      if (OutputStream != null && (OwnsOutput || deleteOnError)) {
        OutputStream.Close();
      }
      if (InputStream != null && (OwnsInput || deleteOnError)) {
        InputStream.Close();
      }
    }

    public void SafeClose(bool deleteOnError) {
      try {
        // An IOException from closing is dropped so the call returns normally; other exceptions
        // still propagate.
        CloseStreams(deleteOnError);
      }
      catch(IOException) {}
    }

    public int GetProgress() { 
      return ComputePercent(BytesTransferred);
    }
  } 
}
