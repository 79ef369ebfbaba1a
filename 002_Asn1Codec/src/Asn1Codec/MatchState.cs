/*
 * Tracks one partial match of a multi-step path against a tree of NameMatchSet nodes. It records
 * the node the match stands on, how many path steps are consumed, and how many children have been
 * tried and matched. PathResolver pushes one per matched level, calls Attempt as each child
 * arrives, and then calls Matches to test that child.
 */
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
	internal sealed class MatchState
	{
		private NameMatchSet current;

		private int attemptCount;

		private int matchCount;

		/// <summary>
		/// Counter is the index of the next path step to test and Key the node this state is
		/// anchored on; Reset sets them to -1 and null. Nonce holds that step's body, which Attempt
		/// compares against.
		/// </summary>
		private ChaCha20Poly1305Cipher.SavedState state;

		public MatchState()
		{
			object segment = new ByteBuffer3();
			this.state.Nonce = segment as ByteBuffer3;
			this.Reset();
		}

		public void Reset()
		{
			this.state.Nonce.l();
			this.attemptCount = 0;
			this.matchCount = 0;
			this.state.Counter = -1;
			this.state.Key = null;
			this.current = null;
		}

		public int GetDepth()
		{
			return this.state.Counter;
		}

		public NameMatchSet GetNode()
		{
			object node = this.state.Key;
			return (NameMatchSet)node;
		}

		public NameMatchSet GetCurrentMatcher()
		{
			return this.current;
		}

		public void SetDepth(int value)
		{
			this.state.Counter = value;
		}

		public void SetNode(NameMatchSet value)
		{
			this.state.Key = value;
		}

		public void AddSegment(string segment)
		{
			this.state.Nonce.x(segment);
		}

		/// <summary>
		/// Every child counts as an attempt, but only a child whose name matches the stored body
		/// adds to matchCount. Both counts start at 0 and are raised before Matches compares them,
		/// so the first child gives 1 and lines up with 1-based indices.
		/// </summary>
		public void Attempt(NameMatchSet node)
		{
			this.current = node;
			this.attemptCount++;
			if (this.state.Nonce.Q() > 0 && this.NameMatches(node, this.state.Nonce.o()))
			{
				this.matchCount++;
			}
		}

		public bool Matches(NameMatchSet node, PathSegment2 segment)
		{
			bool result;
			if (this.current != node)
			{
				result = false;
			}
			else
			{
				if (segment.HasBody() && !this.NameMatches(node, segment.GetBody()))
				{
					result = false;
				}
				else
				{
					// With a body, the index counts matching siblings; without one, it counts
					// every child. Example: for step 'b[2]', the second child named b passes even
					// if other children came between.
					if (segment.IsIndexed() && ((segment.HasBody() && this.matchCount != segment.GetIndex()) || (!segment.HasBody() && this.attemptCount != segment.GetIndex())))
					{
						result = false;
					}
					else
					{
						if (segment.HasPredicate() && !segment.MatchesKeyValue(node))
						{
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Accepts the node text itself, then falls back to ':' followed by the expected name,
		/// tested only when that string's Q() is below the node text's.
		/// </summary>
		private bool NameMatches(NameMatchSet node, string name)
		{
			object expected = new ByteBuffer3();
			(expected as ByteBuffer3).x(name);
			if ((expected as ByteBuffer3).c(node.GetText()))
			{
				return true;
			}
			object actual = new ByteBuffer3();
			(actual as ByteBuffer3).l(node.GetText());
			object suffix = new ByteBuffer3();
			((ByteBuffer3)suffix).l(":");
			(suffix as ByteBuffer3).l(((ByteBuffer3)expected).o());
			if (((ByteBuffer3)suffix).Q() < (actual as ByteBuffer3).Q() && ((ByteBuffer3)actual).z((suffix as ByteBuffer3).o()))
			{
				return true;
			}
			return false;
		}
	}
}
