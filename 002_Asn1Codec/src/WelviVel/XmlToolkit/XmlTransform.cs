/*
 * Holds the settings and progress state of a transform processor and answers configuration nodes
 * that read or change them, or that run a transform. GetTransformOption matches the node name: a
 * query returns the current value as text, a set stores it and returns an empty string, and
 * unmatched names go to the base class. A "Transform" node splits transformOptions into type,
 * option and namespace and hands them to Transform. Transform builds a one-step XmlPipe using this
 * object's whitespace and line-ending flags and copies the pipe's output into the result. Logging
 * and progress reporting go through the LogMessage and FireProgress hooks, which do nothing in
 * this class.
 */
using System;

namespace WelviVel.XmlToolkit
{
	internal class XmlTransform : XmlProcessor, IXmlTransform
	{
		protected internal bool FPreserveWhitespace;
		protected internal bool FNormalizeLineEndings;
		protected internal bool FReadFromProgressEvent;
		protected internal bool FWriteToProgressEvent;
		protected internal bool FClearOutput;
		protected internal bool FLogLayers;
		protected internal int FLogLevel;
		protected internal long FProgressTotal;
		protected internal int FProgressPercentStart;
		protected internal int FProgressPercentEnd;
		protected internal int FProgressPercentPosition;
		internal OrderedProgressEvent ev;
		internal StringList tokens;
		internal TextBuffer buffer;
		internal int streamlen;
		internal DataTransferCache dataTransferCache;
		
		/// <summary>
		/// Empty hook that receives the messages Log lets through; it does nothing here.
		/// </summary>
		public virtual void LogMessage(String message)
		{
		}

		/// <summary>
		/// Empty hook for progress; the fireProgress methods compute the values it receives.
		/// </summary>
		public virtual void FireProgress(long total, int percent, int percentmax, bool[] cancel)
		{
		}
		
		public bool getPreserveWhitespace()
		{
			bool ret = FPreserveWhitespace;
			return ret;
		}
		
		public void setPreserveWhitespace(bool preservewhitespace)
		{
			FPreserveWhitespace = preservewhitespace;
		}
		
		public bool getNormalizeLineEndings()
		{
			bool ret = FNormalizeLineEndings;
			return ret;
		}
		
		public void setNormalizeLineEndings(bool normalizelineendings)
		{
			FNormalizeLineEndings = normalizelineendings;
		}
		
		public bool getReadFromProgressEvent()
		{
			bool ret = FReadFromProgressEvent;
			return ret;
		}
		
		public void setReadFromProgressEvent(bool readfromprogressevent)
		{
			FReadFromProgressEvent = readfromprogressevent;
		}
		
		public bool getWriteToProgressEvent()
		{
			bool ret = FWriteToProgressEvent;
			return ret;
		}
		
		public void setWriteToProgressEvent(bool writetoprogressevent)
		{
			FWriteToProgressEvent = writetoprogressevent;
		}

		public bool getClearOutput()
		{
			bool ret = FClearOutput;
			return ret;
		}
		
		public void setClearOutput(bool clearoutput)
		{
			FClearOutput = clearoutput;
		}

		public bool getLogLayers()
		{
			bool ret = FLogLayers;
			return ret;
		}
		
		public void setLogLayers(bool loglayers)
		{
			FLogLayers = loglayers;
		}
		
		public int getLogLevel()
		{
			int ret = FLogLevel;
			return ret;
		}
		
		public void setLogLevel(int loglevel)
		{
			FLogLevel = loglevel;
		}
	
		public long getProgressTotal()
		{
			long ret = FProgressTotal;
			return ret;
		}
		
		public void setProgressTotal(long progresstotal)
		{
			FProgressTotal = progresstotal;
		}

		public int getProgressPercentPosition()
		{
			int ret = FProgressPercentPosition;
			return ret;
		}
		
		public void setProgressPercentPosition(int progresspercentposition)
		{
			FProgressPercentPosition = progresspercentposition;
		}

		public int getProgressPercentStart()
		{
			int ret = FProgressPercentStart;
			return ret;
		}
		
		public void setProgressPercentStart(int progresspercentstart)
		{
			FProgressPercentStart = progresspercentstart;
		}

		public int getProgressPercentEnd()
		{
			int ret = FProgressPercentEnd;
			return ret;
		}
		
		public void setProgressPercentEnd(int progresspercentend)
		{
			FProgressPercentEnd = progresspercentend;
		}

		/// <summary>
		/// Messages pass only when their level is at most FLogLevel. With the default of 1, levels
		/// 0 and 1 reach LogMessage and level 2 is dropped.
		/// </summary>
		public void Log(String message, int loglevel)
		{
			if(loglevel <= FLogLevel)
			LogMessage(message);
		}

		/// <summary>
		/// Maps a percent within a sub-range onto the overall range, multiplying before the integer
		/// division. Start 20, end 60 and percent 50 give 20 + 40 * 50 / 100 = 40; percent 33 gives
		/// 20 + 1320 / 100 = 33.
		/// </summary>
		public void fireProgressWithPercent(long total, int percentstart, int percentend, int percent, int percentmax, bool[] cancel) 
		{
			FProgressTotal = total;
			FProgressPercentStart = percentstart;
			FProgressPercentEnd = percentend;
			FProgressPercentPosition = FProgressPercentStart + (FProgressPercentEnd - FProgressPercentStart) * percent / 100;
			FireProgress(FProgressTotal, FProgressPercentPosition, percentmax, cancel);
		}

		public void fireProgressWithPercentPosition(int percentposition, int percentmax, bool[] cancel)
		{
			FProgressPercentPosition = percentposition;
			FireProgress(FProgressTotal, FProgressPercentPosition, percentmax, cancel);
		}

		/// <summary>
		/// This overload passes total through without storing it and keeps the current position.
		/// </summary>
		public void fireProgressWithPercentPosition(long total, int percentmax, bool[] cancel)
		{
			FireProgress(total, FProgressPercentPosition, percentmax, cancel);
		}

		public void setInput(String input)
		{
			SetInputString(input);
		}

		public String getInput()
		{
			String ret = GetInputString();
			return ret;
		}

		public void setInputSource(String source)
		{
			SetInputSource(source);
		}
	
		/// <summary>
		/// Sources are checked in the order stream, file, string, and only the first non-empty one
		/// is logged. An exception while checking the stream is ignored, and the checks fall
		/// through to file and string.
		/// </summary>
		protected internal void logInputStream()
		{
			try 
			{
				if ((base.inputStream != null) && (base.inputStream.AvailableBytes() > 0)) 
				{
					WriteLog("Input source is a stream. There are " + base.inputStream.AvailableBytes() + " available bytes.");
					return;
				}
			} catch (Exception e) {}
			if (StrLength(GetInputFile()) > 0) 
			{
				WriteLog("Input file is: " + GetInputFile());
				return;
			}
			if (StrLength(GetInputString()) > 0) 
			{
				WriteLog("Input XML is:");
				WriteLog(GetInputString());
				WriteLog("End of Input XML.");
				return;
			}
		}

		public void Transform(String input, String type, String options, String ns, TextBuffer result)
		{
			// Input shorter than 256 characters that contains no '<' is read as a file path, so
			// "in.xml" is loaded as a file while "<a/>" is parsed as XML.
			bool isFile = (StrLength(input) < 256) && (StrIndexOf(input, "<", 0) < 0);
			XmlPipe pipe = new XmlPipe();
			pipe.AddTransform(type, options, FPreserveWhitespace, FNormalizeLineEndings, ns);
			if(isFile) 
			{
				pipe.InputFile(input);
			} else {
				pipe.Input(input, true);
			}
			// result is overwritten, not appended to.
			result.Set(pipe.GetOutput());
		}

		/// <summary>
		/// Defaults: line endings are normalized, whitespace is not preserved and the log level is
		/// 1. The transform registers itself as its own logger.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			FPreserveWhitespace = false;
			FNormalizeLineEndings = true;
			FReadFromProgressEvent = false;
			FWriteToProgressEvent = false;
			FLogLayers = false;
			FClearOutput = false;
			FLogLevel = 1;
			FProgressTotal = 0L;
			FProgressPercentPosition = 0;
			FProgressPercentStart = 0;
			FProgressPercentEnd = 0;
			SetLogger(this);
		}

		public virtual void Execute()
		{}

		/// <summary>
		/// transformOptions is split on commas: the first part is the type, the second the option
		/// and the third the namespace, and later parts are ignored. With "T,O" the namespace
		/// buffer is left as passed in; an empty list raises error 602.
		/// </summary>
		private void SplitTransformOptions(TextBuffer type, TextBuffer option, TextBuffer ns)
		{
			StringList parts = new StringList();
			type.Clear();
			option.Clear();
			Tokenize(transformOptions.GetString(), ",", parts);
			if(parts.Size() == 0)
			{
				throw new XmlToolkitException(602, "Transform type must not be empty");
			}
			type.Set(parts.Get(0));
			if(parts.Size() > 1)
			{
				option.Set(parts.Get(1));
			}
			if(parts.Size() > 2)
			{
				ns.Set(parts.Get(2));
			}
		}

		public XmlTransform(Object param0, Object param1) : base(param0, param1)
		{
			// An XmlToolkitException from Initialize is caught and dropped, so construction does
			// not fail on it.
			try 
			{
				Initialize();
			}
			catch (XmlToolkitException e)
			{
			}
		}
		
		protected internal override String GetTransformOption(ConfigNode childnode)
		{
			String ret = "";
			if(childnode.Is("Transform") && !childnode.IsQuery())
			{
				TextBuffer transfom_type = new TextBuffer();
				TextBuffer transfom_option = new TextBuffer();
				TextBuffer transfom_namespace = new TextBuffer();

				SplitTransformOptions(transfom_type, transfom_option, transfom_namespace);
				// Rejects an empty type even when the option list itself produced parts.
				if(transfom_type.Length() == 0)
				{
					throw new XmlToolkitException(602, "Transform type must not be empty");
				}

				SetTransformInputPart(transfom_type.GetString(), transfom_type);
				// The node's text is the transform input, either a file path or XML as decided in
				// Transform, and the transform output is also returned as this node's value.
				Transform(childnode.GetText(), transfom_type.GetString(), transfom_option.GetString(), transfom_namespace.GetString(), transformOutput);
				ret = transformOutput.GetString();
			} else if(childnode.Is("TransformOptions"))
			{
				// A "Transform" node reads the stored options, so "TransformOptions" has to be set
				// before it.
				if(childnode.IsQuery())
				ret = transformOptions.GetString();
				else 
				{
					transformOptions.Set(childnode.GetText());
					ret = "";
				}
			} else if(childnode.Is("LogLevel"))
			{
				if(childnode.IsQuery())
				ret = "" + getLogLevel();
				else 
				{
					setLogLevel(childnode.GetInt());
					ret = "";
				}
			} else if(childnode.Is("PreserveWhitespace"))
			{
				if(childnode.IsQuery())
				ret = "" + getPreserveWhitespace();
				else 
				{
					setPreserveWhitespace(childnode.GetBool());
					ret = "";
				}
			} else if(childnode.Is("NormalizeLineEndings"))
			{
				if(childnode.IsQuery())
				ret = "" + getNormalizeLineEndings();
				else 
				{
					setNormalizeLineEndings(childnode.GetBool());
					ret = "";
				}
			} else if(childnode.Is("ReadFromProgressEvent"))
			{
				if(childnode.IsQuery())
				ret = "" + getReadFromProgressEvent();
				else 
				{
					setReadFromProgressEvent(childnode.GetBool());
					ret = "";
				}
			} else if(childnode.Is("WriteToProgressEvent"))
			{
				if(childnode.IsQuery())
				ret = "" + getWriteToProgressEvent();
				else 
				{
					setWriteToProgressEvent(childnode.GetBool());
					ret = "";
				}
			} else
			{
				ret = base.GetTransformOption(childnode);
			}
			return ret;
		}
	}
}
