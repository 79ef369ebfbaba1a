/*
 * Builds one exception from several: the ua base gets the given message plus the text of every
 * listed exception, each rendered by StringTools.FK and joined in list order with
 * StringTools.MessageSeparator.
 */
using System;
using System.Collections.Generic;

namespace kwo170n
{
    /// <summary>
    /// 多个异常组合成一个异常
    /// </summary>
    internal sealed class CombinedException : ua
    {
        private static string JoinMessages(IList<Exception> exceptions)
        {
            var builder = new EF();
            foreach (var exception in exceptions)
            {
                if (builder.x > 0) builder.l(StringTools.MessageSeparator);
                builder.l(StringTools.FK(exception));
            }
            return nXk.Y<object>(builder, 990, 'Γ');
        }
        public CombinedException(string message, IList<Exception> exceptions) : base(message, JoinMessages(exceptions)) { }
    }
}
