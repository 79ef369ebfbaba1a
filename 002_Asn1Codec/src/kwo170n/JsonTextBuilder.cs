#nullable disable
namespace kwo170n
{
  /// <summary>
  /// Writes JSON text into a buffer. state.x records that a value was just closed, so the next
  /// value, object, array or name is preceded by a comma.
  /// </summary>
  internal sealed class JsonTextBuilder
  {
    private ZY.W state;

    public JsonTextBuilder()
    {
      this.state.x = false;
      this.state.y = new EF();
    }

    public JsonTextBuilder a()
    {
      if (this.state.x)
        this.state.y.l(',');
      // Opening an object resets the flag, so its first member gets no leading comma.
      this.state.y.l('{');
      this.state.x = false;
      return this;
    }

    public JsonTextBuilder C()
    {
      // A closed object counts as a finished value. A following sibling therefore gets a comma.
      this.state.y.l('}');
      this.state.x = true;
      return this;
    }

    public JsonTextBuilder r()
    {
      if (this.state.x)
        this.state.y.l(',');
      this.state.y.l('[');
      this.state.x = false;
      return this;
    }

    public JsonTextBuilder H()
    {
      this.state.y.l(']');
      this.state.x = true;
      return this;
    }

    public JsonTextBuilder w(string text)
    {
      return this.S(text, true);
    }

    public JsonTextBuilder S(string text, bool quote)
    {
      if (this.state.x)
        this.state.y.l(',');
      this.state.y.l(quote ? StringTools.jn(text) : text);
      this.state.x = true;
      return this;
    }

    public JsonTextBuilder D(string name, string value) => this.r(name, value, true);

    public JsonTextBuilder r(string name, string value, bool quote) => this.Q(name).v(value, quote);

    public JsonTextBuilder Q(string name)
    {
      if (this.state.x)
        this.state.y.l(',');
      // After "name:" no comma may precede the value. v then sets the flag again.
      this.state.x = false;
      this.state.y.l(StringTools.jn(name));
      this.state.y.l(':');
      return this;
    }

    public JsonTextBuilder v(string value, bool quote)
    {
      // A null value becomes the bare literal null, even when quote is true.
      if (value == null)
        this.state.y.l("null");
      else
        this.state.y.l(quote ? JsonTextBuilder.Quote(value) : value);
      this.state.x = true;
      return this;
    }

    public JsonTextBuilder C(string value)
    {
      if (this.state.x)
        this.state.y.l(',');
      this.state.x = false;
      this.state.y.l(value);
      this.state.x = true;
      return this;
    }

    public JsonTextBuilder O()
    {
      this.state.x = false;
      // This is not a full reset of the buffer. It passes 0 to j and clears the comma flag.
      this.state.y.j(0);
      return this;
    }

    public override string ToString() => this.state.y.ToString();

    private static string Quote(string value)
    {
      if (value == null)
        return "null";
      return (value.Length > 0 ? StringTools.jn(value) : "\"\"");
    }
  }
}
