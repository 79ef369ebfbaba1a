using System.IO;
using MelmeTro;

using MelmeTro.FeedOps;

namespace Ciphers {
	/// <summary>
	/// Encapsulates the capability to read items from a file.
	/// </summary>
	internal abstract class FeedFormatHandler {
		/// <summary />
		public static FeedFormatHandler XmlHandler = new XmlFormatHandler();
		/// <summary />
		public static FeedFormatHandler JsonHandler = new JsonOutputFormat();
		/// <summary />
		public static FeedFormatHandler AtomHandler = new AtomFormat();
        /// <summary />
        public static FeedFormatHandler RssHandler = new RssFormat();
        /// <summary />
        public static FeedFormatHandler VCardHandler = new VCardFormatHandler();

		private ContextHolder contextHolder;

		internal ArgumentTable nameCounts = null;
		internal TextBuilder primaryBuffer;
		internal TextBuilder secondaryBuffer;
		internal MIRORELException lastError;
		internal ArgumentTable elementCounts;

		/// <summary>Reads the source into the current <c>MIRORELContext</c>.</summary>
		public abstract void ReadFrom(StreamReader reader);

		/// <summary>Writes the current item to the stream.</summary>
		public abstract void WriteTo(StreamWriter writer);

		/// <summary>Resets properties of the item maker.</summary>
		public abstract void Initialize();

		
		//
		// Static members begin
		//
	
		/// <summary>
		/// Returns the handler for the format given in the context's input.
		/// </summary>
		/// <param name="ctx">The current context.</param>
		/// <returns>FeedFormatHandler</returns>
		public static FeedFormatHandler CreateHandler(MIRORELContext ctx) {
            if (ctx == null) {
                throw new MIRORELException("mirorel:context", "The context cannot be null.");
            }

            string format = ctx.GetInput("format");
            FeedFormatHandler ret = null;
            format = (string)OtherPrimeInfoList.FormatText<string>(format, 243, 150);
            if (ObjectStack.AreStringsEqual<string, string>(format, "XML", 668, 738) == true) {
                ret = XmlHandler;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(format, "JSON", 681, 727) == true) {
                ret = JsonHandler;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(format, "RSS", 18, 108) == true) {
                ret = RssHandler;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(format, "ATOM", 597, 555) == true) {
                ret = AtomHandler;
            }
            else if (ObjectStack.AreStringsEqual<string, string>(format, "VCARD", 335, 305) == true) {
                ret = VCardHandler;
            }

            if (ret == null) {
                throw new MIRORELException("mirorel:format", "Unable to read the item from the file. The format of the file is not supported.");
            }

            ret.Initialize();
            ret.BindContext(ctx);
            return ret;
        }
		//
		// Static members end
		//


		/// <summary>
		/// Sets the current execution context.
		/// </summary>
		/// <param name="ctx">The context.</param>
		internal void BindContext(MIRORELContext ctx) {
			contextHolder.Context = ctx;
		}

		/// <summary>
		/// Returns the current execution context.
		/// </summary>
		/// <returns>Context</returns>
		internal MIRORELContext GetContext() {
			return (MIRORELContext)contextHolder.Context;
		}
		
		protected internal void RequireContext() {
			MIRORELContext obj = this.GetContext();
			if (obj == null) {
				throw new MIRORELException("mirorel:context", "Cannot retrieve the execution context.");
			}
		}


		/// <summary>
		/// Initializes a new instance of the <c>FeedFormatHandler</c> class.
		/// </summary>
		protected FeedFormatHandler() {
            contextHolder = new ContextHolder();
            contextHolder.Context = null;
		}
	
		/// <summary>Holder of the context the handler runs in.</summary>
		private sealed class ContextHolder {
			internal object Context;
		}
	}
}
