/*
 * Wraps several exceptions in one: their messages are joined line by line into the detail text,
 * which goes to the base along with the caller's message.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using EvdeFen.Sql;

namespace SqlFunctions
{
    sealed class AggregateSqlException : NamedException
    {
        static string BuildMessage (IList<Exception> exceptions) {
            TextBuilder message = new TextBuilder();
            foreach (Exception e in exceptions) {
                // The separator is added only after the first message, so there is no leading
                // newline.
                if (message.GetLength()>0) message.TO(Utilities.NewLine);
                message.TO(Utilities.GetMessage(e));
            }
            return message.ToString();
        }                

        public AggregateSqlException (string message, IList<Exception> exceptions) : base(message, BuildMessage(exceptions))
        {
        }
    }

}
