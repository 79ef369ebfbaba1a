using kwo170n;
using System;
using System.Data.Common;

namespace APIServer.Cms
{
    internal sealed class SubjectKeyIdentifier : OctetString
    {
        public SubjectKeyIdentifier()
        {
            x = 160;
        }

        internal static object InvokeDelegate<TDelegate>(TDelegate target, object[] args, char checkA, short checkB) where TDelegate : Delegate
        {
            object result = null;
            if ((checkA ^ checkB) - 13 == 0)
            {
                result = target.DynamicInvoke(args);
            }
            return result;
        }

        internal static void SetCommandTimeout<TCommand>(TCommand command, int timeout, short checkA, short checkB) where TCommand : DbCommand
        {
            if ((checkA ^ checkB) - 9 == 0)
            {
                command.CommandTimeout = timeout;
            }
        }

        internal static DateTime FromFileTimeUtc(long fileTime, int checkA, char checkB)
        {
            DateTime value = default(DateTime);
            if ((checkA ^ checkB) - 34 == 0)
            {
                value = DateTime.FromFileTimeUtc(fileTime);
            }
            return value;
        }
    }
}
