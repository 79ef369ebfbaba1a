/*
 * Chains XML processors into a pipe in which each stage's output feeds the next and the last
 * stage's output is collected; a variant hashes that final output instead. AddProcessor and
 * AddTransform append a stage and give it its list index, which WriteOutput and EndOutput use to
 * route data to index + 1. Input or InputFile starts the chain at stage 0, so stages must be added
 * before input is supplied. XmlDigestPipe overrides the two output methods so the last stage's
 * text is counted and hashed, and output ends up holding the encoded digest.
 */
using System;
using System.Text;

namespace WelviVel.XmlToolkit
{
	internal class XmlPipe : XmlComponentBase, IXmlPipe
	{
		/// <summary>
		/// Collects the last stage's text for logging; only XmlDigestPipe creates it.
		/// </summary>
		internal TextBuffer debugOutput;
		protected internal ProcessorList processors = new ProcessorList();
		protected internal TextBuffer output = new TextBuffer();

		internal XmlPipe()
		{
			Initialize();
		}
	
		public int GetCount()
		{
			int ret;
			ret = processors.Size();
			return ret;
		}

		public void AddProcessor(String name, int kind)
		{
			XmlProcessor processor = new XmlProcessor(null, new object());
			processors.Add(processor);
			// The stage is read back from the end of the list, and its index is its position
			// there, which routing relies on.
			XmlProcessor last = (XmlProcessor)processors.Get(processors.Size() - 1);
			last.SetPipe(this);
			last.SetLogger(GetLogger());
			last.SetIndex(processors.Size() - 1);
			last.SetClosed(false);
			last.SetKind(kind);
			last.SetName(name);
			// Logging is turned on for the stage only when the pipe has a logger.
			if(last.GetLogger() != null) 
			{
				last.SetLogging(true);
			}
		}
		
		public void AddTransform(String type, String options, bool preserveWhitespace, bool normalizeLineEndings, String ns)
		{
			XmlTransformStep step = new XmlTransformStep(this, new object());
			processors.Add(step);
			XmlTransformStep last = (XmlTransformStep)processors.Get(processors.Size() - 1);
			last.SetPipe(this);
			last.SetLogger(GetLogger());
			last.SetIndex(processors.Size() - 1);
			last.SetClosed(false);
			last.SetOptions(options);
			last.SetTransformType(GetTransformType(type));
			last.SetPreserveWhitespace(preserveWhitespace);
			last.SetNormalizeLineEndings(normalizeLineEndings);
			last.SetNamespace(ns);
			if(last.GetLogger() != null) 
			{
				last.SetLogging(true);
			}
		}

		public override void Reset()
		{
			processors.Clear();
			output.Clear();
		}

		/// <summary>
		/// Data goes only to the first stage; with no stages it is dropped and output is unchanged.
		/// The pipe's log is written once the end flag arrives.
		/// </summary>
		public void Input(String data, bool end)
		{
			if(processors.Size() > 0)
			{
				XmlProcessor first = (XmlProcessor)processors.Get(0);
				first.WriteInput(data, end);
			}
			if(end)
			{
				LogPipe();
			}
		}

		/// <summary>
		/// Output is cleared first here, while Input leaves it as is, so with Input the last
		/// stage's text is appended to earlier results.
		/// </summary>
		public void InputFile(String path)
		{
			output.Clear();
			if(processors.Size() > 0)
			{
				XmlProcessor first = (XmlProcessor)processors.Get(0);
				first.SetInputFile(path);
				first.Run();
			}
			LogPipe();
		}

		public virtual String GetOutput()
		{
			String ret;
			ret = output.GetString();
			return ret;
		}

		/// <summary>
		/// Every stage before the last forwards its data to the next as non-final input, and the
		/// last stage's data accumulates in output. With three stages, index 0 feeds 1, 1 feeds 2,
		/// and 2 appends.
		/// </summary>
		public virtual void WriteOutput(int index, String data)
		{
			if(index < GetCount() - 1)
			{
				XmlProcessor next = (XmlProcessor)processors.Get(index + 1);
				next.WriteInput(data, false);
			} else {
				output.Append(data);
			}
		}

		/// <summary>
		/// The end marker travels to the next stage as empty, final input; the last stage's end
		/// does nothing here.
		/// </summary>
		public virtual void EndOutput(int index)
		{
			if(index < GetCount() - 1)
			{
				XmlProcessor next = (XmlProcessor)processors.Get(index + 1);
				next.WriteInput("", true);
			}
		}

		/// <summary>
		/// Matching ignores case, and an unlisted URI raises error 602 naming it.
		/// </summary>
		private int GetTransformType(String uri)
		{
			int type = -1;
			TextBuffer name = new TextBuffer();
			name.Set(uri);
			if(name.EqualsIgnoreCase(TransformUri2))
			{
				type = 2;
			} else if(name.EqualsIgnoreCase(TransformUri3))
			{
				type = 3;
			} else if(name.EqualsIgnoreCase(TransformUri0))
			{
				type = 0;
			} else if(name.EqualsIgnoreCase(TransformUri1))
			{
				type = 1;
			} else if(name.EqualsIgnoreCase(TransformUri4))
			{
				type = 4;
			} else if(name.EqualsIgnoreCase(TransformUri5))
			{
				type = 5;
			} else {
				TextBuffer message = new TextBuffer();
				message.Set("The transform method '{0}' is not supported.");
				message.Replace("{0}", uri);
				throw new XmlToolkitException(602, message.GetString());
			}
			return type;
		}

		/// <summary>
		/// Each stage's input string is cleared after it is logged.
		/// </summary>
		protected internal virtual void LogPipe()
		{
			if(GetLogger() != null)
			{
				WriteLog(Format("The pipe contains {0} XML processors.", processors.Size()));
				for(int i = 0; i < processors.Size(); i++)
				{
					XmlProcessor processor = (XmlProcessor)processors.Get(i);
					WriteLog(Format("Input for processor {0}:", i));
					WriteLog(processor.GetInputString());
					processor.SetInputString("");
				}
				WriteLog("Output for the last processor:");
				WriteLog(output.GetString());
			}
		}
	}

	internal sealed class XmlDigestPipe : XmlPipe
	{
		private Hasher hasher;
		/// <summary>
		/// Holds the digest algorithm text and the running count of hashed bytes.
		/// </summary>
		private DigestContext.State digest;

		public XmlDigestPipe()
		{
			digest = new DigestContext.State();
			digest.Algorithm = new TextBuffer();
			debugOutput = new TextBuffer();
			hasher = new Hasher(null, new object());
			hasher.SetStreaming(false);
			digest.Length = 0L;
		}

		public void SetDigestMethod(String uri)
		{
			digest.Algorithm.Set(uri);
			// Plain "SHA1" and the xmldsig SHA-1 URI both select algorithm 0; any value not listed
			// raises error 602.
			if(digest.Algorithm.EqualsIgnoreCase("SHA1") || digest.Algorithm.EqualsIgnoreCase("http://www.w3.org/2000/09/xmldsig#sha1"))
			{
				hasher.SetAlgorithm(0);
			} else if(digest.Algorithm.EqualsIgnoreCase(DigestUri2))
			{
				hasher.SetAlgorithm(2);
			} else if(digest.Algorithm.EqualsIgnoreCase(DigestUri4))
			{
				hasher.SetAlgorithm(4);
			} else {
				TextBuffer message = new TextBuffer();
				message.Set("The hash algorithm '{0}' is not supported.");
				message.Replace("{0}", uri);
				throw new XmlToolkitException(602, message.GetString());
			}
		}

		/// <summary>
		/// Lets a caller preset the counter that WriteOutput adds to.
		/// </summary>
		public void SetDigestedLength(long length)
		{
			digest.Length = length;
		}

		public long GetDigestedLength()
		{
			long ret;
			ret = digest.Length;
			return ret;
		}

		public override void WriteOutput(int index, String data)
		{
			// Text from the last stage is encoded to bytes, counted and hashed instead of stored:
			// two writes of 10 bytes each leave a length of 20.
			if(index == GetCount() - 1)
			{
				CaptureDebugOutput(data);
				byte[] bytes = EncodingUtil.GetBytes(data);
				digest.Length = digest.Length + bytes.Length;
				hasher.Update(bytes, false);
			} else {
				base.WriteOutput(index, data);
			}
		}

		public override void EndOutput(int index)
		{
			if(index == GetCount() - 1)
			{
				// An empty final update finishes the hash, and output is replaced by the encoded
				// digest as text.
				hasher.Update(new byte[0], true);
				output.Set(EncodingUtil.ToText(EncodingUtil.EncodeBytes(hasher.GetHash())));
			} else {
				base.EndOutput(index);
			}
		}

		/// <summary>
		/// The debug buffer is emptied at the end of logging, so captured text is not logged twice.
		/// </summary>
		protected internal override void LogPipe()
		{
			if(GetLogger() != null)
			{
				WriteLog(Format("The digest method of the pipe is {0}.", digest.Algorithm.GetString()));
				WriteLog(Format("There are {0} XML processors.", processors.Size()));
				for(int i = 0; i < processors.Size(); i++)
				{
					XmlProcessor processor = (XmlProcessor)processors.Get(i);
					WriteLog(Format("Input for processor {0}:", i));
					WriteLog(processor.GetInputString());
					processor.SetInputString("");
				}
				WriteDebugLog("Output for the last processor:");
				WriteDebugLog(debugOutput.GetString());
				WriteLog("The digest value of the pipe:");
				WriteLog(output.GetString());
				debugOutput.Clear();
			}
		}

		private void CaptureDebugOutput(String data)
		{
			// Text is captured only at logger level 3; at other levels nothing is kept.
			if(GetLogger() != null && GetLogger().getLogLevel() == 3)
			{
				debugOutput.Append(data);
			}
		}
	}
}
