/*
 * Abstract command record that holds links to neighbouring nodes, run-state flags, text, a binary
 * payload and per-command options. It inherits the protocol constants so commands can use the line
 * and byte markers directly. Clone makes a shallow copy, so a copy shares its arrays, stream and
 * node references with the source. Equals and GetHashCode defer to the base, which keeps reference
 * identity.
 */
namespace Ciphers
{
	using System;

	internal abstract class CommandBase : global::Ciphers.ProtocolConstants, ICloneable
	{
		internal global::Ciphers.TreeNode Input;

		internal global::Ciphers.TreeNode Output;

		internal string Prompt;

		internal global::Ciphers.FeedNode NextNode;

		internal global::Ciphers.FeedNode PreviousNode;

		internal global::Ciphers.FeedNode ParentNode;

		internal bool IsStarted;

		internal bool IsRunning;

		internal bool IsFinished;

		internal string CommandName;

		internal string CommandText;

		internal int Status;

		internal global::Ciphers.ObjectList Items;

		internal bool IsAborted;

		internal bool IsIgnored;

		internal int Count;

		internal int LineNumber;

		internal string Text;

		internal long Timestamp;

		internal byte[] Data;

		internal global::Ciphers.StreamWrapper DataStream;

		internal bool IsBinary;

		internal byte[] Header;

		internal bool IsAsync;

		internal string Key;

		internal string Value;

		internal string FileName;

		internal bool IsQuiet;

		internal int Timeout;

		internal int RetryCount;

		internal bool IsTraced;

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		protected CommandBase() : base()
		{
		}

		/// <summary>
		/// The key and salt arguments are ignored and the parts are joined in order with no
		/// separator, so an empty array yields an empty string.
		/// </summary>
		internal static string JoinParts(string[] parts, int key, char salt)
		{
			return String.Concat(parts);
		}
	}
}
