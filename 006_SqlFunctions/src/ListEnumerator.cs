/*
 * Walks an ArrayList front to back with a cursor through HasMore and NextItem; StringTokenizer
 * overrides both to yield tokens instead. The parameterless constructor leaves the list null, so
 * HasMore is false and NextItem throws.
 */
using System;

namespace SqlFunctions
{ 
public class ListEnumerator {
  private int index = 0;
  private System.Collections.ArrayList list;
  internal ListEnumerator() {
    index = 0;
    list = null;
  }
  internal ListEnumerator(System.Collections.ArrayList list) {
    index = 0;
    this.list = list;
  }
  public virtual Object NextItem() {
    if (list == null || index >= list.Count)     throw new NoMoreElementsException();
    // The list is read live, so items added after the enumerator was created are still reached.
    Object item = list[index++];
    return item;
  }
  public virtual bool HasMore() {
    bool hasMore;
    if (list == null || index >= list.Count) {
      hasMore = false;
    } else {
      hasMore = true;
    }
    return hasMore;
  }
}
}
