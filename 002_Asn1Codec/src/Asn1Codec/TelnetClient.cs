/*
 * Telnet client built on FileTransferClient. Outgoing IAC sequences (DO, DONT, WILL, WONT, single
 * commands and sub-negotiation frames) are built as byte arrays and sent. Incoming bytes pass
 * through a state machine in RaiseDataReceived that separates plain data, option commands and
 * sub-negotiation payloads, undoing IAC doubling. Each kind is forwarded to the owner ChannelBase
 * through the Notify methods. y_machineState keeps the parser position and one ByteBuilder across
 * calls, so a sequence split over two packets still parses. While paused, incoming bytes skip the
 * parser.
 */
namespace Asn1Codec
{
	internal sealed class TelnetClient:FileTransferClient
	{
		internal const int BufferSize=4000;
		public const int ReservedCode=191;

		public const int InvalidResponseCode = 4001;

		// IAC definitions
		private const byte IAC=255;
		private const byte DO=253;
		private const byte DONT=254;
		private const byte WILL=251;
		private const byte WONT=252;
		private const byte SB=250; // Sub negotiation
		private const byte SE=240; // SE (End of SubNeg)
		// state machine values

		private const int StateData=1;
		private const int StateCommand=2;
		private const int StateSubnegotiation=3;
		private const int StateSubnegotiationIac=4;
		public const int StateDo=5;
		private const int StateDont=6;
		private const int StateWill=7;
		private const int StateWont=8;

		/// <summary>
		/// Port 23, also stored as ExpectedCode by InitializeState.
		/// </summary>
		internal const int DefaultOption2=23;
		internal const int ReadTimeout2=992;
		private bool y_paused;
		private CacheLoadCommand.LoadState y_machineState;
		public TelnetClient(object owner,object parent):base(owner,parent)
		{
			y_machineState=new CacheLoadCommand.LoadState();
			y_machineState.Position=1;
			y_paused=false;
			y_machineState.Source=new ByteBuilder();
			this.y_machineState.Target=null;
			// Target is only set when the owner is a ChannelBase; every Notify and Raise override
			// does nothing when it is null.
			if(owner is ChannelBase)
			{
				y_machineState.Target=(ChannelBase)owner;
			}
			InitializeState();
		}

		public override void ResetState()
		{
			InitializeState();
		}
		private void InitializeState()
		{
			y_machineState.Position=1;
			y_paused=false;
			y_machineState.Source=new ByteBuilder();
			// A failure to set the port is swallowed; ExpectedCode is still set.
			try
			{
				base.SetRemotePort(DefaultOption2);
			}
			catch(OpmlException)
			{
			}
			base.ExpectedCode=DefaultOption2;
		}
		public void SetTls12SignatureAlgorithms(string command)
		{
			base.SetRemoteHost(command);
			// The host is set before the connection starts.
			StartConnection(true);
		}

		internal void UpdateDeadline()
		{
			base.ThrowPendingErrors();
			base.FinishConnectCleanup();
		}

		internal override void UpdateEffectiveMode()
		{
			base.effectiveMode=base.GetConnectionMode();
			// A connection mode of 0 is treated as mode 1.
			if (base.effectiveMode==0)
				base.effectiveMode=1;
		}

		public void ProcessBytes(byte[] data, int offset, int length)
		{
			// The range goes to the base send as given, with no IAC escaping added.
			base.SendBuffer2(data,offset,length);
		}

		public void SendOption(byte cmd, byte option)
		{
			byte[] array;
			// Three bytes, IAC command option: SendDo(1) sends 255 253 1.
			array=new byte[]
			{
				IAC,
				cmd,
				option
			};
			this.SendBytesIfAny(array);
		}

		public void SetPaused(bool isPaused)
		{
			// While true, RaiseDataReceived hands incoming bytes straight to NotifyData without
			// Telnet parsing.
			y_paused=isPaused;
		}

		/// <summary>
		/// Returns the paused flag set by SetPaused.
		/// </summary>
		public bool GetTls13KeyShareGroups()
		{
			return y_paused;
		}

		public void SendBytes3(byte[] data)
		{
			ProcessBytes(data,0,data.Length);
		}

		/// <summary>
		/// Send Immediate command.
		/// </summary>
		public void SendCommandByte(int command)
		{
			byte[] array;
			// The command is cut to its low byte, so 241 sends 255 241.
			array=new byte[]
			{
				IAC,
				(byte)command
			};
			this.SendBytesIfAny(array);
		}

		/// <summary>
		/// Send Do command.
		/// </summary>
		public void SendDo(int option)
		{
			this.SendOption(DO,(byte)option);
		}

		/// <summary>
		/// Send Dont command.
		/// </summary>
		public void SendDont(int option)
		{
			this.SendOption(DONT,(byte)option);
		}

		/// <summary>
		/// Send Will command.
		/// </summary>
		public void SetPollInterval(int option)
		{
			this.SendOption(WILL,(byte)option);
		}

		/// <summary>
		/// Send Wont command.
		/// </summary>
		public void SendWont(int option)
		{
			this.SendOption(WONT,(byte)option);
		}

		/// <summary>
		/// Sends sub-negotiation data.
		/// </summary>
		public void SendSubnegotiation(byte[] data)
		{
			SendSubnegotiationData(data,0,data.Length);
		}

		/// <summary>
		/// Sends sub-negotiation data.
		/// </summary>
		public void SendSubnegotiationData(byte[] data, int offset, int length)
		{
			// Frame is IAC SB, payload, IAC SE, sent as three separate writes; the payload is not
			// escaped.
			byte[] array;
			array=new byte[]
			{
				IAC,
				SB
			};
			this.SendBytesIfAny(array);
			base.SendBuffer2(data,offset,length);
			array=new byte[]
			{
				IAC,
				SE
			};
			this.SendBytesIfAny(array);
		}

		private void FlushData()
		{
			// Delivers and clears buffered plain data; an empty buffer raises nothing. The same
			// buffer collects sub-negotiation payloads.
			if(y_machineState.Source.GetLength()>0)
			{
				this.NotifyData(y_machineState.Source.ToArray());
				y_machineState.Source.Reset();
			}
		}
		public override void RaiseDataReceived(byte[] bytes, bool eof)
		{
			int num=0;
			while(num<bytes.Length)
			{
				// The rest of the chunk is appended to anything already buffered and delivered at
				// once; the parser position is left unchanged.
				if (y_paused)
				{
					y_machineState.Source.AppendSegment(bytes,num, bytes.Length-num);
					this.FlushData();
					return;
				}
				// Trace for 'a',255,253,1,'b': 'a' is buffered, 255 moves to state 2, 253 flushes
				// "a" and moves to 5, 1 raises NotifyDoOption(1), and 'b' is flushed at the end.
				byte b = bytes[num];
				switch(y_machineState.Position)
				{
					case 1:
					if(b==IAC)
					{
						y_machineState.Position=2;
					}
					else
					{
						y_machineState.Source.AppendByte(b);
					}
					break;
					case 2:
					// IAC IAC stands for one literal 255 byte of data.
					if(b==IAC)
					{
						y_machineState.Source.AppendByte(IAC);
						y_machineState.Position=1;
					}
					else
					{
						// Pending data is flushed first, so data and option events reach the
						// target in arrival order.
						this.FlushData();
						if (b==DO)
						{
							y_machineState.Position=5;
						}
						else
						{
							if (b==DONT)
							{
								y_machineState.Position=6;
							}
							else
							{
								if (b==WILL)
								{
									y_machineState.Position=7;
								}
								else
								{
									if (b==WONT)
									{
										y_machineState.Position=8;
									}
									else
									{
										if (b==SB)
										{
											y_machineState.Position=3;
										}
										else
										{
											// Any other command byte, such as 241, is reported
											// through NotifyOption and parsing returns to data.
											this.NotifyOption(b);
											y_machineState.Position=1;
										}
									}
								}
							}
						}
					}
					break;
					case 5:
					this.NotifyDoOption(b);
					y_machineState.Position=1;
					break;
					case 6:
					this.NotifyDontOption(b);
					y_machineState.Position=1;
					break;
					case 7:
					this.NotifyWillOption(b);
					y_machineState.Position=1;
					break;
					case 8:
					this.NotifyWontOption(b);
					y_machineState.Position=1;
					break;
					case 3:
					// Payload bytes are buffered until IAC SE.
					if(b==IAC)
					{
						y_machineState.Position=4;
					}
					else
					{
						y_machineState.Source.AppendByte(b);
					}
					break;
					case 4:
					// A doubled IAC inside sub-negotiation stands for a literal 255 in the
					// payload.
					if(b==IAC)
					{
						y_machineState.Source.AppendByte(IAC);
						y_machineState.Position=3;
					}
					else
					{
						if(b==SE)
						{
							// An empty payload raises no event.
							if(y_machineState.Source.GetLength()>0)
							{
								this.NotifyBinary(y_machineState.Source.ToArray());
								y_machineState.Source.Reset();
							}
							y_machineState.Position=1;
						}
						else
						{
							// Any other byte after IAC inside sub-negotiation reports error 4001
							// and drops the rest of the chunk. The position stays 4 and the buffer
							// keeps its bytes.
							this.ReportError(new OpmlException(4001,@"Invalid server response."));
							return;
						}
					}
					break;
				}
				num++;
			}
			// Plain data gathered in this call is delivered once at the end rather than byte by
			// byte; sub-negotiation bytes stay buffered until SE.
			if(y_machineState.Position!=3&&y_machineState.Position!=4)
			{
				this.FlushData();
			}
		}

		/// <summary>
		/// Receives command bytes other than DO, DONT, WILL, WONT, SB and IAC, and passes them to
		/// RaiseErrorCode.
		/// </summary>
		public void NotifyOption(int command)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseErrorCode(command);
			}
		}

		public override void RaiseConnectionError(int eventCode, string description)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseMessage(eventCode,description);
			}
		}

		/// <summary>
		/// sourceObject is not forwarded.
		/// </summary>
		public override void RaiseStatus(string message, int eventCode, string className, string sourceObject)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseConnectionInfo(message,eventCode,className);
			}
		}

		public override void RaiseClosed(int eventCode, string description)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseStatusText(eventCode,description);
			}
		}

		public void NotifyData(byte[] data)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseDataReceived(data);
			}
		}

		/// <summary>
		/// The option byte after DO goes to RaiseProgress.
		/// </summary>
		public void NotifyDoOption(int code)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseProgress(code);
			}
		}

		/// <summary>
		/// The option byte after DONT goes to RaiseStateChange.
		/// </summary>
		public void NotifyDontOption(int code)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseStateChange(code);
			}
		}

		public override void OnErrorReported(int eventCode, string description)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseLogEntry(eventCode,description);
			}
		}

		public override void RaiseDisconnectRequested()
		{
			// The base handler runs before the target is told through RaiseCompleted.
			base.RaiseDisconnectRequested();
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseCompleted();
			}
		}

		/// <summary>
		/// Receives complete sub-negotiation payloads, with IAC escaping already removed.
		/// </summary>
		public void NotifyBinary(byte[] data)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseBinaryMessage(data);
			}
		}

		/// <summary>
		/// The option byte after WILL goes to RaiseCodeNotice.
		/// </summary>
		public void NotifyWillOption(int code)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseCodeNotice(code);
			}
		}

		/// <summary>
		/// The option byte after WONT goes to RaiseTimeoutEvent.
		/// </summary>
		public void NotifyWontOption(int code)
		{
			if(y_machineState.Target!=null)
			{
				y_machineState.Target.RaiseTimeoutEvent(code);
			}
		}
	}
}
