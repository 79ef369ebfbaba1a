using System;

namespace MelmeTro
{
  /// <summary>The host's log ("log.service").</summary>
  public interface MIRORELLogService
  {
    void LogError(Exception error);
    void LogError(string message);
    void Log(string level, string message);
  }
}
