using System;

namespace Asn1Codec
{
  /// <summary>
  /// The entries of a feed, kept in step with the entry
  /// elements of the feed document.
  /// </summary>
  internal sealed class EntryList : NamespaceList, System.ICloneable
  {
    internal XmlElement Document;

    internal EntryList(XmlElement document)
    {
      this.Document = document;
    }

    private int FindFirstEntryIndex()
    {
      int index = 0;
      int count = Document.CountChildren();
      while (index < count && !XmlName.AreEqual<string, string>(Document.GetSiblingAt(index).GetLocation(), "entry", 382, 265))
        ++index;
      if (index != count)
        return index;
      else
        return 0;
    }

    /// <summary>
    /// Sets the element that holds the entries.
    /// </summary>
    public void SetDocument(XmlElement value)
    {
      this.Document = value;
    }

    /// <summary>
    /// for inserting an object 
    /// into the collection class.
    /// </summary>
    internal override void InsertAt(int i, Object o)
    {
      int num = FindFirstEntryIndex();
      this.Document.InsertNodeAt(((AtomEntry)o).GetElement(), num + i);
      base.InsertAt(i, o);
    }

    /// <summary>
    /// for adding an object 
    /// into the collection class.
    /// </summary>
    public override int Add(Object value)
    {
      this.Document.AppendChild(((AtomEntry)value).GetElement());
      int num = base.Add(value);
      return num;
    }

    /// <summary>
    /// Adds an entry to the collection without changing the document.
    /// </summary>
    public void AddEntry(Object value)
    {
      base.Add(value);
    }

    /// <summary>
    /// for clearing the collection.
    /// </summary>
    public override void Clear()
    {
      while (this.Document.FindFirstChild("entry") != null)
      {
        this.Document.RemoveByPath("entry");
      }
      base.Clear();
    }

    /// <summary>
    /// for removing an object from the collection class.
    /// </summary>
    internal override Boolean RemoveItem(Object value)
    {
      this.Document.Unlink(((AtomEntry)value).GetElement());
      Boolean flag = base.RemoveItem(value);
      return flag;
    }

    /// <summary>
    /// for removing an object from the document and the collection.
    /// </summary>
    internal override void RemoveAtIndex(int i)
    {
      int num = FindFirstEntryIndex();
      this.Document.RemoveAt(num + i);
      base.RemoveAtIndex(i);
    }

    internal override void InsertItem(Object a, Int32 d)
    {
      int num = FindFirstEntryIndex();
      this.Document.InsertNodeAt(((AtomEntry)a).GetElement(), num + d);
      base.InsertItem(a, d);
    }
  }
}
