/*
 * Two feed operations that call a feed with themselves as the callback, so the feed's items arrive
 * through FireItem while Exec is blocked in Call. Save opens the target file first, streams each
 * received item to it through an RssResponseWriter up to the maxitems limit, then reports the file
 * name, item count and size. Sort buffers a copy of every received item, then builds sort keys
 * from the sort and type inputs, sorts the buffer and pushes the items in order. Both keep
 * per-call state in instance fields that must be set before Call, and both restore proxy settings
 * in a finally block.
 */
using System;
using System.Text;
using System.Web;
using System.Net.Cache;

using System.Threading;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Net.Sockets;
using System.IO;


using System.Diagnostics.CodeAnalysis;


using System.Runtime.InteropServices;



namespace MelmeTro.FeedOps {
using System;
using System.Text;
using System.Web;

using System.Threading;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;




using System.Diagnostics.CodeAnalysis;

using System.Resources;

/// <summary>
/// The save operation.
/// </summary>
public class Save : MIRORELOperation, MIRORELCallback {
	/// <summary>
	/// Returns the operation's description markup: its namespace, the authentication, proxy and
	/// nolocal inputs, the feed, file and maxitems inputs, and the file, items and size outputs.
	/// </summary>
	public string Info() {
		String info = "<mirorel:info desc=\'Saves a feed to a file.\'>" + 
		 "<ns prefix=\'feed\' name=\'http://www.melmetro.com/ns?BeldeVio/v2/\'/>" + 

		 "<input name=user desc=\'The user requesting authentication.\'/>" + 
		 "<input name=password desc=\'The password to use for authentication.\'/>" + 
		 "<input name=auth desc=\'The authentication scheme to use.\' " + 
		 "values=\'BASIC,DIGEST,NTLM\'/>" + 
		 "<input name=authtoken desc=\'The authentication token to use for authentication.\'/>" + 

		 "<input name=http_headers desc=\'Other headers to be used with an HTTP request. Separate multiple headers with CRLF.\'/>" + 
		 
		 "<input name=proxy_user desc=\'The proxy user requesting authentication.\'/>" +
		 "<input name=proxy_password desc=\'The proxy password to use for authentication.\'/>" +
		 "<input name=proxy_server desc=\'The proxy server to use.\'/>" +
		 "<input name=proxy_port desc=\'The proxy port to use.\'/>" +
		 "<input name=proxy_auto desc=\'If the proxy settings should automatically be detected from the system.\' values=\'TRUE,FALSE\'/>" +
		 "<input name=proxy_authscheme desc=\'The authscheme to be used to authenticate with the proxy.\' values=\'BASIC,DIGEST,NTLM\'/>" + 
		 "<input name=proxy_ssl desc=\'If SSL should be used while connecting to the proxy.\' values=\'AUTO,ALWAYS,NEVER,TUNNEL\'/>" +
		 "<input name=proxy_type desc=\'The type of firewall or proxy.\' values=\'HTTP,TUNNEL,SOCKS4,SOCKS5\' defaul=\'HTTP\'/>" +

		 "<input name=\'nolocal\' desc=\'Prevent access to local feeds, operations, and files.\' def=\'false\' values=\'true, false\'/>" +

		 "<input name=feed desc=\'The url of the feed to save.\' required=true/>"+
		 "<input name=file desc=\'The file that the feed will be saved to.\' required=\'true\'/>" +
		 "<input name=maxitems desc=\'Maximum number of items to save to the file.\' default=\'-1\'/>" +
		 
		 "<output name=file desc=\'The name of the file that the feed was saved to.\'/>" + 
		 "<output name=items desc=\'The number of items saved in the file.\'/>" + 
		 "<output name=size desc=\'The size of the file.\'/>" + 
		 
		 "</mirorel:info>";
		 return info;
		 }

	/// <summary>
	/// Counts every item FireItem receives, including those skipped past the limit, so Exec caps it
	/// when reporting.
	/// </summary>
	private int items = 0;
	/// <summary>
	/// The item limit; -1 means no limit and is also the fallback when maxitems is absent or
	/// unparsable.
	/// </summary>
	private long maxitem = -1;

	/// <summary>
	/// Created in Exec before the feed call; FireItem writes through it, so it must exist before
	/// any item arrives.
	/// </summary>
	private Ciphers.RssResponseWriter handler = null;
	
	private Ciphers.FeedContext ctxi = null;
	
	/// <summary>
	/// The cast to MirorelCallContext is outside the try, so a context of another type fails with
	/// an InvalidCastException rather than a savefeed error.
	/// </summary>
	public void Exec(MIRORELContext ctx) {

		// When this check is true the operation refuses to run at all.
		if(Ciphers.StringUtil.ReturnFalse()) {
			throw new MIRORELException("", "Oops! This operation doesn't work in GAE platform.");
		}
		
		string file = ctx.GetInput("file");

		HttpProxySettings sett = null;
		ctxi = ((Ciphers.MirorelCallContext)ctx).GetUnderlyingContext();

		Ciphers.StreamWrapper os = null;

		try {


			string[] req = new string[]{ctx.GetInput("feed")};
			// With nolocal set to "true", the feed URL is checked for local access before the file
			// is opened or anything is fetched.
			if(Ciphers.ObjectStack.AreStringsEqual<string, string>("true", ctx.GetInput("nolocal"), 481, 415)){
				FeedOp.CheckLocalAccess(req);
			}

			maxitem = -1;
			// Any parse failure, including a missing input, falls back to -1, i.e. save every
			// item.
			try {
				maxitem = MelmeTro.FileOps.ReadLine.ParseAsLong<string>(ctx.GetInput("maxitems"), 88, '~');
			} catch(Exception) {
				maxitem = -1;
			}

			MIRORELFileService fops = (MIRORELFileService)ctxi.CreateService("file.service");
			// The output file is opened before the feed is read, so a failing feed still leaves
			// the file created.
			os = (Ciphers.StreamWrapper) fops.OpenWrite(file, "wf", true);

			FeedOp.ProcessFeedAuthParamInput(ctx);
			// sett is kept for the finally block; if an error comes earlier it stays null and is
			// passed to RestoreProxySettings as is.
			sett = FeedOp.ProcessProxyParamInput(ctx);

			// The writer must be bound to the output stream before Call, since Call drives
			// FireItem, which writes each item.
			handler = new Ciphers.RssResponseWriter();
			handler.OutputStream = os;
			handler.SetOperationName(ctxi);
			((Ciphers.MirorelCallContext)ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(), this);
			
			ctx.GetOutputItem().ClearAttrs("mirorel");									

			Asn1Codec.FileItem inf = new Asn1Codec.FileItem(file);
			ctx.SetOutput("file", file);

			
			// Reports the capped count: with maxitems 5 and 8 items received, items is 8 and the
			// output is 5; with no limit it is the raw count.
			ctx.SetOutput("items", "" + ((maxitem != -1 && (items > maxitem)) ? maxitem : items));
			ctx.SetOutput("size", "" + inf.Size);

			ctx.PushItem("Feed " + ctx.GetInput("feed") +
				" saved to file " + file, (string)null);
		} catch(IOException ex) {

			// IOExceptions are wrapped with the file name under the mirorel:savefeed code;
			// exceptions of other types propagate unchanged.
			String message = "Could not save the feed to the file '" + file +
				"' because of the following error." + Ciphers.CodecException.GetMessage(ex);
			throw new MIRORELException("mirorel:savefeed", message);
		} catch(MIRORELException ex) {
			String message = Ciphers.CodecException.GetMessage(ex);
			throw new MIRORELException("mirorel:savefeed", message);
		} finally {
			// EndChannel runs only if the writer was created, so failures before that point skip
			// it.
			if(handler != null){
				handler.EndChannel(ctxi);
			}
			if(os != null) {
				try {
					os.Flush();
				} catch(IOException ex) {
					String message = "Could not save the feed to the file '" + file +
						"' because of the following error." + Ciphers.CodecException.GetMessage(ex);
					throw new MIRORELException("mirorel:savefeed", message);
					
				}
			}
			FeedOp.RestoreProxySettings(ctx, sett);
		}
	}
	

	/// <summary>
	/// The counter rises before the limit check: with maxitem 5, items 1 to 5 are written and the
	/// sixth and later are only counted.
	/// </summary>
	public void FireItem(MIRORELItem item) {
		items++;
		if(maxitem != -1 && maxitem < items) {
			return;
		}
		Ciphers.AnnotationSource remapedItem = ((Ciphers.ItemAccessor)item).GetAnnotationSource();
		handler.WriteItem(ctxi, remapedItem);
	}

	/// <summary>
	/// Returns encoding.GetCharCount for count bytes starting at index; key1 and key2 do not affect
	/// the result.
	/// </summary>
	internal static int GetCharCount<T0>(T0 encoding, byte[] bytes, int index, int count, short key1, char key2) where T0 : System.Text.Encoding {
		return encoding.GetCharCount(bytes, index, count);
	}

	internal static bool IsLetterChar(char value, short key1, short key2) {
		return char.IsLetter(value);
	}
}
}

namespace MelmeTro.FeedOps {
using System;
using System.Text;
using System.Web;

using System.Threading;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;



using MelmeTro.FileOps;

/// <summary>
/// The Sort operation.
/// </summary>

public class Sort : FeedOp, MIRORELOperation, MIRORELCallback {


	/// <summary>
	/// Returns the operation's description markup, including the sort list syntax with + and -
	/// prefixes and the allowed sort types.
	/// </summary>
	public string Info() {
		String info = "<mirorel:info desc=\'Sort the items of a feed based on a particular item element.\'>" + 
		 "<ns prefix=\'feed\' name=\'http://www.melmetro.com/ns?BeldeVio/v2/\'/>" + 
		 
		 "<input name=user desc=\'The user requesting authentication.\'/>" + 
		 "<input name=password desc=\'The password to use for authentication.\'/>" + 
		 "<input name=auth desc=\'The authentication scheme to use.\' " + 
		 "values=\'BASIC,DIGEST,NTLM\'/>" + 
		 "<input name=authtoken desc=\'The authentication token to use for authentication.\'/>" + 

		 "<input name=http_headers desc=\'Other headers to be used with an HTTP request. Separate multiple headers with CRLF.\'/>" + 
		 
		 "<input name=proxy_user desc=\'The proxy user requesting authentication.\'/>" +
		 "<input name=proxy_password desc=\'The proxy password to use for authentication.\'/>" +
		 "<input name=proxy_server desc=\'The proxy server to use.\'/>" +
		 "<input name=proxy_port desc=\'The proxy port to use.\'/>" +
		 "<input name=proxy_auto desc=\'If the proxy settings should automatically be detected from the system.\' values=\'TRUE,FALSE\'/>" +
		 "<input name=proxy_authscheme desc=\'The authscheme to be used to authenticate with the proxy.\' " + 
		 	"values=\'BASIC,DIGEST,NTLM\'/>" + 
		 "<input name=proxy_ssl desc=\'If SSL should be used while connecting to the proxy.\' " + 
		 	"values=\'AUTO,ALWAYS,NEVER,TUNNEL\'/>" +
		 "<input name=proxy_type desc=\'The type of firewall or proxy.\' " + 
		 	"values=\'HTTP,TUNNEL,SOCKS4,SOCKS5\' defaul=\'HTTP\'/>" + 
		 
		 "<input name=\'nolocal\' desc=\'Prevent access to local feeds, operations, and files.\' " +
		 	"def=\'false\' values=\'true, false\'/>" +

		 "<input name=feed desc=\'The url of a feed to call and sort.\' required=\'true\' default=\'\'/>" +
		 "<input name=sort desc=\'List of attributes to sort by, use the prefix + for ascending sort and - for descending. for e.g (+rss:pubdate, -rss:title) would sort by pudate ascending and title descending.\' required=\'true\' default=\'rss:title\'/>" +
		 "<input name=type desc=\'The type of the sort:  text, date, textnocase, or numeric for e.g. date, text.\' " +
		 	"values=\'date, text, numeric\' default=\'text\'/>" + 

		 "<output name=\'*:*\' desc=\'Attributes from the feeds specified.\'/>" + 
		 
		 "</mirorel:info>";

		 return info;
		 }
	
	/// <summary>
	/// Filled by FireItem while the feed call runs and read back in Exec for sorting.
	/// </summary>
	private Ciphers.ItemList feeditems = new Ciphers.ItemList();
	public void Exec(MIRORELContext ctx)	{
		// ctx must be stored before Call, because FireItem creates its item copies from it.
		this.ctx = ctx;

		if(Ciphers.StringUtil.ReturnFalse()) {	


			Ciphers.StringUtil.ValidateGaeSupport(ctx, null);
		}


		

		HttpProxySettings sett = null;

		try {
			
			string[] req = new string[]{ctx.GetInput("feed")};
			if(Ciphers.ObjectStack.AreStringsEqual<string, string>("true", ctx.GetInput("nolocal"), 905, 1015)){
				CheckLocalAccess(req);
			}

			ProcessFeedAuthParamInput(ctx);

			//Read the feed
			((Ciphers.MirorelCallContext)ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(), this);

			sett = ProcessProxyParamInput(ctx);

			// Sort keys and types are split on spaces and commas and paired by position: the i-th
			// type token applies to the i-th sort key.
			Ciphers.ObjectList sv = Ciphers.StringUtil.SplitTokens(ctx.GetInput("sort"), " ,");
			Ciphers.ObjectList tp = Ciphers.StringUtil.SplitTokens(ctx.GetInput("type"), " ,");

			// Three parallel arrays, one entry per sort key, hold the attribute name, direction
			// and comparison type passed to the sorter.
			String[] ent = new String[sv.GetCount()];
			bool[] asce = new bool[sv.GetCount()];
			int[] comp = new int[sv.GetCount()];

			for(int i=0; i<sv.GetCount(); i++) {
				bool asc = true;
				int typ = MIRORELItemSorter.TEXT_CASE_SENSITIVE;

				string attr = (String)sv.ItemAt(i);

				// A leading - makes that key descending, a leading + is stripped, and no prefix
				// means ascending.
				if('-' == attr[0]) {
					asc = false;
					attr = attr.Substring(1);
				}
				else if('+' == attr[0]) {
					asc = true;
					attr = attr.Substring(1);
				}

				// Keys without a matching type token, or whose transformed token is none of date,
				// numeric or textnocase, keep case-sensitive text comparison. Example: sort
				// "-rss:pubdate, rss:title" with type "date" yields ent [rss:pubdate, rss:title],
				// asce [false, true] and comp [DATE, TEXT_CASE_SENSITIVE].
				if(tp.GetCount() > i) {
					String s = (String)tp.ItemAt(i);
					if(Ciphers.ObjectStack.AreStringsEqual<string, string>(Ciphers.CsvWriter.TransformValue<string>(s, 47, 53), "date", 767, 641)){
						typ = MIRORELItemSorter.DATE;
					}
					else if(Ciphers.ObjectStack.AreStringsEqual<string, string>(Ciphers.CsvWriter.TransformValue<string>(s, 390, 412), "numeric", 583, 569)){
						typ = MIRORELItemSorter.NUMBER;
					}
					else if(Ciphers.ObjectStack.AreStringsEqual<string, string>(Ciphers.CsvWriter.TransformValue<string>(s, 527, 533), "textnocase", 367, 273)){
						typ = MIRORELItemSorter.TEXT_CASE_INSENSITIVE;
					}
				}
				ent[i] = attr;
				asce[i] = asc;
				comp[i] = typ;
			}
			MIRORELItemSorter sorter = new MIRORELItemSorter(ent, asce, comp);

			feeditems.Sort(sorter);
			// Each sorted item is copied into the output item and pushed before the next one, so
			// the output follows the sorted order.
			for(int i=0 ; i<feeditems.Size() ; i++) {
				MIRORELItem rsbitem = (MIRORELItem)feeditems.Elementat(i);
				ctx.GetOutputItem().CopyFrom(rsbitem);
				ctx.PushItem();
			}
		}
		// No need for exception handling here. The pipeline will eventually take
		// care of it. Operations only need to handle exception that they can take
		// action upon.
		finally {
			// Runs even when the feed call or sort throws; sett may still be null here.
			RestoreProxySettings(ctx, sett);
		}
	}
	
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]  internal struct SortState {internal Ciphers.EventWorker State;internal Ciphers.ObjectList Tokens;}


	public void FireItem(MIRORELItem item) {

		// Builds a new item from ctx and fills it from the received one via CopyFrom, then appends
		// that new item to feeditems.
		MIRORELItem remitem = ctx.CreateItem();
		remitem.CopyFrom(item);

		Ciphers.FinallyElement.AppendItem<object, System.Collections.ArrayList>(feeditems, remitem, 672, '˥');
	}

	/// <summary>
	/// Appends every element of values to the end of list in the collection's enumeration order.
	/// </summary>
	internal static void AddAllItems<T0, T1>(T1 list, T0 values, char key1, char key2) where T0 : System.Collections.ICollection where T1 : System.Collections.ArrayList {
		list.AddRange(values);
	}

	/// <summary>
	/// Converts a string in the given base (2, 8, 10 or 16); for example "ff" with base 16 gives
	/// 255. A value that is not a string fails the cast with InvalidCastException.
	/// </summary>
	internal static int ParseInt<T0>(T0 value, int fromBase, short key1, short key2) where T0 : class {
		return Convert.ToInt32((string)(object)value, fromBase);
	}

	/// <summary>
	/// Sets the event to non-signaled and returns whether that succeeded.
	/// </summary>
	internal static bool ResetHandle<T0>(T0 handle, int key1, int key2) where T0 : System.Threading.EventWaitHandle {
		return handle.Reset();
	}
}
}
