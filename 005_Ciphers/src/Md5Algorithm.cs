/*
 * Binds KeyedHashBase to the "MD5" hash with a 64-byte block, with or without an initial key; the
 * parameterless form passes a null key, which SetKey turns into an empty one. Md5State only holds
 * fields.
 */
namespace Ciphers
{
    internal sealed class Md5Algorithm : KeyedHashBase
    {
        public Md5Algorithm() : this((byte[])null)
        {
        }
        
        
        public Md5Algorithm(byte[] key) : base("MD5", key)
        {
		}

        internal sealed class Md5State
        {
            internal KeyValueMap<string, ValueTypeDetector> Lookup;
            internal string Name;
            internal string[] Parts;
            internal bool IsValid;
            internal bool Enabled;
            internal bool Closed;
            internal bool Finished;
            
            internal Md5State()
            {
            }
        }
    }
}
