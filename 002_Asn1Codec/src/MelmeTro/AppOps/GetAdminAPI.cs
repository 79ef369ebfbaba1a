/*
 * Lists the script files in the admin directory, reusing the inherited IsScriptFile filter and
 * SetScriptOutputs so each file becomes one output item.
 */
using System;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using Asn1Codec;
namespace MelmeTro.AppOps
{
	public class GetAdminAPI : GetAPI
	{
		/// <summary>
		/// Unlike the base, this consults no database and keeps files that share a base name.
		/// Failures are wrapped under getAdminAPI.
		/// </summary>
		public override void Exec(MIRORELContext cxt)
		{
			try
			{
				FileItem systemPath = new FileItem(ServerBootstrap.GetAdminDirectory());
				if (systemPath.IsAccessible() == true)
				{
					string[] files;
					files = StringUtil.GetFiles(systemPath.GetPathOrDefault(), "*.*");
					if (files != null && files.Length > 0)
					{
						Array candidates = (Array)files;
						for (int i = 0; i < ((string[])candidates).Length; i++)
						{
							IComparable candidate = ((string[])candidates)[i];
							if (IsScriptFile((string)candidate))
							{
								SetScriptOutputs(cxt, StringUtil.GetFileNameWithoutExtension((string)candidate), (string)candidate);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new MIRORELException("getAdminAPI", StringUtil.GetExceptionMessage(e));
			}
		}
	}
}
