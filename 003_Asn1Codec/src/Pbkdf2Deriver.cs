/*
 * Derives key and IV bytes from a password and salt. Hash names containing "hmac" are delegated to
 * Pbkdf2KeyDerivation. Other hashes are chained: each round hashes the previous digest, the
 * password and the salt, then rehashes that result iterations-1 more times, until enough bytes are
 * collected. ComputeOutput fills the key first and the IV from the bytes that follow.
 */
#pragma warning disable 1591

using System;using System.Security;using System.Security.Permissions;using System.Security.Cryptography;

namespace  Asn1Codec{

internal sealed class Pbkdf2Deriver
{
private string password;
private byte[] salt;
private HashSettings settings;

public string GetHashName()
{return(string)settings.M;}
public void SetHashName(string name){settings.M=name;}

public string GetPassword()
{return password;}
public void SetPassword(string value){password=value;}

public byte[] GetSalt()
{return salt;}
public void SetSalt(byte[] value){salt=value;}

public void AppendFirstBlock(byte[] key,byte[] iv)
{ComputeOutput(1,key,iv,false);}

public void AppendBlock(int iterations,byte[] key,byte[] iv)
{ComputeOutput(iterations,key,iv,false);}

/// <summary>
/// Requests key.Length + iv.Length bytes in one derivation. With MD5, a 16-byte key and an 8-byte
/// IV take two rounds: the key gets bytes 0–15 and the IV bytes 16–23. A null key or IV is left out
/// of both the length and the copy.
/// </summary>
public void ComputeOutput(int iterations,byte[] key,byte[] iv,bool digestAfterPassword)
{int length=0;
	if(key!=null)length+=key.Length;
	if(iv!=null)length+=iv.Length;
	byte[] derived=DeriveKeyBytesCore(iterations,settings.M,password,salt,length,digestAfterPassword);
	int offset=0;
	if(key!=null){Buffer.BlockCopy(derived,offset,key,0,key.Length);offset+=key.Length;}
	if(iv!=null){Buffer.BlockCopy(derived,offset,iv,0,iv.Length);offset+=iv.Length;}
}

public static byte[] DeriveKeyBytes(int iterations,string hashName,string password,byte[] salt,int length)
{return DeriveKeyBytesCore(iterations,hashName,password,salt,length,false);}

/// <summary>
/// The "hmac" test is case-insensitive through ToLower. Pbkdf2KeyDerivation takes its length in
/// bits, hence length*8.
/// </summary>
public static byte[] DeriveKeyBytesCore(int iterations,string hashName,string password,byte[] salt,int length,bool digestAfterPassword)
{if(hashName.ToLower().IndexOf("hmac")>=0)
	{Pbkdf2KeyDerivation pbkdf2=new Pbkdf2KeyDerivation();
		pbkdf2.SetAlgorithmName(hashName);
		pbkdf2.SetKeyLength(length*8);
		pbkdf2.SetPassword(PemEncodingHelper.EncodeDefault(password));
		pbkdf2.SetIterations(iterations);
		pbkdf2.SetSalt(salt);
		return pbkdf2.DeriveKeyBytes();}

	HashAlgorithm hash=CryptoHelper.CreateHashAlgorithm(hashName);
	byte[] passwordBytes=EmptyBytes;
	if(password!=null&&password.Length>0)passwordBytes=PemEncodingHelper.EncodeDefault(password);
	if(salt==null)salt=EmptyBytes;
	byte[] output=new byte[length];
	byte[] digest=EmptyBytes;
	int read=0,written=0;
	while(written<length)
	{hash.Initialize();
		// The previous digest, which is empty in the first round, goes before the password by
		// default, or between the password and the salt when digestAfterPassword is set.
		if(!digestAfterPassword)hash.TransformBlock(digest,0,digest.Length,digest,0);
		hash.TransformBlock(passwordBytes,0,passwordBytes.Length,passwordBytes,0);
		if(digestAfterPassword)hash.TransformBlock(digest,0,digest.Length,digest,0);
		hash.TransformFinalBlock(salt,0,salt.Length);
		digest=hash.Hash;
		for(int i=1;i<iterations;i++)
		{hash.Initialize();digest=hash.ComputeHash(digest);}
		while(written<length&&read<digest.Length)output[written++]=digest[read++];
		// read resets so each new digest is consumed from its first byte. Bytes of the last digest
		// beyond length are discarded.
		read=0;}
	return output;
}

public Pbkdf2Deriver(){settings=new HashSettings();settings.M="MD5";password="";salt=new byte[0];}

private static byte[] EmptyBytes=new byte[0];
}
} //namespace Asn1Codec
