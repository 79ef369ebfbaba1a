using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Functions;

namespace Asn1Codec
{
	/// <summary>
	/// Chains several result sets into one cursor. state.y holds the sets, state.J is the index of
	/// the current set, and state.f is the position, which stays -1 until a move succeeds.
	/// </summary>
	public partial class MultipleResultSet2 : IResultSet
	{
		private Pipeline.i state;

		/// <summary>
		/// Adds the result set to this collection so that all the result sets can be iterated sequentially.
		/// </summary>
		/// <param name="resultSet"></param>
		public void AddResultSet(IResultSet resultSet)
		{
			if (resultSet == null)
			{
				throw new MIRORELException("MultipleResultSet", "The result set can be null");
			}

			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.y, resultSet, 224, 'ö');
		}

		/// <summary>
		/// Gets the next IResultSet if any from the result set group.
		/// </summary>
		/// <returns></returns>
		private IResultSet NextResultSet()
		{
			// The index only moves forward when another set exists, so J always stays a valid
			// index once any set is added.
			if (state.J + 1 < state.y.GetCount())
			{
				return state.y.ReadAt(++state.J);
			}

			return null;
		}


		/// <summary>
		/// Gets the previous IResultSet if any from the result set group.
		/// </summary>
		/// <returns></returns>
		private IResultSet PreviousResultSet()
		{
			if (state.J - 1 >= 0)
			{
				return state.y.ReadAt(--state.J);
			}

			return null;
		}

		/// <summary>
		/// Moves to the previous row in the current result set. If not found, iterative back to the
		/// previous result set.
		/// </summary>
		/// <returns></returns>
		public bool Previous()
		{
			try
			{
				// This reads set J without checking the count, so calling it with no sets added
				// throws, and the error is wrapped as an MIRORELException.
				var succ = state.y.ReadAt(state.J).Previous();

				if (!succ)
				{
					// Sets that return no row are skipped until one yields a row or the list runs
					// out. When a set is re-entered, it is asked to step backward from its own
					// cursor.
					while (true)
					{
						var rs = PreviousResultSet();
						if (rs == null)
						{
							break;
						}

						succ = rs.Previous();
						if (succ)
						{
							break;
						}
					}
				}

				if (succ)
				{
					--state.f;
				}

				return succ;
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(e));
			}
		}

		/// <summary>
		/// Moves to the next row in the current result set. If not found, iterates to the next result set
		/// </summary>
		/// <returns></returns>
		public bool Next()
		{
			try
			{
				// The count check lets an empty collection return false instead of throwing.
				var succ = (state.y.GetCount() > 0 && state.y.ReadAt(state.J).Next());
				if (!succ)
				{
					while (true)
					{
						var rs = this.NextResultSet();
						if (rs == null)
						{
							break;
						}
						succ = rs.Next();
						if (succ)
						{
							break;
						}
					}
				}

				if (succ)
				{
					++state.f;
				}
				return succ;
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(e));
			}
		}


		public bool Absolute(int c)
		{
			try
			{
				var success = state.y.ReadAt(state.J).Absolute(c);
				if (success)
				{
					// Absolute only acts on the current set, so c is a row within that set, while
					// f records it as the overall position.
					state.f = c;
				}

				return success;
			}
			catch (Exception e)
			{
				throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(e));
			}
		}

		public void Close()
		{
			try
			{
				foreach (IResultSet i in state.y)
				{
					i.Close();
				}
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(e));
			}
		}

		/// <summary>
		/// Gets the column metadata from the underlying result set.
		/// </summary>
		/// <returns></returns>
		public ColumnInfo[] GetMetadata()
		{
			try
			{
				if (state.y.GetCount() <= 0)
				{
					return new ColumnInfo[0];
				}
				return state.y.ReadAt(state.J).GetMetadata();
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(e));
			}
		}

		/// <summary>
		/// Gets the value from the underlying result set at the given index.
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public object GetValue(int c)
		{
			// A value can only be read after a successful move; before that, f is still -1.
			if (state.f == -1)
			{
				throw new MIRORELException("WrapperResultSet", ErrorFactory2.a("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			try
			{
				return state.y.ReadAt(state.J).GetValue(c);
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(e));
			}
		}

		/// <summary>
		/// Gets the value from the underlying result set by retrieving the result set first
		/// </summary>
		/// <param name="resultSetIndex"></param>
		/// <param name="columnIndex"></param>
		/// <returns></returns>
		public object GetValue(int resultSetIndex, int columnIndex)
		{
			if (state.f == -1)
			{
				throw new MIRORELException("WrapperResultSet", ErrorFactory2.a("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			try
			{
				return state.y.ReadAt(state.J).GetValue(resultSetIndex, columnIndex);
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("WrapperResultSet", MimeCodecException.GetExceptionText(e));
			}
		}

		/// <summary>
		/// Gets the number of columns in the result set at the given position.
		/// </summary>
		/// <returns></returns>
		public int GetColumnCount()
		{
			return state.y.ReadAt(state.J).GetColumnCount();
		}

		public int GetRowsAffected()
		{
			return state.y.ReadAt(state.J).GetRowsAffected();
		}

		public void AddNextPageWatcher(INextPageWatcher c)
		{
			//This is server cap library. No need for watcher.
		}

		/// <summary>
		/// The list starts empty with J at 0. Methods that read set J without checking the count,
		/// such as GetColumnCount, throw until a set has been added.
		/// </summary>
		public MultipleResultSet2()
		{
			state = new Pipeline.i();
			state.y = new TypedStack<IResultSet>();
			state.f = -1;
			state.J = 0;
		}
	}
}
