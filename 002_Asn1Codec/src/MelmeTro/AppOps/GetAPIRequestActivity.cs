/*
 * Builds a per-script usage report from the app_requests log, optionally narrowed to one user.
 * Exec first runs a grouped query that creates one UsageStats per script and fills its method
 * counters. It then runs one status query per time window and tallies successes and failures into
 * that script's arrays. Finally it emits one output item per script. Both query phases share the
 * inherited Connection: each phase binds parameters before reading, and Connection is closed once
 * on every exit path. Failures other than MIRORELException are wrapped under the name
 * GetAPIRequestUsers.
 */
using System;
using MelmeTro;
using MelmeTro.Formatters;
using MelmeTro.includes;

using EvdeFen.Sql;

using System.Collections;

using Asn1Codec;

namespace MelmeTro.AppOps
{
    public class GetAPIRequestActivity
        : OracleSchemaBuilder,
            MIRORELOperation
    {
        /// <summary>
        /// Both the starttime and endtime parameters are formatted with this pattern.
        /// </summary>
        private const string _datespec = "yyyy-MM-dd";

        /// <summary>
        /// Describes the operation's inputs and outputs as a mirorel:info fragment. The days
        /// default of 7 matches the fallback that Exec applies.
        /// </summary>
        public string Info()
        {
            return "<mirorel:info desc='Gets the users and count of API requests.'>" +
            "<input name='days' description='The date range of accessing log.' default='7' />" +
            "<input name='user' description='The user of API request.'/>" +
            "<output name='table' description='The table of an user accessing.'/>" +
            "<output name='activity' description='The activity of an user accessing API in one week.'/>" +
            "<output name='methods' description='The methods of an user accessing API.'/>" +
            "</mirorel:info>";
        }

        public void Exec(MIRORELContext Context)
        {
            try
            {
                this.EnsureInitialized(Context);

                string _user = Context.GetInput("user");
                int _days = StringUtil.rW(Context.GetInput("days"), 7);
                // Zero or negative values fall back to 7. This keeps the per-window arrays
                // non-empty and makes the window loop run at least once.
                if (_days <= 0)
                {
                    _days = 7;
                }

                FlexDate _starttime = FlexDate.Empty();
                // Moves _starttime back by _days - 1 steps; the window loop then moves it forward
                // one step per pass. For example, with _days = 7 it goes back 6 steps, and the
                // last of the 7 windows starts at the original value.
                _starttime.AddYears(-(_days - 1));

                // _sql is held as object and cast back to string wherever it is used.
                object _sql = "" as object;
                TypedHashtable<string, UsageStats> _urilist = new TypedHashtable<string, UsageStats>();
                // Counts rows per script and method from the earliest window start onward, with no
                // upper bound.
                _sql = "select [script], [method], count(method) FROM [app_requests] WHERE [time] IS NOT NULL AND [timestamp] >= @starttime";
                // The same StringUtil.aR check guards binding the user parameter below, so the
                // @user placeholder and its value are always added together.
                if (!StringUtil.aR(_user))
                {
                    _sql = smalldatetimefromparts.ConcatPair<string, string>(_sql as string, " AND [user] = @user", 686, 'ʗ');
                }
                // GROUP BY and ORDER BY are appended last so they follow the optional user
                // condition.
                _sql = smalldatetimefromparts.ConcatPair<string, string>(_sql as string, " GROUP BY [script], [method] ORDER BY [script]", 81, 'h');

                Connection.AddParameter("starttime", (object)StringUtil.gA(_starttime.FormatWith(_datespec), _starttime.ToDateTime(), _datespec), 5);
                if (!StringUtil.aR(_user))
                {
                    Connection.AddParameter("user", (object)_user);
                }

                DataNode _localdata = null;
                // The finally block closes the reader even if reading or counting a row throws.
                try
                {
                    _localdata = Connection.QueryRows(_sql as string);
                    while (_localdata.Read())
                    {
                        // Rows with no script value are skipped, because they have no key to file
                        // their counts under.
                        if (_localdata.GetValue(0) == null)
                        {
                            continue;
                        }
                        // The map key goes through StringUtil.RD, while Label keeps the raw column
                        // value. The status query applies the same RD step so its lookups hit the
                        // same keys.
                        string _uri = StringUtil.RD(ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(0), 385, 461));
                        string _method = ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(1) as object, 388, 456);
                        UsageStats _activity = null;
                        // The first row for a script creates its entry, with both arrays sized to
                        // _days. Later rows for other methods of the same script reuse that entry.
                        if (uiInputBox_rst.HasKey<Hashtable, object>(_urilist, _uri, 5, 58))
                        {
                            _activity = _urilist.Get2(_uri);
                        }
                        else
                        {
                            _activity = new UsageStats();
                            _activity.Label = ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(0), 1020, 944);
                            _activity.SuccessCounts = new int[_days];
                            _activity.FailureCounts = new int[_days];
                            _urilist.Put(_uri, _activity);
                        }

                        // Each matched method writes the row's count into one counter. put, merge
                        // and patch all go to PutCount. Methods that match none of these branches
                        // leave every counter unchanged.
                        if (StringUtil.rP(_method, "get"))
                        {
                            _activity.GetCount = StringUtil.rW(ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(2), 475, 407), 0);
                            continue;
                        }
                        else if (StringUtil.rP(_method, "post"))
                        {
                            _activity.PostCount = StringUtil.rW(ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(2), 385, 461), 0);
                            continue;
                        }
                        else if (StringUtil.rP(_method, "put") || StringUtil.rP(_method, "merge") || StringUtil.rP(_method, "patch"))
                        {
                            _activity.PutCount = StringUtil.rW(ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(2), 34, 110), 0);
                            continue;
                        }
                        else if (StringUtil.rP(_method, "delete")) 
                        {
                            _activity.DeleteCount = StringUtil.rW(ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(2), 524, 576), 0);
                        }
                    }
                }
                finally
                {
                    if (_localdata != null)
                    {
                        _localdata.Close();
                    }
                }

                // If the grouped query found no scripts, the status queries are skipped and no
                // output items are produced. The outer finally still closes the connection.
                if (_urilist.GetCount() <= 0)
                {
                    return;
                }

                // Returns individual rows with their status for one half-open window, from
                // @starttime inclusive to @endtime exclusive.
                _sql = "SELECT [script], [status] FROM [app_requests] WHERE [time] IS NOT NULL AND [timestamp] >= @starttime AND [timestamp] < @endtime";
                if (!StringUtil.aR(_user))
                {
                    _sql = smalldatetimefromparts.ConcatPair<string, string>(_sql as string, " AND [user] = @user", 183, '\u008E');
                }
                // Pass _i fills slot _i of every script's SuccessCounts and FailureCounts.
                for (int _i = 0; _i < _days; _i++)
                {
                    // Called at the start of each pass, before that pass binds its parameters.
                    Connection.EndConnectionUse();
                    Connection.AddParameter("starttime", (object)StringUtil.gA(_starttime.FormatWith(_datespec), _starttime.ToDateTime(), _datespec), 5);
                    // _starttime moves forward between the two bindings. So each pass's endtime
                    // equals the next pass's starttime, and the windows neither overlap nor leave
                    // gaps.
                    _starttime.AddYears(1);
                    Connection.AddParameter("endtime", (object)StringUtil.gA(_starttime.FormatWith(_datespec), _starttime.ToDateTime(), _datespec), 5);
                    if (!StringUtil.aR(_user))
                    {
                        Connection.AddParameter("user", (object)_user);
                    }

                    _localdata = null;
                    try
                    {
                        _localdata = Connection.QueryRows(_sql as string);
                        while (_localdata.Read())
                        {
                            if (_localdata.GetValue(0) == null)
                            {
                                continue;
                            }
                            string _uri = StringUtil.RD(ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(0) as object, 550, 618));
                            // Scripts that did not appear in the grouped query have no arrays and
                            // are ignored.
                            if (!uiInputBox_rst.HasKey<Hashtable, object>(_urilist, _uri, 482, 477))
                            {
                                continue;
                            }
                            UsageStats _activity = _urilist.Get2(_uri);
                            string _status = ColumnVisitor.ConcatToString<object, object>("", _localdata.GetValue(1) as object, 1012, 952);
                            // Any status that StringUtil.rP does not match against SUCCESS counts
                            // as a failure, including empty values.
                            if (StringUtil.rP("SUCCESS", _status))
                            {
                                _activity.SuccessCounts[_i]++;
                            }
                            else
                            {
                                _activity.FailureCounts[_i]++;
                            }
                        }
                    }
                    finally
                    {
                        if (_localdata != null)
                        {
                            _localdata.Close();
                        }
                    }
                }

                // Walks the map's keys and emits one output item per script.
                object _uris = StringUtil.Fl<string, UsageStats>(_urilist);
                while (((ArrayListEnumerator)_uris).HasNext())
                {
                    UsageStats _activity = _urilist.Get2((string)((ArrayListEnumerator)_uris).Next());

                    Context.SetOutput("table", _activity.Label);
                    // Each window becomes the entry from FormatCounts, with success and failure
                    // counts separated by a colon. The entries are joined with commas in window
                    // order.
                    Context.SetOutput("activity", StringUtil.Join(",", FormatCounts(_activity.SuccessCounts, _activity.FailureCounts)));

                    // The four counters are passed with no failure array, so the output is four
                    // comma-joined values in get, post, put, delete order.
                    Context.SetOutput("methods", StringUtil.Join(",", FormatCounts(new int[] { _activity.GetCount,
                                                                                        _activity.PostCount,
                                                                                        _activity.PutCount, 
                                                                                        _activity.DeleteCount}, null)));
                    // Commits the three outputs just set as one item before the next script
                    // overwrites them.
                    Context.PushItem();
                }
            }
            catch (Exception e)
            {
                // Exceptions that are already MIRORELException pass through unchanged. Anything
                // else is wrapped with its text.
                if (e is MIRORELException)
                {
                    throw;
                }
                throw new MIRORELException("GetAPIRequestUsers", MimeCodecException.GetExceptionText(e));
            }
            finally
            {
                // Runs on every exit, including the early return when no scripts were found.
                Connection.Close();
            }
        }

        /// <summary>
        /// Returns null when _success is null. Otherwise there is one element per success entry: a
        /// colon and the failure value are appended only when _fail has an entry at that index. For
        /// example, success {3,5} with fail {0,1} gives RG(3):RG(0) and RG(5):RG(1).
        /// </summary>
        private static string[] FormatCounts(int[] _success, int[] _fail)
        {
            if (_success == null)
            {
                return null;
            }

            string[] _actlist = new string[_success.Length];
            for (int _i = 0; _i < _success.Length; _i++)
            {
                if ((_fail != null) && (_fail.Length > _i))
                {
                    _actlist[_i] = ((StringUtil.RG(_success[_i]) + ":") + StringUtil.RG(_fail[_i]));
                }
                else
                {
                    _actlist[_i] = StringUtil.RG(_success[_i]);
                }
            }

            return _actlist;
        }
    }
}
