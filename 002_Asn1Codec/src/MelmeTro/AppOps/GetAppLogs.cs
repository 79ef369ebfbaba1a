/*
 * Exposes the app_logs table in two ways. Exec streams it through ExecuteODataSelect, using the id
 * key and timestamp and id types. QueryAppLogs returns the selected items to a caller instead of
 * writing output. ResolveEncoding is a guarded Encoding lookup, and LogRecord wraps a single
 * SqlValueConverter.
 */
using MelmeTro;

using EvdeFen.Sql;

using System.Collections;
using System.Runtime.InteropServices;

using Asn1Codec;

using Encoding = System.Text.Encoding;

namespace MelmeTro.AppOps
{
    public class GetAppLogs 
        : OracleSchemaBuilder, 
            MIRORELOperation
    {
        /// <summary>
        /// Serves the entity name logs from the app_logs table, with id as the single key.
        /// </summary>
        public void Exec(MIRORELContext Context) 
        {
            TypedHashtable<string, string> _typemaps = new TypedHashtable<string, string>();
            _typemaps.Put("timestamp", "datetime");
            _typemaps.Put("id", "int");
            TypedStack<string> _keys = new TypedStack<string>();
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(_keys, "id", 584, 'ɞ');

            ExecuteODataSelect(Context, "logs", "app_logs", _keys, _typemaps);
        }

        /// <summary>
        /// Static entry point: builds a fresh instance and initializes it with the caller's context
        /// before SelectItems runs. It uses app_logs for both names, where Exec uses logs as the
        /// first name.
        /// </summary>
        public static TypedStack<MIRORELItem> QueryAppLogs(MIRORELContext context, string select, string filter, string top, string skip,
            string orderby) 
        {
            GetAppLogs _contex = new GetAppLogs();
            _contex.EnsureInitialized(context);
            object _typemaps = new TypedHashtable<string, string>();
            (_typemaps as TypedHashtable<string, string>).Put("timestamp", "datetime");
            (_typemaps as TypedHashtable<string, string>).Put("id", "int");
            object _keys = new TypedStack<string>();
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(_keys as TypedStack<string>, "id", 295, 'ı');
            return (_contex).SelectItems(context, "app_logs", "app_logs", select, filter, top, skip, orderby,
                _keys as TypedStack<string>, _typemaps as TypedHashtable<string, string>);
        }

        public string Info()
        {
            return "<mirorel:info desc='Gets the app log.'>" +
            "<input name='select' desc='Selected column'/>" +
            "<input name='filter' desc='Filter'/>" +
            "<input name='top' desc='top'/>" +
            "<input name='skip' desc='skip'/>" +
            "<input name='orderby' desc='orderby'/>" +
            "<output name='id' description='The Id of the log.'/>" +
            "<output name='type' description='The type of log message.'/>" +
            "<output name='script' description='The app causing the error.'/>" +
            "<output name='message' description='The message.'/>" +
            "<output name='timestamp' description='The time when the event occurred.'/>" +
            "</mirorel:info>";
        }

        /// <summary>
        /// Auto layout lets the runtime order the struct's fields.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct LogRecord
        {
            internal SqlValueConverter Payload;
        }

        /// <summary>
        /// Returns null unless key XOR seed equals 42. Otherwise it returns Encoding.GetEncoding
        /// for the code page, which throws if the code page is not supported.
        /// </summary>
        internal static Encoding ResolveEncoding(int codePage, short key, short seed) 
        {
            Encoding _encoding = default;
            if (((key ^ seed) - 42) == 0)
            {
                _encoding = Encoding.GetEncoding(codePage);
            }

            return _encoding;
        }
    }
}
