namespace Ciphers { 
using System.Collections;

internal partial class ListEnumerator {
   internal string Label;
   internal string Tag;
   internal bool IsFlagged;
   internal bool IsMarked;
   private BufferedSocketBase.ReadState state=new BufferedSocketBase.ReadState();
   internal ListEnumerator() {
      state.Position=0;
      state.Items=null;
   }
   internal ListEnumerator(ArrayList items) {
      state.Position=0;
      state.Items=items;
   }
   public virtual object Next() {
      object item;
      bool available=state.Items!=null&&state.Position<state.Items.Count;
      if(!available) {
         throw new EndOfSequenceException();
      }
      ArrayList items=state.Items;
      int index=state.Position;
      state.Position=index+1;
      item=items[index];
      return item;
   }
   public virtual bool HasNext() {
      bool hasNext;
      bool exhausted=state.Items==null||state.Position>=state.Items.Count;
      if(!exhausted) {
         hasNext=true;
      } else {
         hasNext=false;
      }
      return hasNext;
   }
}
}
