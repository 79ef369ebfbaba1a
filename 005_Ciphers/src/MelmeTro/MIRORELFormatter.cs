namespace MelmeTro
{
  /// <summary>A value formatter of the script language: [attr | name(params)].</summary>
  public interface MIRORELFormatter
  {
    string Info();
    string Format(string[] values, string[] parameters);
  }
}
