/*
 * Provides a bzip2 archive component that compresses one input into an archive and extracts
 * entries from one, plus a content-type record, a raw deflate codec and a growable byte buffer
 * stream. ArchiveCompressor keeps its settings and the open reader in a state struct. Compress
 * reads the input stream or file in blocks into a ContentBox that writes the archive. Extraction
 * opens a Bzip2InputStream over InputSource2 or ArchivePath and extracts one entry per
 * GetArchivePath call, naming each one from the output folder and the input or archive name. State
 * is 2 while compressing, 3 while extracting and 1 when an operation ends. DeflateCodec creates
 * its deflate and inflate streams on first use, and the inflater reads from a ByteBufferStream
 * that later input is appended to.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
namespace Asn1Codec
{
		internal sealed partial class ArchiveCompressor : ArchiveEngine, IArchive
		{
				/// <summary>
				/// Counts entries handled since the reader was opened. It is the index given to
				/// NotifyPrompt and NotifyPercent, and it feeds the number prefix in
				/// BuildEntryName. OpenReader and GetThreadUICulture reset it to 0.
				/// </summary>
				private int entryIndex;
				/// <summary>
				/// Holds the array last passed to SetInputBytes so GetError can return it.
				/// </summary>
				private byte[] inputBytes;
				/// <summary>
				/// Holds block size, input file and stream, output folder, reader, header-read flag
				/// and merge flag for the current session.
				/// </summary>
				private HexFormatter.CompressorState state;

				/// <summary>
				/// Stores progress only when it is a WriterHostAlt; any other object, including
				/// null, is ignored. BlockSize starts at 9.
				/// </summary>
				public ArchiveCompressor(object progress, object owner) : base(owner)
				{
						this.entryIndex = 0;
						bool flag;
						this.state.BlockSize = 9;
						this.state.IsOpen = false;
						this.state.MergeExtractedData = false;
						this.state.InputFile = "";
						this.state.OutputFolder = "";
						this.state.InputStream = null;
						this.state.Reader = null;
						this.inputBytes = SessionBase.EmptyBytes;
						flag = !(progress is WriterHostAlt);
						if (!flag)
						{
								this.Progress = (WriterHostAlt)progress;
						}
				}

				/// <summary>
				/// Handles three property names, each as a get or a set. A get returns the value as
				/// a string and a set returns "". Any other name goes to the base class.
				/// </summary>
				protected internal override string ApplyConfigProperty(IConfigReader reader)
				{
						bool flag = reader.IsNamed("writetoprogressevent");
						string result;
						if (flag)
						{
								flag = reader.IsGet();
								if (flag)
								{
										// The progress-event property reads IsMasterThreadEnabled,
										// while a set goes through SetStreaming.
										result = ColumnVisitor.ConcatToString<object, object>("", this.IsMasterThreadEnabled(), 10, 70);
								}
								else
								{
										this.SetStreaming(reader.GetBool());
										result = "";
								}
						}
						else
						{
								flag = reader.IsNamed("BlockSize");
								if (flag)
								{
										flag = reader.IsGet();
										if (flag)
										{
												result = Convert.ToString(this.state.BlockSize);
										}
										else
										{
												// Stored without a range check; the value is only
												// used when Compress builds its ContentBox.
												this.state.BlockSize = reader.GetInt();
												result = "";
										}
								}
								else
								{
										flag = reader.IsNamed("MergeExtractedData");
										if (flag)
										{
												flag = reader.IsGet();
												if (flag)
												{
														result = ColumnVisitor.ConcatToString<object, object>("", this.state.MergeExtractedData, 374, 314);
												}
												else
												{
														this.state.MergeExtractedData = reader.GetBool();
														result = "";
												}
										}
										else
										{
												result = base.ApplyConfigProperty(reader);
										}
								}
						}
						return result;
				}
				/// <summary>
				/// Returns the input file name as last set through SetArchiveName, already
				/// converted to native separators.
				/// </summary>
				public string IsRunningOnMono()
				{
						return this.state.InputFile;
				}

				public void SetArchiveName(string name)
				{
						// Only State 2, a running compression, blocks renaming here.
						bool flag = this.State == 2;
						if (flag)
						{
								this.FailWithCode(125, "Component is busy.");
						}
						this.state.InputFile = this.ToNativeSeparators(name);
				}

				public void SetInputStream(StreamAdapter stream)
				{
						this.state.InputStream = stream;
				}

				/// <summary>
				/// Dropping the reader makes the next extraction open the new path rather than the
				/// old one.
				/// </summary>
				public override void SetArchivePath(string path)
				{
						base.SetArchivePath(path);
						this.ReleaseResources();
				}

				public void SetInput(byte[] data)
				{
						bool flag = base.IsWindowsPlatform();
						if (flag)
						{
								this.FailWithCode(125, "Component is busy.");
						}
						base.AreEventsSynchronized();
						base.SetInput(data);
						// Clears any archive file name so it does not stay as the target after new
						// data is set.
						this.ArchivePath = "";
				}
				/// <summary>
				/// Wraps data in a ByteStream2 that Compress uses as its input stream, and keeps
				/// the array for GetError.
				/// </summary>
				public void SetInputBytes(byte[] data)
				{
						bool flag = base.IsWindowsPlatform();
						if (flag)
						{
								this.FailWithCode(125, "Component is busy.");
						}
						base.AreEventsSynchronized();
						StreamAdapter stream = new ByteStream2(data);
						this.inputBytes = data;
						this.SetInputStream(stream);
				}
				public byte[] GetError()
				{
						// Null falls back to EmptyBytes, so callers never receive null.
						bool flag = this.inputBytes == null;
						byte[] bytes;
						if (flag)
						{
								bytes = SessionBase.EmptyBytes;
						}
						else
						{
								bytes = this.inputBytes;
						}
						return bytes;
				}
				/// <summary>
				/// InputSource2 is the source OpenReader prefers over ArchivePath. Releasing the
				/// reader forces the next extraction to reopen on this stream.
				/// </summary>
				public void SetOutputStream(StreamAdapter stream)
				{
						this.InputSource2 = stream;
						this.ReleaseResources();
				}
				public void SetBaseStream(StreamAdapter stream)
				{
						// Compress writes here instead of opening a file when this is not null.
						this.OutputStream = stream;
				}
				public string IsWindowsPlatform()
				{
						return this.state.OutputFolder;
				}
				/// <summary>
				/// Normalises the folder and appends the native separator unless the folder is
				/// empty or already ends in one. For example, "out" becomes "out" plus the
				/// separator, while "out/" is kept as is.
				/// </summary>
				public void SetThreadCulture(string folder)
				{
						this.state.OutputFolder = this.ToNativeSeparators(folder);
						bool flag = MelmeTro.unauth_rst.StringsEqual(folder, "", 513, 636) || this.EndsWithSeparator(folder);
						if (flag)
						{
							return;
						}
						this.state.OutputFolder = ColumnVisitor.ConcatToString<object, object>(this.state.OutputFolder, ArchiveEngine.NativeSeparator, 886, 826);
				}
				/// <summary>
				/// Compresses with force false: CheckTarget passes ArchivePath through ProcessFile
				/// first, and the output file stream is opened with force false.
				/// </summary>
				public void UpdateDeadline()
				{
						bool flag = base.IsWindowsPlatform();
						if (flag)
						{
								this.FailWithCode(125, "Component is busy.");
						}
						this.IsAborted = false;
						this.Compress(false);
				}
				/// <summary>
				/// Runs the same compression as UpdateDeadline but with force true, so CheckTarget
				/// skips ProcessFile and the output file is opened with force set.
				/// </summary>
				public void Extract()
				{
						bool flag = base.IsWindowsPlatform();
						if (flag)
						{
								this.FailWithCode(125, "Component is busy.");
						}
						this.IsAborted = false;
						this.Compress(true);
				}
				/// <summary>
				/// Extracts every entry: each pass re-validates and extracts one entry. The loop
				/// stops once GetArchivePath has set State 1, which it does when no data remains.
				/// </summary>
				public void AreEventsSynchronized()
				{
						this.ThrowPendingErrors();
						this.OpenReader();
						this.ThrowPendingErrors();
						this.IsAborted = false;
						while (this.GetFileHashAlgorithm())
						{
								this.ValidateAndOpen();
								this.GetArchivePath();
								if (this.State == 1)
								{
										break;
								}
						}
						// Errors from the final close are swallowed so a completed extraction does
						// not fail on cleanup.
						try
						{
								bool flag = (this.state.Reader != null);
								if (flag)
								{
										this.state.Reader.Close();
								}
						}
						catch (Exception)
						{
						}
				}
				/// <summary>
				/// Extracts exactly one entry from the current position of the reader.
				/// </summary>
				public void GetArchivePath()
				{
						bool flag = base.IsWindowsPlatform();
						if (flag)
						{
								this.FailWithCode(125, "Component is busy.");
						}
						this.IsAborted = false;
						this.ValidateAndOpen();
						this.ExtractNext();
						// State goes back to 0 while more entries remain and to 1 when the archive
						// is exhausted, at which point the reader is closed and dropped, so a later
						// call opens the archive again.
						flag = this.GetFileHashAlgorithm();
						if (flag)
						{
								this.State = 0;
						}
						else
						{
								this.State = 1;
								flag = (this.state.Reader != null);
								if (flag)
								{
										this.state.Reader.Close();
										this.state.Reader = null;
								}
						}
				}
				/// <summary>
				/// Restores defaults. SetArchivePath("") also releases the reader, and BlockSize
				/// returns to 9.
				/// </summary>
				public void GetThreadUICulture()
				{
						this.SetArchivePath("");
						this.SetQuiet(false);
						this.SetStreaming(false);
						this.SetThreadCulture("");
						this.SetEncoding("");
						this.IsAborted = false;
						this.state.IsOpen = false;
						this.entryIndex = 0;
						this.state.InputStream = null;
						this.state.InputFile = "";
						this.state.BlockSize = 9;
						this.inputBytes = SessionBase.EmptyBytes;
				}
				/// <summary>
				/// The reader is set to null in finally, so even a Close that throws leaves no
				/// stale reader; the error is rethrown wrapped in OpmlException.
				/// </summary>
				protected internal override void ReleaseResources()
				{
						bool flag = this.state.Reader != null;
						if (flag)
						{
								try
								{
										this.state.Reader.Close();
								}
								catch (Exception ex)
								{
										throw new OpmlException(ex);
								}
								finally
								{
										this.state.Reader = null;
								}
						}
				}
				/// <summary>
				/// Opens the reader if needed, ignoring open failures (OpenReader wraps IO errors
				/// in OpmlException). Reports whether the reader has more data, and false when no
				/// source is set or opening failed.
				/// </summary>
				public bool GetFileHashAlgorithm()
				{
						try
						{
								this.OpenReader();
						}
						catch (OpmlException)
						{
						}
						bool result;
						if (this.state.Reader != null)
						{
								result = this.state.Reader.HasMoreData();
						}
						else
						{
								result = false;
						}
						return result;
				}
				/// <summary>
				/// Requires a source stream or an archive path. On the first call after an open,
				/// and again after each extracted entry, it reads the next header if data remains.
				/// </summary>
				public void ValidateAndOpen()
				{
						bool flag = base.IsWindowsPlatform();
						if (flag)
						{
								this.FailWithCode(125, "Component is busy.");
						}
						flag = (this.InputSource2 != null || !MelmeTro.unauth_rst.StringsEqual(this.ArchivePath, "", 595, 558));
						if (!flag)
						{
								this.FailWithCode(119, "A valid archive filename must be specified.");
						}
						flag = !this.state.IsOpen;
						if (flag)
						{
								try
								{
										this.OpenReader();
										flag = this.GetFileHashAlgorithm();
										if (flag)
										{
												this.state.Reader.ReadHeader();
										}
										// Marks the header as read so repeated calls do not read
										// it again until ExtractNext clears the flag.
										this.state.IsOpen = true;
								}
								catch (OpmlException)
								{
										flag = (this.state.Reader != null);
										if (flag)
										{
												// A reader built over a caller-supplied InputSource2
												// is dropped without being closed; one built over a
												// file is closed. The original exception is then
												// rethrown.
												flag = (this.InputSource2 == null);
												if (flag)
												{
														this.state.Reader.Close();
												}
												this.state.Reader = null;
										}
										throw;
								}
						}
				}
				/// <summary>
				/// Forwards to WriteBuffer with the current archive path and byte count.
				/// </summary>
				public void WriteSafely(byte[] data, int offset, int count)
				{
						WriteBuffer(data, count, ArchivePath, CurrentBytes);
				}
				/// <summary>
				/// Compresses the input into the archive. In finally, State returns to 1 whether
				/// the run finishes, is cancelled by the prompt, or fails.
				/// </summary>
				private void Compress(bool force)
				{
						this.CurrentBytes = 0L;
						StreamAdapter input = this.state.InputStream;
						StreamAdapter output = this.OutputStream;
						ContentBox box = null;
						try
						{
								bool[] array = new bool[1];
								// A handler can set the single flag to cancel before anything is
								// opened.
								this.NotifyPrompt(0, array);
								bool flag = array[0];
								if (flag)
								{
									return;
								}
								this.CheckTarget(force);
								flag = (input == null);
								if (flag)
								{
										// With no input stream set, the input file named in the
										// state is opened.
										input = new FileStreamReader(this.state.InputFile);
								}
								this.TotalSize = input.ReadLength();
								this.State = 2;
								flag = (output == null);
								if (flag)
								{
										// With an empty ArchivePath, output stays null and is
										// passed to ContentBox as is.
										output = (!MelmeTro.unauth_rst.StringsEqual(this.ArchivePath, "", 630, 523)) ? new FileOutputStream(this.ArchivePath, force) : null;
								}
								box = new ContentBox(output, this.state.BlockSize, this.IsStreaming ? this : null);
								byte[] buffer = new byte[ArchiveEngine.BufferSize];
								while (true)
								{
										int num = input.ReadBlock(buffer, 0, ArchiveEngine.BufferSize);
										// Ends on end of input or on abort; an aborted run still
										// finishes the box and closes the streams below.
										if (num <= 0 || this.IsAborted)
										{
											break;
										}
										this.CurrentBytes += (long)num;
										flag = !this.IsStreaming;
										if (flag)
										{
												// Without streaming, progress is reported after
												// every block with the running total, e.g. 3 full
												// blocks give 3 × BufferSize.
												this.WriteBuffer(null, 0, this.ArchivePath, this.CurrentBytes);
										}
										box.Write(buffer, 0, num);
										this.WaitForMilliseconds(0);
								}
								input.Close();
								box.Finish();
								// A caller-supplied OutputStream stays open unless
								// CloseStreamAfterCompress is set; a file stream opened here is
								// always closed.
								flag = (this.OutputStream != null && !this.CloseStreamAfterCompress);
								if (!flag)
								{
										flag = (output != null);
										if (flag)
										{
												output.Close();
										}
								}
								// On abort with DeleteOnAbort, the partial archive file is removed
								// and the abort flag is cleared.
								flag = (this.IsAborted && this.DeleteOnAbort);
								if (flag)
								{
										new FileNode(this.ArchivePath).TryRemove();
										this.IsAborted = false;
								}
								this.NotifyPercent(0);
								this.WaitForMilliseconds(0);
						}
						catch (Exception ex)
						{
								// Cleanup errors are swallowed so FailWrapped receives the
								// original exception.
								try
								{
										bool flag = (input != null);
										if (flag)
										{
												input.Close();
										}
										flag = (output != null);
										if (flag)
										{
												output.Close();
										}
										flag = (box != null);
										if (flag)
										{
												box.Finish();
										}
								}
								catch (Exception)
								{
								}
								this.FailWrapped(ex);
						}
						finally
						{
								this.State = 1;
						}
				}
				/// <summary>
				/// Extracts the next entry. InputFile is set to the built entry name for the
				/// duration, so a NotifyPrompt handler can read or change it. The finally block
				/// restores InputFile, sets State 1 and clears IsOpen, so the next ValidateAndOpen
				/// reads the following header from the same reader.
				/// </summary>
				private void ExtractNext()
				{
						bool flag = this.InputSource2 != null || !MelmeTro.unauth_rst.StringsEqual(this.ArchivePath, "", 819, 846);
						if (!flag)
						{
								this.FailWithCode(119, "A valid archive stream or filename must be specified.");
						}
						string savedInput = this.state.InputFile;
						string entryName = this.BuildEntryName();
						this.state.InputFile = entryName;
						try
						{
								this.CurrentBytes = 0L;
								this.OpenReader();
								this.TotalSize = this.state.Reader.GetLength();
								flag = this.GetFileHashAlgorithm();
								if (flag)
								{
										this.state.Reader.SetCheckHeader(false);
								}
								this.State = 3;
								bool[] array = new bool[1];
								string before = this.state.InputFile;
								this.NotifyPrompt(this.entryIndex, array);
								// If the handler changed InputFile, the entry name is rebuilt from
								// the new value.
								flag = !BufferHelper.EqualsOrdinal(this.state.InputFile, before);
								if (flag)
								{
										entryName = this.BuildEntryName();
								}
								bool skipped = array[0];
								flag = skipped;
								if (flag)
								{
										// A skipped entry is drained byte by byte until the reader
										// returns -1.
										this.SkipRemaining();
								}
								else
								{
										DateTime now = DistinguishedNameWrapper.GetCurrentTime(678, 'ˮ');
										long num = PathUtil.TicksToTime(CommandBase.GetTicks(ref now, 513, 'Ȇ'));
										// Merging applies only to entries after the first and only
										// when MergeExtractedData is set. A false result leaves
										// data unread, which is then drained.
										flag = !this.ExtractEntry(entryName, entryName, this.state.Reader, num, 0, this.entryIndex != 0 && this.state.MergeExtractedData);
										if (flag)
										{
												this.SkipRemaining();
										}
								}
								// No percent notification is sent for skipped or aborted entries.
								flag = (this.IsAborted || skipped);
								if (!flag)
								{
										this.NotifyPercent(this.entryIndex);
										this.WaitForMilliseconds(0);
								}
								// Advances even for skipped entries, so name prefixes count them
								// too.
								this.entryIndex++;
						}
						catch (Exception ex)
						{
								// On failure the reader is closed and dropped so the next call
								// reopens the archive; close errors are ignored.
								try
								{
										flag = (this.state.Reader != null);
										if (flag)
										{
												this.state.Reader.Close();
										}
										this.state.Reader = null;
								}
								catch (Exception)
								{
								}
								this.FailWrapped(ex);
						}
						finally
						{
								this.state.InputFile = savedInput;
								this.State = 1;
								this.state.IsOpen = false;
						}
				}
				/// <summary>
				/// Returns false for an empty path and otherwise checks the last character for
				/// either '/' or '\', whatever the platform.
				/// </summary>
				private bool EndsWithSeparator(string path)
				{
						bool result;
						if (ValueHelper.MeasureStringLength(path, 992, 1013) == 0)
						{
								result = false;
						}
						else
						{
								char c = ColumnVisitor.ReadCharAt(path, ValueHelper.MeasureStringLength(path, 779, 798) - 1, 'ʚ', '˵');
								result = (c == '/' || c == '\\');
						}
						return result;
				}
				/// <summary>
				/// Does nothing when ArchivePath is empty. Otherwise it rejects an archive whose
				/// full path equals the input file's path. With an input stream the source path is
				/// "", so only an empty target path could match.
				/// </summary>
				private void CheckTarget(bool force)
				{
						bool flag = MelmeTro.unauth_rst.StringsEqual(this.ArchivePath, "", 651, 758);
						if (!flag)
						{
								flag = !force;
								if (flag)
								{
										string[] array = new string[]
										{
												this.ArchivePath
										};
										// ProcessFile may replace the name through the one-element
										// array, and the result becomes the new ArchivePath.
										this.ProcessFile(array, 0, false);
										this.ArchivePath = array[0];
								}
								string target = new FileNode(this.ArchivePath).GetPath();
								string source;
								if (this.state.InputStream == null)
								{
										source = new FileNode(this.state.InputFile).GetPath();
								}
								else
								{
										source = "";
								}
								flag = MelmeTro.unauth_rst.StringsEqual(target, source, 846, 819);
								if (flag)
								{
										this.FailWithCode(112, "File cannot be compressed to itself.");
								}
						}
				}
				/// <summary>
				/// Does nothing when no reader is open.
				/// </summary>
				private void SkipRemaining()
				{
						bool flag = this.state.Reader != null;
						if (flag)
						{
								while (true)
								{
										flag = (this.state.Reader.ReadByte() == -1);
										if (flag)
										{
											break;
										}
								}
						}
				}
				/// <summary>
				/// Does nothing if a reader already exists. It prefers InputSource2, closing it
				/// according to CloseStreamAfterExtract, and otherwise opens the archive file with
				/// its size. With neither source, the reader stays null.
				/// </summary>
				private void OpenReader()
				{
						bool flag = this.state.Reader != null;
						if (!flag)
						{
								try
								{
										flag = (this.InputSource2 != null);
										if (flag)
										{
												this.state.Reader = new Bzip2InputStream(this.InputSource2);
												this.state.Reader.SetCloseStream(this.CloseStreamAfterExtract);
										}
										else
										{
												flag = (ValueHelper.MeasureStringLength(this.ArchivePath, 252, 233) > 0);
												if (flag)
												{
														FileNode node = new FileNode(this.ArchivePath);
														this.state.Reader = new Bzip2InputStream(new FileStreamReader(this.ArchivePath), node.Size);
												}
										}
								}
								catch (IOException ex)
								{
									// A partly built reader is closed and the IOException is
									// rethrown wrapped in OpmlException.
									try
									{
											flag = (this.state.Reader != null);
											if (flag)
											{
													this.state.Reader.Close();
											}
									}
									catch (Exception)
									{
									}
									throw new OpmlException(ex);
								}
								// A newly opened archive starts counting entries from 0 and needs
								// its header read again.
								this.entryIndex = 0;
								this.state.IsOpen = false;
						}
				}
				/// <summary>
				/// Builds the extraction target name. Both folder and input file empty gives "".
				/// With no folder, the input file is used as is. Otherwise the folder is followed
				/// by the file name from the input file when it has no directory part, or else from
				/// ArchivePath, with a recognised ".bz2" suffix cut off. For example, folder
				/// "out/", no input file, archive "data.bz2" and entryIndex 2 without merging gives
				/// "out/2_data".
				/// </summary>
				private string BuildEntryName()
				{
						string result;
						if (ValueHelper.MeasureStringLength(this.state.OutputFolder, 377, 364) == 0 && ValueHelper.MeasureStringLength(this.state.InputFile, 670, 651) == 0)
						{
								result = "";
						}
						else
						{
								string name = "";
								bool flag = ValueHelper.MeasureStringLength(this.state.OutputFolder, 382, 363) > 0;
								if (flag)
								{
										this.SetCharset(this.state.OutputFolder);
										name = this.state.OutputFolder;
								}
								string directory = this.GetDirectory(this.state.InputFile);
								flag = (ValueHelper.MeasureStringLength(this.state.OutputFolder, 334, 347) == 0 && ValueHelper.MeasureStringLength(this.state.InputFile, 438, 419) > 0);
								if (flag)
								{
										name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(name, this.state.InputFile, 436, 'ƍ');
								}
								else
								{
										bool useInput = ValueHelper.MeasureStringLength(directory, 372, 353) == 0 && ValueHelper.MeasureStringLength(this.state.InputFile, 805, 816) > 0;
										string fileName = this.GetFileName((!useInput) ? this.ArchivePath : this.state.InputFile);
										flag = AuthenticatedAesStream.CheckSuffix(MelmeTro.includes.infoModal_rst.GetPathPart(fileName, 487, 464), ".bz2", 479, 480);
										if (flag)
										{
												// Drops the last four characters, so "data.bz2"
												// becomes "data".
												fileName = BufferHelper.Substring(fileName, 0, ValueHelper.MeasureStringLength(fileName, 31, 10) - 4);
										}
										// The index prefix separates later entries that would
										// otherwise share a name; it is left out when merging or
										// when the input file's name is used.
										flag = (this.entryIndex > 0 && !useInput && !this.state.MergeExtractedData);
										if (flag)
										{
												name = string.Concat(new object[]
												{
														name,
														"",
														this.entryIndex,
														"_"
												});
										}
										name += fileName;
								}
								flag = (name.Length == 0);
								if (flag)
								{
										// A name that ends up empty falls back to "noname".
										name = "noname";
								}
								result = name;
						}
						return result;
				}
		}
		/// <summary>
		/// Holds one content-type mapping: a key taken from Extension or PartName, its content
		/// type, and whether it is an override.
		/// </summary>
		internal sealed class ContentTypes
		{
				public bool IsOverride;
				public string PartKey;
				public string ContentType;
				public ContentTypes()
				{
				}
				public ContentTypes(XPathNode node)
				{
						// IsOverride is set only when GetNamespace returns "Override".
						bool flag = MelmeTro.unauth_rst.StringsEqual(node.GetNamespace(), "Override", 30, 99);
						if (flag)
						{
								this.IsOverride = true;
						}
						for (int i = 0; i < node.attributes.GetCount(); i++)
						{
								NamedValue attribute = (NamedValue)node.attributes.GetItem(i);
								// Extension and PartName both fill PartKey, so the later attribute
								// wins if both are present.
								flag = MelmeTro.unauth_rst.StringsEqual(attribute.Name, "Extension", 1019, 902) || MelmeTro.unauth_rst.StringsEqual(attribute.Name, "PartName", 335, 306);
								if (flag)
								{
										this.PartKey = attribute.GetValue();
								}
								else
								{
										flag = MelmeTro.unauth_rst.StringsEqual(attribute.Name, "ContentType", 383, 258);
										if (flag)
										{
												this.ContentType = attribute.GetValue();
										}
								}
						}
				}
				public bool GetIsOverride()
				{
						return this.IsOverride;
				}
				public void SetIsOverride(bool value)
				{
						this.IsOverride = value;
				}
				public string GetPartKey()
				{
						return this.PartKey;
				}
				public void SetPartKey(string value)
				{
						this.PartKey = value;
				}
				public string GetContentType()
				{
						return this.ContentType;
				}
				public void SetContentType(string value)
				{
						this.ContentType = value;
				}
				/// <summary>
				/// Returns a new instance with the same three field values; the strings are shared,
				/// not duplicated.
				/// </summary>
				public object Clone()
				{
						ContentTypes copy = new ContentTypes();
						copy.SetIsOverride(this.IsOverride);
						copy.SetPartKey(this.PartKey);
						copy.SetContentType(this.ContentType);
						return copy;
				}
				[StructLayout(LayoutKind.Auto)]
				internal struct PartLists
				{
						internal ArrayList Defaults;
						internal ArrayList Overrides;
						internal ArrayList Parts;
				}
		}
		/// <summary>
		/// Performs raw deflate compression and inflation. The compression level defaults to 4.
		/// </summary>
		internal sealed class DeflateCodec
		{
				public DeflateCodec()
				{
						this.deflaterHolder = new HmacRipemd160.DateContext();
						this.output = null;
						this.input = null;
						this.deflaterHolder.Context = null;
						this.inflater = null;
						this.level = 4;
				}
				public byte[] CompressBytes(byte[] data)
				{
						return this.CompressRange(data, 0, data.Length);
				}
				/// <summary>
				/// Writes the range, flushes, and returns only the bytes produced by this call,
				/// because the MemoryStream is emptied afterwards. For example, two calls return
				/// two chunks whose concatenation is the deflate stream so far.
				/// </summary>
				public byte[] CompressRange(byte[] data, int offset, int count)
				{
					try
					{
						bool flag = this.output == null;
						if (flag)
						{
							this.output = new MemoryStream();
							// The deflater is created on first use with the level current at that
							// moment, so later SetCompressionLevel calls do not affect it.
							this.deflaterHolder.Context = new ZlibOutputStream((StreamAdapter)(Stream)this.output);
							this.deflaterHolder.Context.SetRawMode(true);
							this.deflaterHolder.Context.SetLevel(this.level);
						}
						this.deflaterHolder.Context.WriteRange(data, offset, count);
						this.deflaterHolder.Context.Flush();
						byte[] value = this.output.ToArray();
						this.output.SetLength(0L);
						return value;
					}
					catch (IOException ex)
					{
						throw new OpmlException(ex);
					}
				}
				/// <summary>
				/// Closing the deflater writes its final bytes into output, and the method returns
				/// everything produced since the last CompressRange. CompressRange must have run
				/// first so the deflater exists.
				/// </summary>
				public byte[] FinishCompression()
				{
				try
				{
					this.deflaterHolder.Context.Close();
				}
				catch (IOException ex)
				{
					throw new OpmlException(ex);
				}
						return this.output.ToArray();
				}
				/// <summary>
				/// Feeds the range to the inflater and collects output in 2000-byte chunks until a
				/// read returns 0 or less.
				/// </summary>
				public byte[] DecompressBytes(byte[] data, int offset, int count)
				{
						this.SetInput(data, offset, count);
						byte[] array = new byte[2000];
						ByteBuilder builder = new ByteBuilder();
						int num;
						while ((num = this.ReadDecompressed(array, 0, array.Length)) > 0)
						{
								builder.AppendSegment(array, 0, num);
						}
						return builder.ToArray();
				}
				/// <summary>
				/// The first call copies the range into a new ByteBufferStream and builds the
				/// inflater over it, left open. Later calls append to that same buffer so inflation
				/// continues where it stopped.
				/// </summary>
				public void SetInput(byte[] data, int offset, int count)
				{
					try
					{
						bool flag = this.input == null;
						if (flag)
						{
							this.input = new ByteBufferStream(BufferHelper.CopyRange(data, offset, count));
							this.inflater = new InflaterStream(this.input);
							this.inflater.SetRawMode(true);
							this.inflater.SetLeaveOpen(true);
						}
						else
						{
							this.input.WriteRange(data, offset, count);
						}
					}
					catch (IOException ex)
					{
						throw new OpmlException(ex);
					}
				}
				public int ReadDecompressed(byte[] buffer, int offset, int count)
				{
					try
					{
						return this.inflater.ReadBlock(buffer, offset, count);
					}
					catch (IOException ex)
					{
						throw new OpmlException(ex);
					}
				}
				/// <summary>
				/// Closes whichever of the deflater and inflater have been created; IO errors come
				/// back wrapped in OpmlException.
				/// </summary>
				public void CloseStreams()
				{
					try
					{
						bool flag = this.deflaterHolder.Context != null;
						if (flag)
						{
								this.deflaterHolder.Context.Close();
						}
						flag = (this.inflater != null);
						if (flag)
						{
							this.inflater.Close();
						}
					}
					catch (IOException ex)
					{
						throw new OpmlException(ex);
					}
				}
				public void SetCompressionLevel(int value)
				{
						this.level = value;
				}
				private MemoryStream output;
				private ByteBufferStream input;
				private InflaterStream inflater;
				private int level;
				/// <summary>
				/// Its Context field holds the deflate stream used by CompressRange and
				/// FinishCompression.
				/// </summary>
				private HmacRipemd160.DateContext deflaterHolder;
		}
		internal sealed partial class ByteBufferStream : StreamAdapter
		{
				public ByteBufferStream(byte[] data)
				{
						// Keeps the array reference itself, and reading starts at position 0.
						this.buffer = data;
				}
				public byte[] GetBuffer()
				{
						return this.buffer;
				}
				public override void WriteBytes(byte[] data)
				{
						this.WriteRange(data, 0, data.Length);
				}
				public override void WriteRange(byte[] data, int offset, int count)
				{
						// Grows the buffer to exactly its length + count, so repeated small writes
						// reallocate and copy each time.
						int end = this.buffer.Length;
						bool flag = count <= 0;
						if (!flag)
						{
								byte[] sourceArray = new byte[this.buffer.Length];
								Array.Copy(this.buffer, 0, sourceArray, 0, this.buffer.Length);
								this.buffer = new byte[count + end];
								Array.Copy(sourceArray, 0, this.buffer, 0, sourceArray.Length);
						}
						// Appends after the stored bytes, so bytes not yet read are kept; position
						// is not advanced.
						Array.Copy(data, offset, this.buffer, end, count);
				}
				/// <summary>
				/// Once more than 65536 bytes are consumed, the unread tail is moved into a new
				/// array and position resets to 0. For example, a 70000-byte buffer at position
				/// 65537 becomes a 4463-byte buffer at position 0.
				/// </summary>
				public override int ReadByte()
				{
						bool flag = this.position > 65536;
						if (flag)
						{
								byte[] a = new byte[this.buffer.Length - this.position];
								Array.Copy(this.buffer, this.position, a, 0, this.buffer.Length - this.position);
								this.buffer = a;
								this.position = 0;
						}
						int result;
						if (this.position >= this.buffer.Length)
						{
								result = -1;
						}
						else
						{
								byte[] data = this.buffer;
								int num;
								this.position = (num = this.position) + 1;
								result = data[num] & 255;
						}
						return result;
				}
				public override int Read(byte[] data)
				{
						return this.ReadBlock(data, 0, data.Length);
				}
				/// <summary>
				/// Returns the number of bytes read, which is 0 at end of data, never -1. A null
				/// data array discards up to count bytes.
				/// </summary>
				public override int ReadBlock(byte[] data, int offset, int count)
				{
						int num = 0;
						int result;
						while (num < count && (result = this.ReadByte()) != -1)
						{
								if (data != null)
								{
										data[offset + num] = (byte)result;
								}
								num++;
						}
						result = num;
						return result;
				}
				/// <summary>
				/// Index of the next unread byte in buffer.
				/// </summary>
				internal int position = 0;
				internal byte[] buffer = null;
		}
}
