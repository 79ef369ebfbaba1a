namespace Ciphers { 
using System;
using System.Collections;
using System.Text;
using System.Data;

internal class ObjectList:ArrayList {
   public ObjectList() {
   }
   public ObjectList(ICollection items):base(items) {
   }
   public ObjectList(int capacity):base(capacity) {
   }
   public int GetCount() {
      int count=Count;
      return count;
   }
   public void RemoveRange(int size) {
      bool grow=size>=Count;
      if(!grow) {
         RemoveRange(size,Count-size);
      } else {
         while(size>Count) {
            Add(null);
         }
      }
   }
   public virtual void InsertAt(object item,int index) {
      Insert(index,item);
   }
   public virtual void AddItem(object item) {
      Add(item);
   }
   public virtual void AddAllSorted(ICollection items) {
      MelmeTro.FeedOps.Sort.AddAllItems<ICollection, ArrayList>(this,items,'ϱ','ϻ');
   }
   public virtual void InsertSafe(int index,object item) {
      InsertAt(item,index);
   }
   public virtual void InsertRef(int index,object item) {
      InsertChecked(item,index);
   }
   public virtual void InsertChecked(object item,int index) {
      this[index]=item;
   }
   public object Pop() {
      bool hasItems=Count!=0;
      if(!hasItems) {
         throw new Exception();
      }
      return this[Count-1];
   }
   public bool IsEmpty() {
      bool empty=Count==0;
      return empty;
   }
   public object ItemAt(int index) {
      object item=this[index];   
      return item;
   }
   // The names the encoders and readers call these by.
   public object x(int index) {
      return ItemAt(index);
   }
   public int Y() {
      return GetCount();
   }
   public ListEnumerator Enumerate() {
      return CreateEnumerator();
   }
   public int ItemCount() {
      return GetCount();
   }
   public object Get(int index) {
      object item=this[index];   
      return item;
   }
   public virtual bool RemoveItem(object item) {
      int position=IndexOf(item);   
      bool found=position!=-1;   
      bool notFound=!found;   
      if(!notFound) {
         BlockCipherEncryptor2.RemoveListEntry<ArrayList>(this,IndexOf(item),49,'9');
      }
      bool removed=found;
      return removed;
   }
   internal virtual void RemoveAtIndex(int index) {
      BlockCipherEncryptor2.RemoveListEntry<ArrayList>(this,index,360,'Š');
   }
   public ListEnumerator CreateEnumerator() {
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
         text.Append(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(this[index],500,491));
      }
      text.Append(']');   
      string result=text.ToString();
      return result;
   }
   public override object Clone() {
      ObjectList copy=new ObjectList(this);
      return copy;
   }
   internal static DataRow LoadRow<T0>(T0 table,object[] values,bool acceptChanges,int check1,int check2) where T0:DataTable {
      DataRow row=table.LoadDataRow(values,acceptChanges);
      return row;
   }
}
}
