/*
 * Reads an encrypted message from a stream and feeds its bytes to a ContentTypeChoice parser until
 * the recipient list of the enveloped structure is complete. It then reports each recipient's
 * issuer name and serial number to the AttributeCollector. If SmimeProcessor.IsPrintableBytes
 * accepts the first chunk, the whole stream goes through a single Base64Decoder. Bytes the parser
 * has not consumed are kept in the context and placed in front of the next chunk, so one structure
 * can span several reads.
 */
using System;
using System.Collections;
using System.IO;

#pragma warning disable 3021
#pragma warning disable 108
#pragma warning disable 612
#pragma warning disable 618
#pragma warning disable 168


namespace Asn1Codec
{
	internal sealed class EnvelopeDecryptor
	{
		/// <summary>
		/// Maps attribute-type OID strings to the short labels used in issuer text. OIDs not listed
		/// stay in dotted form.
		/// </summary>
		protected internal Hashtable OidNames;
		/// <summary>
		/// Shared parse state: y is the collector notified per recipient, h is the parser, and i
		/// holds the bytes not yet consumed.
		/// </summary>
		private MelmeTro.help.odata.CalviLia_p_MaxLogFileSize_rst.DecryptionContext context;
		internal EnvelopeDecryptor(AttributeCollector m)
		{
			context = new MelmeTro.help.odata.CalviLia_p_MaxLogFileSize_rst.DecryptionContext();
			context.y = null;
			context.h = null;
			// Empty so that the first ProcessBytes call has nothing to prepend.
			context.i = new byte[0];
			OidNames = new Hashtable();
			context.y = m;
			context.h = new ContentTypeChoice();
			SocketHelper.S(OidNames, "1.2.840.113549.1.9.1", "E");
			SocketHelper.S(OidNames, "2.5.4.3", "CN");
			SocketHelper.S(OidNames, "2.5.4.6", "C");
			SocketHelper.S(OidNames, "2.5.4.7", "L");
			SocketHelper.S(OidNames, "2.5.4.8", "S");
			SocketHelper.S(OidNames, "2.5.4.9", "STREET");
			SocketHelper.S(OidNames, "2.5.4.10", "O");
			SocketHelper.S(OidNames, "2.5.4.11", "OU");
			SocketHelper.S(OidNames, "2.5.4.12", "T");
			SocketHelper.S(OidNames, "2.5.4.17", "PostalCode");
		}

		/// <summary>
		/// Reads up to 4096 bytes at a time. Reading stops at end of stream or as soon as the
		/// recipient list is complete, so the rest of the stream is left unread. If the stream ends
		/// first, nothing is reported.
		/// </summary>
		public void CopyDecrypted(string id, StreamAdapter sinkStream)
		{
			Base64Decoder base64Decoder = null;

			bool first = true;
			int ret;
			byte[] buffer = new byte[4096];
			try
			{
				while ((ret = sinkStream.Read(buffer)) > 0)
				{
					if (first)
					{
						// The choice is made on the first chunk only. Later chunks reuse the same
						// decoder, which carries partial groups across reads.
						if (SmimeProcessor.IsPrintableBytes(buffer, 0, ret))
						{
							base64Decoder = new Base64Decoder();
						}
						first = false;
					}
					byte[] data = buffer;
					if (base64Decoder != null)
					{
						// The decoded output is shorter than the text, so ret is switched to the
						// decoded length before parsing.
						data = base64Decoder.Decode(buffer, 0, ret);
						ret = data.Length;
					}
					ProcessBytes(data, 0, ret);
					// Checked after every chunk, so the recipients are read as soon as the parser
					// has them.
					if (context.h.Recipient.Inner is CertificateSequence && ((CertificateSequence) context.h.Recipient.Inner).SerialNumber.complete)
					{
						ReadRecipientInfos();
                        break;
                    }
				}
			}
			catch (IOException ioe)
			{
				throw new OpmlException(ioe);
			}
		}

		/// <summary>
		/// Accepts only the content-type OID checked below, and raises code 193 for any other. An
		/// empty recipient list raises code 192. Any failure in here is rethrown as RecordException
		/// 192, with the original code appended when there is one.
		/// </summary>
		private void ReadRecipientInfos()
		{
            try
            {
                CertificateSequence envelopedData = (CertificateSequence) context.h.Recipient.Inner;

                if (!string.Equals(envelopedData.Signature.TimerOptions.Value, "1.2.840.113549.1.7.1"))
			    {
				    throw new OpmlException(193, "Unrecognized encrypted content type.");
			    }
			    if (envelopedData.SerialNumber.Items.GetCount() == 0)
			    {
				    throw new OpmlException(192, "No RecipientInfos specified!");
			    }
			    for (int i = 0; i < envelopedData.SerialNumber.Items.GetCount(); i++)
			    {
					byte[] serialBytes = ((PrivateKeyInfoCoder) envelopedData.SerialNumber.Items.PeekItem(i)).KeyAlgorithm.Body.content;
					string serialHex = MelmeTro.unauth_rst.NormalizeName(new BigNumber(1, serialBytes).ToRadixString(16), 411, 461);
					// Pads to an even digit count, so "abc" becomes "0abc" and the digits pair
					// into whole bytes.
					serialHex = (serialHex.Length % 2 == 1)?"0" + serialHex:serialHex;
				    EntryList issuerAttribs = ((PrivateKeyInfoCoder) envelopedData.SerialNumber.Items.PeekItem(i)).KeyAlgorithm.Header.ItemEncoder.Items;
				    string issuer = "";
				    for (int j = 0; j < issuerAttribs.GetCount(); j++)
				    {
					    RdnSequence rdtn = (RdnSequence) issuerAttribs.PeekItem(j);
					    EntryList rdna = rdtn.Items;
					
					    for (int k = 0; k < rdna.GetCount(); k++)
					    {
						    RelativeDistinguishedName typeVal = (RelativeDistinguishedName) rdna.PeekItem(k);

						    Object okey = typeVal.AttributeType.Value;
						    string value = "";
						    // Tag 30 is the ASN.1 BMPString, so it is read as UTF-16BE. Every
						    // other tag goes through BufferHelper.Us.
						    if (typeVal.AttributeValue.expectedTag == 30)
						    {
							    value = BufferHelper.hT(typeVal.AttributeValue.content, "UTF-16BE");
						    }
						    else
						    {
							    value = BufferHelper.Us(typeVal.AttributeValue.content);
						    }
						    if (OidNames[okey] != null)
						    {
							    okey = OidNames[okey];
						    }
						    // Each attribute is prepended with CRLF, so the text is in reverse of
						    // encoded order: C=X followed by CN=Y gives "CN=Y\r\nC=X".
						    issuer = (string) okey + "=" + value + (issuer.Length > 0 ? "\r\n" + issuer : issuer);
					    }
				    }
				    // One notification per recipient, each carrying the same algorithm OID taken
				    // from the enveloped data.
				    context.y.NotifyItemsAdded(issuer, serialHex, envelopedData.Signature.ValueOptions.Oid.Value);
			    }
            }
            catch (Exception e)
            {
                string msg = "Unable to decrypt message: get recipient info - " + OpmlException.GetErrorText(e);
                if (e is OpmlException)
                {
                    msg = msg + " (Code " + ((OpmlException) e).GetCode() +")";
                }
                throw new RecordException(192, msg);
			}

		}

		/// <summary>
		/// Joins the leftover bytes with the new ones and parses from the start. Whatever ReadFrom
		/// does not consume is kept: 10 leftover bytes plus 4096 new, with 4000 consumed, leaves
		/// 106.
		/// </summary>
		private int ProcessBytes(byte[] buffer, int offset, int length)
		{
			byte[] cache = new byte[context.i.Length + length];
			ArrayCopier2.CopyArray(context.i, 0, cache, 0, context.i.Length);
			ArrayCopier2.CopyArray(buffer, offset, cache, context.i.Length, length);

            int read = context.h.ReadFrom(cache, 0);

			context.i = new byte[cache.Length - read];
			ArrayCopier2.CopyArray(cache, read, context.i, 0, cache.Length - read);
			
			return read;
		}
	}
}
