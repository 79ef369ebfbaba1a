/*
 * Supplies the IdeaAlgorithm step to EncryptModeBase: W expands the key into 52 16-bit subkeys
 * held in ideaData.K, and I() runs R over ats with them.
 */
namespace Asn1Codec
{
	using System.Security.Cryptography;

	internal sealed class IdeaTransform : EncryptModeBase
	{
		private ArchiveProcessor.CodeTable ideaData;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="IV"></param>
		/// <param name="mode"></param>
		/// <param name="padding"></param>
		internal IdeaTransform(byte[] key, byte[] IV, CipherMode mode, PaddingMode padding) : base(IV, 8, 8, mode, padding)
		{
			this.ideaData = new ArchiveProcessor.CodeTable();
			// W writes into this array, so it is allocated before W is called.
			this.ideaData.K = new ushort[52];

			IdeaAlgorithm.W(key, this.ideaData.K);
			ato						= true;
			atp						= true;
        }

		/// <summary>
		/// Encrypt.
		/// </summary>
		protected override void I()
		{
            IdeaAlgorithm.R(ats, this.ideaData.K);
		}
	}
}
