/*
 * Deletes a named data connection from the Connections store, but refuses while an API script
 * still refers to it. Exec rejects an empty name and calls CheckConn, which reads the API list
 * through a GetAPI feed and throws a message naming each resource and action bound to the
 * connection. Only after that is the storage opened and the entry removed. The storage is closed
 * even when removal fails, and those errors propagate unwrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using Asn1Codec;
namespace MelmeTro.AppOps
{
////<summary>
/// A class that deletes the data connection for the APIServer.
///</summary>
	public partial class DeleteConnection : MIRORELOperation
	{
		///<summary>
		/// It's the Delete the data connection.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
            #region
            string name =(cxt).GetInput("name");
            if (StringUtil.IsNullOrEmpty(name))
            {
                throw new MIRORELException("DeleteConnection", "The connection name can not be empty");
            }
            if (StringUtil.EqualsText("EvdeFen APIServer", "EvdeFen APIServer"))
            {
                DeleteConnection.CheckConn(cxt, name);
            }
            // The storage is created only after the usage check, so a blocked delete never opens
            // it.
            object provider = DatabaseConnector.CreateStorage(cxt);
            try
            {
                ((ApiSession)provider).Open();
                ((ApiSession)provider).Remove("Connections", name);
			#endregion		
			#region
            }
            finally
            {
                ((ApiSession)provider).Close();
			}
			#endregion
		}

        /// <summary>
        /// Builds two lists of bracketed API names, each followed by a space, e.g. "[orders]
        /// [items] ", from the APIs whose connection attribute matches name. The wording of the
        /// error then depends on which of the two lists is non-empty.
        /// </summary>
        private static void CheckConn(MIRORELContext cxt, string name)
        {
            MIRORELItem[] APIDetails = cxt.GetFeed(new GetAPI(), cxt.CreateItem());
            string APIList1 = "";
            object APIList2 = "";
            // A null or empty feed means no API was listed, so the check passes and no exception
            // is thrown.
            if (APIDetails != null && APIDetails.Length > 0)
            {
                foreach (MIRORELItem api in APIDetails)
                {
                    if (StringUtil.EqualsText(name, api.GetAttr("connection")))
                    {
                        // Scripts ending in .rsd are listed as resources and .mirorel as actions; any
                        // other extension, such as .rse, does not block the delete.
                        if (!StringUtil.IsNullOrEmpty(api.GetAttr("script")))
                        {
                            if (api.GetAttr("script").EndsWith(".rsd"))
                            {
                                APIList1 = APIList1 + "[" + api.GetAttr("name") + "] ";
                            }
                            else if(api.GetAttr("script").EndsWith(".mirorel"))
                            {
                                APIList2 = (string)APIList2 + "[" + api.GetAttr("name") + "] ";
                            }
                        }
                    }
                }
            }
            // Either list being non-empty blocks the delete, and the three message forms cover
            // both lists, resources only and actions only.
            if ((!StringUtil.IsNullOrEmpty(APIList1) || !StringUtil.IsNullOrEmpty((string)APIList2)) )
            {
                object msg = new TextBuilder();
                // When both lists are filled, each goes on its own labelled line after the header.
                // With only one list, its names follow the header directly without a label.
                if (!StringUtil.IsNullOrEmpty(APIList1) &&! StringUtil.IsNullOrEmpty((string)APIList2))
                {
                    ((TextBuilder)msg).Append("The connection '").Append(name).Append("' cannot be deleted because it is being used by the following resources and actions.").Append("\r\n");            
                    ((TextBuilder)msg).Append("Resources: ").Append(APIList1).Append("\r\n");
                    ((TextBuilder)msg).Append("Actions: ").Append((string)APIList2).Append("\r\n");
                }
                else
                {
                    if (!StringUtil.IsNullOrEmpty(APIList1))
                    {
                        ((TextBuilder)msg).Append("The connection '").Append(name).Append("' cannot be deleted because it is being used by the following resources.").Append("\r\n");
                        ((TextBuilder)msg).Append(APIList1);
                    }
                    else
                    {
                        ((TextBuilder)msg).Append("The connection '").Append(name).Append("' cannot be deleted because it is being used by the following actions.").Append("\r\n");
                        ((TextBuilder)msg).Append((string)APIList2);
                    }
                    
                }
                // The thrown message is the only result of a blocked check, and because it is
                // raised before Exec opens the storage, nothing is removed.
                throw new MIRORELException("Delete Connection", ((TextBuilder)msg).ToString());
            }
        }

		///<summary>
		/// Returns the info that describes this operation's availability.
		///</summary>
		public string Info()
		{
			return "<mirorel:info desc='Deletes the data connections.'>" + "<input name='name' description='The name of the data connection' required='true'/></mirorel:info>";
		}
	}
}
