using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed class ArchiveWriter : ArchiveBase, IByteSink
	{
		private ArchiveStates.ArchiveState archiveState;

		public ArchiveWriter(object settings, object owner)
			: base(owner)
		{
			isOpen = false;
			outputStream = null;
			archiveState.Comment = "";
			archiveName = "";
			archiveState.Data = SessionBase.EmptyBytes;
			if (settings is ArchiveSettings)
			{
				base.listener = (ArchiveSettings)settings;
			}
		}

		public void WriteSafely(byte[] buffer, int offset, int count)
		{
			ReportProgress(buffer, count, fileName, lastOffset);
		}

		public string GetHeaders()
		{
			return archiveName;
		}

		public void SetInputString(string path)
		{
			// Only the state value 2, set during compression, blocks the change here, not the full
			// busy check.
			if (State == 2)
			{
				ThrowError(125, "Component is busy.");
			}
			archiveName = GetRelativePath(path);
		}

		public void LoadFromBytes(byte[] data)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			base.GetCompressionId();
			SetArchiveData(data);
			fileName = "";
		}

		public void UseBufferStream(byte[] data)
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			base.GetCompressionId();
			object stream = new ByteStream2(data);
			archiveState.Data = data;
			SetSourceStream(stream as StreamAdapter);
		}

		public byte[] GetFileName()
		{
			return (archiveState.Data == null) ? SessionBase.EmptyBytes : archiveState.Data;
		}

		protected internal override string ApplySetting(IConfigReader setting)
		{
			if (setting.IsNamed("writetoprogressevent"))
			{
				if (setting.IsQuery())
				{
					return NumberBlock.JoinPair<object, object>("", IsFlagSet(), 470, 403) as string;
				}
				SetStreaming(setting.GetBoolValue());
				return "";
			}
			if (setting.IsNamed("FileComment"))
			{
				if (setting.IsQuery())
				{
					return archiveState.Comment;
				}
				archiveState.Comment = (string)setting.GetValue();
				return "";
			}
			return base.ApplySetting(setting);
		}

		protected internal bool SetText(string path)
		{
			if (StringLengthHelper.LengthOf<string>(path, 410, 441) == 0)
			{
				return false;
			}
			char c = CryptoHelpers.GetCharAt<string>(path, StringLengthHelper.LengthOf<string>(path, 640, 675) - 1, 256, 299);
			return c == '/' || c == '\\';
		}

		public void SetSourceStream(StreamAdapter stream)
		{
			outputStream = stream;
		}

		public void SetTargetStream(StreamAdapter stream)
		{
			targetStream = stream;
		}

		public void SetWorkStream(StreamAdapter stream)
		{
			workStream = stream;
		}

		/// <summary>
		/// Compresses the input into the archive. A listener that sets the cancel flag ends the
		/// call before any stream is opened.
		/// </summary>
		public void GetQuoteChar()
		{
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			bool[] array = new bool[1];
			NotifyPassword(0, array);
			if (array[0])
			{
				return;
			}
			// A supplied work stream is used instead of opening the archive file.
			StreamAdapter archive = workStream;
			if (archive == null)
			{
				try
				{
					archive = new FileOutputStream(fileName);
				}
				catch (IOException)
				{
					throw new OpmlException(112, "Unable to write to specified archive file.");
				}
			}
			StreamAdapter input = outputStream;
			if (input == null)
			{
				try
				{
					input = new FileStreamReader(archiveName);
				}
				catch (IOException)
				{
					// The archive opened above is closed before the error goes out.
					if (archive != workStream)
					{
						try
						{
							archive.Close();
						}
						catch (IOException)
						{
						}
					}
					throw new OpmlException(111, MessageBuilder.Format<string, string, string>("File ", archiveName, " not found.", 654, '\u02EF'));
				}
			}
			try
			{
				State = 2;
				totalSize = input.GetLength();
				LzwDecoder.Decompress(input, archive, base.listener, totalSize);
				NotifyPercentDone(0);
				NotifyEnd(0);
			}
			catch (IOException ex)
			{
				throw new OpmlException(150, AttributeCodec.ExtractErrorMessage<Exception>(ex, 102, 52));
			}
			finally
			{
				// The state goes back to 1 even after a failure, so later busy checks pass.
				State = 1;
				try
				{
					// A supplied work stream is closed only when CloseStreamAfterCompress is set;
					// an archive file opened here is always closed.
					if ((CloseStreamAfterCompress || workStream == null) && archive != null)
					{
						archive.Close();
					}
					if (input != null)
					{
						input.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// Decompresses the archive. The output name comes from the archive name: "a.Z" gives "a",
		/// and "a.txt" gives "a.txt.uncompressed".
		/// </summary>
		public void GetCompressionId()
		{
			Cancelled = false;
			if (IsBusy())
			{
				ThrowError(125, "Component is busy.");
			}
			// There must be either an input stream or a file name, otherwise the call fails.
			if (targetStream == null && XmlName.AreEqual<string, string>(fileName, "", 272, 359))
			{
				ThrowError(119, "A valid archive stream or filename must be specified.");
			}
			if (WriteToFile && StringLengthHelper.LengthOf<string>(archiveName, 314, 281) == 0)
			{
				string name = GetFileNameFromPath(fileName);
				if (Poly1305Mac.EndsWithText<string, string>(name, ".Z", '\u0015', '='))
				{
					name = PemEncodingHelper.SubstringRange(name, 0, StringFinder.LastIndexOf<string, string>(name, ".Z", '\u01E8', 489));
				}
				else
				{
					name = AtomFeed.ConcatValues<string, string>(name, ".uncompressed", 563, 522);
				}
				// An output name that was already set takes precedence over the derived one.
				archiveName = ((StringLengthHelper.LengthOf<string>(archiveName, 868, 839) != 0) ? archiveName : name);
			}
			StreamAdapter input = targetStream;
			StreamAdapter output = null;
			try
			{
				if (input == null)
				{
					input = new FileStreamReader(fileName);
				}
				// When WriteToFile is off, the output is null and the decoded data goes only to
				// the listener.
				if (WriteToFile)
				{
					EnsureDirectory(archiveName);
					output = new FileOutputStream(archiveName);
				}
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex);
			}
			try
			{
				State = 3;
				bool[] cancel = new bool[1];
				NotifyPassword(0, cancel);
				totalSize = input.GetLength();
				LzwDecoder.DecodeStream(input, output, base.listener, totalSize);
				NotifyPercentDone(0);
				NotifyEnd(0);
				isOpen = false;
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex);
			}
			finally
			{
				// The state is set back to 0 whatever the outcome, and errors while closing
				// streams are ignored.
				State = 0;
				try
				{
					if (input != null)
					{
						input.Close();
					}
					if (output != null)
					{
						output.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// Clears names, data, flags and the comment so the instance can be used again for a new
		/// operation.
		/// </summary>
		public void Reset()
		{
			SetFileName("");
			SetSuppressPrompts(false);
			SetStreaming(false);
			base.SetInputString("");
			Cancelled = false;
			isOpen = false;
			outputStream = null;
			archiveState.Data = SessionBase.EmptyBytes;
			archiveName = "";
			archiveState.Comment = "";
		}

		protected internal override void ProcessPending()
		{
		}
	}
}
