/*
 * Extends the combined driver lookup with a one-time setup of its child driver infos that is safe
 * across threads. The first getDriverInfo call takes a lock on this object and calls
 * ValidateConnection(null) on the first type's child, discarding the result. It then hides the
 * connection-type property in that child and gives each other child the first child's version and
 * the same ConnectionProperty objects. For one driver name, some types then lose or hide
 * properties, and each hidden property is cloned first. Any failure is stored in ex, and
 * ValidateConnection rethrows it on later calls.
 */
namespace kwo170n
{
	using System;
	using System.Threading;

	internal sealed class CombinedDriverConcurrentInfo : CombinedDriverInfo
	{
		/// <summary>
		/// Set once inside the lock and never cleared. A nested call on the same thread, which
		/// Monitor lets through, therefore skips setup and goes straight to the lookup.
		/// </summary>
		internal bool reentrant = false;
		/// <summary>
		/// Read without the lock. Because it is volatile, a thread that sees true also sees the
		/// setup done before it was set, and can skip locking.
		/// </summary>
		private volatile bool initialized = false;
		public CombinedDriverConcurrentInfo(string Version, int Type, string Driver, string[] Types, DynamicDriverInfo[] Infos, ConnectionProperty ConnectionStringTypeProperty) : base(Version, Type, Driver, Types, (DriverInfo[])Infos, ConnectionStringTypeProperty){}
		public override T<ConnectionProperty> ValidateConnection(string str_ConnectionString)
		{
			// An error recorded by an earlier setup is rethrown on every later call, before any
			// lookup.
			if(ex != null)
				throw ex;
			return base.ValidateConnection(str_ConnectionString);
		}

		protected override DriverInfo getDriverInfo(string ConnectionStringType)
		{
			if(!initialized)
			{
				object defaultdriverInfo;
				object thisLock = this;
				Monitor.Enter(thisLock);
				try
				{
					if(!reentrant)
					{
						reentrant = true;
						try
						{
							defaultdriverInfo = base.getDriverInfo(ConnectionStringTypes[0]);
							(defaultdriverInfo as DriverInfo).ValidateConnection(null);
							if(((DriverInfo)defaultdriverInfo).PropertyMap.ContainsKey(ConnectionStringTypeProperty.Key))
								((ConnectionProperty)((DriverInfo)defaultdriverInfo).PropertyMap[ConnectionStringTypeProperty.Key]).Visible = false;
							string defaultVersion = ((DriverInfo)defaultdriverInfo).GetVersion();
							foreach(string connectionStringType in ConnectionStringTypes)
							{
								object driverInfo = base.getDriverInfo(connectionStringType);
								// This is a reference comparison, so the first type's child keeps
								// its own lists. Each other child gets fresh lists holding the
								// same ConnectionProperty objects, so changing one of them in
								// place changes it for all types.
								if(!(driverInfo == defaultdriverInfo))
								{
									(driverInfo as DriverInfo).SetVersion(defaultVersion);
									(driverInfo as DriverInfo).DataProperty = new T<ConnectionProperty>();
									(driverInfo as DriverInfo).PropertyMap = new nn<string, ConnectionProperty>();
									if(ex == null)
									{
										foreach(ConnectionProperty connectionProperty in ((DriverInfo)defaultdriverInfo).DataProperty)
										{
											((driverInfo as DriverInfo).DataProperty).Add(connectionProperty);
											(driverInfo as DriverInfo).PropertyMap[connectionProperty.Key] = connectionProperty;
										}
									}
								}
								if(Driver == "System.Data.CData.Xero")
								{
									// PUBLIC and PARTNER both lose the four certificate properties
									// and hide the access token, and PUBLIC also hides the client
									// id and secret. Every other type gets an empty version,
									// including the first type when it is neither.
									if(StringOps.Compare(connectionStringType, "PUBLIC") == 0 || StringOps.Compare(connectionStringType, "PARTNER") == 0)
									{
										// removeConnProperty throws when a property is missing.
										// That exception ends setup through the catch below,
										// leaving the remaining types unprocessed and ex set.
										removeConnProperty(driverInfo as DriverInfo, "certificatestore");
										removeConnProperty(driverInfo as DriverInfo, "certificatestorepassword");
										removeConnProperty(driverInfo as DriverInfo, "certificatestoretype");
										removeConnProperty(driverInfo as DriverInfo, "certificatesubject");
										// Cloning before changing Visible keeps the change in this
										// child only, since the objects are shared with the first
										// type.
										cloneConnProperty(driverInfo as DriverInfo, "oauthaccesstoken").Visible = false;
										if(StringOps.Compare(connectionStringType, "PUBLIC") == 0)
										{
											cloneConnProperty(driverInfo as DriverInfo, "oauthclientid").Visible = false;
											cloneConnProperty(driverInfo as DriverInfo, "oauthclientsecret").Visible = false;
										}
									}
									else
									{
										(driverInfo as DriverInfo).SetVersion("");
									}
								}
							}
						}
						catch(Exception e)
						{
							this.ex = new ApiException("GetProperties", StringOps.GetExceptionMessage(e), e);
						}
						// Set after success or failure alike, so setup runs at most once; the lock
						// is still released in finally when something throws.
						initialized = true;
					}
				}
				finally
				{
					Monitor.Exit(thisLock);
				}
			}
			return base.getDriverInfo(ConnectionStringType);
		}

		/// <summary>
		/// Removes the property from both the list and the map, using the Key of the entry found,
		/// so the two stay in step.
		/// </summary>
		private static void removeConnProperty(DriverInfo driverInfo, string propertyName)
		{
			int index = DataTableOps.FindIndex(driverInfo.DataProperty, propertyName);
			if(index >= 0)
			{
				driverInfo.PropertyMap.Remove(((ConnectionProperty)driverInfo.DataProperty[index]).Key);
				driverInfo.DataProperty.RemoveAt(index);
			}
			else
			{
				throw new ApiException("RemoveConnectionProperty", "Unable to find the connection property: " + propertyName);
			}
		}

		/// <summary>
		/// Puts a copy in place under the same list index and map key and returns it, so the caller
		/// can change the copy without touching other children.
		/// </summary>
		private static ConnectionProperty cloneConnProperty(DriverInfo driverInfo, string propertyName)
		{
			int index = DataTableOps.FindIndex(driverInfo.DataProperty, propertyName);
			if(index >= 0)
			{
				object cloneObj = ConnectionProperty.Clone((ConnectionProperty)driverInfo.DataProperty[index]);
				driverInfo.PropertyMap[(cloneObj as ConnectionProperty).Key] = cloneObj as ConnectionProperty;
				driverInfo.DataProperty[index] = (ConnectionProperty)cloneObj;
				return cloneObj as ConnectionProperty;
			}
			else
			{
				throw new ApiException("CloneConnectionProperty", "Unable to find the connection property: " + propertyName);
			}
		}
	}
}
