using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;

namespace SqlFunctions {
  internal sealed class OperationIterator: ISchemaApplier {
    #region Properties
    //The operation to call.
    private string _operation = null;
    //The definition to call for operation.
    private Definition _datasource = null;
    //The script to run for operation.
    private ScriptParser _query = null;
    //The listener to notify when the state changes.
    private IStatusSink _handler = null;
    //A queue to hold the responses of the operation.
    private Queue _queue = new Queue(5000);
    //Thread that calls the operation and fills the queue.
    private Thread _thread = null;
    //An object used to synchronize access to the queue and the current iterator.
    private Object _sync = new Object();
    //The state of the thread that fills the queue.
    //0-Stopped
    //1-Starting
    //2-Stopping
    //3-Running
    private int _state = 0;
    //The exception the iterator was cancelled with.
    private NamedException _exception = null;
    //The last time a result is read from the results iterator.
    private long _lasttime = 0;
    //The copy of the request context used to call the operation.
    private RequestContext _conn = null;
    //The schema applier that receives each item as well.
    private ISchemaApplier _adap = null;
    //The request item for the operation.
    private Binding _request2 = null;
    //The type of operation we are actually performing during the iterator.
    //0-String - _operation
    //1-Definition - _datasource
    //2-Script - _query
    private int _type = 0;
    //The size of the blocking queue for items returned from the iterator.
    private int _size = 5000;
    //Defines what to do when the queue is full.
    //0-Drop the item.
    //1-Wait for space.
    private int _overflowpolicy = 0;
    //The timeout (in milli-seconds) for the entire iterator.  This is not the timeout for locking the shared resources.
    //Those are hard-coded to 20ms and 2s.
    //A value of zero or less disables the timeout.
    private int _timeout = 120000;
    #endregion

    #region Constructors

    //Gives the iterator the specified operation name.
    private OperationIterator(ScriptOperation _context, string _operation, Binding _request2) {
      this._conn = CopyContext(_context.GetContext(), this);
      this._type = 0;
      this._operation = _operation;
      this._request2 = _request2;
    }

    //Gives the iterator the specified definition.
    private OperationIterator(ScriptOperation _context, Definition _datasource, Binding _request2) {
      this._conn = CopyContext(_context.GetContext(), this);
      this._type = 1;
      this._datasource = _datasource;
      this._request2 = _request2;
    }

    //Gives the iterator the specified script.
    private OperationIterator(ScriptOperation _context, ScriptParser _query, Binding _request2) {
      this._conn = CopyContext(_context.GetContext(), this);
      this._type = 2;
      this._query = _query;
      this._request2 = _request2;
    }

    //Applies the input parameters to the context.
    private void ApplyParameters(ExtraInfoMap _opcontext) {
      if (!(_opcontext == null)) {
        EngineHost.ApplyInputParameters(this._conn, _opcontext);
      }
    }

    //Sets the schema applier to forward items to.
    private void SetAdapter(ISchemaApplier _adap) {
      this._adap = _adap;
    }

    #endregion

    #region Interface
    //Gets the size for the queue.
    public int GetQueueSize() {
      int _size;
      //Synchronize the access.
      lock (this._sync) {
        _size = this._size;
      }
      return _size;
    }

    //Sets the size for the queue.
    public void SetQueueSize(int _size) {

      //Check if the size is less than one.
      if (_size <= 0) {
        throw new NamedException("mirorel:iterator", "Invalid queue size.");
      }

      //Check if it is different then what is already set.
      if (this._size != _size) {

        //Set the size.
        lock (this._sync) {
          this._size = _size;

          //Notify that we have modified something.
          LockHelper.Notify(this._sync);
        }
      }
      return;
    }

    //Gets the overflow policy.
    public int GetOverflowPolicy() {
      int _policy;
      //Synchronize the access.
      lock (this._sync) {
        _policy = this._overflowpolicy;
      }
      return _policy;
    }

    //Sets the overflow policy.
    public void SetOverflowPolicy(int _policy) {

      //Check for a valid overflow policy.
      if (_policy != 0 && _policy != 1) {
        throw new NamedException("mirorel:iterator", "Unknown overflow policy.");
      }

      //Check the current overflow policy.
      if (this._overflowpolicy != _policy) {

        //Set the overflow policy.
        lock (this._sync) {
          this._overflowpolicy = _policy;

          //Notify that we have modified something.
          LockHelper.Notify(this._sync);
        }
      }
      return;
    }

    //Gets the current timeout.
    public int GetTimeoutSeconds() {
      int _timeout;
      //Synchronize the access.
      lock (this._sync) {
        _timeout = this._timeout / 1000;
      }
      return _timeout;
    }

    //Sets the current timeout.
    public void SetTimeoutSeconds(int _timeout) {

      //Check for a valid timeout.
      if (this._timeout != _timeout) {

        //Set the  current timeout.
        lock (this._sync) {
          this._timeout = _timeout * 1000;
        }
      }
      return;
    }

    //Gets whether the operation has finished and the queue is empty.
    public bool IsFinished() {
      bool _finished = (this._state == 3 && !(this._queue.Count > 0));
        return _finished;
    }

    //Sets the listener for events.
    public void SetStatusListener(IStatusSink _listener) {
      this._handler = _listener;
    }

    //Gets the current state of the iterator.
    public Binding GetStatus() {

      //Build the state.
      AttributeItem _state = this._conn.NewItem();
      _state.ReplaceAttr("state", "" + this._state);
      _state.ReplaceAttr("isrunning", this._state == 1 ? "True" : "False");
      _state.ReplaceAttr("isfinished", IsFinished() ? "True" : "False");
      _state.ReplaceAttr("timeout", "" + this._timeout);
      _state.ReplaceAttr("overflowpolicy", "" + this._overflowpolicy);
      _state.ReplaceAttr("sizeofqueue", "" + this._size);
      _state.ReplaceAttr("lastreadtime", "" + this._lasttime);
      _state.ReplaceAttr("countofqueue", "" + this._queue.Count);

      //Determine the type.
      if (this._type == 0) {
        _state.ReplaceAttr("operation", _operation);
      } else if (this._type == 1) {
        _state.ReplaceAttr("operation", this._datasource.ToString());
      } else if (this._type == 2) {
        _state.ReplaceAttr("operation", "MIRORELFileExec");
      } else {
        _state.ReplaceAttr("operation", "Unknown type: " + this._type);
      }

      //Wrap the state up in an item.
      RssItem _item = new RssItem(_state);
      Binding _item2 = _item;

      //Return the state.
      return _item2;
    }

    //Gets whether the iterator has a next value.
    public bool WaitForItems(int _seconds) {

      //Check for a timeout.
      this.CheckTimeout();

      //Start the thread.
      this.StartThread(_seconds);

      //Determine if there are any values available in the queue.
      bool _hasnext = (this._queue.Count > 0);

      //Return whether the queue has an available item.
      return _hasnext;
    }

    //Returns the next item and removes it from the results.
    public Binding ReadItem() {

      //Get the next item.
      RssItem _item = new RssItem(NextItem());

      //Allow changes to the item.
      _item.SetOpen(true);

      //Return the item.
      Binding _return = _item;
      return _return;
    }

    //Returns the next item.
    //Unlike ReadItem, this method DOES NOT remove the item from the results, but peeks it.
    public Binding PeekItem() {

      //Get the next item.
      RssItem _item = new RssItem((AttributeItem)ReadQueuedItem(false));

      //Allow changes to the item.
      _item.SetOpen(true);

      //Return the item.
      Binding _return = _item;
      return _return;
    }

    //Copies the next item into the metadata of the specified context.
    public void ExecuteInContext(ElementFactory _context) {

      //Check for incorrect _context.
      if (_context == null) {
        throw new NamedException("mirorel:iterator", "The mirorelContext must be set.");
      }

      //Start the thread and wait for an item.
      StartThread(-1);

      //Get the request context.
      RequestContext _datasource = ((ScriptOperation)(object)_context).GetContext();

      //Get the current metadata.
      AttributeItem _env = _datasource.PeekMeta();

      //Add the next item to it.
      _env.Assign(NextItem(), false);

      //Process the metadata.
      _datasource.ProcessWithCurrentHandler(_env);
    }

    //Cancels the iterator.
    public void Abort(NamedException _e) {

      //Cancel only while starting.
      if (this._state != 1) {
        return;
      }

      //Write the state.
      SetException(_e);

      //Wait for cancel.
      SetState(2);
      lock (this._sync) {
        long _time = SystemHelper.NowUnixMillis();
        while (this._state != 3) {
          LockHelper.Wait(this._sync, 20);

          //Check if the cancel has run longer then two seconds.
          if (SystemHelper.NowUnixMillis() - _time > 2000) {
            this._thread.Interrupt();
            this._thread = null;
            SetState(3);
            break;
          }
        }
      }
    }

    //Queues a copy of each item produced by the operation.
    public void ApplySchema(RequestContext _me, AttributeItem _c) {

      //Forward the item to the schema applier.
      if (!(this._adap == null)) {
        this._adap.ApplySchema(_me, _c);
      }

      //Figure out which items to copy.
      AttributeItem _c3 = null;

      //Check how to copy the item.
      if (_me.response == null || !_me.response.IsFeatured) {
        _c3 = AttributeItem.DeepClone(_c, false);
      } else {
        _c3 = AttributeItem.CreateCopy(_c, false);
        _c.ClearAttr("*");
      }

      //Queue the copy.
      EnqueueItem(_c3);

      //Stop the operation when the iterator is stopping.
      if (this._state == 2) {
        if (this._exception == null) {
          this._exception = new BreakOutsideLoopException(null);
        }
        throw this._exception;
      }
    }
    #endregion

    #region Helper Methods
    //Sets the last read time.
    private void ResetLastReadTime() {
      lock (this._sync) {
        this._lasttime = (this._timeout > 0) ? SystemHelper.NowUnixMillis() : 0;
      }
    }

    //Checks if a timeout has occurred.
    private void CheckTimeout() {
      if (this._lasttime > 0 && this._timeout > 0 && (SystemHelper.NowUnixMillis() - this._lasttime > this._timeout)) {

        //Throw an exception.
        throw new NamedException("mirorel:iterator", "Timeout.");
      }
    }

    //Gets the next object from the queue.
    private AttributeItem NextItem() {
      AttributeItem _item = (AttributeItem)ReadQueuedItem(true);
      return _item;
    }

    //Gets the next object from the queue.
    private object ReadQueuedItem(bool _next) {

      //Check for a timeout.
      this.CheckTimeout();

      //Start the thread.
      StartThread(-1);

      //Read the next object.
      object _item = (object) null;
      lock (this._sync) {

        //Check for empty.
        if (this._queue.Count <= 0) {
          throw new NamedException("mirorel:iterator", "No available item.");
        }

        //Get the item.
        if (_next) {
          _item = this._queue.Dequeue();
        } else {
          _item = this._queue.Peek();
        }

        //Reset the last read time.
        this.ResetLastReadTime();

        //Notify threads that are waiting on the queue.
        LockHelper.Notify(this._sync);
      }

      //Check for a null item.
      if (_item == null) {
        throw new NamedException("mirorel:iterator", "Null item.  Should not happen.");
      }

      //See if the item is actually an exception.
      if (_item is NamedException) {
        throw (NamedException)_item;
      }

      //Otherwise, its an item already.
      AttributeItem _rItem = (AttributeItem)_item;
      return _rItem;
    }

    //Puts the specified item in the queue.
    //This method must not be inside a lock.
    private void EnqueueItem(object _item) {

      try {

        //Check for a timeout.
        this.CheckTimeout();

        //Lock to write to the queue.
        lock (this._sync) {

          //Check for room in the queue.  If there is not room determine what to do.
          if (this._queue.Count >= this._size && !(_item is NamedException)) {

            //Check the overflow policy.
            switch (this._overflowpolicy) {
              case 0: {
                  return;
                }
              case 1: {

                  //Contine waiting for space.
                  while (this._queue.Count >= this._size && this._state != 2) {
                    LockHelper.Wait(this._sync, 20);

                    //Check for a timeout.
                    this.CheckTimeout();
                  }
                  break;
                }
              default: {
                  throw new NamedException("mirorel:iterator", "Unknown overflow policy.");
                }
            }
          }

          //Write the value.
          this._queue.Enqueue(_item);

          //Notify threads that are waiting on the queue.
          LockHelper.Notify(this._sync);
        }
      } catch (NamedException _e) {

        //Cancel the operation.
        Abort(_e);
      }
    }

    //Creates the thread for call the operation to fill the queue.
    private void StartThread(int _timeout) {

      //If the queue has items, just return.
      if (this._queue.Count > 0) {
        return;
      }
      lock (this._sync) {

        //Check for a new thread.
        if (this._thread == null) {

          //Starting it.
          this._thread = new Thread(new ThreadStart(RunOperation));
          this._thread.IsBackground = true;
          SetState(1);

          //Reset the last read time to now.
          this.ResetLastReadTime();
          this._thread.Start();
        }

        //Only want to start thread.
        if (_timeout == 0) {
          return;
        }

        //Determine the wait time.
        long _endtime = (_timeout > 0) ? SystemHelper.NowUnixMillis() + _timeout : 0;

        //Waiting for an item in the queue or for the thread to terminate.
        while (this._queue.Count <= 0 && this._state != 3 && (_endtime == 0 || _endtime > SystemHelper.NowUnixMillis())) {
          this.CheckTimeout();
          LockHelper.Wait(this._sync, 20);
        }
      }
    }

    //Cancels the operation.
    private void SetException(NamedException _e) {
      lock (this._sync) {
        this._exception = _e;
      }
    }

    //Writes the state of the thread.
    private void SetState(int _state) {
      lock (this._sync) {
        this._state = _state;

        //Notify whoever is waiting.
        LockHelper.Notify(this._sync);

        //Call the listener.
        if (!(this._handler == null)) {
          this._handler.SetStatus(this._state);
        }
      }
    }

    //Reads the value from the operation.
    private void RunOperation() {
      try {

        //Set the thread name.
        LockHelper.CurrentThread().Name = "MelmeTro op iterator caller";

        //Check for cancel.
        if (this._state == 2) {
          return;
        }

        //Get the request record if one exists.
        AttributeItem _request = null;
        if (!(this._request2 == null)) {
          _request = ((RssItem)this._request2).GetRecord();
        }

        //Check for cancel.
        if (this._state == 2) {
          return;
        }

        //Based on the type call the operation.
        if (this._type == 0) {

          //Iterate through the operation.
          this._conn.RunNamedFunction(this._operation, _request, null, null, null);
        } else if (this._type == 1) {

          //Iterate through the operation.
          this._conn.RunFunction(this._datasource, _request, null, null, null);
        } else if (this._type == 2) {
          try {

            //Set the input.
            if (!(_request == null)) {
              this._conn.PushOutput(_request);
            }

            //Execute the script.
            this._query.Run(this._conn);
          } finally {

            //Remove the input.
            if (!(_request == null)) {
              this._conn.PopOutput();
            }
          }
        } else {
          throw new NamedException("mirorel:iterator", "Unknown call type: " + this._type + ".");
        }
      } catch (NamedException _e) {

        //Call whover is waiting
        if (!_e.Equals(this._exception)) {
          EnqueueItem(_e);
        }
      } finally {

        //Set the thread state to stopped.
        SetState(3);
      }
    }

    //Creates a copy of the specified context, and sets its schema applier.
    private static RequestContext CopyContext(RequestContext _adap, ISchemaApplier _adap2) {

      //Check for an empty _adap.
      if (_adap == null) {
        return null;
      }

      //Create a copy of the previous context.
      RequestContext _adap3 = _adap.CreateCleanContext(_adap2, _adap.outputStream, _adap.inputStream);
      _adap3.response = FeedItem.Clone(_adap.response);
      _adap3.flushed = _adap.flushed;

      //Iterate through the parameters setting them.
      for (int _i = 0; _i < _adap3.response.Tags.GetCount(); _i++) {

        //Get the name of the parameter.
        string _name = (string)_adap.response.Tags.PeekAt(_i);

        //Check for null value
        if (!(_adap.items.GetValue(_name) == null)) {
          _adap3.items.SetValue(_name, _adap.items.GetValue(_name));
        }
      }
      return _adap3;
    }
    #endregion

    #region Static Methods
    //Creates an iterator.
    public static OperationIterator Create(ScriptOperation _context, object _operation, Binding _request, ExtraInfoMap _opcontext, ISchemaApplier _adap, bool _start) {

      //Check for an incorrect _context. This should never happen.
      if (_context == null) {
        throw new NamedException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
      }

      //Decalre an iterator.
      OperationIterator _iter = null;

      //Determine the type of _operation.
      if (_operation == null || _operation is string) {

        //Create the iterator.
        _iter = new OperationIterator(_context, (string)_operation, _request);
      } else if (_operation is Definition) {

        //Create the iterator.
        _iter = new OperationIterator(_context, (Definition)_operation, _request);
      } else if (_operation is ScriptParser) {

        //Create the iterator.
        _iter = new OperationIterator(_context, (ScriptParser)_operation, _request);
      } else {
        throw new NamedException("mirorel:iterator", "Unknown call type.  Shouldn't happen!");
      }

      //Check for parameters.
      if (!(_opcontext == null)) {
        _iter.ApplyParameters(_opcontext);
      }

      //Check for an adapter type.
      if (!(_opcontext == null)) {
        _iter.SetAdapter(_adap);
      }

      //Check if we need to start it.
      if (_start) {
        _iter.StartThread(0);
      }

      //Return the iterator.
      OperationIterator _iterator = _iter;
      return _iterator;
    }
    #endregion
  }
}
