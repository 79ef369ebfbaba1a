using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;

using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// A collection of static helper functions for MIRORELOperations.
	/// </summary>

	internal sealed class TimerHelper
	{
		public const string TimerNamespaceTag = "<ns prefix=timer name=http://www.melmetro.com/ns?TimerOps/v1/>";		//	namespaces
		public const string TrustedCertMode = "TRUSTED";
		public const string AcceptAllCertMode = "*";
		public const string AsciiEncodingName = "US-ASCII";
		public const string Utf8EncodingName = "utf-8";

		private static ObjectHashtable tasks = new ObjectHashtable();

		public static void UpsertTimerWithoutFile(string url, int interval, int timeout, string sslAcceptCert, int runCount, string enginePath, string engineConfig)
		{
			TimerHelper.UpsertTimer(url, interval, timeout, sslAcceptCert, runCount, null, enginePath, engineConfig);
		}

		public static void UpsertTimer(string url, int interval, int timeout, string sslAcceptCert, int runCount, string logFile, string enginePath, string engineConfig)
		{
			object sib;

			if(runCount == 0)
				return;
				
			sib = null;

			if (tasks.ContainsKey(url))
			{
				sib = (TimerTask)tasks.Get(url);

				((TimerTask)sib).SetTimeout(timeout);
				((TimerTask)sib).SetSslAcceptCert(sslAcceptCert);
				((TimerTask)sib).SetRunCount(runCount);
				(sib as TimerTask).SetLogFile(logFile);

				if ((sib as TimerTask).GetIntervalMs() != interval)
				{
					((TimerTask)sib).ChangeInterval(interval);
				}
			}
			else
			{
				sib = new TimerTask(url, interval, timeout, sslAcceptCert, runCount, logFile, enginePath, engineConfig);

				lock (tasks)
				{
					tasks.Put(url, (TimerTask)sib);
				}

				TimerTask.StartTimer((TimerTask)sib);
			}
		}

		public static void RemoveTimer(string url)
		{
			object sib;

			if (tasks.ContainsKey(url))
			{
				sib = (TimerTask)tasks.Get(url);

				TimerTask.StopTimer(sib as TimerTask);

				lock (tasks)
				{
					tasks.RemoveAndReturn(url);
				}
			}
		}

		public static TimerTask GetTask(string url)
		{
			return (TimerTask)tasks.Get(url);
		}

		public static ObjectStack2 GetAllTasks()
		{
			object taskList = tasks.GetKeyList();
			ArrayList arrList = new ObjectStack2();

			while (((ArrayListEnumerator)taskList).HasNext())
			{
				object s = (string)((ArrayListEnumerator)taskList).Next();

				arrList.Add(tasks.Get(s as string));
			}

			return (object)arrList as ObjectStack2;
		}

		public static int MinutesToMilliseconds(double c)
		{
			return (int)(c * 60000);
		}

		public static double MillisecondsToMinutes(int c)
		{
			return c / 60000.0;
		}

		public static bool IsNullOrEmpty(string c)
		{
			return (c == null) || (c.Length < 1);
		}

		public static string BoolToText(bool c)
		{
			return c ? "True" : "False";
		}

		public static double ParseDoubleOrDefault(string c, double e)
		{
			if (TimerHelper.IsNullOrEmpty(c))
				return e;
			else
			{
				double d;
				
				if (!double.TryParse(c, out d))
					throw new MIRORELException("timer", "Error parsing double value [" + c + "].");

				return d;
			}
		}

		public static int ParseIntOrDefault(string c, int e)
		{
			if (TimerHelper.IsNullOrEmpty(c))
				return e;
			else
			{
				int d;

				if (!int.TryParse(c, out d))
					throw new MIRORELException("timer", "Error parsing int value [" + c + "].");

				return d;
			}
		}

		public static string GetStringOrDefault(string c, string e)
		{
			return TimerHelper.IsNullOrEmpty(c) ? e : c;
		}

		public static bool IsValidRequest(string c)
		{
			try
			{
				return new FileItem(c).IsAccessible();
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static byte[] EncodeUtf8(string c)
		{
			return TimerHelper.EncodeString(c, TimerHelper.Utf8EncodingName);
		}

		public static byte[] EncodeString(string c, string e)
		{
			byte[] b;

			if (c == null)
				return null;
			else
			{
				try
				{
					Encoding bEnc = Encoding.GetEncoding(e);

					b = bEnc.GetBytes(c);
				}
				catch (Exception Ex)
				{
					throw new MIRORELException("timer", Ex.Message);
				}
			}

			return b;
		}

		public static void AppendToFile(string c, string e)
		{
			object sw = null;
				
			try
			{
				sw = new StreamWriter(e, true);

				(sw as TextWriter).WriteLine(c);
			}
			catch (Exception Ex)
			{
				throw new MIRORELException("timer", 
					Ex.Message);
			}
			finally
			{
				if ((TextWriter)sw != null)
				{
					((TextWriter)sw).Close();
				}
			}
		}

		public static DateTime GetNowTimestamp()
		{
			return DateTime.Now;
		}
	}
}
