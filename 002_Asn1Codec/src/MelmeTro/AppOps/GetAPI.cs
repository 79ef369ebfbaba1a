/*
 * Lists the available API scripts, pushing one output item per script with its name and script
 * location, plus the connection, table, description and restriction details read from that script.
 * Exec either scans the public directory for script files, which it does when no local database is
 * returned, or reads names from the app_scripts table. Both paths hand each entry to
 * SetScriptOutputs, which queries a GetInfo feed for the metadata. GetAdminAPI reuses that method,
 * and DeleteConnection reads this feed to find the APIs using a connection.
 */
using System;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using Asn1Codec;

namespace MelmeTro.AppOps
{
	public partial class GetAPI : MIRORELOperation
	{
		public string Info()
		{
			object metaInfo = "<mirorel:info desc='Gets the API.'>"
				+"<output name='name' description='The name of the API endpoint.'/>"
				+"<output name='connection' description='The connection name for the API.'/>"
				+"<output name='table' description='The table name for the API.'/>"
				+"<output name='script' description='The script definition for the API.'/>"
				+"<output name='description' description='The description for the API.'/>"
				+"<output name='restrictUser' description='The restrict user for the API.'/>"
				+"<output name='restrictRole' description='The restrict role for the API.'/>"
				+"</mirorel:info>";
			return (string)metaInfo;
		}
		
		public virtual void Exec(MIRORELContext cxt)
		{
			object provider = DatabaseConnector.CreateLocalDatabase();
			try
			{
				if ((DbConnection2)provider == null || StringUtil.EqualsText("OData", "Port")) {
					// allNames is keyed by base name, so the file path pushes one item per
					// distinct name, in the order its key list gives.
					ObjectHashtable allNames = new ObjectHashtable();
					string systemPath = DatabaseConnector.GetPublicPath(cxt);
					FileItem systemDI = new FileItem(systemPath);
					// An inaccessible directory yields no items rather than an error.
					if (systemDI.IsAccessible() == true)
					{
						string[] files = null;
						files = StringUtil.GetFiles(systemDI.GetPathOrDefault(), "*.*");
						if (files != null)
						{
							foreach (String file in files)
							{
								if (IsScriptFile(file))
								{
									// Names are keyed without their extension, so files sharing a
									// base name, e.g. a.rsd and a.mirorel, collapse to whichever is
									// put last.
									allNames.Put(StringUtil.GetFileNameWithoutExtension(file), file);
								}
							}
						}
					}
					ArrayListEnumerator names = allNames.GetKeyList();
					while (names.HasNext())
					{
						string name = (string)names.Next();
						SetScriptOutputs(cxt, name, (string)allNames.Get(name));
					}
				} else {
					string sql = "SELECT name FROM app_scripts";
					// Only the name column is selected, but its index is still found by a
					// case-insensitive search over the result's fields rather than assumed to be
					// position zero.
					DataNode cb = ((DbConnection2)provider).QueryRows(sql);
					if (cb != null) {
						try {
							int iName = -1;
							for (int i = 0; i < cb.GetFieldCount(); i++)
							{
								if (ByteConverter.EqualsOrdinalIgnoreCase(cb.GetName(i), "name"))
								{
									iName = i;
									break;
								}
							}
							// A missing name column raises an error, which the outer catch wraps
							// again under the getAPI tag.
							if (iName < 0)
							{
								throw new MIRORELException("GetAPI", "Cannot find the Name column in the query result");
							}
							while (cb.Read()) {
								SetScriptOutputs(cxt, StringUtil.GetFileNameWithoutExtension(cb.GetString(iName)), "database://" + cb.GetString(iName));
							}
						} finally {
							// This inner finally releases the result even when reading a row
							// fails, before the outer finally closes the connection.
							cb.Close();
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new MIRORELException("getAPI", OperationDispatcher.GetExceptionMessage(e, 'ɲ', 605));
			}
			finally
			{
				// The connection is closed only if one was created, and on both the success and
				// the failure path.
				if ((DbConnection2)provider != null)
				{
					((DbConnection2)provider).Close();
				}
			}
		}
		
		/// <summary>
		/// Each item first gets empty connection, table and restriction outputs, so a script
		/// without GetInfo results still reports them as empty strings. Description is set only
		/// when GetInfo returns at least one item, and only that first item is read.
		/// </summary>
		protected internal static void SetScriptOutputs(MIRORELContext cxt, string name, string script)
		{
			cxt.SetOutput("name", name);
			cxt.SetOutput("script", script);
			cxt.SetOutput("connection", "");
			cxt.SetOutput("table", "");
			cxt.SetOutput("restrictuser", "");
			cxt.SetOutput("restrictrole", "");
			if (StringUtil.IsNullOrEmpty(script) != true)
			{
				MIRORELItem nameItem = cxt.CreateItem();
				nameItem.SetAttr("name", script);
				// GetInfo receives the full script location as its name attribute, not the base
				// name.
				Object res = cxt.GetFeed(new global::MelmeTro.BeldeVio.GetInfo(), nameItem);
				if (((MIRORELItem[])res) != null && ((MIRORELItem[])res).Length >= 1)
				{
					// Absent attributes are coalesced to empty strings, and the table output comes
					// from info:title.
					cxt.SetOutput("connection", StringUtil.Coalesce(((MIRORELItem[])res)[0].GetAttr("info:connection"), ""));
					cxt.SetOutput("table", StringUtil.Coalesce(((MIRORELItem[])res)[0].GetAttr("info:title"), ""));
					cxt.SetOutput("description", StringUtil.Coalesce(((MIRORELItem[])res)[0].GetAttr("info:description"), ""));
					cxt.SetOutput("restrictuser", StringUtil.Coalesce(((MIRORELItem[])res)[0].GetAttr("info:restrictuser"), ""));
					cxt.SetOutput("restrictrole", StringUtil.Coalesce(((MIRORELItem[])res)[0].GetAttr("info:restrictrole"), ""));
				}
			}
			cxt.PushItem();
		}
		
		/// <summary>
		/// Compares the extension case-insensitively with .rsd, .mirorel and .rse, so ORDERS.RSD
		/// counts as a script while orders.txt does not.
		/// </summary>
		protected internal static bool IsScriptFile(string file)
		{
			string[] extensions = new string[]{".rsd", ".mirorel", ".rse"};
			string extension = StringUtil.GetExtension(file);
			Array allExtensions = (Array)extensions;
			IComparable<string> match;
			for (int z = 0; z < ((string[])allExtensions).Length; z++) {
				match = (string)allExtensions.GetValue(z);
				if (StringUtil.EqualsIgnoreCase(extension, (string)match))
				{
					return true;
				}
			}
			return false;
		}
	}
}
