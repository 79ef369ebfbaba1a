/*
 * Builds an EC private key from an SSH-style buffer. It skips two ReadInt32 values, reads the
 * curve name, maps it to an OID for the domain parameters, reads the private value and validates.
 * A read failure in either try block surfaces as an incorrect-password error.
 */
using System;

namespace Asn1Codec 
{
	internal sealed class OpenSshKey : EcKeyBase 
	{
		public OpenSshKey(byte[] data, string provider) 
		{
			object oid = null;
			object reader = null;
			object message;
			try 
			{
				reader = new PacketBuffer(data);
				(reader as PacketBuffer).ReadInt32();
				(reader as PacketBuffer).ReadInt32();
				// An unrecognised curve name gives a null OID here rather than an exception, so
				// the failure shows up later, outside this try block.
				oid = EcKeyBase.CurveNameToOid((reader as PacketBuffer).ReadDefaultString());
			} 
			catch (System.Exception) 
			{
				message = (object)"Error decoding key: password was incorrect.";
				throw new MimeCodecException(280, message as String);
			}
			this.DomainParameters = EcKeyBase.GetDomainParameters(oid as String);
			try 
			{
				PrivateValue = new BigNumber(1, (reader as PacketBuffer).ReadBitField());
			} 
			catch (System.Exception) 
			{
				message = (object)"Error decoding key: password was incorrect.";
				throw new MimeCodecException(280, message as String);
			}
			ValidateKey(provider);
		}

        sealed internal class KeyPartInfo
        {
            internal execmodel.IOperator Operator;
            internal string Name;
            internal int[] Indexes;
        }
	}
}
