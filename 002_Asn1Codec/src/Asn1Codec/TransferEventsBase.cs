/*
 * Implements IEncoderSink with an empty virtual body for every Write method and for Commit,
 * letting a derived class override only the calls it needs while all others have no effect.
 */
namespace Asn1Codec
{
	public abstract class TransferEventsBase : IEncoderSink
	{
		public virtual void WriteLabel(int index, string label)
		{
		}

		public virtual void WriteNamedField(string name, int index, string value)
		{
		}

		public virtual void WriteBlock(byte[] data, bool isFinal)
		{
		}

		public virtual void WriteSlot(int index, string value)
		{
		}

		public virtual void WriteIndexedText(int index, string text)
		{
		}

		public virtual void Commit()
		{
		}

		public virtual void WriteBinaryEntry(byte[] data, string first, string second, string third, bool[] flags)
		{
		}

		public virtual void WriteMessage(string message)
		{
		}

		/// <summary>
		/// Callable only from derived classes.
		/// </summary>
		protected TransferEventsBase()
		{
		}
	}
}
