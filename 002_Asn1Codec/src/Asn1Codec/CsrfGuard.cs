using MelmeTro;
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Holds the per-request sequence state and the cipher suite whose keys, IV and MAC key are
	/// read and set through it.
	/// </summary>
	internal sealed class CsrfGuard
	{
		public void SetTokenFromId(int c)
		{
			token = CipherSuite.GetSuiteById(c);
		}

		public void SetToken(CipherSuite c)
		{
			// Stores a clone, so later changes to the caller's suite do not reach this guard.
			token = c.CloneSuite();
		}

		public int GetCounter()
		{
			int result = state.Index;
			return result;
		}

		public void SetCounter(int c)
		{
			CsrfGuard rb = this;
			int y = c;
			rb.state.Index = y;
		}

		public void Reset()
		{
			CsrfGuard rb = this;
			bool h = true;
			rb.state.Flag = h;
			CsrfGuard rb2 = this;
			long i = 0L;
			rb2.state.Offset = i;
		}

		public bool GetFlag()
		{
			bool h = state.Flag;
			return h;
		}

		/// <summary>
		/// Post-increment: returns the current offset, then advances it; after Reset the first call
		/// returns 0.
		/// </summary>
		public long NextSequence()
		{
			CsrfGuard rb = this;
			long result;
			long i;
			long num = (i = state.Offset) + 1L;
			rb.state.Offset = num;
			result = i;
			return result;
		}

		public void ProtectData(byte[] c)
		{
			token.SetHashKey(c);
		}

		public void ProtectDataWithKey(byte[] c, byte[] e)
		{
			token.SetKeys(c, e);
		}

		public byte[] UnprotectData()
		{
			object obj = token.GetIvBytes();
			byte[] result = obj as byte[];
			return result;
		}

		public void SetPayload(byte[] c)
		{
			token.SetMacKeyBytes(c);
		}

		public byte[] GetPayload()
		{
			object obj = token.GetMacKeyBytes();
			return (byte[])obj;
		}

		public CsrfGuard()
		{
			CsrfGuard rb = this;
			state = new MelmeTro.includes.preventCSRF_mirorel.RequestState();
			bool h = false;
			rb.state.Flag = h;
			CsrfGuard rb2 = this;
			long i = 0L;
			rb2.state.Offset = i;
		}

		public CipherSuite token;

		private MelmeTro.includes.preventCSRF_mirorel.RequestState state;
	}
}
