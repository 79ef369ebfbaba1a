using System;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class BdcModelBuilder
	{
  internal static void SetLastWriteTime<T0>(T0 info, System.DateTime time, int key1, int key2) where T0 : System.IO.FileSystemInfo
  {
    info.LastWriteTime = time;
  }
	}
}
