namespace Asn1Codec
{
	using System;
	using System.Web;
	using System.Collections;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using MelmeTro;
	using System.Data.SqlTypes;

	public class KeyStoreWrapper2 : CertificateLogger, System.IDisposable
	{
		private IKeyStoreListener listener;
		private Xba.StoreHolder holder;

		public KeyStoreWrapper2() :
				this(null)
		{
		}

		public KeyStoreWrapper2(IKeyStoreListener listener)
		{
			this.holder = new Xba.StoreHolder();
			this.holder.W = null;
			this.listener = null;
			this.listener = listener;
			try
			{
				this.holder.W = new CertificateManager(this, this);
				this.holder.W.SetStoreData(BufferHelper.Ux("MY"));
				this.holder.W.SetStoreName("");
				this.holder.W.SetStoreType(0);
			}
			catch (OpmlException)
			{
			}
		}

		public void Dispose()
		{
			if (this.holder.W != null)
			{
				this.holder.W.Dispose();
				this.holder.W = null;
			}
		}

		public void SetEventSink(IKeyStoreListener listener)
		{
			this.listener = listener;
		}

		public void ClearSettings()
		{
			try
			{
				this.holder.W.SetCertificate((CertificateHolder)null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyDefaultSettings()
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder());
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyFlag(bool flag)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyName(string name)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(name));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNameFlag(string name, bool flag)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(name, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyBytes(byte[] data)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 1021, 954) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyBytesFlag(byte[] data, bool flag)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 571, 636) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNumbered(int code, string first, string second, string third)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(code, first, second, third));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNumberedFlag(int code, string first, string second, string third, bool flag)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(code, first, second, third, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNumberedBytes(int code, string first, string second, byte[] data)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(code, first, second, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 754, 693) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNumberedBytesFlag(int code, string first, string second, byte[] data, bool flag)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(code, first, second, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 466, 405) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNumberedBlobPair(int code, byte[] data, string first, string second)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(code, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 439, 496) : null, first, second));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNumberedBlobPairFlag(int code, byte[] data, string first, string second, bool flag)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(code, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 542, 601) : null, first, second, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNumberedBlobs(int code, byte[] data, string name, byte[] extra)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(code, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 193, 134) : null, name, extra != null ? (byte[])EncryptingStream.CloneValue<System.Array>(extra, 158, 217) : null));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void ApplyNumberedBlobsFlag(int code, byte[] data, string name, byte[] extra, bool flag)
		{
			try
			{
				this.holder.W.SetCertificate(new CertificateHolder(code, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 555, 620) : null, name, extra != null ? (byte[])EncryptingStream.CloneValue<System.Array>(extra, 655, 712) : null, flag));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetStringValue()
		{
			System.Collections.IEnumerable loc1;
			loc1 = this.holder.W.GetCertificate().Wc();
			return (string)loc1;
		}

		public byte[] GetBytesValue()
		{
			object loc1;
			loc1 = this.holder.W.GetCertificate().P();
			return loc1 as byte[];
		}

		public void SetBytesValue(byte[] data)
		{
			try
			{
				this.holder.W.GetCertificate().K(data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 768, 839) : null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetBytesRange(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.W.GetCertificate().K(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetStringValue(string value)
		{
			try
			{
				this.holder.W.GetCertificate().K(BufferHelper.Ux(value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetDescription()
		{
			System.ICloneable loc1;
			loc1 = this.holder.W.GetCertificate().Wo();
			return (string)loc1;
		}

		public string GetTextValue()
		{
			System.Collections.Generic.IEnumerable<char> loc1;
			loc1 = this.holder.W.GetCertificate().WB();
			return (string)loc1;
		}

		public void SetTextInternal(string value)
		{
			try
			{
				this.holder.W.GetCertificate().l(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetNameValue()
		{
			object loc1;
			loc1 = this.holder.W.GetCertificate().Tg();
			return (string)loc1;
		}

		public string GetPathValue()
		{
			object loc1;
			loc1 = this.holder.W.GetCertificate().WP();
			return (string)loc1;
		}

		public string GetEnumerableValue()
		{
			System.Collections.IEnumerable loc1;
			loc1 = this.holder.W.GetCertificate().TQ();
			return (string)loc1;
		}

		public bool GetBoolValue()
		{
			bool loc1;
			loc1 = this.holder.W.GetCertificate().Wz();
			return loc1;
		}

		public string GetCloneableValue()
		{
			System.ICloneable loc1;
			loc1 = this.holder.W.GetCertificate().WF();
			return (string)loc1;
		}

		public string GetOptionalString()
		{
			object loc1;
			loc1 = this.holder.W.GetCertificate().TW();
			return loc1 as string;
		}

		public string GetObjectString()
		{
			object loc1;
			loc1 = this.holder.W.GetCertificate().TB();
			return (string)loc1;
		}

		public void SetTextValue(string value)
		{
			try
			{
				this.holder.W.GetCertificate().J(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetIntValue()
		{
			int loc1;
			loc1 = this.holder.W.GetCertificate().Tm();
			return loc1;
		}

		public string GetComparableString()
		{
			System.IComparable loc1;
			loc1 = this.holder.W.GetCertificate().Ta();
			return loc1 as string;
		}

		public string GetGenericString()
		{
			System.IComparable<string> loc1;
			loc1 = this.holder.W.GetCertificate().Tc();
			return (string)loc1;
		}

		public byte[] GetArrayBytes()
		{
			System.Array loc1;
			loc1 = this.holder.W.GetCertificate().c();
			return loc1 as byte[];
		}

		public void SetBytesOnly(byte[] data)
		{
			try
			{
				this.holder.W.GetCertificate().c(data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 671, 728) : null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetBytesSegment(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.W.GetCertificate().c(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetStringOnly(string value)
		{
			try
			{
				this.holder.W.GetCertificate().c(BufferHelper.Ux(value));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCloneableText()
		{
			System.ICloneable loc1;
			loc1 = this.holder.W.GetCertificate().o();
			return (string)loc1;
		}

		public void SetDescription(string value)
		{
			try
			{
				this.holder.W.GetCertificate().F(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetStoreTypeCode()
		{
			int loc1;
			loc1 = this.holder.W.GetCertificate().r();
			return loc1;
		}

		public string GetStoreTypeName()
		{
			System.IComparable loc1;
			try
			{
				int code = this.GetStoreTypeCode();
				switch (code)
				{
					case 0: loc1 = "USER"; break;
					case 1: loc1 = "MACHINE"; break;
					case 2: loc1 = "PFXFILE"; break;
					case 3: loc1 = "PFXBLOB"; break;
					case 4: loc1 = "JKSFILE"; break;
					case 5: loc1 = "JKSBLOB"; break;
					case 6: loc1 = "PEMKEY_FILE"; break;
					case 7: loc1 = "PEMKEY_BLOB"; break;
					case 8: loc1 = "PUBLIC_KEY_FILE"; break;
					case 9: loc1 = "PUBLIC_KEY_BLOB"; break;
					case 10: loc1 = "SSHPUBLIC_KEY_BLOB"; break;
					case 11: loc1 = "P7BFILE"; break;
					case 12: loc1 = "P7BBLOB"; break;
					case 13: loc1 = "SSHPUBLIC_KEY_FILE"; break;
					case 14: loc1 = "PPKFILE"; break;
					case 15: loc1 = "PPKBLOB"; break;
					case 16: loc1 = "XMLFILE"; break;
					case 17: loc1 = "XMLBLOB"; break;
					default:
						throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)code, "' is invalid.", 'r', '{'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public void SetStoreTypeCode(int code)
		{
			try
			{
				this.holder.W.GetCertificate().a(code);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetStoreTypeByName(string name)
		{
			try
			{
				if (name == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				System.IComparable<string> loc1;
				loc1 = MelmeTro.unauth_rst.NormalizeName<string>(name, 308, 354);
				if ((object)loc1 is string)
				{
					if (EnumCache.lct == null)
					{
						System.Collections.Generic.Dictionary<string, int> loc2;
						loc2 = new System.Collections.Generic.Dictionary<string, int>(18);
						loc2.Add("USER", 0);
						loc2.Add("MACHINE", 1);
						loc2.Add("PFXFILE", 2);
						loc2.Add("PFXBLOB", 3);
						loc2.Add("JKSFILE", 4);
						loc2.Add("JKSBLOB", 5);
						loc2.Add("PEMKEY_FILE", 6);
						loc2.Add("PEMKEY_BLOB", 7);
						loc2.Add("PUBLIC_KEY_FILE", 8);
						loc2.Add("PUBLIC_KEY_BLOB", 9);
						loc2.Add("SSHPUBLIC_KEY_BLOB", 10);
						loc2.Add("P7BFILE", 11);
						loc2.Add("P7BBLOB", 12);
						loc2.Add("SSHPUBLIC_KEY_FILE", 13);
						loc2.Add("PPKFILE", 14);
						loc2.Add("PPKBLOB", 15);
						loc2.Add("XMLFILE", 16);
						loc2.Add("XMLBLOB", 17);
						EnumCache.lct = loc2;
					}
					int lct;
					if (EnumCache.lct.TryGetValue((string)loc1, out lct))
					{
						this.SetStoreTypeCode(lct);
						return;
					}
				}
				throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", name, "' is invalid.", 'ʔ', 696));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetEnumerableText()
		{
			System.Collections.IEnumerable loc1;
			loc1 = this.holder.W.GetCertificate().Wx();
			return loc1 as string;
		}

		public void SetNameOnly(string value)
		{
			try
			{
				this.holder.W.GetCertificate().Y(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetOptionalName()
		{
			object loc1;
			loc1 = this.holder.W.GetCertificate().WT();
			return loc1 as string;
		}

		public string GetComparableName()
		{
			System.IComparable loc1;
			loc1 = this.holder.W.GetCertificate().TE();
			return loc1 as string;
		}

		public string GetObjectName()
		{
			object loc1;
			loc1 = this.holder.W.GetCertificate().TD();
			return loc1 as string;
		}

		public string GetOptionalText()
		{
			object loc1;
			loc1 = this.holder.W.GetCertificate().To();
			return loc1 as string;
		}

		public string GetGenericName()
		{
			System.IComparable loc1;
			loc1 = this.holder.W.GetCertificate().Tr();
			return (string)loc1;
		}

		public void SetTextOnly(string value)
		{
			try
			{
				this.holder.W.GetCertificate().o(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetHandleCount()
		{
			int loc1;
			loc1 = this.holder.W.GetCertificate().TH();
			return loc1;
		}

		public void SetHandleCount(int count)
		{
			try
			{
				this.holder.W.GetCertificate().P(count);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetGenericValue()
		{
			System.IComparable<string> loc1;
			loc1 = this.holder.W.GetCertificate().Tu();
			return (string)loc1;
		}

		public void RemoveItemAt(int index)
		{
			MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(this.holder.W.IsSecurityBypassed(), index, 'Ǟ', 497);
		}

		public void ClearItems()
		{
			TableInfoCollection.ClearList<System.Collections.ArrayList>(this.holder.W.IsSecurityBypassed(), 715, 748);
		}

		public void AddItem(string name, byte[] data, bool flag)
		{
			this.holder.W.IsSecurityBypassed().Add(new Attachment(name, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 140, 203) : null, flag));
		}

		public int GetItemCount()
		{
			int loc1;
			loc1 = ColumnVisitor.CountItems<System.Collections.ArrayList>(this.holder.W.IsSecurityBypassed(), 'Ε', 'Ϻ');
			return loc1;
		}

		public bool GetItemFlag(int index)
		{
			bool loc1;
			loc1 = ((Attachment)FileAttachment.GetListItem<System.Collections.ArrayList>(this.holder.W.IsSecurityBypassed(), index, 'Ĭ', 329)).IsInline();
			return loc1;
		}

		public string GetItemName(int index)
		{
			System.IEquatable<string> loc1;
			loc1 = ((Attachment)FileAttachment.GetListItem<System.Collections.ArrayList>(this.holder.W.IsSecurityBypassed(), index, 'ś', 318)).GetDivFlag();
			return loc1 as string;
		}

		public byte[] GetItemBytes(int index)
		{
			object loc1;
			loc1 = ((Attachment)FileAttachment.GetListItem<System.Collections.ArrayList>(this.holder.W.IsSecurityBypassed(), index, '̚', 895)).GetContent();
			return (byte[])loc1;
		}

		public string GetItemDecoded(int index)
		{
			System.ICloneable loc1;
			try
			{
				loc1 = TextBytes.B(((Attachment)FileAttachment.GetListItem<System.Collections.ArrayList>(this.holder.W.IsSecurityBypassed(), index, 'Ƽ', 473)).GetContent(), this.holder.W.GetCharset());
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public byte[] GetNativeBytes()
		{
			System.Array loc1;
			loc1 = this.holder.W.GetError();
			return loc1 as byte[];
		}

		public void SetNativeBytes(byte[] data)
		{
			try
			{
				this.holder.W.SetStoreData(data);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetNativeBytesSegment(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.W.SetStoreData(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetNativeEncodedText(string value)
		{
			try
			{
				this.holder.W.SetStoreData(TextBytes.F(value, this.holder.W.GetCharset()));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetNativeText()
		{
			System.IComparable loc1;
			loc1 = this.holder.W.GetStoreName();
			return loc1 as string;
		}

		public void SetNativeText(string value)
		{
			try
			{
				this.holder.W.SetStoreName(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetNativeStoreCode()
		{
			int loc1;
			loc1 = this.holder.W.GetStoreType();
			return loc1;
		}

		public string GetNativeStoreName()
		{
			System.IComparable<string> loc1;
			try
			{
				int code = this.GetNativeStoreCode();
				switch (code)
				{
					case 0: loc1 = "USER"; break;
					case 1: loc1 = "MACHINE"; break;
					case 2: loc1 = "PFXFILE"; break;
					case 3: loc1 = "PFXBLOB"; break;
					case 4: loc1 = "JKSFILE"; break;
					case 5: loc1 = "JKSBLOB"; break;
					case 6: loc1 = "PEMKEY_FILE"; break;
					case 7: loc1 = "PEMKEY_BLOB"; break;
					case 8: loc1 = "PUBLIC_KEY_FILE"; break;
					case 9: loc1 = "PUBLIC_KEY_BLOB"; break;
					case 10: loc1 = "SSHPUBLIC_KEY_BLOB"; break;
					case 11: loc1 = "P7BFILE"; break;
					case 12: loc1 = "P7BBLOB"; break;
					case 13: loc1 = "SSHPUBLIC_KEY_FILE"; break;
					case 14: loc1 = "PPKFILE"; break;
					case 15: loc1 = "PPKBLOB"; break;
					case 16: loc1 = "XMLFILE"; break;
					case 17: loc1 = "XMLBLOB"; break;
					default:
						throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)code, "' is invalid.", 'Ŵ', 'Ž'));
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return (string)loc1;
		}

		public void SetNativeStoreCode(int code)
		{
			try
			{
				this.holder.W.SetStoreType(code);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetNativeStoreByName(string name)
		{
			try
			{
				if (name == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				System.IConvertible loc1;
				loc1 = MelmeTro.unauth_rst.NormalizeName<string>(name, 286, 328);
				if ((string)loc1 != null)
				{
					if (EnumCache.lcu == null)
					{
						System.Collections.Generic.Dictionary<string, int> loc2;
						loc2 = new System.Collections.Generic.Dictionary<string, int>(18);
						loc2.Add("USER", 0);
						loc2.Add("MACHINE", 1);
						loc2.Add("PFXFILE", 2);
						loc2.Add("PFXBLOB", 3);
						loc2.Add("JKSFILE", 4);
						loc2.Add("JKSBLOB", 5);
						loc2.Add("PEMKEY_FILE", 6);
						loc2.Add("PEMKEY_BLOB", 7);
						loc2.Add("PUBLIC_KEY_FILE", 8);
						loc2.Add("PUBLIC_KEY_BLOB", 9);
						loc2.Add("SSHPUBLIC_KEY_BLOB", 10);
						loc2.Add("P7BFILE", 11);
						loc2.Add("P7BBLOB", 12);
						loc2.Add("SSHPUBLIC_KEY_FILE", 13);
						loc2.Add("PPKFILE", 14);
						loc2.Add("PPKBLOB", 15);
						loc2.Add("XMLFILE", 16);
						loc2.Add("XMLBLOB", 17);
						EnumCache.lcu = loc2;
					}
					int lcu;
					if (EnumCache.lcu.TryGetValue((string)loc1, out lcu))
					{
						this.SetNativeStoreCode(lcu);
						return;
					}
				}
				throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", name, "' is invalid.", 'ǟ', 499));
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetNativeValueFor(string name)
		{
			System.IComparable<string> loc1;
			try
			{
				loc1 = ((SessionBase)this.holder.W).QueryProperty(name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public void SetNamedInt(string name, int value)
		{
			try
			{
				this.holder.W.SaveCertificate(name, value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void OpenNamed(string name)
		{
			try
			{
				this.holder.W.CreateKeyContainer(name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void CloseStore()
		{
			try
			{
				this.holder.W.ReleaseCertificate();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void LoadNamed(string name)
		{
			try
			{
				this.holder.W.DeleteKeyContainer(name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetNamedPair(string name, string value)
		{
			try
			{
				this.holder.W.WriteExportFile(name, value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetNamedPair(string name, string value)
		{
			System.IComparable<string> loc1;
			try
			{
				loc1 = this.holder.W.CreateCertificateRequest(name, value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public void SetNamedTriple(string first, string second, string third)
		{
			try
			{
				this.holder.W.WriteKeyFile(first, second, third);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetBytesNamed(byte[] data, string name)
		{
			try
			{
				this.holder.W.ImportPkcs7Data(data, name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetNamedNumber(string name, int value)
		{
			try
			{
				this.holder.W.ImportCertificate(name, value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetWorkingValue()
		{
			System.IComparable<string> loc1;
			try
			{
				loc1 = this.holder.W.EnumerateCurrentUserStores();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return (string)loc1;
		}

		public string GetWorkingName()
		{
			object loc1;
			try
			{
				loc1 = this.holder.W.ReadProviderInfo();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return (string)loc1;
		}

		public string GetWorkingDescription()
		{
			System.IComparable loc1;
			try
			{
				loc1 = this.holder.W.EnumerateLocalMachineStores();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public string GetWorkingText()
		{
			System.Collections.IEnumerable loc1;
			try
			{
				loc1 = this.holder.W.SerializeCertificateChain();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public void RemoveNamed(string name)
		{
			try
			{
				this.holder.W.LoadCertificate(name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetNamedText(string name)
		{
			System.Collections.Generic.IEnumerable<char> loc1;
			try
			{
				loc1 = this.holder.W.ReadCertificateFromPath(name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public void ResetStore()
		{
			try
			{
				this.holder.W.Reset();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void DeleteNamed(string name)
		{
			try
			{
				this.holder.W.ExportCertificate(name);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetCurrentName()
		{
			object loc1;
			try
			{
				loc1 = this.holder.W.BuildCertificateChain();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public string GetEncodedText(byte[] data, int length)
		{
			System.Collections.IEnumerable loc1;
			try
			{
				loc1 = this.holder.W.EncodeCertificateData(data, length);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return loc1 as string;
		}

		public virtual void OnItemChangedWithIndex(byte[] data, string first, string second, string third, int index, int count)
		{
			if (this.listener != null)
			{
				this.listener.OnCertificate(data, first, second, third, index, count);
			}
		}

		public virtual void OnItemChanged(byte[] data, string first, string second, string third, bool flag)
		{
			if (this.listener != null)
			{
				this.listener.OnCertificateEntry(data, first, second, third, flag);
			}
		}

		public virtual void OnCodeChanged(int code, string message)
		{
			if (this.listener != null)
			{
				this.listener.OnError(code, message);
			}
		}

		public virtual void OnNamedChanged(string name, int code, string message, int count)
		{
			if (this.listener != null)
			{
				this.listener.OnKeyStatus(name, code, message, count);
			}
		}

		public virtual void OnNameChanged(string name)
		{
			if (this.listener != null)
			{
				this.listener.OnLog(name);
			}
		}
	}

	public partial class DefaultKeyStore : KeyStoreWrapper2
	{
		public DefaultKeyStore() :
				this(null)
		{
		}

		public DefaultKeyStore(IKeyStoreListener listener) :
				base(listener)
		{
		}
	}
}
