/*
 * Holds a password, a salt and an iteration count. The password is kept in the T buffer of the
 * inherited IsOpen object and the salt in a private buffer. The constructors and Reset set an
 * iteration count of 2 unless one is passed. Clone copies the values into fresh buffers, and
 * Equals compares both buffers and the count.
 */
using System;

namespace Asn1Codec
{
	internal sealed class KeyDerivationParameters : ConnectionBase
	{
		internal class BufferState
		{
			internal byte[] Data;
			internal int Length;
			internal int Position;
			internal bool IsComplete;
		}

		private ByteBuffer2 salt;
		private int iterationCount;

		public KeyDerivationParameters()
		{
			// Each constructor creates IsOpen and its T buffer, because the password getter and
			// setter go through them.
			this.IsOpen = new Block16CipherTransform.PlaceholderI();
			this.IsOpen.T = new ByteBuffer2();
			this.salt = new ByteBuffer2();
			this.iterationCount = 2;
		}

		public KeyDerivationParameters(string password, string saltText)
		{
			this.IsOpen = new Block16CipherTransform.PlaceholderI();
			this.IsOpen.T = new ByteBuffer2();
			this.salt = new ByteBuffer2();
			this.IsOpen.T.i(password);
			this.salt.i(saltText);
			this.iterationCount = 2;
		}

		public KeyDerivationParameters(string password, string saltText, int iterations)
		{
			this.IsOpen = new Block16CipherTransform.PlaceholderI();
			this.IsOpen.T = new ByteBuffer2();
			this.salt = new ByteBuffer2();
			this.IsOpen.T.i(password);
			this.salt.i(saltText);
			this.iterationCount = iterations;
		}

		public string GetPassword()
		{
			return this.IsOpen.T.Q() as string;
		}

		public void SetPassword(string password)
		{
			this.IsOpen.T.i(password);
		}

		public string GetSalt()
		{
			return (string) this.salt.Q();
		}

		public void SetSalt(string saltText)
		{
			this.salt.i(saltText);
		}

		public int GetIterationCount()
		{
			return this.iterationCount;
		}

		public void SetIterationCount(int iterations)
		{
			this.iterationCount = iterations;
		}

		public void Reset()
		{
			this.IsOpen.T.K();
			this.salt.K();
			// Restores the same default of 2 that the constructors use.
			this.iterationCount = 2;
		}

		/// <summary>
		/// The clone gets its own password and salt buffers holding copies of the source's values.
		/// </summary>
		public override object Clone()
		{
			// MemberwiseClone carries over iterationCount. The buffers are then replaced, and a
			// null password or salt is skipped rather than written.
			KeyDerivationParameters copy = (KeyDerivationParameters)this.MemberwiseClone();
			copy.IsOpen = new Block16CipherTransform.PlaceholderI();
			copy.IsOpen.T = new ByteBuffer2();
			copy.salt = new ByteBuffer2();
			string password = this.GetPassword();
			if (password != null)
			{
				copy.IsOpen.T.i(password);
			}
			string saltText = this.GetSalt();
			if (saltText != null)
			{
				copy.salt.i(saltText);
			}
			return copy;
		}

		public override bool Equals(object value)
		{
			if (value is KeyDerivationParameters)
			{
				KeyDerivationParameters other = (KeyDerivationParameters)value;
				// Buffers compare through jk against the other's j() contents. A value of any
				// other type falls back to base.Equals.
				return other.IsOpen.T.jk(this.IsOpen.T.j()) && other.salt.jk(this.salt.j()) && other.iterationCount == this.iterationCount;
			}
			return base.Equals(value);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
