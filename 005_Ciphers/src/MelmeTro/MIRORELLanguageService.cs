namespace MelmeTro
{
  /// <summary>The script language of the host ("language.service"): its items, formatters and imports.</summary>
  public interface MIRORELLanguageService
  {
    void Write(string text);
    MIRORELItem GetItem(string name);
    string Format(string formatter, string[] values, string[] parameters);
    string Format(string formatter, MIRORELItem item, string[] parameters);
    string Format(string formatter, string value, string[] parameters);
    void SetItem(string name, MIRORELItem item);
    void MirorelImport(string name, string path, string parameters);
  }
}
