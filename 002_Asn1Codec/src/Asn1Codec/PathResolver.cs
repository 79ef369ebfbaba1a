/*
 * Compiles a path string into one of four match modes, then tests tree nodes against it as they
 * are visited. ParsePath stores the mode in state.Index: 3 matches every node, 0 tests an
 * attribute predicate, 1 compares the node name, and 2 walks a list of PathSegment2 steps in
 * state.Left. For mode 2, the caller must report each node through UpdateNode, passing its parent
 * or null for the root, before calling MatchNode. state.Right is a stack of MatchState objects,
 * one per matched level.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace Asn1Codec
{
	internal sealed class PathResolver
	{
		private ByteBuffer3 pathText;

		/// <summary>
		/// Index is the mode, Scope the single step used by modes 0 and 1, Left the parsed steps
		/// and Right the MatchState stack, both used only by mode 2.
		/// </summary>
		private MetadataWriter.PendingState state;

		public PathResolver()
		{
			this.state = new MetadataWriter.PendingState();
			this.pathText = new ByteBuffer3();
			object scope = new PathSegment2();
			this.state.Scope = (PathSegment2)scope;
			object segments = new EntryList();
			this.state.Left = segments as EntryList;
			System.Collections.ArrayList arrayList = new EntryList();
			this.state.Right = (object)arrayList as EntryList;
			this.Reset();
		}

		public void Reset()
		{
			this.state.Index = 0;
			this.pathText.l();
			this.state.Scope.Reset();
			TableInfoCollection.ClearList<System.Collections.ArrayList>(this.state.Left, 552, 527);
			this.state.Right.Clear();
		}

		public string GetPathText()
		{
			return this.pathText.o();
		}

		/// <summary>
		/// Returns 0 on success and the non-zero code from step parsing otherwise. Reset runs
		/// first, so any failed parse leaves the mode at 0. The tests below use a copy passed
		/// through e(), while the steps are parsed from the path as given.
		/// </summary>
		public int ParsePath(string path)
		{
			this.Reset();
			object trimmed = new ByteBuffer3();
			(trimmed as ByteBuffer3).x(path);
			(trimmed as ByteBuffer3).e();
			int num = 0;
			this.pathText.x(path);
			// A Q() of 0 or a c("/") hit selects mode 3, so such a path matches every node.
			if ((trimmed as ByteBuffer3).Q() == 0 || (trimmed as ByteBuffer3).c("/"))
			{
				this.state.Index = 3;
			}
			else
			{
				if ((trimmed as ByteBuffer3).hl("@"))
				{
					num = this.state.Scope.ParseSegment(path);
					if (num == 0)
					{
						this.state.Index = 0;
					}
				}
				else
				{
					if ((trimmed as ByteBuffer3).hl("/"))
					{
						object token = new ByteBuffer3();
						Tokenizer2 tokenizer = new Tokenizer2();
						tokenizer.v(path, "/");
						// Each token goes through e(), and tokens failing the Q() check are
						// skipped. The first step that fails to parse returns its code at once,
						// leaving Left partly filled and the mode at 0.
						while (tokenizer.r())
						{
							(token as ByteBuffer3).x(tokenizer.c());
							(token as ByteBuffer3).e();
							if ((token as ByteBuffer3).Q() > 0)
							{
								object segment = new PathSegment2();
								num = (segment as PathSegment2).ParseSegment(((ByteBuffer3)token).o());
								if (num != 0)
								{
									return num;
								}
								EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.state.Left, segment as PathSegment2, 915, '΅');
							}
						}
						if (num == 0)
						{
							// When no step was collected, the mode falls back to 3.
							this.state.Index = this.state.Left.GetCount() > 0 ? 2 : 3;
						}
					}
					else
					{
						num = this.state.Scope.ParseSegment(path);
						// A single name may not carry a predicate or index here, because mode 1
						// only compares names; such input is reported as 1.
						if (this.state.Scope.HasPredicate() || this.state.Scope.IsIndexed())
						{
							num = 1;
						}
						if (num == 0)
						{
							this.state.Index = 1;
						}
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Only the top of the stack is consulted. A state with no Attempt yet and every step
		/// consumed matches any node. Otherwise the node must pass Matches for the step at the
		/// state's depth. Matching the last step returns true; matching an earlier step pushes a
		/// state for this node one step deeper, with the following step's body stored, and returns
		/// false.
		/// </summary>
		public bool MatchNode(NameMatchSet node)
		{
			if (this.state.Index == 3)
			{
				return true;
			}
			if (this.state.Index == 0)
			{
				return this.state.Scope.MatchesKeyValue(node);
			}
			if (this.state.Index == 1)
			{
				return this.state.Scope.MatchesPrefix(node);
			}
			if (this.state.Index != 2)
			{
				return false;
			}
			if (this.state.Right.GetCount() == 0)
			{
				return false;
			}
			MatchState current = (MatchState)this.state.Right.GetLastItem();
			if (current.GetCurrentMatcher() == null)
			{
				if (current.GetDepth() >= this.state.Left.GetCount())
				{
					return true;
				}
			}
			else if (current.GetDepth() < this.state.Left.GetCount())
			{
				PathSegment2 segment = (PathSegment2)this.state.Left.PeekItem(current.GetDepth());
				if (current.Matches(node, segment))
				{
					if (current.GetDepth() == this.state.Left.GetCount() - 1)
					{
						return true;
					}
					MatchState next = new MatchState();
					next.SetNode(node);
					next.SetDepth(current.GetDepth() + 1);
					if (this.state.Left.GetCount() > current.GetDepth() + 1)
					{
						PathSegment2 nextSegment = (PathSegment2)this.state.Left.PeekItem(current.GetDepth() + 1);
						next.AddSegment(nextSegment.GetBody());
					}
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.state.Right, next, 275, 'ą');
				}
			}
			return false;
		}

		/// <summary>
		/// Must be called for each visited node before MatchNode. For the root (parent null) it
		/// rebuilds the stack. For any other node it records an Attempt on every state anchored at
		/// the parent and removes all states above that one, so leaving a subtree discards its
		/// deeper states.
		/// </summary>
		public void UpdateNode(NameMatchSet parent, NameMatchSet node)
		{
			if (this.state.Index != 2)
			{
				return;
			}
			if (parent == null)
			{
				TableInfoCollection.ClearList<System.Collections.ArrayList>(this.state.Right, 868, 835);
				object start = new MatchState();
				(start as MatchState).SetNode(node);
				PathSegment2 first = (PathSegment2)this.state.Left.PeekItem(0);
				bool flag = false;
				// A first step with a predicate or index is tested against the root's children, so
				// depth stays 0. A plain first step must match the root's own name, and the root
				// then consumes it, so depth starts at 1. If neither holds, nothing is pushed and
				// MatchNode returns false for the whole tree.
				if (first.HasPredicate() || first.IsIndexed())
				{
					((MatchState)start).SetDepth(0);
					flag = true;
				}
				else
				{
					if (first.MatchesPrefix(node))
					{
						((MatchState)start).SetDepth(1);
						flag = true;
					}
				}
				int startDepth = ((MatchState)start).GetDepth();
				if (flag && this.state.Left.GetCount() > startDepth)
				{
					PathSegment2 second = (PathSegment2)this.state.Left.PeekItem(startDepth);
					((MatchState)start).AddSegment(second.GetBody());
				}
				if (flag)
				{
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.state.Right, (MatchState)start, 536, 'Ȏ');
				}
				return;
			}
			// Example for '/a/b': root 'a' starts at depth 1 with 'b' stored; a child 'b' arrives,
			// is counted by Attempt, and MatchNode tests step 1, the last, and returns true.
			for (int i = 0; i < this.state.Right.GetCount(); i++)
			{
				MatchState candidate = (MatchState)this.state.Right.PeekItem(i);
				if (candidate.GetNode() == parent)
				{
					candidate.Attempt(node);
					for (int j = this.state.Right.GetCount() - 1; j > i; j--)
					{
						this.state.Right.RemoveAtIndex(j);
					}
				}
			}
		}
	}
}
