/*
 * Writes a tree of XmlElement nodes to a file in a binary layout and reads it back. The layout is
 * two signature bytes, then each element in depth-first order: two name strings, the text, a count
 * of namespace declarations with their entries, and a child count followed by the children. Every
 * string is a four-byte length followed by encoded bytes, and an empty or null string is written
 * as length 0. CertificateReader must read fields in exactly the order CertificateWriter writes
 * them, so a change to one needs the same change in the other.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys;

namespace Asn1Codec
{
	sealed class CertificateWriter
	{
		public const byte SignatureFirst   = 7;
		public const byte SignatureSecond   = 2;

		/// <summary>
		/// FileMode.Create truncates any existing file. The root is read from
		/// zipArchive.currentNode. If that is not an XmlElement, the cast yields null, WriteElement
		/// throws, and the error is wrapped in OpmlException like every other failure.
		/// </summary>
		public void Save(MarkupParser zipArchive, string zipFile)
		{
			StreamAdapter stream = null;
			try
			{
				stream = (StreamAdapter)FileNode.N(zipFile, FileMode.Create, 
				                                      FileAccess.ReadWrite, FileShare.Read);
				WriteSignature(stream);
				object centralDirectory = zipArchive.currentNode;
				WriteElement(stream, centralDirectory as XmlElement);
			}
			catch(Exception e)
			{
				throw new OpmlException(e);
			}
			finally
			{
				if(stream != null)
				{
					// An IOException on close is swallowed so it cannot replace an exception
					// already being thrown from the try block.
					try{ stream.Close();} catch(IOException)
					{}
				}
			}
		}
		
		public void Complete(MarkupParser zipArchive, StreamAdapter stream)
		{
		}
		
		private void WriteSignature(StreamAdapter stream)
		{
	        byte[] header = new byte[]{SignatureFirst,SignatureSecond};
			
	        stream.WriteRange(header, 0, header.Length);
        }
        
		/// <summary>
		/// Writes the child count before walking the children through GetFirstChild and
		/// GetNextSibling. The count and the sibling chain must agree, because the reader trusts
		/// the count.
		/// </summary>
		private void WriteElement(StreamAdapter stream, XmlElement dir)
		{
			WriteString(stream, dir.GetLocation());
			WriteString(stream, dir.GetOsMajor());
			WriteString(stream, dir.Text != null ? dir.Text : "");
			WriteInt(stream, dir.NamespaceDeclarations.ItemCount());
			
			for(int i = 0; i < dir.NamespaceDeclarations.ItemCount(); i++)
			{
			    QualifiedName info = dir.NamespaceDeclarations.GetItemAt(i) as QualifiedName;
			    WriteName(stream, info);
			}
	        WriteInt(stream, dir.GetChildCount());
	        
			object child = dir.GetFirstChild();
			while(child as XmlElement != null)
			{
			    WriteElement(stream, child as XmlElement);
			    child = (child as XmlElement).GetNextSibling();
			}				
        }
        
		private void WriteAttribute(StreamAdapter stream, XmlAttribute entry)
		{
			WriteString(stream, entry.GetTag());			
			WriteString(stream, entry.GetOsMajor());
		}
		
		/// <summary>
		/// A prefix is joined to the local name as "prefix:local". The reader's CreateName splits
		/// it again at the first colon.
		/// </summary>
		private void WriteName(StreamAdapter stream, QualifiedName info)
		{
			string dir = info.GetPrefix();
			if(dir != null && dir.Length > 0)
			{
		        WriteString(stream, dir + ':' + info.GetLocalName());
			}
			else
			{
				WriteString(stream, info.GetLocalName());
			}
			
			WriteString(stream, info.GetNamespaceUri());
			WriteString(stream, info.GetValue());			
		}

        private void WriteString(StreamAdapter stream, string s)
        {
            // Null and empty strings both become length 0, and the reader turns that back into "",
            // so null does not survive a round trip.
            if(s == null || s.Length == 0)
            {
		        WriteInt(stream, 0);
		        return;
            }
   
	        WriteInt(stream, s.Length);
			byte[] bytes = PemEncodingHelper.EncodeDefault(s);
			stream.WriteRange(bytes, 0, bytes.Length);
        }
        
        private void WriteInt(StreamAdapter stream, int count)
        {
        	byte[] bytes = PemEncodingHelper.Int32ToBytes(count);
			stream.WriteRange(bytes, 0, bytes.Length);							
        }

		internal static long ConvertHandle(IntPtr handle, short code, int check)
		{
			return handle.ToInt64();
		}
	}
	
	sealed class CertificateReader
	{
		internal const int SignatureLength = 4;
	
		/// <summary>
		/// If the file cannot be opened, stream stays null and there is nothing to close. Once it
		/// is open, LoadFrom is asked to close it.
		/// </summary>
		public void Load(MarkupParser zipArchive, string zipFile)
		{
			StreamAdapter stream = null;
			try
			{
				stream = (StreamAdapter)FileNode.N(zipFile, FileMode.Open, 
				                                      FileAccess.Read, FileShare.Read);
			}
			catch(Exception e)
			{
				throw new OpmlException(e);
			}
			LoadFrom(zipArchive, stream, true);
		}
		
		
		/// <summary>
		/// The signature is checked before CompleteNode and SetBuildDom run, so a file with a wrong
		/// header throws without touching the parser. The stream is closed only when close is true,
		/// which lets callers keep ownership of a stream they passed in.
		/// </summary>
		public void LoadFrom(MarkupParser zipArchive, StreamAdapter stream, bool close)
		{
			try
			{
				ReadSignature(stream);
				zipArchive.CompleteNode();
				zipArchive.SetBuildDom(true);
				zipArchive.currentNode = ReadElement(stream, zipArchive, null);
			}
			catch(Exception e)
			{
				throw new OpmlException(e);
			}
			finally
			{
				if(close && stream != null)
				{
					try{ stream.Close();} catch(IOException)
					{}
				}			
			}
		}

		private void ReadSignature(StreamAdapter stream)
		{
	        byte[] header = new byte[2];
	        int result = stream.ReadRange(header, 0, header.Length);
			if(result != header.Length || header[0] != CertificateWriter.SignatureFirst || header[1] != CertificateWriter.SignatureSecond)
			{
				throw new OpmlException(204, "Invalid signature found in file");
			}
		}
		
		
		/// <summary>
		/// Reads the fields in the writer's order: name, namespace, text, namespace declarations,
		/// child count, then children. A negative child count just produces no children, while a
		/// negative namespace count throws. Each child gets dir as its parent and is also appended
		/// to dir.
		/// </summary>
		private XmlElement ReadElement(StreamAdapter stream, MarkupParser zipArchive, XmlElement parent)
		{
			string path = ReadString(stream);
						
			string comment = ReadString(stream);
			XmlName zipinfo = CreateName(zipArchive, path, comment);
			
			string info = ReadString(stream);

			XmlElement dir = new XmlElement(parent, zipinfo, ReadNamespaces(stream, zipArchive), knownNames, 0, 0);
			dir.Text = dir.Text + info;
			int numberOfChildren = ReadInt(stream);
			for(int i = 0; i < numberOfChildren; ++i)
			{
				XmlElement child = ReadElement(stream, zipArchive, dir);
				dir.AppendChild(child);
			}
			return dir;
		}
		
		private EntryList ReadNamespaces(StreamAdapter stream, MarkupParser zipArchive)
		{
			int num = ReadInt(stream);
			if(num < 0)
			{
				throw new OpmlException(204, "Invalid count found in file");
			}
			EntryList entries = new EntryList();
			for(int i = 0; i < num; ++i)
			{
				entries.Add(ReadName(stream, zipArchive));
			}		
			return entries;
		}
		
		private QualifiedName ReadName(StreamAdapter stream, MarkupParser zipArchive)
		{
			string n = ReadString(stream);			
			string e = ReadString(stream);
			XmlName r = CreateName(zipArchive, n, e);
			
			string c = ReadString(stream);
			QualifiedName entry = new QualifiedName(r.LocalName, r.Directory, 
						r.RawName,
						c);
			return entry;
		}
		
		/// <summary>
		/// Reads in chunks of at most 8192 bytes. For example, a count of 20000 reads 8192, 8192
		/// and then 3616 bytes. If the stream ends early the loop stops, and only the bytes already
		/// read are decoded, without an error.
		/// </summary>
		private string ReadString(StreamAdapter stream)
		{
			int count = ReadInt(stream);
			if(count < 0)
			{
				throw new OpmlException(204, "Invalid length found in file");
			}
			string result;
			if(count == 0)
			{
			    result = "";
			}
			else
			{
			    MemoryStream buffer = new MemoryStream();
			    byte[] chunk = new byte[Math.Min(count, 8192)];
			    int remaining = count;
			    while(remaining > 0)
			    {
			        int read = stream.ReadRange(chunk, 0, Math.Min(remaining, chunk.Length));
			        if(read <= 0)
			        {
			            break;
			        }
			        buffer.Write(chunk, 0, read);
			        remaining -= read;
			    }
			    byte[] bytes = buffer.ToArray();
				result = PemEncodingHelper.DecodeWithDefaultEncoding(bytes, 0, bytes.Length);
			}
			return result;
		}
		
		/// <summary>
		/// Splits only when the colon is past index 0. "a:b" gives prefix "a" and local name "b",
		/// while ":b" or "b" keeps the whole string as the local name with an empty prefix.
		/// </summary>
		private XmlName CreateName(MarkupParser zipArchive, string s1, string s2)
		{
			string s = s1 ;
			int i = s1.IndexOf(':');
			string d = "";
			if(i > 0)
			{
				d = PemEncodingHelper.SubstringRange(s1, 0, i);
				s = PemEncodingHelper.SubstringFrom(s1, i + 1);
			}			
			
		    RegisterName(d, s2);
		    XmlName result = new XmlName(d, s, s2, s1);
		    return result;
		}
		
		/// <summary>
		/// Adds each distinct prefix and namespace pair once, by linear search. knownNames lives on
		/// the reader instance, so pairs from earlier loads are kept and are passed to every new
		/// XmlElement.
		/// </summary>
		private void RegisterName(string e, string n)
		{
			for(int i = 0; i < knownNames.ItemCount(); ++i)
			{
				XmlAttribute info = knownNames.GetItemAt(i) as XmlAttribute;
				if(e == info.GetTag() && n == info.GetOsMajor())
				{
					return;
				}
			}
			knownNames.Add(new XmlAttribute(n, e));
		}
		
		/// <summary>
		/// Loops because ReadRange may return fewer bytes than asked for. It throws as soon as a
		/// read returns nothing before four bytes arrive.
		/// </summary>
		private int ReadInt(StreamAdapter stream)
		{
			int total = 0;
			while(total < 4)
			{
				int read = stream.ReadRange(intBuffer, total, 4 - total);
				if(read <= 0)
				{
					throw new OpmlException(204, "Unexpected end of file");
				}
				total += read;
			}
			int i = PemEncodingHelper.ReadInt32(intBuffer, 0, 4);
			return i;
		}
		
		/// <summary>
		/// One buffer is shared by every ReadInt call on this instance, so one reader must not be
		/// used by two loads at the same time.
		/// </summary>
		byte[] intBuffer = new byte[4];
		EntryList knownNames = new EntryList();

		internal static string GetCertificateSubject<T0>(T0 certificate, int code, char check) where T0 : X509Certificate
		{
			return certificate.Subject;
		}

		internal static int GetEntryType<T0>(T0 entry, char code, char check) where T0 : RASENTRY
		{
			return entry.dwType;
		}

		internal sealed class ReaderState
		{
			internal StreamValidator FirstContext;
			internal StreamValidator SecondContext;
			internal MarkupParser Owner;
			internal bool IsFinal;
			internal int Depth;
			internal bool HasChildren;
			internal bool IsOpen;
			internal bool IsLoaded;
			internal bool IsValid;
			internal string CurrentName;
			internal int Count;
			internal string[] Names;
			internal EntryList Attributes;
			internal System.Collections.Hashtable Table;
			internal string Value;
			internal bool IsReady;
			internal int Position;
			internal bool IsSigned;
			internal string[] Values;
			internal IDocumentSink Handle;
			internal bool IsEmpty;
			internal StreamAdapter InputStream;
			internal StreamAdapter OutputStream;
			internal bool IsCancelled;
			internal int Index;
		}
	}
}
