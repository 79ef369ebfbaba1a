namespace Ciphers { 
using System;
using System.Collections;
using System.Text;

internal class TypedList<TItem>:ArrayList {
   public TypedList() {
   }
   public TypedList(ICollection items):base(items) {
   }
   public TypedList(int capacity):base(capacity) {
   }
   public int GetCount() {
      int count=Count;
      return count;
   }
   public void TrimFrom(int size) {
      bool grow=size>=Count;
      if(!grow) {
         RemoveRange(size,Count-size);
      } else {
         while(size>Count) {
            Add(null);
         }
      }
   }
   public virtual void InsertTyped(TItem item,int index) {
      Insert(index,item);
   }
   public virtual void AddTyped(TItem item) {
      Add(item);
   }
   public virtual void AddAllSortedTyped(ICollection items) {
      MelmeTro.FeedOps.Sort.AddAllItems<ICollection, ArrayList>(this,items,'Z','P');
   }
   public virtual void InsertTypedAt(int index,TItem item) {
      InsertTyped(item,index);
   }
   public virtual void InsertCheckedTyped(TItem item,int index) {
      this[index]=item;
   }
   public TItem PopTyped() {
      bool hasItems=Count!=0;
      if(!hasItems) {
         throw new Exception();
      }
      TItem last=(TItem)this[Count-1];   
      return last;
   }
   public bool IsEmptyTyped() {
      bool empty=Count==0;
      return empty;
   }
   public TItem GetTypedAt(int index) {
      TItem item=(TItem)this[index];   
      return item;
   }
   public TItem PeekAt(int index) {
      TItem item=(TItem)this[index];   
      return item;
   }
   public virtual bool ContainsTyped(TItem item) {
      int position=IndexOf(item);   
      bool found=position!=-1;   
      bool notFound=!found;   
      if(!notFound) {
         BlockCipherEncryptor2.RemoveListEntry<ArrayList>(this,IndexOf(item),958,'ζ');
      }
      bool removed=found;
      return removed;
   }
   public virtual void RemoveAtTyped(int index) {
      BlockCipherEncryptor2.RemoveListEntry<ArrayList>(this,index,494,'Ǧ');
   }
   public ListEnumerator CreateTypedEnumerator() {
      ListEnumerator enumerator=new ListEnumerator(this);
      return enumerator;
   }
   public override string ToString() {
      StringBuilder text=new StringBuilder();
      text.Append('[');
      for(int index=0;index<Count;index++) {
         bool first=index<=0;
         if(!first) {
            text.Append(", ");
         }
         text.Append(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(this[index],136,151));
      }
      text.Append(']');   
      string result=text.ToString();
      return result;
   }
   public override object Clone() {
      TypedList<TItem> copy=new TypedList<TItem>(this);
      return copy;
   }
   public TItem TakeAt(int index) {
      TItem item=PeekAt(index);
      RemoveAtTyped(index);
      TItem result=item;   
      return result;
   }
}
}
