/*
 * Holds three event-driven passes over XML that share the FkL base. Fnd captures the text of each
 * xmldsig Signature element, rebuilding its start tag so the fragment carries its in-scope
 * namespaces. FnS finds the target named by an XPath, builds and signs a Signature element there,
 * and writes it out with the document. Fnv feeds every event to the references of a parsed
 * signature so they can compute digests, then either checks the digests against the stored ones or
 * requires each to exist.
 */
namespace kwo170n
{
	/// <summary>
	/// XMLfinder.
	/// </summary>
	internal sealed class Fnd : FkL
	{
		/// <summary>
		/// x buffers the Signature currently being captured, and C lists every completed one in
		/// document order.
		/// </summary>
		private ij.r state;

		/// <summary>
		/// Find all xml signature in the target node.
		/// </summary>
		/// <param name="nodes">target node list</param>
		public void w(Fpv nodes)
		{
			VM("Finding all signature elements.");

			// Resets the capture state so repeated calls do not carry text or the inside-signature
			// flag j from an earlier pass.
			state.x.D();
			state.C.C();
			j = false;

			nodes.C();

			// Z runs the pass, whose events arrive in lh below; wC brackets it with 0 and 100.
			wC(0, 0);
			Z();
			wC(100, 0);

			VM(wb("{0} signature elements found.", state.C.r()));

			for (int i = 0; i < state.C.r(); i++)
			{
				nodes.C(state.C.w(i));
				VF(wb("Signarue {0}:", i));
				VF(state.C.w(i));
			}

            VM("Finished finding signature elements.");
		}

		/// <summary>
		/// The end-of-Signature test comes before the j test, so a closing Signature event always
		/// ends and stores the capture. While j is set, every other event's text is appended raw. A
		/// start event opens a capture with a rebuilt start tag instead of its own text.
		/// </summary>
		protected internal override void lh(int nXmlEventType, string nodeValue, string nodeName, string nodeUri, string namespacePrefix)
		{
			wM(TextByteUtil.HW(nodeValue).Length, 0);

			if (nXmlEventType == 2 && O(nodeUri, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
			{
				j = false;
				state.x.S(nodeValue);
				state.C.C(state.x.i());
				state.x.D();
			}
			else if (j)
			{
				state.x.S(nodeValue);
			}
			else
			{
				if (nXmlEventType == 1)
				{
					if (O(nodeUri, "Signature", "http://www.w3.org/2000/09/xmldsig#"))
					{
						j = true;

						GrowableByteBuffer ancestorSignature = new GrowableByteBuffer();

						VF("Found Signature element, starting to normalize");

						// Writing the rebuilt tag lets the stored fragment keep the namespace
						// declarations of its ancestors.
						GetAncestorSignatureValue(nodeUri, ancestorSignature);
						state.x.S(ancestorSignature.i());

						VF("Normalize succeeded.");
						VV(wD("Signature value with ancestor namespace: {0}", ancestorSignature.i()));
					}
				}
			}
		}

		/// <summary>
		/// Builds "&lt;" + signatureUri followed by three name/value groups: clone names, the
		/// element's own attributes, then namespace names.
		/// </summary>
		private void GetAncestorSignatureValue(string signatureUri, GrowableByteBuffer normalized)
		{
			Fpv nameSpaceNames = new Fpv();
			Fpv nameSpaceUris = new Fpv();
			Fpv nameSpaceNameClones = new Fpv();
			Fpv nameSpaceUriClones = new Fpv();
			Fpv attrNames = new Fpv();
			Fpv attrValues = new Fpv();

			FkE parser = Q();
			parser.m(nameSpaceNames);
			parser.L(nameSpaceNameClones);

			B(attrNames);

			for (int i = 0; i < attrNames.r(); i++)
			{
				attrValues.C(y(attrNames.w(i), false));
			}

			GrowableByteBuffer nameSpaceUri = new GrowableByteBuffer();
			// Each name gets exactly one URI entry, "" when the lookup fails, so names and URIs
			// stay aligned by index for AppendAttrs.
			for (int i = 0; i < nameSpaceNames.r(); i++)
			{
				nameSpaceUri.D();
				if (parser.C(nameSpaceNames.w(i), nameSpaceUri))
				{
					nameSpaceUris.C(nameSpaceUri.i());
				}
				else
				{
					nameSpaceUris.C("");
				}
			}

			for (int i = 0; i < nameSpaceNameClones.r(); i++)
			{
				nameSpaceUri.D();
				if (parser.T(nameSpaceNameClones.w(i), nameSpaceUri))
				{
					nameSpaceUriClones.C(nameSpaceUri.i());
				}
				else
				{
					nameSpaceUriClones.C("");
				}
			}

			normalized.S("<");
			normalized.S(signatureUri);

			AppendAttrs(nameSpaceNameClones, nameSpaceUriClones, normalized);
			AppendAttrs(attrNames, attrValues, normalized);
			AppendAttrs(nameSpaceNames, nameSpaceUris, normalized);

			normalized.S(">");
		}

		/// <summary>
		/// Expects names and values of equal length. An empty name is skipped, and any other pair
		/// is written as  name="value" with the value inserted unescaped.
		/// </summary>
		private void AppendAttrs(Fpv attrNames, Fpv attrValues, GrowableByteBuffer normalized)
		{
			for (int i = 0; i < attrNames.r(); i++)
			{
				if (!FkS.wi(attrNames.w(i), ""))
				{
					normalized.S(" ");
					normalized.S(attrNames.w(i));
					normalized.S("=\"");
					normalized.S(attrValues.w(i));
					normalized.S("\"");
				}
			}
		}
	}

	/// <summary>
	/// Find and append a signature xml a xml node set.
	/// </summary>
	internal sealed class FnS : FkL
	{
		/// <summary>
		/// Holds the requested XPath; an empty value or "/" selects the first type-2 event at depth
		/// v()==1 instead of the handler match.
		/// </summary>
		private GrowableByteBuffer targetPath;
		private bool refSkippedAction;
		private bool selfClosingBracket;
		private FaZ.y holder;

		/// <summary>
		/// Stores the writer, key and signature holder before Z runs, because lh and AppendNode
		/// read them. iun records whether the target was reached, and iuo sets where the signature
		/// goes relative to the matched event.
		/// </summary>
		public void f(Fkv pretty, string xpath, int position, bool iRefSkippedAction, bool iSelfClosingBracket, Fng signature, RSS dS, FpS signPolicy)
		{
			w = pretty;
			t = dS;
			holder.Q = signature;

			iun = false;
			iuo = position;
			refSkippedAction = iRefSkippedAction;
			selfClosingBracket = iSelfClosingBracket;

			T.L(signPolicy.u(), signPolicy.K());
			P(xpath);
			y(2);

			targetPath.m(xpath);

			VM("Starting to append Signature XML element.");
			VF(wD("XPath: {0}", xpath));

			wC(0, 0);
			Z();
			wC(100, 0);

			VM("Append of Signature XML element done.");

			// Throws when the pass ends without any event matching the XPath.
			if (!iun)
			{
                throw new CodedException(FkS.R, "Invalid SignatureXPath value.");
			}
		}

		protected internal override void lh(int nXmlEventType, string nodeValue, string nodeName, string nodeUri, string namespacePrefix)
		{
			wM(TextByteUtil.HW(nodeValue).Length, 0);

			if (!iun)
			{
				if (targetPath.O() == 0 || targetPath.Sc("/"))
				{
					if (nXmlEventType == 2 && v() == 1)
					{
						iun = true;
						VF("XPath found, appending signature element.");

						AppendNode();
						VF(wD("Signature element: {0}", holder.Q.W.i()));

						// The signature is written first; the event itself is still forwarded by
						// base.lh at the end of the method.
						pY(0, holder.Q.W.i());
					}
				}
				else
				{
					if (nXmlEventType == 2)
					{
						FkE handler = Q();

						if (handler.a())
						{
							iun = true;
							VF("XPath found, appending signature element.");

							AppendNode();
							VF(wD("Signature element: {0}", holder.Q.W.i()));

							// With iuo 0 the signature precedes the matched event and with 1 it
							// follows it; any other value forwards only the event. The return
							// stops the event from being forwarded a second time.
							if (iuo == 0)
							{
								pY(0, holder.Q.W.i());
								base.lh(nXmlEventType, nodeValue, nodeName, nodeUri, namespacePrefix);
							}
							else if (iuo == 1)
							{
								base.lh(nXmlEventType, nodeValue, nodeName, nodeUri, namespacePrefix);
								pY(0, holder.Q.W.i());
							}
							return;
						}
					}
				}
			}

			base.lh(nXmlEventType, nodeValue, nodeName, nodeUri, namespacePrefix);
		}

		private void AppendNode()
		{
			Fpv attrNames = new Fpv();
			GrowableByteBuffer sNode = new GrowableByteBuffer();

			FkE parser = Q();
			wC(40, 0);

			B(attrNames);
			parser.L(attrNames);

			// When attributes are in scope, the signature XML is wrapped in a doc element carrying
			// them, so canonicalization can see those declarations.
			if (attrNames.r() > 0)
			{
				sNode.S("<doc ");
				for (int i = 0; i < attrNames.r(); i++)
				{
					string attr = attrNames.w(i);
					string val = y(attr, true);
					sNode.S(v("{0}=\"{1}\" ", attr, val));
				}
				sNode.S(">");
				sNode.S(holder.Q.W.i());
				sNode.S("</doc>");
			}
			else
			{
				sNode.S(holder.Q.W.i());
			}

			GrowableByteBuffer signature = new GrowableByteBuffer();
            FnF calculator = new FnF();

            Fkw rpi = y();
			bool oldState = false;
			// The Ve state of y() is saved and switched off with Vk for the calculation, then
			// restored afterwards.
			if (rpi != null)
			{
				oldState = rpi.Ve();
				rpi.Vk(false);
			}

			calculator.Vh(rpi);

			calculator.T(sNode.i(), holder.Q.L.i(), refSkippedAction, selfClosingBracket, holder.Q.h.i(), t, T, signature);
			// Fng.T then rebuilds W from the holder's fields, so the new SignatureValue is part of
			// the text that pY writes.
			holder.Q.i.m(signature.i());

			holder.Q.T();
			wC(80, 0);

			if (rpi != null)
			{
				rpi.Vk(oldState);
			}
		}

		protected internal override void Fs()
		{
			base.Fs();
			// Forwards the end of the pass to the output writer w as well.
			w.Fs();
		}

		protected internal override void pY(int nXmlNodeType, string nodeValue)
		{
			w.pY(nXmlNodeType, nodeValue);
		}
	}

	/// <summary>
	/// 检验Signature的合法性.
	/// </summary>
	internal sealed class Fnv : FkL
	{
		private Fng signature;

		/// <summary>
		/// Keeps each reference's stored digest, by index, before it is cleared for recomputation.
		/// </summary>
		private Fpv calculatedDigestValues = new Fpv();

		public Fnv() : base(null, new object())
		{
		}

		public void f(Fng signature, bool iRefSkippedAction, bool iSelfClosingBracket)
		{
			this.signature = signature;

			calculatedDigestValues.C();

			for (int i = 0; i < this.signature.R.v(); i++)
			{
				FnH info = (FnH)this.signature.R.r(i);

				calculatedDigestValues.C(info.f());
				info.O("");

				// Passing true prepares each reference for verification before Z streams the
				// document to it.
				info.w(y(), true, iRefSkippedAction, iSelfClosingBracket);
			}

			wC(0, 0);
			Z();
			wC(100, 0);

			GrowableByteBuffer newDigestValue = new GrowableByteBuffer();

			for (int i = 0; i < this.signature.R.v(); i++)
			{
				FnH info = (FnH)this.signature.R.r(i);

				if (info.N())
				{
					continue;
				}

				// Compares the saved digest with the recomputed f(). In the message, "Expected" is
				// the saved value and "but was" is the recomputed one.
				newDigestValue.m(calculatedDigestValues.w(i));
				if (!newDigestValue.Sc(info.f()))
				{
					GrowableByteBuffer msg = new GrowableByteBuffer();
                    // An empty recomputed digest means no element matched the reference during the
                    // pass.
                    if (yx(info.f()) == 0)
					{
						msg.m("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
                        msg.uy("{0}", info.w());
                        msg.uy("{1}", info.B());
					}
					else
					{
						msg.m("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
						msg.uy("{0}", info.w());
						msg.uy("{1}", newDigestValue.i());
						msg.uy("{2}", info.f());
					}

                    VM(wb("Error matching digest {0} value:", i));
					VM(msg.i());

					throw new CodedException(603, msg.i());
				}
			}
		}

        public void P(Fng signature, bool iRefSkippedAction, bool iSelfClosingBracket)
		{
			this.signature = signature;

			for (int i = 0; i < this.signature.R.v(); i++)
			{
				FnH info = (FnH)this.signature.R.r(i);

				info.O("");

				info.w(y(), false, iRefSkippedAction, iSelfClosingBracket);
			}

			wC(0, 0);
			Z();
			wC(100, 0);

			GrowableByteBuffer newDigestValue = new GrowableByteBuffer();

			for (int i = 0; i < this.signature.R.v(); i++)
			{
				GrowableByteBuffer msg;
                FnH info = (FnH)this.signature.R.r(i);

				if (info.N())
				{
					continue;
				}

				// newDigestValue is never filled here and stays empty, so this throws for any
				// reference whose computed digest is still empty.
				if (newDigestValue.Sc(info.f()))
				{
					msg = new GrowableByteBuffer();
					msg.m("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
					msg.uy("{0}", info.w());
                    msg.uy("{1}", info.B());

					throw new CodedException(603, msg.i());
				}
			}
		}

		protected internal override void lh(int nXmlEventType, string nodeValue, string nodeName, string nodeUri, string namespacePrefix)
		{
			wM(TextByteUtil.HW(nodeValue).Length, 0);

			for (int i = 0; i < this.signature.R.v(); i++)
			{
				FnH info = (FnH)this.signature.R.r(i);

				if (info.N())
				{
					continue;
				}

				// Every event's text goes to each reference that is not flagged by N(); each
				// reference decides what to digest.
				info.y(nodeValue, false);
			}
		}

		protected internal override void Fs()
		{
			for (int i = 0; i < this.signature.R.v(); i++)
			{
				FnH info = (FnH)this.signature.R.r(i);

				if (info.N())
				{
					continue;
				}

				// The final empty call with true lets each reference finish its digest before the
				// base pass ends.
				info.y("", true);
			}

			base.Fs();
		}

		internal sealed class RequestHolder
		{
			internal System.Web.HttpContext Context;

			internal RequestHolder()
			{
			}
		}
	}
}
