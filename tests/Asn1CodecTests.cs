using System;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Asn1Codec runtime classes: FolderResolver's %APPDATA% paths, SchemaInfo2's column sizes, XmlElement2's output.</summary>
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

    [Fact]
    public void ColumnSizesFallBackToTheTypeDefaults()
    {
      // Code 11 with no size text: its default size 11, precision one less, scale 0.
      Assert.Equal(new[] { 11, 10, 0 }, Asn1Codec.SchemaInfo2.GetColumnSizes(11, "", null));
    }

    [Fact]
    public void DecimalScaleIsCappedAtItsPrecision()
    {
      // Decimal (7) of size 4 and no scale: the default scale 6 is cut to the precision 4.
      Assert.Equal(new[] { 4, 4, 4 }, Asn1Codec.SchemaInfo2.GetColumnSizes(7, "4", null));
    }

    [Fact]
    public void XmlElementEncodesItsAttributesAndText()
    {
      var element = new Asn1Codec.XmlElement2("row", "a & b");
      element.AddAttribute("name", "x<y");
      var output = new Asn1Codec.TextBuilder();
      element.WriteTo("", output);
      Assert.Equal("<row name=\"x&lt;y\">a &amp; b</row>", output.ToString());
    }
  }
}
