/*
 * Parses one path step and tests NameMatchSet nodes against it. A step has a body name
 * (segment.jwk), an optional attribute predicate split into attributeName and attributeValue, and
 * an optional positive index (segment.d, -1 when absent). ParseSegment returns 0 when the text is
 * accepted and 1 otherwise. Reset runs at its start, so nothing from an earlier step carries into
 * a new one.
 */
using System.Reflection.Emit;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Xml.XPath;
using System.Xml.Serialization;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class PathSegment2
	{
		private ByteBuffer3 attributeName;

		private ByteBuffer3 attributeValue;

		private PathSegmentHolders.SegmentStore segment;

		public PathSegment2()
		{
			this.attributeName = new ByteBuffer3();
			this.attributeValue = new ByteBuffer3();
			object body = new ByteBuffer3();
			this.segment.jwk = (ByteBuffer3)body;
			this.Reset();
		}

		public void Reset()
		{
			this.segment.d = -1;
			this.attributeName.l();
			this.attributeValue.l();
			this.segment.jwk.l();
		}

		private void Slice(ByteBuffer3 buffer, int start, int end)
		{
			buffer.e(start, end);
		}

		private void CutFrom(ByteBuffer3 buffer, int start)
		{
			buffer.Q(start);
		}

		/// <summary>
		/// Accepted forms are an attribute test, a bare name, and a name followed by one bracketed
		/// part holding either an attribute test or an index.
		/// </summary>
		public int ParseSegment(string text)
		{
			this.Reset();
			object buffer = new ByteBuffer3();
			(buffer as ByteBuffer3).x(text);
			if ((buffer as ByteBuffer3).hl("@"))
			{
				return this.ParseAttribute((buffer as ByteBuffer3).o());
			}
			int open = ((ByteBuffer3)buffer).hi("[");
			int close = ((ByteBuffer3)buffer).hi("]");
			// When open is negative or close does not come after it, any non-negative open or
			// close makes the step invalid; with both negative, the whole text becomes the body.
			if (open < 0 || close <= open)
			{
				if (open >= 0 || close >= 0)
				{
					return 1;
				}
				this.segment.jwk.x(text);
				this.segment.jwk.e();
				return 0;
			}
			else
			{
				// The body is the text before open and the predicate the text between open and
				// close; anything left after close makes the step invalid and clears the body
				// already stored.
				object predicate = new ByteBuffer3();
				this.segment.jwk.x(text);
				this.Slice(this.segment.jwk, 0, open);
				this.segment.jwk.e();
				(predicate as ByteBuffer3).x(text);
				this.Slice((ByteBuffer3)predicate, open + 1, close);
				(predicate as ByteBuffer3).e();
				this.CutFrom(buffer as ByteBuffer3, close + 1);
				(buffer as ByteBuffer3).e();
				if (((ByteBuffer3)buffer).Q() > 0)
				{
					this.segment.jwk.l();
					return 1;
				}
				if ((predicate as ByteBuffer3).hl("@"))
				{
					return this.ParseAttribute(((ByteBuffer3)predicate).o());
				}
				return this.ParseIndex((predicate as ByteBuffer3).o());
			}
		}

		/// <summary>
		/// An index of 0 or below counts as absent; ParseIndex only ever stores a positive value or
		/// -1.
		/// </summary>
		public bool IsIndexed()
		{
			return this.segment.d > 0;
		}

		public bool HasPredicate()
		{
			// Needs both attribute parts to pass the Q() check; ParseAttribute sets or clears them
			// together.
			return this.attributeName.Q() > 0 && this.attributeValue.Q() > 0;
		}

		public bool HasBody()
		{
			return this.segment.jwk.Q() > 0;
		}

		public string GetBody()
		{
			return this.segment.jwk.o();
		}

		public int GetIndex()
		{
			return this.segment.d;
		}

		/// <summary>
		/// Looks the attribute name up in the node's secondary pairs, with TryMatchPrefixed's ':'
		/// handling, then compares the found value with attributeValue; an attribute the node lacks
		/// means no match.
		/// </summary>
		public bool MatchesKeyValue(NameMatchSet node)
		{
			object value = new ByteBuffer3();
			return node.TryMatchPrefixed(this.attributeName.o(), (ByteBuffer3)value) && ((ByteBuffer3)value).c(this.attributeValue.o());
		}

		/// <summary>
		/// Same test as MatchState.NameMatches, applied to the body: the node text first, then ':'
		/// followed by the body, tested only when that string's Q() is below the node text's.
		/// </summary>
		public bool MatchesPrefix(NameMatchSet node)
		{
			bool result;
			if (this.segment.jwk.c(node.GetText()))
			{
				result = true;
			}
			else
			{
				object name = new ByteBuffer3();
				(name as ByteBuffer3).l(node.GetText());
				object suffix = new ByteBuffer3();
				((ByteBuffer3)suffix).l(":");
				(suffix as ByteBuffer3).l(this.segment.jwk.o());
				if (((ByteBuffer3)suffix).Q() < (name as ByteBuffer3).Q() && ((ByteBuffer3)name).z((suffix as ByteBuffer3).o()))
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Needs the '@' test to pass and hd('=') to be positive. The name is sliced from position
		/// 1 up to that point and the value is cut from the position after it. Any failure clears
		/// both parts and returns 1, so HasPredicate is false afterwards.
		/// </summary>
		private int ParseAttribute(string text)
		{
			object buffer = new ByteBuffer3();
			((ByteBuffer3)buffer).x(text);
			if ((buffer as ByteBuffer3).hl("@"))
			{
				int num = ((ByteBuffer3)buffer).hd('=');
				if (num > 0)
				{
					this.attributeName.x((buffer as ByteBuffer3).o());
					this.attributeValue.x(((ByteBuffer3)buffer).o());
					this.Slice(this.attributeName, 1, num);
					this.CutFrom(this.attributeValue, num + 1);
					this.attributeName.e();
					this.attributeValue.e();
					return 0;
				}
			}
			this.attributeName.l();
			this.attributeValue.l();
			return 1;
		}

		/// <summary>
		/// Only a positive F() result is kept, which makes indices 1-based; otherwise d is set back
		/// to -1 and 1 is returned.
		/// </summary>
		private int ParseIndex(string text)
		{
			object buffer = new ByteBuffer3();
			((ByteBuffer3)buffer).x(text);
			this.segment.d = (buffer as ByteBuffer3).F();
			if (this.segment.d > 0)
			{
				return 0;
			}
			this.segment.d = -1;
			return 1;
		}
	}
}
