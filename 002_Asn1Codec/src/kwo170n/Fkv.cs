/*
 * Reads markup text from one of several sources and writes the text of each parsed event to an
 * output. The sources are a stream, a provider object returned by y(), an input file, a URI, or
 * stored text. Z picks the source, and the text goes in chunks through B, which strips a leading
 * byte-order mark, counts characters and hands them to K. The final chunk triggers Fs, which
 * closes the output file and notifies listeners. Each event handler calls ls with a type code and
 * the text from J(), which reaches tr through lh and pY. tr writes that text to an output stream,
 * the provider, an output file or outputText.
 */
using System;
using System.IO;
using MelmeTro.AppOps;
namespace kwo170n
{
	internal class Fkv : FkS
	{
		private GrowableByteBuffer inputFile;
		private GrowableByteBuffer inputUri;
		private GrowableByteBuffer outputFile;
		private GrowableByteBuffer outputText;
		private bool keepOutputText;
		private bool overwrite;
		private long charCount;
		protected internal StreamWrapperBase G;
		protected internal StreamWrapperBase h;
		internal ObjectVector elements;
		internal ObjectVector filters;
		internal GrowableByteBuffer matchedFilter;
		/// <summary>
		/// Holds the input text (o), the lazily opened output-file stream (D), the lazily opened
		/// input-copy stream (e), the value passed to iui (W), and the enabled-output (r) and
		/// copy-input (h) flags.
		/// </summary>
		private Rvw.d state;
		public Fkv(object ab, object ac) : base(ab, ac)
		{
			this.state = new Rvw.d();
			this.inputFile = new GrowableByteBuffer();
			this.inputUri = new GrowableByteBuffer();
			this.outputFile = new GrowableByteBuffer();
			this.state.o = new GrowableByteBuffer();
			this.outputText = new GrowableByteBuffer();
			this.G = null;
			this.h = null;
			this.state.D = null;
			this.state.e = null;
			try
			{
				this.Fx();
			}
			catch (CodedException)
			{
			}
		}
		public void P(StreamWrapperBase ab)
		{
			this.G = ab;
		}
		public void u(StreamWrapperBase ab)
		{
			this.h = ab;
		}
		/// <summary>
		/// Decodes the stream with the encoding that FSn derives from bl(), 4096 characters at a
		/// time. Each chunk is copied through SaveInput and then parsed. A final empty call with
		/// the last flag set closes the copy and ends parsing.
		/// </summary>
		private void ReadStream(StreamWrapperBase ab)
		{
			int num = 0;
			try
			{
				TextReader textReader = new StreamReader((Stream)ab, FSn.t<string>(this.bl(), 835, 861));
				char[] array = new char[4096];
				while ((num = textReader.ReadBlock(array, 0, array.Length)) > 0)
				{
					this.SaveInput(new string(array, 0, num), false);
					this.B(array, num, false);
				}
				this.SaveInput("", true);
				this.B(array, 0, true);
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, 305, CodedException.P(ex));
			}
		}
		public string L()
		{
			return (string)this.inputUri.i();
		}
		public string f()
		{
			return (string)this.outputFile.i();
		}
		public string K()
		{
			return this.state.o.i() as string;
		}
		public string B()
		{
			return this.outputText.i() as string;
		}
		public string u()
		{
			return (string)this.inputFile.i();
		}
		public int a()
		{
			return this.state.W;
		}
		public bool E()
		{
			return this.state.r;
		}
		public bool O()
		{
			return this.keepOutputText;
		}
		public bool m()
		{
			return this.state.h;
		}
		public bool D()
		{
			return this.overwrite;
		}
		public long w()
		{
			return this.charCount;
		}
		public void i(string ab)
		{
			this.inputUri.m(ab);
		}
		public void r(string ab)
		{
			this.outputFile.m(ab);
		}
		public void Q(string ab)
		{
			this.state.o.m(ab);
		}
		public void y(string ab)
		{
			this.outputText.m(ab);
		}
		public void f(string ab)
		{
			this.inputFile.m(ab);
		}
		public void H(int ab)
		{
			this.state.W = ab;
		}
		public void E(bool ab)
		{
			this.state.r = ab;
		}
		public void a(bool ab)
		{
			this.keepOutputText = ab;
		}
		public void w(bool ab)
		{
			this.state.h = ab;
		}
		public void tP(bool ab)
		{
			this.overwrite = ab;
		}
		public void tu(Fkp ab)
		{
			this.iui = ab;
		}
		/// <summary>
		/// Pushes caller-supplied text through the same copy-then-parse path as the stream readers.
		/// Its length comes from yx, and ac marks the last chunk.
		/// </summary>
		public void K(string ab, bool ac)
		{
			this.SaveInput(ab, ac);
			this.WriteText(ab, this.yx(ab), ac);
		}
		/// <summary>
		/// The sources are tried in a fixed order: G (used only when bh reports more than zero, and
		/// an IOException counts as nothing available), then the provider, inputFile, inputUri, and
		/// finally the stored text in state.o. The first usable source is the only one read.
		/// </summary>
		public void Z()
		{
			if (this.G != null)
			{
				int num = -1;
				try
				{
					num = this.G.bh();
				}
				catch (IOException)
				{
				}
				if (num > 0)
				{
					this.ReadStream(this.G);
					return;
				}
			}
			object obj = this.y();
			if (obj != null && ((Fkw)obj).VA() && !((Fkw)obj).Vx())
			{
				this.ReadFromProvider();
			}
			else
			{
				if (this.inputFile.O() > 0)
				{
					this.ParseFile((string)this.inputFile.i());
				}
				else
				{
					if (this.inputUri.O() > 0)
					{
						this.ParseFile((string)this.inputUri.i());
					}
					else
					{
						if (this.state.o.O() > 0)
						{
							this.WriteText((string)this.state.o.i(), this.state.o.O(), true);
						}
					}
				}
			}
		}
		/// <summary>
		/// Copies only the input settings from another instance: stream G, file, URI and stored
		/// text. Output settings stay as they are.
		/// </summary>
		public void tL(Fkv ab)
		{
			this.P(ab.G);
			this.f(ab.u());
			this.i(ab.L());
			this.Q(ab.K());
		}
		/// <summary>
		/// The defaults are output enabled, W set to -1, no kept output text, a zero character
		/// count and no listener.
		/// </summary>
		public override void Fx()
		{
			base.Fx();
			this.X(true);
			this.D(true);
			this.state.W = -1;
			this.state.r = true;
			this.keepOutputText = false;
			this.charCount = 0L;
			this.iui = null;
			this.iuh = null;
		}
		private void WriteText(string ab, int ac, bool ae)
		{
			this.B(WebEnd.j<string>(ab, 419, 498), ac, ae);
		}
		/// <summary>
		/// Reads the file in 10000-character chunks and calls base.B after each one. Unlike the
		/// other readers it does not copy input through SaveInput. The reader is closed in finally,
		/// and any IOException raised by the close is ignored.
		/// </summary>
		private void ParseFile(string ab)
		{
			int num = 0;
			object obj = null;
			try
			{
				try
				{
					obj = HashtableProxy.y(new RCg(new RiX(ab)), this.bl());
					char[] array = new char[10000];
					while ((num = ((TextReader)obj).ReadBlock(array, 0, array.Length)) > 0)
					{
						this.B(array, num, false);
						base.B();
					}
					this.B(array, 0, true);
				}
				catch (IOException ex)
				{
					throw new CodedException(ex, ComponentCore.c, "Could not parse XML file: " + CodedException.P(ex));
				}
			}
			finally
			{
				if (obj != null)
				{
					try
					{
						HashtableProxy.jA((TextReader)obj);
					}
					catch (IOException)
					{
					}
				}
			}
		}
		/// <summary>
		/// Polls the provider until RM sets the first flag. Each round's text from Vc is copied and
		/// parsed as an ordinary chunk, and then a final empty chunk closes the input.
		/// </summary>
		private void ReadFromProvider()
		{
			object obj = this.y();
			if (obj == null)
			{
				return;
			}
			bool[] array = new bool[2];
			array[0] = false;
			while (!array[0])
			{
				((Fkw)obj).Vt("");
				((Fkw)obj).RM(-1, 1, array);
				string text = (obj as Fkw).Vc() as string;
				this.SaveInput(text, false);
				this.WriteText(text, this.yx(text), false);
			}
			((Fkw)obj).VY(true);
			this.SaveInput("", true);
			this.WriteText("", 0, true);
		}
		/// <summary>
		/// Runs only when copying is on or an input file is set. The target path is inputFile if
		/// set, otherwise inputUri. With a non-empty path, the text is appended to a stream opened
		/// on the first call and closed on the last. With an empty path, the text is appended to
		/// state.o instead.
		/// </summary>
		private void SaveInput(string ab, bool ac)
		{
			if (this.state.h || this.inputFile.O() > 0)
			{
				object obj = (this.inputFile.O() > 0) ? this.inputFile.i() : this.inputUri.i();
				if (this.yx((string)obj) > 0)
				{
					try
					{
						if (this.state.e == null)
						{
							object value = new RiM((string)obj);
							this.state.e = (StreamWrapperBase)value;
						}
						this.state.e.jY(TextByteUtil.HW(ab));
						this.state.e.bV();
						if (ac && this.state.e != null)
						{
							try
							{
								this.state.e.bF();
							}
							catch (Exception)
							{
							}
							this.state.e = null;
						}
					}
					catch (Exception ex)
					{
						try
						{
							this.state.e.bF();
						}
						catch (Exception)
						{
						}
						this.state.e = null;
						throw new CodedException(607, this.v("Failed to write XML to file \"{0}\": {1}.", new string[]
						{
							(string)obj,
							CodedException.P(ex)
						}));
					}
				}
				else
				{
					this.state.o.S(ab);
				}
			}
		}
		public override void hW(string ab)
		{
			this.ls(0, this.J(), ab, null, null);
		}
		public override void kI(string ab, string ac)
		{
		}
		public override void hp(string ab)
		{
		}
		public override void hn(string ab)
		{
			this.ls(4, this.J(), ab, null, null);
		}
		public override void kR(string ab, Riw ac)
		{
		}
		public override void ld(string ab, string ac, string ae, bool af)
		{
			this.ls(1, this.J(), ab, ac, ae);
		}
		public override void lj(string ab, string ac, string ae, bool af)
		{
			this.ls(2, this.J(), ab, ac, ae);
		}
		public override void ho(string ab)
		{
			this.ls(5, this.J(), ab, null, null);
		}
		public override void hq(string ab)
		{
			this.ls(3, this.J(), ab, null, null);
		}
		public override void kY(string ab, string ac)
		{
			this.ls(6, this.J(), ab, ac, null);
		}
		public override void hG(string ab)
		{
			this.ls(7, this.J(), ab, null, null);
		}
		public override void YI(int ab, string ac)
		{
		}
		/// <summary>
		/// The default forwards every event unchanged. FkL overrides ls to drop events.
		/// </summary>
		protected internal virtual void ls(int ab, string ac, string ae, string af, string ah)
		{
			this.lh(ab, ac, ae, af, ah);
		}
		protected internal virtual void lh(int ab, string ac, string ae, string af, string ah)
		{
			this.pY(ab, ac);
		}
		/// <summary>
		/// The byte-order mark is checked only at the very first character of a run, while
		/// charCount is still zero. For example, a 5-character chunk starting with U+FEFF is passed
		/// on from offset 1 with length 4, and charCount becomes 4.
		/// </summary>
		protected internal virtual void B(char[] ab, int ac, bool ae)
		{
			int num = 0;
			if (this.charCount == 0L && ac > 0 && ab[0] == '\uFEFF')
			{
				num++;
				ac--;
			}
			this.charCount += ac;
			this.K(ab, num, ac);
			if (ae)
			{
				this.Fs();
			}
		}
		protected internal virtual void pY(int ab, string ac)
		{
			this.tr(ac);
		}
		/// <summary>
		/// Runs once per input after the last chunk. Closing the output file here and resetting
		/// charCount in jf lets the next input start a new file and check again for a byte-order
		/// mark.
		/// </summary>
		protected internal virtual void Fs()
		{
			this.bi();
			this.jf();
			object obj = this.y();
			if (obj != null && ((Fkw)obj).Vl() && ((Fkw)obj).Ve())
			{
				bool[] array = new bool[2];
				array[0] = true;
				((Fkw)obj).VU("");
				((Fkw)obj).RM(-1, 2, array);
				(obj as Fkw).Vk(false);
			}
			if (this.iui != null)
			{
				this.iui.Ve(this.state.W);
			}
		}
		protected internal void jf()
		{
			if (this.state.D != null)
			{
				try
				{
					this.state.D.bF();
				}
				catch (Exception)
				{
				}
				this.state.D = null;
			}
			this.charCount = 0L;
		}
		/// <summary>
		/// Nothing is written unless state.r is set, but iui.pk still runs at the end. When the
		/// output stream h is set, the text goes only there, and the method returns before the
		/// provider, file and iui.pk steps.
		/// </summary>
		protected internal void tr(string ab)
		{
			if (this.state.r)
			{
				if (this.h != null)
				{
					try
					{
						this.h.jY(TextByteUtil.HW(ab));
						this.h.bV();
					}
					catch (Exception ex)
					{
						throw new CodedException(607, this.wD("Failed to write XML to output stream \"{0}\".", new string[]
						{
							CodedException.P(ex)
						}));
					}
					if (this.keepOutputText)
					{
						this.outputText.S(ab);
					}
					return;
				}
				object obj = this.y();
				if (obj is Fkw && ((Fkw)obj).Vl() && ((Fkw)obj).Ve())
				{
					bool[] array = new bool[2];
					array[0] = false;
					(obj as Fkw).VU(ab);
					(obj as Fkw).RM(-1, 2, array);
				}
				if (this.outputFile.O() > 0)
				{
					// The existence check runs only before the file is opened, so later chunks of
					// the same run append to it without checking again.
					if (this.state.D == null && !this.D() && new RMM(this.outputFile.i()).i())
					{
						throw new CodedException(111, "OutputFile already exists and Overwrite is False.");
					}
					try
					{
						if (this.state.D == null)
						{
							object value = new RiM(this.outputFile.i());
							this.state.D = value as StreamWrapperBase;
						}
						this.state.D.jY(TextByteUtil.HW(ab));
						this.state.D.bV();
					}
					catch (Exception ex2)
					{
						this.jf();
						throw new CodedException(607, this.v("Failed to write XML to file \"{0}\": {1}.", new string[]
						{
							(string)this.outputFile.i(),
							CodedException.P(ex2)
						}));
					}
					if (this.keepOutputText)
					{
						this.outputText.S(ab);
					}
				}
				else
				{
					this.outputText.S(ab);
				}
			}
			if (this.iui != null)
			{
				this.iui.pk(this.state.W, ab);
			}
		}
	}
}
