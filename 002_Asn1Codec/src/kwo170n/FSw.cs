/*
 * Compresses one file, stream or byte array into an archive and extracts archive members one at a
 * time, with compressionMethod choosing between two paths. Method 0 writes through an Fvu writer
 * and reads through an Fvi reader that OpenReader builds lazily from the archive stream e, the
 * archive path or the bytes in jac, tried in that order. Method 1 hands whole streams to LzwCodec
 * instead. Extraction has two steps: w() reads a member header once and sets R, then H() writes
 * the body and clears R. B() repeats this pair while E() reports another entry, and finally blocks
 * reset base.w.
 */
namespace kwo170n {
using System;
using System.IO;
using System.Runtime.InteropServices;

internal sealed partial class FSw
	:FRk, FRE
{
/// <summary>
/// Value of compressionMethod for the Fvu/Fvi path; the constructor and Z() use it as the default.
/// </summary>
internal const int jjn=0;

/// <summary>
/// The other accepted compressionMethod value, which routes compression, extraction and header
/// naming to LzwCodec and the .Z name rules.
/// </summary>
internal const int l=1;

	/// <summary>
	/// Zero-based index of the member being extracted. OpenReader resets it, H() advances it after
	/// each finished member, and GetDefaultOutputName puts it into generated names.
	/// </summary>
	private int entryIndex;
	/// <summary>
	/// Created lazily by OpenReader and shared by all extraction methods. zc and Vp set it back to
	/// null so the next OpenReader rebuilds it.
	/// </summary>
	private Fvi reader;

	/// <summary>
	/// Joined directly in front of outputFileName when extracting; Q adds the trailing separator
	/// this join relies on.
	/// </summary>
	protected internal string extractDirectory;
	private int compressionMethod;
	/// <summary>
	/// Optional source supplied by the caller for compression. When it is null, a() and dL() open
	/// outputFileName instead and also pass that file's N() to writer.T.
	/// </summary>
	private StreamWrapperBase inputStream;

	/// <summary>
	/// When set, w() replaces the header name read from the archive with GetDefaultHeaderName() if
	/// TextByteUtil.ca holds for it.
	/// </summary>
	private bool suggestCompressedName;
	/// <summary>
	/// Name written into the member header when compressing, or read from it when extracting; kept
	/// separate from outputFileName, the file on disk.
	/// </summary>
	private string headerFileName;
	private string outputFileName;
	/// <summary>
	/// details.a holds the member comment, details.h the bytes given to i(), and details.B the
	/// value reader.X() gave for the current member.
	/// </summary>
	private EwE.d details;

	public FSw(object options, object owner)
		:base(owner)
	{
		details = new EwE.d();
		entryIndex = 0;
		R = false;
		reader = null;
		extractDirectory = "";
		compressionMethod = jjn;
		inputStream = null;
		jac = null;
		details.h = ComponentCore.gfr;
		suggestCompressedName = false;
		details.a = "";
		headerFileName = "";
		outputFileName = "";
		details.B = 0L;
		// Only an FvS options object is kept, as archiveEvents, which is later passed to LzwCodec.
		if (options is FvS)
		{
			archiveEvents = (FvS)options;
		}
	}

	/// <summary>
	/// The Fvu writer calls this when G is set, because a() passes this object as its FRE callback.
	/// It reports the running total base.l for the archive path.
	/// </summary>
	public void YI(byte[] buffer, int offset, int count)
	{
		H(buffer, count, archiveFilePath, base.l);
	}

	public string f()
	{
		return headerFileName;
	}

	public void P(string value)
	{
		// Rejects the call with error 125 while T() reports busy; the value is passed through Fv
		// before it is stored.
		if (this.T())
		{
			X(125, "Component is busy.");
		}
		headerFileName = this.Fv(value);
	}

	public string r()
	{
		return outputFileName;
	}

	public void u(string value)
	{
		// Only busy state 2 (compressing) blocks this setter, whereas P checks T().
		if (base.w == 2)
		{
			X(125, "Component is busy.");
		}
		outputFileName = FJ(value);
	}

	public long X()
	{
		// Once a header has been read (R set), returns reader.S(). Otherwise it returns Y of
		// outputFileName when file.i() holds, else -1.
		if (R)
		{
			return reader.S();
		}
		var file = new RMM(r());
		if (file.i())
		{
			return file.Y;
		}
		return -1L;
	}

	public int L()
	{
		return compressionMethod;
	}

	public void L(int method)
	{
		// Any other value is ignored and the current method stays unchanged.
		if (method == 0 || method == 1)
		{
			compressionMethod = method;
		}
	}

	/*
	Sets in-memory data to compress.
	*/
	public void i(byte[] data)
	{
		if (this.T())
		{
			X(125, "Component is busy.");
		}
		// Resets state through J(), then wraps data as the compression source and keeps it in
		// details.h so m() can return it.
		J();
		var stream = new RiB(data);
		details.h = data;
		f(stream);
	}

	public byte[] m()
	{
		if (details.h == null)
		{
			return ComponentCore.gfr;
		}
		return details.h;
	}

	/// <summary>
	/// Does nothing once a reader exists, so callers may call it repeatedly. If no source is
	/// available, the reader stays null. An IOException closes any partly built reader and is
	/// rethrown as CodedException.
	/// </summary>
	private void OpenReader()
	{
		if (reader != null)
		{
			return;
		}
		try
		{
			if (e != null)
			{
				reader = new Fvi(e);
				reader.P(I);
			}
			else if (aR.h<string>(archiveFilePath, '\u00cc', '\u00a9') > 0)
			{
				reader = new Fvi(new RiX(archiveFilePath));
			}
			else if (jac != null && jac.Length > 0)
			{
				reader = new Fvi(new RiB(jac));
			}
		}
		catch (IOException ex)
		{
			try
			{
				if (reader != null)
				{
					reader.bF();
				}
			}
			catch (IOException)
			{
			}
			throw new CodedException(ex);
		}
		entryIndex = 0;
		R = false;
	}

	/// <summary>
	/// Open failures are swallowed here and give false, as does a reader whose T is set.
	/// </summary>
	public bool E()
	{
		try
		{
			OpenReader();
		}
		catch (CodedException)
		{
		}
		return reader != null && !reader.T ? reader.L() : false;
	}

	/// <summary>
	/// Handles four named settings and passes all others to the base. When setting.a() holds, the
	/// value is returned as text; otherwise it is stored and "" is returned. A write to
	/// FileDecompressedSize falls through to base.dx.
	/// </summary>
	protected internal override string dx(RTZ setting)
	{
		if (setting.y("writetoprogressevent"))
		{
			if (setting.a())
			{
				return (string)(object)ConcatProxy.K<object, object>("", (object)this.O(), '?', '@');
			}
			m(setting.B());
		}
		else if (setting.y("FileComment"))
		{
			if (setting.a())
			{
				return details.a;
			}
			// A value that is not a string stores null because of the as cast.
			details.a = (object)setting.m() as string;
		}
		else
		{
			if (setting.y("FileDecompressedSize") && setting.a())
			{
				return (string)(object)ConcatProxy.K<object, object>((object)X(), "", '\u038A', '\u03F5');
			}
			if (setting.y("SuggestCompressedName"))
			{
				if (setting.a())
				{
					return (string)(object)ConcatProxy.K<object, object>("", (object)suggestCompressedName, '\u01C8', '\u01B7');
				}
				suggestCompressedName = setting.B();
			}
			else
			{
				return base.dx(setting);
			}
		}
		return "";
	}

	/*
	Close open file handle.
	*/
	public
		override
		void zc(string value)
	{
		// Besides the base behavior, drops the in-memory archive bytes and closes the reader. The
		// finally block nulls reader even when closing throws.
		base.zc(value);
		jac = null;
		if (reader != null)
		{
			try
			{
				reader.bF();
			}
			catch (IOException ex)
			{
				throw new CodedException(ex);
			}
			finally
			{
				reader = null;
			}
		}
	}

	/*
	Uncompress an in-memory byte array.
	*/
	public void r(byte[] data)
	{
		if (this.T())
		{
			X(125, "Component is busy.");
		}
		J();
		// archiveFilePath is cleared so the stored bytes become the archive source for OpenReader,
		// w() and DecompressUnix.
		jac = data;
		archiveFilePath = "";
	}

	/*
	Archive property methods.
	*/
	public void Q(string path)
	{
		extractDirectory = FJ(path);
		// No separator is appended when path matches "" through StringEqualsProxy.Q, or when y()
		// finds it already ends in a separator.
		if (!(StringEqualsProxy.Q<string, string>(path, "", 335, 373) || y(path)))
		{
			extractDirectory = extractDirectory + FRk.localSeparator;
		}
	}

	public string g()
	{
		return extractDirectory;
	}

	protected internal bool y(string path)
	{
		// Returns false before indexing, so that an empty-looking path cannot cause a negative
		// index.
		if (aR.h<string>(path, '\u009d', '\u00f8') == 0)
		{
			return false;
		}
		char last = RBg.m<string>(path, aR.h<string>(path, '\u02f1', '\u0294') - 1, '\u0166', '\u016A');
		// Only a final '/' or '\\' counts; other characters give false.
		return last == '/' || last == '\\';
	}

	/*
	Archive methods.
	*/
	public long C()
	{
		return RMX.C(details.B);
	}

	public void f(StreamWrapperBase stream)
	{
		inputStream = stream;
	}

	public void H(StreamWrapperBase stream)
	{
		e = stream;
	}

	public void E(StreamWrapperBase stream)
	{
		archiveOutputStream = stream;
	}

	/*
	Compress the file.
	*/
	public void a()
	{
		// Method 1 goes straight to CompressUnix without the busy check, the skip event or
		// progress reports.
		if (compressionMethod == 1)
		{
			CompressUnix();
			return;
		}
		if (this.T())
		{
			X(125, "Component is busy.");
		}
		StreamWrapperBase archive = archiveOutputStream;
		Fvu writer = null;
		StreamWrapperBase source = inputStream;
		try
		{
			try
			{
				// When Vo() fails, the method returns quietly before anything is opened.
				if (!Vo())
				{
					return;
				}
				if (!StringEqualsProxy.Q<string, string>(archiveFilePath, "", 846, 884))
				{
					string archivePath = new RMM(archiveFilePath).H();
					string sourcePath = source != null ? "" : new RMM(outputFileName).H();
					// Refuses to compress when the archive and the source resolve to the same H()
					// path. With a caller-supplied stream, the source path is "".
					if (StringEqualsProxy.Q<string, string>(archivePath, sourcePath, 188, 134))
					{
						X(112, "File cannot be compressed to itself.");
					}
				}
				bool[] skip = new bool[1];
				// v fills skip[0], letting a handler cancel before any stream is opened.
				v(0, skip);
				if (skip[0])
				{
					return;
				}
				// x is the expected total used for progress: the size of the source file, or bh()
				// of the supplied stream, or 0 when bh() throws.
				if (source == null)
				{
					x = new RMM(outputFileName).Y;
				}
				else
				{
					try
					{
						x = source.bh();
					}
					catch (Exception)
					{
						x = 0L;
					}
				}
				base.w = 2;
				if (archive == null)
				{
					archive = !StringEqualsProxy.Q<string, string>(archiveFilePath, "", 667, 673) ? new RiM(archiveFilePath) : null;
				}
				// With G set, the writer reports progress through YI, so the loop below skips its
				// own H() call.
				writer = new Fvu(archive, this.d, G ? (FRE)this : null);
				if (source == null)
				{
					source = new RiX(outputFileName);
				}
				if (StringEqualsProxy.Q<string, string>(headerFileName, "", 224, 218))
				{
					headerFileName = GetDefaultHeaderName();
				}
				writer.B(details.a);
				writer.L(headerFileName);
				if (inputStream == null)
				{
					writer.T(new RMM(outputFileName).N());
				}
				writer.Q(jaa);
				byte[] buffer = new byte[FRk.izu];
				int count;
				// Copies blocks of FRk.izu bytes until a read returns 0 or F is set. For example,
				// if izu were 4096, a 10000-byte source would be read as 4096, 4096 and 1808, and
				// base.l would end at 10000.
				while ((count = source.cY(buffer, 0, FRk.izu)) > 0 && !F)
				{
					base.l = base.l + count;
					if (!G)
					{
						H(null, 0, archiveFilePath, base.l);
					}
					writer.ck(buffer, 0, count);
					dI(0);
				}
				source.bF();
				writer.bF();
				// A caller-supplied archive stream stays open unless izr is set; an archive opened
				// here is always closed.
				if (!(archiveOutputStream != null && !izr))
				{
					archive.bF();
				}
				// When the loop ended with F set and izq is set, RMM.X is applied to the archive
				// path and F is cleared.
				if (F && izq)
				{
					new RMM(archiveFilePath).X();
					F = false;
				}
				base.w = 1;
				this.Z(0);
				dI(0);
			}
			catch (Exception ex)
			{
				// Closes every stream on a best-effort basis and swallows close errors, so the
				// first exception is the one that reaches X(ex).
				try
				{
					if (source != null)
					{
						source.bF();
					}
					if (writer != null)
					{
						writer.bF();
					}
					if (archive != null)
					{
						archive.bF();
					}
					if (reader != null)
					{
						reader.bF();
					}
				}
				catch (Exception)
				{
				}
				X(ex);
			}
		}
		finally
		{
			// Busy state returns to 1 even after an error.
			base.w = 1;
		}
	}

	/// <summary>
	/// Method 1 compression done in a single LzwCodec.T call. Open failures become CodedException
	/// 111 or 112, and an archive opened here is closed before the missing-source error is thrown.
	/// The finally block closes both streams, including a caller-supplied one.
	/// </summary>
	private void CompressUnix()
	{
		StreamWrapperBase archive = archiveOutputStream;
		if (archive == null)
		{
			try
			{
				archive = new RiM(archiveFilePath);
			}
			catch (IOException)
			{
				throw new CodedException(112, "Unable to write to specified archive file.");
			}
		}
		StreamWrapperBase source = inputStream;
		if (source == null)
		{
			try
			{
				source = new RiX(outputFileName);
			}
			catch (IOException)
			{
				if (archive != archiveOutputStream)
				{
					try
					{
						archive.bF();
					}
					catch (IOException)
					{
					}
				}
				throw new CodedException(111, RvB.J<string, string, string>("File ", outputFileName, " not found.", '\u001A', 44));
			}
		}
		try
		{
			try
			{
				try
				{
					x = source.bh();
				}
				catch (Exception)
				{
					x = 0L;
				}
				LzwCodec.T(source, archive, archiveEvents, x);
			}
			catch (IOException ex)
			{
				// IO errors raised during coding are reported with code 150.
				throw new CodedException(150, EYR.T<Exception>(ex, 722, '\u02B2'));
			}
		}
		finally
		{
			try
			{
				if (archive != null)
				{
					archive.bF();
				}
				if (source != null)
				{
					source.bF();
				}
			}
			catch (IOException)
			{
			}
		}
	}

	/*
	Decompress Archive
	*/
	public void B()
	{
		((ComponentCore)this).B();
		// Method 1 extracts once through DecompressUnix instead of looping over members.
		if (compressionMethod == 1)
		{
			DecompressUnix();
			return;
		}
		OpenReader();
		((ComponentCore)this).B();
		try
		{
			// Each pass reads one header with w() and extracts its body with H(). H() clears R, so
			// the next w() reads a fresh header.
			while (this.E())
			{
				w();
				H();
			}
		}
		catch (CodedException ex)
		{
			// Error 102 after at least one finished member becomes warning 154 through K, so
			// trailing bytes do not fail the whole run. The same error on the first member is
			// rethrown.
			if (entryIndex > 0 && ex.T() == 102)
			{
				K("Trailing garbage data detected.", 154, entryIndex, "");
			}
			else
			{
				throw;
			}
		}
		try
		{
			if (reader != null)
			{
				reader.bF();
			}
		}
		catch (IOException)
		{
		}
	}

	public void H()
	{
		// F is cleared first so a stop left over from the previous member does not end this one.
		F = false;
		if (this.T())
		{
			X(125, "Component is busy.");
		}
		// Requires an archive source: a stream, a path that does not match "", or non-empty bytes.
		if (!(e != null || !StringEqualsProxy.Q<string, string>(archiveFilePath, "", 868, 862) || jac != null && jac.Length > 0))
		{
			X(119, "A valid archive stream or filename must be specified.");
		}
		if (compressionMethod == 1)
		{
			DecompressUnix();
			return;
		}
		try
		{
			try
			{
				base.l = 0L;
				x = new RMM(archiveFilePath).Y;
				OpenReader();
				// w() does nothing if the header was already read, so callers may call it before
				// H() to inspect or change the names.
				w();
				base.w = 3;
				bool[] skip = new bool[1];
				v(entryIndex, skip);
				// A skipped member is still read and discarded, so the reader ends up at the next
				// member.
				if (skip[0])
				{
					SkipEntry((StreamWrapperBase)reader, 0);
				}
				else
				{
					if (!StringEqualsProxy.Q<string, string>(extractDirectory, "", 769, 827))
					{
						new RMM(extractDirectory).Wi();
					}
					string target = aR.h<string>(extractDirectory, '\u008f', '\u00ea') > 0
						? (string)(object)TwoPartConcatProxy.B<string, string>(extractDirectory, outputFileName, '\u01D9', 457)
						: outputFileName;
					// When K returns false, the body is also drained by SkipEntry.
					if (!K(target, headerFileName, (StreamWrapperBase)reader, reader.X(), 0, false))
					{
						SkipEntry((StreamWrapperBase)reader, 0);
					}
				}
				// Only a member finished without F set completes the reader (zt, g), reports Z
				// with the current index and then advances entryIndex.
				if (!F)
				{
					reader.zt();
					reader.g();
					this.Z(entryIndex++);
					dI(0);
				}
				base.w = 1;
				R = false;
			}
			catch (Exception ex)
			{
				try
				{
					if (reader != null)
					{
						reader.bF();
					}
				}
				catch (Exception)
				{
				}
				X(ex);
			}
		}
		finally
		{
			// Extraction leaves busy state 0, while compression leaves 1.
			base.w = 0;
		}
	}

	/// <summary>
	/// Reads and discards data until the end or until F is set, reporting the reader position zI as
	/// progress. The cast requires the stream to be the Fvi reader.
	/// </summary>
	private void SkipEntry(StreamWrapperBase stream, int unused)
	{
		byte[] buffer = new byte[FRk.izu];
		while (stream.cY(buffer, 0, buffer.Length) > 0 && !F)
		{
			base.l = ((Fvi)(object)stream).zI();
			dI(0);
		}
	}

	public void w()
	{
		if (this.T())
		{
			X(125, "Component is busy.");
		}
		if (!(e != null || !StringEqualsProxy.Q<string, string>(archiveFilePath, "", 706, 760) || jac != null && jac.Length > 0))
		{
			X(119, "A valid archive filename must be specified.");
		}
		try
		{
			// R guards the header read so it happens once per member.
			if (!R)
			{
				// Method 1 reads nothing; names come from the archive path. When FRC.F matches the
				// name against ".Z", it is cut with TextByteUtil.Sk at Ekp.x; otherwise
				// ".uncompressed" is appended. Bytes-only input uses "temp.uncompressed", and with
				// neither path nor bytes the method returns without setting R.
				if (compressionMethod == 1)
				{
					string name;
					if (StringEqualsProxy.Q<string, string>(archiveFilePath, "", 735, 741))
					{
						if (!(jac != null && jac.Length > 0))
						{
							return;
						}
						name = "temp.uncompressed";
					}
					else
					{
						name = (string)(object)this.FX(archiveFilePath);
						if (FRC.F<string, string>(name, ".Z", 176, 138))
						{
							name = (string)(object)TextByteUtil.Sk(name, 0, Ekp.x<string, string>(name, ".Z", 56, 3));
						}
						else
						{
							name = (string)(object)TwoPartConcatProxy.B<string, string>(name, ".uncompressed", '\u00ef', 255);
						}
					}
					headerFileName = name;
					outputFileName = name;
					R = true;
					return;
				}
				OpenReader();
				// R is set even when E() finds no entry, so w() will not retry until H() or
				// OpenReader clears it.
				if (this.E())
				{
					reader.f(this.d);
					reader.E();
					details.a = (object)reader.f() as string;
					headerFileName = reader.r();
					if (TextByteUtil.ca(headerFileName) && suggestCompressedName)
					{
						headerFileName = GetDefaultHeaderName();
					}
					// The output name is derived after the header name because
					// GetDefaultOutputName prefers a headerFileName that does not match "".
					outputFileName = GetDefaultOutputName();
					details.B = reader.X();
				}
				R = true;
			}
		}
		catch (IOException ex)
		{
			try
			{
				if (reader != null)
				{
					reader.bF();
				}
			}
			catch (IOException)
			{
			}
			// The reader is dropped so the next OpenReader reopens the archive.
			reader = null;
			throw new CodedException(ex);
		}
	}

	public void Z()
	{
		// zc("") runs first to close the reader and drop jac; the remaining lines restore the
		// constructor defaults.
		zc("");
		T(false);
		m(false);
		Q("");
		base.u("");
		F = false;
		compressionMethod = jjn;
		inputStream = null;
		jac = null;
		details.h = ComponentCore.gfr;
		details.a = "";
		outputFileName = "";
		headerFileName = "";
		details.B = 0L;
	}

	/*
	Functions used to compress / decompress.
	*/
	private string GetDefaultHeaderName()
	{
		// Prefers outputFileName. Otherwise, when aR.h exceeds 4 and FRC.F matches the
		// Http2ConnectionState.T part against ".gz", the last three characters are cut (e.g.
		// "data.gz" gives "data"). In all other cases the result is the path plus ".zipped", and
		// it then goes through FX.
		string name = (string)(object)TwoPartConcatProxy.B<string, string>(archiveFilePath, ".zipped", 'j', 122);
		if (!StringEqualsProxy.Q<string, string>(outputFileName, "", 1002, 976))
		{
			name = outputFileName;
		}
		else if (aR.h<string>(archiveFilePath, '\u00e1', '\u0084') > 4)
		{
			string extension = (string)(object)Http2ConnectionState.T<string>(archiveFilePath, 389, '\u01A2');
			if (FRC.F<string, string>(extension, ".gz", 398, 436))
			{
				name = (string)(object)TextByteUtil.Sk(archiveFilePath, 0, archiveFilePath.Length - 3);
			}
		}
		return (string)(object)this.FX(name);
	}

	private string GetDefaultOutputName()
	{
		// Defaults to the path, a dot, entryIndex and ".unzipped" joined by
		// SystemCertificateStore.B. A headerFileName that does not match "" wins; otherwise a
		// ".gz" path loses three characters and gains ".N" for members after the first, e.g.
		// "a.gz" member 2 gives "a.2".
		string name = (string)(object)SystemCertificateStore.B(new object[] { archiveFilePath, ".", entryIndex, ".unzipped" }, '\u01C8', 492);
		if (!StringEqualsProxy.Q<string, string>(headerFileName, "", 1020, 966))
		{
			name = headerFileName;
		}
		else if (aR.h<string>(archiveFilePath, '\u032D', '\u0348') > 4)
		{
			string extension = (string)(object)Http2ConnectionState.T<string>(archiveFilePath, 69, 'b');
			if (FRC.F<string, string>(extension, ".gz", 244, 206))
			{
				name = (string)(object)TextByteUtil.Sk(archiveFilePath, 0, aR.h<string>(archiveFilePath, '\u01E9', '\u018C') - 3) + (entryIndex > 0 ? string.Concat((object)".", (object)entryIndex) : "");
			}
		}
		return (string)(object)this.FX(name);
	}

	private void DecompressUnix()
	{
		if (this.T())
		{
			X(125, "Component is busy.");
		}
		if (!(!StringEqualsProxy.Q<string, string>(archiveFilePath, "", 633, 579) || jac != null && jac.Length > 0))
		{
			X(119, "A valid archive filename must be specified.");
		}
		// Reads the names through w() unless busy state is 1.
		if (base.w != 1)
		{
			w();
		}
		StreamWrapperBase source = null;
		StreamWrapperBase target = null;
		bool closeSource = true;
		try
		{
			if (e != null)
			{
				source = e;
				closeSource = I;
			}
			else if (!StringEqualsProxy.Q<string, string>(archiveFilePath, "", 537, 547))
			{
				source = new RiX(archiveFilePath);
			}
			else
			{
				source = new RiB(jac);
			}
			target = new RiM((string)(object)TwoPartConcatProxy.B<string, string>(extractDirectory, outputFileName, '\u01DC', 460));
		}
		catch (IOException)
		{
			// An IOException while opening either side is reported as error 119 for the archive
			// file.
			throw new CodedException(119, RvB.J<string, string, string>("Archive file ", archiveFilePath, " was not found.", '\u000E', 56));
		}
		try
		{
			try
			{
				try
				{
					x = source.bh();
				}
				catch (Exception)
				{
					x = 0L;
				}
				LzwCodec.B(source, target, archiveEvents, x);
			}
			catch (IOException ex)
			{
				throw new CodedException(ex);
			}
		}
		finally
		{
			try
			{
				if (closeSource && source != null)
				{
					source.bF();
				}
				if (target != null)
				{
					target.bF();
				}
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>
	/// Appends one more member to an existing archive file with the same flow as a(). It opens RiM
	/// with true as its second argument, never uses archiveOutputStream, and refuses method 1 and
	/// in-memory archives. The skip event runs before the busy state is set.
	/// </summary>
	public void dL()
	{
		if (compressionMethod == 1)
		{
			throw new CodedException(ComponentCore.r, "Append is not supported by the UnixCompress compression method.");
		}
		if (!(jac == null || jac.Length == 0))
		{
			X(121, "Append not supported for in-memory archives.");
		}
		if (aR.h<string>(archiveFilePath, '\u011e', '\u017b') == 0)
		{
			X(119, "A valid archive filename must be specified.");
		}
		if (this.T())
		{
			X(125, "Component is busy.");
		}
		bool[] skip = new bool[1];
		v(0, skip);
		if (skip[0])
		{
			return;
		}
		StreamWrapperBase archive = null;
		Fvu writer = null;
		StreamWrapperBase source = inputStream;
		try
		{
			try
			{
				base.l = 0L;
				if (!StringEqualsProxy.Q<string, string>(archiveFilePath, "", 883, 841))
				{
					string archivePath = new RMM(archiveFilePath).H();
					string sourcePath = source != null ? "" : new RMM(outputFileName).H();
					if (StringEqualsProxy.Q<string, string>(archivePath, sourcePath, 136, 178))
					{
						X(112, "File cannot be compressed to itself.");
					}
				}
				if (source == null)
				{
					x = new RMM(outputFileName).Y;
				}
				else
				{
					try
					{
						x = source.bh();
					}
					catch (Exception)
					{
						x = 0L;
					}
				}
				base.w = 2;
				archive = !StringEqualsProxy.Q<string, string>(archiveFilePath, "", 190, 132) ? new RiM(archiveFilePath, true) : null;
				writer = new Fvu(archive, this.d, G ? (FRE)this : null);
				if (source == null)
				{
					source = new RiX(outputFileName);
				}
				if (StringEqualsProxy.Q<string, string>(headerFileName, "", 169, 147))
				{
					headerFileName = GetDefaultHeaderName();
				}
				writer.B(details.a);
				writer.L(headerFileName);
				if (inputStream == null)
				{
					writer.T(new RMM(outputFileName).N());
				}
				writer.Q(jaa);
				byte[] buffer = new byte[FRk.izu];
				int count;
				while ((count = source.cY(buffer, 0, FRk.izu)) > 0 && !F)
				{
					base.l = base.l + count;
					if (!G)
					{
						H(null, 0, archiveFilePath, base.l);
					}
					writer.ck(buffer, 0, count);
					dI(0);
				}
				source.bF();
				writer.bF();
				archive.bF();
				if (F && izq)
				{
					new RMM(archiveFilePath).X();
					F = false;
				}
				base.w = 1;
				this.Z(0);
			}
			catch (Exception ex)
			{
				try
				{
					if (source != null)
					{
						source.bF();
					}
					if (writer != null)
					{
						writer.bF();
					}
					if (archive != null)
					{
						archive.bF();
					}
					if (reader != null)
					{
						reader.bF();
					}
				}
				catch (Exception)
				{
				}
				X(ex);
			}
		}
		finally
		{
			base.w = 1;
		}
	}

	/// <summary>
	/// Closes and forgets the reader; as in zc, reader is nulled even when closing throws.
	/// </summary>
	protected internal override void Vp()
	{
		if (reader != null)
		{
			try
			{
				reader.bF();
			}
			catch (Exception ex)
			{
				throw new CodedException(ex);
			}
			finally
			{
				reader = null;
			}
		}
	}

	/// <summary>
	/// State machine driven by shared tables, whose entries choose each next state. States 0 and 9
	/// set result to the cosine of ab, state 5 sets a fixed value, and state 11 increments counter
	/// before state 7 returns result.
	/// </summary>
	internal static double q(double ab, short ac, char ae)
	{
		double result = 0;
		int counter = 0;
		char[] startTable = FYH.A;
		char[] fallbackTable = nnu.DF;
		int[] branchTable = SaslPlainMechanism.S;
		char[] stepTable = Rgd.DG;
		int state = 10;
		while (true)
		{
			switch (state)
			{
				case 0:
				case 9:
					result = Math.Cos(ab);
					state = 11;
					break;
				case 1:
				case 4:
				case 8:
					state = stepTable[71] - 64606;
					break;
				case 3:
					state = ((ae ^ ac) - 110 ^ counter) == 0
						? branchTable[169] - 52286
						: fallbackTable[37] - 48229;
					break;
				case 5:
					result = 0.2404435991535185;
					state = 11;
					break;
				case 6:
					state = 3;
					break;
				case 7:
					return result;
				case 11:
					counter++;
					state = 7;
					break;
				default:
					counter = 0;
					state = startTable[98] - 25674;
					break;
			}
		}
	}

	/// <summary>
	/// Holds a single nkC field, with the runtime choosing its layout.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	internal
		struct alh
	{
		internal nkC b;
	}
}

}
