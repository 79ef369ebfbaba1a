using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class DualKeyCipher : EncryptionModeBase {
		/// <summary>
		/// Bytes 0-7 and 8-15 of the key each expand into their own 32-word schedule.
		/// </summary>
		internal DualKeyCipher(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding): base(iv, 8, 8, mode, padding) {
			firstKey = new uint[32];
			secondKey = new uint[32];
			thirdKey = new uint[32];
			TeaBlockOps.ExpandKey(key, 0, firstKey);
			TeaBlockOps.ExpandKey(key, 8, secondKey);
			// A 24-byte key yields a third schedule from bytes 16-23; any other length reuses the
			// first schedule, giving a two-key variant.
			if (key.Length == 24) {
				thirdKey = new uint[32];
				TeaBlockOps.ExpandKey(key, 16, thirdKey);
			} else
				thirdKey = firstKey;
			CanTransformMultiple = true;
			CanReuse = true;
		}

		/// <summary>
		/// Each block passes through all three schedules in turn.
		/// </summary>
		protected override void EncryptBlock() => TeaBlockCipher.EncipherBlocks(Block, firstKey, secondKey, thirdKey);

		internal static void AddTemplateDefinition<TGroup, TDefinition>(TGroup group, TDefinition definition, int key, short check) where TGroup: System.Web.UI.Design.TemplateGroup where TDefinition: System.Web.UI.Design.TemplateDefinition {
			group.AddTemplateDefinition(definition);
		}
	}
}
