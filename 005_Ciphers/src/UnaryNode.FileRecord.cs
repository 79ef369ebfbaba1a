using System;
using System.Globalization;
using System.IO;

namespace Ciphers
{
	internal sealed partial class UnaryNode
	{
  internal sealed class FileRecord
  {
   internal string Name;
   internal string Path;
   internal string Extension;
   internal string Content;
   internal long Size;
   internal long Offset;
   internal long Checksum;
   internal byte[] Data;
   internal StreamWrapper Info;
   internal bool IsValid;
   internal FileRecord()
   {
   }
  }
	}
}
