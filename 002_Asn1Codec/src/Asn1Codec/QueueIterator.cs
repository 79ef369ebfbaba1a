/*
 * Wraps an OperationIterator created for an operation, given either by name or as an object, and
 * exposes it both as a queue-style iterator and as an enumerable of items. Each method forwards to
 * the single wrapped iterator held in a SessionHolder: queue size, overflow policy and timeout
 * settings, waiting for and taking items, and ending with or without an error. Enumeration goes
 * through QueueEnumerator, which waits for each item and ends the wrapped iterator when disposed.
 */
using System.Collections;
using System.Collections.Generic;
using MelmeTro;

namespace Asn1Codec
{
#pragma warning disable 1591

	internal sealed class QueueIterator : MIRORELIterator, IEnumerable<MIRORELItem>, IEnumerable
	{
		private HmacMd5.SessionHolder holder;

		/// <summary>
		/// The holder is set first to null and then to the result of OperationIterator.Create; if
		/// that result is not an OperationIterator, the cast leaves it null and later calls on it
		/// throw NullReferenceException.
		/// </summary>
		public QueueIterator(OperationContext context, string operationName, MIRORELItem input)
		{
			holder = new HmacMd5.SessionHolder();
			IResponseWriter writer = null;
			holder.sscContext = writer as OperationIterator;
			object iterator = OperationIterator.Create(context, operationName, input, null, null, false);
			holder.sscContext = iterator as OperationIterator;
		}

		/// <summary>
		/// Same as the other constructor, but takes the operation object instead of its name.
		/// </summary>
		public QueueIterator(OperationContext context, MIRORELOperation operation, MIRORELItem input)
		{
			holder = new HmacMd5.SessionHolder();
			IResponseWriter writer = null;
			holder.sscContext = writer as OperationIterator;
			object iterator = OperationIterator.Create(context, operation, input, null, null, false);
			holder.sscContext = iterator as OperationIterator;
		}

		public int GetQueueSize()
		{
			return holder.sscContext.ReadQueueSize();
		}

		public void SetQueueSize(int value)
		{
			holder.sscContext.SetQueueSize(value);
		}

		public int GetOverflowPolicy()
		{
			return holder.sscContext.ReadOverflowPolicy();
		}

		public void SetOverflowPolicy(int value)
		{
			holder.sscContext.SetOverflowPolicy(value);
		}

		public int GetTimeout()
		{
			return holder.sscContext.ReadTimeoutSeconds();
		}

		public void SetTimeout(int value)
		{
			holder.sscContext.SetTimeoutSeconds(value);
		}

		public OperationIterator GetQueue()
		{
			return holder.sscContext;
		}

		/// <summary>
		/// Waits with a timeout of -1; the overload below passes the caller's timeout instead.
		/// </summary>
		public bool HasNext()
		{
			return holder.sscContext.TryWaitForItem(-1);
		}

		public bool HasNext(int timeout)
		{
			return holder.sscContext.TryWaitForItem(timeout);
		}

		public MIRORELItem Next()
		{
			return holder.sscContext.TakeItem();
		}

		/// <summary>
		/// Unlike Next, this calls TakeItemCopy.
		/// </summary>
		public MIRORELItem Current()
		{
			return holder.sscContext.TakeItemCopy();
		}

		public void Push(MIRORELContext context)
		{
			holder.sscContext.AttachContext(context);
		}

		/// <summary>
		/// Passes a null error, as the enumerator's Dispose also does.
		/// </summary>
		public void End()
		{
			holder.sscContext.HandleError(null);
		}

		public void End(MIRORELException error)
		{
			holder.sscContext.HandleError(error);
		}

		public MIRORELItem GetStatus()
		{
			return holder.sscContext.ToItem();
		}

		public bool IsFinished()
		{
			return holder.sscContext.IsFinished();
		}

		/// <summary>
		/// Each call makes a new enumerator over the same wrapped iterator, so all enumerators draw
		/// from one source.
		/// </summary>
		public IEnumerator<MIRORELItem> GetEnumerator()
		{
			return new QueueEnumerator(holder.sscContext);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Single-pass enumerator: Reset throws, and Dispose ends the wrapped iterator.
		/// </summary>
		public sealed class QueueEnumerator : IEnumerator<MIRORELItem>, System.IDisposable, IEnumerator
		{
			private MIRORELItem current;
			private HmacMd5.SessionHolder holder;

			public QueueEnumerator(OperationIterator iterator)
			{
				holder = new HmacMd5.SessionHolder();
				object empty = null;
				holder.sscContext = empty as OperationIterator;
				this.current = null;
				object source = iterator;
				holder.sscContext = source as OperationIterator;
			}

			/// <summary>
			/// A MIRORELException raised while ending the iterator is swallowed, so disposal, for
			/// example at the end of a foreach, does not throw it.
			/// </summary>
			public void Dispose()
			{
				try
				{
					holder.sscContext.HandleError(null);
				}
				catch (MIRORELException)
				{
				}
			}

			/// <summary>
			/// Waits with a timeout of -1; when no item arrives, Current becomes null and
			/// enumeration stops.
			/// </summary>
			public bool MoveNext()
			{
				bool moved;
				bool empty = !(holder.sscContext.TryWaitForItem(-1));

				if (!empty)
				{
					this.current = holder.sscContext.TakeItem();
					moved = true;
				}
				else
				{
					this.current = null;
					moved = false;
				}

				return moved;
			}

			public void Reset()
			{
				throw new MIRORELException("mirorel:iterator", "Reset is not supported.");
			}

			/// <summary>
			/// Backs both Current properties.
			/// </summary>
			public MIRORELItem Current2
			{
				get
				{
					return this.current;
				}
			}

			MIRORELItem IEnumerator<MIRORELItem>.Current
			{
				get
				{
					return Current2;
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return this.current;
				}
			}
		}
		#pragma warning restore 1591
	}
}
