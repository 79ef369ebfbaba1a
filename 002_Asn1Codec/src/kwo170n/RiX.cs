using System;

namespace kwo170n
{
  internal sealed class RiX : StreamWrapperBase
  {
    internal RiX(RMM file) : this(file.Z())
    {
    }
    /// <summary>
    /// The file is opened read-only but still lets others read and write it. An IOException is
    /// passed on unchanged, and any other failure is wrapped in an IOException, so callers only
    /// need to handle that one type.
    /// </summary>
    internal RiX(string path)
    {
      try
      {
        F = RMM.J(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
      }
      catch(System.IO.IOException)
      {
        throw;
      }
      catch(System.Exception ex)
      {
        throw new System.IO.IOException(EYR.T<System.Exception>(ex, 173, 'Í'), ex);
      }
    }
  }
}
