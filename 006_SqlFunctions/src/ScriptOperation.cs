/*
 * Gives script code one object for running operations and handling items within a RequestContext.
 * Calls by name or Definition run at once through RunNamedFunction or RunFunction, while the async
 * methods take a name only and go through Forward. Every item passed in must be an RssItem, and
 * its open flag decides whether it may be an output target. Queries build a FeedCacheSource from
 * the current scope name and wrap each result record in a new RssItem. PushResults hands the
 * result item to the ISchemaApplier, then passes * to ClearResults even on failure.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.SqlServer.Server;

namespace SqlFunctions
{
	internal sealed class ScriptOperation : ElementFactory
	{
		/// <summary>
		/// Receives pushed result records; PushResults throws while it is null.
		/// </summary>
		private ISchemaApplier schemaApplier = null;

		private RequestContext context = null;

		/// <summary>
		/// Read by the GetInput accessors; neither constructor opens it, unlike the result and
		/// output items.
		/// </summary>
		private RssItem inputItem = null;

		private RssItem outputItem = null;

		/// <summary>
		/// Collects values the script sets until PushResults sends them on.
		/// </summary>
		private RssItem resultItem = null;

		/// <summary>
		/// Wraps the records now on the context: result from PeekMeta, input from PeekOutput and
		/// output from PeekItem. A null record leaves its field null, and methods that use that
		/// field then fail.
		/// </summary>
		public ScriptOperation(RequestContext requestContext)
		{
			context = requestContext;
			AttributeItem item = requestContext.PeekMeta();
			bool isNull = item == null;
			if (!isNull)
			{
				resultItem = new RssItem(item);
				resultItem.SetOpen(true);
			}
			item = requestContext.PeekOutput();
			isNull = item == null;
			if (!isNull)
			{
				inputItem = new RssItem(item);
			}
			item = requestContext.PeekItem();
			isNull = item == null;
			if (!isNull)
			{
				this.outputItem = new RssItem(item);
				this.outputItem.SetOpen(true);
			}
			schemaApplier = requestContext.PeekHandler();
		}

		/// <summary>
		/// The items are used as given; result and output must be non-null because both are opened
		/// here.
		/// </summary>
		public ScriptOperation(RequestContext requestContext, RssItem input, RssItem result, RssItem output, ISchemaApplier applier)
		{
			context = requestContext;
			resultItem = result;
			resultItem.SetOpen(true);
			inputItem = input;
			this.outputItem = output;
			this.outputItem.SetOpen(true);
			schemaApplier = applier;
		}

		/// <summary>
		/// Runs the named operation with no input item, no response filter and no output items.
		/// </summary>
		public void Invoke(string name)
		{
			bool valid = !(name == null);
			if (!valid)
			{
				throw new NamedException("mirorel:call", "The operation must be specified.");
			}
			context.RunNamedFunction(name, null, null, null, null);
		}

		public void Invoke(Definition definition)
		{
			bool valid = !(definition == null);
			if (!valid)
			{
				throw new NamedException("mirorel:call", "The operation must be specified.");
			}
			context.RunFunction(definition, null, null, null, null);
		}

		/// <summary>
		/// Runs asynchronously through ExecuteAsyncOperation with no input, callback or outputs.
		/// </summary>
		public void InvokeAsync(string name)
		{
			ExecuteAsyncOperation(name, null, null, null, null);
		}

		public void InvokeWithItem(Definition definition, Binding input)
		{
			InvokeWithInputItem(null, definition, input);
		}

		public void InvokeWithItem(string name, Binding input)
		{
			InvokeWithInputItem(name, null, input);
		}

		/// <summary>
		/// Either name or definition must be set; when both are, the name wins. A null input
		/// becomes a new empty item, and any Binding that is not an RssItem is rejected.
		/// </summary>
		public void InvokeWithInputItem(string name, Definition definition, Binding input)
		{
			RssItem item = null;
			bool check = name != null || definition != null;
			if (!check)
			{
				throw new NamedException("mirorel:call", "The operation must be specified.");
			}
			check = !(input == null);
			if (!check)
			{
				// This default input is not opened, unlike the default outputs created below.
				input = new RssItem(new AttributeItem());
			}
			check = !(input is RssItem);
			if (!check)
			{
				item = (RssItem)input;
			}
			else
			{
				throw new NamedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			check = name == null;
			if (!check)
			{
				context.RunNamedFunction(name, item.GetRecord(), null, null, null);
			}
			else
			{
				context.RunFunction(definition, item.GetRecord(), null, null, null);
			}
		}

		public void InvokeAsyncWithItem(string name, Binding input)
		{
			ExecuteAsyncOperation(name, input, null, null, null);
		}

		public void InvokeWithCallback(string name, Binding input, EventSender callback)
		{
			InvokeWithCallbackCore(name, null, input, callback);
		}

		public void InvokeWithCallback(Definition definition, Binding input, EventSender callback)
		{
			InvokeWithCallbackCore(null, definition, input, callback);
		}

		/// <summary>
		/// Same checks as InvokeWithInputItem, but results pass through a CacheResponseFilter built
		/// from the callback.
		/// </summary>
		public void InvokeWithCallbackCore(string name, Definition definition, Binding input, EventSender callback)
		{
			RssItem item = null;
			CacheResponseFilter filter = null;
			bool check = name != null || definition != null;
			if (!check)
			{
				throw new NamedException("mirorel:call", "The operation must be specified.");
			}
			check = !(input == null);
			if (!check)
			{
				input = new RssItem(new AttributeItem());
			}
			check = !(input is RssItem);
			if (!check)
			{
				item = (RssItem)input;
			}
			else
			{
				throw new NamedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			filter = new CacheResponseFilter(callback);
			check = name == null;
			if (!check)
			{
				context.RunNamedFunction(name, item.GetRecord(), filter, null, null);
			}
			else
			{
				context.RunFunction(definition, item.GetRecord(), filter, null, null);
			}
		}

		public void InvokeAsyncWithCallback(string name, Binding input, EventSender callback)
		{
			ExecuteAsyncOperation(name, input, callback, null, null);
		}

		public void InvokeWithOutputItem(string name, Binding input, EventSender callback, Binding output)
		{
			this.InvokeWithOutputsCore(name, null, input, callback, output);
		}

		public void InvokeWithOutputItem(Definition definition, Binding input, EventSender callback, Binding output)
		{
			this.InvokeWithOutputsCore(null, definition, input, callback, output);
		}

		/// <summary>
		/// An output left null becomes a new open item. A given output must report IsOpen;
		/// CreateEmptyItem and the result and output items of both constructors are opened, while
		/// the input item is not opened by either constructor.
		/// </summary>
		public void InvokeWithOutputsCore(string name, Definition definition, Binding input, EventSender callback, Binding output)
		{
			RssItem inputRss = null;
			RssItem outputRss = null;
			bool check = name != null || definition != null;
			if (!check)
			{
				throw new NamedException("mirorel:call", "The operation must be specified.");
			}
			check = !(input == null);
			if (!check)
			{
				input = new RssItem(new AttributeItem());
			}
			check = !(output == null);
			if (!check)
			{
				output = new RssItem(new AttributeItem());
				((RssItem)output).SetOpen(true);
			}
			check = !(input is RssItem);
			if (!check)
			{
				inputRss = (RssItem)input;
			}
			else
			{
				throw new NamedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			check = !(output is RssItem);
			if (!check)
			{
				outputRss = (RssItem)output;
			}
			else
			{
				throw new NamedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			check = outputRss.IsOpen();
			if (!check)
			{
				throw new NamedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			CacheResponseFilter filter = null;
			filter = new CacheResponseFilter(callback);
			check = name == null;
			if (!check)
			{
				context.RunNamedFunction(name, inputRss.GetRecord(), filter, outputRss.GetRecord(), null);
			}
			else
			{
				context.RunFunction(definition, inputRss.GetRecord(), filter, outputRss.GetRecord(), null);
			}
		}

		public void InvokeAsyncWithOutputs(string name, Binding input, EventSender callback, Binding output)
		{
			ExecuteAsyncOperation(name, input, callback, output, null);
		}

		public void InvokeWithExtraOutputs(string name, Binding input, EventSender callback, Binding output, Binding extra)
		{
			InvokeWithMultipleOutputs(name, null, input, callback, output, extra);
		}

		/// <summary>
		/// Works like InvokeWithOutputsCore with two output items, at and rt, both defaulting to
		/// open empty items and both required to be open; the definition is used only when
		/// operation is null.
		/// </summary>
		public void InvokeWithMultipleOutputs(string operation, Definition disk_operation, Binding input, EventSender output, Binding at, Binding rt)
		{
			RssItem inputRss = null;
			RssItem atRss = null;
			RssItem rtRss = null;
			bool check = operation != null || disk_operation != null;
			if (!check)
			{
				throw new NamedException("mirorel:call", "The operation must be specified.");
			}
			check = !(input == null);
			if (!check)
			{
				input = new RssItem(new AttributeItem());
			}
			check = !(at == null);
			if (!check)
			{
				at = new RssItem(new AttributeItem());
				((RssItem)at).SetOpen(true);
			}
			check = !(rt == null);
			if (!check)
			{
				rt = new RssItem(new AttributeItem());
				((RssItem)rt).SetOpen(true);
			}
			check = !(input is RssItem);
			if (!check)
			{
				inputRss = (RssItem)input;
			}
			else
			{
				throw new NamedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			check = !(at is RssItem);
			if (!check)
			{
				atRss = (RssItem)at;
			}
			else
			{
				throw new NamedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			check = !(rt is RssItem);
			if (!check)
			{
				rtRss = (RssItem)rt;
			}
			else
			{
				throw new NamedException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			check = atRss.IsOpen();
			if (!check)
			{
				throw new NamedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			check = rtRss.IsOpen();
			if (!check)
			{
				throw new NamedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			// The callback parameter is named output here; it is the EventSender wrapped for the
			// response.
			CacheResponseFilter output_helper = null;
			output_helper = new CacheResponseFilter(output);
			check = operation != null;
			if (!check)
			{
				context.RunFunction(disk_operation, inputRss.GetRecord(), output_helper, atRss.GetRecord(), rtRss.GetRecord());
			}
			else
			{
				context.RunNamedFunction(operation, inputRss.GetRecord(), output_helper, atRss.GetRecord(), rtRss.GetRecord());
			}
		}

		/// <summary>
		/// Async calls accept a name only. Input and outputs stay null when not given, with no
		/// empty defaults. Each given item is cast straight to RssItem, without the type check the
		/// synchronous methods make.
		/// </summary>
		public void ExecuteAsyncOperation(string operation, Binding input, EventSender output, Binding at, Binding rt)
		{
			bool check = operation != null;
			if (!check)
			{
				throw new NamedException("mirorel:callasync", "The operation must be specified.");
			}
			AttributeItem den_input = null;
			AttributeItem output_t = null;
			AttributeItem at_helper = null;
			check = input == null;
			if (!check)
			{
				den_input = ((RssItem)input).GetRecord();
			}
			check = at == null;
			if (!check)
			{
				output_t = ((RssItem)at).GetRecord();
			}
			check = rt == null;
			if (!check)
			{
				at_helper = ((RssItem)rt).GetRecord();
			}
			// Records are read before these open checks, so the checks decide only whether Forward
			// is reached.
			check = at == null || ((RssItem)at).IsOpen();
			if (!check)
			{
				throw new NamedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			check = rt == null || ((RssItem)rt).IsOpen();
			if (!check)
			{
				throw new NamedException("mirorel:call", "Input item cannot be used as an output item for another operation.");
			}
			context.Forward(operation, den_input, output, output_t, at_helper);
		}

		/// <summary>
		/// Passes the name straight to SetNullValue on the result item; PushResults passes *.
		/// </summary>
		public void ClearResults(string name)
		{
			resultItem.SetNullValue(name);
		}

		/// <summary>
		/// The item is opened, so it can be passed as an output to the Invoke methods.
		/// </summary>
		public Binding CreateEmptyItem()
		{
			AttributeItem den_t = new AttributeItem();
			RssItem dLx_t = new RssItem(den_t);
			dLx_t.SetOpen(true);
			Binding dLo_temp = dLx_t;
			return dLo_temp;
		}

		public RequestContext GetContext()
		{
			RequestContext dLd_temp = context;
			return dLd_temp;
		}

		/// <summary>
		/// The source takes the top of the context's scope name stack without removing it.
		/// </summary>
		public Binding[] QueryRows(string name, Binding input)
		{
			FeedCacheSource source = new FeedCacheSource(context, (string)context.scopeNames.Peek(), name);
			Binding[] rows = RunQuery(source, input, null);
			return rows;
		}

		/// <summary>
		/// extra is passed to CollectResults after the input record.
		/// </summary>
		public Binding[] QueryRowsWithInput(string name, Binding input, Binding extra)
		{
			FeedCacheSource source = new FeedCacheSource(context, (string)context.scopeNames.Peek(), name);
			Binding[] rows = RunQuery(source, input, extra);
			return rows;
		}

		public string GetInputString(string name)
		{
			string value = inputItem.GetString(name);
			return value;
		}

		public string GetFormattedInput(string name, int index)
		{
			string dataType = inputItem.GetStringAt(name, index);
			return dataType;
		}

		/// <summary>
		/// Returns GetValueCount for the name rather than parsing a value.
		/// </summary>
		public int GetInputInt(string name)
		{
			int rowCount = inputItem.GetValueCount(name);
			return rowCount;
		}

		public Binding GetInputItem()
		{
			Binding dLo_req = inputItem;
			return dLo_req;
		}

		public Binding GetOutputItem()
		{
			Binding dLo_sd = outputItem;
			return dLo_sd;
		}

		public Binding GetResultItem()
		{
			Binding dLo_res = resultItem;
			return dLo_res;
		}

		/// <summary>
		/// A null path returns null without consulting the context.
		/// </summary>
		public string ResolveName(string path)
		{
			string temp;
			bool niah = path == null;
			if (niah)
			{
				temp = null;
			}
			else
			{
				temp = StringHelpers2.ResolvePath(context, path);
			}
			return temp;
		}

		/// <summary>
		/// The record is replaced by AttributeItem.CreateCopy only when the response's CopyItems
		/// flag is set; otherwise the applier gets the result item's own record. The finally block
		/// runs the clear whether or not ApplySchema succeeds.
		/// </summary>
		public void PushResults()
		{
			bool nb = schemaApplier == null;
			if (nb)
			{
				throw new NamedException("mirorel:push", "Callback can't be null.");
			}
			try
			{
				AttributeItem output_den = resultItem.GetRecord();
				nb = context.response.CopyItems;
				if (nb)
				{
					AttributeItem output_den_temp = AttributeItem.CreateCopy(output_den, true);
					output_den = output_den_temp;
				}
				schemaApplier.ApplySchema(context, output_den);
			}
			finally
			{
				ClearResults("*");
			}
		}

		/// <summary>
		/// Title and description are set just before the push, so they go out with this push and
		/// then pass through the same clear.
		/// </summary>
		public void PushWithMetadata(string title, string description)
		{
			resultItem.SetStringField("rss:title", title);
			resultItem.SetStringField("rss:description", description);
			PushResults();
		}

		public void SetResultValue(string name, string value)
		{
			resultItem.SetStringField(name, value);
		}

		public void SetResultValueAt(string name, string value, int index)
		{
			resultItem.SetIndexedStringField(name, value, index);
		}

		/// <summary>
		/// Goes through CreateService, while GetHostValue uses GetObject and SetVariable uses
		/// SetObject.
		/// </summary>
		public object GetVariable(string name)
		{
			object object_temp = context.CreateService(name);
			return object_temp;
		}

		public object GetHostValue(string name)
		{
			object object_temp = context.GetObject(name);
			return object_temp;
		}

		public void SetVariable(string key, object o)
		{
			context.SetObject(key, o);
		}

		public Binding[] QueryRows(Definition definition, Binding input)
		{
			FeedCacheSource source = new FeedCacheSource(context, (string)context.scopeNames.Peek(), definition);
			Binding[] rows = RunQuery(source, input, null);
			return rows;
		}

		public Binding[] QueryRowsWithInput(Definition definition, Binding input, Binding extra)
		{
			FeedCacheSource source = new FeedCacheSource(context, (string)context.scopeNames.Peek(), definition);
			Binding[] rows = RunQuery(source, input, extra);
			return rows;
		}

		/// <summary>
		/// Input and extra are cast straight to RssItem. The output record always comes from this
		/// operation's own output item and is null when there is none. Each result record is
		/// wrapped in a new RssItem, so three results give an array of three items in the order
		/// CollectResults returned them.
		/// </summary>
		private Binding[] RunQuery(FeedCacheSource source, Binding input, Binding extra)
		{
			AttributeItem inputRecord = null;
			bool isNull = input == null;
			if (!isNull)
			{
				inputRecord = ((RssItem)input).GetRecord();
			}
			AttributeItem extraRecord = null;
			isNull = extra == null;
			if (!isNull)
			{
				extraRecord = ((RssItem)extra).GetRecord();
			}
			AttributeItem outputRecord = null;
			isNull = this.outputItem == null;
			if (!isNull)
			{
				outputRecord = this.outputItem.GetRecord();
			}
			ObjectList results = context.CollectResults(source, inputRecord, extraRecord, outputRecord);
			Binding[] rows = new Binding[results.GetCount()];
			int index = 0;
			while (index < results.GetCount())
			{
				rows[index] = new RssItem((AttributeItem)results.PeekAt(index));
				index++;
			}
			return rows;
		}

		/// <summary>
		/// Wraps this operation, the definition and the input in an RssEnumerable.
		/// </summary>
		public IRssIterable CreateRowCursor(Definition definition, Binding input)
		{
			IRssIterable cursor = default(IRssIterable);
			cursor = new RssEnumerable(this, definition, input);
			return cursor;
		}

		public IRssIterable CreateRowCursor(string name, Binding input)
		{
			IRssIterable cursor = default(IRssIterable);
			cursor = new RssEnumerable(this, name, input);
			return cursor;
		}
	}
}
