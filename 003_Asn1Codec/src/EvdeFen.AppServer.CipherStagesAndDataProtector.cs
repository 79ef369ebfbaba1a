/*
 * Defines thin cipher subclasses that each pass a fixed algorithm index to the shared stream
 * processor, plus a component wrapping the Windows DPAPI calls CryptProtectData and
 * CryptUnprotectData. Protect and Unprotect share one path. OpenStreams chooses the input (caller
 * stream, InputFile or InputData bytes) and the output (caller stream, OutputFile or an in-memory
 * buffer). Process then reads all input into one buffer and hands it to the native call.
 * CloseStreams closes the streams it is meant to close and copies in-memory output into
 * OutputData. Entropy, description, prompt text and flags sit in fields until the call, and
 * ResetState clears them and closes streams.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{

	internal sealed class AesCipher : CryptoStreamProcessor
	{
		public AesCipher(object owner, object listener) : base(owner, listener, 0)
		{
		}
	}

	internal sealed class BlowfishCipher : CryptoStreamProcessor
	{
		public BlowfishCipher(object owner, object listener) : base(owner, listener, 1)
		{
			// Sets a key size of 448 right after the base constructor runs with index 1.
			SetKeySize(448);
		}
	}

	internal sealed class IndexTwoCipher : CryptoStreamProcessor
	{
		public IndexTwoCipher(object owner, object listener) : base(owner, listener, 2)
		{
		}
	}

	/// <summary>
	/// Uses index 11 and keeps its own tag buffer in front of the base processor's tag.
	/// </summary>
	internal sealed class TaggedCipher : CryptoStreamProcessor
	{
		private ByteBuffer2 authTag = new ByteBuffer2();

		public TaggedCipher(object owner, object listener) : base(owner, listener, 11)
		{
		}

		/// <summary>
		/// On reset only the local buffer's K call runs. Otherwise the stored tag is pushed to the
		/// base as hex when progress is enabled, or as raw bytes when it is not.
		/// </summary>
		protected internal override void ValidateSettings(bool resetting)
		{
			if (resetting)
			{
				authTag.K();
			}
			else if (GetProgressEnabled())
			{
				SetAuthTagHex(authTag.Q());
			}
			else
			{
				base.SetAuthTagBytes(authTag.j());
			}
		}

		public override void Reset()
		{
			base.Reset();
			authTag.K();
		}

		public override void SetAuthTagBytes(byte[] value)
		{
			authTag.u(value);
		}

		/// <summary>
		/// A positive count from the local buffer wins. Without it, the tag comes from the base,
		/// read as hex and converted when progress is enabled.
		/// </summary>
		public override byte[] GetAuthTagBytes()
		{
			if (authTag.S() > 0)
			{
				return authTag.j();
			}
			return GetProgressEnabled() ? PemEncodingHelper.EncodeDefault(GetAuthTagHex()) : base.GetAuthTagBytes();
		}
	}

	internal sealed partial class ClampHelper : CryptoStreamProcessor
	{
		public ClampHelper(object owner, object listener) : base(owner, listener, 3)
		{
		}
	}

	/// <summary>
	/// Windows data-protection component; the public flag constants are passed unchanged as the
	/// native dwFlags argument through ProtectionFlags.
	/// </summary>
	internal sealed class Support : SessionBase
	{
		public const int FlagUiForbidden = 1;
		public const int FlagSystem = 536870912;
		public const int FlagLocalMachine = 4;
		public const int FlagCredSync = 8;
		public const int FlagAudit = 16;
		public const int FlagVerifyProtection = 64;
		/// <summary>
		/// Bits for the prompt structure: 1 prompts on unprotect and 2 prompts on protect, so
		/// protecting with prompting on sets 3.
		/// </summary>
		private const int PromptOnUnprotect = 1;
		private const int PromptOnProtect = 2;

		private ByteBuffer2 dataDescription;
		private ByteBuffer2 promptText;
		private int protectionFlags;
		private ByteBuffer2 inputData;
		private ByteBuffer2 outputData;
		private StreamAdapter inputStream;
		private StreamAdapter outputStream;
		/// <summary>
		/// True when OpenStreams decides the input stream must be closed afterwards; state.closed
		/// plays the same role for the output stream.
		/// </summary>
		private bool closeInput;
		private bool closeInputStreamAfterProcessing;
		private TcpResponseReader.ConnectionState state;

		[DllImport("crypt32", EntryPoint = "CryptProtectData", CharSet = CharSet.Auto)]
		private static extern bool CryptProtectData(ref DataBlob dataIn, string description, ref DataBlob entropy, IntPtr reserved, ref PromptStruct prompt, int flags, ref DataBlob dataOut);

		[DllImport("crypt32", EntryPoint = "CryptUnprotectData", CharSet = CharSet.Auto)]
		private static extern bool CryptUnprotectData(ref DataBlob dataIn, ref StringBuilder description, ref DataBlob entropy, IntPtr reserved, ref PromptStruct prompt, int flags, ref DataBlob dataOut);

		/// <summary>
		/// The listener is kept only if it implements ITimedWriter. Otherwise ReportMessage and
		/// FireProgress do nothing. Caller-supplied streams are closed by default because both
		/// close settings start true.
		/// </summary>
		public Support(object listener, object owner) : base(owner)
		{
			state = new TcpResponseReader.ConnectionState();
			state.first = new ByteBuffer2();
			dataDescription = new ByteBuffer2();
			promptText = new ByteBuffer2();
			inputData = new ByteBuffer2();
			outputData = new ByteBuffer2();
			state.second = new ByteBuffer2();
			state.third = new ByteBuffer2();
			inputStream = null;
			outputStream = null;
			state.pending = null;
			closeInput = false;
			state.closed = false;
			closeInputStreamAfterProcessing = true;
			state.aborted = true;
			if (listener is ITimedWriter)
			{
				state.pending = (ITimedWriter)listener;
			}
			ResetState();
		}

		public byte[] GetInputData()
		{
			return inputData.j();
		}

		public void SetInputData(byte[] value)
		{
			inputData.u(value);
		}

		public byte[] GetOutputData()
		{
			return outputData.j();
		}

		public string IsFlagSet()
		{
			return state.second.Q();
		}

		public void SetInputFile(string value)
		{
			state.second.i(value);
		}

		public string GetOutputFile()
		{
			return state.third.Q();
		}

		public void SetOutputFile(string value)
		{
			state.third.i(value);
		}

		public void SetEntropy(string value)
		{
			state.first.i(value);
		}

		public string GetEntropy()
		{
			return state.first.Q();
		}

		public void SetDataDescription(string value)
		{
			dataDescription.i(value);
		}

		public string GetDataDescription()
		{
			return dataDescription.Q();
		}

		public void SetStoreName(string value)
		{
			promptText.i(value);
		}

		public string GetPromptText()
		{
			return promptText.Q();
		}

		public void SetProtectionFlags(int value)
		{
			protectionFlags = value;
		}

		public int GetHeaders()
		{
			return protectionFlags;
		}

		/// <summary>
		/// Stored as 1 or 0 in state.offset, which ProtectBytes checks with prompt &gt; 0.
		/// </summary>
		public void SetPromptEnabled(bool value)
		{
			state.offset = value ? 1 : 0;
		}

		public bool GetPasswordString()
		{
			return state.offset != 0;
		}

		public bool GetOverwrite()
		{
			return state.active;
		}

		public void SetOverwrite(bool value)
		{
			state.active = value;
		}

		public void Protect()
		{
			Process(true);
		}

		public void Unprotect()
		{
			Process(false);
		}

		public void Reset()
		{
			ResetState();
		}

		public void SetInputStream(StreamAdapter stream)
		{
			inputStream = stream;
		}

		public void SetOutputStream(StreamAdapter stream)
		{
			outputStream = stream;
		}

		/// <summary>
		/// For each known name, the branch where the setting's t call returns true hands back the
		/// current value as text; otherwise it stores the value. A store returns an empty string,
		/// and unknown names go to the base class.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader setting)
		{
			if (setting.X("CloseInputStreamAfterProcessing"))
			{
				if (setting.t())
				{
					return NumberBlock.JoinPair<object, object>("", (object)closeInputStreamAfterProcessing, 632, 573) as string;
				}
				closeInputStreamAfterProcessing = setting.u();
			}
			else if (setting.X("CloseOutputStreamAfterProcessing"))
			{
				if (setting.t())
				{
					return NumberBlock.JoinPair<object, object>("", (object)state.aborted, 736, 677) as string;
				}
				state.aborted = setting.u();
			}
			else if (setting.X("ProtectionFlags"))
			{
				if (setting.t())
				{
					return NumberBlock.JoinPair<object, object>("", (object)GetHeaders(), 976, 917) as string;
				}
				SetProtectionFlags(setting.C());
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return "";
		}

		/// <summary>
		/// Clears every option and buffer and then closes streams. In the constructor both close
		/// markers are still false, so nothing is closed there.
		/// </summary>
		protected internal void ResetState()
		{
			protectionFlags = 0;
			state.offset = 0;
			state.startTicks = 0L;
			state.endTicks = 0L;
			state.active = false;
			state.first.K();
			dataDescription.K();
			promptText.K();
			inputData.K();
			outputData.K();
			state.second.K();
			state.third.K();
			CloseStreams();
		}

		private void OpenStreams()
		{
			state.endTicks = 0L;
			state.startTicks = 0L;
			// Fails before any stream is opened, but only when no output stream was supplied,
			// OutputFile is set and Overwrite is false.
			if (outputStream == null && state.third.S() > 0 && !state.active && SignatureCryptoHelper.O(state.third.Q()))
			{
				throw new OpmlException(111, "OutputFile already exists and Overwrite is False.");
			}
			state.closed = false;
			closeInput = false;
			// A stream this method creates is always closed afterwards. A caller's stream is
			// closed only if CloseInputStreamAfterProcessing is true.
			if (inputStream == null)
			{
				closeInput = true;
				if (state.second.S() > 0)
				{
					try
					{
						inputStream = new FileStreamReader(state.second.Q());
					}
					catch (FileNotFoundException ex)
					{
						throw new OpmlException(305, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 5, 60));
					}
				}
				else
				{
					inputStream = new ByteStream2(inputData.j());
				}
			}
			else
			{
				closeInput = closeInputStreamAfterProcessing;
			}
			// An unknown length is recorded as -1 so UpdateProgress reports -1 percent rather than
			// dividing by it.
			try
			{
				state.startTicks = inputStream.GetLength();
			}
			catch (IOException)
			{
				state.startTicks = -1L;
			}
			// Output set-up mirrors the input. With no OutputFile the result goes to an in-memory
			// buffer, which CloseStreams turns into OutputData.
			if (outputStream == null)
			{
				state.closed = true;
				if (state.third.S() > 0)
				{
					try
					{
						outputStream = new FileOutputStream(state.third.Q());
					}
					catch (FileNotFoundException ex)
					{
						throw new OpmlException(306, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 381, 324));
					}
				}
				else
				{
					outputStream = new StreamBuffer();
				}
			}
			else
			{
				state.closed = state.aborted;
			}
		}

		/// <summary>
		/// Streams it closes are set to null so the next OpenStreams builds fresh ones. Streams it
		/// does not close stay referenced for reuse.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (closeInput && inputStream != null)
				{
					inputStream.Close();
					inputStream = null;
				}
				if (state.closed && outputStream != null)
				{
					// Copying happens before Close so GetOutputData returns the protected or
					// unprotected bytes when no output file or stream was given.
					if (outputStream is StreamBuffer)
					{
						outputData.u(((StreamBuffer)outputStream).ToByteArray());
					}
					outputStream.Close();
					outputStream = null;
				}
			}
			catch (IOException)
			{
				throw new OpmlException(304, "Error writing data.");
			}
		}

		/// <summary>
		/// The whole input is gathered in memory first because each native call takes a single data
		/// blob. The finally block closes streams even when the call throws.
		/// </summary>
		private void Process(bool protect)
		{
			// The read buffer is 262144 bytes (256 KiB). A 600 KiB input takes three reads with
			// data plus one read that returns 0 and ends the loop.
			byte[] chunk = new byte[262144];
			ByteBuffer2 data = new ByteBuffer2();
			int count = 0;
			OpenStreams();
			try
			{
				try
				{
					do
					{
						count = inputStream.Read(chunk);
						if (count > 0)
						{
							data.f(chunk, count);
						}
					} while (count > 0);
					if (protect)
					{
						outputStream.Write(ProtectBytes(data, state.first, dataDescription, state.offset, promptText, protectionFlags));
					}
					else
					{
						outputStream.Write(UnprotectBytes(data, state.first, dataDescription, state.offset, promptText, protectionFlags));
					}
				}
				catch (IOException ex)
				{
					throw new OpmlException(104, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 244, 205));
				}
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// Copies data and entropy into unmanaged memory, calls CryptProtectData, and copies the
		/// result back to a managed array. All three native buffers are released in finally.
		/// </summary>
		private byte[] ProtectBytes(ByteBuffer2 data, ByteBuffer2 entropy, ByteBuffer2 description, int prompt, ByteBuffer2 prompttext, int flags)
		{
			DataBlob input = default(DataBlob);
			DataBlob output = default(DataBlob);
			DataBlob entropyBlob = default(DataBlob);
			PromptStruct promptStruct = default(PromptStruct);
			try
			{
				input.Data = HuffmanTree.AllocateBuffer(data.S(), 'ɩ', 'ɖ');
				IntStack.CopyToUnmanaged(data.j(), 0, input.Data, data.S(), 691, '˺');
				input.Length = data.S();
				entropyBlob.Data = HuffmanTree.AllocateBuffer(entropy.S(), 'ű', 'Ŏ');
				IntStack.CopyToUnmanaged(entropy.j(), 0, entropyBlob.Data, entropy.S(), 960, 'Ή');
				entropyBlob.Length = entropy.S();
				// Size receives the value computed for the struct type. Flags and text are filled
				// only when prompting is on; otherwise they keep their zero defaults.
				promptStruct.Size = QAc.h<Type>(typeof(PromptStruct), '\u0320', 873);
				if (prompt > 0)
				{
					promptStruct.Flags = PromptOnUnprotect | PromptOnProtect;
					promptStruct.Prompt = prompttext.Q();
				}
				// On failure the error code read after the call is shown in uppercase hex without
				// padding, so code 13 becomes "Cannot protect data (Error 0xD).".
				if (!CryptProtectData(ref input, description.Q(), ref entropyBlob, IntPtr.Zero, ref promptStruct, flags, ref output))
				{
					int error = XmlDeclaration.ReadLastError(620, 605);
					throw new OpmlException(109, MessageBuilder.M<string, string, string>("Cannot protect data (Error 0x", SocketInterruptedException.FormatWithPattern<string>(ref error, "X", 728, 753), ").", 465, 'ư'));
				}
				// When the ProtectionFlags field equals FlagCredSync, SessionBase.v is returned in
				// place of the copied output.
				if (protectionFlags == FlagCredSync)
				{
					return SessionBase.v;
				}
				byte[] result = new byte[output.Length];
				ArrayBlock.CopyFromPointer(output.Data, result, 0, output.Length, 'Ν', 994);
				return result;
			}
			finally
			{
				if (KeyRing2.CompareHandles(input.Data, IntPtr.Zero, 'ɭ', 619))
				{
					Marshal.FreeHGlobal(input.Data);
				}
				if (entropyBlob.Data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(entropyBlob.Data);
				}
				// The output blob is allocated by the native call, so it is released through this
				// helper rather than FreeHGlobal.
				NSSystem.FreeHLocal(ref output.Data);
			}
		}

		/// <summary>
		/// Same marshalling as ProtectBytes, but the call runs in the reverse direction.
		/// </summary>
		private byte[] UnprotectBytes(ByteBuffer2 data, ByteBuffer2 entropy, ByteBuffer2 description, int prompt, ByteBuffer2 prompttext, int flags)
		{
			DataBlob input = default(DataBlob);
			DataBlob output = default(DataBlob);
			DataBlob entropyBlob = default(DataBlob);
			PromptStruct promptStruct = default(PromptStruct);
			StringBuilder descriptionText = null;
			try
			{
				input.Data = HuffmanTree.AllocateBuffer(data.S(), 'Ɋ', 'ɵ');
				IntStack.CopyToUnmanaged(data.j(), 0, input.Data, data.S(), 975, 'Ά');
				input.Length = data.S();
				entropyBlob.Data = HuffmanTree.AllocateBuffer(entropy.S(), 'ş', 'Š');
				IntStack.CopyToUnmanaged(entropy.j(), 0, entropyBlob.Data, entropy.S(), 414, 'Ǘ');
				entropyBlob.Length = entropy.S();
				// The prompt structure always carries the unprotect bit and the prompt text here.
				promptStruct.Size = QAc.h<Type>(typeof(PromptStruct), 'B', 11);
				promptStruct.Flags = PromptOnUnprotect;
				promptStruct.Prompt = prompttext.Q();
				if (!CryptUnprotectData(ref input, ref descriptionText, ref entropyBlob, IntPtr.Zero, ref promptStruct, flags, ref output))
				{
					int error = XmlDeclaration.ReadLastError(710, 759);
					throw new OpmlException(110, MessageBuilder.M<string, string, string>("Cannot unprotect data (Error 0x", SocketInterruptedException.FormatWithPattern<string>(ref error, "X", 768, 809), ").", 158, 'ÿ'));
				}
				// The description stored with the protected data is written back into the passed
				// buffer, so GetDataDescription reflects it after Unprotect.
				description.i(PrimaryChannel.ConvertToString<object>(descriptionText, 123, '0'));
				byte[] result = new byte[output.Length];
				ArrayBlock.CopyFromPointer(output.Data, result, 0, output.Length, 'Έ', 1015);
				return result;
			}
			finally
			{
				if (KeyRing2.CompareHandles(input.Data, IntPtr.Zero, 'ţ', 357))
				{
					Marshal.FreeHGlobal(input.Data);
				}
				if (entropyBlob.Data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(entropyBlob.Data);
				}
				NSSystem.FreeHLocal(ref output.Data);
			}
		}

		/// <summary>
		/// Adds count to the processed total. With a known length of 1000, a total of 250 gives 25;
		/// the value is capped at 100 and stays -1 when the length is 0 or unknown.
		/// </summary>
		public void UpdateProgress(long count)
		{
			if (count > 0L)
			{
				state.endTicks = state.endTicks + count;
				int percent = -1;
				if (state.startTicks > 0L)
				{
					percent = (int)(state.endTicks * 100L / state.startTicks);
					if (percent > 100)
					{
						percent = 100;
					}
				}
				FireProgress(state.endTicks, percent);
			}
		}

		/// <summary>
		/// Forwards only when a listener was accepted in the constructor.
		/// </summary>
		public override void ReportMessage(int code, string message)
		{
			if (state.pending != null)
			{
				state.pending.j(code, message);
			}
		}

		public void FireProgress(long bytesProcessed, int percent)
		{
			if (state.pending != null)
			{
				state.pending.W(bytesProcessed, percent);
			}
		}

		/// <summary>
		/// Mirrors the native blob layout: a byte count followed by a pointer to unmanaged memory.
		/// </summary>
		public struct DataBlob
		{
			public int Length;
			public IntPtr Data;
		}

		/// <summary>
		/// Sequential Unicode layout so the string marshals as a wide-character pointer after the
		/// two ints and the window handle.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct PromptStruct
		{
			public int Size;
			public int Flags;
			public IntPtr WindowHandle;
			public string Prompt;
		}
	}

}
