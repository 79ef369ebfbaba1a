using System;
using System.Collections;
using System.Collections.Generic;
namespace SqlFunctions {
  internal sealed class RssEnumerable: IRssIterable, System.Collections.Generic.IEnumerable<Binding> {
    #region Private Properties
    //Holds the iterator.
    private OperationIterator _iter = null;
    #endregion

    #region Constructors
    //Instantiates a new iterator.
    public RssEnumerable(ScriptOperation _context, string _operation, Binding _request) {
      this._iter = OperationIterator.Create(_context, _operation, _request, null, null, false);
    }

    //Instantiates a new iterator.
    public RssEnumerable(ScriptOperation _context, Definition _operation, Binding _request) {
      this._iter = OperationIterator.Create(_context, _operation, _request, null, null, false);
    }
    #endregion

    #region Methods

    //Gets the size of the queue.  This method is synchronized and is thread-safe.
    public int GetQueueSize() {
      int _size = _iter.GetQueueSize();
      return _size;
    }

    //Sets the size of the queue.  This method is synchronized and is thread-safe.
    //This method can be called on a non-active operation to prepare for its use.
    public void SetQueueSize(int _size) {
      this._iter.SetQueueSize(_size);
    }

    //Gets the overflow policy of the queue. This method is synchronized and is thread-safe.
    public int GetOverflowPolicy() {
      int _policy = this._iter.GetOverflowPolicy();
      return _policy;
    }

    //Sets the overflow policy of the queue.  This method is synchronized and is thread-safe.
    public void SetOverflowPolicy(int _policy) {
      this._iter.SetOverflowPolicy(_policy);
    }

    //Gets the current time-out value in seconds. This method is synchronized and is thread-safe.
    public int GetTimeoutSeconds() {
      int _timeout = this._iter.GetTimeoutSeconds();
      return _timeout;
    }

    //Sets the time-out value in seconds. This method is synchronized and is thread-safe.
    public void SetTimeoutSeconds(int _timeout) {
      this._iter.SetTimeoutSeconds(_timeout);
    }

    //Checks whether there are more values on the server. This method is synchronized and is thread-safe.
    //NOTE: Don't do something like "if (iterator.hasNext())...  elese" because the hasNext may block waiting on results, and by the time it is returned them by be gone and block.  Instead do if (hasNext()) {item=next()} else {...}"
    public bool WaitForAnyItem() {

      //Call the operations hasNext method.
      bool _next = this._iter.WaitForItems(-1);
      return _next;
    }

    //Checks whether an item arrives within the specified time.
    public bool WaitForItemWithin(int _seconds) {

      //Call the operations hasNext method.
      bool _next = this._iter.WaitForItems(_seconds);
      return _next;
    }

    //Gets the next item in the queue.
    public Binding ReadItem() {

      //Read the next item.
      Binding _item = this._iter.ReadItem();

      //Return the item.
      Binding _return = _item;
      return _return;
    }

    //Gets the current item.
    public Binding PeekItem() {

      //Read the current item.
      Binding _item = this._iter.PeekItem();

      //Return the item.
      Binding _return = _item;
      return _return;
    }

    //Copies the next item into the specified context.
    public void ExecuteInContext(ElementFactory _context) {
      this._iter.ExecuteInContext(_context);
    }

    //Cancels the iterator.
    public void Close() {
      this._iter.Abort(null);
    }

    //Cancels the iterator with the specified exception.
    public void AbortWith(NamedException _e) {
      this._iter.Abort(_e);
    }

    //Gets the state of the iterator.
    public Binding GetStatusInfo() {
      Binding _item = this._iter.GetStatus();
      return _item;
    }

    //Gets whether the iterator is done retrieving all values.
    public bool IsFinished() {
      bool _finished = this._iter.IsFinished();
      return _finished;
    }

    //Returns an enumerator for this iterator.
    public System.Collections.Generic.IEnumerator<Binding> GetEnumerator() {
      System.Collections.Generic.IEnumerator<Binding> _iter = new RssItemEnumerator(this._iter);
      return _iter;
    }

    //Returns an enumerator for this iterator.
    IEnumerator IEnumerable.GetEnumerator() {
      IEnumerator _iter = this.GetEnumerator();
      return _iter;
    }
    #endregion

    public sealed class RssItemEnumerator: System.Collections.Generic.IEnumerator<Binding>, IDisposable, IEnumerator {
      #region Properties
      //The iterator.
      private OperationIterator _iter = null;
      //The current item.
      private Binding _current = null;
      #endregion

      #region Constructors
      public RssItemEnumerator(OperationIterator _iter) {
        this._iter = _iter;
      }
      #endregion

      #region Interface
      //Closes the iterator.
      public void Dispose() {
        try {
          _iter.Abort(null);
        } catch (NamedException) {
        }
      }

      //Moves to the next row.
      public bool MoveNext() {

        //Get whether there is a next.
        if (this._iter.WaitForItems(-1)) {
          this._current = this._iter.ReadItem();
          return true;
        } else {
          this._current = null;
          return false;
        }
      }

      //Resets the current position.  (Not Supported)
      public void Reset() {
        throw new NamedException("mirorel:iterator", "Reset is not supported.");
      }

      //Gets the current item.
      public Binding Current {
        get {
          Binding _current = this._current;
          return _current;
        }
      }

      //Gets the current item.
      object IEnumerator.Current {
        get {
          object _current = this._current;
          return _current;
        }
      }
      #endregion
    }
  }
}
