/*
 * Runs TFTP read and write transfers, one at a time, through SendToRemote and the cW packet
 * handler. Q and C start a download or upload through RunAction, which sends the request with H
 * and then works block by block. r acknowledges each DATA block, and BT sends the current packet
 * and, when asked, waits with resends until cW copies an awaited reply into base.u and sets
 * state.u. The outgoing packet state.x, the received packet base.u, the block number state.v and
 * the match flag state.u are shared between the sending code and cW. Busy checks and owner
 * notifications are made while holding the monitor on ComponentCore.A, and events go to an RQC
 * owner when one was given.
 */
using System;
using System.IO;

using MelmeTro;
using MelmeTro.AppOps;

namespace kwo170n
{
	internal sealed class RYj : RvX
	{
		/// <summary>
		/// Passed to r and BT as their wait flag; the final download ACK passes its negation so
		/// that it is sent without waiting.
		/// </summary>
		private static bool waitForReply = true;
		public const int Y = 8000;
		/// <summary>Packet too large.. </summary>
		public const int iaj = 122;
		/// <summary>Wrong response from server.. </summary>
		public const int X = 123;
		/// <summary>Server error.. </summary>
		public const int iak = 124;
		/// <summary>Invalid server response. (expected ACK / DATA).. </summary>
		public const int b = 125;
		/// <summary>
		/// Raised by RunAction when neither a stream nor a local file name is set.
		/// </summary>
		public const int s = 126;
		/// <summary>
		/// Raised when the local file cannot be opened.
		/// </summary>
		public const int n = 127;
		/// <summary>Cannot write to file.. </summary>
		public const int o = 128;
		/// <summary>Cannot read from file.. </summary>
		public const int j = 129;
		/// <summary>
		/// Raised when a transfer is started while another is still running.
		/// </summary>
		public const int k = 130;
		/// <summary>Cannot interpret the ack value.. </summary>
		public const int R = 131;
		public const int ial = 8127;
		private const string BlockSizeOption = "blksize";
		private const string RolloverOption = "rollover";
		private const int DefaultPort = 69;
		private const int ActionIdle = 0;
		private const int ActionGet = 1;
		private const int ActionPut = 2;
		/// <summary>
		/// 65464 plus the 4-byte header equals BufferSize, so the largest allowed block fits in
		/// both packet buffers.
		/// </summary>
		private const int MaxBlockSize = 65464;
		private const int MinBlockSize = 8;
		private const int DefaultBlockSize = 512;
		private const int HeaderLength = 4;
		private const int BufferSize = 65468;
		private const byte OpReadRequest = 1;
		private const byte OpWriteRequest = 2;
		private const byte OpData = 3;
		private const byte OpAck = 4;
		private const byte OpError = 5;
		private const byte OpOptionAck = 6;
		private const int ModeOctet = 0;
		private const int ModeNetAscii = 1;
		private int currentAction;
		private bool closeStreamAfterTransfer;
		private int transferMode;
		/// <summary>
		/// In this class state.T is the block size and state.B the upload stream. state.x is the
		/// outgoing packet and state.L the length of the last received packet. state.d is the retry
		/// count and state.u marks an awaited reply. state.v is the current block number, and
		/// state.J decides whether the rollover option is sent.
		/// </summary>
		private nka.U state;
		/// <summary>
		/// Besides state, base.u receives each reply and z is the length of the packet in state.x.
		/// vv is the remote port fixed by the first reply and vT the server port. vb is the timeout
		/// value that is multiplied by 1000 when waiting. vs is the opcode of the last reply and vo
		/// the rollover number.
		/// </summary>
		public RYj(object owner, object context) : base(owner, context)
		{
			this.state = new nka.U();
			this.state.T = DefaultBlockSize;
			this.currentAction = ActionIdle;
			this.state.B = null;
			base.h = null;
			this.closeStreamAfterTransfer = true;
			base.u = new byte[BufferSize];
			this.state.x = new byte[BufferSize];
			this.z = 0;
			this.state.L = 0;
			this.vv = 0;
			base.J = null;
			base.j = "";
			base.D = "";
			this.state.d = 3;
			this.vT = DefaultPort;
			this.vb = 5;
			this.state.u = false;
			this.vs = 0;
			this.state.v = 0;
			this.vo = 0;
			this.state.J = false;
			this.transferMode = ModeOctet;
			if (owner is RQC)
			{
				base.J = (RQC)owner;
			}
			this.Reset();
		}
		public override void sI()
		{
			this.Reset();
		}
		private void Reset()
		{
			this.currentAction = ActionIdle;
			this.state.B = null;
			base.h = null;
			this.closeStreamAfterTransfer = true;
			base.u = new byte[BufferSize];
			this.state.x = new byte[BufferSize];
			this.z = 0;
			this.state.L = 0;
			this.vv = 0;
			base.j = "";
			base.D = "";
			this.state.d = 3;
			this.vT = DefaultPort;
			this.vb = 5;
			this.state.u = false;
			this.vs = 0;
			this.state.v = 0;
			this.vo = 0;
			this.state.J = false;
			this.transferMode = ModeOctet;
			this.de(60);
		}
		public void Q()
		{
			this.K(ActionGet);
		}
		public void C()
		{
			this.K(ActionPut);
		}
		public void T(StreamWrapperBase stream)
		{
			base.h = stream;
			if (stream != null)
			{
				base.j = "";
			}
		}
		public void B(StreamWrapperBase stream)
		{
			this.state.B = stream;
			if (stream != null)
			{
				base.j = "";
			}
		}
		/// <summary>
		/// Handles named settings. When setting.a() is true the current value is returned as text;
		/// otherwise the value is applied through the matching setter, so the range checks in BL
		/// and Bd still apply. Unknown names go to the base class.
		/// </summary>
		protected internal override string dx(RTZ setting)
		{
			if (setting.y("CloseStreamAfterTransfer"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)this.closeStreamAfterTransfer, '\u03D9', '\u03A6');
				}
				this.closeStreamAfterTransfer = setting.B();
				return "";
			}
			else
			{
				if (setting.y("TransferMode"))
				{
					if (setting.a())
					{
						return ConcatProxy.K<object, object>("", (object)this.g(), '\u018C', '\u01F3');
					}
					else
					{
						this.O(setting.yx());
					}
				}
				else
				{
					if (setting.y("BlockSize"))
					{
						if (setting.a())
						{
							return ConcatProxy.K<object, object>("", (object)this.Fw(), '\u0199', '\u01E6');
						}
						else
						{
							this.BL(setting.yx());
						}
					}
					else
					{
						if (setting.y("RollOverNumber"))
						{
							if (setting.a())
							{
								return ConcatProxy.K<object, object>("", (object)this.FF(), '\u0337', '\u0348');
							}
							else
							{
								this.Bd(setting.yx());
							}
						}
						else
						{
							if (setting.y("SendRolloverOption"))
							{
								if (setting.a())
								{
									return ConcatProxy.K<object, object>("", (object)this.FR(), 'V', ')');
								}
								else
								{
									this.Bu(setting.B());
								}
							}
							else
							{
								return base.dx(setting);
							}
						}
					}
				}
				return "";
			}
		}
		public string N()
		{
			return base.j;
		}
		/// <summary>
		/// A nonzero aR.h result for the name drops both supplied streams, so RunAction opens the
		/// named file instead; T and B do the reverse by clearing the name.
		/// </summary>
		public void L(string fileName)
		{
			base.j = TextByteUtil.H(fileName);
			if (aR.h<string>(base.j, '\u0324', '\u0301') != 0)
			{
				base.h = null;
				this.state.B = null;
			}
		}
		public void u(string remoteFile)
		{
			base.D = (remoteFile != null) ? remoteFile : "";
		}
		public string u()
		{
			return base.D;
		}
		public void v(string host)
		{
			this.tB(host);
		}
		public string K()
		{
			return base.Bx();
		}
		/// <summary>
		/// Negative counts are stored as 0, which means one send and no resends in BT.
		/// </summary>
		public void J(int retries)
		{
			this.state.d = (retries > 0) ? retries : 0;
		}
		public int a()
		{
			return this.state.d;
		}
		public void N(int timeout)
		{
			this.vb = timeout;
		}
		public int D()
		{
			return this.vb;
		}
		public void C(int port)
		{
			this.vT = port;
		}
		public int E()
		{
			return this.vT;
		}
		public int g()
		{
			return this.transferMode;
		}
		public void O(int mode)
		{
			this.transferMode = mode;
		}
		public bool T()
		{
			return this.currentAction == ActionIdle;
		}
		public void K(int action)
		{
			this.RunAction(action);
		}
		/// <summary>
		/// Block numbers travel in two bytes, so after 65535 the counter wraps to the rollover
		/// number: with FF() = 0, 65535 becomes 0, and with 1 it becomes 1.
		/// </summary>
		private void NextBlockNumber()
		{
			this.state.v = this.state.v + 1;
			if (this.state.v > 65535)
			{
				this.state.v = this.FF();
			}
		}
		/// <summary>
		/// Runs the whole transfer on the calling thread and returns only after it finishes or
		/// throws.
		/// </summary>
		private void RunAction(int action)
		{
			if (action == ActionIdle)
			{
				this.be();
				return;
			}
			// The busy check and the change of currentAction happen under the monitor so that two
			// callers cannot both start; the finally block at the end sets the action back to
			// idle.
			System.Threading.Monitor.Enter((this as ComponentCore).A);
			try
			{
				if (this.currentAction != ActionIdle)
				{
					throw new CodedException(k, "Busy performing current action.");
				}
				else
				{
					base.S();
					this.currentAction = action;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit((this as ComponentCore).A);
			}
			this.tu(0);
			this.tP(this.vT);
			this.P(true);
			StreamWrapperBase downloadStream = null;
			StreamWrapperBase uploadStream = null;
			try
			{
				switch (action)
				{
					case ActionGet:
					{
						if (base.h == null)
						{
							// Without a supplied stream the local file name must be set; the file
							// opened here is released through bF in the finally block.
							if (aR.h<string>(base.j, '\u01FE', '\u019B') == 0)
							{
								throw new CodedException(s, "A valid local file must be provided for put operations.");
							}
							try
							{
								downloadStream = (StreamWrapperBase)(System.IO.Stream)new RCd(new RiM(base.j));
							}
							catch (System.IO.IOException ex)
							{
								string message = TwoPartConcatProxy.B<string, string>("Cannot open local file: ", CodedException.P(ex), 'E', 85);
								throw new CodedException(n, message);
							}
						}
						else
						{
							downloadStream = base.h;
						}
						// vv = 0 lets cW adopt the port of the first reply, and state.v = 1 makes
						// cW accept DATA block 1 as the answer to the read request.
						this.vv = 0;
						this.state.v = 1;
						this.H(OpReadRequest);
						// An OACK answers the options instead of sending data. ACK block 0 is
						// sent, then r moves state.v to 1 and waits for the first DATA block.
						if (this.vs == OpOptionAck)
						{
							this.state.v = 0;
							this.r(waitForReply);
						}
						if (this.vs != OpData)
						{
							throw new CodedException(X, "Wrong response from server.");
						}
						System.Threading.Monitor.Enter((this as ComponentCore).A);
						try
						{
							this.BB(1);
							// Reports zero bytes before the first block is handled.
							this.a(1, 0, 0, ComponentCore.gfr);
						}
						finally
						{
							System.Threading.Monitor.Exit((this as ComponentCore).A);
						}
						while (true)
						{
							int length = this.state.L - HeaderLength;
							byte[] block;
							if (downloadStream != null)
							{
								try
								{
									downloadStream.ck(base.u, HeaderLength, length);
									block = ComponentCore.gfr;
								}
								catch (System.IO.IOException ex)
								{
									string message = TwoPartConcatProxy.B<string, string>("Cannot write to local file: ", CodedException.P(ex), '\u0361', 881);
									throw new CodedException(o, message);
								}
							}
							else
							{
								block = new byte[length];
								RMO.y(base.u, HeaderLength, block, 0, block.Length);
							}
							System.Threading.Monitor.Enter((this as ComponentCore).A);
							try
							{
								// The byte count adds the full blocks before this one: with block
								// size 512, block 3 holding 200 bytes reports 2*512+200 = 1224.
								this.a(1, (this.state.v - 1) * this.Fw() + length, 100, block);
							}
							finally
							{
								System.Threading.Monitor.Exit((this as ComponentCore).A);
							}
							// A block shorter than the block size is the last one, so its ACK is
							// sent without waiting because no further DATA follows.
							if (length < this.Fw())
							{
								this.r(!waitForReply);
								break;
							}
							this.r(waitForReply);
							if (this.vs != OpData)
							{
								throw new CodedException(X, "Wrong response from server.");
							}
						}
						System.Threading.Monitor.Enter((this as ComponentCore).A);
						try
						{
							this.Bx(1);
						}
						finally
						{
							System.Threading.Monitor.Exit((this as ComponentCore).A);
						}
						break;
					}

					case ActionPut:
					{
						long fileSize = 0L;
						if (this.state.B == null)
						{
							if (aR.h<string>(base.j, '\u038B', '\u03EE') == 0)
							{
								throw new CodedException(s, "A valid local file must be provided for put operations.");
							}
							try
							{
								uploadStream = (StreamWrapperBase)(System.IO.Stream)new RCg(new RiX(base.j));
							}
							catch (System.IO.IOException ex)
							{
								string message = TwoPartConcatProxy.B<string, string>("Cannot open local file: ", CodedException.P(ex), '\u0279', 617);
								throw new CodedException(n, message);
							}
						}
						else
						{
							uploadStream = this.state.B;
						}
						// A failing size query is ignored and leaves fileSize at 0, which then
						// reports 100 percent for every block.
						try
						{
							fileSize = uploadStream.bh();
						}
						catch (System.Exception)
						{
						}
						// state.v = 0 so that the write request is answered by ACK block 0 or by
						// an OACK.
						this.vv = 0;
						this.state.v = 0;
						this.H(OpWriteRequest);
						// The block number of an ACK is big-endian in bytes 2 and 3.
						if (!(this.vs == OpOptionAck || (this.vs == OpAck && base.u[2] * 256 + base.u[3] == 0)))
						{
							throw new CodedException(b, "Invalid server response.");
						}
						System.Threading.Monitor.Enter((this as ComponentCore).A);
						try
						{
							this.BB(0);
							this.a(0, 0, 0, ComponentCore.gfr);
						}
						finally
						{
							System.Threading.Monitor.Exit((this as ComponentCore).A);
						}
						this.state.x[0] = 0;
						this.state.x[1] = OpData;
						// length starts at the block size so the loop runs at least once. It
						// repeats while blocks come out full, so a file whose size is a multiple
						// of the block size ends with an empty DATA block.
						int length = this.Fw();
						this.state.v = 1;
						while (length == this.Fw())
						{
							// The block number goes big-endian into header bytes 2 and 3: block
							// 300 gives 1 and 44.
							this.state.x[2] = (byte)(this.state.v / 256);
							this.state.x[3] = (byte)(this.state.v % 256);
							try
							{
								length = 0;
								// Reads until the block is full or cY returns -1, so short reads
								// from the stream do not end the block early.
								while (length != this.Fw())
								{
									int read = uploadStream.cY(this.state.x, HeaderLength + length, this.Fw() - length);
									if (read == -1)
									{
										break;
									}
									length = length + read;
								}
							}
							catch (System.IO.IOException ex)
							{
								string message = TwoPartConcatProxy.B<string, string>("Cannot read from local file: ", CodedException.P(ex), '\u0198', 392);
								throw new CodedException(j, message);
							}
							this.z = HeaderLength + length;
							// BT sends the packet and waits until cW sees an ACK for state.v,
							// resending on timeout.
							this.BT(waitForReply);
							if (this.vs != OpAck)
							{
								throw new CodedException(b, "Invalid server response.");
							}
							byte[] block = new byte[length];
							RMO.y(this.state.x, HeaderLength, block, 0, block.Length);
							System.Threading.Monitor.Enter((this as ComponentCore).A);
							try
							{
								long sent = (this.state.v - 1) * this.Fw() + length;
								// Percent is 100 * sent / fileSize: 1024 of 4096 bytes gives 25,
								// and a fileSize of 0 gives 100.
								this.a(0, (int)sent, fileSize == 0L ? 100 : (int)(100L * sent / fileSize), block);
								this.dI(1);
							}
							finally
							{
								System.Threading.Monitor.Exit((this as ComponentCore).A);
							}
							this.NextBlockNumber();
						}
						System.Threading.Monitor.Enter((this as ComponentCore).A);
						try
						{
							this.Bx(0);
						}
						finally
						{
							System.Threading.Monitor.Exit((this as ComponentCore).A);
						}
						break;
					}

				}
			}
			finally
			{
				// A stream opened here is always released, and a supplied stream only when
				// closeStreamAfterTransfer is set. A release failure of the download stream is
				// rethrown with code 128, while one of the upload stream is ignored.
				if ((base.h == null || this.closeStreamAfterTransfer) && downloadStream != null)
				{
					try
					{
						downloadStream.bF();
					}
					catch (System.IO.IOException ex)
					{
						string message = TwoPartConcatProxy.B<string, string>("Cannot write to local file: ", CodedException.P(ex), '\u01BE', 430);
						throw new CodedException(o, message);
					}
				}
				if ((this.state.B == null || this.closeStreamAfterTransfer) && uploadStream != null)
				{
					try
					{
						uploadStream.bF();
					}
					catch (System.IO.IOException)
					{
					}
				}
				this.P(false);
				System.Threading.Monitor.Enter((this as ComponentCore).A);
				try
				{
					// currentAction returns to idle whether the transfer succeeded or threw, so
					// T() reports idle again.
					this.currentAction = ActionIdle;
					(this as ComponentCore).B();
				}
				finally
				{
					System.Threading.Monitor.Exit((this as ComponentCore).A);
				}
			}
		}
		public int Z()
		{
			return this.currentAction;
		}
		/// <summary>
		/// Appends an option at offset z as name, a zero byte, the value as decimal text and a zero
		/// byte; block size 1024 adds blksize, 0, the text 1024, 0.
		/// </summary>
		private void AppendOption(string name, int value)
		{
			byte[] bytes = TextByteUtil.HP(name);
			RMO.y(bytes, 0, this.state.x, this.z, bytes.Length);
			this.z = this.z + bytes.Length;
			this.state.x[this.z++] = 0;
			bytes = TextByteUtil.HP(ConcatProxy.K<object, object>((object)value, "", '\u0311', '\u036E'));
			RMO.y(bytes, 0, this.state.x, this.z, bytes.Length);
			this.z = this.z + bytes.Length;
			this.state.x[this.z++] = 0;
		}
		/// <summary>
		/// Builds a request packet: two opcode bytes, the remote file name, a zero, the mode text
		/// and a zero. It then adds blksize only when the size differs from 512 and rollover when
		/// FR() is set, and sends it through BT. An ERROR reply becomes code 124 with the code from
		/// bytes 2-3 and the text from byte 4 up to before the last byte.
		/// </summary>
		internal void H(byte opcode)
		{
			this.z = 0;
			this.state.x[this.z++] = 0;
			this.state.x[this.z++] = opcode;
			byte[] bytes = TextByteUtil.HP(base.D);
			RMO.y(bytes, 0, this.state.x, this.z, bytes.Length);
			this.z = this.z + bytes.Length;
			this.state.x[this.z++] = 0;
			string mode = (this.g() == ModeNetAscii) ? "netascii" : "octet";
			bytes = TextByteUtil.HP(mode);
			RMO.y(bytes, 0, this.state.x, this.z, bytes.Length);
			this.z = this.z + bytes.Length;
			this.state.x[this.z++] = 0;
			if (DefaultBlockSize != this.Fw())
			{
				this.AppendOption(BlockSizeOption, this.Fw());
			}
			if (this.FR())
			{
				this.AppendOption(RolloverOption, this.FF());
			}
			this.BT(waitForReply);
			if (this.vs == OpError)
			{
				int errorCode = TextByteUtil.N(base.u, 2, 2);
				string message = StringConcatProxy.K<object, object, object>("Server error. [", (object)errorCode, "] ", '\u01D2', 386);
				message = RvB.J<string, string, string>(message, TextByteUtil.Sj(base.u, HeaderLength, this.state.L - HeaderLength - 1), ".", '\u01E9', 479);
				throw new CodedException(iak, message);
			}
		}
		/// <summary>
		/// Sends an ACK carrying the current state.v. If the last reply matched, state.v advances
		/// after the ACK bytes are written, so BT then waits for the next DATA block.
		/// </summary>
		internal void r(bool wait)
		{
			this.z = 0;
			this.state.x[this.z++] = 0;
			this.state.x[this.z++] = OpAck;
			this.state.x[this.z++] = (byte)(this.state.v / 256);
			this.state.x[this.z++] = (byte)(this.state.v % 256);
			if (this.state.u)
			{
				this.NextBlockNumber();
			}
			this.BT(wait);
			if (wait)
			{
				if (this.vs == OpError)
				{
					int errorCode = TextByteUtil.N(base.u, 2, 2);
					string message = StringConcatProxy.K<object, object, object>("Server error. [", (object)errorCode, "] ", '\u03ED', 957);
					message = RvB.J<string, string, string>(message, TextByteUtil.Sj(base.u, HeaderLength, this.state.L - HeaderLength), ".", '\u01E2', 468);
					throw new CodedException(iak, message);
				}
			}
		}
		internal void BT(bool wait)
		{
			try
			{
				int retries = this.state.d;
				// state.u is cleared before sending so that only a reply handled after this point
				// can end the wait; tK is switched off in finally on every exit.
				this.state.u = false;
				this.SendToRemote(this.state.x, 0, this.z);
				this.tK(true);
				// cW may already have handled the reply during the send; in that case dI(1) is
				// called and the wait loop below is skipped.
				if (this.state.u)
				{
					this.dI(1);
				}
				if (!wait)
				{
					return;
				}
				// The deadline lies vb * 1000 units of RMO.v() ahead, the same product that is
				// passed to dI below.
				long deadline = RMO.v() + this.vb * 1000;
				// Each timeout period without a matching reply resends the same packet and uses up
				// one retry. When retries reach 0 and the last wait passes, the wait ends with a
				// Timeout error.
				while (!this.state.u)
				{
					(this as ComponentCore).B();
					System.Threading.Monitor.Enter((this as ComponentCore).A);
					try
					{
						this.dI(this.vb * 1000 + 1);
					}
					finally
					{
						System.Threading.Monitor.Exit((this as ComponentCore).A);
					}
					if (RMO.v() >= deadline)
					{
						if (retries <= 0)
						{
							break;
						}
						this.SendToRemote(this.state.x, 0, this.z);
						deadline = RMO.v() + this.vb * 1000;
						--retries;
					}
				}
				if (!this.state.u)
				{
					// Code 201 means the retries ran out without an awaited reply.
					throw new CodedException(201, "Timeout.");
				}
			}
			finally
			{
				this.tK(false);
			}
		}
		/// <summary>
		/// Handles each incoming packet. Packets from another host are dropped, and an oversized
		/// one is reported as code 122 and not stored. Any other packet is copied into base.u, with
		/// its length in state.L and its opcode in vs.
		/// </summary>
		public override void cW(byte[] data, string host, int port)
		{
			if (!StringEqualsProxy.Q<string, string>(host, base.Bx(), 384, 442))
			{
				return;
			}
			if (data.Length > HeaderLength + this.Fw())
			{
				this.YI(iaj, "Packet too large.");
			}
			else
			{
				// The first reply fixes the remote port in vv and passes it to tP, ignoring
				// errors; later packets from any other port are dropped.
				if (this.vv != port)
				{
					if (this.vv != 0)
					{
						return;
					}
					this.vv = port;
					try
					{
						this.tP(this.vv);
					}
					catch (CodedException)
					{
					}
				}
				this.state.L = data.Length;
				RMO.y(data, 0, base.u, 0, this.state.L);
				this.vs = TextByteUtil.N(base.u, 0, 2);
				// A packet counts as awaited when it is an ERROR, an OACK, or carries state.v in
				// bytes 2-3; for example, ACK 5 while block 5 is being sent.
				this.state.u = this.vs == OpError || this.state.v == TextByteUtil.N(base.u, 2, 2) || this.vs == OpOptionAck;
				// An OACK is parsed only when a non-default block size was requested. Its 7 bytes
				// from index 2 must read blksize, and up to five digit bytes from index 10, after
				// the name's zero byte, are taken until a zero.
				if (DefaultBlockSize != this.Fw())
				{
					if (this.vs == OpOptionAck)
					{
						string optionName = TextByteUtil.Sc(base.u, 2, 7);
						if (!TextByteUtil.Be(optionName, BlockSizeOption))
						{
							this.YI(R, "Unknown blocksize ack package.");
							return;
						}
						byte[] digits = new byte[5];
						int count = 0;
						for (int index = 0; index < digits.Length; index++)
						{
							if (base.u[10 + index] == 0)
							{
								break;
							}
							count++;
							digits[index] = base.u[10 + index];
						}
						try
						{
							string text = TextByteUtil.Sc(digits, 0, count);
							// The digits go through aR.h and BL, so a size outside 8..65464 or any
							// other failure is reported as code 131 and returns before the step
							// below.
							int size = aR.h<string>(text, '\u036B', '\u030D');
							this.BL(size);
						}
						catch (Exception)
						{
							this.YI(R, "Unknown blocksize number.");
							return;
						}
					}
				}
				// For an awaited packet tK is switched off and HashtableProxy.S is called on
				// ComponentCore.A; BT's loop then finds state.u set.
				if (this.state.u)
				{
					this.tK(false);
					HashtableProxy.S((this as ComponentCore).A);
				}
			}
		}
		/// <summary>
		/// BB, a, Bx and YI pass the start, progress, finish and error events to the RQC owner and
		/// do nothing when there is none.
		/// </summary>
		public void BB(int direction)
		{
			if (base.J != null)
			{
				base.J.Fe(direction);
			}
		}
		public void a(int direction, int bytesTransferred, int percentDone, byte[] data)
		{
			if (base.J != null)
			{
				base.J.xU(direction, bytesTransferred, percentDone, data);
			}
		}
		public void Bx(int direction)
		{
			if (base.J != null)
			{
				base.J.Fc(direction);
			}
		}
		public override void YI(int code, string description)
		{
			if (base.J != null)
			{
				base.J.Wl(code, description);
			}
		}
		public int Fw()
		{
			return this.state.T;
		}
		/// <summary>
		/// Accepts 8 to 65464 inclusive; any other size throws and keeps the old one.
		/// </summary>
		public void BL(int size)
		{
			if (!(size <= MaxBlockSize && size >= MinBlockSize))
			{
				throw new CodedException(SystemCertificateStore.B(new object[] { "Block size must be between ", MinBlockSize, " and ", MaxBlockSize, " ." }, '\u00F0', 212));
			}
			this.state.T = size;
		}
		public int FF()
		{
			return this.vo;
		}
		/// <summary>
		/// Only 0 or 1 are accepted, and NextBlockNumber wraps to this value.
		/// </summary>
		public void Bd(int number)
		{
			if (number != 0 && number != 1)
			{
				throw new CodedException("RollOverNumber must be 1 or 0 ");
			}
			this.vo = number;
		}
		public bool FR()
		{
			return this.state.J;
		}
		public void Bu(bool send)
		{
			this.state.J = send;
		}
	}
}
