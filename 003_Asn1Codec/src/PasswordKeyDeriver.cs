/*
 * Derives key material from a password and salt by repeatedly hashing a 64-byte diversifier
 * followed by the salt and password, each padded to 64-byte multiples. The three public fill
 * methods differ only in the diversifier byte (1, 2 or 3), so the same password and salt give a
 * distinct output for each. The hash defaults to MD5 and the password and salt to empty; set them
 * through the accessors before deriving.
 */
#pragma warning disable 1591


using System;using System.IO;using System.Text;using System.Security.Cryptography;using System.Collections;
using System.Collections.Generic;using System.Security;
namespace  Asn1Codec{

[Serializable()]
internal sealed partial class PasswordKeyDeriver{private const int BlockLength=64;private string hashName;

public string  GetHashName(){return(string)hashName;}public void  SetHashName(string  name){hashName=name;}public string  GetPassword()
{return(string)v.r;}
public void  SetPassword(string  password){v.r=(string)password;}

public byte[]  GetSalt()
{return (byte[])v.O;}
public void SetSalt(byte[] salt){v.O=(byte[])salt;}

public byte[]DeriveKeyFill1(int  iterations,int  keyLength){byte[] diversifier=new byte[BlockLength];for(int
i=0;i<BlockLength;i++)diversifier[i]=1;return this.DeriveKey(iterations,(byte[])diversifier,keyLength);}

public byte[]DeriveKeyFill2(int  iterations,int  keyLength)
{byte[] diversifier=new byte[BlockLength];for(int i=0;i<BlockLength;i++)diversifier[i]=2;return this.DeriveKey(iterations,diversifier,keyLength);}

public byte[]DeriveKeyFill3(int  iterations,int  keyLength)
{byte[] diversifier=new byte[BlockLength];for(int  i=0;i<BlockLength;i++)diversifier[i]=3;return this.DeriveKey(iterations,diversifier,keyLength);}

	private byte[]DeriveKey(int  iterations,byte[]  diversifier,int  keyLength)
	{byte[]passwordBytes,block;
		HashAlgorithm hash=CryptoBridge.CreateHashAlgorithm(hashName);int  hashLength=hash.HashSize/8;
		// The salt is repeated to fill whole 64-byte blocks. An 8-byte salt is copied eight times
		// into 64 bytes, and a 70-byte salt fills 128 bytes. An empty salt contributes nothing.
		byte[]saltBlock=new byte[0];if(this.v.O!=null&&this.v.O.Length!=0){saltBlock=new byte[BlockLength*(int)Math.Ceiling(this.v.O.Length
		/(double)64)];for(int  k=0;k<saltBlock.Length;k++)saltBlock[k]=this.v.O[k%this.v.O.Length];}
		
		byte[]passwordBlock=null;passwordBytes=this.GetPasswordBytes();
		if(passwordBytes==null||passwordBytes.Length==0){passwordBlock=new byte[0];}
		else
		{passwordBlock=new byte[BlockLength*(int)Math.Ceiling(passwordBytes.Length/(double)(64))];
		for(int  n=0;n<passwordBlock.Length;n++)passwordBlock[n]=passwordBytes[n%passwordBytes.Length];}
		
		System.IO.MemoryStream stream=new System.IO.MemoryStream();
		stream.Write(saltBlock,0,saltBlock.Length);stream.Write(passwordBlock,0,passwordBlock.Length);
		// blockCount rounds up so the concatenated digests cover keyLength. For example, MD5 with
		// 24 requested bytes needs ceil(24/16) = 2 digests, giving 32 bytes that are later cut to
		// 24. A keyLength of 0 yields an empty key.
		byte[]input=stream.ToArray();int blockCount=(int)Math.Ceiling((double)keyLength/hashLength);byte[]result=new byte[0];
		for(int n=0;n<blockCount;n++)
		{hash.Initialize();hash.TransformBlock(diversifier,0,diversifier.Length,diversifier,0);
			hash.TransformFinalBlock(input,0,input.Length);
		block=hash.Hash;
		for(int o=1;o<iterations;o++)
		{hash.Initialize();block=hash.ComputeHash(block,0,block.Length);
		}
		// The round's final digest is repeated cyclically to 64 bytes; a 16-byte MD5 digest
		// appears four times.
		byte[] expanded=new byte[BlockLength];
		for(int x=0;x<expanded.Length;x++)
		{expanded[x]=block[x%block.Length];
		}

		// Each 64-byte chunk of input is replaced in place by chunk + expanded + 1. The addition
		// is big-endian, carrying leftward, and x starting at 1 supplies the +1. A carry out of
		// the first byte is dropped, so the next round hashes different input. Input is always a
		// multiple of 64 bytes, so no tail is skipped.
		for(int o=0;o<input.Length/BlockLength;o++)
		{int x=1;
		for(int z=BlockLength-1;z>=0;z--)
		{x+=(input[o*BlockLength+z]&0xff)+(expanded[z]&0xff);input[o*BlockLength+z]=(byte)x;x>>=8;}}byte[]previous=new byte[0];
		previous=TextCodec3.CopyBytesOrEmpty(result);
		byte[] combined=new byte[previous.Length+block.Length];
		Buffer.BlockCopy(previous,0,combined,0,previous.Length);
		System.Array.Copy(block,0,combined,previous.Length,block.Length);result=combined;}
		
		stream=new MemoryStream();stream.Write(result,0,result.Length);byte[] key=new byte[keyLength];System.Array.Copy(stream.ToArray(),0,key,0,keyLength);return key;
		
		}

	private byte[]GetPasswordBytes()
	{byte[]bytes;if(this.v.r.Length==0){return new byte[0];}
		else{bytes=new byte[(this.v.r.Length+1)*2];
		Encoding.Unicode.GetBytes(this.v.r,0,this.v.r.Length,bytes,0);
		return bytes;}}

	public PasswordKeyDeriver(){hashName="MD5";v.r="";v.O=new byte[0];}

	internal sealed class DerivedState
	{internal Formatter Context;
		internal byte[] Buffer;
		internal int Count;
		internal DerivedState(){}}
}
} //namespace Asn1Codec
