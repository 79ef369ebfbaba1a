/*
 * ISettingsStorage groups calls taking a section, some also a name and value, one a create flag;
 * ELd declares one LicenseCheck taking a context and an object array.
 */
namespace kwo170n
{
  public interface ISettingsStorage
  {
    long op();
    void on();
    void oo();
    nn<string, string> pq(string section);
    nn<string, string> cs(string section, bool create);
    void xU(string section, string name, string value);
    void xW(string section, string name, string value);
    void ch(string section, string name);
  }

  public interface ELd
  {
    void LicenseCheck(IOperationContext context, object[] args);
  }
}
