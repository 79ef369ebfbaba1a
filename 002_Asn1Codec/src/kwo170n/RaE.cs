namespace kwo170n
{
  using Http2ConnectionState;
  using MelmeTro;
  using MelmeTro.OdataOps;
  using System;
  using System.Collections.Generic;
  using System.IO;

  internal sealed class RaE
  {
    internal const int o = 4;

    private byte[] lengthBuffer;

    private Http2ConnectionState.k context;

    public void kk(RYQ document, string path)
    {
      StreamWrapperBase stream = null;
      try
      {
        stream = (StreamWrapperBase)RMM.J(path, FileMode.Open, FileAccess.Read, FileShare.Read);
      }
      catch (Exception exception)
      {
        throw new CodedException(exception);
      }
      this.L(document, stream, true);
    }

    public void L(RYQ document, StreamWrapperBase stream, bool closeStream)
    {
      try
      {
        try
        {
          this.ReadSignature(stream);
          document.Fe();
          document.DK(true);
          document.currentDomNode = this.ReadNode(stream, document, null);
        }
        catch (Exception exception)
        {
          throw new CodedException(exception);
        }
      }
      finally
      {
        if (closeStream && stream != null)
        {
          try
          {
            stream.bF();
          }
          catch (IOException)
          {
          }
        }
      }
    }

    private void ReadSignature(StreamWrapperBase stream)
    {
      byte[] signature = new byte[2];
      int read = stream.cY(signature, 0, signature.Length);
      bool valid = read == signature.Length;
      if (valid)
      {
        valid = signature[0] == 7 && signature[1] == 2;
      }
      if (!valid)
      {
        throw new CodedException(204, "Invalid signature found in file");
      }
    }

    private RaF ReadNode(StreamWrapperBase stream, RYQ document, RaF parent)
    {
      RaF root = this.ReadElement(stream, document, parent);
      Stack<RaF> nodes = new Stack<RaF>();
      Stack<int> remaining = new Stack<int>();
      nodes.Push(root);
      remaining.Push(this.ReadInt32(stream));
      while (nodes.Count > 0)
      {
        int count = remaining.Pop();
        if (count <= 0)
        {
          nodes.Pop();
          continue;
        }
        remaining.Push(count - 1);
        RaF node = nodes.Peek();
        RaF child = this.ReadElement(stream, document, node);
        node.E(child);
        nodes.Push(child);
        remaining.Push(this.ReadInt32(stream));
      }
      return root;
    }

    private RaF ReadElement(StreamWrapperBase stream, RYQ document, RaF parent)
    {
      string name = this.ReadString(stream);
      string namespaceUri = this.ReadString(stream);
      Rad qualifiedName = this.ResolveName(document, name, namespaceUri);
      string text = this.ReadString(stream);
      ObjectVector attributes = this.ReadAttributes(stream, document);
      RaF node = new RaF(parent, qualifiedName, attributes, this.context.e, 0, 0);
      node.j = node.j + text;
      return node;
    }

    private ObjectVector ReadAttributes(StreamWrapperBase stream, RYQ document)
    {
      int count = this.ReadInt32(stream);
      ObjectVector attributes = new ObjectVector();
      for (int index = 0; index < count; index++)
      {
        attributes.Add(this.ReadAttribute(stream, document));
      }
      return attributes;
    }

    private Rak ReadAttribute(StreamWrapperBase stream, RYQ document)
    {
      string name = this.ReadString(stream);
      string namespaceUri = this.ReadString(stream);
      Rad qualifiedName = this.ResolveName(document, name, namespaceUri);
      string value = this.ReadString(stream);
      return new Rak(qualifiedName.f, qualifiedName.r, qualifiedName.d, value);
    }

    private string ReadString(StreamWrapperBase stream)
    {
      int length = this.ReadInt32(stream);
      string result;
      if (length == 0)
      {
        result = "";
      }
      else
      {
        if (length < 0)
        {
          throw new InvalidDataException();
        }
        MemoryStream buffer = new MemoryStream();
        byte[] chunk = new byte[Math.Min(length, 4096)];
        int remaining = length;
        while (remaining > 0)
        {
          int read = stream.cY(chunk, 0, Math.Min(remaining, chunk.Length));
          if (read <= 0)
          {
            break;
          }
          buffer.Write(chunk, 0, read);
          remaining -= read;
        }
        byte[] bytes = buffer.ToArray();
        result = TextByteUtil.Sc(bytes, 0, bytes.Length);
      }
      return result;
    }

    private Rad ResolveName(RYQ document, string name, string namespaceUri)
    {
      string localName = name;
      int colon = name.IndexOf(':');
      string prefix = "";
      if (colon > 0)
      {
        prefix = TextByteUtil.Sk(name, 0, colon);
        localName = TextByteUtil.BI(name, colon + 1);
      }
      this.RegisterNamespace(prefix, namespaceUri);
      return new Rad(prefix, localName, namespaceUri, name);
    }

    private void RegisterNamespace(string prefix, string namespaceUri)
    {
      for (int index = 0; index < this.context.e.v(); index++)
      {
        Rag declaration = (Rag)this.context.e.r(index);
        if (prefix == declaration.K() && namespaceUri == declaration.f())
        {
          return;
        }
      }
      this.context.e.Add(new Rag(namespaceUri, prefix));
    }

    private int ReadInt32(StreamWrapperBase stream)
    {
      int offset = 0;
      while (offset < 4)
      {
        int read = stream.cY(this.lengthBuffer, offset, 4 - offset);
        if (read <= 0)
        {
          throw new EndOfStreamException();
        }
        offset += read;
      }
      int result = TextByteUtil.N(this.lengthBuffer, 0, 4);
      return result;
    }

    public RaE()
    {
      this.context = new Http2ConnectionState.k();
      this.lengthBuffer = new byte[4];
      this.context.e = new ObjectVector();
    }
  }
}
