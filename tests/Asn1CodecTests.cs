using System;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Asn1Codec.FolderResolver, which expands a leading %APPDATA% or %PROGRAMFILES% in a path.</summary>
  public class Asn1CodecTests
  {
    [Fact]
    public void AppDataTokenBecomesTheSystemFolder()
    {
      string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).TrimEnd('/', '\\');
      string resolved = Asn1Codec.FolderResolver.ResolveFolderPath("%appdata%/logs/a.txt");
      Assert.Equal(folder + Asn1Codec.FileItem.Separator + "logs/a.txt", resolved);
    }

    [Fact]
    public void TokenNotFollowedBySeparatorLeavesPathAsGiven()
    {
      Assert.Equal("%APPDATA%x/a.txt", Asn1Codec.FolderResolver.ResolveFolderPath("%APPDATA%x/a.txt"));
    }
  }
}
