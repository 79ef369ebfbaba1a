/*
 * Produces a 384-bit digest with the REj 512-bit engine. Initialize keeps the base resets and
 * replaces the eight start words, and HashSizeValue 384 makes HashFinal emit only the first 48
 * bytes (six words). Clone builds an REw and copies the base fields through CopyTo.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class REw : REj
	{
		public REw()
		{
			HashSizeValue = 384;
			try {
				RSn.x<HashAlgorithm>(this, 211, 167);
			} catch (Exception) {
			}
		}

		public override object Clone()
		{
			HashAlgorithm hashAlgorithm = new REw();
			CopyTo((REj)hashAlgorithm);
			REw rEW = (REw)hashAlgorithm;
			return rEW;
		}

		public override void Initialize()
		{
			base.Initialize();
			_stateSHA512[0] = 14680500436340154072uL;
			_stateSHA512[1] = 7105036623409894663uL;
			_stateSHA512[2] = 10473403895298186519uL;
			_stateSHA512[3] = 1526699215303891257uL;
			_stateSHA512[4] = 7436329637833083697uL;
			_stateSHA512[5] = 10282925794625328401uL;
			_stateSHA512[6] = 15784041429090275239uL;
			_stateSHA512[7] = 5167115440072839076uL;
		}
	}
}
