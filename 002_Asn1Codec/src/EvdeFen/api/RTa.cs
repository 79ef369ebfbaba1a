/*
 * Writes JSON text into a growable buffer from a list of key/value/type entries whose keys are
 * "/"-separated paths. Serialize sorts the entries by key, then for each one Set compares its path
 * with a stack of open RTQ frames, closes the frames no longer shared, opens the new ones and
 * writes the member name; the value is written straight after. The needsSeparator flag is shared
 * by every writing method and decides whether a comma comes first. Reset must be called before a
 * second Serialize, because Serialize only appends.
 */
using kwo170n;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using evdefen.api;

namespace evdefen.api{
	/// <summary>
	/// Serialize JSON
	/// </summary>
	sealed internal class RTa : RdE
	{
		/// <summary>
		/// True after a value or a closing bracket, and false after an opening bracket or a name.
		/// For example, Open, AddName "a", AddString "x", AddName "b" produce {"a":"x","b": with a
		/// single comma.
		/// </summary>
		private bool needsSeparator;
		private Tu.aau writer;

		public RTa()
		{
			this.writer = new Tu.aau();
			this.needsSeparator = false;
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			this.writer.w = fpd;
		}

		public void Reset()
		{
			this.writer.w.D();
			this.needsSeparator = false;
		}

		/// <summary>
		/// Returns the buffered text; Serialize calls this last and returns its result.
		/// </summary>
		public byte[] Close()
		{
			Array array = TextByteUtil.HW(this.writer.w.i());
			return (byte[]) array;
		}

		public void Open()
		{
			if(this.needsSeparator)
			{
				this.writer.w.SD(',');
			}
			this.writer.w.SD('{');
			this.needsSeparator = false;
		}
    
		public void End()
		{
			this.writer.w.SD('}');
			this.needsSeparator = true;
		}

		public void OpenArray()
		{
			if(this.needsSeparator)
			{
				this.writer.w.SD(',');
			}
			this.writer.w.SD('[');
			this.needsSeparator = false;
		}
		
		public void EndArray()
		{
			this.writer.w.SD(']');
			this.needsSeparator = true;
		}
		
		public void AddName(string Name)
		{
			if(this.needsSeparator)
			{
				this.writer.w.SD(',');
			}
			this.needsSeparator = false;
			this.writer.w.SD('"');
			this.writer.w.S(Name);
			this.writer.w.S("\":");
		}
		
		public void AddString(string S)
		{
			this.AddStringValue(S, true);
		}
		
		public void AddStringValue(string S, bool Quote)
		{
			if(this.needsSeparator)
			{
				this.writer.w.SD(',');
			}
			
			if(Quote)
			{
				this.writer.w.SD('"');
			}
			
			this.writer.w.S(S);
			
			if(Quote)
			{
				this.writer.w.SD('"');
			}
			
			this.needsSeparator = true;
		}
		
		/// <summary>
		/// The outer Open/End pair is always written, so an empty list gives {}.
		/// </summary>
		public byte[] Serialize(ObjectVector Nodes)
		{
			this.Open();
			
			if(Nodes.v() > 0)
			{
				this.SortNodes(Nodes);
				
				ObjectVector stack = new ObjectVector();
				
				for(int i = 0; i < Nodes.v(); ++i)
				{
					RTB rTB = ((RTB) Nodes.r(i));
					this.Set(rTB.Key, stack);
				
					// Types 0, 1, 3, 4 and 5 are written unquoted; 2 and any other code are
					// quoted. TypeKind's 3 and 4 therefore land unquoted and its default 2 lands
					// quoted.
					switch (rTB.Type)
					{
					case 0:
					case 1:
					case 3:
					case 4:
					case 5:
						this.AddStringValue(rTB.Value, false);
						break;
					case 2:
						this.AddString(rTB.Value);
						break;
					default:
						this.AddString(rTB.Value);
						break;
					}
				}
				
				// Stops at one frame, because the first-level frame only wrote a name into the
				// root object and opened no bracket of its own.
				while(stack.v() > 1)
				{
					RTQ rtq = (RTQ)stack.r(stack.v() - 1);
					if(rtq.IsArray())
					{
						this.EndArray();
					}
					else if(rtq.IsObject())
					{
						this.End();
					}
					
					stack.je(stack.v() - 1);
				}
			}
			
			this.End();
			
			object arr = this.Close();
			return (byte[]) arr;
		}

		/// <summary>
		/// Bubble sort from the end with an early exit once a pass makes no swap. Only
		/// strictly-smaller keys move, so equal keys keep their order. Sorting is required because
		/// Set reuses only the frames shared with the previous key; siblings that are not adjacent
		/// would open their parent twice.
		/// </summary>
		private void SortNodes(ObjectVector Nodes)
		{
			if(Nodes == null || Nodes.v() <= 1)
			{
				return;
			}

			int last = Nodes.v() - 1;

			for(int i = 0; i < last; i++)
			{
				bool swapped = false;

				for(int j = last; j > i; j--)
				{
					string a = ((RTB) Nodes.r(j)).Key;
					string b = ((RTB) Nodes.r(j - 1)).Key;
					// When the key at j compares below the key at j-1, the entry at j is removed
					// and reinserted at j-1, which swaps the adjacent pair.
					if(HY.f<string, string>(a, b, 391, '\u01BD') < 0)
					{
						object temp = Nodes.r(j);
						
						Nodes.je(j);
						Nodes.Yo(temp, j - 1);

						swapped = true;
					}
				}

				if(!swapped)
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// Brings the frame stack in line with PName and writes its member name, leaving the writer
		/// ready for the value. Trace from an empty stack with "a/b/c": it writes "a":{"b":{"c":
		/// and the stack becomes a, b, c. A following "a/x" matches one frame and emits one }
		/// before ,"x":.
		/// </summary>
		private void Set(string PName, ObjectVector Stack)
		{
			if(RTL.Do(PName))
			{
				throw new CodedException(906, "Name cannot be empty.");
			}

			// When the "/json" test holds, the name is cut with a count of 5, which matches the
			// length of "/json".
			if(Fwa.K<string, string>(Http2ConnectionState.T<string>(PName, 424, '\u018F'), "/json", '\u036D', 814))
			{
				PName = TextByteUtil.BI(PName, 5);
			}
			
			string[] parts = (string[]) TextByteUtil.Bv(PName, "/");
			
			int i;
			
			// i ends as the number of leading segments that equal the open frames' names.
			for(i = 0; i < Stack.v() && i < parts.Length; ++i)
			{
				if(!RTL.y(parts[i], ((RTQ) Stack.r(i)).GetName()))
				{
					break;
				}
			}
			
			// The deepest popped frame is not closed, because it only wrote a name and the value
			// followed; each frame above it closes the bracket it opened.
			for(; Stack.v() > i; Stack.je(Stack.v() - 1))
			{
				RTQ rtq = (RTQ) Stack.r(Stack.v() - 1);
				
				// Stack.v() - i is the number of frames still to pop; a value of 1 means this is
				// the last, deepest one.
				if(Stack.v() - i > 1)
				{
					if(rtq.IsArray())
					{
						this.EndArray();
					}
					else if(rtq.IsObject())
					{
						this.End();
					}
				}
			}
			
			// j counts only the newly pushed frames. The first one is written as a sibling name in
			// the object that is already open, and each later one opens a new object for its name.
			for(int j = 0; i < parts.Length; ++i)
			{
				// Single-segment keys pass IsPath false, so unless they are arrays they get code 2
				// and are never closed as objects.
				RTQ rtq1 = new RTQ(parts[i], parts.Length > 1);
				
				if(rtq1.IsArray())
				{
					this.OpenArray();
				}
				else
				{
					if(j > 0)
					{
						this.Open();
					}
				
					this.AddName(rtq1.GetName());
				}
				
				++j;
				
				ListAddProxy.R<object, ArrayList>(Stack, rtq1, 97, 2);
			}
		}
	}
}
