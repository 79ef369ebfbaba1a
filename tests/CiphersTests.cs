using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Jobs of the Ciphers part that the build reaches: the [item.attr] formatter; the config setting parser.</summary>
  public class CiphersTests
  {
    [Fact]
    public void AttributeFormatterGivesTheSingleValue()
    {
      var formatter = new Ciphers.AttributeFormatter();
      Assert.Equal("blue", formatter.Format(new[] { "blue" }, new string[0]));
    }

    [Fact]
    public void AttributeFormatterRefusesAnArrayAndAMissingAttribute()
    {
      var formatter = new Ciphers.AttributeFormatter();
      var array = Assert.Throws<MelmeTro.MIRORELException>(() => formatter.Format(new[] { "a", "b" }, new string[0]));
      Assert.Equal("mirorel:evaluation", array.GetCode());
      Assert.Contains("name#", array.GetMessage());
      var missing = Assert.Throws<MelmeTro.MIRORELException>(() => formatter.Format(new string[] { null }, new string[0]));
      Assert.Contains("does not exist", missing.GetMessage());
    }

    [Fact]
    public void ConfigEntryTakesKeyIndexAndQuotedValueApart()
    {
      var entry = new Ciphers.ConfigEntry("Name[2] = \"a\\tb\"", true);
      Assert.True(entry.KeyMatches("name"));
      Assert.Equal(2, entry.GetGroupIndex());
      Assert.Equal("a\tb", entry.GetRawValue());
      Assert.True(new Ciphers.ConfigEntry("Name").IsBareKey());
      Assert.False(entry.IsBareKey());
    }
  }
}
