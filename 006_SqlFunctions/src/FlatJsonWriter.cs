#pragma warning disable 1591
namespace SqlFunctions
{

    /// <summary>
    /// Executes the flattened stream logic to write to a flattened JSON document.
    /// </summary>
	internal class FlatJsonWriter : JsonStreamBase
	{
		private const int TokenObject = 0;
		private const int TokenArray = 1;

		protected internal int ArrayLimit = -1;
		protected internal bool ForceFlat = false;
		protected internal JsonWriter StateTracker;
		protected internal TextBuilder OutputBuffer = new TextBuilder(1024);
		protected internal TextBuilder PathBuffer = new TextBuilder(1024);
		/// <summary>
		/// Saved PathBuffer lengths for RestorePath, one per AppendPath; 128 slots limit how deep
		/// appended paths can nest.
		/// </summary>
		private int[] savedLengths = new int[128];
		private int depth = -1;


		/// <summary>
		/// Returns the alias map of the output.
		/// </summary>
		public override TypedHashtable<string, string> ReadFlatMap()
		{
			TypedHashtable<string, string> i = output.GetAliases();
			return i;
		}

		/// <summary>
		/// No elmentMap callbacks here.
		/// </summary>
		public override void SetFlatMap(ExtraInfoMap i)
		{
			throw new NamedException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}

		/// <summary>
		/// Writes the value and appends it to the output buffer while a nested element is open.
		/// </summary>
		public override void WriteValue(string i)
		{
			base.WriteValue(i);
			try
			{
				bool f = StateTracker.IsEmpty();
				if (!f)
				{
					OutputBuffer.TO(i);
				}
			}
			catch (System.Exception e)
			{
				// Exceptions are parked in the base field instead of thrown; WriteStart returns
				// early while it is set, so later callbacks add nothing to the path.
				base.a = e;
			}
		}

		/// <summary>
		/// For a new element, adding info to the path.
		/// </summary>
		public override void WriteStart(string i)
		{
			int ab;
			if(!(base.a == null))
			{
				return;
			}
			base.WriteStart(i);
			if(!output.HasCurrent())
			{
				return;
			}
			try
			{
				// With no open scope, only a path longer than the current node name starts a
				// nested scope; in object context ForceFlat keeps everything as flat columns.
				if(StateTracker.IsEmpty())
				{
					if(inObject && !ForceFlat)
					{
						if(base.pathBuffer.W() > output.GetCurrentName().Length)
						{
							StateTracker.PushScope(base.pathBuffer.ToString());
						}
					}
					else if(inArray)
					{
						if(base.pathBuffer.W() > output.GetCurrentName().Length)
						{
							StateTracker.PushScope(base.pathBuffer.ToString());
							if(HasRootOffset())
							{
								AppendPath(base.pathBuffer.ToString());
							}
						}
					}
				}
				else if(this.PathBuffer.W() > 0)
				{
					if(inArray || inObject)
					{
						// The token two below the top of the writer stack is the container holding
						// the element being started.
						ab = writer.s() - 2;
						if(IsBelowArrayLimit(writer.x(ab)))
						{
							if(writer.T(ab).Equals("["))
							{
								AppendPath("[" + writer.x(ab) + "]");
							}
							else
							{
								AppendPath("");
							}
							// Only the outermost nested level opens a scope; deeper levels are
							// written through the scopes already open.
							if(StateTracker.GetCount() < 2)
							{
								if(inObject && !ForceFlat)
								{
									StateTracker.PushScope(this.PathBuffer.ToString());
								}
								else if(inArray && HasRootOffset())
								{
									StateTracker.PushScope(this.PathBuffer.ToString());
								}
							}
						}
						else
						{
							// Past the array limit the path stack is dropped and PathBuffer is
							// emptied, so later values under this element are not written as
							// columns.
							depth = -1;
							this.PathBuffer.h(0);
						}
					}
					else
					{
						AppendPath("/" + i);
					}
				}
				// Every open scope is given the new element so the nested JSON it builds stays in
				// step with the input.
				if(!StateTracker.IsEmpty())
				{
					if(inArray)
					{
						StateTracker.WriteStringToAll(writer.T(writer.s() - 2));
					}
					else if(inObject)
					{
						StateTracker.AddArrayItemToAll(writer.T(writer.s() - 2));
					}
				}
			}
			catch (System.Exception e)
			{
				base.a = e;
			}
		}

		/// <summary>
		/// For ending elements, writing out nested objects, arrays and values.
		/// </summary>
		public override void WriteEnd(string i)
		{
			int ac;
			try
			{
				if(!StateTracker.IsEmpty())
				{
					bool f = Utilities.IsNullOrEmpty(i);
					// Closing a container ends the opposite kind of open nodes first; a scope is
					// written as one column only once it is back at its root.
					if(i.Equals("]"))
					{
						StateTracker.EndAllObjects();
						if(StateTracker.IsRoot())
						{
							output.AddColumn(StateTracker.GetCurrentName(), StateTracker.ToJson());
							StateTracker.PopScope();
						}
					}
					else if(i.Equals("}"))
					{
						StateTracker.EndAllArrays();
						if(StateTracker.IsRoot())
						{
							output.AddColumn(StateTracker.GetCurrentName(), StateTracker.ToJson());
							StateTracker.PopScope();
						}
					}
					else if(f || (writer.r() != TokenObject && writer.r() != TokenArray))
					{
						// Leaf values of a top-level nested element also become their own flat
						// columns next to the nested JSON.
						if(StateTracker.GetCount() < 2 && this.PathBuffer.W() > 0)
						{
							if(f)
							{
								ac = writer.x(writer.s() - 1);
								if(IsBelowArrayLimit(ac))
								{
									output.AddColumn(this.PathBuffer.ToString() + "[" + ac + "]", base.valueIsNull ? null : valueBuffer.ToString());
								}
							}
							else
							{
								output.AddColumn(this.PathBuffer.ToString(), base.valueIsNull ? null : valueBuffer.ToString());
							}
						}
						if(!StateTracker.IsRoot())
						{
							StateTracker.AddPairToAll(i, OutputBuffer.ToString());
						}
					}
					// An empty end token calls no AppendPath, so it must not pop a saved length
					// either.
					if(!f)
					{
						RestorePath();
					}
				}
				base.WriteEnd(i);
			}
			catch (System.Exception e)
			{
				base.a = e;
			}
			finally
			{
				// OutputBuffer holds only the value text of one element, so it is emptied after
				// every end, even after a failure.
				this.OutputBuffer.h(0);
			}
		}

		/// <summary>
		/// Simple writing of a value, ends early if we are in some other callback, like graph mode.
		/// </summary>
		protected internal override void WriteCurrentValue(string i)
		{
			// Values inside an open nested scope are skipped here because WriteEnd writes them.
			bool f = !flattenEnabled || !output.HasCurrent() || !StateTracker.IsEmpty();
			if(f)
			{
				return;
			}
			output.AddColumn(base.pathBuffer.ToString(), base.valueIsNull ? null : valueBuffer.ToString());
		}

		/// <summary>
		/// True unless the root array index is zero.
		/// </summary>
		private bool HasRootOffset()
		{
			// An ArrayLimit of 0 turns off the root array offset; negative or positive limits keep
			// it.
			bool i = !(ArrayLimit == 0);
			return i;
		}

		/// <summary>
		/// True if there is no array limit or the index lies below it.
		/// </summary>
		private bool IsBelowArrayLimit(int i)
		{
			// A negative ArrayLimit means no limit; for example a limit of 3 lets indexes 0, 1 and
			// 2 through.
			bool f = ArrayLimit < 0 || i < ArrayLimit;
			return f;
		}

		/// <summary>
		/// Store the old path length and add some more stuff to it.
		/// </summary>
		private void AppendPath(string i)
		{
			depth++;
			savedLengths[depth] = this.PathBuffer.W();
			this.PathBuffer.TO(i);
		}

		/// <summary>
		/// Restores the path length stored last.
		/// </summary>
		private void RestorePath()
		{
			if(depth < 0)
			{
				return;
			}
			this.PathBuffer.h(savedLengths[depth]);
			depth--;
		}
	}
}

#pragma warning restore 1591
