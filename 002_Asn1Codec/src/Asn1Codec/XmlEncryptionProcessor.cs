/*
 * Drives XML encryption and decryption: the caller sets options, then calls GetCurrentName2 to
 * encrypt or IsWindowsPlatform to decrypt. Encryption writes encrypted data under a temporary name
 * held in state.middle and then inserts encrypted keys against that name. Decryption turns the
 * matches found by an ElementFinder into two EncryptedElement lists and hands them, with
 * digestBytes and the data key, to an EncryptedDataDecryptor. Options live in private fields, in
 * WorkState and in inherited members such as Items, Marker and Reader. ReadConfigValue reads or
 * writes them by name, and every helper gets this object's XmlAlgorithmMapper writer.
 */
using System.Collections;

namespace Asn1Codec
{
	/// <summary>
	/// Encrypts or decrypts XML, forwarding listener events to the owner when the owner is itself
	/// an IEncryptionListener; settings persist until ResetDocument resets them.
	/// </summary>
	internal sealed class XmlEncryptionProcessor : XmlSecurityHandler, IEncryptionListener, IEncryptionOptions
	{
		/// <summary>
		/// Passed to both the encrypted-data writer and the decryptor, and exposed through
		/// GetDigestBytes and SetDigestBytes.
		/// </summary>
		private ByteBuffer4 digestBytes;
		/// <summary>
		/// Backs the RSAHashAlgorithm and OAEPRSAHashAlgorithm options through SetCharset and
		/// ThrowPendingErrors. It resets to "SHA1" and is handed to the writer's
		/// SetDigestAlgorithm.
		/// </summary>
		private ByteBuffer3 rsaHashAlgorithm;
		/// <summary>
		/// Backs the UseOAEP option through SetFlag and GetFlag.
		/// </summary>
		private bool useOaep;
		/// <summary>
		/// Returned by GetWriter and given to GenerateContent during encryption; ResetDocument here
		/// does not clear it.
		/// </summary>
		private CertificateHolder encryptionKey;
		/// <summary>
		/// Working values grouped in one object; ResetDocument recreates any member found null and
		/// resets all of them except isActive.
		/// </summary>
		internal sealed class WorkState
		{
		    /// <summary>
		    /// Filled by the ElementFinder during decryption; each entry becomes one
		    /// EncryptedElement in Dispatcher.
		    /// </summary>
		    internal StringList root;
		    internal ByteBuffer3 left;
		    internal ByteBuffer3 right;
		    /// <summary>
		    /// Passed together with Items to both the encrypted-data writer and the key inserter.
		    /// </summary>
		    internal StringList link;
		    internal ByteBuffer3 middle;
		    /// <summary>
		    /// Algorithm name, set through SetAlgorithm and reset to TripleDesName.
		    /// </summary>
		    internal ByteBuffer3 tail;
		    /// <summary>
		    /// OAEPParams value, handed to the writer's ParseNumber.
		    /// </summary>
		    internal ByteBuffer3 head;
		    internal bool isActive;
		    /// <summary>
		    /// Data key for decryption; ResetDocument sets it back to null.
		    /// </summary>
		    internal CertificateHolder handler;
		    /// <summary>
		    /// EncryptedElement list built from Children, passed alongside Dispatcher in
		    /// DecryptElements.
		    /// </summary>
		    internal EntryList timer;
		}

		private WorkState state = new WorkState();

		public XmlEncryptionProcessor(object owner, object context)
			: base(owner, context)
		{
			state = new WorkState();
			state.root = new StringList();
			Children = new StringList();
			digestBytes = new ByteBuffer4();
			state.left = new ByteBuffer3();
			state.right = new ByteBuffer3();
			state.link = new StringList();
			Items = new StringList();
			state.middle = new ByteBuffer3();
			state.tail = new ByteBuffer3();
			rsaHashAlgorithm = new ByteBuffer3();
			Marker = new ByteBuffer3();
			state.head = new ByteBuffer3();
			Writer3 = new EntryList();
			Reader = new EntryList();
			Dispatcher = new EntryList();
			state.timer = new EntryList();
			Builder = null;
			// Builder stays null unless the owner implements IEncryptionListener, and each
			// forwarding method below then does nothing.
			if (owner is IEncryptionListener)
			{
				Builder = (IEncryptionListener)owner;
			}
			// ResetDocument applies the defaults; an OpmlException raised while resetting is swallowed so
			// construction still succeeds.
			try
			{
				useOaep = false;
				state.isActive = false;
				ResetDocument();
			}
			catch (OpmlException)
			{
			}
		}

		/// <summary>
		/// The explicit interface entry routes through OnError, so an IEncryptionListener owner
		/// receives OnErrorReported.
		/// </summary>
		void IEncryptionListener.OnErrorReported(int code, string description) { OnError(code, description); }

		public override void OnError(int code, string description)
		{
			// Call the parent event method
			if (Builder != null)
			{
				Builder.OnErrorReported(code, description);
			}
		}

		public override void NotifyStoreText(string text, int level, string detail)
		{
			// Call the parent event method
			if (Builder != null)
			{
				Builder.NotifyStoreText(text, level, detail);
			}
		}

		public override void NotifyStoreName(string name)
		{
			// Call the parent event method
			if (Builder != null)
			{
				Builder.NotifyStoreName(name);
			}
		}

		public override void NotifyStoreArray(long bytesTransferred, int percentDone, int direction, bool[] cancel)
		{
			// Call the parent event method
			if (Builder != null)
			{
				// The same cancel array is handed on, so a value the owner stores in it is visible
				// to the caller.
				Builder.NotifyStoreArray(bytesTransferred, percentDone, direction, cancel);
			}
		}

		public CertificateHolder GetWriter()
		{
			return encryptionKey;
		}

		public void SetEncryptionKey(CertificateHolder key)
		{
			encryptionKey = key;
		}

		/// <summary>
		/// Returns the data key stored by SetDataKey.
		/// </summary>
		public CertificateHolder IsPreserveWhitespace()
		{
			return state.handler;
		}

		public void SetDataKey(CertificateHolder key)
		{
			state.handler = key;
		}

		public EntryList GetNameSegment()
		{
			return Writer3;
		}

		public byte[] GetDigestBytes()
		{
			return digestBytes.i();
		}

		public EntryList GetIndentLevel()
		{
			return Reader;
		}

		public void SetDigestBytes(byte[] value)
		{
			digestBytes.d(value);
		}

		public override string GetName()
		{
			return state.tail.o();
		}

		public override void SetAlgorithm(string value)
		{
			state.tail.x(value);
		}

		public override void SetFlag(bool value)
		{
			useOaep = value;
		}

		public override bool GetFlag()
		{
			return useOaep;
		}

		public override void SetMimeType(string value)
		{
			state.left.x(value);
		}

		public override string GetMimeType()
		{
			return state.left.o();
		}

		public override void SetPath(string value)
		{
			state.right.x(value);
		}

		public override string GetPath()
		{
			return state.right.o();
		}

		public void SetCharset(string value)
		{
			rsaHashAlgorithm.x(value);
		}

		/// <summary>
		/// Returns the RSA hash name stored by SetCharset.
		/// </summary>
		public string ThrowPendingErrors()
		{
			return rsaHashAlgorithm.o();
		}

		public string GetContent()
		{
			return Marker.o();
		}

		public void IsKeyWrapUri(string value)
		{
			Marker.x(value);
		}

		public string GetPosition()
		{
			return state.head.o();
		}

		public void QueryProperty(string value)
		{
			state.head.x(value);
		}

		/// <summary>
		/// Encryption entry point. WriteEncryptedData must run before InsertEncryptedKeys, because
		/// the inserter is pointed at the state.middle name that the writer outputs to.
		/// </summary>
		public void GetCurrentName2()
		{
			ReportInfo("Starting to encrypt XML.");
			base.GetPosition();
			try
			{
				ReadTempName(state.middle);
				WriteRange(0, 100, 0, 0);
				WriteEncryptedData();
				InsertEncryptedKeys();
				WriteRange(0, 100, 100, 0);
			}
			finally
			{
				// Runs on failure too, so the temporary output is cleaned up and its name cleared
				// before an exception leaves.
				ReportInfo("Finished encrypting XML.");
				TryCleanupFile(state.middle.o());
				state.middle.l();
			}
		}

		public void IsWindowsPlatform()
		{
			ReportInfo("Starting to decrypt XML.");
			base.GetPosition();
			bool usedTempFile = false;
			try
			{
				// Stream or progress-event input is first staged under a temporary name set as the
				// prefix. usedTempFile limits cleanup to that case.
				if (SourceStream != null || ReadFromProgressEvent)
				{
					ByteBuffer3 buffer = new ByteBuffer3();
					ReadTempName(buffer);
					base.SetPrefix(buffer.o());
					usedTempFile = true;
				}
				WriteRange(0, 100, 0, 0);
				ReadEncryptedElements();
				DecryptElements();
				WriteRange(0, 100, 100, 0);
			}
			finally
			{
				ReportInfo("Finished decrypting XML.");
				if (usedTempFile)
				{
					TryCleanupFile(((XmlOutputWriter)this).IsSecurityBypassed());
					// The prefix is reset so a later call does not pick up the temporary name
					// again.
					base.SetPrefix("");
				}
			}
		}

		/// <summary>
		/// Any null collection or buffer is recreated first, so the resets and default assignments
		/// that follow never meet null.
		/// </summary>
		public override void ResetDocument()
		{
			base.ResetDocument();
			if (Children == null)
			{
				Children = new StringList();
			}
			if (state.root == null)
			{
				state.root = new StringList();
			}
			if (Writer3 == null)
			{
				Writer3 = new EntryList();
			}
			if (Reader == null)
			{
				Reader = new EntryList();
			}
			if (Dispatcher == null)
			{
				Dispatcher = new EntryList();
			}
			if (state.timer == null)
			{
				state.timer = new EntryList();
			}
			if (digestBytes == null)
			{
				digestBytes = new ByteBuffer4();
			}
			if (state.left == null)
			{
				state.left = new ByteBuffer3();
			}
			if (state.link == null)
			{
				state.link = new StringList();
			}
			if (Items == null)
			{
				Items = new StringList();
			}
			if (state.right == null)
			{
				state.right = new ByteBuffer3();
			}
			if (state.middle == null)
			{
				state.middle = new ByteBuffer3();
			}
			if (state.tail == null)
			{
				state.tail = new ByteBuffer3();
			}
			if (rsaHashAlgorithm == null)
			{
				rsaHashAlgorithm = new ByteBuffer3();
			}
			if (Marker == null)
			{
				Marker = new ByteBuffer3();
			}
			if (state.head == null)
			{
				state.head = new ByteBuffer3();
			}
			// Defaults are no data key, TripleDesName as the algorithm, and "SHA1" for both hash
			// settings.
			state.handler = null;
			state.tail.x(TripleDesName);
			Children.B();
			state.root.B();
			state.link.B();
			Items.B();
			rsaHashAlgorithm.x("SHA1");
			Marker.x("SHA1");
			state.head.l();
			TableInfoCollection.ClearList<ArrayList>(Writer3, 451, 484);
			TableInfoCollection.ClearList<ArrayList>(Reader, 390, 417);
			TableInfoCollection.ClearList<ArrayList>(Dispatcher, 57, 30);
			TableInfoCollection.ClearList<ArrayList>(state.timer, 462, 489);
			digestBytes.e();
			state.left.l();
			state.right.l();
			state.middle.l();
			((NamespaceXmlWriter)this).SetMode(2);
		}

		/// <summary>
		/// Fails with ResultCode609 when state.root.v() is 0, before Dispatcher or state.timer are
		/// touched. Otherwise both lists are cleared and rebuilt with one EncryptedElement per
		/// found entry.
		/// </summary>
		private void ReadEncryptedElements()
		{
			ElementFinder finder = new ElementFinder();
			SetDepth(5);
			SetWidth(20);
			((XmlAlgorithmMapper)finder).SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			finder.CopyFrom(this);
			finder.FindElements(state.root, Children);
			if (state.root.v() == 0)
			{
				throw new OpmlException(XmlAlgorithmMapper.ResultCode609, "Required element \"<EncryptedData>\" is missing.");
			}
			TableInfoCollection.ClearList<ArrayList>(Dispatcher, 379, 348);
			TableInfoCollection.ClearList<ArrayList>(state.timer, 502, 465);
			SetDepth(25);
			SetWidth(40);
			for (int index = 0; index < state.root.v(); index++)
			{
				// Each new element is appended and then fetched back as the last item to build it.
				// Root entries build with false and Children entries with true.
				EncryptedElement element = new EncryptedElement();
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(Dispatcher, element, 105, '\u007F');
				EncryptedElement current = (EncryptedElement)Dispatcher.PeekItem(Dispatcher.GetCount() - 1);
				// Integer division splits 0..15 into contiguous slices; with 3 entries, index 1
				// gives start 15*1/3 = 5 and end 15*2/3 = 10.
				int start = 15 * index / state.root.v();
				int end = 15 * (index + 1) / state.root.v();
				WriteSpan(start, 0);
				current.BuildStructure(state.root.J(index), false);
				WriteSpan(end, 0);
			}
			SetDepth(45);
			SetWidth(55);
			// When Children.v() is 0 the body never runs, so nothing is divided by it.
			for (int index = 0; index < Children.v(); index++)
			{
				EncryptedElement element = new EncryptedElement();
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.timer, element, 859, '\u034D');
				EncryptedElement current = (EncryptedElement)state.timer.PeekItem(state.timer.GetCount() - 1);
				// The same slicing over 0..10; with 4 entries, index 2 spans 10*2/4 = 5 to 10*3/4
				// = 7.
				int start = 10 * index / Children.v();
				int end = 10 * (index + 1) / Children.v();
				WriteSpan(start, 0);
				current.BuildStructure(Children.J(index), true);
				WriteSpan(end, 0);
			}
		}

		/// <summary>
		/// Output goes under the temporary name in state.middle. The MGF1 setting (Marker), the RSA
		/// hash setting and the OAEPParams value are handed over before GenerateContent runs with
		/// the key, the digest bytes and both string lists.
		/// </summary>
		private void WriteEncryptedData()
		{
			EncryptedDataWriter writer = new EncryptedDataWriter();
			SetRangeStart(5);
			SetRangeEnd(70);
			((XmlAlgorithmMapper)writer).SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			writer.CopyFrom(this);
			((XmlOutputWriter)writer).SetOutputFile(state.middle.o());
			writer.SetNamespaceUri(Marker.o());
			writer.SetDigestAlgorithm(rsaHashAlgorithm.o());
			writer.ParseNumber(state.head.o());
			writer.GenerateContent((XmlSecurityHandler)this, Reader, digestBytes, encryptionKey, Items, state.link);
		}

		/// <summary>
		/// Receives the state.middle name that WriteEncryptedData wrote to, plus the same Items and
		/// state.link lists.
		/// </summary>
		private void InsertEncryptedKeys()
		{
			EncryptedKeyInserter inserter = new EncryptedKeyInserter();
			SetRangeStart(75);
			SetRangeEnd(95);
			SetStrictMode(true);
			((XmlAlgorithmMapper)inserter).SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			inserter.SetNamespaceUri(state.middle.o());
			inserter.InsertEncryptedKeys(this, Items, state.link);
		}

		/// <summary>
		/// Needs ReadEncryptedElements to have filled Dispatcher and state.timer first; it passes
		/// them on with digestBytes and the data key in state.handler.
		/// </summary>
		private void DecryptElements()
		{
			EncryptedDataDecryptor decryptor = new EncryptedDataDecryptor();
			SetDepth(60);
			SetWidth(95);
			SetStrictMode(true);
			((XmlAlgorithmMapper)decryptor).SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			decryptor.CopyFrom(this);
			decryptor.Decrypt(this, Dispatcher, state.timer, digestBytes, state.handler);
		}

		/// <summary>
		/// Handles the named settings. When config.IsBare() is true the current value is returned as a
		/// string; otherwise the value is stored and "" is returned. Unknown names go to the base
		/// class.
		/// </summary>
		protected internal override string ReadConfigValue(ConnectionOptions7 config)
		{
			object result;
			if (config.MatchesName("KeyName"))
			{
				if (config.IsBare())
				{
					result = GetMimeType();
					return (string)result;
				}
				SetMimeType(config.GetValue());
			}
			else if (config.MatchesName("UseOAEP"))
			{
				if (config.IsBare())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", (object)GetFlag(), 876, 800);
					return (string)result;
				}
				SetFlag(config.ParseBool());
			}
			else if (config.MatchesName("EncryptedKeyXPath"))
			{
				if (config.IsBare())
				{
					result = state.right.o();
					return (string)result;
				}
				state.right.x(config.GetValue());
			}
			else if (config.MatchesName("RSAHashAlgorithm") || config.MatchesName("OAEPRSAHashAlgorithm"))
			{
				if (config.IsBare())
				{
					result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", ThrowPendingErrors(), 104, 'Q');
					return (string)result;
				}
				SetCharset(config.GetValue());
			}
			else if (config.MatchesName("MGF1HashAlgorithm") || config.MatchesName("OAEPMGF1HashAlgorithm"))
			{
				if (config.IsBare())
				{
					result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", GetContent(), 919, '\u03AE');
					return (string)result;
				}
				IsKeyWrapUri(config.GetValue());
			}
			else if (config.MatchesName("OAEPParams"))
			{
				if (config.IsBare())
				{
					result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", GetPosition(), 115, 'J');
					return (string)result;
				}
				QueryProperty(config.GetValue());
			}
			else
			{
				// Unknown names return the base class result directly, not the trailing "".
				result = base.ReadConfigValue(config);
				return (string)result;
			}
			return "";
		}
	}
}
