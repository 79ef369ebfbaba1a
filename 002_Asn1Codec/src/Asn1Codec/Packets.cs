/*
 * Reads, builds and writes OpenPGP packets. PacketFactory maps a header octet to a packet object
 * by tag and splits a byte range or a stream into packets. Along the way it handles old- and
 * new-format headers, partial body lengths and bodies left in the stream. It also writes a packet
 * list back out with fresh headers. TypedValuePacket keeps one value of a declared kind in its
 * body and checks that kind on every accessor, and small subclasses fix a tag and a kind.
 * EncryptedSessionKeyPacket carries a public-key encrypted session key, and its encrypt and
 * decrypt methods convert between the session key (with its algorithm octet and checksum) and one
 * or two MPIs using RSA or ElGamal.
 */
using System;
using System.Security.Cryptography;
using System.Collections;

namespace Asn1Codec
{
	internal partial class TypedValuePacket : OpenPgpPacket 
	{
		/// <summary>
		/// Value kind codes. A packet gets its kind once through SetType or SetTypeWithFlag, and
		/// each accessor passes its own code to CheckValueType, so calling an accessor of another
		/// kind throws. EncryptedSessionKeyPacket also compares codes 1 to 3 against its public-key
		/// algorithm number.
		/// </summary>
		protected internal const int TypeNone = 0;	// none
		protected internal const int TypeString = 1;	// string
		protected internal const int TypeTime = 2;	// time
		protected internal const int TypeKeyId = 3;	// id
		protected internal const int TypeBytes = 4;	// binary
		protected internal const int TypeBool = 5;	// bool
		protected internal const int TypeSeconds = 6;	// time seconds
		/// <summary>
		/// Starts as TypeNone, which no accessor accepts, so every accessor throws until a kind is
		/// set.
		/// </summary>
		private int valueType;	//The value type of the value
		/// <summary>
		/// Number of tab characters ToString writes before the value line; 1 unless changed.
		/// </summary>
		protected internal int indentCount;	//The indent level

		public TypedValuePacket() : base() 
		{
			// Sink is a scratch buffer that Reset refills on every call.
			Sink = new ByteBuffer3();
			valueType = TypeNone;
			indentCount = 1;
		}
		
		
		/// <summary>
		/// Here SetLength receives the packet tag number, and the value kind is stored after it.
		/// </summary>
		public void SetType(int tag, int type)
		{
			SetLength(tag);
			valueType = type;
		} //END && (SetType)

		/// <summary>
		/// Same as SetType, but the flag goes to SetLengthAndFlag together with the tag.
		/// </summary>
		public void SetTypeWithFlag(int tag, int type, bool flag)
		{
			SetLengthAndFlag( tag, flag );
			valueType = type;
		}//END && (SetTypeWithFlag)

		/// <summary>
		/// For string packets, encodes the stored body from offset 0 for base.GetLength() bytes
		/// into Sink and returns Sink's text. Earlier results are not kept in Sink.
		/// </summary>
		public string Reset()
		{
			CheckValueType( TypeString );
			Sink.l();
			CryptoHelper4.AppendEncodedBytes( Sink, GetRoot(), 0, base.GetLength() );
			return Sink.o();
		}//END && (Reset)
		
		/// <summary>
		/// Encodes into a fresh temporary buffer and appends only its used bytes; every write
		/// method in this class ends with ClearState.
		/// </summary>
		public void WriteString(string value) 
		{
			object buffer = new ByteBuffer3();
			CheckValueType( TypeString );
			CryptoHelper4.AppendEncodedString( buffer as ByteBuffer3, value );
			Append( ( buffer as ByteBuffer3 ).r(), ( ( ByteBuffer3 )buffer ).Q() );
			ClearState();
		}//End && (WriteString)
		
		/// <summary>
		/// For time packets, rewinds the read position and reads a timestamp from the body.
		/// </summary>
		public long GetLength()
		{
			CheckValueType(TypeTime);
			ResetPosition();
			// An empty body falls back to the value from CryptoHelper4.UnixTimeNow.
			return HasMoreData() ? ReadTimestamp() : CryptoHelper4.UnixTimeNow();
		}//END && (GetLength)

		/// <summary>
		/// Encodes the value with OpenPgpPacket.WriteTimestamp into a temporary buffer, then
		/// appends it.
		/// </summary>
		public void WriteTime(long value) 
		{
			object buffer = new ByteBuffer3();
			CheckValueType( TypeTime );
			OpenPgpPacket.WriteTimestamp( ( ByteBuffer3 )buffer, value );
			Append( ( ( ByteBuffer3 )buffer ).r(), ( buffer as ByteBuffer3 ).Q() );
			ClearState();
		}//End && (WriteTime)
		

		/// <summary>
		/// For seconds packets, rewinds and reads the first 4 body octets as one integer;
		/// WriteSeconds writes exactly 4 octets, so the two match.
		/// </summary>
		public int StartReading()
		{
			CheckValueType( TypeSeconds );
			ResetPosition();
			return ReadOctets( 4 );
		}//END && (StartReading)
		
		/// <summary>
		/// Always writes a 4-octet number through WriteNumber, whatever the value's size.
		/// </summary>
		public void WriteSeconds(int value)
		{
			object buffer = new ByteBuffer3();		
			CheckValueType( TypeSeconds );
			OpenPgpPacket.WriteNumber( ( ByteBuffer3 )buffer, value, 4 );
			Append( ( buffer as ByteBuffer3 ).r(), ( buffer as ByteBuffer3 ).Q() );
			ClearState();
		}//END && (WriteSeconds)
		
		
		/// <summary>
		/// Returns the body array itself with no length; ToString prints 8 bytes of it.
		/// </summary>
		public byte[] ReadKeyId()
		{
			CheckValueType( TypeKeyId );
			return GetRoot();
		}//END && (ReadKeyId)
		
		
		/// <summary>
		/// Appends the first length bytes of data as the key id.
		/// </summary>
		public void WriteKeyId(byte[] data, int length)
		{
			CheckValueType( TypeKeyId );
			Append( data, length );
			ClearState();
		}
		
		
		/// <summary>
		/// Returns the body array; ToString pairs it with ReadPacket for the count of bytes to
		/// print.
		/// </summary>
		public byte[] ReadBytes()
		{
			CheckValueType( TypeBytes );
			return (object)GetRoot() as byte[];
		}
		
		
		/// <summary>
		/// For byte packets, returns the body length from the base GetLength.
		/// </summary>
		public int ReadPacket()
		{
			CheckValueType( TypeBytes );
			return base.GetLength();
		}//END && (ReadPacket)
		
		public void WriteBytes(byte[] data, int length)
		{
			CheckValueType( TypeBytes );
			Append( data, length );
			ClearState();
		}//END && (WriteBytes)
		
		
		/// <summary>
		/// True only when the body has at least one byte and its first byte is above zero. An empty
		/// body gives false, and a body starting 0x02 gives true.
		/// </summary>
		public bool HasSubpacketFlag()
		{
			CheckValueType( TypeBool );
			bool tr = base.GetLength() >= 1 && GetRoot()[0] > 0;
			return tr;
		}//END && (HasSubpacketFlag)

		
		/// <summary>
		/// Stores exactly one byte, 1 for true and 0 for false, which HasSubpacketFlag reads back.
		/// </summary>
		public void WriteBool(bool value)
		{
			object buffer = new ByteBuffer3();
			( buffer as ByteBuffer3 ).P( (byte)( value ? 1 : 0 ) );
			CheckValueType( TypeBool );
			Append( ( ( ByteBuffer3 )buffer ).r(), 1 );
			ClearState();
		}//END && (WriteBool)
		
		
		/// <summary>
		/// Throws error 111 when the requested kind differs from the stored one.
		/// </summary>
		private void CheckValueType(int type) 
		{
			if(valueType != type) {
				throw new OpmlException(111, "The value type is not match.");
			}
		}//END && (CheckValueType)
		
		/// <summary>
		/// Builds on the base text, then adds a new line, indentCount tabs and the value in a
		/// per-kind format. Time is shown as a date, seconds as a number, and a key id as 8 bytes.
		/// An unknown kind prints a note instead of throwing.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Builder.l("\r\n");
			for(int level = indentCount; level > 0; level--) {
				Builder.Y('\t');
			}
			switch(valueType) {
			case TypeString:
				Builder.l("String: ");
				Builder.l(Reset());
				break;
			case TypeTime:
				Builder.l("Time: ");
				CryptoHelper4.AppendFormattedDate(GetLength(), "dd-MMM-yyyy HH:mm:ss", Builder);
				break;
			case TypeSeconds:
				Builder.l("Time(seconds): ");
				Builder.d(StartReading());
				break;
			case TypeKeyId:
				Builder.l("KeyId: ");
				CryptoHelper4.AppendEncodedData(ReadKeyId(), 8, Builder);
				break;
			case TypeBytes:
				Builder.l("Bytes: ");
				CryptoHelper4.AppendEncodedData(ReadBytes(), ReadPacket(), Builder);
				break;
			case TypeBool:
				Builder.l("Bool: ");
				Builder.l(HasSubpacketFlag() ? "True" : "False");
				break;
			default:
				Builder.l("Unknown value type!!!");
				break;
			}
			return Builder.o();
		}// END && ToString
		
	}//End of TypedValuePacket
	

	/// <summary>
	/// Tag 13 packet holding a string; its GetLength hides the base one and returns the user id
	/// text.
	/// </summary>
	internal sealed class UserIdPacket : TypedValuePacket
	{
		public UserIdPacket() : base() 
		{
			SetType( 13, TypedValuePacket.TypeString );
		}//END && (UserIdPacket)
		
		
		public string GetLength()
		{
			return Reset();
		}//END && (GetLength)
		
		
		public void WriteUserId(string userId) {
			WriteString(userId);
		}//END && (WriteUserId)
		
	}//End of UserIdPacket
	
	
	/// <summary>
	/// Tag 10 packet with no typed value.
	/// </summary>
	internal sealed class MarkerPacket : OpenPgpPacket 
	{
		public MarkerPacket() : base()
		{
			SetLength(10);
		}//END && (MarkerPacket)

		/// <summary>
		/// Assigns the given proxy to the request's Proxy property.
		/// </summary>
		internal static void SetProxy<T0, T1>(T0 request, T1 proxy, int key1, int key2) where T0 : System.Net.WebRequest where T1 : System.Net.IWebProxy
		{
			request.Proxy = proxy;
		}

		internal sealed class ProxyScratch
		{
			internal int position;

			internal int length;

			internal int offset;

			internal int count;

			internal ProxyScratch()
			{
			}
		}

	}//End of MarkerPacket
	
	
	/// <summary>
	/// Tag 12 packet whose value is raw bytes.
	/// </summary>
	internal sealed class OpaquePacket : TypedValuePacket
	{
		public OpaquePacket() : base() 
		{
			SetType( 12, TypedValuePacket.TypeBytes );
		}//END && (OpaquePacket)
	}//End of OpaquePacket
	
	
	internal sealed partial class DsaKeyPacket : OpenPgpPacket
	{
		/// <summary>
		/// Registers tag 17 through SetLength; no value accessors are added.
		/// </summary>
		public DsaKeyPacket() : base()
		{
			SetLength(17);
		}//END && (DsaKeyPacket)

		/// <summary>
		/// Completes an asynchronous ReceiveFrom, returning the byte count and setting endPoint to
		/// the sender.
		/// </summary>
		internal static int ReceiveFromSocket<T0, T1>(T0 socket, T1 asyncResult, ref System.Net.EndPoint endPoint, short key1, int key2) where T0 : System.Net.Sockets.Socket where T1 : IAsyncResult
		{
			return socket.EndReceiveFrom(asyncResult, ref endPoint);
		}

	}//End of DsaKeyPacket
	
	
	/// <summary>
	/// Tag 19 packet whose value is raw bytes.
	/// </summary>
	internal sealed class UnassignedPacket : TypedValuePacket
	{
		public UnassignedPacket() : base() 
		{
			this.SetType( 19, TypedValuePacket.TypeBytes );
		}//END && (UnassignedPacket)

		/// <summary>
		/// The text is cast to string, so a non-string argument throws InvalidCastException. A null
		/// string makes long.TryParse return false with value 0.
		/// </summary>
		internal static bool TryParseLong<T0>(T0 text, ref long value, int key1, short key2) where T0 : class
		{
			return long.TryParse((string)(object)text, out value);
		}

	}//End of UnassignedPacket
	
	
	internal sealed class PacketFactory
	{
		public PacketFactory()
		{
		}

		/// <summary>
		/// Bit 6 of the header selects the new header format, and CryptoHelper4.GetPacketLength
		/// yields the tag. Tags 1 to 19 get a packet object, while any tag outside that range
		/// returns null, which callers turn into error 107.
		/// </summary>
		public static OpenPgpPacket CreatePacket(byte header)
		{
			bool flag = CryptoHelper4.IsBitSet(header, 6);
			int tag = CryptoHelper4.GetPacketLength(header);
			KeyBase result;
			if (tag > 0 && tag < 20)
			{
				switch (tag)
				{
					case 1:
						result = new EncryptedSessionKeyPacket();
						break;
					case 2:
						result = new SignaturePacket();
						break;
					case 3:
						result = new SymmetricKeyEncryptedSessionKey();
						break;
					case 4:
						result = new OnePassSignaturePacket();
						break;
					case 5:
						result = new SecretKeyPacket();
						break;
					case 6:
						result = new PublicKeyPacket();
						break;
					case 7:
						result = new SecretSubkeyPacket();
						break;
					case 8:
						result = new CompressedDataPacket();
						break;
					case 9:
						result = new SymmetricEncryptedData();
						break;
					case 10:
						result = new MarkerPacket();
						break;
					case 11:
						result = new LiteralDataPacket();
						break;
					case 12:
						result = new OpaquePacket();
						break;
					case 13:
						result = new UserIdPacket();
						break;
					case 14:
						result = new ElGamalEncryptPacket();
						break;
					case 17:
						result = new DsaKeyPacket();
						break;
					case 18:
						result = new SymmetricEncryptedIntegrityProtectedData();
						break;
					case 19:
						result = new UnassignedPacket();
						break;
					default:
						// Tags 15 and 16 get a generic packet that still records its tag, so it
						// can be written back unchanged.
						result = new OpenPgpPacket();
						((OpenPgpPacket)(object)result).SetLength(tag);
						break;
				}
				((OpenPgpPacket)(object)result).SetEnabled(flag);
				return (OpenPgpPacket)(object)result;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// True when the packet's GetLength is zero or negative.
		/// </summary>
		public static bool IsEmptyPacket(OpenPgpPacket packet)
		{
			return packet.GetLength() <= 0;
		}
		
		/// <summary>
		/// Reads every packet from the first length bytes of data.
		/// </summary>
		public static void ReadAll(EntryList list, byte[] data, int length) 
		{
			ReadRange(list, data, 0, length);
		}
		
		/// <summary>
		/// The whole range is checked up front: null data, or data shorter than offset plus length,
		/// reads nothing and raises no error.
		/// </summary>
		public static void ReadRange(EntryList list, byte[] data, int offset, int length)
		{
			int end = offset + length;
			if(data != null && !(CryptoHelper4.SafeLength(data) < end)) 
			{		
				object buffer = new ByteBuffer3();		
				// Holds the first length octet plus up to four more length octets.
				System.Array header = (Array)new byte[5];		
				while(offset < end) 
				{
					((ByteBuffer3)buffer).l();		
					byte first = data[offset++];		
					// Every packet's first octet must have bit 7 set, otherwise error 105.
					if(!CryptoHelper4.IsBitSet(first, 7)) 
					{
						throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));		
					}//End If
		
					object packet = CreatePacket(first);
					if(packet as OpenPgpPacket == null) 
					{
						throw new OpmlException(107, CryptoHelper4.GetErrorMessage(107));		
					}//End If		
		
					// One pass per body chunk. Old-format packets take exactly one pass, and
					// new-format packets repeat while the length octet marks a partial length.
					do 
					{
						//Copy first header octet
						((byte[])header)[0] = (((OpenPgpPacket)packet).IsEnabled()) ? data[offset++] : first;
		
						//Full packet length will be computed by merging two the last two header octets					
						int headerLength = OpenPgpPacket.DecodeLength(header as byte[], (packet as OpenPgpPacket).IsEnabled(), true);
		
						//Copy last header octets
						for(int i = 0; i < headerLength; i++) 
						{
							((byte[])header)[i + 1] = data[offset++];
						}
		
						//Merge the header octets and compute full packet length
						int bodyLength = OpenPgpPacket.DecodeLength(header as byte[], (packet as OpenPgpPacket).IsEnabled(), false);
						// A negative length in an old-format header means indeterminate, so the
						// body runs to the end of the range and the outer loop ends.
						if(!(packet as OpenPgpPacket).IsEnabled() && bodyLength < 0) 
						{
							((ByteBuffer3)buffer).h(BufferHelper.F(data, offset, end - offset));		
							offset = end;      		
						}
						else 
						{
							(buffer as ByteBuffer3).h(BufferHelper.F(data, offset, bodyLength));		
							// Chunks accumulate in buffer, and the packet receives them only once
							// the last chunk is read.
							offset += bodyLength;		
						}//End If					
					} while((packet as OpenPgpPacket).IsEnabled() && OpenPgpPacket.IsPartialLength(((byte[])header)[0]));

					((OpenPgpPacket)packet).Append(((ByteBuffer3)buffer).r(), (buffer as ByteBuffer3).Q());		
					// Each packet is added to the list only after its whole body is appended.
					EvdeFen.Functions.SIGN.AddToList < System.Collections.ArrayList, object > ( list, (OpenPgpPacket) packet, 1009, 'ϧ' );
				}//End While
			}//End If
		}

		/// <summary>
		/// Reads one packet from source. Nothing happens when the first ReadByte returns zero or
		/// less. The packet is added to the list before its body is read, so a later error 105
		/// leaves it in the list with no body.
		/// </summary>
		public static void CopyFromStream(IPacketSource source, EntryList list)
		{
			object data1 = null;
			int val = 0;
			val = source.ReadByte();
			if(val > 0) 
			{
				byte data2 = (byte)(val & 255);
				if(!CryptoHelper4.IsBitSet(data2, 7)) 
				{
					throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));		
				}//End if					
		
				data1 = PacketFactory.CreatePacket(data2);
				if((data1 as OpenPgpPacket) == null)
				{
					throw new OpmlException(107, CryptoHelper4.GetErrorMessage(107));
				}//End if		
		
				EvdeFen.Functions.SIGN.AddToList < System.Collections.ArrayList, object > ( list, (OpenPgpPacket) data1, 327, 'ő' );
		
				// Header octet buffer of five bytes, plus a 131072-byte chunk buffer that caps
				// every single Read.
				System.Array partialData = (Array)new byte[5];
				System.Array partialBuffer = (Array)new byte[131072];
		
				object out1 = new ByteBuffer3();
				do 
				{
					//Copy first header octet
					if((data1 as OpenPgpPacket).IsEnabled()) 
					{
						val = source.ReadByte();
						// Running out of input inside a header is error 105.
						if(val < 0) 
						{
							throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));		
						}//End If
						
						((byte[])partialData)[0] = (byte)val;
					}
					else 
					{
						(partialData as byte[])[0] = data2;
					}//End if							
		
					//Full packet length will be computed by merging
					//two the last two header octets
					int partialLength = OpenPgpPacket.DecodeLength((byte[])partialData, (data1 as OpenPgpPacket).IsEnabled(), true);
		
					//Copy last header octets
					for(int i = 0; i < partialLength; i++) 
					{
						val = source.ReadByte();
						if(val < 0) 
						{
							throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
						}//End If
						((byte[])partialData)[i + 1] = (byte)val;
					}
		
					//Merge the header octets and compute full packet length.
					int dataLength = OpenPgpPacket.DecodeLength(partialData as byte[], (data1 as OpenPgpPacket).IsEnabled(), false);
					// For packets that CanStream, only a leading part of the body is read here.
					// SetLength gets the remainder, which is left in source for the packet object
					// to read.
					if(((OpenPgpPacket)data1).CanStream()) 
					{
						//Object is a header object...
						BufferedPacketStream header = (BufferedPacketStream)(data1 as OpenPgpPacket);
						header.SetSource(source);
		
						//Header object can be partial...
						if((data1 as OpenPgpPacket).IsEnabled()) 
						{
							// SetFinished receives whether the new-format length octet marks a
							// partial length.
							header.SetFinished(OpenPgpPacket.IsPartialLength((partialData as byte[])[0]));
						}
		
						// Tag 11 reads a fixed prefix of GetAlgorithmId() bytes, and the packet's
						// GetPacketLength computes a further variable part from that prefix. For
						// example, with dataLength 1000, prefix 6 and variable part 10, SetLength
						// gets 984, and 16 bytes end up in the body buffer.
						if((data1 as OpenPgpPacket).GetTag() == 11) 
						{
							//Literal Data Packet contains file name
							object tmp1 = (LiteralDataPacket)(data1 as OpenPgpPacket);
		
							val = source.Read((byte[])partialBuffer, header.GetAlgorithmId());
							// A short read of the prefix is error 105.
							if(val < header.GetAlgorithmId()) 
							{
								throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));		
							}//End If
		
							header.SetLength(dataLength - header.GetAlgorithmId() - (tmp1 as LiteralDataPacket).GetPacketLength(partialBuffer as byte[]));
		
							//Real data length
							dataLength = (tmp1 as LiteralDataPacket).GetPacketLength(partialBuffer as byte[]);
		
							(out1 as ByteBuffer3).S(partialBuffer as byte[], header.GetAlgorithmId());	
						}
						else 
						{
							// Other streamable packets keep only the GetAlgorithmId() prefix here;
							// the rest of the body is counted by SetLength.
							header.SetLength(dataLength - header.GetAlgorithmId());
							dataLength = header.GetAlgorithmId();							
						}//End If
		
						//Process data content...
						while(dataLength > 0) 
						{
							// Each read asks for the remaining count or 131072, whichever is
							// smaller. A read returning zero or less before the count is done is
							// error 105.
							val = source.Read(partialBuffer as byte[], (dataLength != -1 && dataLength < 131072) ? dataLength : 131072);
							if(val > 0) 
							{
								(out1 as ByteBuffer3).S((byte[])partialBuffer, val);		
								dataLength -= val;		
							}
							else 
							{
								throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
							}//End if								
						}
					}
					else 
					{//Normal data object...
						// A length of -1 means read until the source is exhausted. Otherwise the
						// body is read in chunks; a 300000-byte body asks for 131072, 131072 and
						// then 37856 bytes, assuming full reads.
						while(dataLength > 0 || dataLength == -1) 
						{
							val = source.Read((byte[])partialBuffer, (dataLength != -1 && dataLength < 131072) ? dataLength : 131072);
							if(val > 0) 
							{
								(out1 as ByteBuffer3).S((byte[])partialBuffer, val);		
								if(dataLength != -1)
								{
									dataLength -= val;
								}
							}
							else 
							{
								// Only the read-to-end case treats an empty read as a normal
								// finish.
								if(dataLength == -1) 
								{//Read until EOF.
									break;
								}
								else
								{
									throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
								}
							}//End if						
						}//End while
					}//End If
				} while((data1 as OpenPgpPacket).CanStream() == false && (data1 as OpenPgpPacket).IsEnabled() && OpenPgpPacket.IsPartialLength((partialData as byte[])[0]));
				(data1 as OpenPgpPacket).Append((out1 as ByteBuffer3).r(), ((ByteBuffer3)out1).Q());		
			}//End if			
		}//END && (CopyFromStream)
		
		/// <summary>
		/// A null list writes nothing.
		/// </summary>
		public static void WriteAll(EntryList list, ByteBuffer3 output) 
		{
			if(!(list == null)) 
			{
				WriteRange(list, 0, list.GetCount(), output);		
			}//End if				
		}
		
		/// <summary>
		/// Writes the entries from start up to end minus one, each as a header followed by its
		/// body.
		/// </summary>
		public static void WriteRange(EntryList list, int start, int end, ByteBuffer3 output) 
		{
			object data = new ByteBuffer3();
			int index = start; 		
			while(list != null && index < end) 
			{
				KeyBase packet = (OpenPgpPacket)list.PeekItem(index);
		
				int tag = 0;		
				// Bit 7 is set on every header octet, as ReadRange requires.
				tag |= 128;		
				(data as ByteBuffer3).B((packet as OpenPgpPacket).GetRoot(), (packet as OpenPgpPacket).GetLength());
				// New format: the header octet is 0xC0 combined with the low six bits of the tag,
				// followed by a length from WriteLength.
				if((packet as OpenPgpPacket).IsEnabled()) 
				{
					tag |= 64;
					tag |= (packet as OpenPgpPacket).GetTag() & 63;
					
					output.P((byte)(tag & 255));		
		
					//Body length.
					OpenPgpPacket.WriteLength(output, (data as ByteBuffer3).Q(), false);		
				}
				else 
				{
					// Old format: the tag goes in bits 2 to 5 and the low two bits give the length
					// size. For example, tag 13 with a 300-byte body gives 128 | 52 | 1 = 181,
					// followed by 2 length bytes.
					int lenType = 0;
					tag |= ((packet as OpenPgpPacket).GetTag() & 15) << 2;
		
					// Bodies over 65535 bytes use 4 length bytes, over 255 use 2, and anything
					// else uses 1.
					if((data as ByteBuffer3).Q() > 65535) 
					{
						tag |= 2;
						lenType = 4;
					}
					else if((data as ByteBuffer3).Q() > 255) 
					{
						tag |= 1;
						lenType = 2;
					}
					else 
					{
						lenType = 1;
					}

					output.P((byte)(tag & 255));
					CryptoHelper4.AppendLongBytes(output, (long)(data as ByteBuffer3).Q(), lenType);
				}//End if
		
				// The body always follows its header directly.
				output.S((data as ByteBuffer3).r(), (data as ByteBuffer3).Q());
		
				index++;
			}//End while
		}//END && (WriteRange)
        
	}//End of PacketFactory
	
	
	/// <summary>
	/// Public-key encrypted session key packet. The wire order is the version octet, key id,
	/// public-key algorithm octet, then one MPI for algorithms 1 to 3 or two MPIs for algorithm 16.
	/// </summary>
	internal sealed class EncryptedSessionKeyPacket : OpenPgpPacket
	{
		/// <summary>
		/// Written as the first body octet; ParseBody accepts only 3.
		/// </summary>
		private int version;		//Version number
		/// <summary>
		/// Second MPI, used only by algorithm 16.
		/// </summary>
		private ByteBuffer3 field2;	//Encrypted secret
		/// <summary>
		/// Secondary holds the key id and Primary holds the first MPI.
		/// </summary>
		private AsnIntegerEncoder.KeyMaterial keyMaterial;	//Key id

		/// <summary>
		/// Defaults are tag 1, version 3, public-key algorithm 1 held in Mode, and symmetric
		/// algorithm octet 3 held in HeaderByte.
		/// </summary>
		public EncryptedSessionKeyPacket() : base()
		{
			object data1 = new ByteBuffer3();
			keyMaterial.Secondary = (ByteBuffer3)data1;
			object data2 = new ByteBuffer3();
			keyMaterial.Primary = (ByteBuffer3)data2;

			field2 = new ByteBuffer3();

			Scratch = new ByteBuffer3();
			SetLength(1);
			version = 3;
			Mode = 1;
			base.HeaderByte = 3;
		}//End && (EncryptedSessionKeyPacket)

		/// <summary>
		/// Like most getters here, calls base.ReadPacket() before returning the field.
		/// </summary>
		public int GetVersion()
		{
			base.ReadPacket();
			return version;
		}//END && (GetVersion)
		
		public byte[] StartReading()
		{
			base.ReadPacket();
			return keyMaterial.Secondary.r();
		}//END && (StartReading)
		
		/// <summary>
		/// Stores the key id and calls base.StartReading() only when z reports the new bytes differ
		/// from the stored ones.
		/// </summary>
		public void SetKeyId(byte[] data, int length)
		{
			if(!keyMaterial.Secondary.z(data, length))
			{
				keyMaterial.Secondary.B(data, length);
				base.StartReading();			
			}//End if
		}//END && (SetKeyId)
		
		
		/// <summary>
		/// Returns the public-key algorithm number stored in Mode.
		/// </summary>
		public int ContributorUri()
		{
			base.ReadPacket();
			return Mode;
		}//END && (ContributorUri)
		
		/// <summary>
		/// Changes Mode and calls base.StartReading() only when the value differs.
		/// </summary>
		public void SetPublicKeyAlgorithm(int algorithm)
		{
			if(Mode != algorithm)
			{
				Mode = algorithm;
				base.StartReading();
			}//End if
		}//END && (SetPublicKeyAlgorithm)
		
		
		public byte[] GetField1()
		{
			base.ReadPacket();		
			return    keyMaterial.Primary.r();
		}//END && (GetField1)
		
		/// <summary>
		/// Returns the byte count of the first MPI.
		/// </summary>
		public int IsCritical() 
		{
			base.ReadPacket();
			return keyMaterial.Primary.Q();
		}
		
		public void SetField1(byte[] data, int length) 
		{
			keyMaterial.Primary.B(data, length);
			base.StartReading();
		}//END && (SetField1)
		
		
		public byte[] GetField2()
		{
			base.ReadPacket();
			return (object)field2.r() as byte[];
		}//END && (GetField2)
		
		/// <summary>
		/// Returns the byte count of the second MPI.
		/// </summary>
		public int Reset()
		{
			base.ReadPacket();
			return field2.Q();
		}
		
		public void SetField2(byte[] data, int length) 
		{
			field2.B(data, length);
			base.StartReading();
		}//END && (SetField2)
		
		
		/// <summary>
		/// Returns the symmetric algorithm octet kept in HeaderByte, without calling
		/// base.ReadPacket().
		/// </summary>
		public Byte MarkComplete() 
		{
			return base.HeaderByte;
		}//END && (MarkComplete)
		
		public void SetSymmetricAlgorithm(Byte algorithm) 
		{
			if(base.HeaderByte != algorithm)
			{
				base.HeaderByte = algorithm;
				base.StartReading();
			}//End if
		}//END && (SetSymmetricAlgorithm)

		/// <summary>
		/// Returns the session key held in Scratch, without calling base.ReadPacket().
		/// </summary>
		public byte[] GetSessionKey()
		{
			return (object)Scratch.r() as byte[];
		}//END && (GetSessionKey)

		/// <summary>
		/// Hides the base ReadPacket; this class reaches the base version through
		/// base.ReadPacket().
		/// </summary>
		public int ReadPacket()
		{
			return Scratch.Q();
		}//END && (ReadPacket)
		
		/// <summary>
		/// Replaces the session key only when z reports the new bytes differ.
		/// </summary>
		public void SetSessionKey(byte[] data, int length)
		{
			if(!Scratch.z(data, length))
			{
				Scratch.B(data, length);
				base.StartReading();			
			}			
		}
		
		
		/// <summary>
		/// Recovers the session key with the given key. Algorithm 16 needs ElGamalParameters and
		/// both MPIs, algorithms 1 to 3 need RSAParameters and the first MPI, and anything else
		/// throws 508.
		/// </summary>
		public void DecryptSessionKey(object key)
		{
			object outp = new ByteBuffer3();
		
			if(this.ContributorUri() == 16)
			{
				// ElGamal is refused in FIPS mode with error 109.
				if (CryptoHelper4.IsFipsMode())
				{
					throw new OpmlException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(key is ElGamalParameters))
				{
					throw new OpmlException(508, "Mismatch key and algorithm, should not happen!");					
				}
				//Load ElGamal algorithm and load key into it
				AsymmetricKeyBase2 alg = (AsymmetricKeyBase2)(object)CryptoHelper.CreateAsymmetricAlgorithm("ElGamal");
				alg.ImportKeyParts((ElGamalParameters)key);							
				byte[][] encMPI = new byte[2][];
				encMPI[0] = GetField1();
				encMPI[1] = GetField2();
				(outp as ByteBuffer3).F(alg.EncryptBlocks(encMPI));
				
			} 
			else if(this.ContributorUri() == 1 
				|| this.ContributorUri() == 2 
				|| this.ContributorUri() == 3)
			{
				if(!(key is System.Security.Cryptography.RSAParameters))
				{
					throw new OpmlException(508, "Mismatch key and algorithm, should not happen!");
				}//End if

				//Load RSA algorithm and load key into it.
				AsymmetricAlgorithm alg = CryptoHelper.CreateAsymmetricAlgorithm("RSA");
				MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<System.Security.Cryptography.RSA>((System.Security.Cryptography.RSA)alg, (System.Security.Cryptography.RSAParameters)key, 693, 669);								
				// RSACryptoServiceProvider and other RSA implementations go through different
				// helpers; both read only Field1.
				if((alg as System.Security.Cryptography.RSA) is System.Security.Cryptography.RSACryptoServiceProvider)
				{
					(outp as ByteBuffer3).F(MariaDbDialect.v<System.Security.Cryptography.RSACryptoServiceProvider>((System.Security.Cryptography.RSACryptoServiceProvider)(alg as System.Security.Cryptography.RSA), GetField1(), false, '.', 10));
				}
				else
				{
					(outp as ByteBuffer3).F(MelmeTro.help.odata.CalviLia_p_ProxyUser_rst.DecryptBytes<System.Security.Cryptography.RSA>((System.Security.Cryptography.RSA)alg, GetField1(), 'Ζ', 1020));
				}
				
			}
			else
			{
				throw new OpmlException(508, "Unsupported asymmetric algorithm, should not happen!");
			}//End if
		
			// The result must hold at least the algorithm octet and the two checksum bytes.
			if((outp as ByteBuffer3).Q() < 3)
			{
				throw new OpmlException(508, "Invalid session key data, should not happen!");
			}//End if
			// Layout is one algorithm octet, then the key, then a 2-byte checksum. A 35-byte
			// result gives algorithm byte 0, a 32-byte key from bytes 1 to 32, and a checksum in
			// bytes 33 and 34.
			base.HeaderByte = (outp as ByteBuffer3).r()[0];
			
			object chksum = new ByteBuffer3();
			object msg = new ByteBuffer3();
			object tmp = new ByteBuffer3();
			((chksum as ByteBuffer3)).B(((outp as ByteBuffer3)).hs(((outp as ByteBuffer3)).Q() - 2), 2);
			((msg as ByteBuffer3)).B(((outp as ByteBuffer3)).hs(1), ((outp as ByteBuffer3)).Q() - 3);
			
			// Recomputes the checksum over the key bytes alone; a mismatch with the stored two
			// bytes is error 130.
			CryptoHelper4.WriteChecksum(((msg as ByteBuffer3)).r(), ((msg as ByteBuffer3)).Q(), tmp as ByteBuffer3);
			if(!((tmp as ByteBuffer3)).z(((chksum as ByteBuffer3)).r(), ((chksum as ByteBuffer3)).Q()))
			{
				throw new OpmlException(130, "Invalid public key session key.");
			}//End if
			// Scratch ends up holding the key only, without the algorithm octet or checksum.
			Scratch.hB((msg as ByteBuffer3));			
		}	
		
	
		
		/// <summary>
		/// Builds the plaintext as the symmetric algorithm octet, then the session key, then its
		/// checksum.
		/// </summary>
		public void EncryptSessionKey(object key) 
		{
			//Append symmetric algorithm octet.
			object input = new ByteBuffer3();
			(input as ByteBuffer3).P(MarkComplete());
			(input as ByteBuffer3).S(Scratch.r(), Scratch.Q());						
			// The checksum covers the session key only, not the algorithm octet.
			CryptoHelper4.WriteChecksum(Scratch.r(), Scratch.Q(), input as ByteBuffer3);
		
			if(this.ContributorUri() == 16)
			{
				if (CryptoHelper4.IsFipsMode())
				{
					throw new OpmlException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				if (!(key is ElGamalParameters))
				{
					throw new OpmlException(508, "Mismatch key and algorithm, should not happen!");					
				}
				
				//Load ElGamal algorithm and load key into it.
				AsymmetricKeyBase2 alg = (AsymmetricKeyBase2)(object)CryptoHelper.CreateAsymmetricAlgorithm("ElGamal");
				// The ElGamal result is two values, stored in Field1 and Field2.
				alg.ImportKeyParts((ElGamalParameters)key);
				byte[][] encMPI = alg.DecryptBlocks((input as ByteBuffer3).r());
				SetField1(encMPI[0], encMPI[0].Length);
				SetField2(encMPI[1], encMPI[1].Length);
			}
			else if(this.ContributorUri() == 1
				|| this.ContributorUri() == 2 
				|| this.ContributorUri() == 3)
			{
				if(!(key is System.Security.Cryptography.RSAParameters))
				{
					throw new OpmlException(508, "Mismatch key and algorithm, should not happen!");
				}//End if
		
				//Load RSA algorithm and load key into it.
				AsymmetricAlgorithm alg = CryptoHelper.CreateAsymmetricAlgorithm("RSA");
				MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<System.Security.Cryptography.RSA>((System.Security.Cryptography.RSA)alg, (System.Security.Cryptography.RSAParameters)key, 257, 297);
			
				object tmp = new ByteBuffer3();
				if((alg as System.Security.Cryptography.RSA) is System.Security.Cryptography.RSACryptoServiceProvider)
				{
					(tmp as ByteBuffer3).F(RsaEncryptor.R<System.Security.Cryptography.RSACryptoServiceProvider>((System.Security.Cryptography.RSACryptoServiceProvider)(alg as System.Security.Cryptography.RSA), (input as ByteBuffer3).r(), false, '£', 158));

				}
				else
				{
					(tmp as ByteBuffer3).F(ReplicateCommand.EncryptWithRsa<System.Security.Cryptography.RSA>((System.Security.Cryptography.RSA)alg, (input as ByteBuffer3).r(), 'Ĥ', 286));
				}
				// RSA produces a single value; Field2 is set with length 0.
				SetField1(((tmp as ByteBuffer3)).r(),  ((tmp as ByteBuffer3)).Q());
				SetField2(Defaults.gfk,  0);
			}
			else
			{
				throw new OpmlException(508, "Unsupported asymmetric algorithm, should not happen!");
			}//End if
		}
		
		
		/// <summary>
		/// Writes the version octet, key id and algorithm octet. It then writes one or two MPIs,
		/// matching ParseBody's layout.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer3 output)
		{
			OpenPgpPacket.WriteNumber(output, version, 1);
			OpenPgpPacket.WriteKeyId(output, keyMaterial.Secondary.r(), keyMaterial.Secondary.Q());
			OpenPgpPacket.WriteNumber(output, Mode, 1);		
			// The first MPI must be non-empty, otherwise error 113.
			if(keyMaterial.Primary.Q() <= 0)
			{
				throw new OpmlException(113, CryptoHelper4.GetErrorMessage(113));
			}//End if
		
			if(Mode == TypedValuePacket.TypeString
				|| Mode == TypedValuePacket.TypeTime
				|| Mode == TypedValuePacket.TypeKeyId)
			{
				OpenPgpPacket.WriteMpiWithBytes(output, keyMaterial.Primary.r(), keyMaterial.Primary.Q());
			}
			else if(Mode == 16)
			{
				OpenPgpPacket.WriteMpiWithBytes(output, keyMaterial.Primary.r(), keyMaterial.Primary.Q());
				OpenPgpPacket.WriteMpiWithBytes(output, field2.r(), field2.Q());
			}
			else
			{
				// Unknown algorithms throw 109, naming the algorithm.
				object ex = new ByteBuffer3();
				((ex as ByteBuffer3)).x("Unsupport public-key algorithms: ");
				((ex as ByteBuffer3)).l(CryptoHelper4.GetPublicKeyAlgorithmName(Mode));
				throw new OpmlException(109, (ex as ByteBuffer3).o());
			}//End if		
		}
		
		
		/// <summary>
		/// Reads the fields in the order WriteBody writes them. Any version other than 3 is error
		/// 108. Unlike WriteBody, an unknown algorithm raises no error here and simply leaves both
		/// MPIs empty.
		/// </summary>
		protected internal override void ParseBody()
		{
			version = base.ReadOctets(1);		
			if(version != TypedValuePacket.TypeKeyId)
			{
				throw new OpmlException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}//End if					
			// Both MPI buffers and the key id buffer are cleared before reading, so leftovers from
			// earlier values do not remain.
			keyMaterial.Secondary.l();
			ReadKeyId(keyMaterial.Secondary);		
			Mode = base.ReadOctets(1);	
		
			keyMaterial.Primary.l();
			field2.l();
			if(Mode == TypedValuePacket.TypeString
				|| Mode == TypedValuePacket.TypeTime
				|| Mode == TypedValuePacket.TypeKeyId)
			{
				this.ReadMpiTrimmed(keyMaterial.Primary);
			}
			else if(Mode == 16)
			{
				this.ReadMpiTrimmed(keyMaterial.Primary);
				this.ReadMpiTrimmed(field2);
			}//End if				
		}//END && (ParseBody)
		
		/// <summary>
		/// Lists the version, key id (8 bytes), and the names of both algorithms. It then prints
		/// the MPIs the algorithm uses, or a note for unsupported algorithms.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Builder.l("\r\n\tVersion: ");
			Builder.d(GetVersion());
			
			Builder.l("\r\n\tKeyId: ");
			CryptoHelper4.AppendEncodedData(StartReading(), 8, Builder);
			
			Builder.l("\r\n\tPublic-key algorithm: ");
			Builder.l(CryptoHelper4.GetPublicKeyAlgorithmName(ContributorUri()));
			
			Builder.l("\r\n\tSymmetric algorithm: ");
			Builder.l(CryptoHelper4.GetSymmetricAlgorithmName(MarkComplete()));

			if(ContributorUri() == TypedValuePacket.TypeString 
				|| ContributorUri() == TypedValuePacket.TypeTime 
				|| ContributorUri() == TypedValuePacket.TypeKeyId) 
			{
				Builder.l("\r\n\tField1: ");
				CryptoHelper4.AppendEncodedData(GetField1(), IsCritical(), Builder);			
			}					
			else if(ContributorUri() == 16) 
			{
				Builder.l("\r\n\tField1: ");
				CryptoHelper4.AppendEncodedData(GetField1(), IsCritical(), Builder);			
				Builder.l("\r\n\tField2: ");
				CryptoHelper4.AppendEncodedData(GetField2(), Reset(), Builder);			
			}
			else 
			{
				Builder.l("\r\nUnsupported public-key algorithm!!!");
			}//End if		
			return Builder.o();
		}//END && ToString
	}//End of EncryptedSessionKeyPacket
}
