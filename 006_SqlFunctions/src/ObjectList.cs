/*
 * An untyped ArrayList with extra named wrappers for counting, inserting, replacing, peeking and
 * removing, plus a resize helper and a ListEnumerator reader. The wrappers call straight into
 * ArrayList, so bad indexes surface as its usual exceptions, while GetLast on an empty list throws
 * a plain Exception.
 */
using System;
using System.Text;

namespace SqlFunctions
{ 
internal class ObjectList : System.Collections.ArrayList {
  public ObjectList() {
  }
  public ObjectList(System.Collections.ICollection collection) : base(collection) {
  }
  public ObjectList(int capacity) : base(capacity) {
  }
  public int GetCount() {
    int count = Count;
    return count;
  }
  /// <summary>
  /// Shrinking removes items from the end, and growing pads with nulls: Count 2 followed by
  /// SetSize(5) adds three nulls.
  /// </summary>
  public void SetSize(int size) {
    if (size < Count)     RemoveRange(size, (Count - size)); else     {
      
      for (; size > Count; ) 
      {
        Add(null);
      }
    }
  }
  public virtual void InsertItem(Object item, int index) {
    Insert(index, item);
  }
  public virtual void AddItem(Object item) {
    Add(item);
  }
  public virtual void AddItems(System.Collections.ICollection collection) {
    AddRange(collection);
  }
  public virtual void InsertAt(int index, Object item) {
    // InsertAt and ReplaceAt only reorder their arguments and route through the virtual InsertItem
    // and Overwrite, so a subclass overriding those sees both call styles.
    InsertItem(item, index);
  }
  public virtual void ReplaceAt(int index, Object item) {
    Overwrite(item, index);
  }
  public virtual void Overwrite(Object item, int index) {
    this[index] = item;
  }
  public Object GetLast() {
    if (Count == 0)     throw new Exception();
    Object last = this[ (Count - 1)];
    return last;
  }
  public bool IsEmpty() {
    bool empty = Count == 0;
    return empty;
  }
  public Object GetAt(int index) {
    Object item = this[index];
    return item;
  }
  public Object PeekAt(int index) {
    Object item = this[index];
    return item;
  }
  public virtual bool RemoveItem(Object item) {
    int index = IndexOf(item);
    bool found = index != -1;
    // Only the first equal item is removed; the result says whether one was found.
    if (found == true)     RemoveAt(IndexOf(item));
    bool result;
    result = found;
    return result;
  }
  internal virtual void RemoveIndex(int index) {
    RemoveAt(index);
  }
  public ListEnumerator CreateReader() {
    // The reader walks this list itself rather than a copy.
    ListEnumerator reader = new ListEnumerator(this);
    return reader;
  }
  public override String ToString() {
    StringBuilder builder = new StringBuilder();
    builder.Append('[');
    
    for (int i = 0; i < Count; ++i) 
    {
      if (i > 0)       builder.Append(", ");
      builder.Append(this[i].ToString());
    }
    builder.Append(']');
    return builder.ToString();
  }
  public override Object Clone() {
    // Shallow copy: a new list holding the same element references.
    Object copy = new ObjectList(this);
    return copy;
  }
}
}
