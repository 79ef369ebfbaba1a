using System.Collections.Generic;

namespace Asn1Codec {
  internal sealed class ItemList<T> {
    private List<T> items = new List<T>();

    public void Append(T item) {
      this.items.Add(item);
    }

    public void AppendAll(ItemList<T> other) {
      for (int index = 0; index < other.GetCount(); index++) {
        Append(other.GetAt(index));
      }
    }

    public bool Contains(T item) {
      return (this.items.Contains(item));
    }

    public T GetAt(int index) {
      return this.items[index];
    }

    public void SetAt(int index, T item) {
      this.items[index] = item;
    }

    public int GetCount() {
      return this.items.Count;
    }

    public void Resize(int size) {
      int count = GetCount();
      if (count < size) {
        for (int index = count; index < size; index++) {
          Append(default(T));
        }
      }
      else if (count > size) {
        for (int index = count; index > size; index--) {
          this.RemoveAt(index - 1);
        }
      }
    }

    public void Clear() {
      this.items.Clear();
    }

    public bool IsEmpty() {
      return (this.items.Count == 0);
    }

    public T Last() {
      if (GetCount() == 0) {
        throw new System.Exception();
      }

      return this.items[GetCount() - 1];
    }

    public void RemoveAt(int index) {
      this.items.RemoveAt(index);
    }

    public void InsertAt(T item, int index) {
      this.items.Insert(index, item);
    }
  }
}
