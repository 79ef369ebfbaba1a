/*
 * Moves data between a source (the file named by data.Text, or a stream from SetInputStream or
 * LoadBytes) and an archive (the file at ArchivePath, or a caller-supplied stream). The public
 * IsWindowsPlatform runs in one direction and passes the input and archive streams to
 * ArchiveWriter.c. GetTimeout2 runs in the other direction: it reads InputSource2 or the
 * ArchivePath file and hands it to ArchiveWriter.U, with an output file named by data.Text when
 * WriteToFile is set. State holds 2 during the first method and 3 during the second, and each
 * method's finally block sets it back to 1 or 0. ApplyConfigProperty exposes two named settings,
 * and IsAbsoluteTimeout clears the per-run fields.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed partial class CompressedArchive : ArchiveEngine, IArchive
	{
		private StreamAdapter inputStream;
		private MelmeTro.OdataOps.InstallLicense.LicenseData data = new MelmeTro.OdataOps.InstallLicense.LicenseData();
		/// <summary>
		/// ac becomes Progress only when it is an XTr, and any other object is ignored; ad goes to
		/// the base constructor.
		/// </summary>
		public CompressedArchive(object ac, object ad) : base(ad)
		{
			base.IsStopped = false;
			this.inputStream = null;
			Label3 = "";
			data.Text = (string)"";
			data.Blob = SessionBase.EmptyBytes;
			if (ac is XTr)
			{
				this.Progress = (XTr)ac;
			}
		}
		public void WriteSafely(byte[] ac, int ad, int af)
		{
			// Only the buffer and the count af reach WriteBuffer, together with the current
			// ArchivePath and CurrentBytes.
			this.WriteBuffer(ac, af, ArchivePath, CurrentBytes);
		}
		public string AreEventsSynchronized()
		{
			return (string)(data.Text) as string;
		}
		public void GetLength(string ac)
		{
			// State is 2 only while IsWindowsPlatform is copying, so changing the source name
			// during a run fails with code 125.
			if (State == 2)
			{
				this.FailWithCode(125, "Component is busy.");
			}
			// IsWindowsPlatform opens the converted path when no input stream has been set.
			data.Text = ((string)(this.ToNativeSeparators(ac)) as string);
		}
		public void CompressBytes(byte[] ac)
		{
			if (base.IsWindowsPlatform())
			{
				this.FailWithCode(125, "Component is busy.");
			}
			base.AreEventsSynchronized();
			this.SetInput(ac);
			ArchivePath = "";
		}
		public void LoadBytes(byte[] ac)
		{
			if (base.IsWindowsPlatform())
			{
				this.FailWithCode(125, "Component is busy.");
			}
			base.AreEventsSynchronized();
			// The array is wrapped as the input stream, which IsWindowsPlatform then uses instead
			// of the file named by data.Text, and it is also kept in Blob for GetQuiet.
			ByteStream2 F = new ByteStream2(ac);
			data.Blob = (ac as byte[]);
			this.SetInputStream((StreamAdapter)F);
		}
		public byte[] GetQuiet()
		{
			// GetQuiet reports a null Blob as SessionBase.EmptyBytes.
			if (data.Blob == null)
			{
				return (byte[])SessionBase.EmptyBytes as byte[];
			}
			else
			{
				return (byte[])data.Blob as byte[];
			}
		}
		protected internal override string ApplyConfigProperty(IConfigReader ac)
		{
			// Two keys are handled here. When ac.i() is true the current value is returned;
			// otherwise the value from ac is stored and an empty string is returned. Any other key
			// goes to the base class.
			if (ac.r("writetoprogressevent"))
			{
				if (ac.i())
				{
					return (string)ColumnVisitor.ConcatToString<object, object>("", (object)this.IsMasterThreadEnabled(), 470, 410);
				}
				else
				{
					SetStreaming(ac.a());
					return "";
				}
			}
			else
			{
				if (ac.r("FileComment"))
				{
					if (ac.i())
					{
						return (string)Label3;
					}
					else
					{
						Label3 = ac.B();
						return "";
					}
				}
				else
				{
					return (string)base.ApplyConfigProperty(ac);
				}
			}
		}
		protected internal bool IsDirectoryPath(string ac)
		{
			bool af;
			// An empty path is never a directory. Otherwise only the last character counts, so
			// "logs/" gives true and "logs" gives false.
			if (ValueHelper.MeasureStringLength<string>(ac, 424, 445) == 0)
			{
				af = false;
			}
			else
			{
				char ad = ColumnVisitor.ReadCharAt<string>(ac, ValueHelper.MeasureStringLength<string>(ac, 354, 375) - 1, '\u0012', '}');
				af = ad == '/' || ad == '\\';
			}
			return af;
		}
		public void SetInputStream(StreamAdapter ac)
		{
			this.inputStream = ac;
		}
		/// <summary>
		/// SetOutputStream fills InputSource2, which GetTimeout2 reads instead of ArchivePath.
		/// SetWorkStream fills OutputStream, which IsWindowsPlatform writes instead of ArchivePath.
		/// </summary>
		public void SetOutputStream(StreamAdapter ac)
		{
			this.InputSource2 = ac;
		}
		public void SetWorkStream(StreamAdapter ac)
		{
			this.OutputStream = ac;
		}
		public void IsWindowsPlatform()
		{
			if (base.IsWindowsPlatform())
			{
				this.FailWithCode(125, "Component is busy.");
			}
			// NotifyPrompt receives a one-element flag. If the flag comes back true, the method
			// returns before any stream is opened or State changes.
			bool[] ac = new bool[1];
			this.NotifyPrompt(0, (bool[])(ac as bool[]));
			if ((ac as bool[])[0])
			{
				return;
			}
			// A caller-set OutputStream is used as it is; otherwise the file at ArchivePath is
			// opened, and an IOException becomes OpmlException 112.
			StreamAdapter ad = this.OutputStream;
			if (ad == null)
			{
				try
				{
					ad = new FileOutputStream(ArchivePath);
				}
				catch (IOException)
				{
					throw new OpmlException(112, "Unable to write to specified archive file.");
				}
			}
			// A stream from SetInputStream or LoadBytes is used instead of opening the file named
			// in data.Text. A failed open becomes OpmlException 111, with that name in the
			// message.
			StreamAdapter aj = this.inputStream;
			if (aj == null)
			{
				try
				{
					aj = new FileStreamReader(data.Text);
				}
				catch (IOException)
				{
					// The archive opened above is closed before the error goes out.
					if (ad != this.OutputStream)
					{
						try
						{
							(ad as StreamAdapter).Close();
						}
						catch (IOException)
						{
						}
					}
					throw new OpmlException(111, MessageFormatter.y<string, string, string>("File ", data.Text, " not found.", '%', 9));
				}
			}
			try
			{
				try
				{
					// State 2 is the busy value that GetLength checks.
					State = 2;
					// The input's length is read first and handed to ArchiveWriter.c along with
					// Progress and both streams.
					TotalSize = (aj as StreamAdapter).ReadLength();
					ArchiveWriter.c((StreamAdapter)aj, (StreamAdapter)ad, (XTr)(base.Progress), TotalSize);
					base.NotifyPercent(0);
					this.Oj(0);
				}
				catch (IOException av)
				{
					throw new OpmlException(150, OperationDispatcher.GetExceptionMessage<Exception>(av, 'Ƙ', 439));
				}
			}
			finally
			{
				// The finally block runs on success and on failure, so State ends at 1 either way.
				State = 1;
				try
				{
					// The archive is closed when CloseStreamAfterCompress is set or when it was
					// opened here; otherwise a caller's OutputStream stays open. The input is
					// closed whatever its origin, and close errors are dropped.
					if ((CloseStreamAfterCompress || this.OutputStream == null) && ad != null)
					{
						(ad as StreamAdapter).Close();
					}
					if (aj != null)
					{
						(aj as StreamAdapter).Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}
		public void GetTimeout2()
		{
			IsAborted = false;
			if (base.IsWindowsPlatform())
			{
				this.FailWithCode(125, "Component is busy.");
			}
			// Either a stream set through SetOutputStream or a non-empty ArchivePath is required,
			// or the call fails with code 119.
			if (InputSource2 == null && MelmeTro.unauth_rst.StringsEqual<string, string>(ArchivePath, "", 581, 568))
			{
				this.FailWithCode(119, "A valid archive stream or filename must be specified.");
			}
			// With WriteToFile set and no output name yet, a name is derived from the archive's
			// file name. A name ending in .Z goes through BufferHelper.o at the position
			// IndexFinder.o gives for .Z. Any other name gets .uncompressed appended, so data.bin
			// becomes data.bin.uncompressed.
			if (base.WriteToFile && ValueHelper.MeasureStringLength<string>(data.Text, 780, 793) == 0)
			{
				string ac = this.GetFileName(ArchivePath);
				if (AuthenticatedAesStream.CheckSuffix<string, string>((object)ac as string, ".Z", 765, 706))
				{
					ac = BufferHelper.o((object)ac as string, 0, IndexFinder.o<string, string>((string)ac, ".Z", 624, 'ɖ'));
				}
				else
				{
					ac = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((object)ac as string, ".uncompressed", 220, 'å');
				}
				data.Text = (string)((ValueHelper.MeasureStringLength<string>(data.Text, 592, 581) == 0) ? (object)ac as string : data.Text);
			}
			StreamAdapter ad = InputSource2;
			StreamAdapter af = null;
			try
			{
				// The archive file is opened only when no InputSource2 was set, and the output
				// file only under WriteToFile; otherwise af reaches ArchiveWriter.U as null. Any
				// IOException here is wrapped in OpmlException.
				if (ad == null)
				{
					ad = new FileStreamReader(ArchivePath);
				}
				if (base.WriteToFile)
				{
					SetCharset(data.Text);
					af = new FileOutputStream(data.Text);
				}
			}
			catch (IOException ac)
			{
				throw new OpmlException((Exception)ac);
			}
			try
			{
				try
				{
					// State is 3 for the run, and the finally block sets it to 0 whether or not
					// the run succeeds.
					State = 3;
					bool[] at = new bool[1];
					this.NotifyPrompt(0, (bool[])(at as bool[]));
					TotalSize = (ad as StreamAdapter).ReadLength();
					ArchiveWriter.U((StreamAdapter)ad, (StreamAdapter)af, (XTr)(base.Progress), TotalSize);
					base.NotifyPercent(0);
					this.Oj(0);
					base.IsStopped = false;
				}
				catch (IOException ac)
				{
					throw new OpmlException((Exception)ac);
				}
			}
			finally
			{
				State = 0;
				try
				{
					// Both streams are closed here, including a caller-supplied InputSource2, and
					// close errors are dropped.
					if (ad != null)
					{
						(ad as StreamAdapter).Close();
					}
					if (af != null)
					{
						(af as StreamAdapter).Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}
		public void IsAbsoluteTimeout()
		{
			// Clears the archive path, encoding, Blob, Text, Label3 and the input stream, and
			// turns the flags off. Progress, InputSource2 and OutputStream are kept.
			SetArchivePath("");
			this.SetQuiet(false);
			this.SetStreaming(false);
			this.SetEncoding("");
			IsAborted = false;
			base.IsStopped = false;
			this.inputStream = null;
			data.Blob = (SessionBase.EmptyBytes as byte[]);
			data.Text = (string)"";
			Label3 = "";
		}
		protected internal override void ReleaseResources()
		{
			
		}
	}
}
