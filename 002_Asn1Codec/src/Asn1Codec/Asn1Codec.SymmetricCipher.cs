using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO;

using System.Data.SqlClient;
using System.Data.Common;




namespace Asn1Codec
{
	/// <summary>
	///   Perform symmetric encryption and decryption of streams with this high-speed provider.
	/// </summary>
	public class SymmetricCipher : CipherBase3, IBlockCipher2, IDisposable
	{
			#region Constant Definitions
	
			public const int BlockModeCbc = 0;
			public const int BlockModeEcb = 1;
			public const int BlockModeOfb = 2;
			public const int BlockModeCfb = 3;
			public const int BlockModeCts = 4;
			public const int BlockModeOfb8 = 5;
			/// <summary>
			/// The numbering skips 6. GetBlockModeText maps only the listed values and throws for
			/// any other, including 6.
			/// </summary>
			public const int BlockModeCfb8 = 7;
			public const int PaddingPkcs7 = 0;
			public const int PaddingZeros = 1;
			public const int PaddingNone = 2;
			public const int PaddingAnsiX923 = 3;
			public const int PaddingIso10126 = 4;
			#endregion

		private DynamicHuffmanTree.SymbolEntry parameters;


		/// <summary>
		///   Constructs a new instance of the cipher.
		/// </summary>
		/// <param name="msgListener">The object being used for the events of the object. Set to null (Nothing in Visual Basic) to use none.</param>
		public SymmetricCipher() : this((CipherNoticeSource)null) {}
		public SymmetricCipher(CipherNoticeSource msgListener) : base() 
		{
			// One holder keeps both the listener (SymbolKind) and the object that every member
			// below delegates to (ExtraBitsValue), so Dispose and SetListener each touch only one
			// field.
			parameters = new DynamicHuffmanTree.SymbolEntry();
			parameters.ExtraBitsValue = null;
			parameters.SymbolKind = null;
			// The listener is stored before ExtraBitsValue is built, so notices raised while the
			// defaults are set can already reach it.
			parameters.SymbolKind = msgListener;

			// An OpmlException here is swallowed. ExtraBitsValue may then be null or only partly
			// configured, and later calls see whatever state was reached.
			try {
				parameters.ExtraBitsValue = new ChecksumStream(this, this);
			// These defaults set block mode 0 (CBC), padding 0 (PKCS7), empty key, IV and salt,
			// empty file names, no overwrite and unbuffered mode. The getters therefore return
			// these values until the caller changes them.
			parameters.ExtraBitsValue.SetCipherMode(0);
			parameters.ExtraBitsValue.ParseInteger("");
			parameters.ExtraBitsValue.SetKeyMaterial(new byte[0]);
			parameters.ExtraBitsValue.SetResult(new byte[0]);
			parameters.ExtraBitsValue.SetKey(new byte[0]);
			parameters.ExtraBitsValue.SetSalt("");
			parameters.ExtraBitsValue.QueryProperty("");
			parameters.ExtraBitsValue.SetOverwrite(false);
			parameters.ExtraBitsValue.SetPaddingIndex(0);
			parameters.ExtraBitsValue.SetBufferedMode(false);
				
			}
			catch(OpmlException) {
				}
		}

		#region Dispose

		/// <summary>
		///   Dispose Method of IDisposable.
		/// </summary>
		public void Dispose()
		{
			// ExtraBitsValue is set to null after disposing, so a second Dispose does nothing. Any
			// other member called after Dispose dereferences null.
			if (parameters.ExtraBitsValue != null)
			{
				parameters.ExtraBitsValue.Dispose();
			  	parameters.ExtraBitsValue = null;
			}
		}
		#endregion
		/// <summary>
		///  Changes the outbound message listener.
		/// </summary>
		/// <param name= "msgListener"> target object.</param>
		/// 
		public void SetListener(CipherNoticeSource msgListener)
		{
			parameters.SymbolKind = msgListener;
		}
		/// <summary>
		///  Crypto Block Mode. This method retrieves the value of the BlockMode Prop.
		/// </summary>
		/// 
		public int GetBlockMode()
		

		{
				
				   // This call has no try/catch, so its exceptions reach the caller unwrapped,
				   // unlike the setters.
				   int kisbk = parameters.ExtraBitsValue.ThrowPendingErrors();

			return kisbk;
		}
		public string GetBlockModeText()

		
		{
			try {
				int mode = GetBlockMode();
				switch(mode)
				{
					
					case BlockModeCbc:
						return "CBC";
					case BlockModeEcb:
						return "ECB";
					case BlockModeOfb:
						return "OFB";
					case BlockModeCfb:
						return "CFB";
					case BlockModeCts:
						return "CTS";
					case BlockModeOfb8:
						return "8OFB";
					case BlockModeCfb8:
						return "8CFB";
					default:
						throw new OpmlException("The Enum value '" + mode + "' is invalid.");
				}
			}
			catch(OpmlException ex ){
				// OpmlException is rethrown as CryptoWrapperException, so callers of the public
				// members see only the wrapper type. Every wrapped member below follows the same
				// pattern.
				throw new CryptoWrapperException(ex);	
			}
		}
		/// <summary>
		///  Crypto Block Mode. This method sets the enum number value of the BlockMode Prop. 
		/// </summary>
		/// 
		public void SetBlockMode(int value)
		{
			try {
				parameters.ExtraBitsValue.SetCipherMode(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		/// <summary>
		///  Crypto Block Mode. This method passed a string and sets the enum number value of the BlockMode Prop. 
		/// </summary>
		/// 
		
		public void SetBlockModeText(string mode) 
			
		{
            try {
                // A null is rejected explicitly and surfaces as CryptoWrapperException rather than
                // a NullReferenceException.
                if(mode == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                // The input is normalised before matching, so the accepted spellings depend on
                // NormalizeName, and the cases compare against its upper-case results. An
                // unmatched result throws and names the original string.
                switch((string)MelmeTro.unauth_rst.NormalizeName(mode, 329, 287))
                {
                    case "CBC":
                        SetBlockMode(BlockModeCbc);
                        break;
                    case "ECB":
                        SetBlockMode(BlockModeEcb);
                        break;
                    case "OFB":
                        SetBlockMode(BlockModeOfb);
                        break;
                    case "CFB":
                        SetBlockMode(BlockModeCfb);
                        break;
                    case "CTS":
                        SetBlockMode(BlockModeCts);
                        break;
                    case "8OFB":
                        SetBlockMode(BlockModeOfb8);
                        break;
                    case "8CFB":
                        SetBlockMode(BlockModeCfb8);
                        break;
                    default:
                        throw new OpmlException("The Enum string value '" + mode + "' is invalid.");
                }
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>
		///   Encoding of Crypto Key.  This method retrieves the Key encoding value of the Crypto.
		/// </summary>
		/// 
		public string GetKeyEncoding()

		
		{

            return parameters.ExtraBitsValue.GetTimeout2();
		}

		/// <summary>
		///   Encoding of Crypto Key.  This method sets the Key encoding value of the Crypto.
		/// </summary>
		/// 
		public void SetKeyEncoding(string value)

		
		{
			try {
				parameters.ExtraBitsValue.ParseInteger(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>
		///  Crypto Key is the secret key used. 
		///  Along with IV, this is the most important prop to be user for crypto encryption.
		/// </summary>
		/// 
		public byte[] GetKey()

		
		{

			return parameters.ExtraBitsValue.GetKeyMaterial();
		}

		public void SetKey(byte[] value)
		{
			try {
				parameters.ExtraBitsValue.SetKeyMaterial(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetKey(byte[] value, int offset, int length)
		{
			try {
				// Only the range value[offset, offset+length) is passed on, so callers can hand
				// over a slice of a larger buffer.
				parameters.ExtraBitsValue.SetKeyMaterial(BufferHelper.F(value, offset, length));
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetKey(string value)
		{
			try {
				// The string is turned into bytes with the charset in effect at this call. A later
				// charset change does not affect a key that is already set. The string overloads
				// of SetIV and SetSalt behave the same way.
				parameters.ExtraBitsValue.SetKeyMaterial(TextBytes.F(value, parameters.ExtraBitsValue.GetCharset()));
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		/// <summary>
		///   Crypto IV is the used for inital value for block chaining modes option.
		///   Not used in ECB mode.
		/// </summary>
		/// 
		public byte[] GetIV()

		
		{

			// The IV is read and written through the GetResult/SetResult pair.
			byte[] result = parameters.ExtraBitsValue.GetResult() as byte[];

			return result;
		}

		public void SetIV(byte[] value)
			
		{
			try {
				parameters.ExtraBitsValue.SetResult(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetIV(byte[] value, int offset, int length)
		{
			try {
				parameters.ExtraBitsValue.SetResult(BufferHelper.F(value, offset, length));
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetIV(string value)
		{
			try {
				parameters.ExtraBitsValue.SetResult(TextBytes.F(value, parameters.ExtraBitsValue.GetCharset()));
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
				

		/// <summary>
		///  Crypto Salt is not used by basic crypto mechanism.
		/// </summary>
		/// 
		public byte[] GetSalt()

		
		{
			// The salt is stored through the GetKey/SetKey pair, while the cipher key uses
			// GetKeyMaterial/SetKeyMaterial. Swapping these pairs would exchange the key and the
			// salt.
			byte[] result = parameters.ExtraBitsValue.GetKey() as byte[];

			return result;
		}

		public void SetSalt(byte[] value)
		{
			try {
				parameters.ExtraBitsValue.SetKey(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetSalt(byte[] value, int offset, int length)
		{
			try {
				parameters.ExtraBitsValue.SetKey(BufferHelper.F(value, offset, length));
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetSalt(string value)
		{
			try {
				parameters.ExtraBitsValue.SetKey(TextBytes.F(value, parameters.ExtraBitsValue.GetCharset()));
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public string GetInputFile()

		
		{
			// The input file name goes through GetSalt/SetSalt.
			string result = parameters.ExtraBitsValue.GetSalt();

			return result;
		}
		public void SetInputFile(string value)
		{
			try {
				parameters.ExtraBitsValue.SetSalt(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public string GetOutputFile()

		
		{
			return parameters.ExtraBitsValue.GetOutputFileName();
	    }
		public void SetOutputFile(string value)
		{
			try {
				// The output file name is written with QueryProperty but read back with
				// GetOutputFileName.
				parameters.ExtraBitsValue.QueryProperty(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] GetOutputData()

		
		{
			// Output data is read through GetIvBytes.
			return parameters.ExtraBitsValue.GetIvBytes() as byte[];
		}
		public bool GetOverwrite()

		
		{
			return parameters.ExtraBitsValue.GetOverwrite();
		}
		public void SetOverwrite(bool value)
		{
			try {
				parameters.ExtraBitsValue.SetOverwrite(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public int GetPadding()

		
		{
			
			return parameters.ExtraBitsValue.GetPaddingIndex();
		}

		public string GetPaddingText()

		
		{
			
			try {
				int padding = GetPadding();
				switch(padding)
				{
					
					case PaddingPkcs7:
						return "PKCS7";
					case PaddingZeros:
						return "ZEROS";
					case PaddingNone:
						return "NONE";
					case PaddingAnsiX923:
						return "ANSIX923";
					case PaddingIso10126:
						return "ISO10126";
					default:
						throw new OpmlException("The Enum value '" + padding + "' is invalid.");
				}
			}
			catch(OpmlException ex ){
				throw new CryptoWrapperException(ex);	
			}
		}

		public void SetPadding(int value)
		{
			try {
				parameters.ExtraBitsValue.SetPaddingIndex(value);
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetPaddingText(string value)

		{
			try {
				if(value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// The numeric arguments differ from those in SetBlockModeText. Accepted forms are
				// whatever NormalizeName returns for these arguments.
				switch(MelmeTro.unauth_rst.NormalizeName(value, 865, 823))
				{
					
					
					case "PKCS7":
						SetPadding(PaddingPkcs7);
						break;
					case "ZEROS":
						SetPadding(PaddingZeros);
						break;
					case "NONE":
						SetPadding(PaddingNone);
						break;
					case "ANSIX923":
						SetPadding(PaddingAnsiX923);
						break;
					case "ISO10126":
						SetPadding(PaddingIso10126);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public bool GetBufferedMode()

		
		{
			return parameters.ExtraBitsValue.GetBufferedMode();
		}

		public void SetBufferedMode(bool value)
		{
			try {
				parameters.ExtraBitsValue.SetBufferedMode(value);
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public string QueryProperty(string input)
			
		{
			try {
				// The cast to SessionBase is not guarded. If ExtraBitsValue is not a SessionBase,
				// an InvalidCastException escapes unwrapped.
				return ((SessionBase)parameters.ExtraBitsValue).QueryProperty(input) as string;
			}
				catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public void Decrypt()
		{
			try {
				// This works on the configured input and output (files or streams), not on byte
				// arrays. Use DecryptBytes for in-memory data.
				parameters.ExtraBitsValue.DecryptStream();
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		/// <summary>
		/// final marks the last chunk. The chunked calls are passed straight to the engine and no
		/// state is kept here.
		/// </summary>
		public byte[] DecryptBytes(byte[] input, bool final)
		{
			try {
				return parameters.ExtraBitsValue.DecryptBytes(input, final) as byte[];

			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public void Encrypt()
		{
			try {
				parameters.ExtraBitsValue.EncryptStream();
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public byte[] EncryptBytes(byte[] input, bool final)
		{
			try {
				return parameters.ExtraBitsValue.EncryptBytes(input, final); 
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public void Reset()
		
		{
			try {
				// Reset is passed straight to ResetSession. Which properties it clears is decided
				// there.
				parameters.ExtraBitsValue.ResetSession();
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		public void SetInputStream(Stream tInstream)
		{
			try {
				// The stream is cast to StreamAdapter. Any other Stream type throws
				// InvalidCastException, which this catch does not wrap.
				parameters.ExtraBitsValue.SetInputStream((StreamAdapter)tInstream);
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}

		public void SetOutputStream(Stream tOutstream)
		{
			try {
				// The same cast rule applies to the output stream.
				parameters.ExtraBitsValue.SetOutputStreamTarget((StreamAdapter)tOutstream);
			}
			catch(OpmlException ex){
				throw new CryptoWrapperException(ex);
			}
		}
		/// <summary>
		/// Without a listener, status notices are dropped. Overrides can intercept them even when
		/// no listener is set.
		/// </summary>
		public virtual void NotifyStatus(int statusCode, String description) {
			if (parameters.SymbolKind != null) parameters.SymbolKind.OnStatusNotice(statusCode, description);
		}
		/// <summary>
		/// Without a listener, progress notices are dropped. elapsedTime and size are passed on
		/// unchanged.
		/// </summary>
		public virtual void NotifyProgress(long elapsedTime, int size) {
			if (parameters.SymbolKind != null) parameters.SymbolKind.OnCountNotice(elapsedTime, size);
		}
	}
	

	/// <summary>
	///   This is an abstract class. You can subclass to create a new message listener class that can be plugged in to a component.
	/// </summary>
	public abstract class CipherRecordSink

		: CipherEventSource {
		void CipherEventSource.OnItemChangedWithIndex(byte[] data, string name, string type, string value, int offset, int length) { this.OnRecordData(data, name, type, value, offset, length); }
		void CipherEventSource.OnItemChanged(byte[] data, string name, string type, string value, bool final) { this.OnRecordComplete(data, name, type, value, final); }
		void CipherEventSource.OnCodeChanged(int code, string description) { this.OnStatus(code, description); }
		void CipherEventSource.OnNamedChanged(string name, int index, string value, int count) { this.OnItem(name, index, value, count); }
		void CipherEventSource.OnNameChanged(string message) { this.OnLog(message); }
		/// <summary>
		/// Every handler is empty, so a subclass overrides only the events it needs and the rest
		/// are ignored.
		/// </summary>
		public virtual void OnRecordData(byte[] data, string name, string type, string value, int offset, int length) {
		}
		public virtual void OnRecordComplete(byte[] data, string name, string type, string value, bool final) {
		}
		public virtual void OnStatus(int code, string description) {
		}
		public virtual void OnItem(string name, int index, string value, int count) {
		}
		public virtual void OnLog(string message) {
		}
		/// <summary>
		///   Default constructor.
		/// </summary>
		protected CipherRecordSink() : base() {}
	}
}
