using System;
using System.Data.Common;

namespace kwo170n
{
    internal class DataProviderErrors : ILocalizer
    {
        public const int N = 101;

        public const int u = 200;

        public const int c = 201;

        public const int k = 240;

        public const int w = 300;

        public const int J = 301;

        public const int D = 302;

        public const int S = 400;

        public const int P = 401;

        public const int O = 450;

        public const int i = 500;

        public const string L = "More restrictions were provided than the requested schema ('{0}') supports.";

        public const string I = "The command could not be executed within the specified timeout.";

        public const string p = "The connection is already open.";

        public const string q = "Cannot execute a command on a closed connection.";

        public const string G = "You must specify a connection object before executing the command.";

        public const string V = "Cannot read a closed data reader.";

        public const string t = "Cannot access values on result set without calling Read() at least once.";

        public const string jym = "Cannot read past the last record in the result set.";

        public const string Y = "This method or property cannot be called on Null values.";

        public const string jyn = "The specified command cannot be executed when offline.";

        public const string s = "";

        public const string x = "A connection must be opened before it can be tested.";

        public const string K = "Invalid attempt to call NextResult when reader is closed.";

        public const string B = "The requested collection ({0}) is not defined.";

        public const string jyo = "The provider does not support bytes type now.";

        public const string a = "Invalid parameters.";

        public const string R = "The method '{0}' is not supported.";

        private nn<string, string> translations = null;
        private static DataProviderErrors instance = new DataProviderErrors();

        public DataProviderErrors()
        {
            this.translations = new nn<string, string>();
            this.translations.t(DataProviderErrors.L, "TBD");
            this.translations.t(DataProviderErrors.I, "TBD");
            this.translations.t(DataProviderErrors.p, "TBD");
            this.translations.t(DataProviderErrors.q, "TBD");
            this.translations.t(DataProviderErrors.G, "TBD");
            this.translations.t(DataProviderErrors.V, "TBD");
            this.translations.t("Cannot access values on result set without calling Read() at least once.", "TBD");
            this.translations.t("Cannot read past the last record in the result set.", "TBD");
            this.translations.t(DataProviderErrors.Y, "TBD");
            this.translations.t("The specified command cannot be executed when offline.", "TBD");
            this.translations.t("", "TBD");
            this.translations.t(DataProviderErrors.x, "TBD");
            this.translations.t("Invalid attempt to call NextResult when reader is closed.", "TBD");
            this.translations.t(DataProviderErrors.B, "TBD");
            this.translations.t("The provider does not support bytes type now.", "TBD");
            this.translations.t(DataProviderErrors.a, "TBD");
        }

        private static string lxG(int b)
        {
            switch (b)
            {
                case 101:
                    return DataProviderErrors.I;
                case 200:
                    return DataProviderErrors.p;
                case 201:
                    return DataProviderErrors.q;
                case 240:
                    return DataProviderErrors.G;
                case 300:
                    return DataProviderErrors.V;
                case 301:
                    return DataProviderErrors.t;
                case 302:
                    return DataProviderErrors.jym;
                case 401:
                    return DataProviderErrors.Y;
                case 450:
                    return DataProviderErrors.jyn;
                case 500:
                    return DataProviderErrors.s;
            }
            return "";
        }

        public static Exception lxd(Exception b)
        {
            return new System.Data.CData.APIServer.APIServerException(DataProviderErrors.i, b.Message, b);
        }

        public string GetLocalizedString(string b, string e)
        {
            object result = e;
            bool flag = StringEqualsProxy.Q<string, string>(b, MessageLocalizer.y, 631, 589);
            if (flag)
            {
                object obj = this.translations.e(e);
                flag = (obj != null);
                if (flag)
                {
                    result = obj;
                }
            }
            return result as string;
        }

        public static string f(string b, params object[] e)
        {
            return MessageLocalizer.S(DataProviderErrors.instance, b, e);
        }

        public static DbException f(int b, string e, params object[] h)
        {
            return DataProviderErrors.Q(b, DataProviderErrors.lxG(b) + "--" + e, (h != null && h.Length > 0) ? (h[0] as Exception) : null) as DbException;
        }

        public static System.Data.CData.APIServer.APIServerException lxj(int b)
        {
            return DataProviderErrors.Q(b, DataProviderErrors.lxG(b), null);
        }

        public static System.Data.CData.APIServer.APIServerException g(int b, string e)
        {
            return DataProviderErrors.Q(b, e, null);
        }

        public static System.Data.CData.APIServer.APIServerException Q(int b, string e, Exception h)
        {
            return new System.Data.CData.APIServer.APIServerException(b, e, h);
        }
    }
}
