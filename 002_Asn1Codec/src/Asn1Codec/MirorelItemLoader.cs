using System;
using System.Collections;
using System.Data;
using System.IO;
using EvdeFen.Sql;
using EvdeFen.Functions;
using MelmeTro;

namespace Asn1Codec
{
	public class MirorelItemLoader
	{
		public static MelmeTro.MIRORELItem[] LoadItems(BulkRowsStore store, string input, string inputName, string rootName, bool allowXml, bool allowJson)
		{
			MelmeTro.MIRORELItem[] items = null;
			input = StringUtil.TrimText(input);
			input = StringUtil.RemoveQuotes(input);
			bool isTempTable = false;
			bool isXml = false;
			bool isJson = false;
			// Empty input skips all parsing and returns null, not an empty array.
			if (!StringUtil.IsNullOrEmpty(input)) {
				// The input is classified by its delimiters after trimming and removing quotes:
				// angle brackets mean XML, while braces or square brackets mean JSON.
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(input, "<", 582, 622) && AuthenticatedAesStream.CheckSuffix<string, string>(input, ">", 855, 872)) {
					isXml = true;
				} else if ((MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(input, "{", 753, 729) && AuthenticatedAesStream.CheckSuffix<string, string>(input, "}", 677, 666)) || (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(input, "[", 504, 464) && AuthenticatedAesStream.CheckSuffix<string, string>(input, "]", 553, 534))) {
					isJson = true;
				} else if (StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(input, 257, 310), "#temp", 159, 239) > 0) {
					// The input is cut at the position found in the converted string, so that
					// position must also be valid for the original input.
					input = ByteConverter.Substring(input, 0, StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(input, 673, 662), "#temp", 720, 672));
					isTempTable = true;
				}
				// A format that is recognised but not allowed falls through to the error below,
				// just as unrecognised input does.
				if (isXml && allowXml) {
					MelmeTro.MIRORELContext context = new MelmeTro.MIRORELEngine().GetContext();
					XmlItemBuilder builder = new XmlItemBuilder(context);
					ItemCollector collector = new ItemCollector();
					builder.SetItemSink(collector);
					builder.SetKeepEmpty(false);
					// Rows are taken from "/Row", or from "/root/Row" when a root name is given.
					builder.ParseDocument(input, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(!StringUtil.IsNullOrEmpty(rootName) ? MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", rootName, 833, '\u0378') : "", "/Row", 712, '˱'));
					TypedStack<MelmeTro.MIRORELItem> collected = collector.GetItems();
					items = new MelmeTro.MIRORELItem[collected.GetCount()];
					for (int i = 0; i < collected.GetCount(); i++) {
						items[i] = collected.GetAt(i);
					}
				} else if (isJson && allowJson) {
					MelmeTro.MIRORELContext context = new MelmeTro.MIRORELEngine().GetContext();
					JsonItemReader reader = new JsonItemReader(context);
					ItemCollector collector = new ItemCollector();
					reader.SetItemSink(collector);
					reader.SetEmitRepeatOrder(false);
					reader.ReadWithPath(input, "/json");
					TypedStack<MelmeTro.MIRORELItem> collected = collector.GetItems();
					items = new MelmeTro.MIRORELItem[collected.GetCount()];
					for (int i = 0; i < collected.GetCount(); i++) {
						items[i] = collected.GetAt(i);
					}
				} else if (isTempTable && store != null) {
					items = store.SelectRows(input);
				} else {
					throw new MelmeTro.MIRORELException("500", string.Concat("The input for ", inputName, " was not recognized as a valid table name or aggregate."));
				}
			}
			return items;
		}
		public static void DropTable(BulkRowsStore store, string tableName)
		{
			tableName = StringUtil.TrimText(tableName);
			tableName = StringUtil.RemoveQuotes(tableName);
			// Uses the same "#temp" test as LoadItems; other names are ignored without an error.
			if (StringIndexer.IndexOf<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 75, 124), "#temp", 275, 355) > 0) {
				if (store != null) {
					store.DropTable(tableName);
				}
			}
		}
		internal static System.IO.StreamReader OpenFileReader<T0>(T0 path, short tag, int salt) where T0 : class
		{
			return System.IO.File.OpenText((string)(object)path);
		}
	}
	/// <summary>
	/// Collects one item per callback, copying the output item's attributes into a new item from
	/// the context.
	/// </summary>
	internal sealed class ItemCollector : IItemContextReceiver, IItemContextSink
	{
		private ThrowElement.ThrowBuffer buffer;

		public TypedStack<MelmeTro.MIRORELItem> GetItems()
		{
			return buffer.items;
		}
		public void AddNewItem(MelmeTro.MIRORELContext context)
		{
			MelmeTro.MIRORELItem item = context.CreateItem();
			StringUtil.CopyAttributes(context.GetOutputItem(), item, false);
			// As PushItem does once an item is pushed, so the next row starts empty.
			context.GetOutputItem().ClearAllAttrs();
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(buffer.items, item, 782, '̘');
		}
		public void ReceiveResults(TypedList<MelmeTro.MIRORELItem> results)
		{
		}

		public ItemCollector()
		{
			buffer.items = new TypedStack<MelmeTro.MIRORELItem>();
		}
	}
}
