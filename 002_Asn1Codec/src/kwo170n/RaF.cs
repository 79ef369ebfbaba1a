namespace kwo170n
{
  using MelmeTro;
  using System;
  using System.Runtime;
  using System.Text;

  internal sealed class RaF : RdE
  {
    private RaF previousSibling;

    private RaF nextSibling;

    private RaF lastChild;

    internal ObjectVector i;

    internal ObjectVector p;

    internal ObjectVector childNodeList;

    internal string j;

    internal int elementStartOffset;

    internal int l;

    internal int contentStartOffset;

    internal int contentEndOffset;

    private bool ownsName;

    private RwF.ait state = new RwF.ait();

    public RaF()
    {
      this.i = new ObjectVector();
      this.p = new ObjectVector();
      this.state.X = new Rad();
      this.ownsName = true;
      this.j = "";
    }

    public RaF(RaF parent, string namespaceUri, string qualifiedName, string prefix, string localName, ObjectVector attributes, ObjectVector namespaces, int startPosition, int endPosition)
    {
      this.state.f = parent;
      this.state.X = new Rad(prefix, localName, namespaceUri, qualifiedName);
      this.ownsName = true;
      this.p = attributes;
      this.i = namespaces;
      this.elementStartOffset = startPosition;
      this.contentStartOffset = endPosition;
      this.j = "";
    }

    internal RaF(RaF parent, Rad name, ObjectVector attributes, ObjectVector namespaces, int startPosition, int endPosition)
    {
      this.state.f = parent;
      this.state.X = name;
      this.ownsName = false;
      this.p = attributes;
      this.i = namespaces;
      this.elementStartOffset = startPosition;
      this.contentStartOffset = endPosition;
      this.j = "";
    }

    public string J()
    {
      return (string)this.state.X.X;
    }

    public string v()
    {
      return this.state.X.r;
    }

    public void J(string namespaceUri)
    {
      this.FR().r = namespaceUri;
    }

    public string Q()
    {
      return this.state.X.d;
    }

    public void v(string prefix)
    {
      this.FR().P(prefix);
    }

    public string X()
    {
      return this.state.X.y();
    }

    public string a()
    {
      return this.state.X.f;
    }

    public void Q(string localName)
    {
      this.FR().y(localName);
    }

    public string N()
    {
      string parentPath = "";
      if (this.state.f != null)
      {
        parentPath = this.state.f.N();
      }
      return parentPath + "/" + this.J();
    }

    public int T()
    {
      return this.state.r;
    }

    public RaF m()
    {
      return (RaF)this.state.d;
    }

    public RaF u()
    {
      return this.lastChild;
    }

    public RaF S()
    {
      return this.nextSibling;
    }

    public RaF E()
    {
      return this.previousSibling;
    }

    public RaF Z()
    {
      return (RaF)this.state.f;
    }

    internal Rad FR()
    {
      if (this.state.X == null || !this.ownsName)
      {
        this.state.X = new Rad(this.state.X);
        this.ownsName = true;
      }
      return this.state.X;
    }

    public void f(string prefix, string localName, string namespaceUri)
    {
      this.state.X = new Rad(prefix, localName, namespaceUri);
      this.ownsName = true;
    }

    public int FF()
    {
      return this.state.r;
    }

    public ObjectVector Fh()
    {
      if (this.childNodeList == null)
      {
        this.childNodeList = new ObjectVector(this.state.r);
        for (RaF child = this.state.d; child != null; child = child.nextSibling)
        {
          this.childNodeList.Add(child);
        }
      }
      return this.childNodeList;
    }

    public int X(string name)
    {
      int result;
      if (this.state.f != null)
      {
        result = this.state.f.state.r;
      }
      else
      {
        result = 0;
      }
      return result;
    }

    public string a(string prefix)
    {
      for (int index = 0; index < this.i.v(); index++)
      {
        Rag declaration = (Rag)this.i.r(index);
        if (declaration.K() == prefix || declaration.f() == prefix)
        {
          return declaration.f();
        }
      }
      return (this.state.f != null) ? this.state.f.a(prefix) : "";
    }

    public RaF N(string path)
    {
      return this.T(new Asn1Codec.StringTokenizer(path, "/"));
    }

    public RaF T(Asn1Codec.StringTokenizer path)
    {
      return this.D(path, false);
    }

    public RaF D(Asn1Codec.StringTokenizer path, bool matchSelf)
    {
      RaF result = null;
      string step = path.NextToken();
      if (step == ".")
      {
        result = this;
      }
      else if (step == "..")
      {
        result = this.state.f;
      }
      else
      {
        int index = 0;
        int end = 0;
        string predicate = "";
        if ((index = step.IndexOf("[")) > -1)
        {
          end = step.IndexOf("]", index);
          predicate = TextByteUtil.Sk(step, index + 1, end).Trim();
          step = TextByteUtil.Sk(step, 0, index).Trim();
        }
        if ((index = step.IndexOf(":")) != -1)
        {
          string namespaceUri = this.a(TextByteUtil.Sk(step, 0, index).Trim());
          if (namespaceUri.Length == 0)
          {
            return null;
          }
          if (!namespaceUri.EndsWith("/"))
          {
            namespaceUri = namespaceUri + "/";
          }
          step = namespaceUri + TextByteUtil.BI(step, index + 1).Trim();
        }
        if (matchSelf && step.Length > 0 && !this.m(step))
        {
          return null;
        }
        if (predicate.Length > 0 && this.state.d != null)
        {
          if (IsNumber(predicate))
          {
            index = ParseNumber(predicate);
            if (index < 1 || index > this.state.r)
            {
              return null;
            }
            if (!matchSelf)
            {
              if (step.Length == 0)
              {
                result = (RaF)this.Fh().r(index - 1);
              }
              else
              {
                result = this.state.d;
                while (result != null)
                {
                  if (result.m(step))
                  {
                    index--;
                  }
                  if (index == 0)
                  {
                    break;
                  }
                  result = result.nextSibling;
                }
              }
            }
            else if (index != 1)
            {
              return null;
            }
          }
          else if (predicate.StartsWith("@"))
          {
            string attributeName = "";
            string attributeValue = "";
            if ((index = predicate.IndexOf("=", 1)) > 1)
            {
              attributeName = TextByteUtil.Sk(predicate, 1, index).Trim();
              index++;
              end = predicate.Length - 1;
              char quote = predicate[end];
              if (quote == '"' || quote == '\'')
              {
                while (index < end && predicate[index] == quote)
                {
                  index++;
                }
              }
              quote = predicate[end];
              if (quote == '"' || quote == '\'')
              {
                while (end >= index && predicate[end] == quote)
                {
                  end--;
                }
              }
              attributeValue = TextByteUtil.Sk(predicate, index, end + 1).Trim();
            }
            else
            {
              attributeName = TextByteUtil.BI(predicate, 1).Trim();
            }
            if (!matchSelf)
            {
              result = this.state.d;
              while (result != null)
              {
                if (result.m(step) && result.u(attributeName, attributeValue))
                {
                  break;
                }
                result = result.nextSibling;
              }
            }
            else if (!this.u(attributeName, attributeValue))
            {
              return null;
            }
          }
          else if (predicate.StartsWith("last()"))
          {
            end = 0;
            if ((index = predicate.IndexOf("-")) > -1)
            {
              string offset = TextByteUtil.BI(predicate, index + 1).Trim();
              if (IsNumber(offset))
              {
                end = ParseNumber(offset);
              }
              else
              {
                return null;
              }
            }
            result = this.lastChild;
            while (result != null)
            {
              if (result.m(step))
              {
                if (end == 0)
                {
                  break;
                }
                end--;
              }
              result = result.previousSibling;
            }
          }
          else
          {
            return null;
          }
        }
        else if (!matchSelf)
        {
          result = this.state.d;
          while (result != null)
          {
            if (result.m(step))
            {
              break;
            }
            result = result.nextSibling;
          }
        }
      }
      if (matchSelf)
      {
        result = this;
      }
      if (path.HasMoreTokens() && result != null)
      {
        result = result.D(path, false);
      }
      return result;
    }

    public bool m(string name)
    {
      bool result;
      if (name.Length == 0 || name == "*")
      {
        result = true;
      }
      else
      {
        result = this.state.X.J(name);
      }
      return result;
    }

    private static bool IsNumber(string text)
    {
      for (int index = 0; index < text.Length; index++)
      {
        if (!char.IsDigit(text[index]))
        {
          return false;
        }
      }
      return true;
    }

    private static int ParseNumber(string text)
    {
      int value = 0;
      for (int index = 0; index < text.Length; index++)
      {
        value = value * 10 + (text[index] - 48);
      }
      return value;
    }

    public bool u(string name, string value)
    {
      string prefix = "";
      int colon = name.IndexOf(":");
      if (colon >= 0)
      {
        prefix = TextByteUtil.Sk(name, 0, colon);
        name = TextByteUtil.BI(name, colon + 1);
      }
      for (int index = 0; index < this.p.v(); index++)
      {
        Rak attribute = (Rak)this.p.i(index);
        if (prefix.Length <= 0 || attribute.X() == prefix)
        {
          if (attribute.y() == name && attribute.C() == value)
          {
            return true;
          }
        }
      }
      return false;
    }

    public void E(RaF child)
    {
      child.state.f = this;
      this.InsertAfter(this.lastChild, child);
    }

    private void InsertAfter(RaF previous, RaF child)
    {
      this.state.r = this.state.r + 1;
      if (this.state.d != null && this.lastChild != null && previous != null)
      {
        RaF next = previous.nextSibling;
        previous.nextSibling = child;
        child.previousSibling = previous;
        child.nextSibling = next;
        if (next == null)
        {
          this.lastChild = child;
        }
        else
        {
          next.previousSibling = child;
        }
        this.childNodeList = null;
      }
      else
      {
        this.InsertFirst(child);
      }
    }

    private void InsertFirst(RaF child)
    {
      if (this.state.d == null)
      {
        this.lastChild = child;
        this.state.d = child;
        child.nextSibling = null;
        child.previousSibling = null;
      }
      else
      {
        child.nextSibling = this.state.d;
        this.state.d.previousSibling = child;
        this.state.d = child;
      }
      this.childNodeList = null;
    }

    public void FR(string path)
    {
      RaF node = this.N(path);
      this.FF(node);
    }

    public void FF(RaF child)
    {
      if ((object)child.state.f != this)
      {
        return;
      }
      this.state.r = this.state.r - 1;
      RaF previous = child.previousSibling;
      RaF next = child.nextSibling;
      if (previous == null)
      {
        this.state.d = next;
      }
      else
      {
        previous.nextSibling = next;
      }
      if (next == null)
      {
        this.lastChild = previous;
      }
      else
      {
        next.previousSibling = previous;
      }
      this.childNodeList = null;
    }

    public void Fh(int index)
    {
      RaF child = this.FG(index);
      if (child != null)
      {
        this.FF(child);
      }
      this.childNodeList = null;
    }

    public RaF FJ(string name)
    {
      RaF child = this.state.d;
      while (child != null)
      {
        if (child.m(name))
        {
          return child;
        }
        child = child.nextSibling;
      }
      return null;
    }

    public RaF FG(int index)
    {
      RaF child = this.state.d;
      while (index-- > 0 && child != null)
      {
        child = child.nextSibling;
      }
      return child;
    }

    public void K(RaF child, int index)
    {
      RaF previous = this.FG(index);
      this.InsertAfter(previous, child);
    }

    public void w(RaF child, int index)
    {
      this.K(child, index);
    }

    public string FJ()
    {
      return (string)this.j;
    }

    public void FI(string text)
    {
      this.j = text;
    }

    public override object Clone()
    {
      RaF copy = (RaF)base.MemberwiseClone();
      copy.state = new RwF.ait();
      copy.state.f = this.state.f;
      copy.state.d = this.state.d;
      copy.state.r = this.state.r;
      copy.state.X = this.state.X;
      return copy;
    }

    internal sealed class aiy
    {
      internal nRZ R;

      internal vY S;

      internal string D;

      internal UTF8Encoding A;

      internal aiy()
      {
      }
    }
  }
}
