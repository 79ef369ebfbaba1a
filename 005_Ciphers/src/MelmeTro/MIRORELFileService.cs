using System.IO;

namespace MelmeTro
{
  /// <summary>The host's file access ("file.service"): local paths and the URI schemes its router knows.</summary>
  public interface MIRORELFileService
  {
    Stream Open(string path, string mode, bool flag);
    Stream OpenWrite(string path, string mode, bool truncate);
    void Move(string source, string destination);
    void Delete(string path);
    void CreateDir(string path);
    string GetFileName(string path);
    long GetLastModified(string path);
  }
}
