using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace Asn1Codec
{
	/// <summary>Provides support for computing hash and HMAC values.</summary>
	public class HashAlgorithmWrapper : IProgressListener2, IDisposable
	{
		void IProgressListener2.OnError(int code, string message) { this.NotifyStatus(code, message); }
		void IProgressListener2.OnProgress(long elapsed, int percentDone) { this.NotifyProgress(elapsed, percentDone); }
		/// <summary>Represents the SHA-1 hashing algorithm.</summary>
		public const int Sha1 = 0;
		/// <summary>Represents the SHA-224 hashing algorithm.</summary>
		public const int Sha224 = 1;
		/// <summary>Represents the SHA-256 hashing algorithm.</summary>
		public const int Sha256 = 2;
		/// <summary>Represents the SHA-384 hashing algorithm.</summary>
		public const int Sha384 = 3;
		/// <summary>Represents the SHA-512 hashing algorithm.</summary>
		public const int Sha512 = 4;
		/// <summary>Represents the MD2 hashing algorithm.</summary>
		public const int Md2 = 5;
		/// <summary>Represents the MD4 hashing algorithm.</summary>
		public const int Md4 = 6;
		/// <summary>Represents the MD5 hashing algorithm.</summary>
		public const int Md5 = 7;
		/// <summary>Represents the RIPEMD-160 hashing algorithm.</summary>
		public const int Ripemd160 = 8;
		/// <summary>Represents the MD5-SHA1 hashing algorithm.</summary>
		public const int Md5Sha1 = 9;
		/// <summary>Represents the HMAC MD5 algorithm.</summary>
		public const int HmacMd5 = 10;
		/// <summary>Represents the HMAC SHA1 algorithm.</summary>
		public const int HmacSha1 = 11;
		/// <summary>Represents the HMAC SHA224 algorithm.</summary>
		public const int HmacSha224 = 12;
		/// <summary>Represents the HMAC SHA256 algorithm.</summary>
		public const int HmacSha256 = 13;
		/// <summary>Represents the HMAC SHA384 algorithm.</summary>
		public const int HmacSha384 = 14;
		/// <summary>Represents the HMAC SHA512 algorithm.</summary>
		public const int HmacSha512 = 15;
		/// <summary>Represents the HMAC RIPEMD160 algorithm.</summary>
		public const int HmacRipemd160 = 16;
		/// <summary>Represents the SHA3_224 algorithm.</summary>
		public const int Sha3224 = 17;
		/// <summary>Represents the SHA3_256 algorithm.</summary>
		public const int Sha3256 = 18;
		/// <summary>Represents the SHA3_384 algorithm.</summary>
		public const int Sha3384 = 19;
		/// <summary>Represents the SHA3_512 algorithm.</summary>
		public const int Sha3512 = 20;
		/// <summary>Represents the SHA-512/224 hashing algorithm.</summary>
		public const int Sha512224 = 21;
		/// <summary>Represents the SHA-512/256 hashing algorithm.</summary>
		public const int Sha512256 = 22;
		/// <summary>
		/// Every public member except Dispose and SetListener calls through this field without a
		/// null check. They therefore work only after a successful constructor and before Dispose.
		/// </summary>
		private HashTransform transform;
		/// <summary>
		/// The listener is kept inside this state object, not in a plain field. NotifyStatus and
		/// NotifyProgress read it from here on every event.
		/// </summary>
		private EntitySetInfo.EntitySetState listenerState;

		/// <summary>Initializes a new instance of the HashAlgorithmWrapper class that uses the SHA-256 one way hashing algorithm.</summary>
		public HashAlgorithmWrapper() : this((EntitySetOwner)null)
		{
		}

		/// <summary>Initializes a new instance of the HashAlgorithmWrapper class that reports events to the specified listener.</summary>
		/// <param name="listener">The listener that receives events.</param>
		public HashAlgorithmWrapper(EntitySetOwner listener)
		{
			// The state object must exist before the listener is stored, because the next lines
			// assign through it.
			listenerState = new EntitySetInfo.EntitySetState();
			transform = null;
			object empty = null;
			// The listener slot is cleared first and then set. A null or non-matching listener
			// therefore leaves the slot null and events are dropped.
			listenerState.Entity = empty as EntitySetOwner;
			listenerState.Entity = listener;
			try
			{
				// The wrapper is passed twice, so the transform reports its events back through
				// NotifyStatus and NotifyProgress.
				transform = new HashTransform(this, this);
				// 2 is Sha256, which is the default the parameterless constructor documents.
				transform.SetAlgorithmId(2);
				transform.SetFinishedFlag(true);
				transform.SetOutputText("");
				// Empty key and IV arrays are set so that the getters return an empty array rather
				// than nothing before the caller sets a value.
				transform.AppendRaw(new byte[0]);
				transform.AppendOutput(new byte[0]);
			}
			catch (OpmlException)
			{
				// Ignore error
			}
		}

		/// <summary>Dispose of API component resources.</summary>
		public void Dispose()
		{
			// The null check makes a second Dispose call do nothing.
			if (transform != null)
			{
				transform.Dispose();
				// After this, every member that uses transform throws a NullReferenceException.
				transform = null;
			}
		}

		/// <summary>Registers a listener for events and messages.</summary>
		/// <param name="listener">The listener that receives events.</param>
		public void SetListener(EntitySetOwner listener)
		{
			listenerState.Entity = listener;
		}

		/// <summary>Returns the hashing algorithm to use.</summary>
		/// <returns>The hashing algorithm currently in use.</returns>
		public int GetAlgorithmId()
		{
			// The value is returned as stored and is not checked against the constants above;
			// GetAlgorithmName does that check.
			int algorithm = transform.GetSyncRoot();
			return algorithm;
		}

		/// <summary>Gets the name of the algorithm in use.</summary>
		/// <returns>One of the following string values: 
		/// SHA1
		/// SHA224
		/// SHA256
		/// SHA384
		/// SHA512
		/// MD2
		/// MD4
		/// MD5
		/// RIPEMD160
		/// MD5SHA1
		/// HMACMD5
		/// HMACSHA1
		/// HMACSHA224
		/// HMACSHA256
		/// HMACSHA384
		/// HMACSHA512
		/// HMACRIPEMD160
		/// SHA3_224
		/// SHA3_256
		/// SHA3_384
		/// SHA3_512
		/// SHA512_224
		/// SHA512_256</returns>
		public string GetAlgorithmName()
		{
			try
			{
				int algorithm = this.GetAlgorithmId();
				// An id outside 0 to 22 falls through the switch to the throw below.
				switch (algorithm)
				{
				case Sha1:
					return "SHA1";
				case Sha224:
					return "SHA224";
				case Sha256:
					return "SHA256";
				case Sha384:
					return "SHA384";
				case Sha512:
					return "SHA512";
				case Md2:
					return "MD2";
				case Md4:
					return "MD4";
				case Md5:
					return "MD5";
				case Ripemd160:
					return "RIPEMD160";
				case Md5Sha1:
					return "MD5SHA1";
				case HmacMd5:
					return "HMACMD5";
				case HmacSha1:
					return "HMACSHA1";
				case HmacSha224:
					return "HMACSHA224";
				case HmacSha256:
					return "HMACSHA256";
				case HmacSha384:
					return "HMACSHA384";
				case HmacSha512:
					return "HMACSHA512";
				case HmacRipemd160:
					return "HMACRIPEMD160";
				case Sha3224:
					return "SHA3_224";
				case Sha3256:
					return "SHA3_256";
				case Sha3384:
					return "SHA3_384";
				case Sha3512:
					return "SHA3_512";
				case Sha512224:
					return "SHA512_224";
				case Sha512256:
					return "SHA512_256";
				}
				// This is thrown inside the try so that the catch below wraps it. Callers only
				// ever see CryptoWrapperException for an invalid id.
				throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", algorithm, "' is invalid.", '}', 't'));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the algorithm in use.</summary>
		/// <param name="algorithm">
		/// One of the following Int32 values: 
		/// SHA1 = 0,
		/// SHA224 = 1,
		/// SHA256 = 2,
		/// SHA384 = 3,
		/// SHA512 = 4,
		/// MD2 = 5,
		/// MD4 = 6,
		/// MD5 = 7,
		/// RIPEMD160 = 8,
		/// MD5SHA1 = 9,
		/// HMACMD5 = 10,
		/// HMACSHA1 = 11,
		/// HMACSHA224 = 12,
		/// HMACSHA256 = 13,
		/// HMACSHA384 = 14,
		/// HMACSHA512 = 15,
		/// HMACRIPEMD160 = 16,
		/// SHA3_224 = 17,
		/// SHA3_256 = 18,
		/// SHA3_384 = 19,
		/// SHA3_512 = 20,
		/// SHA512_224 = 21,
		/// SHA512_256 = 22
		/// </param>
		public void SetAlgorithmId(int algorithm)
		{
			try
			{
				// Range checking, if any, happens in the transform. Its OpmlException is converted
				// to CryptoWrapperException like every other setter here.
				transform.SetAlgorithmId(algorithm);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the algorithm in use by its name.</summary>
		/// <param name="name">
		/// One of the following string values: 
		/// SHA1
		/// SHA224
		/// SHA256
		/// SHA384
		/// SHA512
		/// MD2
		/// MD4
		/// MD5
		/// RIPEMD160
		/// MD5SHA1
		/// HMACMD5
		/// HMACSHA1
		/// HMACSHA224
		/// HMACSHA256
		/// HMACSHA384
		/// HMACSHA512
		/// HMACRIPEMD160
		/// SHA3_224
		/// SHA3_256
		/// SHA3_384
		/// SHA3_512
		/// SHA512_224
		/// SHA512_256
		/// </param>
		public void SetAlgorithmName(string name)
		{
			try
			{
				// A null name is rejected here before normalization, with its own message.
				if (name == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Lookup uses the normalized form, not the caller's text. A value that does not
				// normalize to a string skips the table and is reported as invalid.
				object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 702, 744);
				if (normalized is string)
				{
					// The name table is built once, on first use, and then shared through a static
					// cache by every instance.
					if (EnumCache.lkb == null)
					{
						// The capacity of 23 matches the 23 entries added below. Dictionary.Add
						// throws on a duplicate key, so each name may appear only once.
						Dictionary<string, int> values = new Dictionary<string, int>(23);
						values.Add("SHA1", Sha1);
						values.Add("SHA224", Sha224);
						values.Add("SHA256", Sha256);
						values.Add("SHA384", Sha384);
						values.Add("SHA512", Sha512);
						values.Add("MD2", Md2);
						values.Add("MD4", Md4);
						values.Add("MD5", Md5);
						values.Add("RIPEMD160", Ripemd160);
						values.Add("MD5SHA1", Md5Sha1);
						values.Add("HMACMD5", HmacMd5);
						values.Add("HMACSHA1", HmacSha1);
						values.Add("HMACSHA224", HmacSha224);
						values.Add("HMACSHA256", HmacSha256);
						values.Add("HMACSHA384", HmacSha384);
						values.Add("HMACSHA512", HmacSha512);
						values.Add("HMACRIPEMD160", HmacRipemd160);
						values.Add("SHA3_224", Sha3224);
						values.Add("SHA3_256", Sha3256);
						values.Add("SHA3_384", Sha3384);
						values.Add("SHA3_512", Sha3512);
						values.Add("SHA512_224", Sha512224);
						values.Add("SHA512_256", Sha512256);
						EnumCache.lkb = values;
					}
					int algorithm;
					// A found name is applied through SetAlgorithmId, so the same checks run as
					// for a numeric id.
					if (EnumCache.lkb.TryGetValue((string)normalized, out algorithm))
					{
						SetAlgorithmId(algorithm);
						return;
					}
				}
				// The message quotes the caller's original name, not the normalized one.
				throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", name, "' is invalid.", 'ϥ', 969));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public bool IsEnabled()
		{
			return transform.GetError();
		}

		public void SetEnabled(bool enabled)
		{
			try
			{
				// A failure from the transform is wrapped, like in all the setters.
				transform.SetFinishedFlag(enabled);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public byte[] GetDigest()
		{
			return transform.IsSecurityBypassed();
		}

		public string GetPassword()
		{
			return transform.IsWindowsPlatform();
		}

		public void SetPassword(string password)
		{
			try
			{
				// A null password is passed through unchanged.
				transform.SetOutputText(password);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Returns the secret key.</summary>
		/// <returns>The secret key that was set.</returns>
		public byte[] GetKey()
		{
			return transform.IsRunningOnMono();
		}

		/// <summary>Sets the secret key.</summary>
		/// <param name="key">The secret key.</param>
		public void SetKey(byte[] key)
		{
			try
			{
				// This replaces the key that the constructor set to an empty array.
				transform.AppendRaw(key);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the secret key from a part of an array.</summary>
		/// <param name="buffer">The array that holds the secret key.</param>
		/// <param name="offset">The zero-based position in the array at which the key begins.</param>
		/// <param name="count">The number of bytes to take from the array.</param>
		public void SetKeySegment(byte[] buffer, int offset, int count)
		{
			try
			{
				// BufferHelper.F takes count bytes starting at offset, for example offset 4 and
				// count 16 copy buffer[4..19]. Invalid ranges are handled in that helper.
				transform.AppendRaw(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the secret key from a string.</summary>
		/// <param name="text">The secret key.</param>
		public void SetKeyText(string text)
		{
			try
			{
				// The text is turned into bytes with the transform's current charset. The same
				// string can give different key bytes if the charset changes.
				transform.AppendRaw(TextBytes.F(text, transform.GetCharset()));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public byte[] GetIv()
		{
			return transform.GetTimeout2();
		}

		public void SetIv(byte[] iv)
		{
			try
			{
				// The IV shares storage with what GetIv reads back through GetTimeout2.
				transform.AppendOutput(iv);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <param name="buffer">The array that holds the value.</param>
		/// <param name="offset">The zero-based position in the array at which the value begins.</param>
		/// <param name="count">The number of bytes to take from the array.</param>
		public void SetIvSegment(byte[] buffer, int offset, int count)
		{
			try
			{
				// The offset and count rules are the same as in SetKeySegment.
				transform.AppendOutput(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetIvText(string text)
		{
			try
			{
				// The text is encoded with the transform's charset, as in SetKeyText.
				transform.AppendOutput(TextBytes.F(text, transform.GetCharset()));
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public void Reset()
		{
			try
			{
				// Reset only forwards to the transform; any state it clears is managed there.
				transform.HashStream();
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Returns the output as a string in the specified encoding.</summary>
		/// <param name="encoding">The encoding of the returned string.</param>
		/// <returns>The output in the specified encoding.</returns>
		public string ComputeHash(string encoding)
		{
			try
			{
				// A result that is not a string comes back as null, because of the as cast.
				IEnumerable result = transform.QueryProperty(encoding);
				return result as string;
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Computes the hash or HMAC value of the input.</summary>
		/// <param name="input">The input bytes.</param>
		/// <param name="useHmac">Whether to use the HMAC method.</param>
		/// <returns>The hash or HMAC value.</returns>
		public byte[] ComputeHashOf(byte[] input, bool useHmac)
		{
			try
			{
				// useHmac picks between a plain hash and a keyed HMAC; the HMAC form uses the key
				// set through the SetKey methods.
				object result = transform.TransformBlock(input, useHmac);
				return result as byte[];
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		public void Finish()
		{
			try
			{
				// Finish delegates to the transform's Reset, not to this class's Reset method.
				transform.Reset();
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Sets the input stream.</summary>
		/// <param name="input">The input stream.</param>
		public void HashStream(Stream input)
		{
			try
			{
				// The stream must be a StreamAdapter. Any other Stream throws
				// InvalidCastException, which is not an OpmlException and so escapes unwrapped.
				transform.SetDataStream((StreamAdapter)input);
			}
			catch (OpmlException ex)
			{
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>Passes a status event to the listener.</summary>
		/// <param name="code">The event code.</param>
		/// <param name="message">The event message.</param>
		public virtual void NotifyStatus(int code, string message)
		{
			// With no listener registered, the event is dropped without error.
			if (listenerState.Entity != null)
			{
				listenerState.Entity.OnProgress(code, message);
			}
		}

		/// <summary>Passes a progress event to the listener.</summary>
		/// <param name="elapsed">The elapsed amount.</param>
		/// <param name="percentDone">The percent completed.</param>
		public virtual void NotifyProgress(long elapsed, int percentDone)
		{
			// The code and message of a status event and the values of a progress event are passed
			// on unchanged.
			if (listenerState.Entity != null)
			{
				listenerState.Entity.OnByteCount(elapsed, percentDone);
			}
		}
	}
	/// <summary>Base class for crypto event sinks.</summary>
	public abstract class CryptoEventSinkBase : CryptoEventSink
	{
		protected CryptoEventSinkBase()
		{
		}

		/// <summary>Handles status events.</summary>
		/// <param name="code">The event code.</param>
		/// <param name="message">The event message.</param>
		public virtual void OnStatus(int code, string message)
		{
		}

		/// <summary>Handles progress events.</summary>
		/// <param name="elapsed">The elapsed amount.</param>
		/// <param name="percentDone">Percent completed.</param>
		public virtual void OnProgress(long elapsed, int percentDone)
		{
		}
	}
}
