/*
 * A generic-typed layer over a non-generic ArrayList. The T-typed wrappers cast on the way out,
 * but the inherited ArrayList methods still accept any object. An element of the wrong type
 * therefore fails only when GetAt, PeekAt or TakeAt casts it, with an InvalidCastException.
 */
using System;
using System.Text;

namespace SqlFunctions
{ 
internal class TypedList<T> : System.Collections.ArrayList {
  public TypedList() {
  }
  public TypedList(System.Collections.ICollection collection) : base(collection) {
  }
  public TypedList(int capacity) : base(capacity) {
  }
  public int GetCount() {
    int count = Count;
    return count;
  }
  public virtual void InsertItem(T item, int index) {
    Insert(index, item);
  }
  public virtual void AddItem(T item) {
    Add(item);
  }
  public virtual void AddItems(System.Collections.ICollection collection) {
    AddRange(collection);
  }
  public virtual void InsertAt(int index, T item) {
    InsertItem(item, index);
  }
  public virtual void Overwrite(T item, int index) {
    this[index] = item;
  }
  public T GetAt(int index) {
    T item = (T)this[index];
    return item;
  }
  public T PeekAt(int index) {
    T item = (T)this[index];
    return item;
  }
  public virtual bool RemoveItem(T item) {
    int index = IndexOf(item);
    bool found = index != -1;
    // Only the first equal item is removed; the result says whether one was found.
    if (found == true)     RemoveAt(IndexOf(item));
    bool result;
    result = found;
    return result;
  }
  public virtual void RemoveIndex(int index) {
    RemoveAt(index);
  }
  public override String ToString() {
    StringBuilder builder = new StringBuilder();
    builder.Append('[');
    int i = 0;
    for (; i < Count; ) 
    {
      if (i > 0)       builder.Append(", ");
      builder.Append(this[i].ToString());
      i++;
    }
    builder.Append(']');
    return builder.ToString();
  }
  public override Object Clone() {
    // Copies the element references into a new list of the same T.
    Object copy = new TypedList<T>(this);
    return copy;
  }
  /// <summary>
  /// Reads the item before removing it through the virtual RemoveIndex. An out-of-range index
  /// throws in PeekAt before anything is removed.
  /// </summary>
  public T TakeAt(int index) {
    T item = this.PeekAt(index);
    this.RemoveIndex(index);
    T result = item;
    return result;
  }
}
}
