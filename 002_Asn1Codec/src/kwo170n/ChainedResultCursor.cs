/*
 * Joins several IResultCursor instances into one cursor that can move forward and backward across
 * them. S adds the cursors, and cursor.A picks the one that is read now. Next and Previous first
 * move inside that cursor. When it gives no row, they shift cursor.A to the neighbouring cursor
 * and try again. Reads, metadata and counts go to the cursor at cursor.A, and most failures come
 * back wrapped in ua.
 */
namespace kwo170n
{
	using System;
	using System.Collections;

	internal class ChainedResultCursor : IResultCursor
	{
		private T<IResultCursor> results;

		/// <summary>
		/// Starts at -1. Each successful Next adds one, each successful Previous takes one off, and
		/// Absolute sets it to the row that was asked for.
		/// </summary>
		private int rowIndex;

		/// <summary>
		/// Its A field is the index into results of the cursor being read. It starts at 0.
		/// </summary>
		private JsonWriterState.q cursor;

		/// <summary>
		/// A null is rejected with ua before the cursor is handed on, so the indexed reads below
		/// never see a null entry added here.
		/// </summary>
		public void S(IResultCursor result)
		{
			if (result == null)
			{
				throw new ua("MultipleResultSet", "The result set can be null");
			}
			ListAddProxy.R<object, ArrayList>(this.results, result, 484, 391);
		}

		/// <summary>
		/// Returns null and leaves cursor.A unchanged when cursor.A + 1 is not below results.x().
		/// For example, cursor.A of 2 with results.x() of 3 gives null.
		/// </summary>
		private IResultCursor MoveToNextResult()
		{
			if (this.cursor.A + 1 >= this.results.x())
			{
				return null;
			}
			int current = this.cursor.A;
			this.cursor.A = current + 1;
			return this.results.x(current + 1);
		}

		/// <summary>
		/// Returns null and leaves cursor.A unchanged when cursor.A is already 0.
		/// </summary>
		private IResultCursor MoveToPreviousResult()
		{
			if (this.cursor.A - 1 < 0)
			{
				return null;
			}
			int current = this.cursor.A;
			this.cursor.A = current - 1;
			return this.results.x(current - 1);
		}

		public bool Previous()
		{
			try
			{
				bool moved = this.results.x(this.cursor.A).Previous();
				// Walks back through earlier cursors, calling Previous on each, until one moves or
				// none are left.
				while (!moved)
				{
					IResultCursor previousResult = MoveToPreviousResult();
					if (previousResult == null)
					{
						break;
					}
					moved = previousResult.Previous();
				}
				if (moved)
				{
					rowIndex--;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ua("MultipleResultSet", vk.L(ex));
			}
		}

		public bool Next()
		{
			try
			{
				// The results.x() > 0 test skips the indexed read on an empty chain.
				// MoveToNextResult then returns null, so Next returns false.
				bool moved = this.results.x() > 0 && this.results.x(this.cursor.A).Next();
				// Cursors with no rows are passed over. For cursors holding 2, 0 and 1 rows, the
				// third call finds the first cursor used up and the second empty, then gets the
				// third cursor's row, and rowIndex reaches 2.
				while (!moved)
				{
					IResultCursor nextResult = MoveToNextResult();
					if (nextResult == null)
					{
						break;
					}
					moved = nextResult.Next();
				}
				if (moved)
				{
					rowIndex++;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ua("MultipleResultSet", vk.L(ex));
			}
		}

		/// <summary>
		/// Only the cursor at cursor.A is moved, and cursor.A itself is not changed.
		/// </summary>
		public bool Absolute(int row)
		{
			try
			{
				bool moved = this.results.x(this.cursor.A).Absolute(row);
				if (moved)
				{
					rowIndex = row;
				}
				return moved;
			}
			catch (Exception ex)
			{
				throw new ua("WrapperResultSet", vk.L(ex));
			}
		}

		public void Close()
		{
			try
			{
				IEnumerator enumerator = FgQ.R<ArrayList>(this.results, '.', 19);
				try
				{
					// The finally block disposes the enumerator even when one Close throws.
					while (enumerator.MoveNext())
					{
						((IResultCursor)enumerator.Current).Close();
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				throw new ua("WrapperResultSet", vk.L(ex));
			}
		}

		public ColumnDescription[] GetMetadata()
		{
			try
			{
				// With no cursors this returns zero columns instead of doing the indexed read.
				if (this.results.x() <= 0)
				{
					return new ColumnDescription[0];
				}
				return this.results.x(this.cursor.A).GetMetadata();
			}
			catch (Exception ex)
			{
				throw new ua("WrapperResultSet", vk.L(ex));
			}
		}

		public object GetValue(int column)
		{
			// Reading is refused until a move has succeeded.
			if (rowIndex == -1)
			{
				throw new ua("WrapperResultSet", ProviderMessages.f("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			try
			{
				return this.results.x(this.cursor.A).GetValue(column);
			}
			catch (Exception ex)
			{
				throw new ua("WrapperResultSet", vk.L(ex));
			}
		}

		public object GetValue(int column, int type)
		{
			if (rowIndex == -1)
			{
				throw new ua("WrapperResultSet", ProviderMessages.f("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			try
			{
				return this.results.x(this.cursor.A).GetValue(column, type);
			}
			catch (Exception ex)
			{
				throw new ua("WrapperResultSet", vk.L(ex));
			}
		}

		/// <summary>
		/// This is not wrapped, so failures from the inner cursor come out unchanged.
		/// </summary>
		public int GetColumnCount()
		{
			return this.results.x(this.cursor.A).GetColumnCount();
		}

		public int GetRowsAffected()
		{
			return this.results.x(this.cursor.A).GetRowsAffected();
		}

		public void AddNextPageWatcher(IPageWatcher watcher)
		{
		}

		public ChainedResultCursor()
		{
			this.cursor = new JsonWriterState.q();
			this.results = new T<IResultCursor>();
			rowIndex = -1;
			this.cursor.A = 0;
		}
	}
}
