/*
 * Combines EYO and IHttpEvents, adding a single AddValue(name, value) member.
 */
namespace kwo170n
{
  internal interface IHeaderEvents : EYO, IHttpEvents
  {
    void AddValue(string name, string value);
  }
}
