/*
 * Builds and sends a MIME message made of a text body, part 0 of an RpB, and a list of RLn file
 * attachments held in message.h. sd runs DoAction(1), which uses ComponentCore.A as its lock
 * object. Under that lock it checks that currentAction is 0, calls Sk and records the action; then
 * C prepares the body through PrepareMessage and pZ(3) is called. PrepareMessage sets message.r,
 * which makes f(fileName), L and PrepareMessage throw code 166 until DoAction's cleanup clears it,
 * deletes any temporary file and resets currentAction. Configuration arrives as named settings
 * through dx, and event callbacks go to an optional Rai handler.
 */
using System;
using System.Collections;
using System.Threading;
using FHF = MelmeTro.FolderOps.FormatHTML;
using TextByteUtil = MelmeTro.ReadData.StreamReadHeaders;
using aR = MelmeTro.AppOps.UpdateDirectory;
using gfz = MelmeTro.ReadData.ListFrames;
using MelmeTro;

namespace kwo170n
{
	internal sealed class RLR : RLE
	{
		/// <summary>
		/// M and h mirror the action codes DoAction accepts: 0 calls be, and 1 runs the
		/// prepare-and-send path.
		/// </summary>
		internal const int M = 0;

		internal const int h = 1;

        private FHF.K message;

		private Rai eventHandler;

		private int currentAction;

		private bool overrideFilename;


		public RLR(object events, object context) : base(events, context)
		{
            this.message = new FHF.K();
			this.currentAction = 0;
			this.message.W = "";
			this.message.r = false;
			this.tempMessageFile = null;
			this.message.h = new ObjectVector();
			this.message.D = 1;
			this.overrideFilename = false;
			bool flag = events is Rai;
			if (flag)
			{
				this.eventHandler = (Rai)events;
			}
			this.Reset();
		}

		private void Reset()
		{
			this.currentAction = 0;
			this.message.W = "";
			this.message.r = false;
			this.tempMessageFile = null;
			this.message.h = new ObjectVector();
			this.message.D = 1;
			this.overrideFilename = false;
			this.message.o = new RpB(null, ((ComponentCore)this).A);
			this.message.o.y(1000);
			try
			{
				// This added RLk becomes part 0, which L(text) writes and f() reads. A
				// CodedException from the add is ignored, and Reset still completes.
				ListAddProxy.R<object, ArrayList>(this.message.o.uQ(), new RLk(), 456, 427);
			}
			catch (CodedException)
			{
			}
		}

		public override void bp()
		{
			this.Reset();
		}

		public override void GV(bool disposing)
		{
			bool flag = this.message.o != null;
			if (flag)
			{
				this.message.o.Dispose();
			}
			base.GV(disposing);
		}

		protected internal override string dx(RTZ setting)
		{
			// Each recognised name either answers a query when setting.a() is true, returning the
			// current value as text, or applies the value and falls through to return "". Names
			// not matched here go to base.dx.
			bool flag = setting.y("MessageTextEncoding");
			string result;
			if (flag)
			{
				flag = setting.a();
				if (flag)
				{
					result = ConcatProxy.K<object, object>("", this.message.D, '\u019A', '\u01E5');
					return result;
				}
				this.message.D = setting.yx();
			}
			else
			{
				flag = setting.y("OverrideFilename");
				if (flag)
				{
					flag = setting.a();
					if (flag)
					{
						result = ConcatProxy.K<object, object>("", this.J(), '\u032D', '\u0352');
						return result;
					}
					this.w(setting.B());
				}
				else
				{
					flag = setting.y("AttachmentType");
					if (flag)
					{
						int index = setting.y();
						flag = setting.a();
						if (flag)
						{
							result = ((RLn)this.message.h.r(index)).P();
							return result;
						}
						((RLn)this.message.h.r(index)).jU(setting.C());
					}
					else
					{
						flag = setting.y("AttachmentEncoding");
						if (flag)
						{
							int index = setting.y();
							flag = setting.a();
							if (flag)
							{
								result = ConcatProxy.K<object, object>("", ((RLn)this.message.h.r(index)).m(), '\u03A8', '\u03D7');
								return result;
							}
							((RLn)this.message.h.r(index)).Q(setting.yx());
						}
						else
						{
							result = base.dx(setting);
							return result;
						}
					}
				}
			}
			result = "";
			return result;
		}

		public void f(string fileName)
		{
			bool flag = this.message.r;
			if (flag)
			{
				// message.r is true only from the end of PrepareMessage until DoAction's finally,
				// so this throws only while a send is in progress.
				throw new CodedException(166, "Busy performing current action.");
			}
			this.T(new RLn(fileName, "", (StreamWrapperBase)null, ""));
		}

		public override void sd()
		{
			this.DoAction(1);
		}

		public void D()
		{
			this.DoAction(0);
		}

		public bool B()
		{
			bool result = this.currentAction == 0;
			return result;
		}

		public int y()
		{
			int action = this.currentAction;
			return action;
		}

		protected internal override void sj()
		{
			bool flag = this.message.h != null;
			if (flag)
			{
				RXH.a<ArrayList>(this.message.h, 838, 826);
			}
			base.sj();
		}

		protected internal bool m()
		{
			// Always true, so whenever attachments exist C prepares the message through the
			// temp-file branch.
			bool result = true;
			return result;
		}

		protected internal void C()
		{
			// Skips preparation when message.r is already set, which leaves the earlier prepared
			// output in place.
			bool flag = !this.message.r;
			if (flag)
			{
				this.PrepareMessage(this.m());
			}
		}

		public void Q(string value)
		{
			this.message.o.K(value);
		}

		private void PrepareMessage(bool useTempFile)
		{
			bool flag = this.message.r;
			if (flag)
			{
				throw new CodedException(166, "Busy performing current action.");
			}
			this.message.o.Qt(1);
			ArrayList parts = this.message.o.uQ();
			int i = 0;
			// Attachments are appended after whatever parts uQ already holds. When
			// overrideFilename is set, each attachment's K() value is first passed to its L.
			while (i < this.S())
			{
				RLn attachment = (RLn)this.message.h.r(i);
				flag = this.overrideFilename;
				if (flag)
				{
					attachment.L(attachment.K());
				}
				ListAddProxy.R<object, ArrayList>(parts, attachment, 284, 383);
				i++;
			}
			flag = this.S() > 0;
			if (flag)
			{
				// In the first branch the parts go to a temporary file from RMM.P, whose path is
				// handed to base.L. In the second they are rendered in memory after the MIME
				// preamble. In both, W takes o.ua(), which sb later appends.
				flag = useTempFile;
				if (flag)
				{
					this.tempMessageFile = RMM.P("ipw", "tmp");
					this.message.o.S(TextByteUtil.HP(this.tempMessageFile.Z()));
					this.message.o.QM(3);
					this.message.W = this.message.o.ua();
					this.eJ("\r\nThis is a message encoded in MIME format.\r\n\r\n");
					base.L(this.tempMessageFile.Z());
				}
				else
				{
					this.message.o.ut();
					this.message.W = this.message.o.ua();
					this.eJ(TwoPartConcatProxy.B<string, string>("\r\nThis is a message encoded in MIME format.\r\n\r\n", TextByteUtil.BO(this.message.o.ux(), gfz.r()), '\u03C8', 984));
				}
			}
			else
			{
				// Without attachments no multipart is built: W is cleared, the body text from f()
				// goes to eJ, and base.L receives an empty path.
				this.message.W = "";
				this.eJ(this.f());
				base.L("");
			}
			this.message.r = true;
		}

		private void DoAction(int action)
		{
			// Action 0 only calls be, and any value other than 0 or 1 does nothing.
			bool flag = action == 0;
			if (flag)
			{
				this.be();
			}
			else
			{
				flag = action != 1;
				if (!flag)
				{
					object lockObject;
					Yd.w<object>(lockObject = ((ComponentCore)this).A, 165, 146);
					try
					{
						// A second call made while currentAction is still 1 throws 166 before Sk
						// runs.
						flag = this.currentAction != 0;
						if (flag)
						{
							throw new CodedException(166, "Busy performing current action.");
						}
						this.Sk();
						this.currentAction = action;
					}
					finally
					{
						MonitorExitProxy.e<object>(lockObject, 1005, '\u0399');
					}
					try
					{
						this.C();
						this.pZ(3);
					}
					finally
					{
						// This cleanup runs even when C or pZ throws. It clears the prepared flag
						// and deletes the temp file, reporting a failed delete through B as code
						// 304 instead of throwing. It then sets currentAction back to 0 under the
						// same lock object.
						this.message.r = false;
						flag = this.tempMessageFile != null;
						if (flag)
						{
							try
							{
								this.tempMessageFile.X();
							}
							catch (Exception)
							{
								this.B(new CodedException(304, RvB.J<string, string, string>("Could not delete temporary file \"", this.tempMessageFile.r(), "\".", '\u0329', 799)));
							}
							this.tempMessageFile = null;
						}
						Yd.w<object>(lockObject = ((ComponentCore)this).A, 727, 736);
						try
						{
							this.currentAction = 0;
						}
						finally
						{
							Monitor.Exit(lockObject);
						}
					}
				}
			}
		}

		public override string sb()
		{
			// W is empty when there are no attachments, so the result then equals base.sb().
			return TwoPartConcatProxy.B<string, string>(base.sb(), this.message.W, '\u03B4', 932);
		}

		public RLn m(int index)
		{
			// r throws 202 for an index outside 0..S()-1 and puts a new RLn into a null slot
			// before the read.
			this.r(index);
			return (RLn)this.message.h.i(index);
		}

		internal void r(int index)
		{
			bool flag = index >= 0 && index < this.message.h.v();
			if (!flag)
			{
				throw new CodedException(202, "Invalid FileAttachmentIndex.");
			}
			flag = this.message.h.i(index) == null;
			if (flag)
			{
				this.message.h.f(new RLn(), index);
			}
		}

		public ObjectVector g()
		{
			return (ObjectVector)this.message.h;
		}

		public int S()
		{
			int result = this.message.h.v();
			return result;
		}

		public bool J()
		{
			bool value = this.overrideFilename;
			return value;
		}

		public void w(bool value)
		{
			this.overrideFilename = value;
		}

		public void T(RLn attachment)
		{
			// Unlike f(fileName), this adds without the busy check.
			ListAddProxy.R<object, ArrayList>(this.message.h, attachment, 220, 191);
		}

		public void S(int index)
		{
			this.message.h.je(index);
		}

		public string f()
		{
			string result;
			try
			{
				// Reads part 0 decoded with the gfz.r() charset. A CodedException yields ""
				// instead of propagating.
				result = TextByteUtil.BO(this.message.o.pr(0), gfz.r());
			}
			catch (CodedException)
			{
				result = "";
			}
			return result;
		}

		public void L(string text)
		{
			bool r = this.message.r;
			if (r)
			{
				throw new CodedException(166, "Busy performing current action.");
			}
			// When TextByteUtil.Be returns true for ISO-2022-JP and gfz.r(), part 0 gets N(0, 0)
			// and a charset parameter. Otherwise the charset parameter is added only when aR.h
			// gives a positive value for gfz.r(), and N receives message.D.
			r = TextByteUtil.Be("ISO-2022-JP", gfz.r());
			if (r)
			{
				this.message.o.N(0, 0);
				this.message.o.Q(0, RvB.J<string, string, string>("charset=\"", gfz.r(), "\"", '\u01EC', 474));
			}
			else
			{
				r = aR.h<string>(gfz.r(), '\u02ED', '\u0288') > 0;
				if (r)
				{
					this.message.o.Q(0, RvB.J<string, string, string>("charset=\"", gfz.r(), "\"", '\u028A', ComponentCore.V));
				}
				this.message.o.N(0, this.message.D);
			}
			this.message.o.v(0, "text/plain");
			// A null text becomes ComponentCore.gfr instead of being encoded.
			this.message.o.u(0, (text != null) ? gfz.S(text) : ComponentCore.gfr);
		}

		public override void lY(string name, int code, string text, string extra)
		{
			// These event overrides forward only when the constructor's events object was an Rai;
			// otherwise the event is dropped.
			bool flag = this.eventHandler != null;
			if (flag)
			{
				this.eventHandler.Ie(name, code, text);
			}
		}

		public override void YW(int code, string text)
		{
			bool flag = this.eventHandler != null;
			if (flag)
			{
				this.eventHandler.kh(code, text);
			}
		}

		public override void ds(int index)
		{
			bool flag = this.eventHandler != null;
			if (flag)
			{
				this.eventHandler.hh(index);
			}
		}

		public override void cc(int index, long position, byte[] data)
		{
			bool flag = this.eventHandler != null;
			if (flag)
			{
				// The data argument is not forwarded; the handler receives gja[index].u(position)
				// instead.
				this.eventHandler.Ic(index, position, this.gja[index].u(position));
			}
		}

		public override void dh(int index)
		{
			bool flag = this.eventHandler != null;
			if (flag)
			{
				this.eventHandler.hM(index);
			}
		}

		public override void YI(int code, string text)
		{
			bool flag = this.eventHandler != null;
			if (flag)
			{
				this.eventHandler.ks(code, text);
			}
		}
	}
}
