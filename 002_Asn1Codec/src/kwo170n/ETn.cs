using System;

namespace kwo170n
{
    internal sealed class ETn : EpY
    {
        public override Epw ql()
        {
            var reader = new ETF(this);
            return reader as Epw;
        }

        protected string a()
        {
            var dataSource = B();
            var user = oh();
            var password = oM();
            String connectionString;
            // If the check on the user value fails, user and password are appended in "{0};User
            // ID={1};Password={2};" form. Otherwise the data source is used as it stands.
            if (!MemoryStreamWrapper.R<string>(user as string, 843, 791))
            {
                connectionString = MelmeTro.FeedOps.Diff.cc.c<object, string, object, object>("{0};User ID={1};Password={2};", (object)dataSource as string, user as string, (object)password as string, 408, 466);
            }
            else
            {
                connectionString = dataSource as string;
            }
            return connectionString as string;
        }

        public override void oz()
        {
            var connector = new ETE(ob());
            R = (connector as ETE).v();
            // T must be assigned before a() runs here, because B only rewrites the data source
            // when T is 1.
            T = (connector as ETE).P();

            R.ConnectionString = this.a();
            R.Open();

            ph(1);
        }

        public String B()
        {
            var connectionString = os();
            if (StringEqualsProxy.Q<String, String>(Http2ConnectionState.T<string>(ob(), 285, 'ĺ'), "system.data.sqlite", 52, 14)
                    && T == 1)
            {
                var key = "data source=";
                var start = MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(connectionString as string, 106, 'M'), key as string, 534, 604);
                if (start >= 0)
                {
                    var end = EZn.y<string, string>(connectionString as string, ";", start, 28, 111);
                    if (end < 0)
                    {
                        end = aR.h<string>(connectionString as string, 'ǎ', 'ƫ');
                    }

                    start += aR.h<string>(key as string, 'ɓ', 'ȶ');
                    connectionString = "uri=file://" + (connectionString as string).Substring(start,
                        end - start);
                }
            }
            return connectionString as string;
        }

        public ETn()
        {
            // T starts at 0, so B returns os() unchanged until oz has set T from the connector.
            T = 0;
        }
    }
}
