/*
 * Recognises PGP content in MIME parts and drives a PgpProcessor to decrypt, verify or encode it
 * in memory. DetectMessageKind sorts a body into plain (0), encrypted or signed (1), or detached
 * signature (2). BuildMimeMessage uses that kind to rebuild a multipart message with decoded
 * parts, or decodes the whole body directly when there is no boundary. The methods reuse the
 * caller's processor, so BuildMimeMessage and WriteSignedOutput clear its file and stream settings
 * before any work and use in-memory messages only.
 */
using System;
using System.Collections;
using System.IO;

namespace Asn1Codec
{
	internal sealed class PgpMessageUtil
	{
		/// <summary>
		/// Modes read by WriteSignedOutput: 0 signs, 1 encodes and 2 compresses. Any other value
		/// encodes nothing and returns whatever output message the processor already holds.
		/// </summary>
		public const int ModeWrite = 0;
		public const int ModeFlush = 1;
		public const int ModeFinish = 2;
		/// <summary>
		/// Kind values that DetectMessageKind returns; the code compares against the literal
		/// numbers rather than these names.
		/// </summary>
		private const int KindPlain = 0;
		private const int KindEncrypted = 1;
		private const int KindSignature = 2;

		/// <summary>
		/// Hands the signature to the processor, then builds a target name from the signature's
		/// file name and tries to verify each part whose file name matches it. The first
		/// verification that succeeds returns at once; a failing one moves on to the next match.
		/// </summary>
		private static void VerifyAttachmentSignature(MimeMultipartWriter body, PgpProcessor processor, byte[] data, ByteBuffer3 fileName)
		{
			bool flag = false;
			ByteBuffer3 s = new ByteBuffer3();
			CryptoHelper4.hL(data, data.Length, s);
			processor.SetDetachedSignatureData(s.GetText());
			s.SetBytes(fileName.GetBytes(), fileName.GetLength());
			s.hF(fileName.GetLength() - 4);
			for (int i = 0; i < body.GetPartCount(); i++)
			{
				if (s.J(body.GetPart(i).GetFileName()))
				{
                    flag = true;

                    try
					{
						// Stream and temp-file settings are cleared before the part body is
						// supplied as the in-memory input.
						processor.SetInputStream(null);
						processor.SetTempFile(null);
						processor.SetInputMessage(body.GetPart(i).GetBody());
						processor.VerifyDetached();
					}
					catch (OpmlException)
					{
						// A failed verification is not final, because another part with the same
						// name may still verify.
						continue;
					}
					return;
				}
			}
			// Reached only when nothing verified. The signature data is cleared so later
			// processing does not reuse it. An error is raised only if at least one matching part
			// existed; with no match at all, the method returns quietly.
			processor.SetDetachedSignatureData("");
			if (flag)
			{
				throw new OpmlException(137, "Cannot find a valid signature of attachment \"" + fileName.GetText() + "\".");
			}
		}

		/// <summary>
		/// Takes the part's file name, or its Name when the file name is empty; DetectMessageKind
		/// checks this value for file extensions.
		/// </summary>
		private static void LoadPartName(MimeMultipartWriter body, int index, ByteBuffer3 name)
		{
			name.SetText(body.GetPart(index).GetFileName());
			if (name.GetLength() <= 0)
			{
				name.AppendText(body.GetPart(index).GetName());
			}
		}

		/// <summary>
		/// Returns true as soon as any part is classified as kind 1 or 2; a message with no parts
		/// returns false.
		/// </summary>
		public static bool HasValidSignature(MimeMultipartWriter body)
		{
			ByteBuffer3 s = new ByteBuffer3();
			for (int i = 0; i < body.GetPartCount(); i++)
			{
				s.Clear();
				PgpMessageUtil.LoadPartName(body, i, s);
				if (PgpMessageUtil.DetectMessageKind(body.GetPart(i).GetBody(), s) > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Drops any text before the first armor header. When the header is missing or already at
		/// offset zero, the buffer holds the data unchanged.
		/// </summary>
		public static void TrimBeforeArmor(byte[] data, ByteBuffer3 buffer)
		{
			buffer.SetBytes(data);
			int num = buffer.IndexOf("-----BEGIN PGP MESSAGE-----");
			if (num > 0)
			{
				buffer.RemoveStart(num);
			}
		}

		/// <summary>
		/// Returns the value of the first header entry that matches name, or an empty string when
		/// none matches.
		/// </summary>
		private static string GetHeaderValue(PgpProcessor processor, string name)
		{
			int num = processor.GetPacketList().GetCount();
			ByteBuffer3 s = new ByteBuffer3();
			s.SetText(name);
			for (int i = 0; i < num; i++)
			{
				TextAccumulator token = (TextAccumulator)processor.GetPacketList().GetItem(i);
                if (s.J(token.GetName()))
				{
					return token.GetValue();
				}
			}
			return "";
		}

		/// <summary>
		/// Builds a new writer that keeps the original boundary and current part value. Part 0 is
		/// always handled by its kind; later parts are handled by kind only when decodeAttachments
		/// is true and are otherwise copied as they are. The comment header from the first decoded
		/// part, or from the single body, goes into comment.
		/// </summary>
		public static void BuildMimeMessage(MimeMultipartWriter body, PgpProcessor processor, bool decodeAttachments, string fileName, ByteBuffer3 comment, ByteBuffer3 output)
		{
			int num = body.GetPartCount();
			processor.SetTempFile(null);
			processor.SetOutputFile(null);
			processor.SetInputStream(null);
			processor.SetOutputStream(null);
			MimeMultipartWriter result = new MimeMultipartWriter(null, body.Settings);
			result.SetCurrentPartValue(body.GetCurrentPartValue());
			result.SetBoundary(body.GetBoundary());
			for (int i = 0; i < num; i++)
			{
				ByteBuffer3 s = new ByteBuffer3();
				byte[] array = null;
				int num2 = body.GetPart(i).GetTransferEncodingIndex();
				s.SetText(body.GetPart(i).GetHeaderText());
				array = body.GetPart(i).GetBody();
				// With no boundary the body is treated as a single armored message. It is decoded,
				// written straight to output, and the method returns during the first iteration
				// without building any MIME.
				if (StringLengthHelper.LengthOf<string>(body.GetBoundary(), 927, 956) <= 0)
				{
					ByteBuffer3 s2 = new ByteBuffer3();
					int num3;
					// Decodes again while the decoded output still has text before an armor
					// header. For example, 500 output bytes with a header at offset 40 trim to
					// 460, so the loop decodes again; output with no header stays at 500 and the
					// loop ends.
					while (true)
					{
						PgpMessageUtil.TrimBeforeArmor(array, s2);
						processor.SetInputMessage(s2.GetBytes());
						processor.DecodeVerify();
						array = processor.GetOutputMessage();
						num3 = array.Length;
						PgpMessageUtil.TrimBeforeArmor(array, s2);
						if (s2.GetLength() == num3)
						{
							break;
						}
					}
					output.SetBytes(array);
					comment.SetText(PgpMessageUtil.GetHeaderValue(processor, "comment"));
					return;
				}
				else
				{
					bool flag = i > 0;
					ByteBuffer3 s3 = new ByteBuffer3();
					PgpMessageUtil.LoadPartName(body, i, s3);
					int num4 = PgpMessageUtil.DetectMessageKind(array, s3);
					// Forcing kind 0 makes later parts pass through untouched unless decoding of
					// attachments was requested.
					if (flag && !decodeAttachments)
					{
						num4 = 0;
					}
					// A signature part is verified against its matching part and is never added to
					// the result.
					if (num4 == 2)
					{
						PgpMessageUtil.VerifyAttachmentSignature(body, processor, array, s3);
					}
					else
					{
						if (num4 == 1)
						{
                            ByteBuffer3 s2 = new ByteBuffer3();
							s2.SetBytes(array);
							// Unlike the single-body loop, the first pass decodes the untrimmed
							// part body.
							while (true)
							{
                                processor.SetInputMessage(s2.GetBytes());
								processor.DecodeVerify();
								array = processor.GetOutputMessage();
								int num3 = array.Length;
								PgpMessageUtil.TrimBeforeArmor(array, s2);
                                if (s2.GetLength() == num3)
								{
									break;
								}
							}
							if (!flag)
							{
								comment.SetText(PgpMessageUtil.GetHeaderValue(processor, "comment"));
							}
						}
						// Plain parts are reused as they are. Decoded parts become a new MimePart
						// built from the original header text, the transfer encoding and the
						// decoded bytes.
						DavLockEntry.AddAndGetIndex<ArrayList, object>(result.GetPartsList(), num4 == 0 ? body.GetPart(i) : new MimePart(s.GetText(), num2, array), 'ɿ', 623);
						// For a decoded attachment, the file name and the name are each adjusted
						// for the .pgp and .gpg cases. BuildHeaders then runs so the headers carry
						// the edited names.
						if (num4 == 1 && flag)
						{
							int num5 = result.GetPartCount() - 1;
							s3.SetText(result.GetPart(num5).GetFileName());
							if (s3.z(".pgp") || s3.z(".gpg"))
							{
								s3.hF(s3.GetLength() - 4);
							}
							result.GetPart(num5).SetFileName(s3.GetText());
							s3.SetText(result.GetPart(num5).GetName());
							if (s3.z(".pgp") || s3.z(".gpg"))
							{
								s3.hF(s3.GetLength() - 4);
							}
							result.GetPart(num5).SetName(s3.GetText());
							result.GetPart(num5).BuildHeaders();
						}
					}
				}
			}
			// Output is overwritten with a CRLF, the preamble sentence and a blank line, followed
			// by the exported multipart bytes.
			result.ExportToBuffer();
			output.SetText("\r\n");
			output.AppendText("This is a message encoded in MIME format.");
			output.AppendText("\r\n");
			output.AppendText("\r\n");
			output.h(result.GetCurrentPartBytes());
		}

		/// <summary>
		/// Forces binary in-memory output and runs the step that mode selects. The result is then
		/// moved into output, and the processor's output message is cleared so a later call does
		/// not return these bytes again.
		/// </summary>
		public static void WriteSignedOutput(PgpProcessor processor, int mode, bool detached, ByteBuffer3 output)
		{
			processor.SetBinaryOutput(true);
			processor.SetOutputFile(null);
			processor.SetOutputStream(null);
			if (mode == 1)
			{
				processor.Encode();
			}
			else
			{
				if (mode == 0)
				{
					processor.SetClearSigned(detached);
					processor.BooleanToDigit(false);
					processor.EncodeSigned();
				}
				else
				{
					if (mode == 2)
					{
						processor.EncodeCompressed();
					}
				}
			}
			output.SetBytes(processor.GetOutputMessage());
			processor.SetOutputMessage(null);
		}

		public static int DetectMessageKind(byte[] data, ByteBuffer3 fileName)
		{
            ByteBuffer3 s = new ByteBuffer3();
			s.SetText(BufferHelper.Us(data));
			s.Trim();
			int num2;
			// Needs BEGIN to come before END, for example BEGIN at 0 and END at 300; a
			// clear-signed header alone is also enough.
			if (s.IndexOf("-----BEGIN PGP MESSAGE-----") < s.IndexOf("-----END PGP MESSAGE-----") || s.Contains("-----BEGIN PGP SIGNED MESSAGE-----"))
			{
				num2 = 1;
			}
			else
			{
				if (s.IndexOf("-----BEGIN PGP SIGNATURE-----") < s.IndexOf("-----END PGP SIGNATURE-----"))
				{
					if (fileName.z(".sig"))
					{
						num2 = 2;
					}
					else
					{
						num2 = 1;
					}
				}
				else
				{
					// For unarmored data, the value GetPacketLength derives from the first byte
					// decides the kind. A value of 2 with a .sig name gives kind 2, the listed
					// values with a .pgp or gpg name give kind 1, and anything else gives kind 0.
					if (!CryptoHelper4.IsNotHighBitSet(data[0]))
					{
						int num = CryptoHelper4.GetPacketLength(data[0]);
						if (num == 2 && fileName.z(".sig"))
						{
							num2 = 2;
						}
						else
						{
							if (((num == 9 || num == 18) || num == 1 || num == 3) && (fileName.z(".pgp") || fileName.z("gpg")))
							{
								num2 = 1;
							}
							else
							{
								num2 = 0;
							}
						}
					}
					else
					{
						num2 = 0;
					}
				}
			}
			return num2;
		}

		/// <summary>
		/// Appends Comment and Charset headers to the processor's header list, each only when its
		/// string is non-empty.
		/// </summary>
		public static void AddHeaders(PgpProcessor processor, string comment, string charset)
		{
			if (StringLengthHelper.LengthOf<string>(comment, 721, 754) > 0)
			{
				object commentHeader = new TextAccumulator("Comment", comment);
				DavLockEntry.AddAndGetIndex<ArrayList, object>(processor.GetPacketList(), commentHeader, 'Ĭ', 316);
			}
			if (StringLengthHelper.LengthOf<string>(charset, 377, 346) > 0)
			{
				object charsetHeader = new TextAccumulator("Charset", StringLengthHelper.LengthOf<string>(charset, 389, 422) > 0 ? charset : "UTF-8");
				processor.GetPacketList().Add(charsetHeader);
			}
		}

		/// <summary>
		/// Reads or creates the file depending on the combined marker and code; any other
		/// combination returns null.
		/// </summary>
		internal static FileStream OpenFileStream<T0>(T0 path, short code, char marker) where T0 : class
		{
			switch ((marker ^ code) - 80)
			{
				case 0:
					return File.OpenRead((string)(object)path);
				case 1:
					return File.Create((string)(object)path);
				default:
					return null;
			}
		}

		internal static bool CloseFileHandle(IntPtr handle, short code, int marker)
		{
			return nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(handle);
		}
	}
}
