/*
 * Exposes the application settings as a feed item whose attributes all live under the "settings:"
 * prefix. Every read goes through GetSettings, which runs the appSettings operation with action
 * GET or GETIFNEW and returns the record kept in the static lastSnapshot. Writes build a fresh
 * item with action SET or DELETE, run the same operation and then clear the snapshot, so the next
 * read fetches the settings again. All access to lastSnapshot is serialized on one static lock
 * shared by every instance. Monitor is reentrant, so the nested locking in SaveTo and
 * ClearSnapshot does not block a thread that already holds the lock.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security;
using System.Security.Cryptography;
using System.Management;
using System.Threading;
using MelmeTro;
using System.Web.Security;
using Microsoft.Win32;

namespace Asn1Codec
{
	internal sealed class SettingsConnection : ItemBase, IResponseWriter
	{
		/// <summary>
		/// Records delivered through DateBound.WriteEntry go to SaveTo. When a settings operation
		/// is given this object as its writer, the record it writes replaces lastSnapshot.
		/// </summary>
		void DateBound.WriteEntry(RequestContext context, FeedElement record) { this.SaveTo(context, record); }
		// names
		public const string SettingsKey = "_settings";
		private const string AppSettingsOperation = "appSettings";
		private const string SettingsPrefix = "settings";

		/// <summary>
		/// Context used to create items and run the operation; CloneSelected passes it on, so a
		/// clone talks to the same settings.
		/// </summary>
		private RequestContext requestContext = null;

		//==============================================================================
		public SettingsConnection(RequestContext context)
		{
			requestContext = context;
			ItemName = SettingsConnection.SettingsKey;
		}

		//==============================================================================
		override public FeedElement CloneSelected(string name, bool flag)
		{
			// Both arguments are ignored. Because the snapshot and the lock are static, the clone
			// shares the cached settings with the original.
			object clone = new SettingsConnection(requestContext) ;

			return ( clone as FeedElement );
		}

		//==============================================================================
		// the name may carry an index after '#', e.g. name#2
		override public string ResolveValue(string name, bool flag)
		{
			// Index 1 is used when the name carries no index, or when reading the text after '#'
			// throws; the swallowed exception leaves index at 1.
			int index = 1 ;

			// get the index first
			if ( StringUtil.aR(name) == false )
			{
				// The piece at position 0 becomes the name, and a piece at position 1, if present,
				// supplies the index.
				System.Array parts = StringUtil.gf(name,true,'#');
				name = (parts as string[])[0];

				// use the index if there is one
				if ( (parts as string[]).Length > 1 )
				{
					try
					{
						index = StringUtil.rW(((parts as string[])[1]), 1);
					}
					catch (Exception)
					{
					}
				}
			}

			// Both paths end here; a name for which StringUtil.aR is true reaches ResolveValueAt
			// unchanged, with index 1.
			return ResolveValueAt(name, flag, index);
		}

		//==============================================================================
		public override string ResolveValueAt(string name, bool flag, int index)
		{
			// Each lookup goes through GetSettings, so it may run the appSettings operation first.
			// The caller's name gets the "settings:" prefix that the stored keys carry.
			return GetSettings(requestContext, this).w("settings:" + name, index);
		}

		//==============================================================================
		override public ObjectStack2 FindValues(string name, bool flag)
		{
			object result;

			try
			{
				// A MIRORELException from the fetch or the lookup yields null instead of
				// propagating; other exception types still propagate.
				result = GetSettings(requestContext, this).FindValues("settings:" + name, flag);
			}
			catch (MelmeTro.MIRORELException)
			{
				result = null;
			}

			return ( (ObjectStack2)result );
		}

		//==============================================================================
		override public void SetAttribute(string name, string value)
		{
			// Writes use a new item instead of the cached snapshot; the action attribute tells the
			// operation to store the single prefixed value.
			object update = requestContext.CreateItem() ;

			// add the action flag so the operation knows what to do
			(update as FeedElement).SetAttr("action", "SET");
			(update as FeedElement).SetAttr("settings:" + name, value);

			// lock and write
            Monitor.Enter(syncLock);
		    // Running the operation and clearing the snapshot happen under one lock. GetSettings
		    // takes the same lock, so no other thread can read between the write and the reset.
		    try
		    {
			    RunSettingsOperation(requestContext, AppSettingsOperation, (update as FeedElement), this);
			    ClearSnapshot();
            }
            finally
            {
                Monitor.Exit(syncLock);
            }
        }

		//==============================================================================
		override public ObjectStack2 SelectItems(string name, bool flag)
		{
			// Collects names without their prefix; the list stays empty, not null, if the lookup
			// fails.
			ObjectStack2 names = new ObjectStack2() ;
			ObjectStack2 keys = null ;
			object error, log ;

			// if no name is given, list all of them
			if ( StringUtil.aR(name) )
			{
				// An empty name becomes the "*" wildcard, so every setting is listed.
				name = "*" ;
			}

			try
			{
				keys = GetSettings(requestContext, this).P ( "settings:" + name );

				// Each key is cut after its first nine characters, "settings" plus the colon, so
				// "settings:theme" comes back as "theme".
				foreach(object key in keys)
					names.Add(((string)key).Substring(SettingsPrefix.Length+1));
			}
			catch(Exception ex)
			{
				// Failures are logged through the "log.service" service, and the names gathered
				// before the failure are still returned.
				error = ex;

				log = (MIRORELLogService) requestContext.GetService("log.service");
				((MIRORELLogService)log).LogError (error as Exception);

			}

			return (names);
		}

		override public void RemoveAttribute(string name)
		{
			// only a single attribute can be cleared at a time
			if ( name.IndexOf(':') > -1 )
			{
				// A name containing ':' is refused before any item is built or any lock is taken.
				throw new MIRORELException("clearAttr", "The Settings item only supports delete one attribute at one time.");
			}

			// make the call
			object update = requestContext.CreateItem() ;

			// delete
			(update as FeedElement).SetAttr("action", "DELETE");
			(update as FeedElement).SetAttr("settings:" + name, "");
			
			// delete is implemented by writing nothing
			// lock and write
            Monitor.Enter(syncLock);
			// DELETE sends the prefixed name with an empty value. It uses the same lock-then-clear
			// order as SetAttribute, so readers never get the removed value from the old snapshot.
			try
			{
				RunSettingsOperation(requestContext, AppSettingsOperation, (update as FeedElement), this);
				ClearSnapshot();
            }
            finally
            {
                Monitor.Exit(syncLock);
            }
        }

		//==============================================================================
		override public void CopyFrom(FeedElement source, bool flag)
		{
			//write
			object update = requestContext.CreateItem();

			(update as FeedElement).SetAttr("action", "SET");

			// prepare the packet, copy the whole attr set to the output
			System.Collections.IEnumerator names = source.P ("*").GetEnumerator();
            // Every name the source lists is copied with all its values. Each value is set on a
            // key ending in '#' under the settings prefix.
            while (names.MoveNext()) 
			{
                Object current = names.Current;
                object name = current.ToString();

                int index = 0;
                while (index < source.B (name as string))
                {
                    // The loop counts from 0, but values are read at index + 1, so positions 1
                    // through source.B(name) are copied.
                    object value = source.w(current.ToString(), index + 1);
                    (update as FeedElement).SetAttr("settings:"+(name as string)+"#", (value as string));
                    index++;
                }
            }

			// write. lock it
            Monitor.Enter(syncLock);
			// The whole copied set goes to the operation in one call before the snapshot is
			// cleared.
			try
			{
				RunSettingsOperation(requestContext, AppSettingsOperation, (update as FeedElement), this);
				ClearSnapshot();
            }
            finally
            {
                Monitor.Exit(syncLock);
            }
        }

		//==============================================================================
		override public int CountAttributeValues(string name, bool flag)
		{
			// Like the other reads, this may run the operation through GetSettings first.
			return GetSettings(requestContext, this).B("settings:" + name);
		}

		// ==============================================================================
		public void SaveTo ( RequestContext context, FeedElement record )
		{
			// keep a copy for the next call, synchronize to block concurrent calls
            Monitor.Enter(syncLock);
		    try
		    {
			    // snapshot the last one
			    lastSnapshot = requestContext.CreateItem();
			    lastSnapshot.CopyFrom(record, false);
            }
            finally
            {
                // release lock
                Monitor.Exit(syncLock);
            }
        }

		// ==============================================================================
		// drops the snapshot so that the next read fetches the settings again
		static void ClearSnapshot()
		{
			// synchronize to block concurrent calls
            Monitor.Enter(syncLock);
		    // Static, so it clears the snapshot shared by all instances. When called inside a
		    // writer's lock it re-enters without blocking.
		    try
		    {
			    lastSnapshot = null ;
            }
            finally
            {
                // release lock
                Monitor.Exit(syncLock);
            }
        }

		/// <summary>
		/// Runs the appSettings operation with the given writer and returns whatever lastSnapshot
		/// holds afterwards. With no snapshot the action is GET; with one it is GETIFNEW. If the
		/// operation writes no record, the previous snapshot is returned unchanged, which is null
		/// after a GET.
		/// </summary>
		static private FeedElement GetSettings(RequestContext context, IResponseWriter writer )
		{
			object request;
			FeedElement snapshot;

			// write. lock it
            Monitor.Enter(syncLock);
			try
			{
				// make the call
				request = context.CreateItem();
				(request as FeedElement).SetAttr("action", (lastSnapshot == null)? "GET":"GETIFNEW");

				RunSettingsOperation(context, AppSettingsOperation, (request as FeedElement), writer);

				// snapshot of the call, taken before another call can clear it
				snapshot = lastSnapshot ;
            }
            finally
            {
                Monitor.Exit(syncLock);
            }

			return snapshot;
		}

		// ==============================================================================
		static private void RunSettingsOperation(RequestContext context, string operation, FeedElement request, IResponseWriter writer)
		{
			// Every settings call passes a fresh item from the context as the fourth argument and
			// null as the last.
			context.RunOperation (operation, request, writer, context.CreateItem(), null);
		}

		// ==============================================================================
		private static Object syncLock = new object();
		/// <summary>
		/// Shared by all instances and threads. Null makes the next GetSettings ask with GET rather
		/// than GETIFNEW.
		/// </summary>
		private static FeedElement lastSnapshot = null;
	}
}
