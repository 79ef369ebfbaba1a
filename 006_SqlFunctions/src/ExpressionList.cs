using System;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
    /// <summary>
    /// Provides a convenience collection for objects.
    /// </summary>
    /// 
    /// <typeparam name="T">The type of objects in the collection.</typeparam>
    /// 
    public class ExpressionList<T> : IList<T>, ICollection<T>, IEnumerable<T>, IList, ICollection, IEnumerable
    {
        #region List<T> Delegations
        public void Add(T item)
        {
            this.list.Add(item);
        }

        #region Indexed Access

        public void InsertAt(int index, T item)
        {
            this.list.Insert(index, item);
        }

        public void AddRange(ICollection<T> items)
        {
            this.list.AddRange((IEnumerable<T>)items);
        }

        public T GetAt(int index)
        {
            T returnValue = this[index];
            return returnValue;
        }

        public void SetAt(int index, T item)
        {
            this[index] = item;
        }
        #endregion

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            System.Collections.IEnumerator returnValue = this.GetCursor();
            return returnValue;
        }

        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            System.Collections.Generic.IEnumerator<T> returnValue = this.GetCursor();
            return returnValue;
        }

        public ItemEnumerator<T> GetCursor()
        {
            ItemEnumerator<T> returnValue = new ItemEnumerator<T>(this);
            return returnValue;
        }

        #region IList<T> Members

        public T this[int index]
        {
            get
            {
                T returnValue = this.list[index];
                return returnValue;
            }
            set
            {
                this.list[index] = value;
            }
        }

        public int GetCount()
        {
            int returnValue = this.list.Count;
            return returnValue;
        }
        #endregion

        #region Conversions
        public T[] ToArray()
        {
            T[] list = this.ToTypedArray(typeof(T));
            return list;
        }

        public T[] ToTypedArray(Type arrayType)
        {
            T[] items = new T[this.GetCount()];

            for (int i = 0; i < this.GetCount(); i++)
            {
                items[i] = this.GetAt(i);
            }

            T[] returnValue = items;
            return returnValue;
        }
        #endregion

        #region ICollection<T> Members

        public bool Contains(T item)
        {
            bool returnValue = this.list.Contains(item);
            return returnValue;
        }

        public virtual void Clear()
        {
            this.list.Clear();
        }

        public int IndexOf(T item)
        {
            int returnValue = this.list.IndexOf(item);
            return returnValue;
        }

        public int Count
        {
            get
            {
                int returnValue = this.GetCount();
                return returnValue;
            }
        }

        public void RemoveAt(int index)
        {
            this.list.RemoveAt(index);
        }
        #endregion
        #endregion

        #region IList Members
        public void CopyTo(T[] array, int index)
        {
            this.list.CopyTo(array, index);
        }

        bool System.Collections.IList.IsReadOnly
        {
            get
            {
                bool returnValue = ((System.Collections.IList)this.list).IsReadOnly;
                return returnValue;
            }
        }

        bool System.Collections.IList.IsFixedSize
        {
            get
            {
                bool returnValue = ((System.Collections.IList)this.list).IsFixedSize;
                return returnValue;
            }
        }

        object System.Collections.IList.this[int index]
        {
            get
            {
                object returnValue = ((System.Collections.IList)this.list)[index];
                return returnValue;
            }
            set
            {
                ((System.Collections.IList)this.list)[index] = value;
            }
        }

        void System.Collections.IList.Remove(object item)
        {
            ((System.Collections.IList)this.list).Remove(item);
        }

        void System.Collections.IList.Insert(int index, object item)
        {
            ((System.Collections.IList)this.list).Insert(index, item);
        }

        int System.Collections.IList.IndexOf(object item)
        {
            int returnValue = ((System.Collections.IList)this.list).IndexOf(item);
            return returnValue;
        }

        bool System.Collections.IList.Contains(object item)
        {
            bool returnValue = ((System.Collections.IList)this.list).Contains(item);
            return returnValue;
        }

        int System.Collections.IList.Add(object item)
        {
            int returnValue = ((System.Collections.IList)this.list).Add(item);
            return returnValue;
        }
        #endregion

        #region ICollection Members

        void System.Collections.ICollection.CopyTo(
                        System.Array array, int index)
        {
            ((System.Collections.ICollection)this.list).CopyTo(array, index);
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get
            {
                bool returnValue = ((System.Collections.ICollection)this.list).IsSynchronized;
                return returnValue;
            }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get
            {
                object returnValue = ((System.Collections.ICollection)this.list).SyncRoot;
                return returnValue;
            }
        }
        #endregion

        #region IList<T> Members

        bool System.Collections.Generic.ICollection<T>.IsReadOnly
        {
            get
            {
                bool returnValue = ((System.Collections.Generic.ICollection<T>)this.list).IsReadOnly;
                return returnValue;
            }
        }

        public void Insert(int index, T item)
        {
            this.list.Insert(index, item);
        }

        public bool Remove(T item)
        {
            bool returnValue = this.list.Remove(item);
            return returnValue;
        }
        #endregion

        public void Sort(Comparison<T> comparer)
        {
            this.list.Sort(comparer);
        }

        /// <summary>
        /// Every member above delegates to this list, so its ordering, bounds checks and exceptions
        /// apply.
        /// </summary>
        private List<T> list = new List<T>();

        public ExpressionList()
        {
        }
    }
}
