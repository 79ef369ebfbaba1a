using System;
using System.Collections;
using MelmeTro;
using EvdeFen.Functions;

namespace Asn1Codec {
    /// <summary>
    /// The execution context handed to scripts. It wraps the current request's source (output),
    /// result (input) and meta items, and routes calls back into the RequestContext.
    /// </summary>
    internal sealed class OperationContext : MIRORELContext, SqlFunctions.ElementFactory {

    private const string _noOperation = "The operation must be specified.";
		
    private AttributeItem metaItem;
		private AttributeItem outputItem;		
		private DateBound callback;		
		private RequestContext myevent;
		private AttributeItem inputItem;
		

       /**
	   * Constructor
	   * @param	evt		Request context used with this execution context.
	   */
		public OperationContext(RequestContext evt) {
		
			callback = null;
			outputItem = null;
			inputItem = null;

			myevent = evt;

			// The source item becomes the writable output, the result item the read-only input,
			// and the top item the writable meta item.
			object evtItem = evt.PeekSource();
			if (evtItem is FeedElement) {
				outputItem = new AttributeItem ((FeedElement) (evtItem));
				outputItem.SetWritable(true);
			}

			evtItem = evt.PeekResultItem();
			if (evtItem is FeedElement) {
				inputItem = new AttributeItem ((FeedElement) evtItem);
			}

			evtItem = evt.PeekItem();
			if ((FeedElement) evtItem != null) {
				metaItem = new AttributeItem ((FeedElement) evtItem);
				metaItem.SetWritable(true);
			}

			// The response writer is the one on top of the request's operation stack. It is null when
			// that object is not a DateBound, and PushItem then throws.
			callback = evt.PopOperation () as DateBound;
		}

    /**
	   * Constructor
	   * @param	evt		Request context used with this execution context.
	   */
		public OperationContext(RequestContext evt, AttributeItem item, AttributeItem outputItem, AttributeItem metaItem, DateBound callback) {

			this.callback = null;
			this.outputItem = null;
			this.inputItem = null;

			myevent = evt;

			this.outputItem = outputItem;
			// This constructor calls SetWritable on outputItem and metaItem directly, so neither
			// may be null.
			this.outputItem.SetWritable(true);

			this.inputItem = item;
			this.metaItem = metaItem;
			this.metaItem.SetWritable(true);
			this.callback = callback;
		}

		/**
		 * Append an output attribute.
		 * @param	name	The name of the attribute 
		 * @param	value	The value of the attribute 
		 */
		public void AppendAttribute(string name, string value) {
			outputItem.AppendAttr(name, value);
		}

		/**
		 * Call an operation. 
		 * @param	operation		The name of the operation.
		 */
		public void Call(string operation) {
			// Check for null operation
			if (operation == null) {
				throw new MIRORELException("mirorel:call", _noOperation);
			}

			myevent.RunOperation (operation, null, null, null, null);
		}

		/**
		 * Call an operation. 
		 * @param	operation		The operation object to call.
		 */
		public void Call(MelmeTro.MIRORELOperation operation) {
			if (operation == null) {
				throw new MIRORELException("mirorel:call", _noOperation);
			}

			myevent.ExecuteOperation(operation, null, null, null, null);
		}

		/**
		 * Call an operation asynchronously.
		 * @param	operation		The name of the operation.
		 */
		public void CallAsync(string operation) {
			CallAsync(operation, null, null, null, null);
		}

		/**
		 * Call an operation.
		 * @param	operation		The operation object to call.
		 * @param	item		The input item.
		 */
		public void Call(MelmeTro.MIRORELOperation operation, MelmeTro.MIRORELItem mirorelItem)
		{

			CallWithItem(null, operation, mirorelItem);

		}

		/**
		 * Call an operation.
		 * @param	operation		The name of the operation.
		 * @param	item		The input item.	
		 */
		public void Call(string operation,MelmeTro.MIRORELItem mirorelItem)
		{

			CallWithItem(operation, null, mirorelItem);

		}

		// One of operation or mirorelOperation must be non null.
		// If operation is not null it is called by name, else mirorelOperation is called.
		public void CallWithItem(String operation, MelmeTro.MIRORELOperation mirorelOperation, MelmeTro.MIRORELItem mirorelItem) {
			MelmeTro.MIRORELItem realItem = null;

			// Check for null operations -- one of operation or mirorelOperation must be non-null
			if ((operation == null) && (mirorelOperation == null)) {
				throw new MIRORELException("mirorel:call", _noOperation);
			}

			// Check for null item -- if item is null create an empty item
			if (mirorelItem == null) {
				mirorelItem = new AttributeItem (new FeedElement());
			}
			
			// Check real item	
			if (mirorelItem is AttributeItem) {
				realItem = (AttributeItem) mirorelItem;
			} else {
				throw new MIRORELException ("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}

			if (operation != null) {
				myevent.RunOperation (operation, ((AttributeItem)realItem).GetNode(), null, null, null);
			} else {
				myevent.ExecuteOperation (mirorelOperation, ((AttributeItem)realItem).GetNode(), null, null, null);
			}
		}

		/**
		 * Call an operation asynchronously.
		 * @param	operation		The name of the operation.
		 * @param	item		The input item.
		 */
		public void CallAsync(string operation, MelmeTro.MIRORELItem mirorelItem) {
			CallAsync(operation, mirorelItem, null, null, null);
		}

		/**
		 * Call an operation with a callback.
		 * @param	operation		The name of the operation.
		 * @param	item		The input item.
		 * @param	callback	The callback.
		 */
		public void Call(String operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback){
			CallWithCallback(operation, null, mirorelItem, callback);
		}

		public void Call(MelmeTro.MIRORELOperation operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback){
			CallWithCallback(null, operation, mirorelItem, callback);
		}

		public void CallWithCallback(String operation, MelmeTro.MIRORELOperation mirorelOperation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback) {
			MelmeTro.MIRORELItem realItem = null;
			CacheItemSink realCallback = null;

            // Check for null operations -- one of operation or mirorelOperation must be non-null
            if ((operation == null) && (mirorelOperation == null))
            {
            	throw new MIRORELException("mirorel:call", _noOperation);
            }

			// Check input item
			if (mirorelItem == null) {
				mirorelItem = new AttributeItem ((new FeedElement()));
			}

			// Check real item
			if (mirorelItem is AttributeItem) {
				realItem = (AttributeItem) mirorelItem;
			} else {
				throw new MIRORELException ("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}

			// Create a real callback from the "virtual" callback.	
			realCallback = new CacheItemSink (callback);
				
			if (operation != null) {
				
				myevent.RunOperation (operation, ((AttributeItem)(realItem)).GetNode(), realCallback, null, null);
			
			} else {
				
				myevent.ExecuteOperation (mirorelOperation, ((AttributeItem)(realItem)).GetNode(), realCallback, null, null);
			}
		}

		public void CallAsync(String operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback) {
			CallAsync(operation, mirorelItem, callback, null, null);
		}

		/**
		 * Call an operation with a callback and output item.
		 * @param	operation		The name of the operation.
		 * @param	item		The input item.
		 * @param	callback	The callback.
		 * @param	outputItem	The output item.
		 */
		public void Call(string operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback, MelmeTro.MIRORELItem outputItem) {
			CallWithOutput(operation, null, mirorelItem, callback, outputItem);
		}

		public void Call(MelmeTro.MIRORELOperation operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback, MelmeTro.MIRORELItem outputItem){
			CallWithOutput(null, operation, mirorelItem, callback, outputItem);
		}

		/// <summary>
		/// A missing output item is replaced by a fresh writable one. A caller-supplied output must
		/// already be writable, which keeps a read-only input item from being reused as another
		/// call's output.
		/// </summary>
		public void CallWithOutput(string operation, MelmeTro.MIRORELOperation mirorelOperation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback, MelmeTro.MIRORELItem mirorelOutputItem) {
            MelmeTro.MIRORELItem realItem = null;
			MelmeTro.MIRORELItem realOutputItem = null;
			CacheItemSink realCallback = null;

            // Check for null operations -- one of operation or mirorelOperation must be non-null
            if ((operation == null) && (mirorelOperation == null)) {
				throw new MIRORELException("mirorel:call", _noOperation);
			}

			// Check for null item
			if (mirorelItem == null) {
				mirorelItem = new AttributeItem (new FeedElement());
			}

			// Check for null output item
			if (mirorelOutputItem == null) {
				mirorelOutputItem = new AttributeItem (new FeedElement());

				((AttributeItem)(mirorelOutputItem)).SetWritable(true);
			}


			// Check real item
			if (mirorelItem is AttributeItem) {
				realItem = (AttributeItem)mirorelItem;
			} else {
				throw new MIRORELException ("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}

			// Check real output item
			if (mirorelOutputItem is AttributeItem) {
				realOutputItem = (AttributeItem) mirorelOutputItem;
			} else {
				throw new MIRORELException ("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}

			if (!((AttributeItem)(realOutputItem)).IsWritable()) {
				throw new MIRORELException ("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}

			// Create a real callback from the "virtual" callback.	
			realCallback = new CacheItemSink (callback);
				
			if (operation != null) {
				myevent.RunOperation (operation, ((AttributeItem)realItem).GetNode(), realCallback, ((AttributeItem)realOutputItem).GetNode(), null);
			} else {
				myevent.ExecuteOperation (mirorelOperation, ((AttributeItem)(realItem)).GetNode(), realCallback, ((AttributeItem)(realOutputItem)).GetNode(), null);
			}
		}

		public void CallAsync(String operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback, MelmeTro.MIRORELItem outputItem){
			CallAsync(operation, mirorelItem, callback, outputItem, null);
		}

		/**
		 * Call an operation with a callback, input item, output and meta item.
		 * @param	operation	The name of the operation.
		 * @param	item		The input item.
		 * @param	callback	The callback.
		 * @param	outputItem	The output item.
		 * @param	metaItem	The meta item.
		 */
		public void Call(string operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback, MelmeTro.MIRORELItem mirorelOutputItem, MelmeTro.MIRORELItem metaItem) {
			CallWithInputOutputs(operation, null, mirorelItem, callback, mirorelOutputItem, metaItem);
		}

		public void CallOperationWithOutputs(MelmeTro.MIRORELOperation operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback, MelmeTro.MIRORELItem mirorelOutputItem, MelmeTro.MIRORELItem metaItem){
			CallWithInputOutputs(null, operation, mirorelItem, callback, mirorelOutputItem, metaItem);
		}

		// If operation is non null, it is called by name.
		// Else mirorelOperation is called.
		public void CallWithInputOutputs(string operation, MelmeTro.MIRORELOperation mirorelOperation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback, MelmeTro.MIRORELItem mirorelOutputItem, MelmeTro.MIRORELItem mirorelMetaItem) {
			MelmeTro.MIRORELItem realItem = null;
			MelmeTro.MIRORELItem realOutputItem = null;
			CacheItemSink realCallback = null;
			MelmeTro.MIRORELItem realMetaItem = null;
				
			// Check for null operations -- one of operation or mirorelOperation must be non-null
			if ((operation == null) && (mirorelOperation == null))
			{
				throw new MIRORELException("mirorel:call", _noOperation);
			}

			// Check input item
			if (mirorelItem == null) {
				mirorelItem = new AttributeItem ((new FeedElement()));
			}

			// Check for null output item
			if (mirorelOutputItem == null) {
				mirorelOutputItem = new AttributeItem ((new FeedElement()));
				((AttributeItem)(mirorelOutputItem)).SetWritable(true);
			}

			// Check meta item
			if (mirorelMetaItem == null) {
				mirorelMetaItem = new AttributeItem ((new FeedElement()));
				((AttributeItem)(mirorelMetaItem)).SetWritable(true);
			}

			// Check real item
			if (mirorelItem is AttributeItem) {
				realItem = (AttributeItem) mirorelItem;
			} else {
				throw new MIRORELException ("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}

			// Check real output item
			if (mirorelOutputItem is AttributeItem) {
				realOutputItem = (AttributeItem) mirorelOutputItem;
			} else {
				throw new MIRORELException ("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}

			// Check real meta item
			if (mirorelMetaItem is AttributeItem) {
				realMetaItem = (AttributeItem) mirorelMetaItem;
			} else {
				throw new MIRORELException ("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}

			// Only consider the output item if it is a proper output item
			if (!((AttributeItem)(realOutputItem)).IsWritable()) {
				throw new MIRORELException ("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}

			if (!((AttributeItem)(realMetaItem)).IsWritable()) {
				throw new MIRORELException ("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}

			realCallback = new CacheItemSink (callback);

			if (operation != null) {
				myevent.RunOperation (operation, ((AttributeItem)(realItem)).GetNode(), realCallback, ((AttributeItem)(realOutputItem)).GetNode(), ((AttributeItem)(realMetaItem)).GetNode());
			} else {
				myevent.ExecuteOperation (mirorelOperation, ((AttributeItem)(realItem)).GetNode(), realCallback, ((AttributeItem)(realOutputItem)).GetNode(), ((AttributeItem)(realMetaItem)).GetNode());
			}
		}

		/// <summary>
		/// Unlike the synchronous calls, null items are passed through as null nodes rather than
		/// replaced, and only a named operation is accepted.
		/// </summary>
		public void CallAsync(String operation, MelmeTro.MIRORELItem mirorelItem, MelmeTro.MIRORELCallback callback, MelmeTro.MIRORELItem mirorelOutputItem, MelmeTro.MIRORELItem mirorelMetaItem) {
			FeedElement item, outputItem, metaItem;

			// Check for null operation
			if (operation == null) {
				throw new MIRORELException ("mirorel:callasync", _noOperation);
			}

			item = null;
			outputItem = null;
			metaItem = null;

			// Check real item
			if (mirorelItem != null) {
				item = ((AttributeItem)(mirorelItem)).GetNode();
			}
				
			// Check real output item
			if (mirorelOutputItem != null) {
				outputItem = ((AttributeItem)(mirorelOutputItem)).GetNode();
			}

			// Check real meta item
			if (mirorelMetaItem != null) {
				metaItem = ((AttributeItem)(mirorelMetaItem)).GetNode();
			}

			// Only consider the output item if it is a proper output item
			if (mirorelOutputItem != null && !((AttributeItem)(mirorelOutputItem)).IsWritable()) {
				throw new MIRORELException ("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}

			if (mirorelMetaItem != null && !((AttributeItem)(mirorelMetaItem)).IsWritable()) {
				throw new MIRORELException ("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}

			myevent.InvokeCallback (operation, item, callback, outputItem, metaItem);
		}

		/**
		 * Remove a specific output attribute.
		 * @param	attrname	The attribute name to remove
		 * If attrname is *, the complete outputitem is cleared
		 */
		public void Clear(string attrname) {
			outputItem.ClearAttrs(attrname);
		}

		/**
		 * Create an item.
		 * @return				An item.
		 */
		public MIRORELItem CreateItem() {
			object item = new FeedElement ();
			object evtItem = new AttributeItem ((FeedElement) (item));

			((AttributeItem) (evtItem)).SetWritable (true);

			object retVal = ((AttributeItem)(evtItem));

			return (MIRORELItem) retVal;
		}

		/**
		 * Create an item from a set of items.
		 * @param	items	The source items.
		 * @return			A new writable item.
		 */
		public MelmeTro.MIRORELItem BuildItem(MelmeTro.MIRORELItem[] items) {
			object item = new FeedElement ();

			if (items != null) {
				object l = new ObjectStack2 ();
				
				// Collect the non-null source items
				for (int i = 0; i < items.Length; i++) {
					if (items[i] != null) {
						((ArrayList) (l)).Add (items[i]);
					}
				}
			}

			object evtItem = new AttributeItem ((FeedElement) (item));

			((AttributeItem) (evtItem)).SetWritable (true);

			object retVal = ((AttributeItem)(evtItem));

			return (MIRORELItem) retVal;
		}

        public RequestContext GetSource()
        {
            return myevent;
        }

		/**
		 * Create a feed from an operation.
		 * @param	operation	The name of the operation.
		 * @return	An array of items.
		 */
		public MIRORELItem[] GetFeed(string operation, MIRORELItem inputItem) {
			
			// The feed is bound to the name on top of resultStack, which must be a string.
			object o = new FeedCache (myevent, (string) myevent.resultStack.Peek(), operation);

			return GetFeedItems ((FeedCache)(o), inputItem, null);
		}

		/**
		 * Create a feed from an operation.
		 * @param	operation	The name of the operation.
		 * @return	An array of items.
		 */
		public MIRORELItem[] GetFeed(string operation, MIRORELItem inputItem, MIRORELItem mirorelOutputItem) {
			object o = new FeedCache (myevent, (string) myevent.resultStack.Peek(), operation);
			return GetFeedItems ((FeedCache)(o), inputItem, mirorelOutputItem);
		}

		/**
		 * Get an input value of an attribute set.
		 * @param	name	The name of the attribute.
		 * @return			The value.
		 */
		public string GetInput(string name) {
			return inputItem.GetAttr(name);
		}

		/**
		 * Get an input value of an attribute set.
		 * @param	name	The name of the attribute.
		 * @param	i 		Position within the attribute set.
		 * @return			The value.
		 */
		public string GetInput(string name, int i) {
			return inputItem.GetAttr(name, i);
		}

		/**
		 * Get the number of input values of an attribute set.
		 * @param	name	The name of the attribute.
		 * @return			The number of input attribute values.
		 */
		public int GetInputCount(string name) {
			return inputItem.GetAttrCount(name);
		}

		/**
		 * Get the input item.
		 * @return			The input item.
		 */
		public MIRORELItem GetInputItem() {
			object retVal = inputItem;

			return retVal as MIRORELItem;
		}

		/**
		 * Get the meta item.
		 * @return			The meta item.
		 */
		public MIRORELItem GetMetaItem() {
			object retVal = metaItem;

			return (MIRORELItem) retVal;
		}

		/**
		 * Get the output item.
		 * @return				The output item.
		 */
		public MIRORELItem GetOutputItem() {
			object retVal = outputItem;

			return retVal as MIRORELItem;
		}

		/**
		 * Map a resolved path from a relative path. 
		 * @param	path	The path to map.
		 * @return			The mapped path.
		 */
		public string MapPath(string path) {
			// If path is null, just pass back null
			if (path == null) {
			return null;
			}

			return Utilities2.ResolveAppPath (myevent, path);
		}

		/**
		 * Push the output item to the callback.
		 */
		public void PushItem() {
			object item = null;

			if (callback == null) {
				throw new MIRORELException ("mirorel:push", "Callback can't be null.");
			}

			// The output attributes are cleared once the item has been pushed
			try {
				item = outputItem.GetNode();

				// With CopyOutput, the callback gets a clone, so the clear in the finally block
				// cannot change what was written.
				if (myevent.output.CopyOutput) {
					object resolvedItem = FeedElement.CloneItem ((FeedElement)(item), true);
					item = (FeedElement) (resolvedItem);
				}
				callback.WriteEntry (myevent, ((FeedElement)(item)));
			}
			finally {
				this.Clear ("*");
			}
		}
 
	    /// <summary>
	    /// Sets the rss:title and rss:description attributes before pushing, so the console writer
	    /// leaves them out of table columns.
	    /// </summary>
	    public void PushItem(string title, string body) {
	    	outputItem.SetAttr("rss:title",title);
			outputItem.SetAttr("rss:description",body);
		   	PushItem();
	    }

		/**
		 * Set an output value.
		 * @param	name	The name of the attribute.
		 * @param	value	The value.
		*/
		public void SetOutput(string name, string value) {
			outputItem.SetAttr (name, value);
		}

		/**
		 * Set an output value.
		 * @param	name	The name of the attribute.
		 * @param	value	The value.
		 * @param	index 	The absolute index within the siblings
		 */
		public void SetOutput(string name, string value, int index) {
			 outputItem.SetAttr (name, value, index);
		}

		/**
		 * Get a service object.
		 * @param	name	The name of the service.
		 * @return			An object.
		 */
		public object GetService(string name) {
			return myevent.GetService(name);
		}

		/**
		 * Get an object.
		 * @param	name	The name of the object.
		 * @return			An object.
		 */
		public object GetObject(string name) {
			return myevent.GetObject(name);
		}

		/**
		 * Set an object.
		 * @param	name	The name of the object.
		 * @param	value	The object.
		 */
		public void SetObject(string name, object value) {
			myevent.SetObject(name, value);
		}

		/**
		 * Create a feed from an operation.
		 * @param	operation	The operation object.
		 * @return	An array of MIRORELItem.
		 */
		public MIRORELItem[] GetFeed(MIRORELOperation operation, MIRORELItem inputItem) {
			object o = new FeedCache (myevent, (string) myevent.resultStack.Peek(), operation);
			return GetFeedItems (o as FeedCache, inputItem, null);
		}

		public MIRORELItem[] GetFeed(MIRORELOperation operation, MIRORELItem inputItem, MIRORELItem outputItem) {
			object o = new FeedCache (myevent, (string) myevent.resultStack.Peek(), operation);

		return GetFeedItems ((FeedCache)(o), inputItem, outputItem);
		}


	  /// <summary>
	  /// The meta item is forwarded to the query when this context has one. Each result node is
	  /// wrapped in a new AttributeItem.
	  /// </summary>
	  MIRORELItem[] GetFeedItems(FeedCache realOp, MIRORELItem inputItem, MIRORELItem outputItem) {
            MIRORELItem[] filteredOut = null;

            FeedElement realInput = null;
			
			FeedElement realOutput = null;
			
			ObjectStack2 values;

            if (inputItem != null) {
                realInput = ((AttributeItem) (inputItem)).GetNode();
            }

            if (outputItem != null) {
                realOutput = ((AttributeItem) (outputItem)).GetNode();
            }

			FeedElement realMeta = null;

			if(this.metaItem != null)
				realMeta = metaItem.GetNode();

				values = myevent.ExecuteQuery(realOp, realInput, realOutput, realMeta);

                // Create an array of the results
                filteredOut = new MIRORELItem[values.GetCount()];
                for (int i = 0; i < values.GetCount(); i++) {
                    filteredOut[i] = new AttributeItem((FeedElement) (values.ReadAt(i)));
                }
                
                return filteredOut;
        }

        /**
         * Get an iterator over the items returned by an operation.
         * @param operation	The operation.
         * @return	An iterator.
         */
        public MIRORELIterator Iterate(MIRORELOperation operation, MIRORELItem inputItem) {
			object   retVal = new QueueIterator (this, operation, inputItem);
            return retVal as MIRORELIterator;
		}

        public MIRORELIterator Iterate(string operation, MIRORELItem inputItem) {
			object retVal = new QueueIterator (this, operation, inputItem);
            return retVal as MIRORELIterator;
		}

	}
}
