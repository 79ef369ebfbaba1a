namespace MelmeTro
{
  /// <summary>An item formatter of the script language: the text of a whole item, [_ | name(params)].</summary>
  public interface MIRORELItemFormatter
  {
    string Info();
    string FormatItem(MIRORELItem item, string[] parameters);
  }
}
