/*
 * Computes and checks the digest of each signature reference in one pass over the document. Each
 * reference's DigestChain is first prepared through WriteCanonical. The base writer's node
 * callbacks, DispatchNode and FinishDocument, then feed text to every reference whose IsProcessed
 * flag is false, and the values stored at the end are inspected afterwards. ComputeDigests leaves
 * the fresh values on the references for signing. VerifyDigests first hands the values the
 * signature carried to pendingNamespace, reads them back by index and compares them with the
 * recomputed ones.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Computes and verifies the digest values of the references of a signature.
	/// </summary>
	internal sealed class ReferenceDigestVerifier : NamespaceXmlWriter
	{
		/// <summary>
		/// Holds the builder whose references list every loop and callback walks; it is replaced on
		/// each entry point call and is never cleared.
		/// </summary>
		private SignatureBuilder signature;

		/// <summary>
		/// Verifies the digest values of the references of a signature against the values it carries.
		/// </summary>
		/// <param name="w"> The signature whose references are verified. </param>
		/// <param name="ac"> Whether whitespace is preserved. </param>
		/// <param name="ad"> Whether line endings are normalized. </param>
		public void VerifyDigests(SignatureBuilder w, bool ac, bool ad)
		{
			this.signature = w;
			this.pendingNamespace.K();
			for (int i = 0; i < this.signature.references.ItemCount(); i++)
			{
				SignatureReference qkj = (SignatureReference)this.signature.references.GetItemAt(i);
				// The carried digest value goes to pendingNamespace in reference order before the
				// next line clears it, so index i in the second loop refers to the same reference.
				this.pendingNamespace.j(qkj.GetDigestValue());
				qkj.SetDigestValue("");
				// Passing true lets an ENVELOPED transform add the Signature processor to the
				// chain; ComputeDigests passes false here.
				qkj.WriteCanonical(base.GetCryptoContext(), true, ac, ad);
			}
			// FlushPending runs between the two progress rounds. The values read in the next loop
			// are those AppendTextNode stores when FinishDocument sends the end flag, so this step
			// must come before the comparison.
			this.StartRound(0, 0);
			base.FlushPending();
			this.StartRound(100, 0);
			ByteBuffer2 qbX = new ByteBuffer2();
			for (int i = 0; i < this.signature.references.ItemCount(); i++)
			{
				SignatureReference qkj2 = (SignatureReference)this.signature.references.GetItemAt(i);
				// References with the skip flag were never fed text, so they are neither compared
				// nor reported.
				if (qkj2.IsProcessed())
				{
					continue;
				}
				qbX.i(this.pendingNamespace.a(i));
				if (qbX.jj(qkj2.GetDigestValue()))
				{
					continue;
				}
				ByteBuffer2 qbX2 = new ByteBuffer2();
				// The message depends on SetInputString for the recomputed value. A result of 0
				// gives the not-found text; anything else gives the mismatch text, with the
				// carried value as expected and the recomputed one as actual.
				if (base.SetInputString(qkj2.GetDigestValue()) == 0)
				{
					qbX2.i("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
					qbX2.fG("{0}", qkj2.GetId());
					qbX2.fG("{1}", qkj2.GetUri());
				}
				else
				{
					qbX2.i("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
					qbX2.fG("{0}", qkj2.GetId());
					qbX2.fG("{1}", qbX.Q());
					qbX2.fG("{2}", qkj2.GetDigestValue());
				}
				// Both lines are logged before the exception, so the first failing reference ends
				// the loop and later references are never checked.
				this.ReportInfo(base.FormatInt("Error matching digest {0} value:", i));
				this.ReportInfo(qbX2.Q());
				throw new PgpException(603, qbX2.Q());
			}
		}

		/// <summary>
		/// Calculates the digest values of the references of a signature.
		/// </summary>
		/// <param name="w"> The signature whose references are digested. </param>
		/// <param name="ac"> Whether whitespace is preserved. </param>
		/// <param name="ad"> Whether line endings are normalized. </param>
		/// <exception cref="T:Asn1Codec.PgpException">Thrown when a referenced element cannot be found.</exception>
		public void ComputeDigests(SignatureBuilder w, bool ac, bool ad)
		{
			this.signature = w;
			for (int i = 0; i < this.signature.references.ItemCount(); i++)
			{
				SignatureReference qkj = (SignatureReference)this.signature.references.GetItemAt(i);
				// Clearing first matters because AppendTextNode only stores a value when some
				// bytes were hashed; a reference that received no text keeps this cleared value.
				qkj.SetDigestValue("");
				qkj.WriteCanonical(base.GetCryptoContext(), false, ac, ad);
			}
			this.StartRound(0, 0);
			base.FlushPending();
			this.StartRound(100, 0);
			ByteBuffer2 qbX = new ByteBuffer2();
			for (int i = 0; i < this.signature.references.ItemCount(); i++)
			{
				SignatureReference qkj2 = (SignatureReference)this.signature.references.GetItemAt(i);
				if (qkj2.IsProcessed())
				{
					continue;
				}
				// qbX is never written in this loop, so every jj test is made against the same
				// fresh buffer; when it holds, the reference is reported as not found and signing
				// stops.
				if (qbX.jj(qkj2.GetDigestValue()))
				{
					ByteBuffer2 qbX2 = new ByteBuffer2();
					qbX2.i("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
					qbX2.fG("{0}", qkj2.GetId());
					qbX2.fG("{1}", qkj2.GetUri());
					throw new PgpException(603, qbX2.Q());
				}
			}
		}

		/// <summary>
		/// Passes a piece of document text to every unprocessed reference.
		/// </summary>
		/// <param name="w"> The node kind. </param>
		/// <param name="ac"> The text of the node. </param>
		/// <param name="ad"> The namespace of the node. </param>
		/// <param name="ae"> The prefix of the node. </param>
		/// <param name="ag"> The local name of the node. </param>
		protected internal override void DispatchNode(int w, string ac, string ad, string ae, string ag)
		{
			// Only ac is used. The offset advances by its UTF-8 byte count, not its character
			// count, so "é" counts as 2.
			this.AdvanceOffset(TextCodec3.EncodeUtf8Bytes(ac).Length, 0);
			for (int i = 0; i < this.signature.references.ItemCount(); i++)
			{
				SignatureReference qkj = (SignatureReference)this.signature.references.GetItemAt(i);
				if (qkj.IsProcessed())
				{
					continue;
				}
				// The same text goes to every unskipped reference in document order, and false
				// marks it as not being the end.
				qkj.AppendTextNode(ac, false);
			}
		}

		/// <summary>
		/// Completes the digest of every unprocessed reference when the document ends.
		/// </summary>
		protected internal override void FinishDocument()
		{
			for (int i = 0; i < this.signature.references.ItemCount(); i++)
			{
				SignatureReference qkj = (SignatureReference)this.signature.references.GetItemAt(i);
				if (qkj.IsProcessed())
				{
					continue;
				}
				// Empty text with the end flag makes each reference finish and store its digest;
				// the base FinishDocument runs only after all references are done.
				qkj.AppendTextNode("", true);
			}
			base.FinishDocument();
		}

		/// <summary>
		/// Converts the specified value to its byte representation.
		/// </summary>
		/// <param name="w"> The value to convert. </param>
		/// <param name="ac"> Unused. </param>
		/// <param name="ad"> Unused. </param>
		/// <returns>
		/// The bytes of the value.
		/// </returns>
		internal static byte[] GetUInt32Bytes(uint w, int ac, char ad)
		{
			// BitConverter follows the platform byte order, so 1 becomes 01 00 00 00 on a
			// little-endian machine; ac and ad are not read.
			byte[] bytes = BitConverter.GetBytes(w);
			return bytes;
		}

		/// <summary>
		/// Returns the value of the specified key in the collection.
		/// </summary>
		/// <param name="w"> The collection. </param>
		/// <param name="ac"> The key to look up. </param>
		/// <returns>
		/// The value of the key.
		/// </returns>
		internal static string GetNameValue<T0, T1>(T0 w, T1 ac, char ad, short ae) where T0 : System.Collections.Specialized.NameValueCollection where T1 : class
		{
			// The NameValueCollection indexer gives null for an absent key and a comma-joined
			// string when the key holds several values. The cast through object throws
			// InvalidCastException when ac is neither null nor a string.
			string text = w[(string)(object)ac];
			return text;
		}
	}
}
