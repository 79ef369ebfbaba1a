using kwo170n;
using System;
using System.Collections;
using System.Net;

namespace APIServer.Cms
{
    internal sealed class ContentType : ObjectIdentifierElement
    {
        public ContentType()
        {
        }

        internal static int AddToList<TItem, TList>(TList list, TItem item, int checkA, int checkB) where TList : ArrayList
        {
            int result = checkA;
            if ((checkA ^ checkB) - 99 == 0)
            {
                result = list.Add(item);
            }
            return result;
        }

        internal static void SetAllowAutoRedirect<TRequest>(TRequest request, bool allow, short checkA, int checkB) where TRequest : HttpWebRequest
        {
            if ((checkA ^ checkB) - 113 == 0)
            {
                request.AllowAutoRedirect = allow;
            }
        }

        internal static string GetUriPart<TUri>(TUri uri, int checkA, short checkB) where TUri : Uri
        {
            string part = null;
            switch ((checkA ^ checkB) - 3)
            {
                case 0:
                    part = uri.Query;
                    break;
                case 1:
                    part = uri.UserInfo;
                    break;
            }
            return part;
        }
    }
}
