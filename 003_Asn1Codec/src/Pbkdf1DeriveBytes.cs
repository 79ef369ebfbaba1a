/*
 * Expands a seed into any number of bytes by hashing the seed followed by a 4-byte big-endian
 * counter that starts at zero. The digests are concatenated, and the last one is cut to fit. The
 * hash name defaults to SHA1, and setting it to null is rejected.
 */
#pragma warning disable 1591

using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace  Asn1Codec{
internal sealed class Pbkdf1DeriveBytes : KeyDerivationBase{
	private HashSettings settings = new HashSettings();

	public Pbkdf1DeriveBytes(){settings.M="SHA1";}

	public string  GetHashName(){return (string)settings.M;}
	
	public void SetHashName(string  value){
	if(value == null) {
		throw new ArgumentNullException("value");
	}settings.M=value;}
	public string HashName{get{return GetHashName();}set{SetHashName(value);}}
	
	public override byte[]GetBytes(byte[]rgbSeed,int cbReturn){if(rgbSeed==null)
	{throw new ArgumentNullException("rgbSeed");}
	if(cbReturn<0){throw new ArgumentOutOfRangeException("Argument cannot be neagtive (cbReturn).");}
		byte[] p = new byte[cbReturn];
		
		HashAlgorithm hash = CryptoHelper.CreateHashAlgorithm(settings.M);
		byte[] rgbCounter = new byte[4];
		int cb = hash.HashSize/8;
		// With SHA1 (20 bytes) and cbReturn 45, counters 0, 1 and 2 copy 20, 20 and 5 bytes. A
		// cbReturn of 0 skips the loop and returns an empty array.
		int iter = 0;for (int pos=0; pos < cbReturn; iter++) {
		rgbCounter[0] = (byte)(iter >> 24);rgbCounter[1] = (byte)(iter >> 16); rgbCounter[2] = (byte)(iter >> 8); rgbCounter[3] = (byte)(iter);
		// Hashing a copy keeps the caller's seed out of the output-buffer slot of TransformBlock.
		byte[] rgb = new byte[rgbSeed.Length];Buffer.BlockCopy(rgbSeed, 0, rgb, 0, rgbSeed.Length);
		hash.TransformBlock(rgb, 0, rgbSeed.Length, rgb, 0);hash.TransformFinalBlock(rgbCounter, 0, 4);
		// Initialize after reading Hash resets the algorithm so the next counter starts a fresh
		// digest.
		byte[] T = hash.Hash;hash.Initialize();
		if (cb > cbReturn - pos) {Buffer.BlockCopy(T, 0, p, pos, cbReturn - pos);}
		else {Buffer.BlockCopy(T, 0, p, pos, cb);}pos += cb;}
		return(byte[])p;}

	internal sealed class ValidationState{
		internal bool IsEnabled;
		internal bool IsReady;
		internal ValidationState(){}}
}
}  //namespace Asn1Codec
