/*
 * Gives IRecordEmitter a base class in which every Emit method in this file is an empty virtual,
 * so a derived class overrides only the emits it handles and every other call is silently dropped.
 */
namespace Asn1Codec
{
	public abstract partial class CertificateProviderBase : IRecordEmitter
	{
		public virtual void EmitNamedValue(string name, int index, string value)
		{
		}

		public virtual void EmitFlags(string name, int index, bool[] flags)
		{
		}

		public virtual void EmitBytes(string name, byte[] data, bool isFinal)
		{
		}

		public virtual void EmitKeyedValue(string key, int index, string value)
		{
		}

		public virtual void EmitTaggedValue(string tag, int index, string value)
		{
		}

		public virtual void EmitText(string text)
		{
		}

		public virtual void EmitBinaryRecord(string name, byte[] data, string first, string second, string third, bool[] flags)
		{
		}

		public virtual void EmitPair(string name, string value)
		{
		}

		/// <summary>
		/// Protected, so only a derived class can run this constructor.
		/// </summary>
		protected CertificateProviderBase()
		{
		}
	}
}
